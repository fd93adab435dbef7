/*
 * Exercises DictManagerBase through a subclass that loads a single "Color" dictionary on demand
 * and throws for any other name. It also tests Dictionary lookups and copies, and DicProp parsing
 * of names such as "Color([id],value)". Tables are built with the fixture's Table helper, which
 * takes a column spec and then the cell values row by row. The tests check when the manager loads
 * or reloads, what missing items and dictionaries do, and how filters, sorting and an added null
 * row shape the returned tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valsabex.Common;
using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using Xunit;
using static Valsabex.Tests.CommonData.CommonDataFixture;

namespace Valsabex.Tests.CommonData
{
    /// <summary>
    /// Typed table named "ViewDicColor"; since the manager below loads only "Color", the typed
    /// lookup only succeeds if the ViewDic prefix is dropped.
    /// </summary>
    public class CommonDataViewDicColorTable : TypedDataTable
    {
        public CommonDataViewDicColorTable() : base("ViewDicColor")
        {
        }

        public override Type DataRowType => typeof(DataRow);
    }

    /// <summary>A caller's manager: loads a dictionary on first demand.</summary>
    public class CommonDataDictManager : DictManagerBase
    {
        /// <summary>
        /// One entry per LoadDictionaries call, so tests can count loads and reloads.
        /// </summary>
        public List<string> Loaded { get; } = new List<string>();

        public override void LoadDictionaries(string pDictNameList)
        {
            Loaded.Add(pDictNameList);
            // Any other name throws; the manager is expected to wrap this in an ArgumentException
            // that quotes the name.
            if (pDictNameList != "Color")
                throw new KeyNotFoundException(pDictNameList);
            // Three rows; the "O'" key carries an apostrophe to exercise quoting in the manager's
            // filters.
            LoadFromTable(Table("Color", "id*:Int64,Key:String,value:String", 1L, "R", "Red", 2L, "G", "Green", 3L, "O'", "Orange"));
        }
    }

    public class CommonDataDictionaryTests
    {
        [Fact]
        public void Manager_LoadsOnDemand_LooksUpByIdKeyAndValue()
        {
            var myMan = new CommonDataDictManager();
            // The first lookup triggers the load; every later call reuses it, as the single entry
            // in Loaded shows.
            Assert.Equal("Green", myMan.GetValue("Color", 2L));
            Assert.Equal("Red", myMan.GetValue("Color", "R"));
            Assert.Equal("Orange", myMan.GetValue("Color", "O'"));
            Assert.Equal("?", myMan.GetValue("Color", "X", "?"));
            Assert.Equal(2L, myMan.GetIdByKey("Color", "G"));
            Assert.Equal(1L, myMan.GetIdByValue("Color", "Red"));
            // An int id still finds the row whose id column is Int64.
            Assert.Equal("R", myMan.GetKey("Color", 1));
            Assert.Equal(3L, myMan.GetPrimaryKeyValueByKey("Color", "O'"));
            Assert.Equal(2L, myMan.FindId("Color", "Key = 'G'"));
            // The string "2" resolves to row id 2, and this call returns that row's Key column,
            // "G".
            Assert.Equal("G", myMan.GetValueGeneral("Color", "2", "?"));
            Assert.Equal("R", myMan.GetValueByKeySafe(1L, "Key", "Color"));
            // A missing id gives null here rather than an exception.
            Assert.Null(myMan.GetValueByKeySafe(9L, "Key", "Color"));
            Assert.Equal(new[] { "Color" }, myMan.Loaded);
            Assert.Equal("Color", Assert.Single(myMan.GetListAsTable().Select())["Id"]);
        }

        [Fact]
        public void Manager_MissingItemsAndDictionariesThrow()
        {
            var myMan = new CommonDataDictManager();
            // Without a default, a missing id or key throws ArgumentException, and so does a
            // filter that matches no rows.
            Assert.Throws<ArgumentException>(() => myMan.GetValue("Color", 9L));
            Assert.Throws<ArgumentException>(() => myMan.GetIdByKey("Color", "X"));
            Assert.Throws<ArgumentException>(() => myMan.GetDictItems("Color", "id > 5"));
            var myEx = Assert.Throws<ArgumentException>(() => myMan.GetDic("Nope"));
            Assert.Contains("\"Nope\"", myEx.Message);
            Assert.IsType<KeyNotFoundException>(myEx.InnerException);
            // "id > 1" matches two rows, and FindId gives null rather than picking one.
            Assert.Null(myMan.FindId("Color", "id > 1"));
        }

        [Fact]
        public void Manager_ItemsFilteredSortedWithNullAndRefreshed()
        {
            var myMan = new CommonDataDictManager();
            // Rows with id > 1, sorted by value descending: Orange, then Green.
            Assert.Equal(new object[] { "Orange", "Green" }, myMan.GetDictItems("Color", "id > 1", "value DESC").Rows.Cast<DataRow>().Select(r => r["value"]));
            Assert.Equal(2, myMan.GetDictItemCount("Color", "id > 1"));
            Assert.Equal(new object[] { "Green", "Orange" }, myMan.GetDic("Color", "id > 1", "value").Table.Rows.Cast<DataRow>().Select(r => r["value"]));
            // Adds one row with a null id and the given text to the 3 loaded rows, giving 4.
            var myWithNull = myMan.GetDictItemsWithNull("Color", "-");
            Assert.Equal(4, myWithNull.Rows.Count);
            Assert.Equal("-", myWithNull.Select("id IS NULL")[0]["value"]);

            // The call with true leaves Loaded at one entry, and the call with false loads again.
            myMan.RefreshDict("Color", true);
            Assert.Single(myMan.Loaded);
            myMan.RefreshDict("Color", false);
            Assert.Equal(2, myMan.Loaded.Count);
        }

        [Fact]
        public void Manager_TypedDictionaryTable_DropsViewDicPrefix()
        {
            var myTable = new CommonDataDictManager().GetTypedDictionaryTable<CommonDataViewDicColorTable>();
            Assert.Equal(3, myTable.Rows.Count);
            Assert.Equal("Red", myTable.Rows.Find(1L)["value"]);
        }

        /// <summary>
        /// Int32 ids and an IcoBody column in which only the second row has a value; the DicProp
        /// names id as key and value as the visible column.
        /// </summary>
        private static Valsabex.Common.Dictionary ColorDictionary() =>
            new Valsabex.Common.Dictionary(Table("Color", "id:Int32,Key:String,value:String,IcoBody:String", 1, "R", "Red", null, 2, "G", "Green", "i"),
                new DicProp("Color([id],value)"));

        [Fact]
        public void Dictionary_LooksUpValuesKeysAndRows()
        {
            var myDict = ColorDictionary();
            Assert.Equal("id", myDict.PkName);
            Assert.Equal("Green", myDict.GetValue(2, null));
            Assert.Equal("-", myDict.GetValue(5, "-"));
            Assert.Equal("G", myDict.GetValueExt(2, "Key"));
            // GetValueExt throws a plain Exception for a missing id instead of returning a
            // default.
            Assert.Throws<Exception>(() => myDict.GetValueExt(5, "Key"));
            Assert.Equal(1, myDict.GetKeyByValue("Red", null));
            // A value with an apostrophe finds no row and falls back to the default 0.
            Assert.Equal(0, myDict.GetKeyByValue("x'y", 0));
            Assert.Equal(2, myDict.GetPKByValue("Green"));
            Assert.Equal(1, myDict.GetPrimaryKeyValueByKey("R"));
            Assert.Equal(2, myDict.GetIdByKey("G"));
            Assert.Equal(2, myDict.GetKey("Key = 'G'"));
            Assert.True(myDict.IsExistByKey(1) && myDict.IsExistByValue("Red") && myDict.IsExist("G", "Key"));
            Assert.False(myDict.IsExistByValue("Blue"));
            Assert.True(myDict.HasIcon);
            Assert.Equal("Red", myDict.GetValueByRowIndex(0, "value", null));
            // Row index 2 is past the two rows, so the default is returned.
            Assert.Equal("-", myDict.GetValueByRowIndex(2, "value", "-"));
            // Empty filter, sorted by value: Green, then Red.
            Assert.Equal(new object[] { "Green", "Red" }, myDict.GetTable("", "value").Rows.Cast<DataRow>().Select(r => r["value"]));
        }

        [Fact]
        public void Dictionary_ToDictionaryAndCopy()
        {
            var myDict = ColorDictionary();
            Assert.Equal("Green", myDict.ToDictionary()[2]);
            Assert.Equal("Red", myDict.ToDictionary<string, string>("Key", "value")["R"]);
            // The converter gets each value; "Green" has length 5.
            Assert.Equal(5, myDict.ToDictionary<int, int>(v => v.ToString().Length)[2]);

            var myCopy = new Valsabex.Common.Dictionary(new DataTable("X"));
            myCopy.CopyFrom(myDict);
            // Clearing the source after CopyFrom leaves the copy at 2 rows, so the copy holds its
            // own rows and keeps the source's FullName.
            myDict.Table.Rows.Clear();
            Assert.Equal(2, myCopy.Count);
            Assert.Equal("Color([id],value)", myCopy.FullName);
            Assert.Equal("Red", myCopy.GetValue(1, null));
        }

        [Fact]
        public void DicProp_CopyKeepsParsedNameAndExt()
        {
            var myProp = new DicProp("Vat([Code],Label)");
            var myCopy = myProp.Copy();
            Assert.Equal(new object[] { "Vat", "Vat([Code],Label)", "Code", "Label", true }, new object[] { myCopy.Name, myCopy.FullName, myCopy.PkName, myCopy.VisibleCols, myCopy.IsExt });
        }

        /// <summary>
        /// Square brackets mark the key column, and the names left over are the visible columns. A
        /// name without a column list, or with only a key, gives "*". Surrounding spaces are
        /// trimmed.
        /// </summary>
        [Theory]
        [InlineData("Color([id],value,Key)", "Color", "id", "value,Key")]
        [InlineData("Color(value)", "Color", "", "value")]
        [InlineData(" Color ", "Color", "", "*")]
        [InlineData("Color([id])", "Color", "id", "*")]
        public void DicProp_ParsesNameKeyAndVisibleColumns(string pFullName, string pName, string pPk, string pVisible)
        {
            var myProp = new DicProp(pFullName);
            Assert.Equal(new[] { pName, pPk, pVisible }, new[] { myProp.Name, myProp.PkName, myProp.VisibleCols });
        }
    }
}
