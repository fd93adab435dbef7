/*
 * Declares a three-level log severity and the interface that messages are written through: plain
 * text, text with a chosen LogState, text with an exception, or a warning.
 */
using System;
using LogClientInterface.Models;

namespace LogClientInterface.Models
{
    public enum LogState
    {
        LOG_INFO,
        LOG_WARNING,
        LOG_ERROR
    }
}

namespace LogClientInterface
{
    /// <summary>
    /// Dziennik programu, do którego piszą launcher i biblioteki Valsabex.
    /// </summary>
    public interface ILogClient
    {
        void WriteLog(string pMessage);
        void WriteLog(LogState pState, string pMessage);
        void WriteLogEx(string pMessage);
        void WriteLogExMsg(Exception pException, string pMessage);
        void WriteLogWarning(string pMessage);
    }
}
