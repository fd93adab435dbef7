/*
 * Tests for the extension methods on typed row, table and set wrappers (IRowObject, ITableObject,
 * IDataObject). Person, PersonTable, NameTable and PeopleSet are minimal wrappers defined here.
 * Each test builds fresh tables from People(), so no state carries over between tests. The
 * expected values show which row versions and row states the extensions read, how rows and values
 * move between tables, and how table-level clone, copy, merge, key and column operations act
 * through the wrapper.
 */
using System;
using System.Data;
using System.Linq;
using Valsabex.Utils.Data.Extensions;
using Valsabex.Utils.Data.Interfaces;
using Xunit;
using static Valsabex.Tests.UtilsData.UtilsDataTableTests;

namespace Valsabex.Tests.UtilsData
{
    public class UtilsDataRowObjectTests
    {
        /// <summary> A caller's typed row: wraps the row it is given. </summary>
        public class Person : IRowObject
        {
            public DataRow Row { get; private set; }

            /// <summary>
            /// Keeps the given row and returns this same instance cast to T, so the cast only
            /// succeeds when this instance is a T.
            /// </summary>
            public T FromRow<T>(DataRow row) where T : IRowObject, new()
            {
                Row = row;
                return (T)(IRowObject)this;
            }
        }

        /// <summary> A caller's typed table over <see cref="People"/>. </summary>
        public class PersonTable : ITableObject
        {
            /// <summary>
            /// Each instance gets its own three-row People table, so edits in one test object do
            /// not reach another.
            /// </summary>
            public PersonTable() : this(People()) { }

            public PersonTable(DataTable pTable) { Table = pTable; }

            public DataTable Table { get; }

            /// <summary>
            /// Wraps the row at the given index as a Person, reading the table's Rows collection,
            /// deleted rows included.
            /// </summary>
            public Person this[int pIndex] => Table.Rows[pIndex].ToTyped<Person>();
        }

        /// <summary> A narrower typed table: Id, Name and a computed v_Upper. </summary>
        public class NameTable : ITableObject
        {
            /// <summary>
            /// v_Upper is an expression column whose v_ prefix marks it as virtual, so
            /// ColumnsRemoveVirtual later removes it.
            /// </summary>
            public NameTable() : this(new DataTable("Names"))
            {
                Table.Columns.Add("Id", typeof(int));
                Table.Columns.Add("Name", typeof(string));
                Table.Columns.Add("v_Upper", typeof(string), "Name + '!'");
            }

            public NameTable(DataTable pTable) { Table = pTable; }

            public DataTable Table { get; }
        }

        public class PeopleSet : IDataObject
        {
            /// <summary>
            /// Each instance owns a new empty DataSet.
            /// </summary>
            public DataSet DataSet { get; } = new DataSet();
        }

        [Fact]
        public void RowObject_ReadsOriginalValuesAndState()
        {
            var myTable = new PersonTable();
            Person myAla = myTable[0], myNull = myTable[2];
            // On a row object, the column name comes first. A missing column ("Nope") is ignored
            // without an error.
            myAla.SetValueIfColumnExists("Name", "Ela");
            myAla.SetValueIfColumnExists("Nope", 1);
            myNull.Row["Amount"] = 1m;

            // GetOrginalValue reads the Original version, so it still gives "Ala" after the edit
            // to "Ela". The edit leaves the row Modified and not Added.
            Assert.Equal(new object[] { "Ela", "Ala", true, false }, new object[] { myAla.Row["Name"], myAla.GetOrginalValue<string>("Name"), myAla.IsModified(), myAla.IsAdded() });
            // The original cell is DBNull although the current value is now 1. As decimal it reads
            // 0, and as decimal? it reads null.
            Assert.Equal(0m, myNull.GetOrginalValue<decimal>("Amount"));
            Assert.Null(myNull.GetOrginalValue<decimal?>("Amount"));
            Assert.True(myTable.Table.Rows.Add(4).ToTyped<Person>().IsAdded());
            Assert.False(myAla.ColumnExists("Nope"));
        }

