/*
 * Runs an external Java anonymizer as a child process and feeds it records from a DataTable over
 * standard input, one per request. Run copies the rows whose DATASP lies in the date range, then
 * starts the process with the id and dates as arguments. Each "IMSDATA:" line the process writes
 * to standard output is answered with the next row, or with ".END" once the rows run out. Lines on
 * standard error are logged and collected in Errors, and Run reports success when the exit code is
 * 0.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using LogClientInterface;

namespace Valsabex.Common
{
    public class ImsAnonymizer
    {
        private readonly DateTime m_DateFrom;
        private readonly DateTime m_DateTo;
        private readonly string m_ImsId;
        /// <summary>
        /// Index of the next row to send; reset to 0 by each Run.
        /// </summary>
        private int m_CurrentRow;
        private DataTable m_ImsTable;

        /// <summary>
        /// Ids shorter than six characters are zero-padded on the left, so "123" becomes "000123";
        /// longer ids are kept as they are.
        /// </summary>
        public ImsAnonymizer(string anonymizerPath, string imsId, DateTime dateFrom, DateTime dateTo)
        {
            JavaPath = Path.Combine(anonymizerPath, @"jre\bin\java.exe");
            DefaultParams = @"-jar """ + Path.Combine(anonymizerPath, @"target\ims-anonymize-other-1.0-SNAPSHOT.jar") + @"""";
            m_ImsId = imsId;
            m_DateFrom = dateFrom;
            m_DateTo = dateTo;
            LogData = false;
            Log = null;
            if (m_ImsId.Length < 6)
            {
                m_ImsId = m_ImsId.PadLeft(6, '0');
            }
        }

        public string Errors { get; set; }

        public IMessage Log { get; set; }

        public bool LogData { get; set; }

        private string DefaultParams { get; }
        private string JavaPath { get; }

        public bool Run(DataTable pImsTable)
        {
            Errors = "";
            m_CurrentRow = 0;
            // Clone copies only the schema, so the filtered rows are imported into an empty table
            // with the same columns.
            m_ImsTable = pImsTable.Clone();
            Data.ImportRows(pImsTable.Select($"DATASP >= '{m_DateFrom}' AND DATASP <= '{m_DateTo}'"), m_ImsTable);

            WriteLog(MsgType.Info, $"ProcessStartInfo: JavaPath: {JavaPath}, Args: {DefaultParams} mode=CONSOLE CODE16={QuoteArgument(m_ImsId)} dataOd={m_DateFrom:yyyy-MM-dd} dataDo={m_DateTo:yyyy-MM-dd}");

            Process myProcess;
            var myProcessStartInfo =
                new ProcessStartInfo
                {
                    FileName = JavaPath,
                    Arguments = $"{DefaultParams} mode=CONSOLE CODE16={QuoteArgument(m_ImsId)} dataOd={m_DateFrom:yyyy-MM-dd} dataDo={m_DateTo:yyyy-MM-dd}",
                    UseShellExecute = false,
                    ErrorDialog = false,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
            myProcess = new Process
            {
                StartInfo = myProcessStartInfo
            };
            myProcess.Start();
            // Attaching the handlers after Start works because no events are raised until
            // BeginErrorReadLine and BeginOutputReadLine are called.
            myProcess.OutputDataReceived += myProcess_OutputDataReceived;
            myProcess.ErrorDataReceived += myProcess_ErrorDataReceived;

            myProcess.BeginErrorReadLine();
            myProcess.BeginOutputReadLine();

            // The parameterless WaitForExit also waits for the redirected output and error events
            // to finish, so Errors is complete before the exit code is read.
            myProcess.WaitForExit();

            WriteLog(MsgType.Info, $"ExitCode: {myProcess.ExitCode}");

            using (myProcess)
                return myProcess.ExitCode == 0;
        }

        /// <summary>
        /// Removes embedded quotes and trailing backslashes before wrapping the value in quotes,
        /// because a backslash just before the closing quote would escape it when the command line
        /// is split into arguments.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + value.Replace("\"", "").TrimEnd('\\') + "\"";
        }

        private void myProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                WriteLog(MsgType.Error, e.Data);
                Errors += e.Data + Environment.NewLine;
            }
        }

        private void myProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (LogData)
            {
                WriteLog(MsgType.Info, $"OUT: {e.Data}");
            }

            // Each "IMSDATA:" line requests one record. Rows go out in table order as
            // "IDT|PWZ|PESEL|yyyy-MM-dd", and after the last row every further request receives
            // ".END".
            if (e.Data == "IMSDATA:")
            {
                if (m_ImsTable.Rows.Count > m_CurrentRow)
                {
                    DataRow row = m_ImsTable.Rows[m_CurrentRow];
                    string idt = gm.cStrNull(row["IDT"]);
                    string pwz = gm.cStrNull(row["PWZ"]);
                    string pesel = gm.cStrNull(row["PESEL"]);
                    DateTime date = gm.cDateNull(row["DATASP"]);
                    m_CurrentRow++;

                    string csv = $"{idt}|{pwz}|{pesel}|{date:yyyy-MM-dd}";

                    if (LogData)
                    {
                        WriteLog(MsgType.Info, $"IN:{csv} ");
                    }

                    ((Process) sender).StandardInput.WriteLine(csv);
                }
                else
                {
                    if (LogData)
                    {
                        WriteLog(MsgType.Info, "OUT: .END");
                    }

                    ((Process) sender).StandardInput.WriteLine(".END");
                }

            }
        }
        private void WriteLog(MsgType pMsgType, string pMsg)
        {
            if (Log != null)
            {
                Log.AddMessage("", pMsgType, pMsg);
            }
        }
    }
}
