/*
 * Checks extension methods on DataRow, DataTable, row sequences and strings. The methods covered
 * copy values between rows and tables, read distinct values including those of deleted rows, and
 * fill audit and system fields from a User. They also prune empty or redundant data, fix date
 * values, split tables into parts, build SQL lists, reorder columns, parse CSV and add dictionary
 * descriptions. Tables come from the fixture's Table helper (column spec, then cell values row by
 * row); its rows carry an original version, since they stay Unchanged and can be read with
 * DataRowVersion.Original.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Valsabex.Common;
using Valsabex.Common.DataTableHelper;
using Valsabex.Common.Extensions;
using Xunit;
using static Valsabex.Tests.CommonData.CommonDataFixture;

namespace Valsabex.Tests.CommonData
{
    public class CommonDataExtensionsTests
    {
        [Fact]
        public void RowCopyValuesSafe_PlainThenTableQualifiedNames_ReadOnlySkipped()
        {
            var mySrc = Table("Src", "Id:Int32,Name:String,Note:String", 1, "n", "x");
            // The column "Src.Name" is qualified with the source table's name, so it receives the
            // source Name. Note is read-only and keeps "keep".
            var myDst = Table("Dst", "Id:Int32,Src.Name:String,Note:String", 0, null, "keep");
            myDst.Columns["Note"].ReadOnly = true;
            var myRow = myDst.Rows[0];
            myRow.CopyValuesSafe(mySrc.Rows[0]);
            Assert.Equal(new object[] { 1, "n", "keep" }, myRow.ItemArray);

            mySrc.Rows[0]["Id"] = 5;
            // The Original version still holds Id 1 after the change to 5, so the row keeps 1.
            myRow.CopyValuesSafe(mySrc.Rows[0], DataRowVersion.Original);
            Assert.Equal(1, myRow["Id"]);
            // With an explicit column list, the unknown "Missing" is skipped, and Id takes the
            // current value 5.
            myRow.CopyValuesSafe(mySrc.Rows[0], "Id", "Missing");
            Assert.Equal(5, myRow["Id"]);
        }

        [Fact]
        public void TableRowCopyHelper_CopiesMappedColumnsOnly()
        {
            var mySrc = Table("Src", "Id:Int32,Name:String,Extra:String", 1, "n", "e");
            var myDst = Table("Dst", "Id:Int32,Src.Name:String,Other:String", 0, null, "o");
            // Only mapped columns are copied: Id, and Name into Src.Name. Extra has no target, and
            // Other has no source, so it keeps "o".
            new TableRowCopyHelper(mySrc, myDst).CopySave(mySrc.Rows[0], myDst.Rows[0]);
            Assert.Equal(new object[] { 1, "n", "o" }, myDst.Rows[0].ItemArray);
        }

        [Fact]
        public void Distinct_TrimsStringsAndReadsDeletedRows()
        {
            var myTable = Table("T", "Name:String", "abc", "abc ", "x", "y");
            // The deleted row must still show up in Distinct, and must drop out of DistinctCast.
            myTable.Rows[3].Delete();
            // "abc " is trimmed, so it merges with "abc"; "y" comes from the deleted row.
            Assert.Equal(new[] { "abc", "x", "y" }, myTable.Rows.Cast<DataRow>().Distinct<string>("Name"));
            // DBNull comes back as null.
            Assert.Equal(new string[] { null }, Table("N", "Name:String", DBNull.Value).Rows.Cast<DataRow>().Distinct<string>("Name"));
            Assert.Equal(new[] { "abc", "x" }, myTable.DistinctCast<string>("Name"));
            Assert.Equal(new[] { "y" }, myTable.SelectWithDeleted("", "", DataViewRowState.Deleted).Select(r => r["Name", DataRowVersion.Original]));
            // A filter that matches no rows throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => myTable.SelectWithDeleted("Name = 'none'"));
        }

        [Fact]
        public void AuditFields_CreatedKept_ModifiedRenewed_OwnerFromSystemFields()
        {
            var myFirst = new User { UserGuid = Guid.NewGuid(), UserUid = 1 };
            var mySecond = new User { UserGuid = Guid.NewGuid(), UserUid = 2, CustomerGuid = Guid.NewGuid() };
            var myRow = Table("T", "CreatedOn:DateTime,CreatedBy:Int32,ModifiedBy:Guid,OwnerId:Guid").NewRow();
            // Sets CreatedOn and CreatedBy from the first user's UserUid (1).
            myRow.SetAuditFields(false, myFirst);
            var myCreated = myRow["CreatedOn"];
            // The second call keeps CreatedOn and CreatedBy. It sets ModifiedBy to the second
            // user's UserGuid and OwnerId to its CustomerGuid, and leaves ModifiedBy read-only but
            // OwnerId writable.
            myRow.SetSystemFields(true, mySecond);
            Assert.Equal(new object[] { myCreated, 1, mySecond.UserGuid, mySecond.CustomerGuid }, myRow.ItemArray);
            Assert.True(myRow.Table.Columns["ModifiedBy"].ReadOnly);
            Assert.False(myRow.Table.Columns["OwnerId"].ReadOnly);
        }

        [Fact]
        public void TableSystemFields_DefaultsReadOnlyAndUserNames()
        {
            var myUser = new User { UserGuid = Guid.NewGuid(), UserUid = 3 };
            var myTable = Table("T", "CreatedBy:Int32,ModifiedBy:Guid,CreatedOn:DateTime", 1, Guid.Empty, DateTime.Today);
            // At table level the user's values become column defaults, so a new row gets CreatedBy
            // 3 and ModifiedBy equal to the UserGuid.
            myTable.SetSystemFields(false, myUser);
            var myRow = myTable.NewRow();
            Assert.Equal(3, myRow["CreatedBy"]);
            Assert.Equal(myUser.UserGuid, myRow["ModifiedBy"]);
            Assert.False(myTable.CheckIfColumnIsReadOnlySafe("CreatedBy"));
            myTable.ReadOnlyOnSystemFields();
            Assert.True(myTable.CheckIfColumnIsReadOnlySafe("CreatedBy"));
            // OwnerId is not a column here, and the Safe check gives false instead of throwing.
            Assert.False(myTable.CheckIfColumnIsReadOnlySafe("OwnerId"));

            // Maps CreatedBy ids to names into a new CreatedByName column; no ModifiedByName
            // column is added.
            myTable.AddSystemFieldsName(new Dictionary<int, string> { { 1, "Ann" } });
            Assert.Equal("Ann", myTable.Rows[0]["CreatedByName"]);
            Assert.False(myTable.Columns.Contains("ModifiedByName"));
        }

        [Fact]
        public void SetValueIfNew_AssignsOnlyDifferentValues()
        {
            var myTable = Table("T", "Name:String", "a");
            // Assigning the value the row already has leaves it Unchanged.
            myTable.Rows.Cast<DataRow>().SetValueIfNew("a", "Name");
            Assert.Equal(DataRowState.Unchanged, myTable.Rows[0].RowState);
            myTable.Rows[0].SetValueIfNew("b", myTable.Columns["Name"]);
            Assert.Equal("b", myTable.Rows[0]["Name"]);
            // Each column is rendered as ", Name: value".
            Assert.Equal(", Name: b", myTable.Rows[0].ConvertToString());
        }

        [Fact]
        public void EmptyAndRedundant_ColumnsRowsAndValues()
        {
            // Three columns and twelve values give four rows: (x,-,1), ("",-,2), (y,-,1), ("
            // ",-,1), with column B always null.
            var myTable = Table("T", "A:String,B:String,N:Int32", "x", null, 1, "", null, 2, "y", null, 1, " ", null, 1);
            // The expression B + 'c' is null whenever B is null, so column C is empty too.
            myTable.Columns.Add("C", typeof(string), "B + 'c'");
            // B and C hold only nulls and are removed; A and N are kept.
            myTable.ColumnsRemoveEmpty();
            Assert.Equal(new[] { "A", "N" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Only 1 occurs more than once in N (three times).
            Assert.Equal(new[] { 1 }, myTable.RedundantValues<int>("N"));
            // Removes the rows whose A is "" or " " and returns true; the second call finds
            // nothing and returns false.
            Assert.True(myTable.RemoveEmptyValues<string>("A"));
            Assert.Equal(2, myTable.Rows.Count);
            Assert.False(myTable.RemoveEmptyValues<string>("A"));
        }

        [Fact]
        public void DateColumns_IxlarelZeroDateClearedAndOldDatesRaised()
        {
            // 1899-12-30 is the OLE Automation zero date, and 1753-01-01 is the lower limit of the
            // SQL Server datetime type.
            var myTable = Table("T", "D:DateTime", new DateTime(1899, 12, 30), new DateTime(1700, 5, 1), new DateTime(2000, 1, 1));
            var myLog = new List<string>();
            myTable.FixIxlarelDataTimeColumns(myLog.Add);
            myTable.NormalizeDataTimeColumns(myLog.Add);
            Assert.Equal(new object[] { DBNull.Value, new DateTime(1753, 1, 1), new DateTime(2000, 1, 1) }, myTable.Select().Select(r => r["D"]));
            // One log entry per changed value: the cleared zero date and the raised 1700 date.
            Assert.Equal(2, myLog.Count);
        }

        [Theory]
        [InlineData(2, new[] { 3, 4 })]
        [InlineData(3, new[] { 5 })]
        [InlineData(4, new int[0])]
        public void SubTableFromRange_GivesOnePart(int pPartNo, int[] pExpected)
        {
            var myTable = Table("T", "Id:Int32", 1, 2, 3, 4, 5);
            // Parts of 2 rows are numbered from 1: part 2 gives rows 3 and 4, part 3 gives row 5,
            // part 4 is empty, and part 0 throws.
            var myPart = myTable.GetSubTableFromRange(pPartNo, 2);
            Assert.Equal(pExpected, myPart.Rows.Cast<DataRow>().Select(r => (int)r["Id"]));
            Assert.Throws<Exception>(() => myTable.GetSubTableFromRange(0, 2));
        }

        [Fact]
        public void SqlCommaList_QuotesAndEscapesValues()
        {
            var myTable = Table("T", "Name:String", "O'Neil", "", null);
            // Apostrophes are doubled, and both the empty string and null become ''.
            Assert.Equal("'O''Neil','',''", myTable.ConvertColumnToSqlComaSeparatedList("Name"));
            // The true flag drops the empty and null values; a missing column gives an empty
            // string.
            Assert.Equal("'O''Neil'", myTable.ConvertColumnToSqlComaSeparatedList("Name", true));
            Assert.Equal("", myTable.ConvertColumnToSqlComaSeparatedList("Missing"));
        }

        [Fact]
        public void ColumnsOrder_ListedColumnsMoveToTheFront()
        {
            var myTable = Table("T", "A:String,B:String,C:String");
            // The listed columns move to the front in the given order, and the rest keep theirs.
            myTable.SetColumnsOrder("C", "A");
            Assert.Equal(new[] { "C", "A", "B" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void CsvStream_HeaderQuotedFieldsAndBlankLines()
        {
            // The header line names the columns. Quotes let a field hold ';', a doubled quote
            // inside quotes stands for one quote, and the blank line yields no row.
            var myCsv = "Id;Name;Note\n1;\"a;b\";x\n\n2;\"say \"\"hi\"\"\";\"\"\n";
            using (var myStream = new MemoryStream(Encoding.UTF8.GetBytes(myCsv)))
            {
                var myTable = new DataTable().ConvertToDataTableFromCsvStream(myStream, ';');
                Assert.Equal(new[] { "Id", "Name", "Note" }, myTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new object[] { "1", "a;b", "x" }, myTable.Rows[0].ItemArray);
                Assert.Equal(new object[] { "2", "say \"hi\"", "" }, myTable.Rows[1].ItemArray);
                Assert.Equal(2, myTable.Rows.Count);
            }
        }

        [Fact]
        public void DictionaryDescription_AddsReadOnlyDescriptionColumn()
        {
            var myDict = new Valsabex.Common.Dictionary(Table("Dic", "id:Int32,value:String", 1, "One", 2, "Two"), new DicProp("Dic([id],value)"));
            var myTable = Table("T", "IdDic:Int32", 2, 3, null);
            myTable.AddColumnWithDictionaryDescription(myDict, "IdDic", "DicName");
            // The text is "id - value"; the unknown id 3 gets "(nieznane)" after its id, and a
            // null id gives DBNull.
            Assert.Equal(new object[] { "2 - Two", "3 - (nieznane)", DBNull.Value }, myTable.Select().Select(r => r["DicName"]));
            Assert.True(myTable.Columns["DicName"].ReadOnly);
            // A second call for the same column with "(brak)" changes the text for the unknown id.
            myTable.AddColumnWithDictionaryDescription(myDict, "IdDic", "DicName", false, "(brak)");
            Assert.Equal("(brak)", myTable.Rows[1]["DicName"]);
            // A source column that does not exist throws ArgumentException.
            Assert.Throws<ArgumentException>(() => myTable.AddColumnWithDictionaryDescription(myDict, "Nope", "DicName"));
        }

        [Fact]
        public void StringHelpers()
        {
            // Splits on commas, trims each part, and drops empty ones.
            Assert.Equal(new[] { "a", "b" }, "a,, b ,".ToParams());
            // Trims, then removes only the outer pair of quotes; a lone quote gives an empty
            // string.
            Assert.Equal("x \"y\"", "  \"x \"y\"\" ".Unquote());
            Assert.Equal("", " \" ".Unquote());
            Assert.Equal("48601", "+48 (601)".OnlyNumbers());
            Assert.True("0123".IsOnlyNumbers());
            Assert.False("".IsOnlyNumbers());
            // Cuts to 3 characters and appends "..." only when the text is longer.
            Assert.Equal("abc...", "abcdef".Shorten(3));
            Assert.Equal("abc", "abc".Shorten(3));
            Assert.Equal("it''s", "it's".GetEscapedSqlServerSpecialCharacters());
            Assert.Null(((string)null).GetEscapedSqlServerSpecialCharacters());
        }
    }
}
