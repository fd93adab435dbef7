/*
 * Runs single FTP operations (download, listing, size query, directory creation, removal, rename
 * and upload) through a client from FTPFactory built with the stored host, user, password and
 * protocol. Each public method creates a new client, calls Connect, performs one operation and
 * disposes the client at the end of its using block, so no connection is shared between calls.
 * Failures are caught rather than thrown: the exception goes to Error, which reports it to the
 * optional message sink and log, and the method returns false, an empty list or zero. The
 * settings-dictionary constructor also builds the server path that the one-argument Download uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LogClientInterface;
using Valsabex.Utils.Ftp;
using Valsabex.Utils.Ftp.Interfaces;
using Valsabex.Utils.Messages;

namespace Valsabex.Common
{
    [Obsolete("Użyj Valsabex.Utils.Ftp")]
    public class FtpClientOld
    {
        private readonly string m_Host;
        private readonly IMessage m_IMessage;
        private readonly ILogClient m_Log;
        private readonly string m_Pass;
        private readonly string m_ServerFilePath;
        private readonly string m_User;
        private readonly string m_Protocol;

        /// <summary>
        /// Leaves the server file path null, so the one-argument Download on an instance built here
        /// reports an error and returns false; the protocol is set to an empty string.
        /// </summary>
        [Obsolete]
        public FtpClientOld(string pHost, string pUser, string pPass, IMessage pMsgInterface = null, ILogClient pLog = null)
        {
            m_Host = pHost;
            m_User = pUser;
            m_Pass = pPass;
            m_Protocol = "";
            m_IMessage = pMsgInterface;
            m_Log = pLog;
        }

        /// <summary>
        /// Reads only the keys host, user, pass, protocol, file and folder; an absent key leaves
        /// its field null, while file and folder default to empty. The server path is folder and
        /// file joined with no separator: folder "/in/" and file "a.xml" give "/in/a.xml", and
        /// folder "/in" would give "/ina.xml".
        /// </summary>
        public FtpClientOld(Dictionary<string, string> pFtpSettings, IMessage pMsgInterface = null, ILogClient pLog = null)
        {
            var file = "";
            var folder = "";
            if (pFtpSettings.ContainsKey("host"))
            {
                m_Host = pFtpSettings["host"];
            }

            if (pFtpSettings.ContainsKey("user"))
            {
                m_User = pFtpSettings["user"];
            }

            if (pFtpSettings.ContainsKey("pass"))
            {
                m_Pass = pFtpSettings["pass"];
            }

            if (pFtpSettings.ContainsKey("pass"))
            {
                m_Pass = pFtpSettings["pass"];
            }
            if (pFtpSettings.ContainsKey("protocol"))
            {
                m_Protocol = pFtpSettings["protocol"];
            }

            if (pFtpSettings.ContainsKey("file"))
            {
                file = pFtpSettings["file"];
            }

            if (pFtpSettings.ContainsKey("folder"))
            {
                folder = pFtpSettings["folder"];
            }

            m_IMessage = pMsgInterface;
            m_Log = pLog;
            m_ServerFilePath = folder + file;
        }

        public string ServerFilePath
        {
            get { return m_ServerFilePath; }
        }

        /// <summary>
        /// When the settings gave no path, the failure is reported through Error and false is
        /// returned without contacting the server.
        /// </summary>
        public bool Download(string pDestinationPath)
        {
            var result = false;
            if (string.IsNullOrEmpty(m_ServerFilePath))
            {
                result = false;
                Error(new Exception("W powiązaniach nie wskazano ścieżki pliku źródłowego na serwerze"));
            }
            else
            {
                result = Download(m_ServerFilePath, pDestinationPath);
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the factory call, Connect and the download all finish without an
        /// exception; any exception is reported and yields false.
        /// </summary>
        public bool Download(string pSourcePath, string pDestinationPath)
        {
            var result = false;
            try
            {
                using (var ms = new MemoryStream())
                {
                    using (IFTP ftp = FTPFactory.GetFTPClient(m_Host,m_User,m_Pass,m_Protocol))
                    {
                        ftp.Connect();
                        ftp.Download(pSourcePath, pDestinationPath);
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                this.Error(e);
            }

            return result;
        }

        /// <summary>
        /// An empty list is returned both for an empty listing and after a failure, so the result
        /// alone cannot tell them apart.
        /// </summary>
        public List<string> GetFileList(bool pDetailedList = false)
        {
            var fileList = new List<string>();
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass,m_Protocol))
                {
                    ftp.Connect();
                    fileList = ftp.ListOnlyNames().ToList();
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return fileList;
        }

        /// <summary>
        /// A failed query returns 0, the same value as an empty file; the error itself shows only
        /// through the message sink or log.
        /// </summary>
        public long GetFileSize(string pFileName)
        {
            long size = 0;
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass,m_Protocol))
                {
                    ftp.Connect();
                    size = ftp.GetFileSize(pFileName);
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return size;
        }

        public bool MakeDir(string pDirName)
        {
            var result = false;
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass,m_Protocol))
                {
                    ftp.Connect();
                    ftp.MakeDir(pDirName);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return result;
        }

        public bool Remove(string pFileName)
        {
            var result = false;
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass, m_Protocol))
                {
                    ftp.Connect();
                    ftp.RemoveFile(pFileName);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return result;

        }

        public bool Rename(string pCurrentFileName, string pNewFileName)
        {
            var result = false;
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass, m_Protocol))
                {
                    ftp.Connect();
                    ftp.RenameFile(pCurrentFileName, pNewFileName);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Error(e);
            }

            return result;
        }

        /// <summary>
        /// The local file is checked before any connection is made; a missing file is reported
        /// through FileNotExists and false is returned without an exception. The remote name is the
        /// file name without its directory, so a local path ending in out\a.txt is uploaded under
        /// the name a.txt.
        /// </summary>
        public bool Upload(string pFileName)
        {
            var file = new FileInfo(pFileName);
            if (!file.Exists)
            {
                FileNotExists(file.Name);
                return false;
            }

            var result = false;
            try
            {
                using (IFTP ftp = FTPFactory.GetFTPClient(m_Host, m_User, m_Pass, m_Protocol))
                {
                    ftp.Connect();
                    ftp.Upload(pFileName, file.Name);
                    result = true;
                }               
            }
            catch (Exception e)
            {
                Error(e);
            }

            return result;
        }

        /// <summary>
        /// Both sinks are optional: the message sink receives only the exception message under the
        /// FTP source, while the log receives the full ToString text with inner exceptions and
        /// stack trace. With neither set, the error is dropped.
        /// </summary>
        private void Error(Exception ex)
        {
            if (m_IMessage != null)
            {
                m_IMessage.AddMessage("FTP", MsgType.Exception, ex.Message);
            }

            if (m_Log != null)
            {
                m_Log.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Reports with the Stop message type and an empty source, unlike Error, which uses
        /// Exception and the FTP source.
        /// </summary>
        private void FileNotExists(string pFileName)
        {
            if (m_Log != null)
            {
                m_Log.WriteLog($"Plik {pFileName} nie istnieje");
            }

            if (m_IMessage != null)
            {
                m_IMessage.AddMessage("", MsgType.Stop, $"Plik {pFileName} nie istnieje");
            }
        }
    }

 }
