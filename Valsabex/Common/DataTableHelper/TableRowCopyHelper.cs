/*
 * Copies field values between DataRows of two tables through a column map built once by the
 * constructors. CreateMap pairs each source column with the destination column of the same name
 * or, failing that, with one named TableName.ColumnName, and leaves unmatched columns out.
 * CopySave then assigns every mapped value, for any number of row pairs.
 */
using System.Collections.Generic;
using System.Data;

namespace Valsabex.Common.DataTableHelper
{
    public class TableRowCopyHelper
    {
        private readonly Dictionary<DataColumn, DataColumn> _columnMappings = new Dictionary<DataColumn, DataColumn>();

        public TableRowCopyHelper(DataTable sourceDataTable, DataTable destinationDataTable)
        { 
            CreateMap(sourceDataTable.Columns, destinationDataTable.Columns);
        }
        public TableRowCopyHelper(DataColumnCollection sourceColumns, DataColumnCollection destinationColumns)
        {
            CreateMap(sourceColumns, destinationColumns);
        }

        private void CreateMap(DataColumnCollection sourceColumns, DataColumnCollection destinationColumns)
        {
            foreach (DataColumn sourceColumn in sourceColumns)
            {
                DataColumn destinationColumn = destinationColumns[sourceColumn.ColumnName];
                if (destinationColumn != null) _columnMappings.Add(sourceColumn, destinationColumn);
                else
                {
                    destinationColumn = destinationColumns[sourceColumn.Table.TableName + "." + sourceColumn.ColumnName];
                    if (destinationColumn != null) _columnMappings.Add(sourceColumn, destinationColumn);
                }
            }
        }

        public void CopySave(DataRow sourceRow, DataRow destinationRow)
        {
            foreach (KeyValuePair<DataColumn, DataColumn> mapping in _columnMappings)
            {
                // Rows are indexed by the mapped DataColumn objects, so both rows must belong to
                // the tables the map was built from.
                destinationRow[mapping.Value] = sourceRow[mapping.Key];
            }
        }
    }
}
