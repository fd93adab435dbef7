/*
 * Wraps a CachedCsvReader over a file or stream, reads the header row when constructed, and copies
 * records into a DataTable through SaveCopyTo. SaveCopyTo maps CSV header positions to table
 * columns through case-insensitive alias lists, then converts each mapped field according to the
 * target column's data type. The reader only moves forward, so SaveCopyTo consumes whatever
 * records remain. Close releases the underlying reader afterwards.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

using Valsabex.Utils.Data.Abstractions;

using CsvReader;
using System.Linq;

namespace Valsabex.Common
{
    public class CachedCsvReaderEx
    {
        /// <summary>
        /// Public, so callers can read records or settings directly; SaveCopyTo advances this same
        /// reader, so any records consumed elsewhere are not copied.
        /// </summary>
        public CachedCsvReader m_Base;
        private readonly Encoding m_Encoding;
        /// <summary>
        /// Header names exactly as read; SaveCopyTo lowercases a copy and uses positions in this
        /// array as field indexes into each record.
        /// </summary>
        public readonly string[] m_Headers;
        /// <summary>
        /// Kept so Close can close the StreamReader, which also closes the file or the
        /// caller-supplied stream beneath it.
        /// </summary>
        private readonly StreamReader m_Stream;

        /// <summary>
        /// Opens the file with a header row and the reader's default delimiter; if reading the
        /// headers throws, the StreamReader is disposed before rethrowing so the file handle is not
        /// left open.
        /// </summary>
        public CachedCsvReaderEx(string pFileName, Encoding pEncoding)
        {
            m_Encoding = pEncoding;
            var stream = new StreamReader(pFileName, m_Encoding);
            m_Stream = stream;
            m_Base = new CachedCsvReader(stream, true);
            m_Base.SkipEmptyLines = true;
            try { m_Headers = m_Base.GetFieldHeaders(); }
            catch { stream.Dispose(); throw; }
        }

        /// <summary>
        /// Same as the header-only constructor, except the caller chooses whether the first row
        /// holds headers and which delimiter separates fields.
        /// </summary>
        public CachedCsvReaderEx(string pFileName, Encoding pEncoding, bool pHasHeaders, char pDelimiter)
        {
            m_Encoding = pEncoding;
            var stream = new StreamReader(pFileName, m_Encoding);
            m_Stream = stream;
            m_Base = new CachedCsvReader(stream, pHasHeaders, pDelimiter);
            m_Base.SkipEmptyLines = true;
            try { m_Headers = m_Base.GetFieldHeaders(); }
            catch { stream.Dispose(); throw; }
        }

        /// <summary>
        /// Reads from an already-open stream with detectEncodingFromByteOrderMarks set to true, so
        /// a byte-order mark at the start overrides pEncoding; m_Encoding stays unset here.
        /// </summary>
        public CachedCsvReaderEx(Stream fileStream, Encoding pEncoding, bool pHasHeaders, char pDelimiter)
        {
            var stream = new StreamReader(fileStream, pEncoding, true);
            m_Stream = stream;
            
            m_Base = new CachedCsvReader(stream, pHasHeaders, pDelimiter);
            m_Base.SkipEmptyLines = true;
            m_Headers = m_Base.GetFieldHeaders();
        }

        public void Close()
        {
            if (m_Stream != null)
            {
                m_Stream.Close();
            }
        }

        /// <summary>
        /// columnMapper keys are DataTable column names and its values are candidate CSV header
        /// names, matched case-insensitively. A name repeated among the file headers matches only
        /// its first position, because IndexOf is used. If two entries resolve to the same CSV
        /// column, Dictionary.Add throws ArgumentException. Example: key "Amount" with aliases
        /// ["amt","amount"] and headers ["ID","Amount"] maps index 1 to "Amount".
        /// </summary>
        public void SaveCopyTo(DataTable dstTable, Dictionary<string, List<string>> columnMapper)
        {
            // Find column indexes in csv
            Dictionary<int, string> headerToColumnMap = new Dictionary<int, string>();
            List<string> lowerCaseHeaders = new List<string>();
            foreach (string header in m_Headers)
            {
                lowerCaseHeaders.Add(header.ToLower());
            }

            foreach (var column in columnMapper)
            {
                foreach (var possibleName in column.Value)
                {
                    int index = lowerCaseHeaders.IndexOf(possibleName.ToLower());
                    if (index != -1)
                    {
                        headerToColumnMap.Add(index, column.Key);
                    }
                }
            }

            while (m_Base.ReadNextRecord())
            {
                DataRow dr = dstTable.NewRow();
                object value = DBNull.Value;
                DataColumn dataColumn = null;
                // Holds raw values only for mapped fields, so the blank-record test below ignores
                // unmapped columns.
                string[] readRecord = new string[m_Base.FieldCount];

                foreach (var csvAndColumn in headerToColumnMap)
                {
                    // A mapping whose target column is absent from dstTable is skipped, so that
                    // field is neither copied nor counted by the blank-record test.
                    if (dstTable.Columns.Contains(csvAndColumn.Value))
                    {
                        readRecord[csvAndColumn.Key] = m_Base[csvAndColumn.Key];
                        dataColumn = dstTable.Columns[csvAndColumn.Value];

                        // Dispatches on the CLR type name of the target column; types not listed
                        // receive the raw field string.
                        switch (dataColumn.DataType.Name)
                        {
                            case "Int32":
                                // A blank field becomes DBNull only when the column accepts nulls;
                                // otherwise the text still goes through gm.cIntNull. The Decimal
                                // case follows the same rule with gm.cDecNull.
                                if (dataColumn.AllowDBNull && string.IsNullOrWhiteSpace(gm.cStrNull(m_Base[csvAndColumn.Key])))
                                {
                                    value = DBNull.Value;
                                }
                                else
                                {
                                    value = gm.cIntNull(m_Base[csvAndColumn.Key]);
                                }
                                break;
                            case "Decimal":
                                if (dataColumn.AllowDBNull && string.IsNullOrWhiteSpace(gm.cStrNull(m_Base[csvAndColumn.Key])))
                                {
                                    value = DBNull.Value;
                                }
                                else
                                {
                                    value = gm.cDecNull(m_Base[csvAndColumn.Key]);
                                }
                                break;
                            case "DateTime":
                                DateTime dt = gm.cDateNull(m_Base[csvAndColumn.Key]);
                                // A parsed value later than DateTime.MinValue is stored; otherwise
                                // the field becomes DBNull when the column allows nulls and
                                // MinValue when it does not.
                                if (dt > DateTime.MinValue)
                                {
                                    value = dt;
                                    break;
                                }
                                if (dataColumn.AllowDBNull)
                                {
                                    value = DBNull.Value;
                                }
                                else
                                {
                                    value = DateTime.MinValue;
                                }
                                break;
                            case "Boolean":
                                value = gm.cBoolNull(m_Base[csvAndColumn.Key]);
                                break;
                            case "String":
                                value = gm.cStrNull(m_Base[csvAndColumn.Key]).Trim();
                                break;
                            default:
                                value = m_Base[csvAndColumn.Key];
                                break;
                        }

                        dr[dataColumn] = value;
                    }
                }

                // Every constructor sets SkipEmptyLines to true, so a record whose mapped fields
                // are all null or whitespace is dropped here; dr was never added, so skipping
                // Rows.Add discards it.
                if (m_Base.SkipEmptyLines)
                {
                    if(!readRecord.Any(x => !string.IsNullOrWhiteSpace(x)))
                    {
                        continue;
                    }
                }
                // NewRow only creates a detached row; this call is what inserts it into dstTable.
                dstTable.Rows.Add(dr);
            }
        }
    }
}
