/*
 * Checks the Data helper class of Valsabex.Common against small in-memory tables and datasets
 * built by the fixture. It covers relations and cascading, copying and merging rows, joins, and
 * cross joins written back to connection tables. It also covers negative key generation, audit
 * fields, column renaming, trimming, value comparison, value lists and schema checks. Each test
 * builds its own tables, so none depends on another; CompanySet supplies a three-level parent and
 * child chain for the relation tests.
 */
using System;
using System.Data;
using System.Linq;
using Valsabex.Common;
using Xunit;
using static Valsabex.Tests.CommonData.CommonDataFixture;

namespace Valsabex.Tests.CommonData
{
    public class CommonDataToolkitTests
    {
        /// <summary>
        /// Company 1 owns project 10, which owns task 100; company 2 owns project 11, which has no
        /// tasks. The two AddDsRelation calls link the tables by key so that parent key changes can
        /// cascade.
        /// </summary>
        private static DataSet CompanySet()
        {
            var myDs = new DataSet();
            myDs.Tables.Add(Table("dtCompany", "Id*:Int32,Name:String", 1, "A", 2, "B"));
            myDs.Tables.Add(Table("dtProject", "IdProject*:Int32,IdCompany:Int32", 10, 1, 11, 2));
            myDs.Tables.Add(Table("dtTask", "IdTask*:Int32,IdProject:Int32", 100, 10));
            Data.AddDsRelation(myDs, "dtCompany", "Id", "dtProject", "IdCompany");
            Data.AddDsRelation(myDs, "dtProject", "IdProject", "dtTask", "IdProject");
            return myDs;
        }

        [Fact]
        public void Relations_CascadeChildTablesCopyAndClear()
        {
            var myDs = CompanySet();
            // Changing company 1's key to 5 is expected to reach project 10 through the relation.
            myDs.Tables["dtCompany"].Rows.Find(1)["Id"] = 5;
            Assert.Equal(5, myDs.Tables["dtProject"].Rows.Find(10)["IdCompany"]);
            // With true, child tables are gathered down the whole chain; with false, only the
            // direct child dtProject is returned.
            Assert.Equal(new[] { "dtProject", "dtTask" }, Data.GetChildTables(myDs.Tables["dtCompany"], true).Select(t => t.TableName));
            Assert.Single(Data.GetChildTables(myDs.Tables["dtCompany"], false));

            var myCopy = new DataSet();
            // Copying the company table with its child relations brings along both child tables
            // and the relation named Relation_dtProject_dtTask.
            Data.MergeTableWithChildRelations(myCopy, myDs.Tables["dtCompany"]);
            Assert.Equal(3, myCopy.Tables.Count);
            Assert.True(myCopy.Relations.Contains("Relation_dtProject_dtTask"));

            // Clearing the relations is expected to drop the foreign-key constraints on the child
            // tables as well.
            Data.ClearDsRelations(myDs);
            Assert.Empty(myDs.Relations);
            Assert.Empty(myDs.Tables["dtProject"].Constraints);
            // The true flag removes the child tables too, so the copied set ends up empty.
            Data.RemoveTableSafe(myCopy, "dtCompany", true);
            Assert.Empty(myCopy.Tables);
        }

        [Fact]
        public void Relations_MissingTableOrUnpairedColumnsFailTheAssertion()
        {
            var myDs = CompanySet();
            // A missing parent table fails with the assertion text shown. Two parent columns
            // against one child column also fail.
            var myEx = Assert.Throws<Exception>(() => Data.AddDsRelation(myDs, "dtNone", "Id", "dtProject", "IdCompany"));
            Assert.Equal("Assertion failed: Brak tabeli parent!", myEx.Message);
            Assert.Throws<Exception>(() => Data.AddDsRelation(myDs, "dtCompany", new[] { "Id", "Name" }, "dtProject", new[] { "IdCompany" }));
        }

