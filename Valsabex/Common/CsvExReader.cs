using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using CsvReader;
using System.Windows.Forms;

namespace Valsabex.Common
{
    /// <summary>
    /// Wraps a CsvReader.CsvReader over a file or stream, reads the header row once when
    /// constructed, and copies the remaining records into a DataTable, converting each cell by the
    /// type of the column it lands in.
    /// </summary>
    public class CsvExReader
    {
        /// <summary>
        /// This field is public, so callers reading records directly move the same cursor that
        /// SaveCopyTo and CopyTo read from.
        /// </summary>
        public CsvReader.CsvReader m_Base;
        private readonly Encoding m_Encoding;
        /// <summary>
        /// Header names as the parser returned them when constructed; SaveCopyTo matches mapping
        /// names against lower-cased copies, and CopyTo looks them up by field position.
        /// </summary>
        public readonly string[] m_Headers;
        /// <summary>
        /// Only the file-name constructors set this, so Close releases something only for readers
        /// built from a path.
        /// </summary>
        private readonly StreamReader m_Stream;

        /// <summary>
        /// Treats the first line as headers and uses the parser's default delimiter.
        /// </summary>
        public CsvExReader(string pFileName, Encoding pEncoding)
        {
            m_Encoding = pEncoding;
            var streamReader = new StreamReader(pFileName, m_Encoding);
            m_Stream = streamReader;
            m_Base = new CsvReader.CsvReader(streamReader, true)
            {
                SkipEmptyLines = true,
            };
            // Headers are fetched immediately, so the copy methods start at the first data record.
            m_Headers = m_Base.GetFieldHeaders();
        }

        public CsvExReader(string pFileName, Encoding pEncoding, bool pHasHeaders, char pDelimiter)
        {
            m_Encoding = pEncoding;
            var streamReader = new StreamReader(pFileName, m_Encoding);
            m_Stream = streamReader;
            m_Base = new CsvReader.CsvReader(streamReader, pHasHeaders, pDelimiter)
            {
                SkipEmptyLines = true,
            };
            m_Headers = m_Base.GetFieldHeaders();
        }

        public CsvExReader(Stream fileStream, Encoding pEncoding, bool pHasHeaders, char pDelimiter)
        {
            // Passing true lets StreamReader detect the encoding from a byte order mark, which
            // then takes precedence over pEncoding. m_Stream stays null, so Close leaves the
            // caller's stream open.
            var sr = new StreamReader(fileStream, pEncoding, true);
            m_Base = new CsvReader.CsvReader(sr, pHasHeaders, pDelimiter)
            {
                SkipEmptyLines = true
            };
            m_Headers = m_Base.GetFieldHeaders();
        }

        /// <summary>
        /// Does nothing when the reader was built over a caller-supplied stream.
        /// </summary>
        public void Close()
        {
            if (m_Stream != null)
                m_Stream.Close();
        }

        /// <summary>
        /// Adds one column per entry, then fills the table through SaveCopyTo. There, the entry key
        /// is the destination column name and ColumnName is the header searched for. So a column is
        /// filled only when some key names a column added here, e.g. {"Qty" -&gt; ColumnName "Qty",
        /// int}. Columns.Add throws on a duplicate ColumnName.
        /// </summary>
        public DataTable ConvertToDatatable(Dictionary<string, ColumnDefinition> columnMapper)
        {
            var dstTable = new DataTable();
            var mapInternally = new Dictionary<string, List<string>>();
            foreach (var item in columnMapper)
            {
                dstTable.Columns.Add(item.Value.ColumnName, item.Value.ColumnType);
                mapInternally.Add(item.Key, new List<string> { item.Value.ColumnName });
            }
            this.SaveCopyTo(dstTable, mapInternally);

            return dstTable;
        }

