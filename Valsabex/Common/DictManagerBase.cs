/*
 * Keeps dictionary tables cached in one DataSet, keyed by table name, and answers lookups against
 * them. Tables are loaded lazily: GetDict checks the cache and, if the name is absent, asks the
 * subclass's LoadDictionaries to fill it. GetDic wraps the result in a Dictionary, and the other
 * lookups go through GetDic. Many lookups build a DataTable.Select filter and want exactly one
 * matching row; some throw ArgumentException otherwise, and others return null or a fallback
 * value. RefreshDict drops a cached table so a later access reloads it.
 */
using System;
using System.Data;
using Valsabex.Utils.Data;
using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using Valsabex.Utils.Data.TypedDataSets;

namespace Valsabex.Common
{
    public abstract class DictManagerBase
    {
        protected DictManagerBase()
        {
            DsDict = new DataSet();
        }

        
        /// <summary>
        /// Filters the whole dictionary with pWhere and returns the first column of the single
        /// matching row. Zero or several matches give null.
        /// </summary>
        public object FindId(string pDictName, string pWhere)
        {
            DataRow[] rows = GetDic(pDictName).Table.Select(pWhere);
            if (rows.Length == 1)
                return rows[0][0];
            else 
                return null;
        }

        /// <summary>
        /// pWhere and pSort narrow and order the rows, which GetTable copies into a new table
        /// carrying a DicProp built from the same name.
        /// </summary>
        public virtual Dictionary GetDic(string pDictName, string pWhere, string pSort)
        {
            return new Dictionary(GetDic(pDictName).GetTable(pWhere, pSort), new DicProp(pDictName));
        }

        public virtual Dictionary GetDic(string pDictName)
        {
            // Any failure while loading or wrapping the table, including one thrown by
            // LoadDictionaries, surfaces as an ArgumentException naming the dictionary, with the
            // cause as its inner exception.
            try
            {
                return new Dictionary(GetDict(pDictName), new DicProp(pDictName));
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Nie udało się pobrać słownika \"{pDictName}\".", ex);
            }
        }

