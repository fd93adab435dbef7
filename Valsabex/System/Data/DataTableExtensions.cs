using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Globalization;

namespace System.Data
{
    /// <summary>
    /// Defines the set of custom DataSet extension methods.
    /// </summary>
    /// <remarks>
    /// These are the DataTable extension methods.
    /// </remarks>
    internal static class DataTableExtensions
    {
        /// <summary>
        /// Returns a strong-typed System.Collections.Generic.IEnumerable for a DataTable.
        /// </summary>
        /// <param name="source">
        /// The DataTable to be converted.
        /// </param>
        /// <returns>
        /// The collection of strong-typed DataRows.
        /// </returns>
        /// <remarks>
        /// This extension method is a bridge between DataSet and LINQ query. 
        /// </remarks>
        public static EnumerableRowCollection<DataRow> AsEnumerable(this DataTable source)
        {
            DataSetUtil.CheckArgumentNull<DataTable>(source, "source");
            return new EnumerableRowCollection<DataRow>(source);
        }

        /// <summary>
        /// Copies DataRows to a DataTable.
        /// </summary>
        /// <param name="source">
        /// The collection of DataRows to be copied.
        /// </param>
        /// <returns>
        /// The DataTable.
        /// </returns>
        public static DataTable CopyToDataTable<T>(this IEnumerable<T> source) where T : DataRow
        {
            DataSetUtil.CheckArgumentNull<IEnumerable<T>>(source, "source");

            return LoadTableFromEnumerable<T>(source, null, null, null);
        }

        /// <summary>
        /// Copies DataRows into a DataTable using the specified LoadOption.
        /// </summary>
        /// <param name="source">
        /// The  collection of DataRows to be copied.
        /// </param>
        /// <param name="table">
        /// The DataTable to load the DataRows into.
        /// </param>
        /// <param name="options">
        /// An enumeration value that indicates how original values, current values, and change status are set for the DataRow. 
        /// The allowed values are LoadOption.OverwriteChanges, LoadOption.PreserveChanges, and LoadOption.Upsert.
        /// </param>
        /// <remarks> 
        /// This method copies DataRows into a given DataTable using the given LoadOption.
        /// If the source is not null and there is no data to load from, the existing data in the target table remains unchanged.
        /// If the source is null or there is no data to load from and the target is null, an exception is thrown.
        /// </remarks> 
        public static void CopyToDataTable<T>(this IEnumerable<T> source, DataTable table, LoadOption options) where T : DataRow
        {
            DataSetUtil.CheckArgumentNull<IEnumerable<T>>(source, "source");
            DataSetUtil.CheckArgumentNull<DataTable>(table, "table");

            LoadTableFromEnumerable<T>(source, table, options, null);
        }

        /// <summary>
        /// Copies DataRows into a DataTable using the specified LoadOption and the given DataReaderErrorHandler. 
        /// </summary>
        /// <param name="source">
        /// The  collection of DataRows to be copied.
        /// </param>
        /// <param name="table">
        /// The DataTable to load the DataRows into.
        /// </param>
        /// <param name="options">
        /// An enumeration value that indicates how original values, current values, and change status are set for the DataRow. 
        /// The allowed values are LoadOption.OverwriteChanges, LoadOption.PreserveChanges, and LoadOption.Upsert.
        /// </param>
        /// <param name="errorHandler">
        /// An event handler you provide, which will be called when an exception occurs within the method.
        /// </param>
        /// <remarks>
        /// This method copies DataRows into a given DataTable by using the given LoadOption and the given DataReaderErrorHandler.
        /// If the source is not null and there is no data to load from, the existing data in the target table remains unchanged.
        /// If the source is null or there is no data to load from and the target is null, an exception is thrown.
        /// If there are exceptions when copying from source, user can use the DataReaderErrorHandler to continue processing.
        /// The DataReaderErrorHandler is not called if source is null.
        /// </remarks> 
        public static void CopyToDataTable<T>(this IEnumerable<T> source, DataTable table, LoadOption options, FillErrorEventHandler errorHandler) where T : DataRow
        {
            DataSetUtil.CheckArgumentNull<IEnumerable<T>>(source, "source");
            DataSetUtil.CheckArgumentNull<DataTable>(table, "table");

            LoadTableFromEnumerable<T>(source, table, options, errorHandler);
        }

