/*
 * Runs the file, process and timing helpers against the real disk and real processes. Zip archives
 * are built from files written into a per-test temporary folder, then read back by entry name, by
 * index and from streams, and the GZip and zip helpers are round-tripped in memory. A DataSet is
 * sent through compression and back. The remaining tests check DirHelper naming and sizing, Shell
 * exit codes and process counts, the running-instance lookup, and StopWatch checkpoints. The
 * constructor creates the folder and Dispose deletes it recursively.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.CommonUtils
{
    public class CommonUtilsFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, and the GUID suffix gives each instance its
        /// own folder, so every test starts empty.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "CommonUtilsFileTests_" + Guid.NewGuid().ToString("N"));

        public CommonUtilsFileTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private string WriteFile(string pName, string pText)
        {
            string myPath = Path.Combine(m_Dir, pName);
            File.WriteAllText(myPath, pText);
            return myPath;
        }

        private static string ReadAll(Stream pStream)
        {
            // Rewinds so the text is read from the start wherever the helper left the position;
            // the stream must therefore be seekable.
            pStream.Position = 0;
            return new StreamReader(pStream).ReadToEnd();
        }

        [Fact]
        public void ZipHelper_CompressesFilesAndExtractsThem()
        {
            string myZip = Path.Combine(m_Dir, "a.zip");
            ZipHelper.Compress(myZip, WriteFile("one.txt", "jeden"), WriteFile("two.txt", "dwa"));

            using (var myArchive = ZipFile.OpenRead(myZip))
                Assert.Equal(new[] { "one.txt", "two.txt" }, ZipHelper.GetFileList(myArchive));

            string myOut = Path.Combine(m_Dir, "out");
            Directory.CreateDirectory(myOut);
            var myFiles = ZipHelper.DecompressArchive(myZip, myOut);
            // Sorting makes the check independent of the order in which DecompressArchive lists
            // the extracted paths, so myFiles[1] is two.txt.
            myFiles.Sort();
            Assert.Equal(new[] { Path.Combine(myOut, "one.txt"), Path.Combine(myOut, "two.txt") }, myFiles);
            Assert.Equal("dwa", File.ReadAllText(myFiles[1]));

            string mySingle = Path.Combine(m_Dir, "single.txt");
            ZipHelper.DecompressFile(myZip, mySingle, "one.txt");
            Assert.Equal("jeden", File.ReadAllText(mySingle));

            // Index 1 is the second entry added to the archive, two.txt, matching the order that
            // GetFileList reported above.
            Assert.Equal("dwa", ReadAll(ZipHelper.DecompressFileFromStreamByIndex(File.OpenRead(myZip), 1)));
            Assert.Equal("jeden", ReadAll(ZipHelper.DecompressFileFromStream(File.OpenRead(myZip), "one.txt")));
            // An entry name that is not in the archive gives null rather than an exception.
            Assert.Null(ZipHelper.DecompressFileFromStream(File.OpenRead(myZip), "brak.txt"));
        }

        [Fact]
        public void ZipHelper_CompressesStreamsInMemory()
        {
            var mySource = new MemoryStream(Encoding.UTF8.GetBytes("zawartość strumienia"));
            // mySource is used again for the zip round trip after the GZip round trip has read it,
            // so the test relies on each compress helper reading its source from the start.
            Assert.Equal("zawartość strumienia", ReadAll(ZipHelper.DecompressGZStream(ZipHelper.CompressGZStream(mySource, "x.txt"))));
            Assert.Equal("zawartość strumienia", ReadAll(ZipHelper.DecompressFileFromStream(ZipHelper.CompressZipStream(mySource, "x.txt"), "x.txt")));

            var myZip = ZipHelper.CompressStreamDictionary(new Dictionary<string, string> { { "a.txt", "ą" }, { "b.txt", "bb" } });
            // The returned stream is expected rewound to 0, so a caller can read the archive
            // straight away.
            Assert.Equal(0, myZip.Position);
            byte[] myBytes = ((MemoryStream)myZip).ToArray();
            // The non-ASCII letter checks that entry text is written and read back in the same
            // encoding.
            Assert.Equal("ą", ReadAll(ZipHelper.DecompressFileFromStream(new MemoryStream(myBytes), "a.txt")));
            Assert.Equal("bb", ReadAll(ZipHelper.DecompressFileFromStream(new MemoryStream(myBytes), "b.txt")));
        }

#pragma warning disable CS0618 // DataSetCompressor jest Obsolete, ale nadal obsługiwany
        [Fact]
        public void DataSetCompressor_RoundTripsDataSet()
        {
            var myDs = new DataSet("Zestaw");
            DataTable myTable = myDs.Tables.Add("Towary");
            myTable.Columns.Add("Id", typeof(int));
            myTable.Columns.Add("Nazwa", typeof(string));
            myTable.Rows.Add(1, "Apap");
            myTable.Rows.Add(2, DBNull.Value);

            DataSet myBack = DataSetCompressor.Decompress(DataSetCompressor.Compress(myDs));
            Assert.Equal("Zestaw", myBack.DataSetName);
            // The second row checks that DBNull survives the round trip, and the column check that
            // Id keeps its int type.
            Assert.Equal(new object[] { 2, DBNull.Value }, myBack.Tables["Towary"].Rows[1].ItemArray);
            Assert.Equal(typeof(int), myBack.Tables["Towary"].Columns["Id"].DataType);
            // A null input gives an empty DataSet rather than an exception.
            Assert.Empty(DataSetCompressor.Decompress(null).Tables);
        }
#pragma warning restore CS0618

        [Fact]
        public void DirHelper_GivesFreshFileName_AndTopLevelSize()
        {
            // The name points into the given folder with the given extension, but no file is
            // created for it.
            string myName = DirHelper.GetUniqueFileName(m_Dir, ".tmp");
            Assert.Equal(m_Dir, Path.GetDirectoryName(myName));
            Assert.Equal(".tmp", Path.GetExtension(myName));
            Assert.False(File.Exists(myName));

            WriteFile("a.txt", "abc");
            WriteFile("b.dat", "12345");
            Directory.CreateDirectory(Path.Combine(m_Dir, "sub"));
            WriteFile(Path.Combine("sub", "c.txt"), "not counted");
            // Only the two top-level files count: 3 bytes of "abc" plus 5 of "12345" give 8, and
            // the 11 bytes inside sub are left out.
            Assert.Equal(8, DirHelper.GetDirectorySize(m_Dir));
        }

        [Theory]
        [InlineData("/bin/sh", "-c \"exit 3\"", 5000, 3)]
        [InlineData("/bin/sh", "-c \"sleep 2\"", 100, -2)]
        public void Shell_Execute_GivesExitCodeTimeoutOrFailure(string pFile, string pArgs, int pWait, int pExpected)
        {
            // In the first case the shell exits with 3 inside the 5000 ms wait, so that exit code
            // is returned. In the second, sleep 2 outlasts the 100 ms wait and Execute gives -2.
            Assert.Equal(pExpected, Shell.Execute(pFile, pArgs, pWait));
        }

        [Fact]
        public void Shell_ExecuteAndCountProcesses()
        {
            Assert.True(Shell.Execute("/bin/true"));
            // A program that cannot be started gives false rather than an exception.
            Assert.False(Shell.Execute("/nonexistent/program", "-x"));
            Assert.True(Shell.GetProcessCount(Process.GetCurrentProcess().ProcessName) >= 1);
            // A random name that matches no process gives a count of 0.
            Assert.Equal(0, Shell.GetProcessCount("no-such-process-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void AppDiagnostic_FindsOnlyThisInstance()
        {
            // Pod Mono inne procesy zarządzane mają nazwę "mono-sgen", więc druga instancja nie jest tu widoczna.
            Assert.Contains(AppDiagnostic.GetAppInstancesRunningProcesses(), x => x.Id == Process.GetCurrentProcess().Id);
            // The current process is among the instances found, yet IsAppOtherInstanceRunning is
            // false, so the process does not count itself as another instance.
            Assert.False(AppDiagnostic.IsAppOtherInstanceRunning());
        }

        [Fact]
        public void StopWatch_MeasuresCheckpoints_AndResetClearsThem()
        {
            var myWatch = new StopWatch(true);
            Thread.Sleep(20);
            myWatch.SetCheckpoint();
            Thread.Sleep(20);
            myWatch.SetStop();

            // SetCheckpoint adds one span and SetStop adds another, each measured from the
            // previous mark. The 15 ms bound leaves room below the 20 ms sleep for timer
            // granularity.
            Assert.Equal(2, myWatch.TimeList.Count);
            Assert.True(myWatch.LastTimeSpan.TotalMilliseconds >= 15);
            Assert.Equal(myWatch.TimeList[1], myWatch.LastTimeSpan);
            Assert.Equal(myWatch.TimeList[0] + myWatch.TimeList[1], myWatch.SummaryTimeSpan);
            // Each span is written as whole milliseconds followed by "; ", including the last one.
            Assert.Matches(@"^\d+ms; \d+ms; $", myWatch.MeasurementText);

            myWatch.Reset();
            Assert.Equal("", myWatch.MeasurementText);
            Assert.Equal(TimeSpan.Zero, myWatch.SummaryTimeSpan);
            // After Reset the list is empty, so one SetStop gives a single span, which is also the
            // whole sum.
            myWatch.SetStop();
            Assert.Single(myWatch.TimeList);
            Assert.Equal(myWatch.LastTimeSpan, myWatch.SummaryTimeSpan);
        }
    }
}