        [Fact]
        public void SetSystemFields_StampsModifiedAlwaysAndCreatedOnce()
        {
            var myTable = new DataTable();
            myTable.Columns.Add("OwnerId", typeof(Guid));
            foreach (var myName in new[] { "ModifiedBy", "CreatedBy" })
                myTable.Columns.Add(myName, typeof(int));
            foreach (var myName in new[] { "ModifiedOn", "CreatedOn" })
                myTable.Columns.Add(myName, typeof(DateTime));
            var myRow = myTable.Rows.Add().ToTyped<Person>();
            var myOwner = Guid.NewGuid();

            // The first call stamps CreatedOn and ModifiedOn with the same value. The second call
            // sets the owner and ModifiedBy = 2 but keeps CreatedBy = 1 and the first CreatedOn.
            myRow.SetSystemFields(Guid.Empty, 1);
            var myCreatedOn = myRow.Row["CreatedOn"];
            Assert.Equal(myCreatedOn, myRow.Row["ModifiedOn"]);
            myRow.SetSystemFields(myOwner, 2);

            Assert.Equal(new object[] { myOwner, 2, 1, myCreatedOn }, new[] { "OwnerId", "ModifiedBy", "CreatedBy", "CreatedOn" }.Select(x => myRow.Row[x]));
        }

        [Fact]
        public void MoveRowAndFillFrom_CopyValuesBetweenTables()
        {
            var mySource = new PersonTable();
            var myDestination = new PersonTable(People().Clone());
            Person myOla = mySource[1];

            // The moved row carries all three values into the destination table. Source Ids 1 and
            // 3 remain, so the row is taken out of the source collection.
            var myMoved = myOla.MoveRow<Person>(myDestination);

            Assert.Equal(new object[] { 2, "Ola", 20m }, myMoved.Row.ItemArray);
            Assert.Same(myDestination.Table, myMoved.Row.Table);
            Assert.Equal(new object[] { 1, 3 }, Column(mySource.Table, "Id"));

            var myNames = new NameTable();
            var myName = myNames.Table.Rows.Add().ToTyped<Person>();
            // Only the shared columns Id and Name are copied, Amount is ignored, and v_Upper
            // recomputes to "Ala!".
            myName.FillFrom(mySource[0]);
            Assert.Equal(new object[] { 1, "Ala", "Ala!" }, myName.Row.ItemArray);
            // With names given, only those columns are copied. A null source with a column list
            // changes nothing.
            myName.FillFrom(myMoved, "Name");
            myName.FillFrom(null, "Id");
            Assert.Equal(new object[] { 1, "Ola", "Ola!" }, myName.Row.ItemArray);
        }

        [Fact]
        public void RowObjectCollections_DistinctDeleteAndNewTable()
        {
            var myTable = new PersonTable();
            var myRows = myTable.Table.Rows.Cast<DataRow>().Select(r => (IRowObject)r.ToTyped<Person>()).ToList();

            // False because rows 1 and 3 share the name Ala. Once filtered down to the Ala rows,
            // the two rows hold one name, yet IsDistinct is true.
            Assert.False(myRows.IsDistinct("Name"));
            Assert.True(myRows.Where(r => r.Row["Name"].Equals("Ala")).IsDistinct("Name"));
            Assert.True(myRows[2].IsValueDbNull("Amount"));

            // ToNewTable builds a PersonTable holding the first two rows. An empty sequence yields
            // null rather than an empty table.
            var myNew = myRows.Take(2).ToNewTable<PersonTable>();
            Assert.Equal(new object[] { 1, 2 }, Column(myNew.Table, "Id"));
            Assert.Null(myRows.Take(0).ToNewTable<PersonTable>());

            myRows[0].Delete();
            new[] { myRows[1] }.DeleteRows();
            Assert.Equal(new[] { "Ala", "Ola" }, myRows.Distinct<string>("Name"));
            Assert.Equal(2, myTable.Table.Rows.Cast<DataRow>().Count(r => r.RowState == DataRowState.Deleted));

            myTable.Table.Rows.Add(4);
            // Clear is expected to delete row by row. The added row 4 disappears at once, as
            // deleting an Added row does, while the three original rows stay as Deleted until
            // AcceptChanges removes them.
            myTable.Clear();
            Assert.Equal(3, myTable.Table.Rows.Count);
            myTable.AcceptChanges();
            Assert.Empty(myTable.Table.Rows);
        }

