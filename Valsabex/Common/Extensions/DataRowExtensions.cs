using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valsabex.Common.Properties;
using Valsabex.Utils.Data.Extensions;

namespace Valsabex.Common.Extensions
{
    public static class DataRowExtensions
    {
        /// <summary>
        /// Kopiowanie wartości pól w ramach DataRow z pominięciem ReadOnly
        /// </summary>
        public static void CopyValuesSafe(this DataRow dst, DataRow src)
        {
            // Columns are matched by name first; when the destination has no plain match, a
            // "Table.Column" name is tried, so a source column can fill a prefixed extra column.
            // Read-only destination columns are skipped instead of throwing.
            foreach (DataColumn c in src.Table.Columns)
            {
                if (dst.Table.Columns.Contains(c.ColumnName) && !dst.Table.Columns[c.ColumnName].ReadOnly)
                    dst[c.ColumnName] = src[c.ColumnName];
                else if (dst.Table.Columns.Contains(FullColumnName(c)) && !dst.Table.Columns[FullColumnName(c)].ReadOnly)
                    dst[FullColumnName(c)] = src[c.ColumnName];
            }
        }

        /// <summary>
        /// Kopiowanie wartości pól w ramach DataRow z pominięciem ReadOnly
        /// </summary>
        public static void CopyValuesSafe(this DataRow dst, DataRow src, DataRowVersion version)
        {
            // Same matching as the overload above, but values are read from the given row version,
            // for example Original to copy what was loaded before edits.
            foreach (DataColumn c in src.Table.Columns)
            {
                if (dst.Table.Columns.Contains(c.ColumnName) && !dst.Table.Columns[c.ColumnName].ReadOnly)
                    dst[c.ColumnName] = src[c.ColumnName, version];
                else if (dst.Table.Columns.Contains(FullColumnName(c)) && !dst.Table.Columns[FullColumnName(c)].ReadOnly)
                    dst[FullColumnName(c)] = src[c.ColumnName, version];
            }
        }


        /// <summary>
        /// Kopiowanie wybranych wartości pól w ramach DataRow
        /// </summary>
        public static void CopyValuesSafe(this DataRow row, DataRow source, params string[] columnNames)
        {
            // Unlike the other overloads, the destination is not checked: a missing or read-only
            // column in the destination row throws.
            foreach (string columnName in columnNames)
            {
                if (source.Table.Columns.Contains(columnName)) row[columnName] = source[columnName];
            }
        }

        /// <summary>
        /// Nazwa kolumny poprzdzona nazwą tabeli - do copy jeśli kolrumna dodatkowa w nazwie tabeli
        /// </summary>
        private static string FullColumnName(DataColumn column)
        {
            // Example: column "Name" of table "Orders" gives "Orders.Name".
            return column.Table.TableName + "." + column.ColumnName;
        }

        /// <summary>
        /// Zwraca listę unikalnych wartości z kolekcji wierszy po wskazanej kolumnie.
        /// </summary>
        /// <param name="rows">Kolekcja wierszy</param>
        /// <param name="columnName">Kolumna, po której określane są unikalne wartości</param>
        public static List<T> Distinct<T>(this IEnumerable<DataRow> rows, string columnName)
        {
            var distinctSet = new List<T>();
            foreach (DataRow dr in rows)
            {
                // Deleted rows have no Current version, so their Original value is read; reading
                // Current on them would throw.
                T value = gm.cCastNull<T>(dr[columnName, dr.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current], null);
                // Strings are trimmed before comparison, so "abc" and "abc " count as one value.
                if (typeof(T).GetTypeName() == "String")
                    value = (T)(object)value?.ToString().Trim();

                // List.Contains keeps first-seen order but makes the pass quadratic in the number
                // of rows.
                if (!distinctSet.Contains(value))
                    distinctSet.Add(value);
            }
            return distinctSet;
        }

        /// <summary>
        /// Przypisanie wartości do kolumny primary key - albo z Sequence, albo wg typu GUID/int
        /// </summary>
        /// <returns>jeśli false to brak primary key w tabeli</returns>
        public static bool SetPrimaryKeyValue(this DataRow row, string columnName = null)
        {
            bool result = false;
            DataTable table = row.Table;

            // A single-column key is filled at once; columnName is ignored in this case.
            if (table.PrimaryKey.Length == 1)
            {
                row.SetPrimaryKeyValueGuidInt(0);
                result = true;
            }
            else if (columnName != null)
            {
                row.SetPrimaryKeyValueGuidInt(columnName);
                result = true;
            }
            else if (table.PrimaryKey.Length > 1)
            {
                for (int i = 0; i < table.PrimaryKey.Length; i++)
                {
                    row.SetPrimaryKeyValueGuidInt(i);
                }

                result = true;
            }
            // False only when the table has no primary key and no column name was given.
            return result;
        }

