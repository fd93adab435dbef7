/*
 * Tests the name/value stores built on SysBase: typed getters, required versus defaulted lookups,
 * names with several values, and the DataSet tables used by SysParam, SysMessage and SysCommand.
 * Each store keeps its entries in a DataTable exposed as Table. The tests check that adding and
 * editing leave no pending changes, and that a second store built on the same DataSet reuses the
 * table already there.
 */
using System;
using System.Data;
using Valsabex.Common;
using Valsabex.Service;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceSysTests
    {
        private static readonly Guid s_Guid = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff");

        [Fact]
        public void SqlService_SysBase_TypedValuesRoundTrip()
        {
            var mySys = new SysBase("Info");
            mySys.Add("Int", 42);
            mySys.Add("Dec", 12.5m);
            mySys.Add("Date", new DateTime(2024, 3, 5, 13, 5, 0));
            mySys.Add("Guid", s_Guid);
            mySys.Add("Yes", true);
            mySys.Add("No", false);
            // A name containing a quote is stored and read back unchanged.
            mySys.Add("O'Brien", "text");

            Assert.Equal(42, mySys.GetValueInt("Int"));
            Assert.Equal(42L, mySys.GetValueLng("Int"));
            Assert.Equal(42, mySys.GetValue<int>("Int"));
            Assert.Equal(12.5m, mySys.GetValueDecimal("Dec"));
            Assert.Equal(new DateTime(2024, 3, 5, 13, 5, 0), mySys.GetValueDateTime("Date"));
            Assert.Equal(s_Guid, mySys.GetValueGuid("Guid"));
            Assert.Equal(s_Guid, mySys.GetValueGuidSafe("Guid"));
            Assert.True(mySys.GetValueBool("Yes"));
            Assert.False(mySys.GetValueBool("No"));
            Assert.Equal("text", mySys.GetValue("O'Brien"));
            Assert.Equal(7, mySys.Count);
            Assert.Equal("Info", mySys.TableName);
            // GetChanges returns null, so added rows are left with no pending changes.
            Assert.Null(mySys.Table.GetChanges());
        }

        [Fact]
        public void SqlService_SysBase_MissingNames_RequiredThrowOptionalDefault()
        {
            var mySys = new SysBase("Info");
            mySys.Add("Pusty", "");
            // Required getters throw for a missing name, with GetValueBool throwing
            // IndexOutOfRangeException instead of a plain Exception.
            Assert.Throws<Exception>(() => mySys.GetValue("Brak"));
            Assert.Throws<Exception>(() => mySys.GetValue<int>("Brak"));
            Assert.Throws<IndexOutOfRangeException>(() => mySys.GetValueBool("Brak"));
            // With false a missing list throws; with true it comes back empty.
            Assert.Throws<Exception>(() => mySys.GetValueList("Brak", false));
            Assert.Empty(mySys.GetValueList("Brak", true));
            Assert.Equal("d", mySys.GetValue("Brak", "d"));
            Assert.True(mySys.GetValueBool("Brak", true));
            Assert.Equal(3, mySys.GetValueInt("Brak", 3));
            Assert.Equal(s_Guid, mySys.GetValueGuid("Brak", s_Guid));
            // The Safe getters return null for a missing name instead of throwing.
            Assert.Null(mySys.GetValueGuidSafe("Brak"));
            Assert.Null(mySys.GetValueSafe("Brak"));
            // IsEmpty is true both for a missing name and for an empty string, while IsExist tells
            // the two apart.
            Assert.True(mySys.IsEmpty("Brak"));
            Assert.True(mySys.IsEmpty("Pusty"));
            Assert.True(mySys.IsExist("Pusty"));
            Assert.False(mySys.IsExist("Brak"));
        }

        /// <summary>
        /// Only "1" and "TRUE" read as true; "0", "tak" and the empty string read as false.
        /// </summary>
        [Theory]
        [InlineData("1", true)]
        [InlineData("TRUE", true)]
        [InlineData("0", false)]
        [InlineData("tak", false)]
        [InlineData("", false)]
        public void SqlService_SysBase_BoolOnlyOneOrTrue(string pValue, bool pExpected)
        {
            var mySys = new SysBase("Info");
            mySys.Add("B", pValue);
            Assert.Equal(pExpected, mySys.GetValueBool("B"));
        }

        [Fact]
        public void SqlService_SysBase_ListsSetUpdateRemove()
        {
            var mySys = new SysBase("Info");
            // AddRange stores several values under one name, and GetValue then returns the first.
            mySys.AddRange("Ids", new[] { 1, 2 });
            mySys.AddRange("Longs", new[] { 9000000000L });
            mySys.AddRange("Guids", new[] { s_Guid });
            mySys.AddRange("Texts", new[] { "a", "b" });
            Assert.Equal(new[] { 1, 2 }, mySys.GetValueListInt("Ids", false));
            Assert.Equal(new[] { 9000000000L }, mySys.GetValueListLong("Longs", false));
            Assert.Equal(new[] { s_Guid }, mySys.GetValueListGuid("Guids", false));
            Assert.Equal(new[] { "a", "b" }, mySys.GetValues("Texts"));
            Assert.Equal("a", mySys.GetValue("Texts"));

            // Set replaces only the first value of an existing name (Texts becomes z, b) and adds
            // the name when it is missing, whereas Update requires the name to exist.
            mySys.Set("Texts", "z");
            mySys.Set("New", "n");
            Assert.Equal(new[] { "z", "b" }, mySys.GetValues("Texts", false));
            Assert.Equal(new[] { "n" }, mySys.GetValues("New"));
            mySys.Update("New", "m");
            Assert.Equal("m", mySys.GetValue("New"));
            Assert.Throws<Exception>(() => mySys.Update("Brak", "x"));

            // Remove drops a single value, the first one, leaving b; a missing name throws
            // IndexOutOfRangeException.
            mySys.Remove("Texts");
            Assert.Equal(new[] { "b" }, mySys.GetValues("Texts"));
            Assert.Throws<IndexOutOfRangeException>(() => mySys.Remove("Brak"));
            // Count is the number of stored values: Ids 2 + Longs 1 + Guids 1 + Texts 1 + New 1 =
            // 6.
            Assert.Equal(6, mySys.Count);
            Assert.Null(mySys.Table.GetChanges());
            mySys.RemoveAll();
            Assert.Equal(0, mySys.Count);
        }

        [Fact]
        public void SqlService_SysParam_SharesTableInDataSet()
        {
            var myDs = new DataSet();
            // The first SysParam puts a SysParam table in the DataSet, and the second finds it
            // with P already set; with a null DataSet the table name is still SysParam.
            var myFirst = new SysParam(myDs);
            myFirst.Add("P", 1);
            var mySecond = new SysParam(myDs);
            Assert.Same(myDs.Tables["SysParam"], mySecond.Table);
            Assert.Equal(1, mySecond.GetValueInt("P"));
            Assert.Equal("SysParam", new SysParam(null).TableName);
        }

        [Fact]
        public void SqlService_SysMessage_CountsAndDeletesByType()
        {
            var myDs = new DataSet();
            var myMsg = new SysMessage(myDs);
            myMsg.Add("E1", MsgType.Error, "sys", "user error");
            // A message added without a user description later reads back as an empty string.
            myMsg.Add("X1", MsgType.Exception, "sys");
            myMsg.Add("W1", MsgType.Warning, "sys", "user warning");
            myMsg.Add("W2", MsgType.WarningWithAgree, "sys", "agree?");
            myMsg.Add("I1", MsgType.Info, "sys", "info");

            // The type is stored as the enum name text.
            Assert.Equal("Error", myDs.Tables["SysMessage"].Rows[0]["Type"]);
            // Two each: ErrorCount covers Error and Exception, and WarningCount covers Warning and
            // WarningWithAgree.
            Assert.Equal(2, myMsg.ErrorCount);
            Assert.Equal(2, myMsg.WarningCount);
            Assert.True(myMsg.IsInfo);
            Assert.Equal(1, myMsg.CountType(MsgType.Exception));
            Assert.Equal(new[] { "user warning" }, myMsg.GetUserDescriptionList(MsgType.Warning));
            Assert.Equal("", myMsg.GetUserDescriptionList(MsgType.Exception)[0]);

            myMsg.Delete(MsgType.Info);
            // Deleting a type that has no messages (Stop) is accepted without error.
            myMsg.Delete(MsgType.Stop);
            Assert.False(myMsg.IsInfo);
            // The remaining descriptions keep insertion order, with the exception's empty
            // description in its place.
            Assert.Equal(new[] { "user error", "", "user warning", "agree?" }, myMsg.GetUserDescriptionList());
            Assert.Equal(4, myMsg.Count);
            Assert.Same(myMsg.Table, new SysMessage(myDs).Table);
        }

        [Fact]
        public void SqlService_SysCommand_NumbersCommandsInOrder()
        {
            var myDs = new DataSet();
            var myCmd = new SysCommand(myDs);
            myCmd.AddCommand("Srv", "Start", "p1");
            myCmd.AddCommand("Srv", "Stop");

            var myTable = myDs.Tables["SysCommand"];
            Assert.Same(myTable, myCmd.Table);
            // Ids are shorts numbered from 1 in the order commands are added, and an omitted Param
            // is stored as DBNull.
            Assert.Equal((short)1, myTable.Rows[0]["Id"]);
            Assert.Equal((short)2, myTable.Rows[1]["Id"]);
            Assert.Equal("p1", myTable.Rows[0]["Param"]);
            Assert.Equal(DBNull.Value, myTable.Rows[1]["Param"]);
            Assert.Null(myTable.GetChanges());
            Assert.Same(myTable, new SysCommand(myDs).Table);
            Assert.Equal("SysCommand", new SysCommand(null).TableName);
        }
    }
}
