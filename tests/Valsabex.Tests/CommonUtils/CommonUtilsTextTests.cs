/*
 * Checks the text and value helpers, mostly through traced examples. The helpers covered are
 * StringDic parsing and formatting, the three-valued Bool3, Polish spelling of money amounts and
 * net-from-gross VAT, and Crypt round trips. Also covered are BscConvert joining, size, encoding,
 * date, hex and colour conversions, goods-name normalisation for single names and DataTable rows,
 * enum-to-text mapping through StringValue attributes, and e-mail address lists with field
 * prefixes. The tests share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.CommonUtils
{
    public class CommonUtilsTextTests
    {
        /// <summary>
        /// Gives StringEnum both attributed members and an unattributed one; Red, the zero value,
        /// is also what ToEnum returns for unknown text.
        /// </summary>
        public enum Colour
        {
            [StringValue("czerwony")] Red,
            Blue, // bez atrybutu StringValue
            [StringValue("zielony")] Green,
        }

        [Fact]
        public void StringDic_ParsesFormattedText_FormatsIt_AndRoundTripsThroughDataTable()
        {
            // Entries split on ';' and then at the first '=' only, so "b=x=y" keeps the value
            // "x=y". "c" has no '=' and is dropped, while "d=" is kept with an empty value,
            // leaving 3 entries, 2 of them non-empty.
            var myDic = new StringDic("a=1;b=x=y;c;d=");
            Assert.Equal(3, myDic.Count);
            Assert.Equal("x=y", myDic["b"]);
            Assert.Equal(2, myDic.NonEmptyValueCount);
            // Entries are written back in the order they were added, with empty values included
            // and the default separators.
            Assert.Equal("a=1;b=x=y;d=", myDic.ToString());
            Assert.Equal("?", myDic.GetValue("c", "?"));
            // AddRange parses more text and returns how many entries it added; with true, the bare
            // key "c" is taken in with an empty value.
            Assert.Equal(1, myDic.AddRange("c", true));
            Assert.Equal("", myDic["c"]);

            // The given entry and key-value separators are used both for parsing and for
            // formatting.
            var myOther = new StringDic("k:v|m:w", '|', ':');
            Assert.Equal("w", myOther.GetValue("m"));
            Assert.Equal("k:v|m:w", $"{myOther}");

            var myTable = new DataTable();
            myTable.Columns.Add("K");
            myTable.Columns.Add("V");
            // Export writes one row per entry into the named key and value columns. Importing that
            // table into a new StringDic must give the same entries back, empty values included.
            myDic.ExportToDataTable(myTable, "K", "V");
            var myBack = new StringDic();
            myBack.ImportFromDataTable(myTable, "K", "V");
            Assert.Equal(myDic, myBack);
        }

        [Fact]
        public void Bool3_OrdersNoneFalseTrue_MapsToDbValues_AndEqualsAnyObject()
        {
            // Ordering is None < False < True, so True compared with None gives 1.
            Assert.True(Bool3.None < Bool3.False && Bool3.False < Bool3.True);
            Assert.Equal(1, Bool3.True.CompareTo(Bool3.None));
            // None maps to DBNull.Value, while True and False map to plain bools.
            Assert.Equal(new object[] { true, false, DBNull.Value }, new[] { Bool3.True.DbValue, Bool3.False.DbValue, Bool3.None.DbValue });
            Assert.True(Bool3.True.Equals(Bool3.True));
            Assert.False(Bool3.True.Equals(Bool3.False));
            // Equals is false for null and for a bool, so a Bool3 equals only a Bool3 of the same
            // value.
            Assert.False(Bool3.True.Equals(null));
            Assert.False(Bool3.True.Equals(true));
            Assert.True(Bool3.False != Bool3.None);
            Bool3 myUnset = null;
            // A null Bool3 reference equals null under ==, but differs from both True and None, so
            // None is a real value and not the same as a missing reference.
            Assert.True(myUnset == null);
            Assert.False(Bool3.True == myUnset);
            Assert.True(myUnset != Bool3.None);
        }

        [Theory]
        [InlineData("1234.56", "jeden tysiąc dwieście trzydzieści cztery złote pięćdziesiąt sześć groszy")]
        [InlineData("1", "jeden złoty zero groszy")]
        [InlineData("0.01", "zero złotych jeden grosz")]
        [InlineData("115.12", "sto piętnaście złotych dwanaście groszy")]
        [InlineData("22013.10", "dwadzieścia dwa tysiące trzynaście złotych dziesięć groszy")]
        [InlineData("2000000", "dwa miliony złotych zero groszy")]
        [InlineData("5012001.99", "pięć milionów dwanaście tysięcy jeden złotych dziewięćdziesiąt dziewięć groszy")]
        [InlineData("12.999", "trzynaście złotych zero groszy")]
        public void Currency_SpellsAmountInPolishWords(string pAmount, string pExpected)
        {
            // The noun follows the number: 1234 ends in 4 and takes "złote", 22013 ends in 13 and
            // takes "złotych", and 5012001 ends in 1 but is above one, so it also takes "złotych".
            // 12.999 becomes thirteen złote and zero grosze, so the amount is rounded to grosze
            // before it is split.
            Assert.Equal(pExpected, Currency.ToString(decimal.Parse(pAmount, System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void Currency_VATDel_GivesNetFromGrossRoundedToGrosze()
        {
            // Net from gross at 8%: 10.0 / 1.08 = 9.259…, rounded to two places, is 9.26.
            Assert.Equal(9.26, Currency.VATDel(10.0, 8));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Crypt_DecryptsWhatItEncrypted_OnlyWithTheSameKey(bool pUseHashing)
        {
            const string myText = "Zażółć gęślą jaźń";
            string myCipher = new Crypt().Encrypt(myText, pUseHashing);
            Assert.NotEqual(myText, myCipher);
            // The round trip is checked both with and without key hashing.
            Assert.Equal(myText, new Crypt().Decrypt(myCipher, pUseHashing));

            var myOther = new Crypt("INNY_KLUCZ_24_ZNAKI_ABCD");
            Assert.NotEqual(myCipher, myOther.Encrypt(myText, pUseHashing));
            myOther.SetSecurityKey("SECURITY_KEY_PLACEHOLDER");
            // Text encrypted by the parameterless Crypt is decrypted once the key shown here is
            // set, so both use the same key. The other key gives a different cipher text.
            Assert.Equal(myText, myOther.Decrypt(myCipher, pUseHashing));
        }

        [Fact]
        public void BscConvert_JoinsListsAndArrays()
        {
            // Items are joined with the separator and no trailing one. An empty list gives "", and
            // a null ArrayList item leaves an empty slot between separators.
            Assert.Equal("1, 2, 3", BscConvert.ListToString(new List<int> { 1, 2, 3 }, ", "));
            Assert.Equal("", BscConvert.ListToString(new List<int>(), ", "));
            Assert.Equal("a;;b", BscConvert.ArrayListToString(new ArrayList { "a", null, "b" }, ";"));
            Assert.Equal("1|2", BscConvert.AToString(new[] { 1, 2 }, "|"));
        }

        [Theory]
        [InlineData(-5L, 0u, 0, "Bytes")]
        [InlineData(1023L, 0u, 1023, "Bytes")]
        [InlineData(1536L, 1u, 1.5, "KB")]
        [InlineData(3L * 1048576, 2u, 3, "MB")]
        [InlineData(5L * 1073741824 / 2, 1u, 2.5, "GB")]
        public void BscConvert_BytesToFormattedString_PicksUnit(long pBytes, uint pPlaces, double pValue, string pUnit)
        {
            // Negative input gives 0 Bytes. Each unit is 1024 of the one below, and the largest
            // unit with a value of at least 1 is picked, so 1536 / 1024 gives 1.5 KB. The expected
            // text uses the same culture-dependent N format, so the test holds under any culture.
            Assert.Equal(((decimal)pValue).ToString("N" + pPlaces) + " " + pUnit, BscConvert.BytesToFormattedString(pBytes, pPlaces));
        }

        [Fact]
        public void BscConvert_ConvertsStringsBytesStreamsAndDates()
        {
            // The two conversions are inverses, also for Polish letters and for a character
            // outside Latin-1.
            Assert.Equal("Łódź€", BscConvert.GetStringFromBytes(BscConvert.GetBytesFromString("Łódź€")));
            Assert.Equal("zażółć", BscConvert.StreamToString(BscConvert.StringToStream("zażółć")));
            var myBom = new MemoryStream();
            // EF BB BF is the UTF-8 byte order mark and C4 85 is "ą" in UTF-8. The mark is
            // dropped, and the stream is read from its start even though Write left the position
            // at the end.
            myBom.Write(new byte[] { 0xEF, 0xBB, 0xBF, 0xC4, 0x85, 0x62 }, 0, 6);
            Assert.Equal("ąb", BscConvert.StreamUTF8ToString(myBom));
            Assert.Equal(new byte[] { 7, 8 }, ((MemoryStream)BscConvert.BytesToStream(new byte[] { 7, 8 })).ToArray());
            // A null byte array gives a null stream.
            Assert.Null(BscConvert.BytesToStream(null));

            var myDate = new DateTime(2026, 3, 4, 5, 6, 7, 89);
            // The formats are year-month-day, 24-hour time, the two joined by a space, and
            // milliseconds padded to three digits, so 89 becomes .089.
            Assert.Equal("2026-03-04", BscConvert.cDateTime(myDate, DateTimeFormat.Date));
            Assert.Equal("05:06:07", BscConvert.cDateTime(myDate, DateTimeFormat.Time));
            Assert.Equal("2026-03-04 05:06:07", BscConvert.cDateTime(myDate, DateTimeFormat.DateTime));
            Assert.Equal("2026-03-04 05:06:07.089", BscConvert.cDateTime(myDate, DateTimeFormat.DateTimeMs));

            // As in StringDic, only the first '=' separates, and "c" with no '=' is dropped.
            var myPairs = BscConvert.ConvertToPairDict("a=1;b=x=y;c", ';', '=');
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "x=y" } }, myPairs);
            // '!' becomes %21, '%' becomes %25 and '@' becomes %40.
            Assert.Equal("a%21b%25c%40", BscConvert.GetUriStringFromString("a!b%c@"));
        }

        [Fact]
        public void BscConvert_HexToColor_ReadsRgb()
        {
            // The six digits after '#' are red, green and blue, read without regard to case:
            // FF=255, 80=128, 0a=10. The three-argument FromArgb sets alpha to 255.
            Assert.Equal(Color.FromArgb(255, 128, 10), BscConvert.HexToColor("#FF800a"));
        }

        [Theory]
        [InlineData("xFF8000")]
        [InlineData("#GG0000")]
        [InlineData("#FFF")]
        public void BscConvert_HexToColor_BadTextGivesEmpty(string pHex)
        {
            // A missing '#', non-hex digits and the three-digit short form all give Color.Empty
            // rather than an exception.
            Assert.Equal(Color.Empty, BscConvert.HexToColor(pHex));
        }

        [Theory]
        [InlineData("0x1F", 31)]
        [InlineData("0XfF", 255)]
        [InlineData("10", 16)]
        [InlineData("zz", -1)]
        public void BscConvert_HexToIntSafe(string pHex, int pExpected)
        {
            // A 0x or 0X prefix is optional, and text without one is still read as hex, so "10"
            // gives 16. Unreadable text gives the fallback, here -1.
            Assert.Equal(pExpected, BscConvert.HexToIntSafe(pHex, -1));
        }

        [Fact]
        public void BscConvert_IntToHex_PadsToTwoDigits()
        {
            // Output is uppercase hex padded to two digits, so 10 gives 0A.
            Assert.Equal(new[] { "0A", "FF" }, new[] { BscConvert.IntToHex(10), BscConvert.IntToHex(255) });
        }

        [Theory]
        [InlineData("Apap 500mg 10 tabl.", "APAP 500 10 TABLETKI")]
        [InlineData("REC.Ibuprom 200 mg x 20 tabl.powl.", "IBUPROM 200 20 TABLETKI POWLEKANE")]
        [InlineData("Witamina C 1,5g 30 kaps.", "WITAMINA C 1500 30 KAPSULKI")]
        [InlineData("Żel na ból 50 g", "ZEL NA BOL 50")]
        [InlineData("Vit 5 amp.", "VIT 05 AMPOLKI")]
        [InlineData("Syrop 1234.5ml", "SYROP 1234")]
        public void NameNormalizer_NormalizesGoodsName(string pName, string pExpected)
        {
            // Traced cases: the text is uppercased with Polish letters made plain, and REC. is
            // dropped along with units and "x". Form abbreviations are spelled out, "1,5g" becomes
            // 1500 while "50 g" stays 50, a lone 5 becomes 05, and 1234.5ml is cut to 1234.
            Assert.Equal(pExpected, NameNormalizer.NormalizeName(pName));
        }

        [Fact]
        public void NameNormalizer_NormalizeNames_UpdatesRowsByMode()
        {
            var myTable = new DataTable();
            myTable.Columns.Add("Name");
            myTable.Columns.Add("NameNorm");
            myTable.Rows.Add("Apap 500mg", DBNull.Value);
            myTable.Rows.Add("Ibuprom 200mg", "IBUPROM 200");
            myTable.Rows.Add("Vit 5", "stara");

            // The result goes into the NameNorm column, which the call never names. ToEmpty fills
            // only row 0, whose NameNorm is null, and leaves "stara" as it is.
            Assert.Equal(1, NameNormalizer.NormalizeNames(myTable, "Name", NameNormalizer.UpdateApply.ToEmpty));
            Assert.Equal("APAP 500", myTable.Rows[0]["NameNorm"]);
            Assert.Equal("stara", myTable.Rows[2]["NameNorm"]);
            // ToChanges rewrites only rows whose stored value differs from the new one. Row 1
            // already holds IBUPROM 200, so only row 2 counts.
            Assert.Equal(1, NameNormalizer.NormalizeNames(myTable, "Name", NameNormalizer.UpdateApply.ToChanges));
            Assert.Equal("VIT 05", myTable.Rows[2]["NameNorm"]);
            myTable.Rows[1]["NameNorm"] = "x";
            // The predicate overload updates only the rows it accepts; row 1 is spoiled first so
            // that the update counts.
            Assert.Equal(1, NameNormalizer.NormalizeNames(myTable, "Name", myRow => myRow["Name"].ToString().StartsWith("Ibu")));
            Assert.Equal("IBUPROM 200", myTable.Rows[1]["NameNorm"]);
            // ToAll counts all three rows, even though their values are already current.
            Assert.Equal(3, NameNormalizer.NormalizeNames(myTable, "Name", NameNormalizer.UpdateApply.ToAll));
            // Polish letters map to their plain Latin base, and case is kept.
            Assert.Equal("Zazolc gesla jazn", NameNormalizer.RemovePolishChars("Zażółć gęślą jaźń"));
        }

        [Fact]
        public void StringEnum_MapsEnumToTextAndBack()
        {
            Assert.Equal("zielony", StringEnum.GetString(Colour.Green));
            Assert.Equal(Colour.Green, "zielony".ToEnum<Colour>());
            Assert.Equal(Colour.Red, "nieznany".ToEnum<Colour>());
            // A member without StringValue, here from a framework enum, gives null.
            Assert.Null(StringEnum.GetString(DayOfWeek.Monday));
        }

        [Fact]
        public void MailAddressExt_ReadsAddressListWithFieldPrefixes()
        {
            // Pieces are split on ';' and ','. Each may carry a TO:, DW: or UDW: prefix, read as
            // To, Cc and Bcc, and an address in <> or []. Empty pieces and pieces without an
            // address are dropped, which leaves 3.
            var myList = MailAddressExt.GetMailAddressExtList("TO:Jan Kowalski <jan@x.pl>; DW:anna@y.pl, UDW:Ola [ola@z.pl],,bez adresu");
            Assert.Equal(3, myList.Count);
            Assert.Equal(new[] { "jan@x.pl", "anna@y.pl", "ola@z.pl" }, myList.ConvertAll(x => x.Address));
            Assert.Equal(new[] { "Jan Kowalski", "", "Ola" }, myList.ConvertAll(x => x.DisplayName));
            Assert.Equal(new[] { MailAddressExt.FieldType.To, MailAddressExt.FieldType.Cc, MailAddressExt.FieldType.Bcc }, myList.ConvertAll(x => x.Field).ToArray());
            // ToString writes back the prefix the address was read with, and writes square
            // brackets as <>.
            Assert.Equal(new[] { "TO:Jan Kowalski <jan@x.pl>", "DW:anna@y.pl", "UDW:Ola <ola@z.pl>" }, myList.ConvertAll(x => x.ToString()));
            // The field text is trimmed and read without regard to case, so " cc: " gives Cc and
            // is written back as CC:.
            var myCc = new MailAddressExt("a@b.pl", "", " cc: ");
            Assert.Equal(MailAddressExt.FieldType.Cc, myCc.Field);
            Assert.Equal("CC:a@b.pl", myCc.ToString());
        }

        [Theory]
        [InlineData("Jan Kowalski <jan@x.pl>", "jan@x.pl")]
        [InlineData("Ola [ola@z.pl]", "ola@z.pl")]
        [InlineData("CC:anna@y.pl", "anna@y.pl")]
        [InlineData("bez adresu", "")]
        public void MailAddressExt_GetMailAddress_GivesBareAddress(string pText, string pExpected)
        {
            // The address is taken from <> or [] or from after a field prefix; text holding no
            // address gives an empty string.
            Assert.Equal(pExpected, MailAddressExt.GetMailAddress(pText));
        }

        [Theory]
        [InlineData("Jan <jan@x.pl>", "Jan", "CC:Jan <jan@x.pl>")]
        [InlineData("Jan [jan@x.pl]", "Jan", "CC:Jan <jan@x.pl>")]
        [InlineData(" jan@x.pl ", "", "CC:jan@x.pl")]
        public void MailAddressExt_Parse_ReadsNameAndAddress(string pText, string pName, string pExpected)
        {
            // The display name is the trimmed text before the bracketed address, and a bare
            // address gets an empty name. Output uses <> with the prefix of the given field.
            var myAddress = MailAddressExt.Parse(pText, MailAddressExt.FieldType.Cc);
            Assert.Equal(pName, myAddress.DisplayName);
            Assert.Equal(pExpected, myAddress.ToString());
        }

        [Fact]
        public void MailAddressExt_Parse_TextWithoutAddressGivesNull()
        {
            // Text holding no address gives null, whereas GetMailAddress gives an empty string for
            // it.
            Assert.Null(MailAddressExt.Parse("brak adresu", MailAddressExt.FieldType.To));
        }
    }
}
