using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Valsabex.Utils.Data.TypedDataSets
{
    /// <summary>
    /// Provides extension methods for <see cref="DataTable"/>. Designed to work with generic typed datatables inheriting from <see cref="TypedDataTable"/>.
    /// </summary>
    public static class DataTableExtensions
    {
        /// <summary>
        /// Cached per row type because reflecting over properties and attributes is costly and the
        /// result never changes for a type; the concurrent dictionary lets tables be built from
        /// several threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, List<(PropertyInfo, TypedDataColumnAttribute)>> _typedDataColumnsInfoByDataRowType = new ConcurrentDictionary<Type, List<(PropertyInfo, TypedDataColumnAttribute)>>();

        /// <summary>
        /// Adds columns to <paramref name="table"/> for each property of <see cref="TypedDataTable.DataRowType"/> marked with some <see cref="TypedDataColumnAttribute"/>. Ensures that <see cref="DataTable.PrimaryKey"/> will be well set.
        /// </summary>
        public static void AddColumnsFromTypedDataRowProperties(this TypedDataTable table)
        {
            // ensure dictionary of propertyinfo and columns (but only not existing ones)
            var properties = GetTypedDataColumnsInfo(table.DataRowType);
            // Columns already present, such as those restored from a schema or added earlier, are
            // skipped, so calling this twice adds nothing.
            foreach (var (prop, att) in properties.Where(x => !table.Columns.Contains(x.Item1.Name)))
            {
                // create column
                var column = table.Columns.Add(prop.Name);

                // set properties depending on prop type
                if (Nullable.GetUnderlyingType(prop.PropertyType) is Type underlying)
                {
                    // A nullable property maps to its underlying type, because a DataColumn cannot
                    // hold Nullable<T>; for example int? becomes an Int32 column that allows
                    // DBNull.
                    column.DataType = att.ColumnDataType ?? underlying;
                    column.AllowDBNull = att.AllowNullSpecified ? att.AllowNull : true;
                }
                else
                {
                    column.DataType = att.ColumnDataType ?? prop.PropertyType;
                    // Without an explicit setting, value types are non-nullable and reference
                    // types such as string allow DBNull.
                    column.AllowDBNull = att.AllowNullSpecified ? att.AllowNull : prop.PropertyType.IsValueType == false;
                    column.MaxLength = att.MaxLength;
                }

                // set some generic properties
                column.DefaultValue = att.DefaultValue;
                // Ascending keys count 1, 2, 3; descending keys count -1, -2, -3, so keys
                // generated on the client stay apart from positive keys assigned elsewhere.
                if (att.AutoIncrement == ColumnAutoIncrementMode.Ascending)
                {
                    column.AutoIncrement = true;
                    column.AutoIncrementSeed = 1;
                    column.AutoIncrementStep = 1;
                }
                else if (att.AutoIncrement == ColumnAutoIncrementMode.Descending)
                {
                    column.AutoIncrement = true;
                    column.AutoIncrementSeed = -1;
                    column.AutoIncrementStep = -1;
                }
            }

            // set primary key
            if (table.PrimaryKey == null || table.PrimaryKey.Any() == false)
                table.PrimaryKey = properties.Where(x => x.Item2.PrimaryKey).Select(x => table.Columns[x.Item1.Name]).ToArray();
        }

        /// <summary>
        /// Only properties carrying exactly one TypedDataColumnAttribute are returned;
        /// SingleOrDefault throws when a property has more than one.
        /// </summary>
        private static List<(PropertyInfo, TypedDataColumnAttribute)> GetTypedDataColumnsInfo(Type dataRowType)
        {
            return _typedDataColumnsInfoByDataRowType.GetOrAdd(dataRowType, (rowType) =>
            {
                // Non-public properties are included, so hidden row members can still be backed by
                // columns.
                var properties = rowType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                return properties
                    .Select(x => (x, (TypedDataColumnAttribute)x.GetCustomAttributes(typeof(TypedDataColumnAttribute)).SingleOrDefault()))
                    .Where(x => x.Item2 != null)
                    .ToList();
            }
            );
        }

        /// <summary>
        /// Creates a deep copy of a <paramref name="source"/>.
        /// </summary>
        public static TTable Copy<TTable>(this DataTable source) where TTable : DataTable, new()
        {
            // if tableType is not derived from DataTable type cant be casted any more -> return base DataTable copy
            if (typeof(TTable) == typeof(DataTable))
                return (TTable)source.Copy();

            // ensure empty destination
            var dataTable = new TTable();

            // copy datatable properties
            dataTable.DisplayExpression = source.DisplayExpression;
            // Settings are copied before the merge so that rows merge under the source's locale
            // and case rules.
            dataTable.Locale = source.Locale;
            dataTable.CaseSensitive = source.CaseSensitive;
            dataTable.Namespace = source.Namespace;
            dataTable.Prefix = source.Prefix;
            dataTable.RemotingFormat = source.RemotingFormat;

            // copy datatable extended properties
            foreach (var extendedProperty in source.ExtendedProperties)
                dataTable.ExtendedProperties.Add(((DictionaryEntry)extendedProperty).Key, ((DictionaryEntry)extendedProperty).Value);

            // Ten rows of headroom above the current count are reserved ahead of the merge; for
            // 100 source rows the capacity becomes 110.
            dataTable.MinimumCapacity = source.Rows.Count + 10;
            dataTable.Merge(source, false, MissingSchemaAction.AddWithKey);

            return dataTable;
        }

        /// <summary>
        /// Creates a copy of the structure of a <paramref name="source"/> with custom <see cref="TypedDataTable"/> as type <typeparamref name="TTable"/>.
        /// </summary>
        public static TTable Clone<TTable>(this DataTable source)
            where TTable : TypedDataTable, new()
        {
            // Clone gives an empty table with the source's schema, so the typed copy carries the
            // structure and settings without any rows.
            return source.Clone().Copy<TTable>();
        }
    }
}
