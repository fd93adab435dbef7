using System.Data;

namespace Valsabex.Utils.Data.Interfaces
{
    /// <summary>
    /// Typed wrapper of a single <see cref="DataRow"/>.
    /// </summary>
    public interface IRowObject
    {
        DataRow Row { get; }

        /// <summary>
        /// Wraps <paramref name="row"/> in a new wrapper of type <typeparamref name="T"/>.
        /// </summary>
        T FromRow<T>(DataRow row) where T : IRowObject, new();
    }

    /// <summary>
    /// Typed wrapper of a <see cref="DataTable"/>.
    /// </summary>
    public interface ITableObject
    {
        DataTable Table { get; }
    }

    /// <summary>
    /// Typed wrapper of a <see cref="System.Data.DataSet"/>.
    /// </summary>
    public interface IDataObject
    {
        DataSet DataSet { get; }
    }
}
