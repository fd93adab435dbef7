/*
 * Writes informational or error entries to the Windows event log under a source named after the
 * application, and swallows every exception so that logging never interrupts the caller.
 */
using System;
using System.Diagnostics;

namespace Valsabex.Common
{
    public static class SystemEventLog
    {
        public static void SaveToSystemLog(string applicationName, string msg)
        {
            try
            {
                using (EventLog ev = new EventLog())
                {
                    ev.Source = applicationName;
                    ev.WriteEntry(msg, EventLogEntryType.Information);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The exception text follows the message on a new line; a null exception leaves the
        /// message with a trailing line break.
        /// </summary>
        public static void SaveToSystemLog(string applicationName, Exception ex, string msg)
        {
            try
            {
                using (EventLog ev = new EventLog())
                {
                    ev.Source = applicationName;
                    ev.WriteEntry(msg  + "\r\n" + ex?.ToString(), EventLogEntryType.Error);
                }
            }
            catch
            {
            }
        }
    }
}
