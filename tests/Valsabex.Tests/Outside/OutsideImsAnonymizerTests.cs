/*
 * Runs ImsAnonymizer on a five-row table, with the tool's java.exe placed under jre/bin in a
 * temporary folder, then checks what the tool received and what ImsAnonymizer reports. The
 * constructor builds the folder from a program copied from the test output folder, and Dispose
 * deletes it. Run builds the rows, sets the date range and the shared MessageList, runs the tool,
 * and checks the logged exit code.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.Outside
{
    /// <summary>
    /// ImsAnonymizer starting the stand-in tool (stubs/ImsAnonymizerStub, built beside the tests) from
    /// a folder laid out like the anonymiser's: &lt;folder&gt;/jre/bin/java.exe.
    /// </summary>
    public class OutsideImsAnonymizerTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "valsabex-ims-" + Guid.NewGuid().ToString("N"));
        private readonly MessageList m_Log = new MessageList();

        public OutsideImsAnonymizerTests()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "jre", "bin"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImsAnonymizerStub.exe"), Path.Combine(m_Folder, "jre", "bin", "java.exe"));
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// The tests expect exit code 0 for the id 123, and exit code 2 with two error lines for
        /// FAILED.
        /// </summary>
        private ImsAnonymizer Run(string pImsId, bool pSuccess)
        {
            var myTable = new DataTable();
            myTable.Columns.Add("IDT");
            myTable.Columns.Add("PWZ");
            myTable.Columns.Add("PESEL");
            myTable.Columns.Add("DATASP", typeof(DateTime));
            // The rows are out of date order, and two fall just outside the range, so the received
            // lines show both the filtering and the sorting.
            myTable.Rows.Add("3", "3333333", "80010100003", new DateTime(2024, 1, 31));
            myTable.Rows.Add("1", "1111111", "80010100001", new DateTime(2023, 12, 31));
            myTable.Rows.Add("2", "2222222", "80010100002", new DateTime(2024, 1, 1));
            myTable.Rows.Add("4", "4444444", "80010100004", new DateTime(2024, 2, 1));
            myTable.Rows.Add("5", "5555555", "80010100005", new DateTime(2024, 1, 15));

            var myAnonymizer = new ImsAnonymizer(m_Folder, pImsId, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)) { Log = m_Log };

            Assert.Equal(pSuccess, myAnonymizer.Run(myTable));
            Assert.Contains(m_Log.Messages, m => m.Type == MsgType.Info && m.Description == "ExitCode: " + (pSuccess ? 0 : 2));
            return myAnonymizer;
        }

        [Fact]
        public void ImsAnonymizer_Run_SendsRowsInsideRangeByDate()
        {
            Assert.Equal("", Run("123", true).Errors);

            string[] myReceived = File.ReadAllLines(Path.Combine(m_Folder, "target", "received.txt"));
            // The first line is the command line, with the id padded to six digits as CODE16 (123
            // → 000123) and the range ends written as year-month-day.
            Assert.Equal($"-jar {m_Folder}/target\\ims-anonymize-other-1.0-SNAPSHOT.jar mode=CONSOLE CODE16=000123 dataOd=2024-01-01 dataDo=2024-01-31", myReceived[0]);
            // Rows inside the range, both end days included, are sent sorted by date, one per
            // line, as IDT|PWZ|PESEL|date.
            Assert.Equal(new[] { "2|2222222|80010100002|2024-01-01", "5|5555555|80010100005|2024-01-15", "3|3333333|80010100003|2024-01-31" }, myReceived.Skip(1));
        }

        [Fact]
        public void ImsAnonymizer_ToolFails_ReturnsFalseWithErrors()
        {
            string[] myErrors = { "ERROR: unknown CODE16", "ERROR: nothing anonymised" };

            // Errors holds each error line of the tool followed by a newline, and each line is
            // also logged, in order, as a separate Error message.
            Assert.Equal(string.Concat(myErrors.Select(e => e + Environment.NewLine)), Run("FAILED", false).Errors);
            Assert.Equal(myErrors, m_Log.Messages.Where(m => m.Type == MsgType.Error).Select(m => m.Description));
        }
    }
}
