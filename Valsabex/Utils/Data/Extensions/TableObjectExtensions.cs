/*
 * Extension methods that forward ITableObject operations to its DataTable and convert between
 * wrapper types. Clone<T> and ToType build wrappers with Activator.CreateInstance, so wrapper
 * types need public constructors taking a DataTable. ToType also needs a parameterless constructor
 * to read the target schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.Extensions
{
    public static class TableObjectExtensions
    {
        public static void AcceptChanges(this Interfaces.ITableObject table)
        {
            table.Table.AcceptChanges();
        }

        /// <summary>
        /// DataTable.Clone copies only the schema, so the new wrapper starts with no rows.
        /// </summary>
        public static T Clone<T>(this T table) where T : Interfaces.ITableObject
        {
            return (T)Activator.CreateInstance(typeof(T), table.Table.Clone());
        }

        public static DataTable Clone(this Interfaces.ITableObject table)
        {
            return table.Table.Clone();
        }

        /// <summary>
        /// For a missing name the indexer returns null, and removing null throws
        /// ArgumentNullException.
        /// </summary>
        public static void ColumnRemove(this Interfaces.ITableObject table, string columnName)
        {
            table.Table.Columns.Remove(table.Table.Columns[columnName]);
        }

        public static void ColumnsRemoveVirtual(this Interfaces.ITableObject table)
        {
            // Walks backwards so that removing a column does not shift indices still to be
            // visited. The prefix test is case-insensitive, so v_Total is removed too.
            for (int i = table.Table.Columns.Count - 1; i >= 0; i--)
            {
                DataColumn dataColumn = table.Table.Columns[i];
                if (dataColumn.ColumnName.ToUpper().StartsWith("V_"))
                    table.Table.Columns.Remove(dataColumn);
            }
        }

        public static DataTable Copy(this Interfaces.ITableObject table)
        {
            return table.Table.Copy();
        }

        /// <summary>
        /// Rows.Find requires a primary key on the table; when nothing matches, default(T) is
        /// returned, which is null for reference types.
        /// </summary>
        public static T Find<T>(this Interfaces.ITableObject table, object keyValue) where T : Interfaces.IRowObject, new()
        {
            DataRow row = table.Table.Rows.Find(keyValue);
            if (row == null) { return default(T); }
            return row.ToTyped<T>();
        }

        public static void ImportRow(this Interfaces.ITableObject table, Interfaces.IRowObject rowToImport)
        {
            table.Table.ImportRow(rowToImport.Row);
        }

        public static void Merge(this Interfaces.ITableObject table, Interfaces.ITableObject tableToMerge)
        {
            table.Table.Merge(tableToMerge.Table);
        }

        public static void PrimaryKeySetNew(this Interfaces.ITableObject table, params string[] columnNames)
        {
            table.Table.PrimaryKeyReset();
            table.Table.PrimaryKeySet(columnNames);
        }

        /// <summary>
        /// An unknown column name throws midway, leaving the columns earlier in the list already
        /// changed.
        /// </summary>
        public static void SetAllowDbNull(this Interfaces.ITableObject table, bool allowDbNull, params string[] columnNames)
        {
            foreach (string column in columnNames)
            {
                table.Table.Columns[column].AllowDBNull = allowDbNull;
            }
        }

        /// <summary>
        /// Works on a copy and leaves the source untouched. For source columns Id and Name and
        /// target columns Id and Total, Name is listed for removal, and Total's name, type,
        /// nullability and expression are passed on for adding. Name matching here is
        /// case-sensitive.
        /// </summary>
        public static T ToType<T>(this Interfaces.ITableObject table) where T : Interfaces.ITableObject
        {
            DataTable dataTable = table.Copy();
            Interfaces.ITableObject typedTable = (Interfaces.ITableObject)Activator.CreateInstance(typeof(T));
            T typed = (T)Activator.CreateInstance(typeof(T), dataTable);
            List<string> typedColumns = typedTable.GetColumnNames();
            List<string> columnsToRemove = new List<string>();
            // Eliminar columnas que no existen en el tipo destino.
            foreach (DataColumn column in dataTable.Columns)
            {
                if (typedColumns.Contains(column.ColumnName) == false)
                    columnsToRemove.Add(column.ColumnName);
            }
            dataTable.ColumnsRemove(columnsToRemove.ToArray());
            // Agregar columnas nuevas.
            foreach (DataColumn column in typedTable.Table.Columns)
            {
                typed.Table.ColumnAddIfNotExist(column.ColumnName, column.DataType, column.AllowDBNull, -1, column.Expression);
            }
            return typed;
        }

        /// <summary>
        /// Names come back in the table's column order.
        /// </summary>
        private static List<string> GetColumnNames(this Interfaces.ITableObject table)
        {
            List<string> columnNames = new List<string>();
            foreach (DataColumn column in table.Table.Columns)
            {
                columnNames.Add(column.ColumnName);
            }
            return columnNames;
        }
    }
}
