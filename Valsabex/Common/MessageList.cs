/*
 * Keeps messages in an in-memory list in insertion order. AddMessage allows duplicate keys,
 * MessageRemove drops every entry with the key, and key checks use ordinal string equality.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valsabex.Common
{
    /// <summary>
    ///    Repozytorium komunikatów logiki formularzy
    /// </summary>
    public class MessageList : IMessage
    {
        #region Properties

        public int MessageCount => Messages.Count;
        /// <summary>
        /// The list is created once and never replaced, so holders of it see later additions and
        /// clears.
        /// </summary>
        public List<SMessage> Messages { get; } = new List<SMessage>();

        #endregion


        #region Methods

        public void AddMessage(string key, MsgType type, string description)
        {
            Messages.Add(new SMessage(key, type, description));
        }

        public void ClearMessages()
        {
            Messages.Clear();
        }

        public bool MessageContains(string key)
        {
            return Messages.Any(x => x.Key == key);
        }

        public int MessageCountByType(MsgType type)
        {
            return Messages.Count(x => x.Type == type);
        }

        public void MessageRemove(string key)
        {
            Messages.RemoveAll(x => x.Key == key);
        }

        #endregion
    }
}
