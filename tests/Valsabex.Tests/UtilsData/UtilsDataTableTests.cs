/*
 * Tests for the DataTable extensions, built mostly on People(), a three-row table with one null
 * Amount. They cover adding, removing and ordering columns, and managing primary keys and
 * read-only flags. They also cover finding the first row, removing rows, distinct values, CSV and
 * TSV export, value transforms, filling rows from objects, copying rows, and splitting tables.
 * Names, Column and Cells are small readers shared with the row tests, which import this class
 * statically.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Valsabex.Utils.Data.Extensions;
using Valsabex.Utils.Data.Models;
using Xunit;

namespace Valsabex.Tests.UtilsData
{
    public class UtilsDataTableTests
    {
        /// <summary> Id (int), Name (string), Amount (decimal): (1, Ala, 10), (2, Ola, 20), (3, Ala, null). </summary>
        internal static DataTable People()
        {
            // AcceptChanges leaves all three rows Unchanged, so edits in the tests show up as
            // Modified, Deleted or Added.
            var myTable = new DataTable("People");
            myTable.Columns.Add("Id", typeof(int));
            myTable.Columns.Add("Name", typeof(string));
            myTable.Columns.Add("Amount", typeof(decimal));
            myTable.Rows.Add(1, "Ala", 10m);
            myTable.Rows.Add(2, "Ola", 20m);
            myTable.Rows.Add(3, "Ala", DBNull.Value);
            myTable.AcceptChanges();
            return myTable;
        }

        [Fact]
        public void ColumnAdd_SetsColumnRules_AndIfNotExistKeepsExistingColumn()
        {
            var myTable = new DataTable();
            // With false and 10, the column is created with AllowDBNull false and MaxLength 10.
            // The Calc column shows that caption, expression and extended properties are passed
            // through too.
            var myName = myTable.ColumnAdd("Name", typeof(string), false, 10);
            var myCalc = myTable.ColumnAdd("Calc", typeof(int), true, -1, "LEN(Name)", "Długość", new KeyValuePair<string, object>("k", 1));

            Assert.Equal(new object[] { 10, false }, new object[] { myName.MaxLength, myName.AllowDBNull });
            Assert.Equal(new object[] { true, "Długość", 1 }, new object[] { myCalc.ReadOnly, myCalc.Caption, myCalc.ExtendedProperties["k"] });
            // For an existing name, ColumnAddIfNotExist returns null and keeps the old type. A new
            // name returns the added column.
            Assert.Null(myTable.ColumnAddIfNotExist("Name", typeof(int)));
            Assert.Equal(typeof(string), myTable.Columns["Name"].DataType);
            Assert.Equal(typeof(int), myTable.ColumnAddIfNotExist("Id", typeof(int)).DataType);
        }

        [Fact]
        public void ColumnAddWithDefault_FillsCurrentRowsBeforeNotNullRule()
        {
            var myTable = People();
            myTable.Rows[2].Delete();

            // The default true is written into current rows, skipping the deleted one, before the
            // not-null rule is applied. New rows also get true. An existing name gives null.
            var myColumn = myTable.ColumnAddWithDefault("Flag", typeof(bool), true, false);

            Assert.False(myColumn.AllowDBNull);
            Assert.Equal(new object[] { true, true }, myTable.AsEnumerableWithoutDeleted().Select(r => r["Flag"]));
            Assert.True((bool)myTable.NewRow()["Flag"]);
            Assert.Null(myTable.ColumnAddWithDefault("Flag", typeof(int), 0));
        }

        [Fact]
        public void ColumnsRemove_FamilyClearsExpressionsFirst_AndKeepsTheRest()
        {
            var myTable = People();
            // V_Four depends on v_Twice, so removing virtual columns needs their expressions
            // cleared first. createdbyname goes as well, while the non-virtual expression column
            // Calc stays.
            myTable.Columns.Add("v_Twice", typeof(decimal), "Amount * 2");
            myTable.Columns.Add("V_Four", typeof(decimal), "v_Twice * 2");
            myTable.Columns.Add("createdbyname", typeof(string));
            myTable.Columns.Add("Calc", typeof(string), "Name + '!'");

            myTable.ColumnsRemoveVirtual();
            Assert.Equal(new[] { "Id", "Name", "Amount", "Calc" }, Names(myTable));

            myTable.ColumnsRemove("Name", "Calc");
            Assert.Equal(new[] { "Id", "Amount" }, Names(myTable));
            // An unknown name throws ArgumentException, whereas ColumnsRemoveIfExist skips unknown
            // names.
            Assert.Throws<ArgumentException>(() => myTable.ColumnsRemove("Nope"));

            myTable.ColumnsRemoveIfExist("Nope", "Amount");
            Assert.Equal(new[] { "Id" }, Names(myTable));

            var myOther = People();
            // With false, the listed columns are kept and matched ignoring case, so "NAME" and
            // "id" keep Name and Id. With true and ["name"], every remaining column is removed.
            myOther.ColumnsRemoveBeside(false, new[] { "NAME", "id" });
            Assert.Equal(new[] { "Id", "Name" }, Names(myOther));
            myOther.ColumnsRemoveBeside(true, new[] { "name" });
            Assert.Empty(Names(myOther));
        }

        [Fact]
        public void OrderColumns_PutsListedColumnsFirstInOrder()
        {
            var myTable = People();
            // Listed columns move to the front in the given order, and the rest follow in their
            // old order.
            myTable.OrderColumns(new[] { "Amount", "Id" });
            Assert.Equal(new[] { "Amount", "Id", "Name" }, Names(myTable));
        }

        [Fact]
        public void PrimaryKey_SetNewCopyReset_AndUnknownNamesAreListed()
        {
            var myTable = People();
            myTable.PrimaryKeySet("Id");
            Assert.Equal(new[] { "Id" }, myTable.PrimaryKey.Select(c => c.ColumnName));
            // PrimaryKeySetNew replaces the key in the given column order.
            myTable.PrimaryKeySetNew("Name", "Id");
            Assert.Equal(new[] { "Name", "Id" }, myTable.PrimaryKey.Select(c => c.ColumnName));

            // Unknown names throw ArgumentNullException, and its message lists the missing names
            // as [X, Y].
            var myError = Assert.Throws<ArgumentNullException>(() => myTable.PrimaryKeySet("Id", "X", "Y"));
            Assert.Contains("[X, Y]", myError.Message);

            var myCopy = People();
            myCopy.Columns.Remove("Name");
            // Only key columns that exist in the target are copied: Name was removed, so the key
            // becomes Id alone.
            myCopy.PrimaryKeyCopy(myTable);
            Assert.Equal(new[] { "Id" }, myCopy.PrimaryKey.Select(c => c.ColumnName));
            myCopy.PrimaryKeyReset();
            Assert.Empty(myCopy.PrimaryKey);
        }

        [Fact]
        public void ReadOnlyAndTypeHelpers_SkipMissingColumns()
        {
            var myTable = People();
            myTable.Columns.Add("CreatedOn", typeof(DateTime));

            // SystemFieldsReadOnly marks CreatedOn read-only. Missing names are ignored by both
            // helpers, and Amount stays writable.
            myTable.SystemFieldsReadOnly();
            myTable.SetReadOnlyIfExists("Nope");
            myTable.SetReadOnlyIfExists("Id");
            myTable.ColumnReadOnlyIfExists(true, "Name", "Nope");

            Assert.Equal(new[] { true, true, false, true }, new[] { "Id", "Name", "Amount", "CreatedOn" }.Select(x => myTable.Columns[x].ReadOnly));
            Assert.Equal(typeof(decimal), myTable.GetColumnTypeSafe("Amount"));
            Assert.Null(myTable.GetColumnTypeSafe("Nope"));
        }

        [Fact]
        public void RowFirst_AndDefaults_FollowFilterSortAndState()
        {
            var myTable = People();
            myTable.Rows[0].Delete();

            // The first Ala row is deleted, so the filtered lookup returns Id 3. Sorting by Id
            // DESC also gives 3.
            Assert.Equal(3, myTable.RowFirst("Name = 'Ala'")["Id"]);
            Assert.Equal(3, myTable.RowFirst("", "Id DESC")["Id"]);
            // No match, or an empty table, throws InvalidOperationException rather than returning
            // null.
            Assert.Throws<InvalidOperationException>(() => myTable.RowFirst("Name = 'Ela'"));
            Assert.Throws<InvalidOperationException>(() => new DataTable().RowFirst());
            // With no arguments, the result is Rows[0] itself, even though that row is deleted.
            Assert.Same(myTable.Rows[0], myTable.RowFirst());
            Assert.Null(myTable.RowFirstOrDefault("Id = 7"));
            // Asking for deleted rows finds row 1, and its Id is read from the original version.
            Assert.Equal(1, myTable.RowFirstOrDefault("", "", DataViewRowState.Deleted)["Id", DataRowVersion.Original]);
            Assert.Equal("Ola", myTable.FirstValueOrDefault("Name", "Amount = 20"));
            Assert.Null(myTable.FirstValueOrDefault("Name", "Id = 7"));
            Assert.Null(((DataTable)null).FirstValueOrDefault("Name"));
        }

        [Fact]
        public void RowsRemoveAndSetValue_WorkOnCurrentRows()
        {
            var myTable = People();
            // RowsRemove takes rows out of the collection instead of marking them deleted, so
            // GetChanges holds no rows.
            myTable.RowsRemove("Name = 'Ala'");
            Assert.Equal(new object[] { 2 }, Column(myTable, "Id"));
            Assert.Equal(0, myTable.GetChanges()?.Rows.Count ?? 0);

            myTable = People();
            myTable.RowsRemove(r => (int)r["Id"] > 1);
            Assert.Equal(new object[] { 1 }, Column(myTable, "Id"));

            myTable = People();
            myTable.Rows[0].Delete();
            // Only current rows are written. The deleted row keeps its original Amount of 10.
            myTable.SetValue(5m, "Amount");
            Assert.Equal(new object[] { 5m, 5m }, myTable.AsEnumerableWithoutDeleted().Select(r => r["Amount"]));
            Assert.Equal(10m, myTable.Rows[0]["Amount", DataRowVersion.Original]);
        }

        [Fact]
        public void DistinctAndListedValues_SkipOrReadDeletedRows()
        {
            var myTable = People();
            myTable.Rows.Add(4, "", 20m);
            myTable.Rows.Add(5, DBNull.Value, 10m);
            myTable.Rows[1].Delete();

            // Deleted rows and empty or null values are skipped. Of the remaining names Ala, Ala,
            // "" and null, only Ala is left.
            Assert.Equal(new[] { "Ala" }, myTable.Distinct<string>("Name"));
            Assert.Empty(((DataTable)null).Distinct<string>("Name"));
            // With Added | Deleted, the values come from added rows 4 (20) and 5 (10) and from
            // deleted row 2's original 20.
            Assert.Equal(new[] { 10m, 20m, 20m }, myTable.ListGetWithDeleted<decimal>("Amount", DataViewRowState.Added | DataViewRowState.Deleted).OrderBy(x => x));
            // By default the deleted Id 2 is included; with CurrentRows it is left out.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, myTable.DistinctWithDeleted<int>("Id").OrderBy(x => x));
            Assert.Equal(new[] { 1, 3, 4, 5 }, myTable.DistinctWithDeleted<int>("Id", DataViewRowState.CurrentRows).OrderBy(x => x));

            // The distinct Amount values 10, 20 and null give a one-column table of 3 rows.
            var myDistinct = myTable.DistinctTable("Amount");
            Assert.Equal(new[] { "Amount" }, Names(myDistinct));
            Assert.Equal(3, myDistinct.Rows.Count);
        }

        [Fact]
        public void ConvertToCsv_QuotesOnlyWhatNeedsIt_WithCultureAndDateFormat()
        {
            var myTable = new DataTable();
            myTable.Columns.Add("Name", typeof(string));
            myTable.Columns.Add("Amount", typeof(decimal));
            myTable.Columns.Add("Day", typeof(DateTime));
            myTable.Rows.Add("a,b", 1.5m, new DateTime(2024, 1, 2));
            myTable.Rows.Add("say \"hi\"", DBNull.Value, DBNull.Value);
            myTable.Rows.Add("x\ny", 2m, DBNull.Value);
            myTable.Rows.Add("gone", 3m, DBNull.Value);
            myTable.AcceptChanges();
            // The deleted row must not appear in the export.
            myTable.Rows[3].Delete();

            // Header names are always quoted. Values are quoted only when they contain the
            // separator, a quote (which is doubled) or a newline. Nulls become empty fields, and
            // the date uses the given format.
            Assert.Equal("\"Name\",\"Amount\",\"Day\"\r\n\"a,b\",1.5,2024-01-02\r\n\"say \"\"hi\"\"\",,\r\n\"x\ny\",2,\r\n".Replace("\r\n", Environment.NewLine),
                myTable.ConvertToCsv(',', null, "yyyy-MM-dd").ToString());
            // In pl-PL the decimal is written as 1,5. With ';' as the separator, "a,b" needs no
            // quotes. Splitting on '\n' works with either newline form.
            Assert.Equal("a,b;1,5;", myTable.ConvertToCsv(';', new CultureInfo("pl-PL"), "").ToString().Split('\n')[1].Substring(0, 8));
            // The TSV export uses tabs, so "a,b" is left unquoted, and the decimal keeps the
            // invariant dot.
            Assert.StartsWith("\"Name\"\t\"Amount\"\t\"Day\"" + Environment.NewLine + "a,b\t1.5\t", myTable.ConvertToTsv().ToString());
            Assert.StartsWith("\"Name\",", myTable.ConvertToCsv().ToString());
        }

        [Fact]
        public void Transform_ReplacesEqualValues_IncludingBoxedNumbers()
        {
            var myTable = People();
            // Values are compared by equality, not by reference. The boxed int 2, the decimal 10
            // and a string built at run time all match, and the null Amount is left untouched.
            myTable.Transform(new List<Transformation>
            {
                new Transformation { ColumnName = "Id", FromValue = 2, ToValue = 20 },
                new Transformation { ColumnName = "Amount", FromValue = 10m, ToValue = 11m },
                new Transformation { ColumnName = "Name", FromValue = new string('A', 1) + "la", ToValue = "Ela" },
            });

            Assert.Equal(new object[] { 1, 20, 3 }, Column(myTable, "Id"));
            Assert.Equal(new object[] { 11m, 20m, DBNull.Value }, Column(myTable, "Amount"));
            Assert.Equal(new object[] { "Ela", "Ola", "Ela" }, Column(myTable, "Name"));
        }

        /// <summary>
        /// Fill makes columns for value-type and string members only. The List and the FillItem
        /// member get no column, and int? maps to an int column.
        /// </summary>
        public class FillItem
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal? Amount { get; set; }
            public List<int> Skipped { get; set; }
            public long Count;
            public int? Optional;
            public string Note;
            public FillItem Child;
        }

        [Fact]
        public void Fill_AddsColumnsForValueAndStringMembers_AndOneRowPerItem()
        {
            var myTable = new DataTable();
            myTable.Fill(new List<FillItem>
            {
                new FillItem { Id = 1, Name = "Ala", Amount = 2.5m, Count = 7, Optional = 3, Note = "n" },
                new FillItem { Id = 2 },
            });

            Assert.Equal(new[] { "Amount", "Count", "Id", "Name", "Note", "Optional" }, Names(myTable).OrderBy(x => x));
            Assert.Equal(typeof(int), myTable.Columns["Optional"].DataType);
            Assert.Equal(typeof(decimal), myTable.Columns["Amount"].DataType);
            Assert.Equal(new object[] { 1, "Ala", 2.5m, 7L, 3, "n" }, Cells(myTable.Rows[0]));
            // Null members become DBNull, while the non-nullable long Count gives 0.
            Assert.Equal(new object[] { 2, DBNull.Value, DBNull.Value, 0L, DBNull.Value, DBNull.Value }, Cells(myTable.Rows[1]));
        }

        [Fact]
        public void CopyValuesFrom_AddsRowsByCommonOrNamedColumns()
        {
            var myTarget = new DataTable();
            myTarget.Columns.Add("Name", typeof(string));
            myTarget.Columns.Add("Other", typeof(int));

            var mySource = People();
            mySource.Rows[1].Delete();
            // Rows are copied through the shared Name column only, skipping the deleted Ola. Every
            // copied row is Added. Naming a column the target lacks (Id) throws ArgumentException.
            myTarget.CopyValuesFrom(mySource);
            myTarget.CopyValuesFrom(People().Select("Id = 2"), "Name");

            Assert.Equal(new object[] { "Ala", "Ala", "Ola" }, Column(myTarget, "Name"));
            Assert.All(myTarget.Rows.Cast<DataRow>(), r => Assert.Equal(DataRowState.Added, r.RowState));
            Assert.Throws<ArgumentException>(() => myTarget.CopyValuesFrom(People(), "Id"));
        }

        [Fact]
        public void CheckDataExceedsMaxLength_FindsTextsLongerThanTheMaximum()
        {
            // The longest name has 3 characters, so a maximum of 2 is exceeded and a maximum of 3
            // is not.
            Assert.True(People().CheckDataExceedsMaxLength("Name", 2));
            Assert.False(People().CheckDataExceedsMaxLength("Name", 3));
        }

        [Fact]
        public void AddRowNumberColumn_ReplacesColumnAndNumbersCurrentRows()
        {
            var myTable = People();
            myTable.Columns.Add("No", typeof(string));
            myTable.Rows[1].Delete();
            // The string column is replaced by an int column numbering the current rows from 10.
            // The deleted row is skipped, so the numbers are 10 and 11.
            myTable.AddRowNumberColumn("No", 10);
            Assert.Equal(typeof(int), myTable.Columns["No"].DataType);
            Assert.Equal(new object[] { 10, 11 }, myTable.AsEnumerableWithoutDeleted().Select(r => r["No"]));
        }

        [Fact]
        public void Split_GivesChunksOfTheSameSchema()
        {
            var myTable = People();
            myTable.PrimaryKeySet("Id");
            myTable.Rows[1]["Name"] = "Ela";

            // Chunks of 2 give 2 + 1 rows. Each chunk keeps the key, and the edited row stays
            // Modified.
            var myChunks = myTable.Split(2).ToList();

            Assert.Equal(new[] { 2, 1 }, myChunks.Select(t => t.Rows.Count));
            Assert.Equal(new object[] { 3 }, Column(myChunks[1], "Id"));
            Assert.Equal(DataRowState.Modified, myChunks[0].Rows[1].RowState);
            Assert.Equal("Id", myChunks[1].PrimaryKey.Single().ColumnName);
        }

        /// <summary>
        /// Column names in table order, which is why order-sensitive asserts compare directly
        /// against this.
        /// </summary>
        internal static string[] Names(DataTable pTable) => pTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();

        /// <summary>
        /// Reads each row's current value, so a table still holding deleted rows cannot be read
        /// this way.
        /// </summary>
        internal static object[] Column(DataTable pTable, string pName) => pTable.Rows.Cast<DataRow>().Select(r => r[pName]).ToArray();

        /// <summary>
        /// Reads the Fill columns in a fixed order, so the asserts do not depend on the order Fill
        /// created them.
        /// </summary>
        private static object[] Cells(DataRow pRow) => new[] { "Id", "Name", "Amount", "Count", "Optional", "Note" }.Select(x => pRow[x]).ToArray();
    }
}
