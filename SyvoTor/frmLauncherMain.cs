/*
 * Shows a small progress window while a background thread decides whether the application must be
 * updated, and then either runs it or installs the update. The constructor keeps the command-line
 * arguments, and Init creates the shared UpdateInfo, the download folder and a file log, then
 * starts UpdateThread once the window is shown. UpdateThread runs CheckUpdateNeeded and then
 * launches the current program, refuses the update because of a command-line flag, or calls
 * DownloadSetup. DownloadSetup starts one download per file, and the handler for the last file to
 * finish calls LaunchSetup. Work on the form is passed to the UI thread through Invoke, and
 * SetProgress handles that step itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LogClientInterface;
using LogClientInterface.Models;
namespace SyvoTor
{
    public partial class frmLauncherMain : Form
    {
        /// <summary>
        /// These delegates wrap form methods so that worker threads can pass them to Invoke.
        /// </summary>
        private delegate void ProgressDlg(string pText);
        private delegate void EmptyDlg();
        private delegate void StringDlg (string pValue);
        /// <summary>
        /// The arguments are checked for -NOUPD and -NOLPD and are passed on to the launched
        /// program.
        /// </summary>
        private List<string> m_Args;
        /// <summary>
        /// Holds the versions, the paths and the per-file download flags. The UI thread, the update
        /// thread and the download callbacks all share it.
        /// </summary>
        private UpdateInfo m_UpdateInfo;
        private ILogClient m_Log;

        public frmLauncherMain(string[] pArgs)
        {
            m_Args = new List<string>(pArgs);
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            m_UpdateInfo = new UpdateInfo();
            // The file log is created in this folder as well, so the folder must exist before the
            // log client is created.
            if (!Directory.Exists(m_UpdateInfo.SetupDownloadPath))
            {
                Directory.CreateDirectory(m_UpdateInfo.SetupDownloadPath);
            }
            m_Log = new LogClient.FileLogClient(m_UpdateInfo.SetupDownloadPath, Application.ProductName, true);
            Thread myThread = new Thread(UpdateThread);
            // až se zobrazeným oknem: bez handle formuláře vlákno sahá na ovládací prvky přímo a Invoke selže
            Shown += delegate { myThread.Start(); };
        }

        private void UpdateThread()
        {
            try
            {
                bool isUpdateFullNeeded;
                bool isUpdateLightNeeded; 
                // When the check throws, both outputs are false and the current program is
                // launched.
                if (CheckUpdateNeeded(out isUpdateFullNeeded, out isUpdateLightNeeded))
                {
                    // The && operator binds tighter than ||. A full update is refused when either
                    // flag is present, and a light update only when -NOLPD is present. For
                    // example, a light update with only -NOUPD still downloads.
                    if (isUpdateFullNeeded && m_Args.Contains ("-NOUPD")
                            || isUpdateLightNeeded && m_Args.Contains ("-NOLPD")
                            || isUpdateFullNeeded && m_Args.Contains ("-NOLPD"))
                    {
                        Invoke(new EmptyDlg(InstallFailed));
                    }
                    else
                    {
                        // This returns once the downloads have started. The thread then ends, and
                        // the form stays open until a download handler closes it.
                        DownloadSetup();
                    }
                }
                else
                {
                    LaunchUpdatedProgram();
                    // The form closes only after Process.Start has returned.
                    Invoke(new EmptyDlg(Close));
                }
            }
            catch (Exception ex)
            {
                // This catches errors from launching the program and from starting the downloads,
                // and reports them on the UI thread.
                string myMsg = String.Format("UpdateInfo exception: {0}\n{1}", ex.Message, ex.StackTrace);
                Invoke(new StringDlg(Error), myMsg);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Closing the main form ends Application.Run in Main and with it
        /// the launcher.
        /// </summary>
        private void Error(string pError)
        {
            Console.Beep();
            m_Log.WriteLog(LogState.LOG_ERROR, pError);
            MessageBox.Show(this, SyvoTor.Properties.Resources.rsErrorMessage, SyvoTor.Properties.Resources.rsErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            Close();
        }

        private void InstallFailed()
        {
            m_Log.WriteLog(LogState.LOG_ERROR, SyvoTor.Properties.Resources.rsSetupError);
            MessageBox.Show(this, SyvoTor.Properties.Resources.rsSetupError, SyvoTor.Properties.Resources.rsErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            Close();
        }

        private void LaunchUpdatedProgram()
        {
            if (m_UpdateInfo != null)
            {
                m_Log.WriteLog("UpdateType: ");
                if (String.IsNullOrWhiteSpace(m_UpdateInfo.ApplicationFile))
                {
                    m_Log.WriteLog("m_UpdateInfo.ApplicationFile je prázdný -> bude dopočítáno.");
                }
                else
                {
                    m_Log.WriteLog(m_UpdateInfo.ApplicationFile);
                }
            }
            m_Log.WriteLog(String.Format("Jdu spustit program: {0}", m_UpdateInfo.ApplicationFile));
            SetProgress(SyvoTor.Properties.Resources.rsProgressRunProgram);

            List<string> myArgs = new List<string>(m_Args);
            // "-" is appended after the original arguments, and the list is joined with single
            // spaces as it stands. For example, arguments "a b" become "a b -".
            myArgs.Add("-");

            Process.Start(new ProcessStartInfo(m_UpdateInfo.ApplicationFile) { Arguments = String.Join(" ", myArgs.ToArray()) });
        }

        private bool CheckUpdateNeeded(out bool isUpdateFullNeeded, out bool isUpdateLightNeeded)
        {
            m_Log.WriteLog("CheckUpdateNeeded()");
            SetProgress(SyvoTor.Properties.Resources.rsProgressVersionCheck);
            try
            {
                m_Log.WriteLog("kontrola updatů");
                // The configuration is loaded first so that ApplicationFile is known. LocalVersion
                // is set only when that file exists, and it is set before PreparePathInfos runs
                // and before the update flags are read.
                m_UpdateInfo.InitVersionConfig();
                if (File.Exists(m_UpdateInfo.ApplicationFile))
                {
                    FileVersionInfo myFVI = FileVersionInfo.GetVersionInfo(m_UpdateInfo.ApplicationFile);
                    // Version parses the FileVersion string. A missing or malformed version
                    // throws, and the catch below handles it.
                    m_UpdateInfo.LocalVersion = new Version(myFVI.FileVersion);
                    m_Log.WriteLog(String.Format("Vyhodnocen aktuální local soubor {0} s verzí {1}", m_UpdateInfo.ApplicationFile, m_UpdateInfo.LocalVersion));
                }
                else
                {
                    m_Log.WriteLog(String.Format("Není nalezen současný soubor {0}", m_UpdateInfo.ApplicationFile));
                }
                m_UpdateInfo.PreparePathInfos();
                m_Log.WriteLog(String.Format("Parametry pro setup update a naopak kontrola verze {0}", m_UpdateInfo.ConfigString));

                isUpdateFullNeeded = m_UpdateInfo.IsUpdateFullNeeded;
                isUpdateLightNeeded = m_UpdateInfo.IsUpdateLightNeeded;

                return m_UpdateInfo.IsUpdateFullNeeded || m_UpdateInfo.IsUpdateLightNeeded;
            }
            catch (Exception ex)
            {
                // Any failure is logged and treated as "no update needed".
                m_Log.WriteLogExMsg(ex, "Chyba při zjištění, je potřeba provést update");
                isUpdateFullNeeded = false;
                isUpdateLightNeeded = false;
                return false;
            }
        }

        private void DownloadSetup()
        {
            m_Log.WriteLog("DownloadSetup()");
            SetProgress(SyvoTor.Properties.Resources.rsProgressDownloadInit);

            // A set of files that was downloaded earlier is reused only if the MD5 check and the
            // launch succeed. Otherwise every file is deleted and downloaded again.
            if (IsUpdateDownloaded())
            {
                m_Log.WriteLog(String.Format("Update už je stažený {0}", m_UpdateInfo.LocalSetupFilePath));
                if (LaunchSetup())
                {
                    Invoke(new EmptyDlg(Close));
                    return;
                }
                else
                {
                    m_Log.WriteLog("setup nelze spustit, stáhnu znovu");
                    DeleteLocalUpdate();
                }
            }

            m_Log.WriteLog("Stahuji update");

            SetProgress(SyvoTor.Properties.Resources.rsProgressStep);
            // Each file gets its own download, and the method returns without waiting for them.
            foreach (KeyValuePair<string, UpdateInfo.ItemInfo> myKVP in m_UpdateInfo.FullPathInfo)
            {
                AsyncDownload(myKVP.Key).ContinueWith((myTask) =>
                {
                    if (myTask.IsFaulted)
                    {
                        // A task wraps its exception in an AggregateException, so the original
                        // error is taken from InnerException.
                        Invoke(new StringDlg(Error), String.Format("Download exception {0}: {1}\n{2}", myKVP.Key, myTask.Exception.InnerException.Message, myTask.Exception.InnerException.StackTrace));
                    }
                });
            }
        }

        private bool IsUpdateDownloaded()
        {
            foreach (KeyValuePair<string, UpdateInfo.ItemInfo> myKVP in m_UpdateInfo.FullPathInfo)
            {
                // The keys are source URIs. A file counts as present when a file with the same
                // name exists in the download folder.
                if (!File.Exists(Path.Combine(m_UpdateInfo.SetupDownloadPath, Path.GetFileName(myKVP.Key))))
                {
                    return false;
                }
            }
            return true;
        }

        private void DeleteLocalUpdate()
        {
            foreach (KeyValuePair<string, UpdateInfo.ItemInfo> myKVP in m_UpdateInfo.FullPathInfo)
            {
                // File.Delete does not throw when the file is already missing.
                File.Delete(Path.Combine(m_UpdateInfo.SetupDownloadPath, Path.GetFileName(myKVP.Key)));
            }
        }

        private Task<string> AsyncDownload(string pFilePath)
        {
            // The task only starts WebClient's asynchronous download and returns the key at once.
            // Completion is reported later through the DownloadFileCompleted handler.
            return Task<string>.Factory.StartNew(() =>
            {
                WebClient myWC = new WebClient();
                SetProgress(SyvoTor.Properties.Resources.rsProgressStep);
                myWC.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted(pFilePath));
                Uri myUri = new Uri(pFilePath);
                string myLastFile = Path.Combine(m_UpdateInfo.SetupDownloadPath, Path.GetFileName(pFilePath));
                myWC.DownloadFileAsync(myUri, myLastFile);
                return pFilePath;
            });
        }

        /// <summary>
        /// Returns a closure that captures the file key, so that each completion marks the right
        /// item.
        /// </summary>
        private AsyncCompletedEventHandler DownloadFileCompleted(string pFileName)
        {
            return delegate(object sender, AsyncCompletedEventArgs e)
            {
                // A failed file is never marked as downloaded, so IsDownloadFinished cannot return
                // true and setup is not started.
                if (e.Error != null)
                {
                    Invoke(new StringDlg(Error), String.Format("Download exception {0}: {1}\n{2}", pFileName, e.Error.Message, e.Error.StackTrace));
                    return;
                }

                bool isDownloadFinished;
                // stažení souborů končí v různých vláknech: setup spustí jen to, které dokončí poslední soubor
                lock (m_UpdateInfo)
                {
                    m_UpdateInfo.FullPathInfo[pFileName].IsDownloaded = true;
                    isDownloadFinished = IsDownloadFinished();
                }
                if (isDownloadFinished)
                {
                    m_Log.WriteLog("SETUP staženo, spouštím");
                    // LaunchSetup runs on the thread that finished the last download. Only Close
                    // or InstallFailed is passed to the UI thread.
                    Invoke(LaunchSetup() ? new EmptyDlg(Close) : new EmptyDlg(InstallFailed));
                }
            };
        }

        /// <summary>
        /// The caller holds the lock on m_UpdateInfo while this runs.
        /// </summary>
        private bool IsDownloadFinished()
        {
            foreach (KeyValuePair<string, UpdateInfo.ItemInfo> myKVP in m_UpdateInfo.FullPathInfo)
            {
                if (!myKVP.Value.IsDownloaded) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the MD5 check fails, or when a copy-type update fails to move a file.
        /// A setup-type update returns true once the installer process starts. Any other type
        /// returns true without starting anything. A copy-type update also starts the updated
        /// program here.
        /// </summary>
        private bool LaunchSetup()
        {
            bool retVal = false;
            if (m_UpdateInfo.CheckLocalSetupMD5())
            {
                m_Log.WriteLog("Kontrola MD5 OK");
                SetProgress(SyvoTor.Properties.Resources.rsProgressLaunchInstall);
                if (m_UpdateInfo.SetupType == UpdateInfo.UpdateType.Setup)
                {
                    m_Log.WriteLog("Spouštím setup");
                    LaunchSetupType();
                }
                else if (m_UpdateInfo.SetupType == UpdateInfo.UpdateType.Copy)
                {
                    m_Log.WriteLog("Spouštím setup");
                    if (!LaunchCopyType())
                    {
                        return false;
                    }
                }
                retVal = true;
                m_Log.WriteLog("Update spuštěn");
                if (m_UpdateInfo.SetupType == UpdateInfo.UpdateType.Copy)
                {
                    LaunchUpdatedProgram();
                }
            }
            else
            {
                m_Log.WriteLog("Kontrola MD5 Chyba");
            }
            return retVal;
        }

        private void LaunchSetupType()
        {
            // The installer runs silently, and the launcher does not wait for it to finish. The
            // current time, formatted with the current culture, is passed in quotes.
            Process.Start(new ProcessStartInfo(m_UpdateInfo.LocalSetupFilePath) { Arguments = String.Format("/SILENT /NOCANCEL /NOICONS /LAUNCHERCHECKFROM=\"{0}\"", DateTime.Now) });
        }

        /// <summary>
        /// The &amp;= operator does not short-circuit, so every file is attempted even after one
        /// fails, and the result is false if any move fails.
        /// </summary>
        private bool LaunchCopyType()
        {
            bool isMoved = true;
            foreach (KeyValuePair<string, UpdateInfo.ItemInfo> myKVP in m_UpdateInfo.FullPathInfo)
            {
                string targetPath = Path.Combine(Application.StartupPath, Path.GetFileName(myKVP.Key));
                string sourcePath = Path.Combine(m_UpdateInfo.SetupDownloadPath, Path.GetFileName(myKVP.Key));
                isMoved &= MoveFile(sourcePath, targetPath, 5);
            }
            return isMoved;
        }

        /// <summary>
        /// Replaces pDstFile with pSrcFile. An existing target is first renamed to "._bak", the
        /// source is moved in, and then the backup is deleted. A failed attempt is retried 2 s
        /// later. With the 5 used by LaunchCopyType, that means at most five attempts and four
        /// waits before the method logs and returns false.
        /// </summary>
        private bool MoveFile(string pSrcFile, string pDstFile, int pTryCount)
        {
            do
            {
                string myTemp = pDstFile;
                bool isDstFileExists = File.Exists(pDstFile);
                try
                {
                    if (isDstFileExists)
                    {
                        myTemp = String.Format("{0}._bak", pDstFile);
                        File.Delete(myTemp);    // záloha, kterou minule nešlo smazat
                        File.Move(pDstFile, myTemp);
                    }
                    File.Move(pSrcFile, pDstFile);
                    if (isDstFileExists)
                    {
                        try
                        {
                            File.Delete(myTemp);
                        }
                        catch (Exception eIg)
                        {
                            // soubor je přesunutý, zálohu smaže příští aktualizace
                        }
                    }
                    // Setting the count to zero ends the loop after a successful move.
                    pTryCount = 0;
                }
                catch (Exception e)
                {
                    // pokud se nepřesunulo, zkusit to vrátit
                    try
                    {
                        if (isDstFileExists)
                        {
                            // This puts the backed-up original back, so a failed attempt leaves
                            // the old target in place for the next retry.
                            File.Move(myTemp, pDstFile);
                        }
                    }
                    catch (Exception eIg)
                    {
                        // ignorovat jak skončilo vracení zpět
                    }
                    pTryCount--;
                    if (pTryCount == 0)
                    {
                        m_Log.WriteLog(String.Format("Unable to copy {0}", pSrcFile));
                        return false;
                    }
                    // počkat 
                    Thread.Sleep(2000);
                }
            }
            while (pTryCount > 0);
            return true;
        }

        /// <summary>
        /// Can be called from any thread. Invoke blocks the caller until the label has been updated
        /// on the UI thread.
        /// </summary>
        private void SetProgress(string pText)
        {
            if (InvokeRequired)
            {
                Invoke(new ProgressDlg(SetProgress), pText);
                return;
            }

            lblInfo.Text = pText;
        }
    }
}
