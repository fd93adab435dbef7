/*
 * Runs field and date checks and appends the caller's message to the shared static Message list
 * for each failure, so failures from several checks can be read together. Message must be assigned
 * before any check runs.
 */
using System;
using System.Collections.Generic;

namespace Valsabex.Common
{
    public static class Verify
    {
        //Справочник сообщений verify
        public static List<String> Message { get; set; }

        //Verify LaterDate >= Date
        public static void VerifyDate(object pLaterDate, object pDate, string pMsg)
        {
            if (gm.cDateNull(pLaterDate) < gm.cDateNull(pDate))
                Message.Add(pMsg);
        }

        //Verify Field
        public static bool VerifyField(object pField, string pMsg)
        {
            if (!VerifyField(pField))
            {
                Message.Add(pMsg);
                // The result also lets callers branch on a failure without reading the list.
                return false;
            }
            else
                return true;
        }

        //Verify Field
        public static bool VerifyField(object pField) => gm.cStrNull(pField).Length != 0;
    }
}