        private static DataTable LoadTableFromEnumerable<T>(IEnumerable<T> source, DataTable table, LoadOption? options, FillErrorEventHandler errorHandler) where T : DataRow
        {
            // Options are validated before the source is enumerated, so a bad LoadOption throws
            // even for an empty source.
            if (options != null)
            {
                switch (options.Value)
                {
                    case LoadOption.OverwriteChanges:
                    case LoadOption.PreserveChanges:
                    case LoadOption.Upsert:
                        break;
                    default:
                        throw DataSetUtil.InvalidLoadOption(options.Value);
                }
            }

            using (IEnumerator<T> enumerator = source.GetEnumerator())
            {
                // If no rows were returned, throw an exception.  This will allow compatibility with the DataTableReader.
                if (!enumerator.MoveNext())
                {
                    // With an existing target, an empty source returns it untouched. When a new
                    // table would be built, an empty source throws.
                    return table ?? throw DataSetUtil.InvalidOperation(SR.DataSetLinq_EmptyDataRowSource);
                }

                // Table being null indicates that target table should be created based on the source table data.
                DataRow row;
                if (table == null)
                {
                    row = enumerator.Current;
                    // Only the first row is checked for null here, because its table supplies the
                    // schema. Later null rows are skipped silently.
                    if (row == null)
                    {
                        throw DataSetUtil.InvalidOperation(SR.DataSetLinq_NullDataRow);
                    }

                    table = new DataTable
                    {
                        // Chose the user's CurrentCulture because this is the best guess at what they'd expect. If it's
                        // really important, they can always override the value themselves.
                        Locale = CultureInfo.CurrentCulture,
                    };
                    // Only column names and types are copied. Keys, constraints, expressions and
                    // AllowDBNull settings are not carried over.
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        table.Columns.Add(column.ColumnName, column.DataType);
                    }
                }

                // Flag the table as on load so that WS won't call EndEdit on these rows.
                table.BeginLoadData();
                try
                {
                    // do-while because we've already called MoveNext to see if there are any records.
                    do
                    {
                        row = enumerator.Current;

                        // If the row is null, skip it.
                        if (row != null)
                        {
                            object[] values = null;
                            try
                            {
                                switch (row.RowState)
                                {
                                    case DataRowState.Detached:
                                        if (!row.HasVersion(DataRowVersion.Proposed))
                                        {
                                            // If a DataRow is detached, but has a Proposed version, that's as strong a
                                            // signal as we can get that it's mid-edit, so change it to be added.
                                            throw DataSetUtil.InvalidOperation(SR.DataSetLinq_CannotLoadDetachedRow);
                                        }
                                        // A detached row that is mid-edit is loaded like any live
                                        // row, using its current values.
                                        goto case DataRowState.Unchanged;
                                    case DataRowState.Unchanged:
                                    case DataRowState.Added:
                                    case DataRowState.Modified:
                                        // Values go in by position, so a supplied table must have
                                        // its columns in the source's order.
                                        values = row.ItemArray;

                                        // In this overload, options should always be populated, but they may be left null from inside the LINQ query.
                                        if (options != null)
                                        {
                                            // With a LoadOption, existing rows are matched by
                                            // primary key and merged according to that option.
                                            table.LoadDataRow(values, options.Value);
                                        }
                                        else
                                        {
                                            // Without options the row is loaded as already
                                            // accepted, so it ends up Unchanged.
                                            table.LoadDataRow(values, true);

                                        }
                                        break;
                                    case DataRowState.Deleted:
                                        throw DataSetUtil.InvalidOperation(SR.DataSetLinq_CannotLoadDeletedRow);
                                    default:
                                        throw DataSetUtil.InvalidDataRowState(row.RowState);
                                }
                            }
                            catch (Exception e)
                            {
                                // Exceptions that must never be swallowed are rethrown before the
                                // handler sees them.
                                if (!DataSetUtil.IsCatchableExceptionType(e))
                                {
                                    throw;
                                }

                                // TLoadOption decides whether or not to eat to eat the exception. Default is don't eat.
                                FillErrorEventArgs args = null;

                                if (errorHandler != null)
                                {
                                    // values is still null when the failure came before ItemArray
                                    // was read, as for a deleted row.
                                    args = new FillErrorEventArgs(table, values)
                                    {
                                        Errors = e,
                                    };
                                    // The enumerator is passed as the sender.
                                    errorHandler(enumerator, args);
                                }

                                // With no handler, every error propagates.
                                if (args == null)
                                {
                                    throw;
                                }
                                // Setting Continue to true skips the failing row and carries on
                                // with the next.
                                if (!args.Continue)
                                {
                                    // If the handler swapped in a different exception, that one is
                                    // thrown instead of the original.
                                    if ((args.Errors ?? e) != e)
                                    {
                                        throw args.Errors;
                                    }
                                    throw;
                                }
                            }
                        }
                    } while (enumerator.MoveNext());
                }
                finally
                {
                    // Disable on load so that data behaves as expected again. Note that AcceptChanges won't be called on the rows inside.
                    table.EndLoadData();
                }
            }
            return table;
        }
    }
}