        [Fact]
        public void Copy_TablesRowsAndChangedValuesOnly()
        {
            var mySrc = Table("T", "Id*:Int32,Name:String,Note:String", 1, "a", "x", 2, "b", "y");
            // CopyTable over selected rows keeps their full values. Given column names, it copies
            // only those columns, in that order.
            Assert.Equal(new object[] { 2, "b", "y" }, Data.CopyTable(mySrc.Select("Id > 1")).Rows[0].ItemArray);
            Assert.Equal(new[] { "Id", "Note" }, Data.CopyTable(mySrc, "Id", "Note").Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            var myDst = mySrc.Clone();
            // RowsCopy adds only the source rows matching the filter, here the row with Id 2.
            Data.RowsCopy(mySrc, myDst, "Name = 'b'");
            Assert.Equal(2, Assert.Single(myDst.Rows.Cast<DataRow>())["Id"]);

            var myTarget = mySrc.Copy();
            mySrc.Rows[0]["Note"] = "z";
            // The rows are identical, so nothing is copied, false is returned and the target row
            // stays Unchanged.
            Assert.False(Data.RowCopyChangesOnly(mySrc.Rows[1], myTarget.Rows[1]));
            Assert.Equal(DataRowState.Unchanged, myTarget.Rows[1].RowState);
            // Note is the only differing column. Naming it makes the call return false, so a named
            // column is left out of the comparison; the plain call then copies "z" and returns
            // true.
            Assert.False(Data.RowCopyChangesOnly(mySrc.Rows[0], myTarget.Rows[0], "Note"));
            Assert.True(Data.RowCopyChangesOnly(mySrc.Rows[0], myTarget.Rows[0]));
            Assert.Equal("z", myTarget.Rows[0]["Note"]);
        }

        [Fact]
        public void Merge_AddedModifiedAndDeletedRowsReachTheTarget()
        {
            var mySrc = Table("T", "Id*:Int32,Name:String", 1, "a", 2, "b");
            var myDst = mySrc.Copy();
            mySrc.Rows.Find(1)["Name"] = "a2";
            mySrc.Rows.Find(2).Delete();
            mySrc.Rows.Add(3, "c");
            // Merge is expected to carry the modified row, the deletion and the added row into the
            // copy. The deleted row stays in Rows with state Deleted, so it is checked by index.
            Data.Merge(mySrc, myDst);
            Assert.Equal("a2", myDst.Rows.Find(1)["Name"]);
            Assert.Equal(DataRowState.Deleted, myDst.Rows[1].RowState);
            Assert.Equal("c", myDst.Rows.Find(3)["Name"]);
        }

        [Fact]
        public void MergeChanges_AddsMissingTable_WithDeletedDropsRowsGoneFromSource()
        {
            var mySrc = new DataSet();
            mySrc.Tables.Add(Table("T", "Id*:Int32,Name:String", 1, "a"));
            var myDst = new DataSet();
            // The target has no table T, so T is added with its rows. The unknown table name is
            // passed over without an exception.
            Data.MergeChangesSafe(mySrc, myDst, "T", "NoSuchTable");
            Assert.Equal("a", myDst.Tables["T"].Rows.Find(1)["Name"]);

            myDst.Tables["T"].Rows.Add(2, "b");
            myDst.AcceptChanges();
            mySrc.Tables["T"].Rows[0]["Name"] = "a2";
            // Row 2 exists only in the target, so merging with deletions marks it Deleted while
            // row 1 takes the new name.
            Data.MergeChangesWithDeleted(mySrc, myDst, "T");
            Assert.Equal("a2", myDst.Tables["T"].Rows.Find(1)["Name"]);
            Assert.Equal(DataRowState.Deleted, myDst.Tables["T"].Rows[1].RowState);
        }

        [Fact]
        public void MergeChangesOnly_Tables_SkipsDeletedSourceRows()
        {
            var mySrc = Table("T", "Id*:Int32,Name:String", 1, "a", 2, "b");
            var myDst = mySrc.Copy();
            mySrc.Rows[0]["Name"] = "a2";
            mySrc.Rows[1].Delete();
            mySrc.Rows.Add(3, "c");
            // Modified and added rows are copied but the deletion is not, so the target keeps b
            // alongside a2 and c.
            Data.MergeChangesOnly(mySrc, myDst);
            Assert.Equal(new object[] { "a2", "b", "c" }, myDst.Select().Select(r => r["Name"]));
        }

        [Fact]
        public void DeleteRows_FilteredOrAll_AddedAndDeletedRowsAllowed()
        {
            var myTable = Table("T", "Id*:Int32", 1, 2, 3);
            myTable.Rows.Add(4);
            // Rows 1 to 3 are accepted and row 4 is only added. The filter matches 3 and 4: row 3
            // is marked Deleted and the added row 4 disappears. Deleting everything after adding 5
            // leaves rows 1, 2 and 3 as Deleted, so Rows.Count is 3 while Select returns nothing.
            Data.DeleteRows(myTable, "Id > 2");
            Assert.Equal(new object[] { 1, 2 }, myTable.Select().Select(r => r["Id"]));
            myTable.Rows.Add(5);
            Data.DeleteRows(myTable);
            Assert.Empty(myTable.Select());
            Assert.Equal(3, myTable.Rows.Count);
        }

        [Fact]
        public void Join_InnerRenamesClashingColumns_LeftKeepsUnmatchedParents()
        {
            var myFirst = Table("First", "Id*:Int32,Name:String", 1, "a", 2, "b");
            var mySecond = Table("Second", "Id*:Int32,FirstId:Int32,Name:String", 10, 1, "x", 11, 1, "y");
            // This is an inner join on First.Id = Second.FirstId. Second's clashing column names
            // get the suffix _Second. Both Second rows match Id 1, giving two rows, and First row
            // 2 is dropped.
            var myInner = Data.JoinTables(myFirst, mySecond, "Id", "FirstId", false);
            Assert.Equal(new[] { "Id", "Name", "Id_Second", "FirstId", "Name_Second" }, myInner.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "x", "y" }, myInner.Select("Id = 1").Select(r => r["Name_Second"]));
            Assert.Equal(2, myInner.Rows.Count);

            // The left join keeps First row 2 with DBNull in the Second columns, giving three
            // rows.
            var myLeft = Data.JoinLeftTables(myFirst, mySecond, "Id", "FirstId", false);
            Assert.Equal(3, myLeft.Rows.Count);
            Assert.Equal(DBNull.Value, myLeft.Select("Id = 2")[0]["Name_Second"]);
        }

