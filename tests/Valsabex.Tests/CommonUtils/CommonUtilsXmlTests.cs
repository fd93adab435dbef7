/*
 * Checks JSON, BSON and XML round trips of a sample Order, XML output with two decimal places, and
 * a stream reader that skips characters XML forbids. It also checks the EDI invoice reader
 * together with its schema validator. The invoice tests load one sample document, from a temporary
 * file or from memory, validate it, and turn it into a DataSet. That DataSet holds the raw tables
 * plus prepared header and item tables, including an item whose goods entry is missing. Dispose
 * removes the file a test writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.CommonUtils
{
    public class CommonUtilsXmlTests : IDisposable
    {
        public class Line
        {
            public string Name;
            public decimal Price;
        }

        /// <summary>
        /// Covers an element renamed by XmlElement, a nullable value, a value written as an
        /// attribute by XmlAttribute, a date and a nested list.
        /// </summary>
        public class Order
        {
            public string Name { get; set; }
            public decimal Total { get; set; }
            [XmlElement("Podatek")] public decimal? Vat { get; set; }
            [XmlAttribute("rabat")] public decimal Discount { get; set; }
            public int Count { get; set; }
            public DateTime Date { get; set; }
            public List<Line> Lines { get; set; }
        }

        private const string cNs = "http://www.ks-ewd.pl/osoz-edi";

        // Faktura z pozycją bez towaru, informacjami dodatkowymi i znakiem sterującym (\u0001) w nazwie.
        private const string cInvoice = "<dokumenty xmlns='" + cNs + "'><faktura>"
            + "<naglowek><id-faktury>F1</id-faktury><nr-faktury>FV/1/2026</nr-faktury><data-sprzedazy>2026-12-01</data-sprzedazy>"
            + "<termin-platnosci>2026-12-15</termin-platnosci><wartosc-netto>100.00</wartosc-netto><wartosc-brutto>108.00</wartosc-brutto>"
            + "<informacje-dodatkowe><uwagi>pilne</uwagi></informacje-dodatkowe></naglowek>"
            + "<pozycje><pozycja><nr-poz-faktury>1</nr-poz-faktury><id-towaru>T1</id-towaru><ilosc>2</ilosc><cena-netto>50.00</cena-netto>"
            + "<stawka-vat>8</stawka-vat><informacje-dodatkowe><uwagi>x</uwagi></informacje-dodatkowe></pozycja>"
            + "<pozycja><nr-poz-faktury>2</nr-poz-faktury><id-towaru>T9</id-towaru><ilosc>1</ilosc></pozycja></pozycje>"
            + "</faktura><towar><id-towaru>T1</id-towaru><nazwa>Ap\u0001ap</nazwa><kod-kreskowy>5901234</kod-kreskowy>"
            + "<id-towaru-ks>77</id-towaru-ks></towar></dokumenty>";

        /// <summary>
        /// Each test instance gets its own file name; File.Delete in Dispose does not throw when
        /// the file was never written.
        /// </summary>
        private readonly string m_File = Path.Combine(Path.GetTempPath(), "CommonUtilsXmlTests_" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            File.Delete(m_File);
        }

        /// <summary>
        /// Every property is set, including the nullable Vat and the attribute-mapped Discount, so
        /// each serializer path has a value to write.
        /// </summary>
        private static Order MakeOrder()
        {
            return new Order
            {
                Name = "Zamówienie", Total = 12.5m, Vat = 1m, Discount = 0.1m, Count = 3, Date = new DateTime(2026, 1, 2),
                Lines = new List<Line> { new Line { Name = "a", Price = 7m } },
            };
        }

        private static MemoryStream Utf8(string pText)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(pText));
        }

        [Fact]
        public void Serialization_JsonAndBsonRoundTrip()
        {
            byte[] myJson = Serialization.SerializeToByteArrayUtf8(MakeOrder());
            // Keys are the property names, and non-ASCII text is left unescaped, which the
            // Contains check relies on.
            Assert.Contains("\"Name\":\"Zamówienie\"", Encoding.UTF8.GetString(myJson));
            Order myBack = Serialization.DeserializeUtf8<Order>(myJson);
            Assert.Equal(12.5m, myBack.Total);
            Assert.Equal(7m, myBack.Lines.Single().Price);

#pragma warning disable CS0618 // BSON jest Obsolete, ale nadal obsługiwany
            myBack = Serialization.Deserialize<Order>(Serialization.SerializeToByteArray(MakeOrder()));
#pragma warning restore CS0618
            Assert.Equal("Zamówienie", myBack.Name);
            // The BSON path brings the date back exactly.
            Assert.Equal(new DateTime(2026, 1, 2), myBack.Date);
        }

        [Fact]
        public void Serialization_XmlRoundTrip_WithoutDeclarationAndNamespaces()
        {
            string myXml = Serialization.XmlSerialize(MakeOrder());
            // No XML declaration and no namespace attributes are written, so the text starts at
            // the root, with Discount as rabat and Vat as Podatek.
            Assert.StartsWith("<Order rabat=\"0.1\"><Name>Zamówienie</Name><Total>12.5</Total><Podatek>1</Podatek>", myXml);
            Order myBack = Serialization.XmlDeserialise<Order>(myXml);
            Assert.Equal(new object[] { "Zamówienie", 12.5m, 1m, 0.1m, 3 }, new object[] { myBack.Name, myBack.Total, myBack.Vat, myBack.Discount, myBack.Count });
            Assert.Equal("a", myBack.Lines.Single().Name);
        }

        [Fact]
        public void Serialization_XmlWithDecimalFormatting_WritesTwoDecimalPlaces()
        {
            string myXml = Serialization.XmlSerializeWithDecimalFormating(MakeOrder());
            // Every decimal, the attribute included, gets two places (0.1 → 0.10, 7 → 7.00); int
            // and DateTime keep their usual form, and the text still deserializes.
            Assert.Equal("<Order rabat=\"0.10\"><Name>Zamówienie</Name><Total>12.50</Total><Podatek>1.00</Podatek><Count>3</Count>"
                + "<Date>2026-01-02T00:00:00</Date><Lines><Line><Name>a</Name><Price>7.00</Price></Line></Lines></Order>", myXml);
            Assert.Equal(12.5m, Serialization.XmlDeserialise<Order>(myXml).Total);
        }

        [Fact]
        public void XMLSanitizeStreamReader_SkipsInvalidXmlCharacters()
        {
            var myReader = new XMLSanitizeStreamReader(Utf8("\u0001a\u0002\u0003b\u0008"));
            // Control characters not allowed in XML 1.0 are skipped alike by Peek, Read and
            // ReadToEnd; the end then gives -1.
            Assert.Equal('a', myReader.Peek());
            Assert.Equal('a', myReader.Read());
            Assert.Equal('b', myReader.Peek());
            Assert.Equal("b", myReader.ReadToEnd());
            Assert.Equal(-1, myReader.Peek());

            var myDoc = new XmlDocument();
            // Used as the XmlDocument source, the reader lets text with a control character load,
            // with that character removed.
            myDoc.Load(new XMLSanitizeStreamReader(Utf8("<a>x\u0001y</a>")));
            Assert.Equal("xy", myDoc.DocumentElement.InnerText);
        }

        [Fact]
        public void XmlOsozEdi_ValidatesInvoiceFile_AndPreparesImportTables()
        {
            File.WriteAllText(m_File, cInvoice);
            var myEdi = new XmlOsozEdi(m_File);
            // Plik jest po wczytaniu zamknięty, więc można go otworzyć na wyłączność.
            File.Open(m_File, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            XmlValidator myValidator = myEdi.Validate();
            // The sample passes the schema even though item T9 has no matching towar entry.
            Assert.Empty(myValidator.Errors);
            Assert.True(myValidator.IsValidXml);

            // The raw tables, such as the header under cNameHeader, stay in the set next to the
            // prepared header and item tables, whose values are the source text.
            DataSet myDs = myEdi.PrepareFVDataSet();
            Assert.NotNull(myDs.Tables[XmlOsozEdi.cNameHeader]);
            DataRow myHeader = myDs.Tables[XmlOsozEdi.cPreparedFVHeader].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "FV/1/2026", "F1", "2026-12-01", "2026-12-15", "100.00", "108.00" },
                new[] { "OutsideNumber", "OutsideId", "DateOfIssue", "DateOfPayment", "TotalValueDisocuntNet", "TotalValueDiscountGross" }.Select(x => myHeader[x]));

            DataTable myItems = myDs.Tables[XmlOsozEdi.cPreparedFVItems];
            Assert.Equal(2, myItems.Rows.Count);
            // Item 1 is matched to its towar by id-towaru for the name, barcode and id, and the
            // control character is gone from the name.
            Assert.Equal(new object[] { "1", "2", "50.00", "8", "Apap", "5901234", "77" },
                new[] { "Lp", "Quantity", "PriceNetDiscount", "Vat", "DocItemName", "NumberEan", "NumberKsBloz" }.Select(x => myItems.Rows[0][x]));
            // T9 has no towar, so item 2 gets DBNull for the name and Serial rather than an error.
            Assert.Equal(new object[] { "2", DBNull.Value, DBNull.Value }, new[] { "Lp", "DocItemName", "Serial" }.Select(x => myItems.Rows[1][x]));
            // All rows come back accepted, so GetChanges finds none, and a null result counts as
            // zero.
            Assert.All(myDs.Tables.Cast<DataTable>(), x => Assert.Equal(0, x.GetChanges()?.Rows.Count ?? 0));
            // Nested informacje-dodatkowe nodes do not become a table of their own.
            Assert.DoesNotContain(myDs.Tables.Cast<DataTable>(), x => x.TableName == "informacje-dodatkowe");
        }

        [Theory]
        [InlineData("<naglowek><nr-faktury>1</nr-faktury><nieznane>2</nieznane></naglowek>")]
        [InlineData("<pozycja><ilosc>1</ilosc></pozycja>")]
        public void XmlOsozEdi_Validate_ReportsSchemaErrors(string pFakturaContent)
        {
            // Dokument owinięty w inny korzeń: węzeł dokumenty szukany jest w przestrzeni nazw OSOZ.
            var myEdi = new XmlOsozEdi(Utf8($"<koperta xmlns='{cNs}'><dokumenty><faktura>{pFakturaContent}</faktura></dokumenty></koperta>"));
            XmlValidator myValidator = myEdi.Validate();
            // Both fragments break the schema, yet the faktura table is still loaded, so a failed
            // validation does not stop the data from being read.
            Assert.False(myValidator.IsValidXml);
            Assert.NotEmpty(myValidator.Errors);
            Assert.NotNull(myEdi.GetDs().Tables["faktura"]);
        }

        [Fact]
        public void XmlOsozEdi_FileWithoutDokumentyGivesEmptyDataSetAndNamedError()
        {
            var myEdi = new XmlOsozEdi(Utf8("<inny><faktura/></inny>"));
            // Without a dokumenty node no tables load, and PrepareFVDataSet then throws a plain
            // Exception that names the missing header node.
            Assert.Empty(myEdi.GetDs().Tables);
            Assert.Equal("Brak węzła 'naglowek'", Assert.Throws<Exception>(() => myEdi.PrepareFVDataSet()).Message);
        }

        [Fact]
        public void XmlValidator_RevalidatesSameDocument_WithFreshResults()
        {
            var myDoc = new XmlDocument();
            myDoc.LoadXml($"<dokumenty xmlns='{cNs}'><towar><nazwa>x</nazwa><zle/></towar></dokumenty>");
            var myValidator = new XmlValidator();
            Assert.False(myValidator.ValidateXml(myDoc, XmlOsozEdi.cOSOZSchema));
            myDoc.DocumentElement.FirstChild.RemoveChild(myDoc.DocumentElement.FirstChild.LastChild);
            // The validator is reused: once the stray zle element is removed, the second run
            // passes with the earlier errors cleared. The schema is not added to the document
            // twice.
            Assert.True(myValidator.ValidateXml(myDoc, XmlOsozEdi.cOSOZSchema));
            Assert.Empty(myValidator.Errors);
            Assert.Equal(1, myDoc.Schemas.Count);
        }
    }
}
