/*
 * Implements ILogClient over a single file. Every write appends one line of local timestamp, state
 * and message to FileName. All overloads funnel into WriteLog(LogState, string), which holds the
 * instance lock while writing.
 */
using System;
using System.IO;
using LogClientInterface;
using LogClientInterface.Models;

namespace LogClient
{
    /// <summary>
    /// Dziennik w pliku &lt;pFolder&gt;\&lt;pApplicationName&gt;.log; pAppend zachowuje wcześniejsze wpisy.
    /// </summary>
    public class FileLogClient : ILogClient
    {
        /// <summary>
        /// Per-instance lock; it orders writes only among threads that share this instance.
        /// </summary>
        private readonly object m_Lock = new object();

        public string FileName { get; private set; }

        public FileLogClient(string pFolder, string pApplicationName, bool pAppend)
        {
            // Creates the folder if needed. With pAppend false the file is emptied once here, at
            // construction.
            Directory.CreateDirectory(pFolder);
            FileName = Path.Combine(pFolder, pApplicationName + ".log");
            if (!pAppend)
                File.WriteAllText(FileName, "");
        }

        public void WriteLog(string pMessage)
        {
            WriteLog(LogState.LOG_INFO, pMessage);
        }

        public void WriteLog(LogState pState, string pMessage)
        {
            lock (m_Lock)
            {
                // Each call opens, appends to and closes the file, so no handle stays open between
                // writes.
                File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, pState, pMessage, Environment.NewLine));
            }
        }

        public void WriteLogEx(string pMessage)
        {
            WriteLog(LogState.LOG_ERROR, pMessage);
        }

        public void WriteLogExMsg(Exception pException, string pMessage)
        {
            // The exception's ToString adds its type, message and stack trace after the caller's
            // text.
            WriteLog(LogState.LOG_ERROR, pMessage + ": " + pException);
        }

        public void WriteLogWarning(string pMessage)
        {
            WriteLog(LogState.LOG_WARNING, pMessage);
        }
    }
}