        [Fact]
        public void CrossJoin_PrepareMarksSelected_ToConAddsCheckedAndDeletesUnchecked()
        {
            var myDs = new DataSet();
            myDs.Tables.Add(Table("dtUser", "IdUser*:Int32,Login:String", 1, "u1", 2, "u2"));
            myDs.Tables.Add(Table("dtRole", "IdRole*:Int32,RoleName:String", 7, "r7", 8, "r8"));
            // The connection table holds one existing pair, user 1 with role 8, under an Int64
            // key.
            var myCon = Table("con", "Id*:Int64,IdUser:Int32,IdRole:Int32", 1L, 1, 8);

            // The cross table is added to the dataset under both table names plus "Con". It has
            // one row per user and role pair (2 × 2 = 4), IsChecked set for pairs already in con,
            // and a column named by the given expression.
            var myCross = Data.CrossJoinPrepare(myDs, myDs.Tables["dtUser"].Columns["IdUser"], myDs.Tables["dtRole"].Columns["IdRole"], myCon, "dtRole.RoleName");
            Assert.Same(myCross, myDs.Tables["dtUserdtRoleCon"]);
            Assert.Equal(4, myCross.Rows.Count);
            Assert.Equal("r8", Assert.Single(myCross.Select("IsChecked = true"))["dtRole.RoleName"]);
            Assert.Equal(1, myCross.Select("IsChecked = true")[0]["IdUser"]);

            Data.SetValue(false, myCross.Select(), "IsChecked");
            // After all marks are cleared, CrossJoinSelectValues restores IsChecked from con by
            // matching the named columns, so pair 1/8 is checked again.
            Data.CrossJoinSelectValues(myCross, myCon, "IdUser", "IdRole");
            Assert.Equal(8, Assert.Single(myCross.Select("IsChecked = true"))["IdRole"]);

            Data.SetValue(false, myCross.Select(), "IsChecked");
            Data.SetValue(true, myCross.Select("IdUser = 2 AND IdRole = 7"), "IsChecked");
            // CrossJoinToCon is expected to delete con rows whose pair is unchecked and add
            // checked pairs that are missing, giving the new row the key -1.
            Data.CrossJoinToCon(myCross, myCon);
            Assert.Equal(DataRowState.Deleted, myCon.Rows[0].RowState);
            var myAdded = Assert.Single(myCon.Select());
            Assert.Equal(new object[] { -1L, 2, 7 }, myAdded.ItemArray);
        }

