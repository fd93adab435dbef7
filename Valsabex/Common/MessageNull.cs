/*
 * Implements IMessage as a sink that discards every message and reports none. Messages is null
 * rather than an empty list, so readers must check it, as BaseLogic.GetRefreshedVerifyState does
 * by returning OK.
 */
using System.Collections.Generic;

namespace Valsabex.Common
{
    /// <summary>
    ///    Repozytorium komunikatów logiki formularzy
    /// </summary>
    public class MessageNull : IMessage
    {
        #region Properties

        public int MessageCount => 0;
        public List<SMessage> Messages => null;

        #endregion


        #region Methods

        public void AddMessage(string pKey, MsgType pType, string pDescription)
        {
        }

        public void ClearMessages()
        {
        }

        public bool MessageContains(string pKey)
        {
            return false;
        }

        public int MessageCountByType(MsgType pType)
        {
            return 0;
        }

        public void MessageRemove(string pKey)
        {
        }

        #endregion
    }
}
