/*
 * Starts external programs without a window and optionally waits for them, mapping the outcome to
 * an integer code; also counts running processes by name.
 */
namespace Valsabex.Common
{
    using System;
    using System.Diagnostics;

    public static class Shell
    {
        /// <summary>
        /// Both bool overloads pass a wait of 0, so true only means the process started.
        /// </summary>
        [STAThread]
        public static bool Execute(string pFilename)
        {
            return (Execute(pFilename, "", 0) == 0);
        }

        [STAThread]
        public static bool Execute(string pFilename, string pArgs)
        {
            return (Execute(pFilename, pArgs, 0) == 0);
        }

        /// <summary>
        /// Returns the exit code when the process ends within pWaitingForExitTime milliseconds, -2
        /// when it is still running at the timeout, and -1 when starting or waiting throws. It
        /// returns 0 without waiting when the time is zero or negative. Disposing the Process
        /// object doesn't stop the program, so a timed-out process keeps running.
        /// </summary>
        [STAThread]
        public static int Execute(string pFilename, string pArgs, int pWaitingForExitTime)
        {
            int retVal = 0;
            try
            {
                using Process newProc = new Process();
                newProc.StartInfo.FileName = pFilename;
                newProc.StartInfo.Arguments = pArgs;
                newProc.StartInfo.CreateNoWindow = true;
                newProc.Start();
                if (pWaitingForExitTime > 0)
                {
                    if (newProc.WaitForExit(pWaitingForExitTime))
                    {
                        retVal = newProc.ExitCode;
                    }
                    else
                    {
                        retVal = -2;
                    }
                }
            }
            catch (Exception)
            {
                retVal = -1;
            }
            return retVal;
        }

        /// <summary>
        /// Counts processes whose name matches, given without the .exe extension; zero when none
        /// are running.
        /// </summary>
        public static int GetProcessCount(string pProcessName)
        {
            return Process.GetProcessesByName(pProcessName).Length;
        }
    }
}