        public TDataTable GetTypedDictionaryTable<TDataTable>() where TDataTable : TypedDataTable, new()
        {
            // The dictionary name comes from the typed table's name minus a leading "ViewDic". For
            // example, a table named ViewDicCountries loads the dictionary Countries.
            string dictName = TableNameProvider.GetTableName<TDataTable>();
            if (dictName.StartsWith("ViewDic"))
                dictName = dictName.Substring("ViewDic".Length);
            try
            {
                return GetDict<TDataTable>(dictName);
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Nie udało się pobrać słownika \"{dictName}\".", ex);
            }
        }

        /// <summary>
        /// Metoda zwraca całą tablicę danych słownika o nazwie "dictName"
        /// </summary>
        [Obsolete("KN: This method is obsolete; use method GetDic(string) instead")]
        public DataTable GetDict(string dictName)
        {
            return GetDict<DataTable>(dictName);
        }

        protected virtual TTable GetDict<TTable>(string dictName)
            where TTable : DataTable, new()
        {
            // dictName may carry a column spec such as Items([id],name). Only the parsed Name is
            // used as the cache key, so both forms share one cached table.
            var properties = new DicProp(dictName);
            // Loads lazily: the subclass is asked to load only when the table is not cached yet.
            // The next check repeats because loading may not produce the table.
            if (!IsExist(properties.Name))
                LoadDictionaries(properties.Name);

            if (IsExist(properties.Name))
                return DsDict.Tables[properties.Name].Copy<TTable>();

            // Null means the loader did not add a table of that name.
            return null;
        }

        /// <summary>
        /// GetDict passes one parsed dictionary name here and then checks DsDict with IsExist. An
        /// implementation must therefore add the table to DsDict under that name.
        /// </summary>
        public abstract void LoadDictionaries(string pDictNameList);

        public int GetDictItemCount(string pDictName, string pWhere)
        {
            return GetDic(pDictName).Table.Select(pWhere).Length;
        }

        public DataTable GetDictItems(string pDictName, string pWhere, string pSort)
        {
            // The clone keeps the schema with no rows, and matching rows are then added by value
            // in pSort order.
            DataTable dt = GetDic(pDictName).Table.Clone();
            DataRow[] rows = GetDic(pDictName).Table.Select(pWhere, pSort);
            // An empty result counts as an error and throws ArgumentException instead of returning
            // an empty table.
            if (rows.Length != 0)
            {
                foreach (DataRow row in rows)
                    dt.Rows.Add(row.ItemArray);
            }
            else throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + pDictName, "pKey");
            return dt;
        }

        public DataTable GetDictItems(string pDictName, string pWhere)
        {
            return GetDictItems(pDictName, pWhere, "");
        }

        public DataTable GetDictItemsWithNull(string pDictName, string pNullItemValue)
        {
            // Builds a list whose first row is a placeholder, with id set to DBNull and value set
            // to pNullItemValue, followed by the dictionary's rows. The table needs id and value
            // columns.
            DataTable dt = GetDic(pDictName).Table.Clone();
            dt.Columns["id"].AllowDBNull = true;
            DataRow dr = dt.NewRow();
            dr["id"] = DBNull.Value;
            dr["value"] = pNullItemValue;
            dt.Rows.Add(dr);
            dt.Merge(GetDic(pDictName).Table);
            // AcceptChanges marks the placeholder and the merged rows as unchanged, so the
            // returned table carries no pending edits.
            dt.AcceptChanges();
            return dt;
        }

        public DataTable GetDictItemsWithNull(string pDictName)
        {
            return GetDictItemsWithNull(pDictName, "---------------------");
        }

        public long GetIdByKey(string pDictName, string pKey)
        {
            // Quotes in pKey are doubled before being embedded, so O'Neil becomes Key = 'O''Neil'.
            // Exactly one row must match, and its id is parsed as a long through its text form.
            DataRow[] rows = GetDic(pDictName).Table.Select(string.Format("Key = '{0}'", EscapeFilterValue(pKey)));
            if (rows.Length == 1)
            {
                return long.Parse(rows[0]["id"].ToString());
            }
            else
                throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + pDictName, "pKey");
        }

        public long GetIdByValue(string pDictName, string pValue)
        {
            DataRow[] rows = GetDic(pDictName).Table.Select(string.Format("value = '{0}'", EscapeFilterValue(pValue)));
            if (rows.Length == 1)
            {
                return long.Parse(rows[0]["id"].ToString());
            }
            else
                throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + pDictName, "pValue");
        }

        public string GetKey(string pDictName, long pById)
        {
            // The id is numeric, so it goes into the filter without quotes, for example id=42.
            DataRow[] rows = GetDic(pDictName).Table.Select("id=" + pById.ToString());
            if (rows.Length == 1)
                return rows[0]["Key"].ToString();
            else
                throw new ArgumentException("DictionaryItem don't exist!", "pById");
        }

        public virtual DataTable GetListAsTable()
        {
            // Lists the names of the tables cached in DsDict, with each name placed in both Id and
            // Value. Dictionaries not yet loaded do not appear.
            DataTable dt = new DataTable("SysDictionaryList");
            dt.Columns.Add("Id", Type.GetType("System.String"));
            dt.Columns.Add("Value", Type.GetType("System.String"));
            if (DsDict != null)
            {
                foreach (DataTable table in DsDict.Tables)
                {
                    DataRow dr = dt.NewRow();
                    dr["Id"] = table.TableName;
                    dr["Value"] = table.TableName;
                    dt.Rows.Add(dr);
                }
            }
            dt.AcceptChanges();
            return dt;
        }


        public long GetPrimaryKeyValueByKey(string pDictName, string pKey)
        {
            Dictionary dict = GetDic(pDictName);
            DataRow[] rows = dict.Table.Select(string.Format("Key = '{0}'", EscapeFilterValue(pKey)));
            if (rows.Length == 1)
            {
                // Reads the column named by the table's primary key, which GetDic set from the
                // [pk] part of pDictName, instead of a fixed id column.
                return long.Parse(rows[0][dict.PkName].ToString());
            }
            else
                throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + pDictName, "pValue");
        }

        public string GetValue(string pDictName, long pById)
        {
            DataRow[] rows = GetDic(pDictName).Table.Select("id=" + pById.ToString());
            if (rows.Length == 1)
                return rows[0]["value"].ToString();
            else
                throw new ArgumentException("DictionaryItem don't exist!", "pById");
        }

        public string GetValue(string pDictName, string pByKey)
        {
            DataRow[] rows = GetDic(pDictName).Table.Select("Key = '" + EscapeFilterValue(pByKey) + "'");
            if (rows.Length == 1)
                return rows[0]["value"].ToString();
            else
                throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + pDictName, "pByKey");
        }

        public string GetValue(string pDictName, string pByKey, string pOptionalValue)
        {
            DataRow[] rows = GetDic(pDictName).Table.Select("Key = '" + EscapeFilterValue(pByKey) + "'");
            // Unlike the two-argument overload, several matches are accepted here and the first
            // row's value is returned. Only a missing match falls back to pOptionalValue.
            if (rows.Length != 0)
                return rows[0]["value"].ToString();
            else
                return pOptionalValue;
        }

        public object GetValueByKeySafe(object pKey, string pValueName, string pDicName)
        {            
            Dictionary dic = GetDic(pDicName);

            // Checking first turns a missing key into null instead of the exception GetValueExt
            // throws for it.
            if (!dic.IsExistByKey(pKey))
                return null;

            return dic.GetValueExt(pKey, pValueName);            
        }

        public string GetValueGeneral(string pDicName, string pDicPkValue, string pOptionalValue)
        {
            DataTable dt = GetDic(pDicName).Table;
            // Filters on the first column as a quoted string and returns the second column,
            // whatever their names. Zero or several matches give pOptionalValue.
            string filterCol = dt.Columns[0].ColumnName;
            DataRow[] rows = dt.Select(filterCol + " = '" + EscapeFilterValue(pDicPkValue) + "'");
            if (rows.Length == 1)
                return rows[0][1].ToString();
            else
                return pOptionalValue;
        }

        public virtual bool IsExist(string pDictName)
        {
            // This base version checks only the in-memory cache and does not trigger loading.
            return DsDict.Tables.Contains(pDictName);
        }

        public void LoadFromTable(DataTable pDt)
        {
            // A copy is merged, so the caller's table stays separate from DsDict. Merge adds it as
            // a new table or merges its rows into a cached table of the same name.
            DsDict.Merge(pDt.Copy());
        }

        public void RefreshDict(string pDictName, bool pOnDemand)
        {
            // After removal the dictionary reloads on its next access. With pOnDemand false,
            // GetDic reloads it at once.
            RemoveSafe(pDictName);
            if (!pOnDemand)
                GetDic(pDictName);
        }

        protected DataSet DsDict { get; }

        protected virtual void RemoveSafe(string pDictName)
        {
            Data.RemoveTableSafe(DsDict, pDictName, false);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' filter literal. A null value
        /// stays null, and the filters that embed it then contain ''.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
