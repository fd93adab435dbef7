using System;
using System.Data;

namespace Valsabex.Utils.Data.Abstractions.TypedDataSets
{
    /// <summary>
    /// Base of typed datasets whose tables are <see cref="TypedDataTable"/>s.
    /// </summary>
    public abstract class TypedDataSet : DataSet
    {
    }

    /// <summary>
    /// Base of typed datatables; the columns come from the properties of <see cref="DataRowType"/>
    /// marked with <see cref="TypedDataColumnAttribute"/>.
    /// </summary>
    public abstract class TypedDataTable : DataTable
    {
        protected TypedDataTable()
        {
        }

        protected TypedDataTable(string tableName) : base(tableName)
        {
        }

        public abstract Type DataRowType { get; }
    }

    public enum ColumnAutoIncrementMode
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// Describes the column that backs a property of a typed data row.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TypedDataColumnAttribute : Attribute
    {
        private bool _allowNull;

        /// <summary>
        /// Column type; null means the property's own type.
        /// </summary>
        public Type ColumnDataType { get; set; }

        /// <summary>
        /// True once <see cref="AllowNull"/> has been set.
        /// </summary>
        public bool AllowNullSpecified { get; private set; }

        public bool AllowNull
        {
            get => _allowNull;
            set
            {
                _allowNull = value;
                AllowNullSpecified = true;
            }
        }

        public int MaxLength { get; set; } = -1;

        public object DefaultValue { get; set; } = DBNull.Value;

        public ColumnAutoIncrementMode AutoIncrement { get; set; }

        public bool PrimaryKey { get; set; }
    }

    public static class TableNameProvider
    {
        /// <summary>
        /// The name the typed table <typeparamref name="T"/> gives itself.
        /// </summary>
        public static string GetTableName<T>() where T : DataTable
        {
            return ((DataTable)Activator.CreateInstance(typeof(T))).TableName;
        }
    }
}
