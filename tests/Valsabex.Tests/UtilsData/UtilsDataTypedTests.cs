/*
 * Tests how typed data tables and sets are built from attributed row properties, copied, cloned
 * and converted from plain ADO.NET data, plus the checkbox and serialization helpers on
 * `DataTable` and `DataColumn`. `PersonRow` declares the column layout through attributes.
 * `PersonTable` points at `PersonRow` and `PersonSet` holds one `PersonTable`, so each test can
 * check the schema that results.
 */
using System;
using System.Data;
using System.Linq;
using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using Valsabex.Utils.Data.Extensions;
using Valsabex.Utils.Data.GUI.Checking;
using Valsabex.Utils.Data.Serialization.Extensions;
using Valsabex.Utils.Data.TypedDataSets;
using Xunit;
using static Valsabex.Tests.UtilsData.UtilsDataTableTests;

namespace Valsabex.Tests.UtilsData
{
    public class UtilsDataTypedTests
    {
        /// <summary>
        /// Only attributed properties become columns, including the private `Country`, and the
        /// tests expect exactly four columns, so `NotAColumn` is skipped.
        /// </summary>
        public class PersonRow
        {
            /// <summary>
            /// A descending auto-increment gives the first added row an Id of -1 and the next one
            /// -2, as the first test checks.
            /// </summary>
            [TypedDataColumn(PrimaryKey = true, AutoIncrement = ColumnAutoIncrementMode.Descending)]
            public int Id { get; set; }

            [TypedDataColumn(MaxLength = 20, AllowNull = false)]
            public string Name { get; set; }

            /// <summary>
            /// The nullable `decimal` becomes a column of type `decimal` that allows `DBNull`.
            /// </summary>
            [TypedDataColumn]
            public decimal? Amount { get; set; }

            /// <summary>
            /// `ColumnDataType` overrides the declared `object` type, so the column is a string,
            /// and new rows get "PL" unless a value is given.
            /// </summary>
            [TypedDataColumn(ColumnDataType = typeof(string), DefaultValue = "PL")]
            private object Country { get; set; }

            public string NotAColumn { get; set; }
        }

        public class PersonTable : TypedDataTable
        {
            public PersonTable() : base("People") { }

            public override Type DataRowType => typeof(PersonRow);
        }

        public class PersonSet : TypedDataSet
        {
            public PersonSet()
            {
                Tables.Add(new PersonTable());
                // The columns are built only after the table is added, since this call works on
                // the set's tables.
                this.AddColumnsFromTypedDataRowProperties();
            }
        }

