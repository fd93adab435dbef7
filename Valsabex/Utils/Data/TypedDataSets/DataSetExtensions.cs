using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using Valsabex.Utils.Data.Extensions;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.TypedDataSets
{
    /// <summary>
    /// Provides extension methods for <see cref="DataSet"/>. Designed to work with generic typed datasets inheriting from <see cref="TypedDataSet"/>.
    /// </summary>
    public static class DataSetExtensions
    {
        /// <summary>
        /// For each <see cref="TypedDataTable"/> within the <paramref name="dataSet"/> adds columns obtained from the <see cref="TypedDataRowAttribute.DataRowType"/>'s <see cref="TypedDataColumnAttribute.PropertyName"/>.
        /// </summary>
        public static void AddColumnsFromTypedDataRowProperties(this TypedDataSet dataSet)
        {
            // add columns for each typeddatatable
            foreach (var dataTable in dataSet.Tables.OfType<TypedDataTable>())
                dataTable.AddColumnsFromTypedDataRowProperties();
        }

        /// <summary>
        /// Creates a deep copy of a <paramref name="source"/>.
        /// </summary>
        public static TDataSet Copy<TDataSet>(this DataSet source)
            where TDataSet : TypedDataSet, new()
        {
            // ensure empty destination
            var dataSet = new TDataSet();

            // copy dataset properties
            dataSet.DataSetName = source.DataSetName;
            // Constraints are copied before the merge, so rows merged from the source are checked
            // against the same setting the source uses.
            dataSet.EnforceConstraints = source.EnforceConstraints;
            dataSet.Locale = source.Locale;
            dataSet.CaseSensitive = source.CaseSensitive;
            dataSet.Namespace = source.Namespace;
            dataSet.Prefix = source.Prefix;
            dataSet.SchemaSerializationMode = source.SchemaSerializationMode;
            dataSet.RemotingFormat = source.RemotingFormat;

            // copy dataset extended properties
            foreach (var extendedProperty in source.ExtendedProperties)
                dataSet.ExtendedProperties.Add(((System.Collections.DictionaryEntry)extendedProperty).Key, ((System.Collections.DictionaryEntry)extendedProperty).Value);

            // ensure that dataset's tables properties will be ok
            foreach (var dataTable in dataSet.Tables.Cast<DataTable>().Where(x => source.Tables.Contains(x.TableName)))
            {
                // The destination's tables come from the typed dataset's own constructor; only
                // those whose name also exists in the source receive its settings, and source
                // tables absent here are added later by the merge.
                var sourceTable = source.Tables[dataTable.TableName];

                // copy datatable properties
                dataTable.DisplayExpression = sourceTable.DisplayExpression;
                // Table settings are set before the merge so the merged rows are compared and
                // stored under the source's locale and case rules.
                dataTable.Locale = sourceTable.Locale;
                dataTable.CaseSensitive = sourceTable.CaseSensitive;
                dataTable.Namespace = sourceTable.Namespace;
                dataTable.Prefix = sourceTable.Prefix;
                dataTable.RemotingFormat = sourceTable.RemotingFormat;
            }

            // merge source into new dataset
            dataSet.MergeFast(source, false, MissingSchemaAction.AddWithKey);

            // The merge keeps row states because preserveChanges is false and the destination
            // starts empty, so the copy carries the source's pending changes.
            return dataSet;
        }
    }
}
