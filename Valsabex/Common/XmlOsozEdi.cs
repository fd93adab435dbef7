/*
 * Loads an invoice XML document through XMLSanitizeStreamReader, finds its dokumenty element and
 * turns it into a DataSet whose tables follow the element names. PrepareFVDataSet then adds two
 * derived tables: a renamed copy of the header table, and a join of the position and item tables
 * on id-towaru, with columns mapped to English names. Validation runs against a schema embedded in
 * the project resources or one the caller passes. Both constructors strip informacje-dodatkowe
 * children from headers and positions before any DataSet is built, so those elements never become
 * tables.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using static Valsabex.Common.Data;

namespace Valsabex.Common
{
    public class XmlOsozEdi
    {
        /// <summary>
        /// Element names that DataSet inference in GetDs turns into table names; the cPrepared
        /// names are given to the derived tables.
        /// </summary>
        public const string cNameHeader = "naglowek";
        public const string cNameInvoice = "faktura";
        public const string cNameItem = "towar";
        public const string cNamePosition = "pozycja";
        public const string cPreparedFVHeader = "FVHeader";
        public const string cPreparedFVItems = "FVItems";

        /// <summary>
        /// Bound to the ns prefix that every XPath query in this class uses.
        /// </summary>
        private const string m_NameSpace = "http://www.ks-ewd.pl/osoz-edi";
        private readonly XmlNamespaceManager m_NameSpaceMan;
        private readonly XmlDocument m_XmlDoc;
        /// <summary>
        /// Null when neither the root nor a direct child of the root is named dokumenty; GetDs then
        /// returns an empty DataSet.
        /// </summary>
        private readonly XmlNode m_XmlNodeDokumenty;


        public XmlOsozEdi(string pFileNamePath)
        {
            m_XmlDoc = new XmlDocument();
            // The using block closes the file once loading finishes.
            using (var myReader = new XMLSanitizeStreamReader(pFileNamePath))
                m_XmlDoc.Load(myReader);
            m_NameSpaceMan = new XmlNamespaceManager(m_XmlDoc.NameTable);
            m_NameSpaceMan.AddNamespace("ns", m_NameSpace);
            m_XmlNodeDokumenty = GetNodeDokumenty();
        }

        public XmlOsozEdi(Stream fileStream)
        {
            m_XmlDoc = new XmlDocument();
            // The wrapping reader is not disposed here, so the caller's stream stays open and
            // remains the caller's to close.
            m_XmlDoc.Load(new XMLSanitizeStreamReader(fileStream));
            m_NameSpaceMan = new XmlNamespaceManager(m_XmlDoc.NameTable);
            m_NameSpaceMan.AddNamespace("ns", m_NameSpace);
            m_XmlNodeDokumenty = GetNodeDokumenty();
        }

        /// <summary>
        /// ReadXml infers the schema from the node, making one table per repeating or nested
        /// element, with relations between them. Each call builds a fresh DataSet.
        /// </summary>
        public DataSet GetDs()
        {
            var ds = new DataSet();
            if (m_XmlNodeDokumenty != null)
            {
                var nodeReader = new XmlNodeReader(m_XmlNodeDokumenty);
                ds.ReadXml(nodeReader);
            }
            return ds;
        }

        /// <summary>
        /// Parsed once, when the type is initialised; a missing or malformed resource surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        public static XmlSchema cOSOZSchema = XmlSchema.Read(new StringReader(Properties.Resources.osoz_edi_valsabex), null);

        /// <summary>
        /// The derived tables are added beside the inferred ones, and AcceptChanges marks every row
        /// unchanged so the result carries no pending row states.
        /// </summary>
        public DataSet PrepareFVDataSet()
        {
            var osozDs = GetDs();

            osozDs.Tables.Add(PrepareFVTableHeaders(osozDs));
            osozDs.Tables.Add(PrepareFVTableItems(osozDs));

            osozDs.AcceptChanges();
            return osozDs;
        }

        /// <summary>
        /// Works on a copy, so the inferred naglowek table stays in the DataSet under its own name
        /// while the renamed copy is added as FVHeader. Throws when no naglowek table was inferred.
        /// </summary>
        public DataTable PrepareFVTableHeaders(DataSet pOsozDs)
        {
            var headers = GetTable(pOsozDs, cNameHeader, true);
            headers.TableName = cPreparedFVHeader;
            ColumnRenameSafe(headers, "DateOfIssue", typeof(string), "data-sprzedazy");
            ColumnRenameSafe(headers, "DateOfPayment", typeof(string), "termin-platnosci");
            ColumnRenameSafe(headers, "OutsideNumber", typeof(string), "nr-faktury");
            ColumnRenameSafe(headers, "OutsideId", typeof(string), "id-faktury");
            ColumnRenameSafe(headers, "TotalValueDisocuntNet", typeof(string), "wartosc-netto");
            ColumnRenameSafe(headers, "TotalValueDiscountGross", typeof(string), "wartosc-brutto");

            return headers;
        }

        /// <summary>
        /// Position rows are matched to item rows by id-towaru, and the renames then map Polish
        /// source columns such as ilosc or cena-netto to English names. Throws when either source
        /// table is missing.
        /// </summary>
        public DataTable PrepareFVTableItems(DataSet pOsozDs)
        {
            var positions = GetTable(pOsozDs, cNamePosition);
            var towary = GetTable(pOsozDs, cNameItem);
            var items = JoinLeftTables(positions, towary, "id-towaru", "id-towaru", false);

            ColumnRenameSafe(items, "Lp", typeof(string), "nr-poz-faktury");
            ColumnRenameSafe(items, "DocItemName", typeof(string), "nazwa");
            ColumnRenameSafe(items, "Quantity", typeof(string), "ilosc");
            ColumnRenameSafe(items, "Serial", typeof(string), "seria");
            ColumnRenameSafe(items, "Validity", typeof(string), "data-waznosci");
            ColumnRenameSafe(items, "PriceNet", typeof(string), "cena-netto-bu");
            ColumnRenameSafe(items, "PriceNetDiscount", typeof(string), "cena-netto");
            ColumnRenameSafe(items, "PriceGross", typeof(string), "cena-brutto-bu");
            ColumnRenameSafe(items, "PriceGrossDiscount", typeof(string), "cena-brutto");
            ColumnRenameSafe(items, "Discount", typeof(string), "upust");
            ColumnRenameSafe(items, "TotalPriceDiscountNet", typeof(string), "wartosc-netto");
            ColumnRenameSafe(items, "TotalPriceDiscountGross", typeof(string), "wartosc-brutto");
            ColumnRenameSafe(items, "Vat", typeof(string), "stawka-vat");
            ColumnRenameSafe(items, "NumberEan", typeof(string), "kod-kreskowy");
            ColumnRenameSafe(items, "NumberKsBloz", typeof(string), "id-towaru-ks");

            items.TableName = cPreparedFVItems;

            return items;
        }

        public XmlValidator Validate()
        {
            return Validate(cOSOZSchema);
        }

        /// <summary>
        /// Validates the loaded document as it stands after the informacje-dodatkowe elements were
        /// removed; the returned validator holds the errors and warnings.
        /// </summary>
        public XmlValidator Validate(XmlSchema pSchema)
        {
            var validator = new XmlValidator();
            validator.ValidateXml(m_XmlDoc, pSchema);
            return validator;
        }

        /// <summary>
        /// Compares the root's qualified name, so a prefixed root such as x:dokumenty falls through
        /// to the lookup, which checks only direct children of the root.
        /// </summary>
        private XmlNode GetNodeDokumenty()
        {
            XmlNode node = null;
            if (m_XmlDoc != null)
            {
                if (m_XmlDoc.DocumentElement.Name == "dokumenty")
                {
                    node = m_XmlDoc.DocumentElement;
                }
                else
                {
                    node = m_XmlDoc.DocumentElement.SelectSingleNode("ns:dokumenty", m_NameSpaceMan);
                }
            }

            RemoveAdditionalInformation(node);

            return node;
        }

        private void RemoveAdditionalInformation(XmlNode mainNode)
        {
            if (mainNode == null)
            {
                return;
            }

            // The leading // makes XPath search the whole document rather than only below
            // mainNode, so the removal reaches every matching header and position in the file.
            var headerNodeList = mainNode.SelectNodes("//ns:faktura/ns:naglowek", m_NameSpaceMan);
            var positionNodeList = mainNode.SelectNodes("//ns:pozycje/ns:pozycja", m_NameSpaceMan);

            if (headerNodeList != null)
            {
                foreach (XmlNode node in headerNodeList)
                {
                    // Only the first informacje-dodatkowe child of each node is removed.
                    var xmlnode = node.SelectSingleNode("ns:informacje-dodatkowe", m_NameSpaceMan);
                    if (xmlnode != null)
                    {
                        node.RemoveChild(xmlnode);
                    }
                }
            }

            if (positionNodeList != null)
            {
                foreach (XmlNode node in positionNodeList)
                {
                    var xmlnode = node.SelectSingleNode("ns:informacje-dodatkowe", m_NameSpaceMan);
                    if (xmlnode != null)
                    {
                        node.RemoveChild(xmlnode);
                    }
                }
            }
        }

        /// <summary>
        /// Throws a plain Exception naming the missing element. With pCopy the caller gets an
        /// independent copy with schema and data; otherwise it gets the live table inside pOsozDs.
        /// </summary>
        private DataTable GetTable(DataSet pOsozDs, string pTableName, bool pCopy = false)
        {
            var table = pOsozDs.Tables[pTableName];
            if (table == null)
            {
                throw new Exception($"Brak węzła '{pTableName}'");
            }
            if (!pCopy)
            {
                return table;
            }
            else
            {
                return table.Copy();
            }
        }
    }
}
