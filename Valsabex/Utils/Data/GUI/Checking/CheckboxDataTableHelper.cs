/*
 * Prepares DataTables for checkbox selection lists. A copy of the source table gets a Boolean
 * IsChecked column, which is preset from another table's column by matching against the copy's
 * primary key. The copy then replaces any table of the same name in the DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.GUI.Checking
{
	public static class CheckboxDataTableHelper
	{
		public const string CheckColumnName = "IsChecked";
		public const string CheckInTableNameSuffix = "$CheckIn";

		public static DataColumn AddCheckColumn(DataTable table, DataColumn selectedValues = null)
		{
			var col = table.Columns.Add(CheckColumnName, typeof(Boolean));

			foreach (DataRow r in table.Rows) {
				// A newly added column holds DBNull, so each existing row is set to false
				// explicitly.
				r[col] = false;
			}

			if (selectedValues != null) {
				// Rows.Find needs a single-column key here. With a composite key or no key, the
				// selection is ignored and all rows stay unchecked.
				if (table.PrimaryKey.Length == 1) {
					foreach (DataRow selectedRow in selectedValues.Table.Rows) {
						var row = table.Rows.Find(selectedRow[selectedValues.ColumnName]);
						if (row != null) {
							row[col] = true;
						}
					}
				}
			}

			return col;
		}

		public static DataTable PrepareCheckinTable(DataSet ds, DataTable table, DataColumn selectedValues = null)
		{
			var newTable = table.Copy();
			newTable.TableName += CheckInTableNameSuffix;
			AddCheckColumn(newTable, selectedValues);
			// Adding a second table with the same name throws, so an earlier check-in table is
			// removed first.
			if (ds.Tables.Contains(newTable.TableName)) {
				ds.Tables.Remove(newTable.TableName);
			}
			ds.Tables.Add(newTable);

			return newTable;
		}
	}
}
