/*
 * Exercises the SQL text builders: how MsSqlSqlBuilder turns typed values, DataRow cells and value
 * lists into T-SQL literals, how the Firebird, Oracle, MS SQL and DataTable-expression builders
 * differ in dates and fixed fragments, and how ValueSql converts and renders one value. Each test
 * compares exact strings, and some also pass the built text to SqlServiceTSql.AssertValid. Checks
 * that involve numbers or dates run inside SqlServiceTSql.InCulture with "pl-PL", whose own
 * decimal separator is a comma, yet every expected number keeps a dot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valsabex.Sql;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceLiteralTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own builder.
        /// </summary>
        private readonly MsSqlSqlBuilder m_Ms = new MsSqlSqlBuilder();

        /// <summary>
        /// Rows of value, declared type and expected literal: quotes in strings are doubled
        /// (O'Brien gives 'O''Brien'), DBNull gives NULL whatever the type, and a braced upper-case
        /// GUID string passed with typeof(Guid) comes back lower-case, quoted and without braces.
        /// </summary>
        public static TheoryData<object, Type, string> Values => new TheoryData<object, Type, string>
        {
            { 42, typeof(int), "42" },
            { 12.5m, typeof(decimal), "12.5" },
            { "O'Brien", typeof(string), "'O''Brien'" },
            { DBNull.Value, typeof(int), "NULL" },
            { "{6F9619FF-8B86-D011-B42D-00C04FC964FF}", typeof(Guid), "'6f9619ff-8b86-d011-b42d-00c04fc964ff'" },
        };

        [Theory]
        [MemberData(nameof(Values))]
        public void SqlService_GetSqlValue_WritesLiteralByType(object pValue, Type pType, string pExpected)
        {
            SqlServiceTSql.InCulture("pl-PL", () =>
            {
                Assert.Equal(pExpected, m_Ms.GetSqlValue(pValue, pType));
                // The untyped overload is checked only where the runtime type settles the literal;
                // DBNull carries no type, and the GUID row holds a string, so only the typed
                // overload treats it as a GUID.
                if (pValue != DBNull.Value && pType != typeof(Guid))
                    Assert.Equal(pExpected, m_Ms.GetSqlValue(pValue));
            });
        }

        [Fact]
        public void SqlService_GetSqlValue_RejectsUnlistedTypesAndBadGuids()
        {
            // Unlisted runtime types such as double (1.5) and DateTime throw NotSupportedException
            // here, although double and DateTime cells still render through their column type in
            // Cells.
            Assert.Throws<NotSupportedException>(() => m_Ms.GetSqlValue(1.5));
            Assert.Throws<NotSupportedException>(() => m_Ms.GetSqlValue(DateTime.Now));
            // A non-GUID string given with typeof(Guid) throws FormatException instead of being
            // quoted as text.
            Assert.Throws<FormatException>(() => m_Ms.GetSqlValue("x", typeof(Guid)));
            // The MS SQL overloads for typed values.
            var myGuid = Guid.NewGuid();
            // A real Guid value keeps braces inside the quotes, unlike the GUID string in Values,
            // which loses them.
            Assert.Equal("'{" + myGuid + "}'", m_Ms.GetSqlValue(myGuid));
            SqlServiceTSql.InCulture("pl-PL", () => Assert.Equal("0.25", m_Ms.GetSqlValue(0.25m)));
        }

        /// <summary>
        /// Rows of column type, cell value and literal: true gives 1, DateTime gives 'yyyyMMdd
        /// HH:mm:ss', byte[] {1, 255} gives 0x01FF in upper-case hex pairs, an empty array gives a
        /// bare 0x, and a long beyond int range stays whole.
        /// </summary>
        public static TheoryData<Type, object, string> Cells => new TheoryData<Type, object, string>
        {
            { typeof(bool), true, "1" },
            { typeof(DateTime), new DateTime(2024, 1, 31, 13, 5, 0), "'20240131 13:05:00'" },
            { typeof(decimal), 2.5m, "2.5" },
            { typeof(double), 0.75, "0.75" },
            { typeof(long), 9000000000L, "9000000000" },
            { typeof(string), "a'b", "'a''b'" },
            { typeof(Guid), new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), "'6f9619ff-8b86-d011-b42d-00c04fc964ff'" },
            { typeof(byte[]), new byte[] { 1, 255 }, "0x01FF" },
            { typeof(byte[]), new byte[0], "0x" },
            { typeof(int), DBNull.Value, "NULL" },
        };

        [Theory]
        [MemberData(nameof(Cells))]
        public void SqlService_GetSqlValueOfCell_FollowsColumnType(Type pType, object pValue, string pExpected)
        {
            // A one-column table typed by the row makes GetSqlValue(row, name) pick the literal
            // from the column's DataType.
            var myTable = new DataTable("T");
            myTable.Columns.Add("C", pType);
            var myRow = myTable.Rows.Add(pValue);
            SqlServiceTSql.InCulture("pl-PL", () => Assert.Equal(pExpected, m_Ms.GetSqlValue(myRow, "C")));
        }

        [Fact]
        public void SqlService_GetSqlValueList_OfRowSkipsReadOnlyOnRequest_AndUnlistedTypeThrows()
        {
            var myTable = new DataTable("T");
            myTable.Columns.Add("A", typeof(int));
            myTable.Columns.Add("B", typeof(string)).ReadOnly = true;
            myTable.Columns.Add("C", typeof(string));
            var myRow = myTable.Rows.Add(1, "b", "c");

            // Cells are joined with ", " in column order; passing true drops ReadOnly columns such
            // as B, giving "1, 'c'".
            Assert.Equal("1, 'b', 'c'", m_Ms.GetSqlValueList(myRow));
            Assert.Equal("1, 'c'", m_Ms.GetSqlValueList(myRow, true));
            // Each column name is bracketed, and with an alias it is prefixed by the alias and a
            // dot.
            Assert.Equal("t.[A], t.[C]", m_Ms.GetSqlColumnList(new[] { myTable.Columns["A"], myTable.Columns["C"] }, "t"));
            Assert.Equal("[A]", m_Ms.GetSqlColumnList(new[] { myTable.Columns["A"] }));

            // A TimeSpan column added after the row exists still makes GetSqlValue throw
            // NotSupportedException for that cell.
            myTable.Columns.Add("D", typeof(TimeSpan));
            myRow["D"] = TimeSpan.Zero;
            Assert.Throws<NotSupportedException>(() => m_Ms.GetSqlValue(myRow, "D"));
        }

        /// <summary>
        /// An empty list gives constant conditions with a leading space, " 1=0" for IN (no match)
        /// and " 1=1" for NOT IN (all match); one value gives IN (5) but "&lt;&gt; 5" for NOT IN;
        /// two or more use IN and NOT IN lists.
        /// </summary>
        [Theory]
        [InlineData(new int[0], " 1=0", " 1=1")]
        [InlineData(new[] { 5 }, "Id IN (5)", "Id <> 5")]
        [InlineData(new[] { 5, 7 }, "Id IN (5, 7)", "Id NOT IN (5, 7)")]
        public void SqlService_WhereListInAndNotIn(int[] pValues, string pIn, string pNotIn)
        {
            Assert.Equal(pIn, m_Ms.GetWhereListIn("Id", pValues));
            // NOT IN gets a List<int> while IN gets the array, so both sequence kinds are covered.
            Assert.Equal(pNotIn, m_Ms.GetWhereListNotIn("Id", new List<int>(pValues)));
            SqlServiceTSql.AssertValid("SELECT * FROM T WHERE " + pIn + " AND " + pNotIn);
        }

        [Fact]
        public void SqlService_WhereListIn_QuotesStringsAndNullElementThrows()
        {
            // String elements are quoted and escaped inside IN, as in 'a''1'.
            Assert.Equal("Kod IN ('a''1', 'b')", m_Ms.GetWhereListIn("Kod", new[] { "a'1", "b" }));
            Assert.Equal("Kod <> 'a'", m_Ms.GetWhereListNotIn("Kod", new[] { "a" }));
            // A List<object> holding an int still renders unquoted, so each element's runtime type
            // decides the literal.
            Assert.Equal("Id <> 5", m_Ms.GetWhereListNotIn("Id", new List<object> { 5 }));
            // A null element throws; only ThrowsAny is asserted, so the exception type is not
            // fixed.
            Assert.ThrowsAny<Exception>(() => m_Ms.GetWhereListIn("Kod", new[] { "a", null }));
        }

        [Fact]
        public void SqlService_Dates_PerDialect()
        {
            var myDate = new DateTime(2024, 3, 5, 13, 5, 9);
            // The base class (used by Firebird) writes ISO dates with dashes.
            var myFb = new FirebirdSqlBuilder();
            // Firebird writes dashes; GetSqlDate drops the 13:05:09 time part entirely.
            Assert.Equal("'2024-03-05'", myFb.GetSqlDate(myDate));
            Assert.Equal("'2024-03-05 13:05:09'", myFb.GetSqlDateTime(myDate));
            // MS SQL writes the language-neutral yyyyMMdd.
            Assert.Equal("'20240305'", m_Ms.GetSqlDate(myDate));
            Assert.Equal("'20240305 13:05:09'", m_Ms.GetSqlDateTime(myDate));
            SqlServiceTSql.InCulture("pl-PL", () =>
            {
                // DataSqlBuilder writes DataTable expression literals between # as MM/dd/yyyy
                // HH:mm:ss, keeping slashes under pl-PL; GetSqlDate writes midnight rather than
                // leaving the time out.
                var myData = new DataSqlBuilder();
                Assert.Equal("#03/05/2024 00:00:00#", myData.GetSqlDate(myDate));
                Assert.Equal("#03/05/2024 13:05:09#", myData.GetSqlDateTime(myDate));
            });
        }

        [Fact]
        public void SqlService_DataSqlBuilder_ConditionsRunInDataTableSelect()
        {
            var myTable = new DataTable("T");
            myTable.Columns.Add("Id", typeof(int));
            myTable.Columns.Add("Name", typeof(string));
            myTable.Columns.Add("D", typeof(DateTime));
            myTable.Rows.Add(1, "O'Brien", new DateTime(2024, 3, 5));
            myTable.Rows.Add(2, null, new DateTime(2024, 3, 5, 13, 5, 0));
            myTable.Rows.Add(3, "x", new DateTime(2024, 3, 6));
            var myBuilder = new DataSqlBuilder();

            SqlServiceTSql.InCulture("pl-PL", () =>
            {
                // Runs a filter through DataTable.Select sorted by Id and joins the matching Ids
                // with commas, so each builder output must both parse and select the right rows.
                string Ids(string pFilter) => string.Join(",", Array.ConvertAll(myTable.Select(pFilter, "Id"), x => x["Id"].ToString()));

                Assert.Equal("1", Ids(myBuilder.GetCondition("Name", "O'Brien")));
                // Both DBNull and null become a condition that matches only row 2, whose Name is
                // null.
                Assert.Equal("2", Ids(myBuilder.GetCondition("Name", DBNull.Value)));
                Assert.Equal("2", Ids(myBuilder.GetCondition("Name", null)));
                Assert.Equal("3", Ids(myBuilder.GetCondition("Id", 3)));
                // GetSqlDate truncates 13:05 to midnight and so matches row 1, while
                // GetSqlDateTime matches row 2 exactly.
                Assert.Equal("1", Ids("[D] = " + myBuilder.GetSqlDate(new DateTime(2024, 3, 5, 13, 5, 0))));
                Assert.Equal("2", Ids("[D] = " + myBuilder.GetSqlDateTime(new DateTime(2024, 3, 5, 13, 5, 0))));
                Assert.Equal("1,3", Ids(myBuilder.GetWhereListIn("Id", new[] { 1, 3 })));
                // The empty-list constants work in Select as well: IN matches no row and NOT IN
                // matches all three.
                Assert.Equal("", Ids(myBuilder.GetWhereListIn("Id", new int[0])));
                Assert.Equal("2,3", Ids(myBuilder.GetWhereListNotIn("Id", new[] { 1 })));
                Assert.Equal("1,2,3", Ids(myBuilder.GetWhereListNotIn("Id", new int[0])));
                // Row 2's null Name matches no IN value, so only row 3 ('x') returns.
                Assert.Equal("3", Ids(myBuilder.GetWhereListIn("Name", new[] { "x", "y" })));
            });
        }

        /// <summary>
        /// Per dialect: sequence query for G_T, concatenation operator, current date, FROM clause
        /// for a table-less SELECT, lock suffix and current timestamp.
        /// </summary>
        public static TheoryData<SqlBuilder, string, string, string, string, string, string> Dialects => new TheoryData<SqlBuilder, string, string, string, string, string, string>
        {
            { new FirebirdSqlBuilder(), "SELECT GEN_ID(G_T, 1) FROM RDB$DATABASE", " || ", "CAST('today' as DATE)", " FROM RDB$DATABASE", " WITH LOCK", "current_timestamp" },
            { new OracleSqlBuilder(), "SELECT G_T.NEXTVAL FROM dual", " || ", "TRUNC(SYSDATE)", " FROM DUAL", " FOR UPDATE", "CURRENT_DATE" },
        };

        [Theory]
        [MemberData(nameof(Dialects))]
        public void SqlService_FirebirdAndOracle_FragmentsAndSequence(SqlBuilder pBuilder, string pSeq, string pConcat, string pDate, string pFromNull, string pLock, string pNow)
        {
            Assert.Equal(pSeq, pBuilder.GetSeqNextVal("G_T"));
            Assert.Equal(pConcat, pBuilder.ConcatOper);
            Assert.Equal(pDate, pBuilder.CurrentDate);
            Assert.Equal(pFromNull, pBuilder.FromNull);
            Assert.Equal(pLock, pBuilder.Lock);
            Assert.Equal(pNow, pBuilder.CurrentDateTime);
            // Statement builders and quoting are not written for these engines.
            var myTable = new DataTable("T");
            Assert.Throws<NotImplementedException>(() => pBuilder.GetInsertSQL(myTable, new BscSqlParameterCollection()));
            Assert.Throws<NotImplementedException>(() => pBuilder.GetSqlCreateTable(myTable));
            Assert.Throws<NotImplementedException>(() => pBuilder.GetSqlValue("x"));
        }

        [Fact]
        public void SqlService_MsSql_FragmentsAndNoSequence()
        {
            // Current time of day as T-SQL: datediff(dd,0,GetDate()) counts whole days since day
            // 0, dateadd turns that back into today's midnight, and subtracting it from GetDate()
            // leaves the time part.
            Assert.Equal("GetDate() - dateadd(dd,0, datediff(dd,0,GetDate()))", m_Ms.CurrentTime);
            SqlServiceTSql.AssertValid("SELECT " + m_Ms.CurrentDate + ", " + m_Ms.CurrentTime + ", 'a'" + m_Ms.ConcatOper + "'b'");
            // MS SQL has no sequence fragment here and throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => m_Ms.GetSeqNextVal("S"));
            // An already bracketed, schema-qualified name is left as it is, and a plain name is
            // bracketed.
            Assert.Equal("[dbo].[T]", m_Ms.QuotedName("[dbo].[T]"));
            Assert.Equal("[T]", m_Ms.QuotedName("T"));
            // Lock is appended straight after the table name and must still form valid T-SQL
            // there.
            SqlServiceTSql.AssertValid("SELECT * FROM [T]" + m_Ms.Lock);
        }

        [Fact]
        public void SqlService_ValueSql_ConvertsAndRendersValue()
        {
            // The same text "5" converts to int 5, decimal 5m and string "5", but asking for bool
            // returns the quoted SQL text "'5'".
            var myNumber = new ValueSql("5");
            Assert.Equal(5, myNumber.GetAsType(typeof(int)));
            Assert.Equal(5m, myNumber.GetAsType(typeof(decimal)));
            Assert.Equal("5", myNumber.GetAsType(typeof(string)));
            Assert.Equal("'5'", myNumber.GetAsType(typeof(bool)));
            Assert.Equal(new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), new ValueSql("6F9619FF-8B86-D011-B42D-00C04FC964FF").GetAsType(typeof(Guid)));
            Assert.Equal(new DateTime(2024, 3, 5), new ValueSql(new DateTime(2024, 3, 5)).GetAsType(typeof(DateTime)));
            // StringQuoted doubles the quote but adds no surrounding quotes.
            Assert.Equal("O''B", new ValueSql("O'B").StringQuoted);
            Assert.Equal("7", new ValueSql(7).Sql);

            // DBNull counts as null but not empty, has no value, and renders as NULL.
            var myDbNull = new ValueSql(DBNull.Value);
            Assert.True(myDbNull.IsNull);
            Assert.False(myDbNull.HasValue);
            Assert.False(myDbNull.IsEmpty);
            Assert.Equal("NULL", myDbNull.Sql);

            // A null reference is empty but not null, so IsNull is about DBNull only.
            var myEmpty = new ValueSql(null);
            Assert.True(myEmpty.IsEmpty);
            Assert.False(myEmpty.IsNull);
            Assert.False(myEmpty.HasValue);
        }
    }
}
