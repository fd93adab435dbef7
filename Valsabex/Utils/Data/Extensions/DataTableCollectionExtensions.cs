using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.Extensions
{
  /// <summary>
  /// Metody rozszerzające dla <see cref="DataTableCollection"/>
  /// </summary>
  public static class DataTableCollectionExtensions
  {
    /// <summary> Przedstawia <see cref="DataTableCollection"/> jako <see cref="IEnumerable{DataTable}"/>. </summary>
    /// <param name="tableCollection">Kolekcja tabel do przedstawienia.</param>
    /// <returns>Kolekcja traktowana jako <see cref="IEnumerable{DataTable}"/> .</returns>
    public static IEnumerable<DataTable> AsEnumerable(this DataTableCollection tableCollection)
    {
      // Lazy cast; the collection is read at enumeration time, so tables added or removed before
      // that are reflected.
      return tableCollection.Cast<DataTable>();
    }
  }
}
