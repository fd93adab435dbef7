/*
 * Tests for WhereBuilder, which builds a SQL condition text plus a name-to-value parameter
 * dictionary, and for SelectBuilder, which joins a query body with such a builder. The expected
 * strings show how values become inline literals or named parameters, how AND and OR are chained,
 * how a leading WHERE keyword is cut off, and how OR groups are put in parentheses. Parameter
 * names are checked for clashes, both within one builder and when two builders are combined with
 * +. Several results are also checked to parse as valid T-SQL.
 */
using System;
using System.Collections.Generic;
using Valsabex.Sql;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    public class SqlServiceWhereBuilderTests
    {
        [Fact]
        public void SqlService_WhereBuilder_CollectsConditionsAndParameters()
        {
            // A column name with a string value is written inline as a bracketed name and a quoted
            // literal, with the inner quote doubled, and adds no parameter.
            var myWhere = new WhereBuilder("Kod", "A'1");
            // With no parameter name given, one is made from the column: Ilosc becomes @Ilosc with
            // value 5.
            myWhere.AppendAnd("Ilosc", 5);
            myWhere.AppendAndLike("Nazwa", "as%", "@n");
            myWhere.AppendAndCondition("Data > @od", "@od", new DateTime(2024, 1, 1));
            myWhere.AppendOr("Id", 1, "@id");
            myWhere.AppendOrLike("Opis", "x%", "@o");
            myWhere.AppendOrCondition("Typ = @t", "@t", "A");

            // Every append is chained in call order, with no grouping, so the OR parts follow the
            // AND parts as written.
            Assert.Equal("[Kod] = 'A''1' AND Ilosc = @Ilosc AND Nazwa like @n AND Data > @od OR Id = @id OR Opis like @o OR Typ = @t", myWhere.Where);
            Assert.Equal("WHERE " + myWhere.Where, myWhere.ToString(true));
            // The parameter values are expected in insertion order. Only the five named parameters
            // plus @Ilosc appear, because the first condition was inlined.
            Assert.Equal(new object[] { 5, "as%", new DateTime(2024, 1, 1), 1, "x%", "A" }, new List<object>(myWhere.Params.Values));
            Assert.Equal("@Ilosc", new List<string>(myWhere.Params.Keys)[0]);
            SqlServiceTSql.AssertValid("SELECT * FROM T " + myWhere.ToString(true));

            // A DBNull value becomes IS NULL rather than an equality.
            Assert.Equal("[Kod] IS NULL", new WhereBuilder("Kod", DBNull.Value).Where);
            Assert.Equal("A = @a", new WhereBuilder("A = @a", "@a", 1).Where);
            // An empty builder returns an empty string even when the WHERE prefix is asked for.
            Assert.Equal("", new WhereBuilder().ToString(true));
            // FalseWhere gives a condition that matches no row.
            Assert.Equal("0=1", WhereBuilder.FalseWhere().Where);
            Assert.Equal("N = 'O''B'", WhereBuilder.GetClause("N", "O'B"));
            // A null string becomes an empty literal, not IS NULL.
            Assert.Equal("N = ''", WhereBuilder.GetClause("N", (string)null));
        }

        /// <summary>
        /// Only a standalone leading WHERE, in any letter case, is cut. Identifiers that merely
        /// start with Where are kept. Appending to an empty builder adds no connector before the
        /// condition.
        /// </summary>
        [Theory]
        [InlineData("WHERE x = 1", "x = 1")]
        [InlineData("where x = 1", "x = 1")]
        [InlineData("WhereFrom = 1", "WhereFrom = 1")]
        [InlineData("Where_1 = 1", "Where_1 = 1")]
        public void SqlService_WhereBuilder_CutsOnlyLeadingWhereKeyword(string pCondition, string pExpected)
        {
            var myAnd = new WhereBuilder("a = 1");
            myAnd.AppendAnd(pCondition);
            Assert.Equal("a = 1 AND " + pExpected, myAnd.Where);
            var myOr = new WhereBuilder();
            myOr.AppendOr(pCondition);
            Assert.Equal(pExpected, myOr.Where);
        }

        [Fact]
        public void SqlService_WhereBuilder_AddAndGroupsOr_AndEmptyIsSkipped()
        {
            var myWhere = new WhereBuilder("a = 1");
            // AddAND puts a condition containing OR in parentheses and returns true. For an empty
            // condition it returns false and adds nothing, and AppendAnd("WHERE ") likewise adds
            // nothing once the keyword is cut.
            Assert.True(myWhere.AddAND("b = 1 OR c = 1"));
            Assert.False(myWhere.AddAND(""));
            myWhere.AppendAnd("WHERE ");
            Assert.Equal("a = 1 AND (b = 1 OR c = 1)", myWhere.Where);
            // The formatted variant adds " AND " even for an empty condition.
            myWhere.AppendAndFormat("WHERE d = {0}", 4);
            myWhere.AppendAndFormat("");
            Assert.Equal("a = 1 AND (b = 1 OR c = 1) AND d = 4 AND ", myWhere.Where);
        }

        [Fact]
        public void SqlService_WhereBuilder_ParamNameWithOtherValueThrows()
        {
            // Adding the same name with an equal value, Guid included, is accepted and stored
            // once. A different value for an existing name throws ArgumentException, also when it
            // arrives through AppendAnd, and the count stays at 2.
            var myWhere = new WhereBuilder();
            myWhere.AddParamValue("@a", 1);
            myWhere.AddParamValue("@a", 1);
            myWhere.AddParamValue("@g", new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"));
            myWhere.AddParamValue("@g", new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"));
            Assert.Throws<ArgumentException>(() => myWhere.AddParamValue("@a", 2));
            Assert.Throws<ArgumentException>(() => myWhere.AppendAnd("a", 2, "@a"));
            Assert.Equal(2, myWhere.Params.Count);
        }

        [Fact]
        public void SqlService_WhereBuilder_InFromLists()
        {
            var myWhere = new WhereBuilder();
            // An int list is written inline as IN (1, 2).
            myWhere.AppendAndIn("Id", new List<int> { 1, 2 });
            // For an empty Guid array AddAND returns false and nothing is added. This differs from
            // the empty int array, which yields a false condition.
            Assert.False(myWhere.AddAND(WhereBuilder.GetClause("G", new Guid[0])));
            // Guids become an OR chain of quoted equalities inside parentheses, with Guid.Empty
            // written as the all-zero literal.
            myWhere.AppendAnd(WhereBuilder.GetClause("G", new[] { new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"), Guid.Empty }));
            myWhere.AppendAnd(WhereBuilder.GetClauseNotIn("Kod", new[] { "a" }));
            // AddParamListIn only stores the values joined by semicolons as one parameter
            // ("1;2;3") and adds no condition text.
            myWhere.AddParamListIn("@lista", new[] { 1, 2, 3 });

            Assert.Equal("Id IN (1, 2) AND (G = '6f9619ff-8b86-d011-b42d-00c04fc964ff' OR G = '00000000-0000-0000-0000-000000000000') AND Kod <> 'a'", myWhere.Where);
            Assert.Equal("1;2;3", myWhere.Params["@lista"]);
            Assert.Equal("Id IN (1, 2)", WhereBuilder.GetClause("Id", new[] { 1, 2 }));
            // Note the leading space in the false condition returned for an empty int list.
            Assert.Equal(" 1=0", WhereBuilder.GetClause("Id", new int[0]));
            SqlServiceTSql.AssertValid("SELECT * FROM T " + myWhere.ToString(true));
        }

        [Fact]
        public void SqlService_WhereBuilder_CombiningLeavesOperandsUnchanged()
        {
            var myA = new WhereBuilder("a = @a", "@a", 1);
            var myB = new WhereBuilder("b = @b", "@b", 2);
            myB.AppendOr("c = 1");

            // Combining ANDs the two conditions, puts the right side's OR in parentheses and
            // merges both parameter sets into a new builder. Neither operand is changed.
            var mySum = myA + myB;
            Assert.Equal("a = @a AND (b = @b OR c = 1)", mySum.Where);
            Assert.Equal(2, mySum.Params.Count);
            Assert.Equal("a = @a", myA.Where);
            Assert.Single(myA.Params);

            // The copy constructor gives an independent condition and parameter set, so appending
            // to the copy leaves the source alone.
            var myCopy = new WhereBuilder(myA);
            myCopy.AppendAnd("x", 3, "@x");
            Assert.Equal("a = @a", myA.Where);
            Assert.Single(myA.Params);
            // Adding an empty builder leaves the condition without a trailing connector.
            Assert.Equal("a = @a", (myA + new WhereBuilder()).Where);

            // The same parameter name with another value (1 against 9) makes the combination
            // throw.
            Assert.Throws<ArgumentException>(() => myA + new WhereBuilder("a = @a", "@a", 9));
        }

        [Fact]
        public void SqlService_SelectBuilder_JoinsBodyAndWhere()
        {
            // ToString joins the body and the condition with " WHERE ", and Params exposes the
            // parameters of the inner Where builder.
            var mySelect = new SelectBuilder("SELECT * FROM T");
            Assert.Equal("SELECT * FROM T", mySelect.Sql);
            mySelect.Where.AppendAnd("Id", 5);
            Assert.Equal("SELECT * FROM T WHERE Id = @Id", mySelect.ToString());
            Assert.Equal(5, mySelect.Params["@Id"]);
            Assert.False(mySelect.IsEmpty);

            var myWhere = new WhereBuilder("a = @a", "@a", 1);
            // A SelectBuilder built around an existing WhereBuilder uses that builder's own
            // parameter dictionary, not a copy. The second argument is read back as
            // LoadWithSchema.
            var myOther = new SelectBuilder("SELECT a FROM T", true, myWhere);
            Assert.Equal("SELECT a FROM T WHERE a = @a", myOther.Sql);
            Assert.Same(myWhere.Params, myOther.Params);
            Assert.True(myOther.LoadWithSchema);
            SqlServiceTSql.AssertValid(myOther.Sql);
        }
    }
}