        [Fact]
        public void TableObject_FindCloneCopyImportMergeAndKeys()
        {
            var myTable = new PersonTable();
            // Setting Id as the key is what lets Find look rows up by value. An unknown key gives
            // null.
            myTable.PrimaryKeySetNew("Id");

            Assert.Equal("Ola", myTable.Find<Person>(2).Row["Name"]);
            Assert.Null(myTable.Find<Person>(9));

            // Clone keeps the schema and key but no rows. Copy returns a plain DataTable with the
            // rows, and the interface Clone also returns a plain DataTable.
            PersonTable myClone = myTable.Clone();
            Assert.Empty(myClone.Table.Rows);
            Assert.Equal("Id", myClone.Table.PrimaryKey.Single().ColumnName);
            Assert.Equal(3, myTable.Copy().Rows.Count);
            Assert.IsType<DataTable>(((ITableObject)myTable).Clone());

            myClone.ImportRow(myTable[0]);
            var myOther = new PersonTable();
            myOther.Table.Rows[0]["Name"] = "Ela";
            myOther.Table.Rows.Add(4, "Iza");
            // Merge matches on the Id key: row 1 takes the name "Ela", rows 2 and 3 are added, and
            // the new row 4 is appended, giving Ela, Ola, Ala, Iza.
            myClone.Merge(myOther);
            Assert.Equal(new object[] { "Ela", "Ola", "Ala", "Iza" }, Column(myClone.Table, "Name"));

            myClone.SetAllowDbNull(false, "Id", "Name");
            Assert.False(myClone.Table.Columns["Name"].AllowDBNull);
            // Removing an unknown column throws ArgumentNullException rather than
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => myClone.ColumnRemove("Nope"));
            myClone.ColumnRemove("Amount");
            Assert.Equal(new[] { "Id", "Name" }, Names(myClone.Table));
        }

        [Fact]
        public void TableObject_ToTypeReshapesACopy_AndRemovesVirtualColumns()
        {
            var myTable = new PersonTable();

            // ToType reshapes a copy into NameTable's schema. Amount is dropped and v_Upper is
            // computed, while the source keeps its three columns.
            var myNames = myTable.ToType<NameTable>();

            Assert.Equal(new[] { "Id", "Name", "v_Upper" }, Names(myNames.Table));
            Assert.Equal(new object[] { "Ala!", "Ola!", "Ala!" }, Column(myNames.Table, "v_Upper"));
            Assert.Equal(new[] { "Id", "Name", "Amount" }, Names(myTable.Table));

            // A prefix in upper case (V_) is also treated as virtual.
            myNames.Table.Columns.Add("V_Other", typeof(int));
            myNames.ColumnsRemoveVirtual();
            Assert.Equal(new[] { "Id", "Name" }, Names(myNames.Table));
        }

        [Fact]
        public void DataObject_AddMergeAndAcceptChanges()
        {
            var mySet = new PeopleSet();
            mySet.DataSet.Add(new PersonTable());
            var myOther = new PeopleSet();
            var myTable = new PersonTable();
            myTable.Table.Rows.Add(4, "Iza");
            myOther.DataSet.Add(myTable);

            // With no primary key, the merge appends rows by table name: 3 + 4 gives 7, all
            // pending as changes until AcceptChanges.
            mySet.Merge(myOther);
            Assert.Equal(7, mySet.DataSet.Tables["People"].Rows.Count);
            Assert.True(mySet.DataSet.HasChanges());
            mySet.AcceptChanges();
            Assert.False(mySet.DataSet.HasChanges());
        }
    }
}
