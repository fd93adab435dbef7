/*
 * Extension helpers over ADO.NET DataColumn and DataSet, and over the row and table wrapper
 * interfaces. They copy a column's definition, classify columns by name, and read, copy, delete
 * and merge the DataRow, DataTable or DataSet that each IRowObject, ITableObject or IDataObject
 * exposes. The only state they keep is the fixed name list used by IsVirtual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valsabex.Utils.Data.Interfaces;

namespace Valsabex.Utils.Data.Extensions
{
	public static class DataColumnExtensions
	{
		private static string[] _systemFieldsNames = { "createdbyname", "modifiedbyname", "owneridname" };

		/// <summary>
		/// Builds a detached column with the same name, type, expression, mapping and settings.
		/// Extended properties are added one entry at a time, so the new collection holds the same
		/// value objects as the original.
		/// </summary>
		public static DataColumn Clone(this DataColumn orgColumn)
		{
			var newColumn = new DataColumn(orgColumn.ColumnName, orgColumn.DataType, orgColumn.Expression, orgColumn.ColumnMapping);
			newColumn.AllowDBNull       = orgColumn.AllowDBNull;
			newColumn.AutoIncrement     = orgColumn.AutoIncrement;
			newColumn.AutoIncrementSeed = orgColumn.AutoIncrementSeed;
			newColumn.AutoIncrementStep = orgColumn.AutoIncrementStep;
			newColumn.Caption           = orgColumn.Caption;
			newColumn.DateTimeMode      = orgColumn.DateTimeMode;
			newColumn.DefaultValue      = orgColumn.DefaultValue;
			newColumn.MaxLength         = orgColumn.MaxLength;
			newColumn.Namespace         = orgColumn.Namespace;
			newColumn.ReadOnly          = orgColumn.ReadOnly;
			newColumn.Unique            = orgColumn.Unique;

			foreach (DictionaryEntry property in orgColumn.ExtendedProperties) {
				newColumn.ExtendedProperties.Add(property.Key, property.Value);
			}

			return newColumn;
		}

		/// <summary>
		/// True when the lower-cased name starts with "v_" or equals one of _systemFieldsNames. For
		/// example, both "V_Total" and "OwnerIdName" count as virtual.
		/// </summary>
		public static bool IsVirtual(this DataColumn column)
		{
			return column.ColumnName.ToLower().StartsWith("v_") || _systemFieldsNames.Contains(column.ColumnName.ToLower());
		}
	}

	public static class DataObjectExtension
	{
		public static void Add(this DataSet ds, ITableObject table)
		{
			ds.Tables.Add(table.Table);
		}

		public static List<T> Distinct<T>(this IEnumerable<IRowObject> rows, string columnName)
		{
			var values = new List<T>();
			foreach (var row in rows) {
				// Reading the Current version of a deleted row throws, so the Original value is
				// read for deleted rows instead.
				var version = row.Row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
				var value = (T)row.Row[columnName, version];
				// The linear lookup keeps values in first-seen order and compares them with
				// default equality.
				if (!values.Contains(value)) {
					values.Add(value);
				}
			}

			return values;
		}

		/// <summary>
		/// Określenie, czy wszystkie wiersze mają taką samą wartość w kolumnie o podanej nazwie.
		/// </summary>
		public static bool IsDistinct(this IEnumerable<IRowObject> rows, string columnName)
		{
			// Counts distinct boxed values of the default row version and returns true for zero or
			// one distinct value. For example, values 3, 3, 3 give true, while 3, 4 give false.
			return  rows.Select(r => r.Row[columnName]).Distinct().ToList().Count <= 1;
		}


		/// <summary>
		/// Returns default(T) for an empty sequence. Otherwise it clones the schema of the first
		/// row's table and imports every row, with its row state, into that clone. T needs a
		/// constructor that takes a DataTable, or CreateInstance throws.
		/// </summary>
		public static T ToNewTable<T>(this IEnumerable<IRowObject> rows) where T : ITableObject, new()
		{
			var enumRows = rows as IRowObject[] ?? rows.ToArray();
			if (enumRows.Any() == false) {
				return default(T);
			}

			var clone = enumRows.First().Row.Table.Clone();
			foreach (var row in enumRows) {
				clone.ImportRow(row.Row);
			}

			return (T) Activator.CreateInstance(typeof(T), clone);
		}

		public static  T  ToTyped<T>(this DataRow row) where T : IRowObject, new()
		{
			return new T().FromRow<T>(row);
		}

		public static void Clear(this ITableObject table)
		{
			// Walks backwards because deleting an Added row removes it from the collection, which
			// would shift the later indices. Other rows stay in place, marked Deleted.
			for (var i = table.Table.Rows.Count - 1; i >= 0; i--) {
				table.Table.Rows[i].Delete();
			}
		}

		/// <summary>
		/// Sprawdziæ, czy wiersz zawiera NULL-a w kolumnie o podanej nazwie
		/// </summary>
		public static bool IsValueDbNull(this IRowObject row, string columnName)
		{
			// DBNull.Value is a singleton, so a reference comparison is enough.
			return row.Row[columnName] == DBNull.Value;
		}


		/// <summary>Oznacza wiersz jako usunięty.</summary>
		public static void Delete(this IRowObject row)
		{
			row.Row.Delete();
		}


		/// <summary>
		///     Scala DataSet tego obiektu z DataSetem podanego obiektu.
		/// </summary>
		/// <param name="ds">Obiekt, do którego scalamy dane</param>
		/// <param name="dsToMerge">Obiekt, którego dane są scalane</param>

		public static void Merge(this IDataObject ds, IDataObject dsToMerge)
		{
			ds.DataSet.Merge(dsToMerge.DataSet);
		}


		/// <summary>
		///     Perform acceptChanges.
		/// </summary>
		/// <remarks>
		///     Accept all changes made since the instance
		///     was loaded or acceptChanged was last called.
		/// </remarks>

		public static void AcceptChanges(this IDataObject ds)
		{
			ds.DataSet.AcceptChanges();
		}
	}
}