        /// <summary>
        /// columnMapper maps each destination column name to the CSV header names that may feed it,
        /// and header matching ignores case. The method reads until the parser has no records left,
        /// so a second call on the same reader adds nothing.
        /// </summary>
        public void SaveCopyTo(DataTable dstTable, Dictionary<string, List<string>> columnMapper, bool ignoreAddRowErrors=false)
        {
            // Maps a field index to a destination column name. Add throws ArgumentException if one
            // header index is reached twice, for example when the same header is listed under two
            // columns.
            var mapInternally = new Dictionary<int, string>();

            var headers = new List<string>();
            foreach (var header in m_Headers)
            {
                headers.Add(header.ToLower());
            }

            foreach (var mapping in columnMapper)
            {
                foreach(var header in mapping.Value)
                {
                    // Example: with headers ["ID","Name"] and {"FullName": ["name","full_name"]},
                    // "name" resolves to index 1, giving 1 -> FullName, while "full_name" is
                    // absent and skipped. If several aliases match, the field written last wins
                    // for that column.
                    var index = headers.IndexOf(header.ToLower());

                    if(index != -1)
                    {
                        mapInternally.Add(index, mapping.Key);
                    }
                }
            }


            while (m_Base.ReadNextRecord())
            {
                var newRow = dstTable.NewRow();
               
                // Every switch branch assigns cellValue before it is stored, so nothing carries
                // over from the previous field.
                object cellValue = DBNull.Value;
                DataColumn targetColumn = null;
                // Only mapped positions receive text and the rest stay null, so the blank-record
                // test below looks at mapped fields alone.
                var actualRowValues = new string[this.m_Base.FieldCount];

                foreach (var mapping in mapInternally)
                {
                    // Mappings that name a column missing from the table are skipped silently.
                    if (dstTable.Columns.Contains(mapping.Value))
                    {
                        actualRowValues[mapping.Key] = this.m_Base[mapping.Key];
                        targetColumn = dstTable.Columns[mapping.Value];

                        // Chooses the conversion by the CLR type name. Other types, such as Int64,
                        // take the default branch and get the raw string, which DataRow must
                        // accept or reject.
                        switch (targetColumn.DataType.Name)
                        {
                            case "Int32":
                                // Blank text becomes DBNull only if the column allows nulls;
                                // otherwise the conversion result is stored as returned.
                                if(targetColumn.AllowDBNull && string.IsNullOrWhiteSpace(gm.cStrNull(m_Base[mapping.Key])))
                                {
                                    cellValue = DBNull.Value;
                                } else
                                {
                                    cellValue = gm.cIntNull(m_Base[mapping.Key]);
                                }
                                
                                break;
                            case "Decimal":
                                if (targetColumn.AllowDBNull && string.IsNullOrWhiteSpace(gm.cStrNull(m_Base[mapping.Key])))
                                {
                                    cellValue = DBNull.Value;
                                }
                                else
                                {
                                    cellValue = gm.cDecNull(m_Base[mapping.Key]);
                                }
                                break;
                            case "DateTime":
                                var date = gm.cDateNull(m_Base[mapping.Key]);
                                // A date is kept only if it is later than DateTime.MinValue.
                                // Otherwise it becomes DBNull, or MinValue when the column does
                                // not allow nulls.
                                if (date > DateTime.MinValue)
                                {
                                    cellValue = date;
                                }
                                else if (targetColumn.AllowDBNull)
                                {
                                    cellValue = DBNull.Value;
                                }
                                else
                                {
                                    cellValue = DateTime.MinValue;
                                }

                                break;
                            case "Boolean":
                                cellValue = gm.cBoolNull(m_Base[mapping.Key]);
                                break;
                            case "String":
                                // String cells are trimmed before they are stored.
                                cellValue = gm.cStrNull(m_Base[mapping.Key]).Trim();
                                break;
                            default:
                                cellValue = m_Base[mapping.Key];
                                break;
                        }

                        newRow[targetColumn] = cellValue;
                    }

                    
                    
                }

                // This also drops records whose mapped fields are all null or whitespace, such as
                // a line holding only delimiters and spaces.
                if(m_Base.SkipEmptyLines)
                {
                    var hasActualValues = actualRowValues.Any(x => !string.IsNullOrWhiteSpace(x));
                    if (!hasActualValues) continue;
                }
                
                    
                // Rows.Add fails on constraint violations such as a duplicate primary key or a
                // null in a non-nullable column. With ignoreAddRowErrors set, the row is dropped
                // and reading goes on. Otherwise the exception propagates, and rows already added
                // stay in the table.
                try
                {
                    dstTable.Rows.Add(newRow);
                }
                catch(Exception)
                {
                    if(!ignoreAddRowErrors)
                    {
                        throw;
                    }
                    
                }
            }
        }



        /// <summary>
        /// Copies every field by position. With headers, each header must name a destination
        /// column, which is checked by Asserts.Assert before lookup. Without headers, field i goes
        /// to column i.
        /// </summary>
        [Obsolete("Ta metoda jest przestarzała. Preferowane użycie SaveCopyTo (metoda nie uwzględnia headerów)")]
        public void CopyTo(DataTable pDstTable)
        {
            while (m_Base.ReadNextRecord())
            {
                var newRow = pDstTable.NewRow();
                for (var i = 0; i < m_Base.FieldCount; i++)
                {
                    object cellValue = DBNull.Value;
                    DataColumn targetColumn = null;

                    if (m_Base.HasHeaders)
                    {
                        Asserts.Assert(pDstTable.Columns.Contains(m_Headers[i]),
                            "Brak pola w tabeli docelowej: " + m_Headers[i]);
                        targetColumn = pDstTable.Columns[m_Headers[i]];
                    }
                    else
                    {
                        Asserts.Assert(pDstTable.Columns.Count > i, "Brak pola w tabeli docelowej: " + i);
                        targetColumn = pDstTable.Columns[i];
                    }
                    // There are no Int32 or String branches and no AllowDBNull or blank-record
                    // checks here, so those values reach the DataRow as raw text.
                    switch (targetColumn.DataType.Name)
                    {
                        case "Decimal":
                            cellValue = gm.cDec(m_Base[i]);
                            break;
                        case "DateTime":
                            cellValue = gm.cDate(m_Base[i]);
                            break;
                        case "Boolean":
                            cellValue = gm.cBoolNull(m_Base[i]);
                            break;
                        default:
                            cellValue = m_Base[i];
                            break;
                    }

                    newRow[targetColumn] = cellValue;
                }

                pDstTable.Rows.Add(newRow);
            }
        }
    }
}