        [Fact]
        public void CrossJoin_ToConLeavesAuditColumnsEmpty()
        {
            var myDs = new DataSet();
            myDs.Tables.Add(Table("dtUser", "IdUser*:Int32", 1));
            myDs.Tables.Add(Table("dtRole", "IdRole*:Int32", 7, 8));
            // The existing row carries CreatedBy 5 and an OwnerId. The added row is expected to
            // leave both DBNull rather than copy them.
            var myCon = Table("con", "Id*:Int64,IdUser:Int32,IdRole:Int32,CreatedBy:Int32,OwnerId:Guid", 1L, 1, 8, 5, Guid.Empty);
            var myCross = Data.CrossJoinPrepare(myDs, myDs.Tables["dtUser"].Columns["IdUser"], myDs.Tables["dtRole"].Columns["IdRole"], myCon, "dtRole.IdRole");

            Data.SetValue(true, myCross.Select("IdRole = 7"), "IsChecked");
            Data.SetValue(false, myCross.Select("IdRole = 8"), "IsChecked");
            Data.CrossJoinToCon(myCross, myCon);

            Assert.Equal(DataRowState.Deleted, myCon.Rows[0].RowState);
            Assert.Equal(new object[] { -1L, 1, 7, DBNull.Value, DBNull.Value }, Assert.Single(myCon.Select()).ItemArray);
        }

        /// <summary>
        /// The next key is one below the lowest key but never above -1: no keys give -1, keys 3 and
        /// 4 give -1, and keys 2 and -5 give -6.
        /// </summary>
        [Theory]
        [InlineData(new long[0], -1L)]
        [InlineData(new long[] { 3, 4 }, -1L)]
        [InlineData(new long[] { 2, -5 }, -6L)]
        public void NextValue_GoesBelowTheLowestKey(long[] pKeys, long pExpected)
        {
            var myTable = Table("T", "Id*:Int64");
            foreach (var myKey in pKeys)
                myTable.Rows.Add(myKey);
            Assert.Equal(pExpected, Data.GetNextValueInt64(myTable.Columns["Id"]));
        }

        [Fact]
        public void PrimaryKey_SetFillsEveryKeyColumnFromItsOwnValues()
        {
            var myTable = Table("K", "A*:Int64,B*:Int64,Name:String", -5L, 2L, "x");
            var myRow = myTable.NewRow();
            // Each key column gets its own next value: A holds -5, so it gets -6; B holds only 2,
            // so it gets -1.
            Assert.True(Data.SetPrimaryKeyValue(myRow));
            Assert.Equal(new object[] { -6L, -1L }, Data.GetPrimaryKeyValues(myRow));

            var myGuidKeyed = Table("G", "G*:Guid,N*:Int32");
            var myGuidRow = myGuidKeyed.NewRow();
            // A Guid key column gets a fresh Guid, and the Int32 key column gets -1.
            Data.SetPrimaryKeyValue(myGuidRow);
            Assert.NotEqual(Guid.Empty, myGuidRow["G"]);
            Assert.Equal(-1, myGuidRow["N"]);

            var myNoKey = Table("N", "Id:Int64,Other:Int64");
            // Without a primary key nothing is set and false is returned, unless a column is
            // named, which then gets -1.
            Assert.False(Data.SetPrimaryKeyValue(myNoKey.NewRow()));
            var myNamed = myNoKey.NewRow();
            Assert.True(Data.SetPrimaryKeyValue(myNamed, "Other"));
            Assert.Equal(-1L, myNamed["Other"]);
        }

