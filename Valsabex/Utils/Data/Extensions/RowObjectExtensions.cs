/*
 * Extension methods acting on the DataRow behind an IRowObject. They cover column and row-state
 * checks, reading original values, stamping audit columns, copying values, deleting rows and
 * moving a row to another table.
 */
using Valsabex.Utils.Data.Interfaces;
using System;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.Extensions
{
    public static class RowObjectExtensions
    {
        public static bool ColumnExists(this IRowObject row, string columnName)
        {
            return row.Row.Table.Columns.Contains(columnName);
        }

        /// <summary>
        /// Reads the Original version, which an Added row lacks, so the indexer throws there. Null
        /// or DBNull gives default(T); otherwise the unboxing cast must match exactly, so a stored
        /// int read as long throws.
        /// </summary>
        public static T GetOrginalValue<T>(this IRowObject row, string columnName)
        {
            object value = row.Row[columnName, DataRowVersion.Original];
            if (value == null || value == DBNull.Value)
                return default(T);
            return (T)value;
        }

        public static bool IsAdded(this IRowObject row)
        {
            return (row.Row.RowState == DataRowState.Added);
        }

        public static bool IsModified(this IRowObject row)
        {
            return (row.Row.RowState == DataRowState.Modified);
        }

        /// <summary>
        /// OwnerId, ModifiedBy and ModifiedOn are overwritten on each call, while CreatedBy and
        /// CreatedOn are filled only while they hold DBNull, so later calls keep the creation
        /// stamp. One shared timestamp makes ModifiedOn and CreatedOn equal on the call that fills
        /// both.
        /// </summary>
        public static void SetSystemFields(this IRowObject rowObject, Guid ownerId, int userId)
        {
            DateTime modifiedOn = DateTime.Now;
            SetValueIfColumnExists(rowObject, "OwnerId", ownerId);
            SetValueIfColumnExists(rowObject, "ModifiedBy", userId);
            SetValueIfColumnExists(rowObject, "ModifiedOn", modifiedOn);
            if (rowObject.ColumnExists("CreatedBy") && rowObject.Row["CreatedBy"] == DBNull.Value)
                rowObject.Row["CreatedBy"] = userId;
            if (rowObject.ColumnExists("CreatedOn") && rowObject.Row["CreatedOn"] == DBNull.Value)
                rowObject.Row["CreatedOn"] = modifiedOn;
        }

        public static void SetValueIfColumnExists(this IRowObject row, string columnName, object value)
        {
            if (row.Row.Table.Columns.Contains(columnName))
                row.Row[columnName] = value;
        }

        /// <summary>
        /// Copies values by position through ItemArray, so the destination columns must line up
        /// with the source's. The source row is removed before the copy is added, and the last row
        /// is read back because Rows.Add appends.
        /// </summary>
        public static IRowObject MoveRow<T>(this IRowObject rowObject, ITableObject destination) where T : IRowObject, new()
        {
            DataRow newRow = destination.Table.NewRow();
            newRow.ItemArray = rowObject.Row.ItemArray;
            rowObject.Row.Table.Rows.Remove(rowObject.Row);
            destination.Table.Rows.Add(newRow);
            return destination.Table.Rows[destination.Table.Rows.Count - 1].ToTyped<T>();
        }

        public static void DeleteRows(this System.Collections.Generic.IEnumerable<IRowObject> rows)
        {
            foreach (IRowObject row in rows)
            {
                row.Row.Delete();
            }
        }

        public static void FillFrom(this IRowObject row, IRowObject source)
        {
            if (source != null)
            {
                foreach (DataColumn column in row.Row.Table.Columns)
                {
                    if (source.ColumnExists(column.ColumnName))
                        row.Row[column.ColumnName] = source.Row[column.ColumnName];
                }
            }
        }

        /// <summary>
        /// Each named column must exist in both rows or the indexer throws; a null source changes
        /// nothing.
        /// </summary>
        public static void FillFrom(this IRowObject row, IRowObject source, params string[] columns)
        {
            if (source != null)
            {
                foreach (string column in columns)
                {
                    row.Row[column] = source.Row[column];
                }
            }
        }
    }
}
