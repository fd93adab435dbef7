/*
 * Tests for the DataRow and DataColumn extensions and for the DataSet-level merge and move
 * helpers. They cover safe reads with defaults, fallback columns, and conversion. They also cover
 * writes that skip missing or read-only columns, change detection by row state, row comparison and
 * copying, cancellable edits, column cloning, and merging while constraints are off. Each test
 * starts from a fresh People() table whose rows are all Unchanged.
 */
using System;
using System.Data;
using System.Linq;
using Valsabex.Utils.Data.Extensions;
using Xunit;
using static Valsabex.Tests.UtilsData.UtilsDataTableTests;

namespace Valsabex.Tests.UtilsData
{
    public class UtilsDataRowTests
    {
        [Fact]
        public void GetValueSafe_GivesDefaultsForMissingOrNullCells_AndConverts()
        {
            var myTable = People();
            myTable.Columns.Add("Code", typeof(string));
            myTable.Rows[0]["Code"] = "5";
            DataRow myRow = myTable.Rows[0], myNullRow = myTable.Rows[2];

            // A null cell gives the type default or the given fallback, and a missing column gives
            // null or the fallback, without throwing.
            Assert.Equal(0m, myNullRow.GetValueSafe<decimal>("Amount"));
            Assert.Equal(7m, myNullRow.GetValueSafe("Amount", 7m));
            Assert.Null(myRow.GetValueSafe<string>("Nope"));
            Assert.Equal("x", myRow.GetValueSafe("Nope", "x"));
            // CastNull converts the stored string "5" to the int 5. For a null cell it converts
            // the fallback "4" instead.
            Assert.Equal(5, myRow.CastNull<int>("Code"));
            Assert.Equal(4, myNullRow.CastNull<int>("Code", "4"));
            // The first listed column that exists and is not null wins. On row 1, "Nope" is
            // missing, so Amount's 10 is used. On row 3, Amount is null, so Id 3 is read as
            // decimal. An empty list gives the fallback -1.
            Assert.Equal(10m, myRow.GetValueSafeFromAlternativeColumn<decimal>(new[] { "Nope", "Amount", "Id" }));
            Assert.Equal(3m, myNullRow.GetValueSafeFromAlternativeColumn<decimal>(new[] { "Amount", "Id" }));
            Assert.Equal(-1, myNullRow.GetValueSaveFromAlternativeColumn(new string[0], -1));
        }

        [Fact]
        public void SetValueHelpers_RespectMissingAndReadOnlyColumns()
        {
            var myTable = People();
            DataRow myRow = myTable.Rows[0];

            // On a plain DataRow, the value comes first and the column name second. The missing
            // column "Nope" is ignored.
            myRow.SetValueIfColumnExists("Ela", "Name");
            myRow.SetValueIfColumnExists("x", "Nope");
            myRow.CellSetValueSafe("Nope", 1, true);
            // With the last argument true, writing Amount also leaves the column read-only, so a
            // direct write then throws ReadOnlyException.
            myRow.CellSetValueSafe("Amount", 1m, true);
            Assert.True(myTable.Columns["Amount"].ReadOnly);
            Assert.Throws<ReadOnlyException>(() => myRow["Amount"] = 2m);

            // Writes through the read-only flag and leaves the column read-only afterwards.
            myRow.SetValueOnReadOnly("Amount", 3m);
            Assert.Equal(new object[] { "Ela", 3m, true }, new[] { myRow["Name"], myRow["Amount"], myTable.Columns["Amount"].ReadOnly });
        }

        [Fact]
        public void ChangedColumnsAndRows_FollowRowState()
        {
            var myTable = People();
            myTable.Rows[0]["Name"] = "Ela";
            // Writing back the unchanged 10 does not count, so only Name is reported for row 1. An
            // added row reports all three columns, and deleted or detached rows report none.
            myTable.Rows[0]["Amount"] = 10m;
            myTable.Rows[1].Delete();
            var myAdded = myTable.Rows.Add(4, "Iza", 1m);
            var myDetached = myTable.NewRow();

            Assert.Equal(new[] { "Name" }, myTable.Rows[0].GetChangedColumns().Select(c => c.ColumnName));
            Assert.Equal(3, myAdded.GetChangedColumns().Count());
            Assert.Empty(myTable.Rows[1].GetChangedColumns());
            Assert.Empty(myDetached.GetChangedColumns());
            // GetChanged returns the modified, deleted and added rows: indices 0, 1 and 3.
            Assert.Equal(new[] { 0, 1, 3 }, myTable.Rows.Cast<DataRow>().GetChanged().Select(r => myTable.Rows.IndexOf(r)));

            myDetached["Id"] = 5;
            // The first call attaches the detached row. The second finds it already attached and
            // adds nothing, so the count goes from 4 to 5, not 6.
            myDetached.AddIfDeteached(myTable);
            myDetached.AddIfDeteached(myTable);
            Assert.Equal(5, myTable.Rows.Count);
        }

