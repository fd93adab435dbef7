/*
 * Runs the built SyvoTor.exe launcher under mono as a separate process, against an
 * UpdateServer.exe process that serves a release folder and prints one line per request to its
 * standard output, with FakeProgram.exe builds of chosen versions standing in for the program
 * being launched or installed. The constructor prepares a private launcher folder, a config file
 * pointing at a free loopback port, and a registry ticket. Each test then calls Serve, which
 * starts the server, and RunLauncher, which starts the launcher. Assertions read three things: the
 * .args.txt files that the fake programs are expected to write beside themselves, the server's
 * request lines, and SyvoTor.log in the download folder. Dispose kills leftover processes and
 * removes the registry value and both folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace SyvoTor.Tests
{
    /// <summary>
    /// Launcher spuštěný jako uživatelem (mono SyvoTor.exe) proti zástupcům ze stubs/: UpdateServer a FakeProgram.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// Test output folder: the launcher binaries are copied from here, UpdateServer.exe is
        /// started from here, and Fake searches upward from it for the stubs folder.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own folder
        /// holding the launcher/ and release/ subfolders.
        /// </summary>
        readonly string m_Temp = Path.Combine(Path.GetTempPath(), "SyvoTor.Tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// m_Download is set in the constructor; m_Ticket is random, stored in the registry and
        /// expected back in the server's config request line.
        /// </summary>
        readonly string m_Download, m_Ticket = Guid.NewGuid().ToString("N");
        /// <summary>
        /// The port is only reserved long enough to read its number; the server is bound to it
        /// later, in Serve.
        /// </summary>
        readonly int m_Port;
        /// <summary>
        /// Filled on the process output event thread while tests read it, so every access goes
        /// through a lock.
        /// </summary>
        readonly List<string> m_Requests = new List<string>();
        /// <summary>
        /// Every process a test starts, so Dispose can kill the ones still running.
        /// </summary>
        readonly List<Process> m_Processes = new List<Process>();

        public LauncherTests()
        {
            // The unique temp folder name doubles as the Package setting, so the download folder
            // under CommonApplicationData is also unique per test.
            string myPackage = Path.GetFileName(m_Temp);
            m_Download = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), myPackage);
            Directory.CreateDirectory(Launcher(""));
            Directory.CreateDirectory(Release(""));
            // Copies only the launcher, Valsabex.dll and System.* assemblies, so no Program.exe
            // exists until Fake puts one there.
            foreach (string myFile in Directory.GetFiles(Bin, "*.*").Where(f => f.EndsWith("SyvoTor.exe") || f.EndsWith("Valsabex.dll") || Path.GetFileName(f).StartsWith("System.")))
                File.Copy(myFile, Launcher(Path.GetFileName(myFile)));
            // Binding port 0 makes the OS pick a free port; the listener is stopped right away so
            // the server can take that port.
            TcpListener myFree = new TcpListener(IPAddress.Loopback, 0);
            myFree.Start();
            m_Port = ((IPEndPoint)myFree.LocalEndpoint).Port;
            myFree.Stop();
            // The launcher is configured to start Program.exe, to use the per-test package name
            // (the tests expect downloads and SyvoTor.log in the CommonApplicationData folder of
            // that name), and to fetch its config from the server's /config URL.
            File.WriteAllText(Launcher("SyvoTor.exe.config"), String.Format(
                "<configuration><appSettings><add key=\"Launcher\" value=\"Program.exe\" /><add key=\"Package\" value=\"{0}\" />" +
                "<add key=\"Config\" value=\"http://127.0.0.1:{1}/config\" /></appSettings></configuration>", myPackage, m_Port));
            // The launcher reads this HKCU value; UpToDate_SendsTicket checks that it reaches the
            // server.
            using (RegistryKey myKey = Registry.CurrentUser.CreateSubKey(@"Software\SyvoTor"))
                myKey.SetValue("Ticket", m_Ticket);
        }

        /// <summary>
        /// Processes are killed before the folders are deleted, so nothing they run or write is
        /// still in use when Directory.Delete removes the trees.
        /// </summary>
        public void Dispose()
        {
            foreach (Process myProcess in m_Processes.Where(p => !p.HasExited))
                myProcess.Kill();
            // Passing false makes DeleteValue skip a missing value instead of throwing.
            using (RegistryKey myKey = Registry.CurrentUser.CreateSubKey(@"Software\SyvoTor"))
                myKey.DeleteValue("Ticket", false);
            foreach (string myDir in new[] { m_Temp, m_Download })
                if (Directory.Exists(myDir)) Directory.Delete(myDir, true);
        }

        string Launcher(string pName) { return Path.Combine(m_Temp, "launcher", pName); }
        string Release(string pName) { return Path.Combine(m_Temp, "release", pName); }
        string Downloaded(string pName) { return Path.Combine(m_Download, pName); }
        /// <summary>
        /// Yields an empty string while no log exists yet, so WaitFor conditions can poll it from
        /// the start.
        /// </summary>
        string Log { get { return File.Exists(Downloaded("SyvoTor.log")) ? File.ReadAllText(Downloaded("SyvoTor.log")) : ""; } }
        string[] Requests { get { lock (m_Requests) return m_Requests.ToArray(); } }
        /// <summary>
        /// Counts only release file downloads; config requests do not start with /files/.
        /// </summary>
        int FileRequests { get { return Requests.Count(r => r.StartsWith("/files/")); } }

        /// <summary>
        /// Walks up from Bin until a folder containing stubs is found, then overwrites pTarget with
        /// the FakeProgram build of pVersion.
        /// </summary>
        static void Fake(string pVersion, string pTarget)
        {
            string myRoot = Bin;
            while (!Directory.Exists(Path.Combine(myRoot, "stubs"))) myRoot = Path.GetDirectoryName(myRoot);
            File.Copy(Path.Combine(myRoot, "stubs", "FakeProgram", "bin", pVersion, "FakeProgram.exe"), pTarget, true);
        }

        /// <summary>
        /// Gives an empty array when the file is missing, so "not started yet" and "never started"
        /// look the same.
        /// </summary>
        static string[] ArgsOf(string pExe)
        {
            return File.Exists(pExe + ".args.txt") ? File.ReadAllLines(pExe + ".args.txt") : new string[0];
        }

        string[] ProgramArgs()
        {
            WaitFor(() => ArgsOf(Launcher("Program.exe")).Length > 0, "the program");
            return ArgsOf(Launcher("Program.exe"));
        }

        void WaitFor(Func<bool> pCondition, string pWhat)
        {
            // Polls up to 300 times, 100 ms apart (about 30 s), then checks once more so that a
            // failure message carries the server requests and the log.
            for (int i = 0; i < 300 && !pCondition(); i++) Thread.Sleep(100);
            Assert.True(pCondition(), "Timed out waiting for " + pWhat + ", server: " + String.Join(" | ", Requests) + ", log:\n" + Log);
        }

        Process Start(string pExe, string pArgs, bool pRedirect)
        {
            // The exe path is quoted so temp paths with spaces still form one argument; each
            // program runs in its own folder, and only the server's output is redirected.
            Process myProcess = Process.Start(new ProcessStartInfo("mono", "\"" + pExe + "\" " + pArgs)
            {
                UseShellExecute = false, RedirectStandardOutput = pRedirect, WorkingDirectory = Path.GetDirectoryName(pExe)
            });
            m_Processes.Add(myProcess);
            return myProcess;
        }

        /// <summary>Program.exe verze pLocalVersion v launcheru, vydání pReleaseFile verze 2.0.0.0 na serveru.</summary>
        void Serve(string pLocalVersion, string pReleaseFile, string pSetupType)
        {
            Fake(pLocalVersion, Launcher("Program.exe"));
            Fake("2.0.0.0", Release(pReleaseFile));
            // Arguments: port, quoted release folder, and setup type (Copy or Setup in these
            // tests).
            Process myServer = Start(Path.Combine(Bin, "UpdateServer.exe"), String.Format("{0} \"{1}\" {2}", m_Port, Release(""), pSetupType), true);
            // e.Data is null once the stream ends, so that event adds nothing.
            myServer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Requests) m_Requests.Add(e.Data); };
            myServer.BeginOutputReadLine();
            // The server's first output line is taken as the sign that it is listening.
            WaitFor(() => Requests.Length > 0, "the server");
        }

        void RunLauncher(string pArgs, bool pWaitForExit = true)
        {
            Process myLauncher = Start(Launcher("SyvoTor.exe"), pArgs, false);
            // Tests that expect an error pass false and wait for the log line instead of the
            // launcher exit.
            if (pWaitForExit) WaitFor(() => myLauncher.HasExited, "the launcher to exit");
        }

        [Fact]
        public void UpToDate_SendsTicket_StartsProgramWithArgsAndDash()
        {
            Serve("2.0.0.0", "Program.exe", "Copy");
            RunLauncher("a b");
            // A single line: the launcher's arguments followed by a dash.
            Assert.Equal(new[] { "a b -" }, ProgramArgs());
            // The expected request line carries the ticket twice, in the query and after " Ticket:
            // ".
            Assert.Contains("/config?Ticket=" + m_Ticket + " Ticket: " + m_Ticket, Requests);
            Assert.Contains("CheckUpdateNeeded()", Log);
            Assert.Contains("s verzí 2.0.0.0", Log);
            // With equal versions nothing is downloaded.
            Assert.Equal(0, FileRequests);
        }

        /// <summary>pOldBackup: záloha Program.exe._bak, kterou dřívější aktualizace nesmazala.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CopyUpdate_DownloadsChecksAndMovesFiles_StartsUpdatedProgram(bool pOldBackup)
        {
            // A stale backup must be gone after the update (checked at the end).
            if (pOldBackup) File.WriteAllText(Launcher("Program.exe._bak"), "left by an earlier update");
            // An extra release file, so the update must download two files (FileRequests == 2).
            File.WriteAllText(Release("data.txt"), "new data");
            Serve("1.0.0.0", "Program.exe", "Copy");
            RunLauncher("a");
            Assert.Equal(new[] { "a -" }, ProgramArgs());
            Assert.Equal("2.0.0.0", FileVersionInfo.GetVersionInfo(Launcher("Program.exe")).FileVersion);
            Assert.Equal("new data", File.ReadAllText(Launcher("data.txt")));
            // The MD5 success line appears exactly once for both files.
            Assert.Single(Regex.Matches(Log, "Kontrola MD5 OK"));
            Assert.Equal(2, FileRequests);
            Assert.Empty(Directory.GetFiles(Launcher(""), "*._bak"));
            // The downloaded copy is not left behind in the download folder.
            Assert.False(File.Exists(Downloaded("Program.exe")));
        }

        /// <summary>Soubor vydání po startu serveru zmizí (stažení skončí 404) nebo se změní (nesedí MD5 z konfigurace).</summary>
        [Theory]
        [InlineData(null, "LOG_ERROR Download exception")]
        [InlineData("changed data", "LOG_ERROR The update is unsuccessful")]
        public void CopyUpdate_ReleaseChangedAfterConfig_ShowsError_DoesNotStartProgram(string pNewData, string pError)
        {
            File.WriteAllText(Release("data.txt"), "new data");
            Serve("1.0.0.0", "Program.exe", "Copy");
            // The config was already served from the original content, so the change here only
            // affects the file download.
            if (pNewData == null) File.Delete(Release("data.txt")); else File.WriteAllText(Release("data.txt"), pNewData);
            RunLauncher("a", false);
            WaitFor(() => Log.Contains(pError), "the error");
            Assert.Equal("1.0.0.0", FileVersionInfo.GetVersionInfo(Launcher("Program.exe")).FileVersion);
            Assert.Empty(ArgsOf(Launcher("Program.exe")));
        }

        [Fact]
        public void SetupUpdate_RunsSetup_ReusesGoodDownload_RedownloadsBadOne()
        {
            // In Setup mode the release Setup.exe is downloaded into the download folder and run
            // there; its args file gains one line per run.
            Serve("1.0.0.0", "Setup.exe", "Setup");
            for (int i = 1; i <= 3; i++)
            {
                // Before the third run the kept download is corrupted, so the MD5 check fails and
                // the file is fetched again.
                if (i == 3) File.WriteAllText(Downloaded("Setup.exe"), "broken");
                RunLauncher("a");
                WaitFor(() => ArgsOf(Downloaded("Setup.exe")).Length == i, "the setup");
                // Download counts after runs 1, 2 and 3: 1 (first download), 1 (good download
                // reused), 2 (bad one fetched again).
                Assert.Equal(new[] { 1, 1, 2 }[i - 1], FileRequests);
            }
            Assert.All(ArgsOf(Downloaded("Setup.exe")), a => Assert.StartsWith("/SILENT /NOCANCEL /NOICONS /LAUNCHERCHECKFROM=", a));
            Assert.Contains("Kontrola MD5 Chyba", Log);
            // The program itself is never started in Setup mode.
            Assert.Empty(ArgsOf(Launcher("Program.exe")));
        }

        [Theory]
        [InlineData("-NOUPD")]
        [InlineData("-NOLPD")]
        public void UpdateForbiddenByArg_LogsSetupError_DoesNotDownload(string pArg)
        {
            // Either argument stops the update: an error is logged with both versions, and nothing
            // is downloaded.
            Serve("1.0.0.0", "Setup.exe", "Setup");
            RunLauncher(pArg, false);
            WaitFor(() => Log.Contains("LOG_ERROR The update is unsuccessful"), "the setup error");
            Assert.Contains("s verzí 1.0.0.0", Log);
            Assert.Contains("FullVersion=2.0.0.0", Log);
            Assert.Equal(0, FileRequests);
        }

        [Fact]
        public void UnreadableConfig_IsLogged_ProgramStillStarted()
        {
            // No server is started, so the config request fails with a WebException; the launcher
            // logs it and still starts the program.
            Fake("1.0.0.0", Launcher("Program.exe"));
            RunLauncher("a");
            Assert.Equal(new[] { "a -" }, ProgramArgs());
            Assert.Contains("LOG_ERROR Chyba při zjištění, je potřeba provést update: System.Net.WebException", Log);
        }
    }
}