        /// <summary>
        /// Przypisanie wartości do primary key - wg typu GUID/int
        /// </summary>
        public static void SetPrimaryKeyValueGuidInt(this DataRow row, int index)
        {
            // Non-Guid key columns take the next Int64 from the generator for that key column.
            if (row.Table.PrimaryKey[index].DataType.Name == "Guid")
                row[row.Table.PrimaryKey[index]] = Guid.NewGuid();
            else
                row[row.Table.PrimaryKey[index]] = Data.GetNextValueInt64(row.Table.PrimaryKey[index]);
        }

        #region SetValueIfNew

        /// <summary>
        /// Przypisanie wartości do wskazanej kolumny - wg typu GUID/int
        /// </summary>
        public static void SetPrimaryKeyValueGuidInt(this DataRow row, string columnName)
        {
            if (row.Table.Columns[columnName].DataType.Name == "Guid")
                row[row.Table.Columns[columnName]] = Guid.NewGuid();
            else
                row[row.Table.Columns[columnName]] = Data.GetNextValueInt64(row.Table.Columns[columnName]);
        }

        /// <summary>
        /// Ustawia pola audytowe. Pola Created* tylko jeśli są puste
        /// </summary>
        public static void SetAuditFields(this DataRow row, bool readOnly, User user)
        {
            // CreatedOn is set only while it is empty, so saving a row again keeps its creation
            // time.
            if (row.Table.Columns.Contains("CreatedOn"))
                if (row["CreatedOn"] == null || row["CreatedOn"] == DBNull.Value)
                    row.CellSetValueSafe("CreatedOn", DateTime.Now, readOnly);

            // ModifiedOn is set on every call, without checking that the column exists.
            row.CellSetValueSafe("ModifiedOn", DateTime.Now, readOnly);

            if (row.Table.Columns.Contains("CreatedBy"))
            {
                // The column type decides which user identifier is stored: UserGuid for Guid
                // columns, UserUid otherwise.
                if (row.GetColumnTypeSafe("CreatedBy") == typeof(Guid))
                {
                    if (row["CreatedBy"] == null || row["CreatedBy"] == DBNull.Value)
                        row.CellSetValueSafe("CreatedBy", user.UserGuid, readOnly);
                }
                else
                {
                    if (row["CreatedBy"] == null || row["CreatedBy"] == DBNull.Value)
                        row.CellSetValueSafe("CreatedBy", user.UserUid, readOnly);
                }
            }

            if (row.Table.Columns.Contains("ModifiedBy"))
                if (row.GetColumnTypeSafe("ModifiedBy") == typeof(Guid))
                    row.CellSetValueSafe("ModifiedBy", user.UserGuid, readOnly);
                else
                    row.CellSetValueSafe("ModifiedBy", user.UserUid, readOnly);
        }

        /// <summary>
        /// Ustawia pola audytowe.
        /// </summary>
        public static void SetSystemFields(this DataRow row, bool readOnly, User user)
        {
            SetAuditFields(row, readOnly, user);
            // OwnerId is always written as writable, whatever readOnly says.
            row.CellSetValueSafe("OwnerId", user.CustomerGuid, false);
        }

        /// <summary>
        /// Zmiana wartości pola jeżeli się różnią
        /// </summary>
        public static void SetValueIfNew(this DataRow row, object value, string columnName)
        {
            // Assigning only when the value differs keeps an unchanged row in the Unchanged state.
            if (Data.IsDBEqual(row[columnName, DataRowVersion.Current], value) == false)
                row[columnName] = value;
        }

        /// <summary>
        /// Zmiana wartości pola jeżeli się różnią
        /// </summary>
        /// <param name="defaultIfIncorrectValue">jeśli value nie pasuje do typu kolumny - czy przypisać wartość domyślną? Jeśli dla Nullable - zostanie wstawione null</param>
        public static void SetValueIfNew(this DataRow row, object value, DataColumn column, bool defaultIfIncorrectValue = true)
        {
            if (Data.IsDBEqual(row[column.ColumnName, DataRowVersion.Current], value) == false)
            {
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(column.DataType);
                // A value that the column type's converter rejects is not assigned as is; what
                // happens next depends on defaultIfIncorrectValue.
                if (tc != null && tc.IsValid(value))
                    row[column.ColumnName] = value;
                else if (defaultIfIncorrectValue)
                {
                    // Value-type columns get the type's default, for example 0 for int or false
                    // for bool; reference-type columns get null.
                    if (column.DataType.IsValueType)
                        //jeśli there's an constructor with default values:
                        row[column.ColumnName] = Activator.CreateInstance(column.DataType);
                    else
                        row[column.ColumnName] = null; // not for 'simple' value types.
                }
            }
        }


        /// <summary>
        /// Zmiana wartości pola jeżeli się różnią od kolekcji wierszy.
        /// </summary>
        public static void SetValueIfNew(this IEnumerable<DataRow> rows, object value, string columnName)
        {
            foreach (var dr in rows)
                dr.SetValueIfNew(value, columnName);
        }
        #endregion

        /// <summary>
        /// Konwersja zawartości wiersza do String
        /// </summary>
        public static string ConvertToString(this DataRow dr)
        {
            string result = string.Empty;
            foreach (DataColumn column in dr.Table.Columns)
                result += string.Format(", {0}: {1}", column.ColumnName, dr[column]);
            return result;
        }
    }
}
