using Valsabex.Utils.Data.Abstractions.TypedDataSets;
using System.Data;

namespace Valsabex.Utils.Data.TypedDataSets
{
    /// <summary>
    /// Provides extension methods for <see cref="DataTableCollection"/>. Designed to work with generic typed datatables inheriting from <see cref="TypedDataTable"/>.
    /// </summary>
    public static class DataTableCollectionExtensions
    {
        /// <summary>
        /// Gets the <typeparamref name="TTable"/> from collection's <see cref="TypedDataTableAttribute"/> <see cref="TableNameAttribute.TableName"/>.
        /// </summary>
        public static TTable Get<TTable>(this DataTableCollection collection)
            where TTable : TypedDataTable
        {
            // The indexer resolves by the name the row type declares, not by the class, so a table
            // registered under another name with the same type is not found, and the cast throws
            // when the found table is not a TTable.
            return (TTable)collection[TableNameProvider.GetTableName<TTable>()];
        }
    }
}