        [Fact]
        public void PrimaryKey_ValuesNamesAndKeyOnlyTable()
        {
            var myTable = Table("K", "A*:Int32,B*:String,Name:String", 1, "x", "n1", 2, "y", "n2");
            // GetPkValue returns only the first key column's value; GetPkValues lists all key
            // values in key order.
            Assert.Equal(1, Data.GetPkValue(myTable.Rows[0]));
            Assert.Equal(new object[] { 2, "y" }, Data.GetPkValues(myTable.Rows[1]));
            Assert.Equal(1, Data.GetPkValueFirstRow(new DataSet { Tables = { myTable } }, "K"));
            // GetPkName joins the key names with commas and no spaces. GetPkValues over rows
            // returns a table holding only the key columns, one row per input row.
            Assert.Equal("A,B", Data.GetPkName(myTable));
            Assert.Equal(new[] { "A", "B" }, Data.GetPkNameTable(myTable));
            var myKeys = Data.GetPkValues(myTable.Select());
            Assert.Equal(new[] { "A", "B" }, myKeys.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, myKeys.Rows.Count);
        }

        /// <summary>
        /// Only CreatedBy's type varies, so tests can see which user identifier the audit helpers
        /// pick by column type.
        /// </summary>
        private static DataTable AuditTable(string pCreatedByType) =>
            Table("Doc", $"Id*:Guid,CreatedOn:DateTime,ModifiedOn:DateTime,CreatedBy:{pCreatedByType},ModifiedBy:Int32,OwnerId:Guid");

        [Fact]
        public void SystemFields_RowAndTableDefaults_PickUserIdentifierByColumnType()
        {
            var myUser = new User { UserGuid = Guid.NewGuid(), UserUid = 42, CustomerGuid = Guid.NewGuid() };
            var myTable = AuditTable("Guid");
            // With true, defaults are set on the table for new rows: a Guid CreatedBy gets
            // UserGuid, the Int32 ModifiedBy gets UserUid 42, and OwnerId gets the CustomerGuid.
            // CreatedOn becomes read-only while OwnerId does not.
            Data.SetSystemFields(myTable, true, myUser);
            var myRow = myTable.NewRow();
            Assert.Equal(myUser.UserGuid, myRow["CreatedBy"]);
            Assert.Equal(42, myRow["ModifiedBy"]);
            Assert.Equal(myUser.CustomerGuid, myRow["OwnerId"]);
            Assert.True(myTable.Columns["CreatedOn"].ReadOnly);
            Assert.False(myTable.Columns["OwnerId"].ReadOnly);

            var myPlain = AuditTable("Int32").NewRow();
            // The row overload takes the owner Guid and an Int32 user id directly, and fills the
            // modified time with a DateTime.
            Data.SetSystemFields(myPlain, myUser.CustomerGuid, 7);
            Assert.Equal(7, myPlain["CreatedBy"]);
            Assert.Equal(myUser.CustomerGuid, myPlain["OwnerId"]);
            Assert.IsType<DateTime>(myPlain["ModifiedOn"]);

            var myWithKey = AuditTable("Int32").NewRow();
            // The WithPK variant also fills the Guid key, and an Int32 CreatedBy gets UserUid.
            Data.SetSystemFieldsWithPK(myWithKey, myUser);
            Assert.NotEqual(Guid.Empty, myWithKey["Id"]);
            Assert.Equal(42, myWithKey["CreatedBy"]);
        }