        [Fact]
        public void CompareToAndCopyValuesFrom_WorkOnCommonColumns()
        {
            var myTable = People();
            DataRow myFirst = myTable.Rows[0], myThird = myTable.Rows[2];

            // Rows 1 and 3 differ in Id and Amount but share the name Ala. Compared on all columns
            // they differ; with Id and Amount named, they count as equal.
            Assert.False(myFirst.CompareTo(myThird));
            Assert.True(myFirst.CompareTo(myThird, "Id", "Amount"));

            var myOther = new DataTable();
            myOther.Columns.Add("Name", typeof(string));
            myOther.Columns.Add("Extra", typeof(int));
            var myRow = myOther.NewRow();
            // Only the shared Name column is copied, and Extra stays DBNull.
            myRow.CopyValuesFrom(myTable.Rows[1]);
            Assert.Equal(new object[] { "Ola", DBNull.Value }, myRow.ItemArray);
            // Naming Amount copies only that column, so row 3 gets 20 and keeps Id 3 and Name Ala.
            myThird.CopyValuesFrom(myTable.Rows[1], "Amount");
            Assert.Equal(new object[] { 3, "Ala", 20m }, myThird.ItemArray);
        }

        [Fact]
        public void RowDistinctAndList_ReadDeletedRowsFromOriginal()
        {
            var myTable = People();
            myTable.Rows[0].Delete();

            // The default view hides the deleted row, but row 3 still supplies Ala.
            // ListGetWithDeleted and DistinctWithDeleted read the deleted row through its original
            // values.
            Assert.Equal(new[] { "Ala", "Ola" }, myTable.DefaultView.Cast<DataRowView>().ToList().Distinct<string>("Name").OrderBy(x => x));
            var myRows = myTable.Rows.Cast<DataRow>();
            Assert.Equal(new[] { "Ala", "Ola", "Ala" }, myRows.ListGetWithDeleted<string>("Name"));
            Assert.Equal(new[] { "Ala", "Ola" }, myRows.DistinctWithDeleted<string>("Name"));
        }

        [Fact]
        public void BeginEdit_CancelsTheEditWhenTheActionFails()
        {
            var myTable = People();
            DataRow myRow = myTable.Rows[0];

            // A successful action is kept. A throwing action has its edit cancelled and the
            // exception passes through, so the name stays "Ela" and the row remains Modified from
            // the first edit.
            myRow.BeginEdit(() => myRow["Name"] = "Ela");
            Assert.Throws<InvalidOperationException>(() => myRow.BeginEdit(() => { myRow["Name"] = "Iza"; throw new InvalidOperationException(); }));

            Assert.Equal("Ela", myRow["Name"]);
            Assert.Equal(DataRowState.Modified, myRow.RowState);
        }

        [Fact]
        public void ColumnClone_CopiesRulesAndExtendedProperties_IsVirtualByNameOrSystemField()
        {
            var myTable = People();
            var myColumn = myTable.Columns.Add("v_Calc", typeof(decimal), "Amount * 2");
            myColumn.Caption = "Podwójnie";
            myColumn.ExtendedProperties.Add("k", 1);

            // The clone keeps the name, type, expression, caption and extended properties. It is
            // read-only, as an expression column is.
            var myClone = myColumn.Clone();

            Assert.Equal(new object[] { "v_Calc", typeof(decimal), "Amount * 2", "Podwójnie", 1, true },
                new object[] { myClone.ColumnName, myClone.DataType, myClone.Expression, myClone.Caption, myClone.ExtendedProperties["k"], myClone.ReadOnly });
            // V_x (prefix, in either case) and OwnerIdName count as virtual; Name does not.
            Assert.Equal(new[] { true, true, false }, new[] { "V_x", "OwnerIdName", "Name" }.Select(x => new DataColumn(x).IsVirtual()));
        }

