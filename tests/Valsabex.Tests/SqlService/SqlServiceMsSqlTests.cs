/*
 * Checks the MS SQL statement builders: parameter-driven INSERT, UPDATE, WHERE and DELETE text
 * from a BscSqlParameterCollection, the IF EXISTS upsert and insert-if-new scripts built from
 * those pieces, row-driven scripts that bake cell values into literals, CREATE and ALTER TABLE
 * type mapping for MsSqlSqlBuilder and MsSqlCeSqlBuilder, SqlParameter mapping, and filling values
 * into SQL text. Each test uses the shared m_Table named Towar, which the helper methods fill with
 * columns. Because xUnit makes a new instance per test, each test starts with an empty table, and
 * a second helper call in one test would add columns that already exist.
 */
using System;
using System.Data;
using System.Linq;
using Valsabex.Sql;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceMsSqlTests
    {
        private readonly MsSqlSqlBuilder m_Ms = new MsSqlSqlBuilder();
        private readonly DataTable m_Table = new DataTable("Towar");

        /// <summary>
        /// Id is passed true and is the only column in the WHERE output, Name is plain, and Created
        /// has Insert command type with the constant GetDate(), so it is written as that text in
        /// INSERT and left out of UPDATE.
        /// </summary>
        private static BscSqlParameterCollection Params() => new BscSqlParameterCollection
        {
            new BscSqlParameter("Id", true),
            new BscSqlParameter("Name"),
            new BscSqlParameter("Created", false, BscDbCommandType.Insert, "GetDate()"),
        };

        /// <summary>
        /// Created holds DBNull in the row, yet the INSERT below still writes GetDate() for it
        /// because it carries a constant.
        /// </summary>
        private DataRow ItemRow()
        {
            m_Table.Columns.Add("Id", typeof(int));
            m_Table.Columns.Add("Name", typeof(string));
            m_Table.Columns.Add("Created", typeof(DateTime));
            return m_Table.Rows.Add(7, "O'Brien", DBNull.Value);
        }

        [Fact]
        public void SqlService_ParameterStatements_InsertUpdateWhereDelete()
        {
            var myParams = Params();
            var myInsert = m_Ms.GetInsertSQL(m_Table, myParams);
            var myUpdate = m_Ms.GetUpdateSQL(m_Table, myParams);
            var myWhere = m_Ms.GetWhere(myParams);

            // Clauses are separated by \n; INSERT is written as INSERT ... SELECT with @
            // placeholders or the constant, UPDATE sets the key column too, and GetWhere starts
            // with a space.
            Assert.Equal("INSERT INTO [Towar] ([Id], [Name], [Created])\n SELECT @Id, @Name, GetDate()", myInsert);
            Assert.Equal("UPDATE [Towar]\n SET [Id] = @Id,\n[Name] = @Name", myUpdate);
            Assert.Equal(" WHERE [Id] = @Id", myWhere);
            // GetDeleteSql adds the key condition, while GetDeleteSQL, which differs only in
            // letter case, returns just the DELETE head followed by a newline and a space.
            Assert.Equal("DELETE FROM [Towar] WHERE [Id] = @Id", m_Ms.GetDeleteSql(m_Table, myParams));
            Assert.Equal("DELETE FROM [Towar]\n ", m_Ms.GetDeleteSQL(m_Table, myParams));
            foreach (var mySql in new[] { myInsert, myUpdate + myWhere, m_Ms.GetDeleteSql(m_Table, myParams) })
                SqlServiceTSql.AssertValid(mySql);
        }

        [Fact]
        public void SqlService_ParameterStatements_EmptySetsGiveEmptyText()
        {
            // A parameter with BscDbCommandType.None joins no statement, so insert, update and
            // where come back as empty strings, while delete still returns an unconditioned DELETE
            // FROM [Towar].
            var myNone = new BscSqlParameterCollection { new BscSqlParameter("A", false, BscDbCommandType.None) };
            Assert.Equal("", m_Ms.GetInsertSQL(m_Table, myNone));
            Assert.Equal("", m_Ms.GetUpdateSQL(m_Table, myNone));
            Assert.Equal("", m_Ms.GetWhere(myNone));
            Assert.Equal("DELETE FROM [Towar]", m_Ms.GetDeleteSql(m_Table, myNone));
        }

        [Fact]
        public void SqlService_Upsert_UpdatesWhenKeyExistsElseInserts()
        {
            var myParams = Params();
            var myWhere = m_Ms.GetWhere(myParams);
            // The upsert is assembled from the same pieces: IF EXISTS with the key WHERE, UPDATE
            // plus WHERE in the BEGIN branch and INSERT in the ELSE branch, with fixed spaces and
            // newlines.
            var myExpected = "IF EXISTS(SELECT * FROM [Towar]" + myWhere + ") \nBEGIN\n " + m_Ms.GetUpdateSQL(m_Table, myParams) + "\n" + myWhere
                             + " \nEND ELSE BEGIN\n " + m_Ms.GetInsertSQL(m_Table, myParams) + " \n END ";
            Assert.Equal(myExpected, m_Ms.GetInsertUpdateSql(m_Table, myParams));
            SqlServiceTSql.AssertValid(myExpected);

            // Without Update parameters the branch holds "SELECT 1" instead of an empty statement.
            var myInsertOnly = new BscSqlParameterCollection { new BscSqlParameter("Id", true, BscDbCommandType.Insert) };
            var mySql = m_Ms.GetInsertUpdateSql(m_Table, myInsertOnly);
            Assert.Contains("BEGIN\n SELECT 1 \nEND ELSE", mySql);
            SqlServiceTSql.AssertValid(mySql);
            var myUpdateOnly = new BscSqlParameterCollection { new BscSqlParameter("Id", true, BscDbCommandType.Update) };
            // With only Update parameters the INSERT side is empty and also gets SELECT 1, this
            // time at the end.
            Assert.EndsWith("BEGIN\n SELECT 1 \n END ", m_Ms.GetInsertUpdateSql(m_Table, myUpdateOnly));
        }

        [Fact]
        public void SqlService_InsertIfNew_GuardsInsertWithKey()
        {
            var myParams = Params();
            var mySql = m_Ms.GetInsertOnlyNewSql(m_Table, myParams);
            // The key WHERE guards an IF NOT EXISTS around the same INSERT text, with no ELSE
            // branch.
            Assert.Equal("IF NOT EXISTS(SELECT * FROM [Towar] WHERE [Id] = @Id) \nBEGIN\n " + m_Ms.GetInsertSQL(m_Table, myParams) + " \n END ", mySql);
            SqlServiceTSql.AssertValid(mySql);
        }

        [Fact]
        public void SqlService_UpsertFromRow_BakesValuesIntoCopyOfParameters()
        {
            var myRow = ItemRow();
            var myParams = Params();

            var mySql = m_Ms.GetInsertUpdateSql(m_Table, myParams, myRow);
            // With a row, the placeholders become literals from its cells (7 and 'O''Brien'),
            // while Created keeps GetDate().
            Assert.StartsWith("IF EXISTS(SELECT * FROM [Towar] WHERE [Id] = 7) \nBEGIN\n UPDATE [Towar]\n SET [Id] = 7,\n[Name] = 'O''Brien'\n WHERE [Id] = 7", mySql);
            Assert.Contains(" SELECT 7, 'O''Brien', GetDate()", mySql);
            SqlServiceTSql.AssertValid(mySql);
            // The caller's collection is unchanged: the first two parameters still have no
            // ConstSql, and the third keeps its own constant.
            Assert.True(myParams.Take(2).All(x => x.ConstSql == null));
            Assert.Equal("GetDate()", myParams[2].ConstSql);

            // The key comes from the named columns, in their order; unknown or differently cased names are skipped.
            var myByName = m_Ms.GetInsertUpdateSqlWithoutPk(m_Table, myParams, myRow, "Name", "Missing", "id");
            // Of "Name", "Missing" and "id", only Name matches a column exactly, so the key
            // condition is Name alone.
            Assert.StartsWith("IF EXISTS(SELECT * FROM [Towar] WHERE [Name] = 'O''Brien') \nBEGIN\n UPDATE [Towar]", myByName);
            Assert.Contains("[Name] = 'O''Brien'\n WHERE [Name] = 'O''Brien' \nEND ELSE BEGIN\n INSERT INTO", myByName);
            SqlServiceTSql.AssertValid(myByName);
            // The static GetWhereWithoutPk keeps the @ placeholders, follows the given name order,
            // and returns an empty string when no name matches.
            Assert.Equal(" WHERE [Name] = @Name AND [Id] = @Id", MsSqlSqlBuilder.GetWhereWithoutPk(myParams, "Name", "Id"));
            Assert.Equal("", MsSqlSqlBuilder.GetWhereWithoutPk(myParams, "id"));
        }

        /// <summary>
        /// Id is the primary key, Name holds DBNull, and Stamp is ReadOnly, so the row scripts
        /// leave Stamp out.
        /// </summary>
        private DataRow KeyedRow()
        {
            m_Table.Columns.Add("Id", typeof(int));
            m_Table.Columns.Add("Name", typeof(string));
            m_Table.Columns.Add("Price", typeof(decimal));
            m_Table.Columns.Add("Stamp", typeof(int)).ReadOnly = true;
            m_Table.PrimaryKey = new[] { m_Table.Columns["Id"] };
            return m_Table.Rows.Add(7, null, 2.5m, 1);
        }

        [Fact]
        public void SqlService_RowScripts_InsertUpdateSelectWhere()
        {
            var myRow = KeyedRow();
            // Row scripts use \r\n, unlike the parameter statements; they skip the read-only Stamp
            // and write DBNull as NULL.
            Assert.Equal("INSERT INTO [Towar] ([Id], [Name], [Price]) \r\nSELECT 7, NULL, 2.5", m_Ms.GetSqlInsert(myRow));
            Assert.Equal("SELECT * FROM [Towar] WHERE [Id] = 7", m_Ms.GetSqlSelect(myRow));
            // A DBNull cell is set with "= NULL"; "IS NULL" belongs to conditions only.
            Assert.Equal("UPDATE [Towar] \r\nSET [Id] = 7,\r\n[Name] = NULL,\r\n[Price] = 2.5 \r\nWHERE [Id] = 7", m_Ms.GetSqlUpdate(myRow));
            Assert.Equal("[Name] IS NULL", m_Ms.GetSqlColumnValuePair(myRow, "Name"));
            foreach (var mySql in new[] { m_Ms.GetSqlInsert(myRow), m_Ms.GetSqlSelect(myRow), m_Ms.GetSqlUpdate(myRow) })
                SqlServiceTSql.AssertValid(mySql);

            // A two-column key joins its conditions with AND in key order.
            m_Table.PrimaryKey = new[] { m_Table.Columns["Id"], m_Table.Columns["Price"] };
            Assert.Equal("[Id] = 7 AND [Price] = 2.5", m_Ms.GetSqlWhere(myRow));
            m_Table.PrimaryKey = new DataColumn[0];
            // With no primary key GetSqlWhere throws, and Throws<Exception> requires exactly that
            // base type.
            Assert.Throws<Exception>(() => m_Ms.GetSqlWhere(myRow));
        }

        [Fact]
        public void SqlService_RowScripts_MergeIsValidScript()
        {
            var myRow = KeyedRow();
            var mySql = m_Ms.GetSqlMerge(myRow);
            // IfExistsElse is a format string filled with the select, update and insert scripts in
            // that order.
            Assert.Equal(string.Format(m_Ms.IfExistsElse, m_Ms.GetSqlSelect(myRow), m_Ms.GetSqlUpdate(myRow), m_Ms.GetSqlInsert(myRow)), mySql);
            // Two merges back to back are checked as one batch.
            SqlServiceTSql.AssertValid(mySql + mySql);
        }

        /// <summary>
        /// Name and Memo get a MaxLength while Note keeps the default; the expected CREATE text
        /// maps Note to VARCHAR(8000) on MS SQL and NVARCHAR(4000) on CE, and Memo (5000) to
        /// VARCHAR(5000) and NTEXT.
        /// </summary>
        private DataTable TypedTable()
        {
            m_Table.Columns.Add("Id", typeof(int));
            m_Table.Columns.Add("Name", typeof(string)).MaxLength = 50;
            m_Table.Columns.Add("Note", typeof(string));
            m_Table.Columns.Add("Memo", typeof(string)).MaxLength = 5000;
            m_Table.Columns.Add("Price", typeof(decimal));
            m_Table.Columns.Add("At", typeof(DateTime));
            m_Table.PrimaryKey = new[] { m_Table.Columns["Id"] };
            return m_Table;
        }

        [Theory]
        [InlineData(false, "VARCHAR(50)", "VARCHAR(8000)", "VARCHAR(5000)", "NUMERIC(18,4)")]
        [InlineData(true, "NVARCHAR(50)", "NVARCHAR(4000)", "NTEXT", "NUMERIC(20,6)")]
        public void SqlService_CreateTable_FromDataTable(bool pCe, string pName, string pNote, string pMemo, string pPrice)
        {
            var myBuilder = pCe ? new MsSqlCeSqlBuilder() : m_Ms;
            var mySql = myBuilder.GetSqlCreateTable(TypedTable());
            Assert.Equal("CREATE TABLE [Towar]\n(\n[Id] INT NOT NULL,\n[Name] " + pName + " NULL,\n[Note] " + pNote + " NULL,\n[Memo] " + pMemo
                         + " NULL,\n[Price] " + pPrice + " NULL,\n[At] DATETIME NULL,\nPRIMARY KEY ([Id])\n)", mySql);
            SqlServiceTSql.AssertValid(mySql);

            // Setting PrimaryKey to null clears the key, so no PRIMARY KEY clause is written.
            m_Table.PrimaryKey = null;
            Assert.DoesNotContain("PRIMARY KEY", myBuilder.GetSqlCreateTable(m_Table));
        }

        [Fact]
        public void SqlService_AlterTableAdd_OneColumn_AndTypesPerEngine()
        {
            var myColumn = new DataColumn("Flag", typeof(bool)) { AllowDBNull = false };
            var mySql = m_Ms.GetSqlAlterTable("Towar", myColumn);
            // AllowDBNull false gives NOT NULL, and bool maps to BIT.
            Assert.Equal("ALTER TABLE [Towar]\nADD [Flag] BIT NOT NULL\n", mySql);
            SqlServiceTSql.AssertValid(mySql);

            // SQL CE knows binary, byte and char columns; MS SQL's list stops short of them.
            var myCe = new MsSqlCeSqlBuilder();
            Assert.Equal("ALTER TABLE [Towar]\nADD [Img] IMAGE NULL\n", myCe.GetSqlAlterTable("Towar", new DataColumn("Img", typeof(byte[]))));
            Assert.Equal("ALTER TABLE [Towar]\nADD [B] TINYINT NULL\n", myCe.GetSqlAlterTable("Towar", new DataColumn("B", typeof(byte))));
            // MS SQL rejects byte[] columns and CE rejects TimeSpan, both with ArgumentException.
            Assert.Throws<ArgumentException>(() => m_Ms.GetSqlAlterTable("Towar", new DataColumn("Img", typeof(byte[]))));
            Assert.Throws<ArgumentException>(() => myCe.GetSqlAlterTable("Towar", new DataColumn("T", typeof(TimeSpan))));
        }

        /// <summary>
        /// On MS SQL a string with MaxLength 50 gives VarChar size 50, no length gives VarChar with
        /// size int.MaxValue, and 9000 gives Text; DateTime maps to DateTime2 on MS SQL and to
        /// DateTime on CE, both with size 8.
        /// </summary>
        [Theory]
        [InlineData(false, typeof(string), 50, SqlDbType.VarChar, 50)]
        [InlineData(false, typeof(string), -1, SqlDbType.VarChar, int.MaxValue)]
        [InlineData(false, typeof(string), 9000, SqlDbType.Text, 9000)]
        [InlineData(false, typeof(DateTime), -1, SqlDbType.DateTime2, 8)]
        [InlineData(false, typeof(byte), -1, SqlDbType.TinyInt, 1)]
        [InlineData(true, typeof(string), 50, SqlDbType.NVarChar, 50)]
        [InlineData(true, typeof(string), 5000, SqlDbType.NText, 5000)]
        [InlineData(true, typeof(DateTime), -1, SqlDbType.DateTime, 8)]
        [InlineData(true, typeof(Guid), -1, SqlDbType.UniqueIdentifier, 16)]
        public void SqlService_GetSqlParam_MapsColumn(bool pCe, Type pType, int pMaxLength, SqlDbType pDbType, int pSize)
        {
            var myColumn = new DataColumn("Kol", pType);
            // Only positive lengths are set; -1 in the data means the DataColumn default stays.
            if (pMaxLength > 0)
                myColumn.MaxLength = pMaxLength;
            var myParam = pCe ? new MsSqlCeSqlBuilder().GetSqlParam(myColumn, DataRowVersion.Original) : m_Ms.GetSqlParam(myColumn, DataRowVersion.Original);
            Assert.Equal(pDbType, myParam.SqlDbType);
            Assert.Equal(pSize, myParam.Size);
            Assert.Equal("@Kol", myParam.ParameterName);
            Assert.Equal("Kol", myParam.SourceColumn);
            Assert.Equal(DataRowVersion.Original, myParam.SourceVersion);
        }

        [Fact]
        public void SqlService_GetSqlParam_DecimalPrecision_AndUnknownTypeThrows()
        {
            var myParam = m_Ms.GetSqlParam(new DataColumn("D", typeof(decimal)), DataRowVersion.Current);
            // MS SQL decimal parameters carry precision 19 and scale 4.
            Assert.Equal(19, myParam.Precision);
            Assert.Equal(4, myParam.Scale);
            // SQL CE columns are NUMERIC(20,6), so its parameters keep six fraction digits.
            myParam = new MsSqlCeSqlBuilder().GetSqlParam(new DataColumn("D", typeof(decimal)), DataRowVersion.Current);
            Assert.Equal(new byte[] { 20, 6 }, new[] { myParam.Precision, myParam.Scale });
            // Both throw a plain Exception: TimeSpan on MS SQL, and byte on CE, even though CE
            // ALTER TABLE accepts byte.
            Assert.Throws<Exception>(() => m_Ms.GetSqlParam(new DataColumn("T", typeof(TimeSpan)), DataRowVersion.Current));
            Assert.Throws<Exception>(() => new MsSqlCeSqlBuilder().GetSqlParam(new DataColumn("B", typeof(byte)), DataRowVersion.Current));
        }

        [Fact]
        public void SqlService_SqlFillDataRowValues_ReplacesEachNameOnce()
        {
            m_Table.Columns.Add("Id", typeof(int));
            m_Table.Columns.Add("IdX", typeof(int));
            m_Table.Columns.Add("Name", typeof(string));
            var myRow = m_Table.Rows.Add(7, 8, "@IdX");

            // @Id is replaced in both places without spoiling @IdX, which gets 8; the inserted
            // text '@IdX' is not filled again, and @Other, which has no column, stays as written.
            Assert.Equal("SELECT 7, 8, '@IdX' WHERE @Other = 7", m_Ms.SqlFillDataRowValues("SELECT @Id, @IdX, @Name WHERE @Other = @Id", myRow));
            // SqlFillValue fills one name and also hits longer names that begin with it.
            Assert.Equal("SELECT 7, 7X", m_Ms.SqlFillValue("SELECT @Id, @IdX", "@Id", myRow, m_Table.Columns["Id"]));
        }

        [Fact]
        public void SqlService_CeQuote_DropsNulCharacters()
        {
            // CE removes the NUL character and doubles the quote, while MS SQL keeps the NUL
            // inside the literal.
            Assert.Equal("'a''b'", new MsSqlCeSqlBuilder().GetSqlValue("a'\0b"));
            Assert.Equal("'a''\0b'", m_Ms.GetSqlValue("a'\0b"));
        }
    }
}