        [Fact]
        public void Rename_ByMapList_AndRenameSafeAddsWhenNoSourceExists()
        {
            var myTable = Table("T", "a:String,x:String");
            var myMap = new BscMapList { { "a", "b" }, { "b", "c" }, { "missing", "m" } };
            // Mappings apply in order, so a becomes b and then c. The missing source is skipped
            // when the flag is false; on a second pass with true, the now-absent names throw.
            Data.ColumnsRename(myMap, myTable, false);
            Assert.Equal(new[] { "c", "x" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Throws<Exception>(() => Data.ColumnsRename(myMap, myTable, true));

            // The first existing source, x, is renamed Y. When no source is found, a new column Z
            // of the given type is added instead.
            Data.ColumnRenameSafe(myTable, "Y", typeof(string), "nope", "x");
            Data.ColumnRenameSafe(myTable, "Z", typeof(int), "nope");
            Assert.Equal(new[] { "c", "Y", "Z" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(typeof(int), myTable.Columns["Z"].DataType);
        }

        [Fact]
        public void ReplaceAndTrim_Helpers()
        {
            var myTable = Table("T", "A:String,B:String,N:Int32", " a  b ", null, 1, "   ", "x-y", 2);
            myTable.Columns["A"].AllowDBNull = false;
            // Replacing in column B turns row 0's null into an empty string and "x-y" into "x+y".
            Data.ReplaceStringInRows(myTable.Select(), "-", "+", "B");
            Assert.Equal(new object[] { "", "x+y" }, myTable.Select().Select(r => r["B"]));
            // RowsAllTrim trims values and collapses inner runs of spaces. Blank values become
            // DBNull where the column allows nulls, while non-nullable A keeps "" for its
            // all-space value.
            Data.RowsAllTrim(myTable);
            Assert.Equal(new object[] { "a b", "" }, myTable.Select().Select(r => r["A"]));
            Assert.Equal(DBNull.Value, myTable.Rows[0]["B"]);
            // B's DBNull becomes an empty string again.
            Data.RemoveNulls(myTable, "B", "N");
            Assert.Equal("", myTable.Rows[0]["B"]);

            myTable.Rows[1]["B"] = " t ";
            // RowsTrim trims spaces from both ends of string values.
            Data.RowsTrim(myTable);
            Assert.Equal("t", myTable.Rows[1]["B"]);
        }

        /// <summary>
        /// Both type and value must match: int 1 and long 1 differ, while byte arrays with the same
        /// bytes count as equal.
        /// </summary>
        [Theory]
        [InlineData(1, 1, true)]
        [InlineData(1, 1L, false)]
        [InlineData("a", "b", false)]
        [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2 }, true)]
        public void IsDBEqual_NeedsSameTypeAndValue(object pA, object pB, bool pExpected)
        {
            Assert.Equal(pExpected, Data.IsDBEqual(pA, pB));
        }

        [Fact]
        public void Changes_CellRowAndSetValueIfNewOrNull()
        {
            var myTable = Table("T", "Id*:Int32,Name:String,Note:String", 1, "a", null);
            var myRow = myTable.Rows[0];
            // An equal value is not written, so false is returned and the row stays Unchanged.
            Assert.False(Data.SetValueIfNew("a", myRow, "Name"));
            Assert.Equal(DataRowState.Unchanged, myRow.RowState);
            myRow["Name"] = "b";
            myRow["Name"] = "a";
            // The row is compared with its original values, so changing Name and then changing it
            // back counts as no change.
            Assert.False(Data.IsRowChanged(myRow));
            Assert.True(Data.SetValueIfNew("c", myRow, "Name"));
            Assert.True(Data.IsCellChanged(myRow, "Name"));
            // Only a DBNull cell is filled, so the second call leaves "n" in place.
            Data.SetValueIfNull("n", myRow, "Note");
            Data.SetValueIfNull("m", myRow, "Note");
            Assert.Equal("n", myRow["Note"]);

            myTable.AcceptChanges();
            myRow.Delete();
            // On the deleted row, GetValueSafe reads the accepted value "c"; an unknown column
            // gives DBNull instead of an error.
            Assert.Equal("c", Data.GetValueSafe(myRow, "Name"));
            Assert.Equal(DBNull.Value, Data.GetValueSafe(myRow, "NoColumn"));
        }

        [Fact]
        public void Lists_DuplicatesValuesAndPagedImport()
        {
            var myTable = Table("T", "Id*:Int32,Code:Int32,Name:String", 4, 1, "d", 3, 1, "c", 2, 1, "it's", 1, 2, "a");
            // Code 1 occurs three times, so its two repeats are listed.
            Assert.Equal(new[] { 1, 1 }, Data.GetDuplicateValuesList<int>(myTable, "Code"));
            // Each value is quoted, with embedded apostrophes doubled, and the list comes out in
            // Id order rather than insertion order.
            Assert.Equal("'a','it''s','c','d'", Data.GetValuesList(myTable, "Name"));

            var myPage = myTable.Clone();
            // The call skips one row and takes the next two, which are Ids 2 and 3.
            Data.ImportRows(myTable, myPage, 1, 2);
            Assert.Equal(new object[] { 2, 3 }, myPage.Select().Select(r => r["Id"]));

            var myView = new DataView(myTable, "Code = 1", "Name DESC", DataViewRowState.CurrentRows);
            // The Id filter adds to the view's Code = 1 filter, leaving Ids 4 and 3 in the view's
            // Name DESC order. An empty filter returns all three view rows.
            Assert.Equal(new object[] { 4, 3 }, Data.Select(myView, "Id > 2", "Id").Select(r => r["Id"]));
            Assert.Equal(3, Data.Select(myView, "").Length);
        }

        [Fact]
        public void Schema_VerifyExtendsOrThrows_ColumnChecks()
        {
            var myModel = Table("M", "Id*:Int32,Name:String");
            var myOther = Table("O", "Id:Int64");
            // O lacks Name. Without extending, the check throws; with extending, Name is added as
            // a nullable column and false is returned. With both flags set, the check throws
            // again.
            Assert.Throws<Exception>(() => Data.VerifySchema(myModel, myOther, false, false));
            Assert.False(Data.VerifySchema(myModel, myOther, true, false));
            Assert.True(myOther.Columns["Name"].AllowDBNull);
            Assert.Throws<Exception>(() => Data.VerifySchema(myModel, myOther, true, true));

            // Names are matched exactly after splitting on commas, so a leading space fails the
            // check.
            Assert.True(Data.CheckExistColumns(myModel, "Id,Name"));
            Assert.False(Data.CheckExistColumns(myModel, "Id, Name"));
            // The diff lists the model columns that are missing from the other table.
            Assert.Equal(new[] { "Id" }, Data.GetSchemaDiff(myModel, Table("X", "Name:String")).Select(c => c.ColumnName));
            Assert.True(Data.ContainsTables(new DataSet { Tables = { myModel } }, "M"));
        }

        [Fact]
        public void ColumnState_ReadOnlyExpressionsKeyAndAddedRows()
        {
            var myTable = Table("T", "Id*:Int32,Name:String", 1, "a");
            myTable.Columns.Add("Upper", typeof(string), "Name + '!'");
            // ReadOnlyOn marks every column in the set read-only. ReadOnlyOffSafe skips unknown
            // and empty names, and the expression column stays read-only.
            Data.ReadOnlyOn(new DataSet { Tables = { myTable } });
            Data.ReadOnlyOffSafe(myTable, "Name", "Missing", "");
            Assert.Equal(new[] { true, false, true }, myTable.Columns.Cast<DataColumn>().Select(c => c.ReadOnly));
            // ClearExpressions empties the expression of computed columns.
            Data.ClearExpressions(myTable);
            Assert.Equal("", myTable.Columns["Upper"].Expression);
            Assert.True(Data.ColumnIsPk(myTable.Columns["Id"]) && !Data.ColumnIsPk(myTable.Columns["Name"]));
            // SetAddedRows turns the accepted row back into an Added one.
            Data.SetAddedRows(myTable);
            Assert.Equal(DataRowState.Added, myTable.Rows[0].RowState);
        }

        [Fact]
        public void RowToString_ListsColumns_UnknownColumnThrows()
        {
            var myRow = Table("T", "Id:Int32,Name:String", 1, null).Rows[0];
            // Each column prints as "Name: value", joined by "; ", and DBNull prints as empty. An
            // unknown column name throws ArgumentException.
            Assert.Equal("Id: 1; Name: ", Data.DataRowToString(myRow, "Id", "Name"));
            Assert.Throws<ArgumentException>(() => Data.DataRowToString(myRow, "Nope"));
        }
    }
}