        [Fact]
        public void AddColumnsFromTypedDataRowProperties_BuildsColumnsAndKeyFromAttributes()
        {
            var myTable = new PersonSet().Tables.Get<PersonTable>();
            // This is a second call on an already built table, and the assertions still expect
            // four columns, so repeating it must not add duplicates.
            myTable.AddColumnsFromTypedDataRowProperties();

            Assert.Equal(new[] { "Id", "Name", "Amount", "Country" }, Names(myTable));
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(decimal), typeof(string) }, myTable.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new[] { false, false, true, true }, myTable.Columns.Cast<DataColumn>().Select(c => c.AllowDBNull));
            Assert.Equal(20, myTable.Columns["Name"].MaxLength);
            Assert.Equal("Id", myTable.PrimaryKey.Single().ColumnName);
            // Passing null for Id lets auto-increment fill it, `Amount` becomes `DBNull` and
            // `Country` takes its default "PL".
            var myRow = myTable.Rows.Add(null, "Ala");
            Assert.Equal(new object[] { -1, "Ala", DBNull.Value, "PL" }, myRow.ItemArray);
            Assert.Equal(-2, myTable.Rows.Add(null, "Ola")["Id"]);
        }

        [Fact]
        public void CopyAndClone_GiveTypedTablesWithTheSourceData()
        {
            var mySource = People();
            mySource.Rows[0]["Name"] = "Ela";
            mySource.ExtendedProperties.Add("k", 1);

            // `Copy` keeps rows with their row state, the table name and the extended properties,
            // while `Clone` below keeps only the columns.
            var myCopy = mySource.Copy<PersonTable>();
            var myClone = mySource.Clone<PersonTable>();

            Assert.Equal(new object[] { "Ela", "Ola", "Ala" }, Column(myCopy, "Name"));
            Assert.Equal(DataRowState.Modified, myCopy.Rows[0].RowState);
            Assert.Equal(new object[] { "People", 1 }, new[] { myCopy.TableName, myCopy.ExtendedProperties["k"] });
            Assert.Equal(new[] { "Id", "Name", "Amount" }, Names(myClone));
            Assert.Empty(myClone.Rows);
            Assert.IsType<DataTable>(mySource.Copy<DataTable>());
        }

        [Fact]
        public void DataSetCopy_FillsTheTypedSetAndKeepsOtherTables()
        {
            var mySource = new DataSet("Src");
            var myPeople = mySource.Tables.Add("People");
            myPeople.Columns.Add("Id", typeof(int));
            myPeople.Columns.Add("Name", typeof(string));
            myPeople.Rows.Add(5, "Ala");
            var myOther = People();
            myOther.TableName = "Other";
            mySource.Tables.Add(myOther);
            mySource.ExtendedProperties.Add("k", 1);

            // The source table named "People" is filled into the typed `PersonTable`, gaining the
            // `Amount` and `Country` columns it lacked, and "Other" is carried over with its three
            // rows.
            var myCopy = mySource.Copy<PersonSet>();

            var myTable = myCopy.Tables.Get<PersonTable>();
            Assert.Equal(new object[] { 5, "Ala", DBNull.Value, "PL" }, myTable.Rows[0].ItemArray);
            Assert.Equal(DataRowState.Added, myTable.Rows[0].RowState);
            Assert.Equal(new object[] { "Src", 1, 3 }, new[] { myCopy.DataSetName, myCopy.ExtendedProperties["k"], myCopy.Tables["Other"].Rows.Count });
            // Adding only an Id leaves `Name` null, which its `AllowNull = false` column rejects.
            Assert.Throws<NoNullAllowedException>(() => myTable.Rows.Add(6));
        }

        [Fact]
        public void CheckColumn_ChecksSelectedKeys_AndCheckinTableReplacesOldOne()
        {
            var myTable = People();
            myTable.PrimaryKeySetNew("Id");
            var mySelected = new DataTable();
            var myKeys = mySelected.Columns.Add("PersonId", typeof(int));
            mySelected.Rows.Add(3);
            mySelected.Rows.Add(9);
            var mySet = new DataSet();
            // A check-in table already exists here, so the helper must replace it rather than add
            // a second one.
            mySet.Tables.Add("People$CheckIn");

            var myCheckin = CheckboxDataTableHelper.PrepareCheckinTable(mySet, myTable, myKeys);

            Assert.Same(myCheckin, mySet.Tables["People$CheckIn"]);
            Assert.Single(mySet.Tables);
            // Only the third row's Id is among the selected keys 3 and 9, so it alone is checked,
            // and the source table gets no check column.
            Assert.Equal(new object[] { false, false, true }, Column(myCheckin, CheckboxDataTableHelper.CheckColumnName));
            Assert.False(myTable.Columns.Contains(CheckboxDataTableHelper.CheckColumnName));

            // With a two-column key and a one-column key list, the test expects no row to be
            // checked.
            myTable.PrimaryKeySetNew("Id", "Name");
            CheckboxDataTableHelper.AddCheckColumn(myTable, myKeys);
            Assert.Equal(new object[] { false, false, false }, Column(myTable, CheckboxDataTableHelper.CheckColumnName));
        }

        [Fact]
        public void IgnoreDuringSerialization_MarksTheColumn()
        {
            var myTable = People();
            // The mark applies to this column alone, and `Id` stays unmarked.
            myTable.Columns["Name"].IgnoreDuringSerialization();

            Assert.True(myTable.Columns["Name"].ShouldBeIgnoredDuringSerialization());
            Assert.False(myTable.Columns["Id"].ShouldBeIgnoredDuringSerialization());
        }
    }
}
