/*
 * Defines a shared message vocabulary. SMessage is an immutable key, type and description triple,
 * and IMessage is the contract of a store holding such messages. The delegates let code report
 * keys, flags or new messages without depending on a particular store.
 */
using System.Collections.Generic;

namespace Valsabex.Common
{
    /// <summary>
    /// Rodzaj komunikatu logiki.
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// Info is the first member, so default(MsgType) is Info.
        /// </summary>
        Info,
        Warning,
        WarningWithAgree,
        Error,
        Exception,
        Stop
    }

    /// <summary>
    /// Komunikat: klucz, rodzaj i opis.
    /// </summary>
    public struct SMessage
    {
        /// <summary>
        /// Properties are get-only, so a message cannot change after construction.
        /// default(SMessage) has a null Key and Description and Type Info.
        /// </summary>
        public SMessage(string pKey, MsgType pType, string pDescription)
        {
            Key = pKey;
            Type = pType;
            Description = pDescription;
        }

        public string Key { get; }
        public MsgType Type { get; }
        public string Description { get; }
    }

    /// <summary>
    /// Repozytorium komunikatów (MessageList, MessageNull).
    /// </summary>
    public interface IMessage
    {
        int MessageCount { get; }
        List<SMessage> Messages { get; }
        void AddMessage(string pKey, MsgType pType, string pDescription);
        void ClearMessages();
        bool MessageContains(string pKey);
        int MessageCountByType(MsgType pType);
        void MessageRemove(string pKey);
    }

    public static class Msg
    {
        /// <summary>
        /// Nazwa rodzaju komunikatu, tak jak ją zapisują tabele komunikatów.
        /// </summary>
        public static string ConvertToString(MsgType pType)
        {
            // Returns the member name, so WarningWithAgree gives "WarningWithAgree"; renaming a
            // member changes the stored text.
            return pType.ToString();
        }
    }

    public delegate void StdProcedure();

    public static class BscEventHandler
    {
        public delegate void SimpleKey(string pKey);
        public delegate void SimpleBool(bool pValue);
        public delegate void AddMessageHandler(string pKey, MsgType pType, string pDescription);
    }

    public enum DateTimeFormat
    {
        Date,
        Time,
        DateTime,
        DateTimeMs
    }

    /// <summary>
    /// Auto is the first member, so default(ByteUnit) is Auto.
    /// </summary>
    public enum ByteUnit
    {
        Auto,
        Byte,
        KB,
        MB,
        GB
    }
}
