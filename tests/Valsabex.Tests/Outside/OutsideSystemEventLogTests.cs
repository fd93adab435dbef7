/*
 * Writes an information entry and an error entry with an exception through SystemEventLog, then
 * reads them back from Mono's file-based event log, filtered by source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.Outside
{
    public class OutsideSystemEventLogTests
    {
        /// <summary>
        /// Mono serves the event log from files when MONO_EVENTLOG_TYPE=local:&lt;folder&gt;, read at each
        /// new EventLog, so the test points it at a folder of its own.
        /// </summary>
        [Fact]
        public void SystemEventLog_WritesInformationAndError()
        {
            string myFolder = Path.Combine(Path.GetTempPath(), "valsabex-eventlog-" + Guid.NewGuid().ToString("N"));
            // The variable is set for the whole process before any EventLog is created, and it is
            // not reset afterwards.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + myFolder);
            string mySource = "ValsabexTest";

            SystemEventLog.SaveToSystemLog(mySource, "Start programu");
            SystemEventLog.SaveToSystemLog(mySource, new InvalidOperationException("Brak bazy"), "Błąd połączenia");

            // LogNameFromSourceName finds the log that the source was registered in when the first
            // entry was written.
            using (var myLog = new EventLog(EventLog.LogNameFromSourceName(mySource, ".")))
            {
                var myEntries = myLog.Entries.Cast<EventLogEntry>().Where(e => e.Source == mySource).ToList();
                Assert.Equal("Information Error", string.Join(" ", myEntries.Select(e => e.EntryType)));
                Assert.Equal("Start programu", myEntries[0].Message);
                Assert.StartsWith("Błąd połączenia\r\nSystem.InvalidOperationException: Brak bazy", myEntries[1].Message);
            }
            // The folder is removed only when every assertion passes.
            Directory.Delete(myFolder, true);
        }
    }
}
