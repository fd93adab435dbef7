/*
 * Dictionary of strings that reads and writes a flat text form such as "a=1;b=2", with both
 * separators configurable per instance. It also copies its entries to and from two columns of a
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valsabex.Common
{
    public class StringDic : Dictionary<string, string>
    {
        /// <summary>
        /// The defaults are copied into each new instance's separators; changing them later affects
        /// only instances created afterwards.
        /// </summary>
        public static char DefaultKeyValueSep = '=';
        public static char DefaultPairItemSep = ';';

        public char KeyValueSep = DefaultKeyValueSep;
        public char PairItemSep = DefaultPairItemSep;

        public StringDic()
        {
        }

        public StringDic(string pFormattedString)
        {
            AddRange(pFormattedString);
        }

        /// <summary>
        /// The pair separator comes first, then the key-value separator.
        /// </summary>
        public StringDic(string pFormattedString, char pPairItemSep, char pKeyValueSep)
        {
            PairItemSep = pPairItemSep;
            KeyValueSep = pKeyValueSep;
            AddRange(pFormattedString);
        }

        public int AddRange(string pFormattedString)
        {
            return this.AddRange(pFormattedString, false);
        }

        /// <summary>
        /// Splits on PairItemSep, then takes the text before the first KeyValueSep as the key and
        /// everything after it as the value, so "a=b=c" gives key "a" and value "b=c". Pieces
        /// without a KeyValueSep, such as the empty piece after a trailing ';', are skipped unless
        /// pAllowEmpty adds them with an empty value. Nothing is trimmed, a repeated key throws
        /// ArgumentException, and the return value counts only added entries.
        /// </summary>
        public int AddRange(string pFormattedString, bool pAllowEmpty)
        {
            int count = 0;
            string[] pairs = pFormattedString.Split(PairItemSep);
            foreach (string pair in pairs)
            {
                string[] kv = pair.Split(KeyValueSep);
                if (kv.Length >= 2)
                {
                    string val = pair.Substring(kv[0].Length + 1);
                    this.Add(kv[0], val);
                    count++;
                }
                else if (pAllowEmpty)
                {
                    this.Add(pair, "");
                    count++;
                }
            }
            return count;
        }

        public void ExportToDataTable(DataTable pDstTable, string pKeyColumnName, string pValueColumnName)
        {
            foreach (string key in Keys)
            {
                var dstRow = pDstTable.NewRow();
                dstRow[pKeyColumnName] = key;
                dstRow[pValueColumnName] = this[key];
                pDstTable.Rows.Add(dstRow);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent; the overload below returns pOptional
        /// instead.
        /// </summary>
        public string GetValue(string pKey)
        {
            return this[pKey];
        }

        public string GetValue(string pKey, string pOptional)
        {
            if (this.ContainsKey(pKey))
                return this[pKey];
            else
                return pOptional;
        }

        /// <summary>
        /// Select with CurrentRows skips deleted rows; DBNull cells become empty strings through
        /// ToString, and a key that is already present throws.
        /// </summary>
        public void ImportFromDataTable(DataTable pTable, string pKeyColumnName, string pValueColumnName)
        {
            foreach (DataRow row in pTable.Select("", "", DataViewRowState.CurrentRows))
            {
                this.Add(row[pKeyColumnName].ToString(), row[pValueColumnName].ToString());
            }
        }

        public void SetValue(string pKey, string pValue)
        {
            this[pKey] = pValue;
        }

        /// <summary>
        /// Joins entries in dictionary enumeration order; a value containing PairItemSep won't
        /// split back into the same entries.
        /// </summary>
        public override string ToString()
        {
            List<string> itmList = new List<string>();
            foreach (string key in Keys)
            {
                itmList.Add(key + KeyValueSep + this[key]);
            }
            return String.Join(PairItemSep.ToString(), itmList.ToArray());
        }

        /// <summary>
        /// Counts entries whose value has at least one character; a null value stored through
        /// SetValue throws here.
        /// </summary>
        public int NonEmptyValueCount
        {
            get
            {
                int count = 0;
                foreach (string key in Keys)
                {
                    if (this[key].Length > 0)
                        count++;
                }
                return count;
            }
        }
    }
}
