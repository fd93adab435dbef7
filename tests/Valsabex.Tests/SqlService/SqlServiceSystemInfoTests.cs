/*
 * Tests for the request and response wrappers around a DataSet. Wrapping a set adds the SysCommand
 * and SysParam tables, and the response also adds SysMessage. The tests check clearing, resetting
 * and shrinking those tables, copying chosen tables in with MergeData, and reading status flags
 * from the messages. Each test builds its own DataSet, so no state is shared between them. Table
 * names are compared through a sorted, comma-joined string, so the order in which tables are added
 * does not matter.
 */
using System.Data;
using System.Linq;
using Valsabex.Common;
using Valsabex.Service;
using Xunit;
using ModifyArea = Valsabex.Service.RequestSystemInfo.ModifyArea;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceSystemInfoTests
    {
        /// <summary>
        /// Exists only as the generic argument, to show that the typed wrappers build and expose an
        /// instance of this exact DataSet subclass.
        /// </summary>
        private class SqlServiceDs : DataSet
        {
        }

        /// <summary>
        /// Sorts before joining, so a set holding Dane, SysParam and SysCommand always gives
        /// "Dane,SysCommand,SysParam".
        /// </summary>
        private static string Names(DataSet pDs) => string.Join(",", pDs.Tables.Cast<DataTable>().Select(x => x.TableName).OrderBy(x => x));

        [Fact]
        public void SqlService_Request_HoldsCommandsAndParameters()
        {
            var myDs = new DataSet();
            myDs.Tables.Add("Dane");
            // Wrapping a set that already has a user table keeps that table and adds the two
            // system tables next to it.
            var myRequest = new RequestSystemInfo(myDs);
            myRequest.Commands.AddCommand("Srv", "Run");
            myRequest.Param.Add("P", 1);
            myRequest.ExtendedInfo = new byte[] { 1 };

            Assert.Equal("Dane,SysCommand,SysParam", Names(myRequest.Ds));
            // A second wrapper over the same DataSet reads back P = 1, so parameters live in the
            // set's SysParam table and not in the wrapper object.
            Assert.Equal(1, new RequestSystemInfo(myDs).Param.GetValueInt("P"));

            // ClearSysInfo empties the system tables but keeps them, together with the user table
            // Dane. The Param wrapper must still point at the very same SysParam table object, not
            // at a new one.
            myRequest.ClearSysInfo();
            Assert.Equal("Dane,SysCommand,SysParam", Names(myDs));
            Assert.Equal(0, myRequest.Commands.Table.Rows.Count);
            Assert.Equal(0, myRequest.Param.Count);
            Assert.Same(myDs.Tables["SysParam"], myRequest.Param.Table);
            Assert.Null(myRequest.ExtendedInfo);

            myRequest.Param.Add("P", 1);
            // Reset also drops non-system tables such as Dane and leaves only empty system tables.
            myRequest.Reset();
            Assert.Equal("SysCommand,SysParam", Names(myDs));
            Assert.Equal(0, myRequest.Param.Count);
        }

        /// <summary>
        /// In the source, A has one accepted row plus one added row, and B has one accepted row.
        /// CompleteTable copies A's 2 rows and B's 1 row. ChangesOnly copies only A's added row and
        /// brings no B table at all. ChangesWithSchema brings B as an empty table. "Brak" is absent
        /// from the source and must not fail, and C is never listed, so it is never copied.
        /// </summary>
        [Theory]
        [InlineData(ModifyArea.CompleteTable, 2, 1)]
        [InlineData(ModifyArea.ChangesOnly, 1, -1)]
        [InlineData(ModifyArea.ChangesWithSchema, 1, 0)]
        public void SqlService_Request_MergeData_CopiesChosenTables(ModifyArea pMode, int pRowsA, int pRowsB)
        {
            var mySrc = new DataSet();
            var myA = mySrc.Tables.Add("A");
            myA.Columns.Add("Id", typeof(int));
            myA.Rows.Add(1);
            myA.AcceptChanges();
            myA.Rows.Add(2);
            var myB = mySrc.Tables.Add("B");
            myB.Columns.Add("Id", typeof(int));
            myB.Rows.Add(3);
            myB.AcceptChanges();
            mySrc.Tables.Add("C");

            var myRequest = new RequestSystemInfo();
            myRequest.MergeData(mySrc, new[] { "A", "B", "Brak" }, pMode);

            Assert.Equal(pRowsA, myRequest.Ds.Tables["A"].Rows.Count);
            // Here -1 stands for table B being absent from the request's set.
            Assert.Equal(pRowsB, myRequest.Ds.Tables["B"]?.Rows.Count ?? -1);
            Assert.False(myRequest.Ds.Tables.Contains("C"));
        }

        /// <summary>
        /// Per these cases, StatusOk needs exactly one STATUS message; two of them, or none, give
        /// false. Stop sets IsSTOP and WarningWithAgree sets IsUserActionReq. An Error or Exception
        /// message turns all three flags false, even next to Stop or WarningWithAgree.
        /// </summary>
        [Theory]
        [InlineData(1, new MsgType[0], true, false, false)]
        [InlineData(1, new[] { MsgType.Stop, MsgType.Warning }, true, true, false)]
        [InlineData(1, new[] { MsgType.WarningWithAgree }, true, false, true)]
        [InlineData(2, new MsgType[0], false, false, false)]
        [InlineData(0, new[] { MsgType.Info }, false, false, false)]
        [InlineData(1, new[] { MsgType.Stop, MsgType.Error }, false, false, false)]
        [InlineData(1, new[] { MsgType.WarningWithAgree, MsgType.Exception }, false, false, false)]
        public void SqlService_Response_StatusFlagsFromMessages(int pStatusOk, MsgType[] pOthers, bool pOk, bool pStop, bool pUserAction)
        {
            var myResponse = new ResponseSystemInfo();
            for (var i = 0; i < pStatusOk; i++)
                myResponse.Message.Add("STATUS", MsgType.Info, "OK");
            foreach (var myType in pOthers)
                myResponse.Message.Add("M", myType, "x");

            Assert.Equal(pOk, myResponse.StatusOk);
            Assert.Equal(pStop, myResponse.IsSTOP);
            Assert.Equal(pUserAction, myResponse.IsUserActionReq);
            // IsActionFinish is expected to be true only when the status is OK and neither a stop
            // nor a user action is pending.
            Assert.Equal(pOk && !pStop && !pUserAction, myResponse.IsActionFinish);
        }

        [Fact]
        public void SqlService_Response_ClearsShrinksAndResetsTables()
        {
            var myDs = new DataSet();
            var myParent = myDs.Tables.Add("Parent");
            myParent.Columns.Add("Id", typeof(int));
            var myChild = myDs.Tables.Add("Child");
            myChild.Columns.Add("ParentId", typeof(int));
            // The relation between Parent and Child makes Shrink and ClearNonSysData deal with
            // tables that depend on each other.
            myDs.Relations.Add("R", myParent.Columns["Id"], myChild.Columns["ParentId"]);
            var myResponse = new ResponseSystemInfo(myDs);
            myResponse.Message.Add("STATUS", MsgType.Info, "OK");
            myResponse.Commands.AddCommand("Srv", "Run");
            // The names come back in this fixed order, whichever tables hold rows.
            Assert.Equal(new[] { "SysCommand", "SysMessage", "SysParam" }, myResponse.SystemTableNames);

            // With no parameter added, Shrink is expected to drop only the empty SysParam table.
            // The user tables stay, even though they are empty too.
            myResponse.Shrink();
            Assert.Equal("Child,Parent,SysCommand,SysMessage", Names(myDs));

            // Removes Parent and Child despite the relation between them, keeping only the system
            // tables that are present.
            myResponse.ClearNonSysData();
            Assert.Equal("SysCommand,SysMessage", Names(myDs));

            myDs.Tables.Add("Dane");
            // ClearSysInfo brings back the missing SysParam table and keeps the user table Dane.
            // With the messages gone, StatusOk turns false.
            myResponse.ClearSysInfo();
            Assert.Equal("Dane,SysCommand,SysMessage,SysParam", Names(myDs));
            Assert.Equal(0, myResponse.Message.Count);
            Assert.False(myResponse.StatusOk);

            myResponse.Message.Add("STATUS", MsgType.Info, "OK");
            // Reset removes Dane and leaves all three system tables, empty.
            myResponse.Reset();
            Assert.Equal("SysCommand,SysMessage,SysParam", Names(myDs));
            Assert.Equal(0, myResponse.Message.Count);
        }

        [Fact]
        public void SqlService_TypedDataSet_IsTheWrappedDataSet()
        {
            // The parameterless typed constructor creates the subclass itself and still adds the
            // system tables to it.
            var myRequest = new RequestSystemInfo<SqlServiceDs>();
            Assert.IsType<SqlServiceDs>(myRequest.Ds);
            Assert.True(myRequest.Ds.Tables.Contains("SysParam"));
            var myResponse = new ResponseSystemInfo<SqlServiceDs>();
            Assert.IsType<SqlServiceDs>(myResponse.Ds);
            Assert.True(myResponse.Ds.Tables.Contains("SysMessage"));
        }
    }
}