        [Fact]
        public void MergeFast_MergesAndRestoresConstraintsAndNotNullRules()
        {
            var myDestination = new DataSet();
            var myTable = People();
            myTable.Columns["Name"].AllowDBNull = false;
            myTable.PrimaryKeySet("Id");
            myDestination.Tables.Add(myTable);

            var mySource = People();
            mySource.Rows[0]["Name"] = "Ela";
            mySource.Rows.Add(4, "Iza", 1m);
            // Matched on the Id key, row 1 takes "Ela" and Iza is added. The row-array overload
            // and the DataSet overload with true then add nothing new but Ewa.
            myDestination.MergeFast(mySource);
            myDestination.MergeFast(new[] { mySource.Rows[1] });
            var mySourceSet = new DataSet();
            mySourceSet.Tables.Add(People());
            mySourceSet.Tables[0].Rows.Add(5, "Ewa", 1m);
            myDestination.MergeFast(mySourceSet, true);

            Assert.Equal(new object[] { "Ela", "Ola", "Ala", "Iza", "Ewa" }, Column(myTable, "Name"));
            // Afterwards constraint checking is back on and Name's not-null rule is restored.
            Assert.True(myDestination.EnforceConstraints);
            Assert.False(myTable.Columns["Name"].AllowDBNull);
            Assert.Same(myDestination.Tables[0], myDestination.RowFirstOrDefault("People", "Id = 2").Table);
            // An unknown table name gives null rather than an exception.
            Assert.Null(myDestination.RowFirstOrDefault("Nope"));
            Assert.Equal(new[] { "People" }, myDestination.Tables.AsEnumerable().Select(t => t.TableName));
        }

        [Fact]
        public void EnableConstraintsFast_StillRejectsNullsInNotNullColumns_AlsoAfterAKeyFailure()
        {
            var mySet = new DataSet { EnforceConstraints = false };
            var myTable = mySet.Tables.Add("T");
            myTable.Columns.Add("Name", typeof(string)).AllowDBNull = false;
            // Two rows with "a" break the unique constraint while checking is off.
            myTable.Constraints.Add(new UniqueConstraint(myTable.Columns["Name"]));
            myTable.Rows.Add("a");
            var myTwin = myTable.Rows.Add("a");

            // A failed key check must still leave Name's not-null rule in place.
            Assert.Throws<ConstraintException>(() => mySet.EnableConstraintsFast());
            Assert.False(myTable.Columns["Name"].AllowDBNull);
            myTable.Rows.Remove(myTwin);
            // Once the duplicate is removed, enabling succeeds, and a null Name is rejected again.
            mySet.EnableConstraintsFast();
            Assert.True(mySet.EnforceConstraints);
            Assert.Throws<NoNullAllowedException>(() => myTable.Rows.Add(DBNull.Value));
        }

        [Fact]
        public void MoveTable_TakesTheTableWithoutItsRelations_AndCanReplace()
        {
            var mySource = new DataSet();
            var myParent = People();
            myParent.PrimaryKeySet("Id");
            var myChild = mySource.Tables.Add("Child");
            myChild.Columns.Add("PersonId", typeof(int));
            mySource.Tables.Add(myParent);
            mySource.Relations.Add("Rel", myParent.Columns["Id"], myChild.Columns["PersonId"]);
            // The last argument false creates this relation without constraints.
            mySource.Relations.Add("Loose", myParent.Columns["Id"], mySource.Tables.Add("Loose").Columns.Add("PersonId", typeof(int)), false);
            var myDestination = new DataSet();
            myDestination.Tables.Add("People");

            // Moving onto an existing name throws DuplicateNameException. With the replace flag,
            // the old People table is swapped for the moved one.
            Assert.Throws<DuplicateNameException>(() => myDestination.MoveTable(myParent));
            myDestination.MoveTable(myParent, true);

            // The moved table is the same object with its three rows. The source keeps Child and
            // Loose but loses both relations, and Child's foreign key constraint goes with them.
            Assert.Same(myParent, myDestination.Tables["People"]);
            Assert.Equal(new[] { "Child", "Loose" }, mySource.Tables.AsEnumerable().Select(t => t.TableName));
            Assert.Empty(mySource.Relations);
            Assert.Empty(myChild.Constraints);
            Assert.Equal(3, myParent.Rows.Count);
        }
    }
}
