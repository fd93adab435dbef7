/*
 * Describes and wraps one dictionary table. DicProp parses a spec of the form name([pk],col1,col2)
 * into a table name, a primary key column and a list of visible columns. Dictionary pairs a
 * DataTable with such a DicProp, sets the table's primary key from it, and offers lookups by
 * primary key, by the Key column or by the first visible column. Most lookups build filters with
 * DataSqlBuilder.GetCondition and run them through DataTable.Select. Dictionary.PkName is read
 * from the table's PrimaryKey, so key lookups depend on that key being set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valsabex.Sql;
using Valsabex.Utils.Data;
using System.Linq;

namespace Valsabex.Common
{
    /// <summary>
    /// Klasa struktury danych reprezentującej jedno zadeklaowane słownik zawiera właściwości
    /// </summary>

    public class DicProp
    {
        /// <summary>
        /// For example, "Items([id],name,code)" gives Name Items, PkName id and VisibleCols
        /// name,code. "Items([id])" gives VisibleCols *, and "Items" alone keeps FullName as Name,
        /// with PkName empty and VisibleCols *.
        /// </summary>
        public DicProp(string pFullName)
        {
            this.FullName = pFullName.Trim();

            //postać name([primarykey], visibleColumns)
            if (this.FullName.EndsWith(")") && this.FullName.Contains("("))
            {
                // Takes everything after the first '(' with every ')' removed, for example
                // "[id],name,code".
                this.VisibleCols = this.FullName.Substring(this.FullName.IndexOf('(') + 1).Replace(")", "");
                this.Name = this.FullName.Substring(0, this.FullName.IndexOf('(')).Trim();
                string[] visCols = this.VisibleCols.Split(',');
                foreach (string col in visCols)
                {
                    // The first bracketed entry becomes the key column.
                    if (col.StartsWith("[") && col.EndsWith("]"))
                    {
                        this.PkName = col.Replace("[", "").Replace("]", "");
                        break;
                    }
                }
                // When other columns are listed, the "[pk]," text is cut out of the list. When the
                // key is the only entry, all columns become visible.
                if (PkName.Length > 0 && visCols.Length > 1)
                    this.VisibleCols = this.VisibleCols.Replace("[" + this.PkName + "],", "");
                else if (PkName.Length > 0)
                    this.VisibleCols = "*";

                // Any remaining brackets are stripped so the list holds plain column names.
                this.VisibleCols = this.VisibleCols.Replace("[", "").Replace("]", "");
            }
            else this.Name = this.FullName;
        }

        public DicProp(string pName, string pVisibleCols)
        {
            this.FullName = pName.Trim(); this.Name = this.FullName; this.VisibleCols = pVisibleCols;
        }

        public DicProp(string pName, string pVisibleCols, string pPkCol)
        {
            this.FullName = pName.Trim(); this.Name = this.FullName; this.VisibleCols = pVisibleCols; this.PkName = pPkCol.Trim();
        }

        public void SetVisibleColumns(params string[] columns)
        {
            if (!columns.Any())
            {
                this.VisibleCols = "*";
                return;
            }

            // Joins the names with commas, so ("name","code") becomes "name,code". Passing no
            // columns resets the value to "*".
            string joined = columns.Aggregate("", (current, column) => current + column + ",");
            this.VisibleCols = joined.Trim(',');
        }

        public override string ToString()
        {
            return this.FullName;
        }

        public string FullName { get; }
        /// <summary>
        /// True when a column spec followed the name, since Name then differs from FullName.
        /// </summary>
        public bool IsExt => Name != FullName;
        public string Name { get; }
        /// <summary>
        /// Defaults to empty so the constructors can test Length without a null check.
        /// </summary>
        public string PkName { get; set; } = String.Empty;
        public string VisibleCols { get; set; } = "*";

        public DicProp Copy()
        {
            // Re-parses FullName, then carries over VisibleCols and PkName, which may have been
            // changed after construction.
            return new DicProp(FullName) { VisibleCols = VisibleCols, PkName = PkName };
        }

    }

    /// <summary>
    /// Klasa struktury danych reprezentującej jedno zadeklaowane słownik zawiera właściwości
    /// </summary>

    public class Dictionary
    {

        /// <summary>
        /// Setting the table key here is what gives PkName a value. With no [pk] in the spec,
        /// whatever key the table already has is left in place.
        /// </summary>
        public Dictionary(DataTable pTable, DicProp pProperties)
        {
            this.Table = pTable;
            this.Properties = pProperties;
            if (this.Properties.PkName.Length > 0)
                SetPrimaryKey(this.Properties.PkName);
        }

        /// <summary>
        /// Builds a spec such as "Items([id])" from a single-column primary key so that DicProp
        /// records it. With no key or a composite key, only the table name is kept.
        /// </summary>
        public Dictionary(DataTable pTable)
        {
            Table = pTable;
            if (pTable.PrimaryKey.Length == 1)
                Properties = new DicProp(string.Format("{0}([{1}])", Table.TableName, Table.PrimaryKey[0].ColumnName));
            else
                Properties = new DicProp(string.Format("{0}", Table.TableName));
        }

        /// <summary>
        /// Builds the filter strings that most lookups below pass to Table.Select.
        /// </summary>
        private readonly DataSqlBuilder m_SqlBuilder = new DataSqlBuilder();

        public void CopyFrom(Dictionary source)
        {
            // Replaces both the table and the properties with copies of the source, then reapplies
            // the key from the copied properties.
            Table = source.Table.Copy();
            Properties = source.Properties.Copy();
            if (Properties.PkName.Length > 0)
                SetPrimaryKey(Properties.PkName);
        }

        public int GetIdByKey(string pKeyValue)
        {
            string filterExp = m_SqlBuilder.GetCondition("Key", pKeyValue);
            DataRow[] rows = Table.Select(filterExp);
            // Exactly one row whose Key equals pKeyValue is required, and its id is parsed as an
            // int through its text.
            if (rows.Length == 1)
                return int.Parse(rows[0]["id"].ToString());
            else throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " ", "pKey");
        }

        /// <summary>
        /// pWhere is a raw filter expression, and the single matching row's primary key value is
        /// returned.
        /// </summary>
        public object GetKey(string pWhere)
        {
            DataRow[] rows = Table.Select(pWhere);
            if (rows.Length == 1)
                return rows[0][PkName];
            else
                throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " " + Properties.FullName, "pWhere");
        }

        public object GetKeyByValue(string pValue, object pOptionalValue)
        {
            // The first visible column serves as the display column. Quotes in pValue are doubled
            // inside the literal, and any result other than exactly one row gives pOptionalValue.
            string columnName = GetVisibleCols()[0];
            DataRow[] rows = Table.Select(string.Format("[{0}] = '{1}'", columnName, pValue?.Replace("'", "''")));
            if (rows.Length == 1) return rows[0][PkName];
            else return pOptionalValue;
        }

        public int GetPKByValue(string pDisplayValue)
        {
            // Looks up from display text back to the int primary key, throwing ArgumentException
            // unless exactly one row matches.
            string filterExp = m_SqlBuilder.GetCondition(GetVisibleCols()[0], pDisplayValue);
            DataRow[] rows = Table.Select(filterExp);
            if (rows.Length == 1)
                return int.Parse(rows[0][Table.PrimaryKey[0].ColumnName].ToString());
            else throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " ", "pKey");
        }

        public int GetPrimaryKeyValueByKey(string pKeyValue)
        {
            string filterExp = m_SqlBuilder.GetCondition("Key", pKeyValue);
            DataRow[] rows = Table.Select(filterExp);
            if (rows.Length == 1)
                return int.Parse(rows[0][Table.PrimaryKey[0]].ToString());
            else throw new ArgumentException("DictionaryItem.Count = " + rows.Length.ToString() + " ", "pKey");
        }

        public DataTable GetTable(string pWhere)
        {
            return GetTable(pWhere, "");
        }

        public DataTable GetTable(string pWhere, string pSort)
        {
            // Copies only the schema, then adds matching rows by value, so changes to the result
            // leave Table untouched.
            DataTable dt = Table.Clone();
            foreach (DataRow row in Table.Select(pWhere, pSort))
                dt.Rows.Add(row.ItemArray);
            return dt;
        }

        public object GetValue(object pKeyValue, object pOptionalValue)
        {
            // The value shown for a key is its first visible column: with VisibleCols "name,code"
            // it is name.
            string returnColName = GetVisibleCols()[0];
            return GetValueExt(pKeyValue, Table.Columns[returnColName].ColumnName, pOptionalValue);
        }

        public object GetValueByRowIndex(int pIndex, string pColumnName, object pOptionalValue)
        {
            // An out-of-range index or an unknown column gives pOptionalValue instead of throwing.
            if (Table.Columns.Contains(pColumnName) && pIndex >= 0 && Table.Rows.Count > pIndex)
                return Table.Rows[pIndex][pColumnName];

            return pOptionalValue;
        }

        public object GetValueExt(object pKeyValue, string pReturnColumnName, object pOptionalValue)
        {
            // Zero or several matches return pOptionalValue.
            string filterExp = m_SqlBuilder.GetCondition(PkName, pKeyValue);
            DataRow[] rows = Table.Select(filterExp);
            if (rows.Length == 1)
                return rows[0][pReturnColumnName];
            else
                return pOptionalValue;
        }

        public object GetValueExt(object pKeyValue, string pReturnColumnName)
        {
            string filterExp = m_SqlBuilder.GetCondition(PkName, pKeyValue);
            // Unlike the three-argument overload, a missing key throws a plain Exception here.
            DataRow[] rows = Table.Select(filterExp);
            if (rows.Length == 1)
                return rows[0][pReturnColumnName];
            else
                throw new Exception("Dictionary don't have PK=" + pKeyValue);

        }

        public List<string> GetVisibleCols()
        {
            // An explicit list is split on commas. "*" means every table column except the primary
            // key, in table order.
            if (Properties.VisibleCols != "*")
                return new List<string>(Text.Split(Properties.VisibleCols, ","));

            var colNames = new List<string>();
            foreach (DataColumn col in Table.Columns)
            {
                if (PkName != col.ColumnName)
                    colNames.Add(col.ColumnName);
            }
            return colNames;
        }

        public bool IsExist(object pValue, string pColumnName)
        {
            string filterExp = m_SqlBuilder.GetCondition(pColumnName, pValue);
            return Table.Select(filterExp).Length != 0;
        }

        public bool IsExistByKey(object pKeyValue)
        {
            // Checks the primary key column, whereas IsExistByValue checks the first visible
            // column.
            string filterExp = m_SqlBuilder.GetCondition(PkName, pKeyValue);
            return Table.Select(filterExp).Length != 0;
        }

        public bool IsExistByValue(object pDispValue)
        {
            string filterExp = m_SqlBuilder.GetCondition(GetVisibleCols()[0], pDispValue);
            return Table.Select(filterExp).Length != 0;
        }

        public void RemoveRows(string pFilterExp)
        {
            Data.RemoveRows(Table, pFilterExp);
        }

        public void SetPrimaryKey(string pColumnName)
        {
            Table.PrimaryKey = new DataColumn[] { Table.Columns[pColumnName] };
        }

        public int Count
        {
            get { return Table.Rows.Count; }
        }

        public string FullName
        {
            get { return Properties.FullName; }
        }

        public bool HasIcon
        {
            // True only when an IcoBody column exists and at least one row holds a non-null value
            // in it.
            get { return Table.Columns.Contains("IcoBody") && Table.Select("IcoBody IS NOT NULL").Length != 0; }
        }

        public string Name
        {
            get { return Properties.Name; }
        }

        public string PkName
        {
            get
            {
                // Returns null when the table has no primary key, and the key-based lookups then
                // have no column to filter on.
                if (Table.PrimaryKey.Length == 0) return null;
                return Table.PrimaryKey[0].ColumnName;
            }
        }

        public DicProp Properties { get; private set; }

        public DataTable Table { get; private set; }

        public string VisibleCols
        {
            // Setting this changes the DicProp itself, so GetVisibleCols and every display lookup
            // follow the new list.
            get => Properties.VisibleCols;
            set => Properties.VisibleCols = value;
        }

        public Dictionary<object, object> ToDictionary()
        {
            // Maps each primary key to its first-visible-column value. Enumerable.ToDictionary
            // throws if a key is null or repeated.
            return Table.AsEnumerable().ToDictionary(x => x.Field<object>(PkName), x => GetValue(x.Field<object>(PkName), null));
        }

        public Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(string pKeyColName, string pValColName)
        {
            // The key and value columns are named explicitly, and Field<T> casts each cell to the
            // requested type.
            return Table.AsEnumerable().ToDictionary(x => x.Field<TKey>(pKeyColName), x => x.Field<TValue>(pValColName));
        }

        public Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(Func<object, TValue> valueSelector, IEqualityComparer<TKey> comparer = null)
        {
            // valueSelector receives the display value for each row's key. comparer, when given,
            // decides key equality.
            return Table.AsEnumerable().ToDictionary(x => x.Field<TKey>(PkName), x => valueSelector(GetValue(x.Field<TKey>(PkName), null)), comparer);
        }
    }
}
