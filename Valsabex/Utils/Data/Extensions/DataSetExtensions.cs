using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valsabex.Utils.Data.Extensions
{
  /// <summary>
  /// Zawiera metody rozszerzające dla interfejsu <see cref="DataSet"/>.
  /// </summary>
  public static class DataSetExtensions
  {
    /// <summary> Pobiera pierwszy <see cref="DataRow"/> spełniający przekazane kryteria.
    ///       Jeżeli wiersz taki nie istnieje, to <see langword="null"/>. </summary>
    /// <param name="pDs">Tabela danych z której pobierany jest wiersz. </param>
    /// <param name="pTableName">Tabela z której są pobierane dane.</param>
    /// <param name="pFilterExp">Wyrażenie filtrujące z jakimi będą porównywane wiersze w tabeli.</param>
    /// <param name="pSort">
    ///   Wyrażenie będące kryterium sortowania dla porównywanych wierszy.
    /// </param>
    /// <param name="pRecordStates">
    ///   Stan wierszy tabeli, po którym powinno być wykonane porównanie.
    /// </param>
    /// <returns>
    ///   Pierwszy wiersz spełniający przekazane kryteria jeżeli jeżeli takowy istnieje.
    ///   <see langword="null"/> jeżeli brak było elementów spełniających kryteria lub tabele.
    /// </returns>
    public static DataRow RowFirstOrDefault(this DataSet pDs, string pTableName, string pFilterExp = "", string pSort = "", DataViewRowState pRecordStates = DataViewRowState.CurrentRows)
    {
      // An unknown table name yields null instead of an exception; a table name that differs only
      // by case may still match, following DataTableCollection lookup rules.
      return pDs.Tables.Contains(pTableName) ? pDs.Tables[pTableName].RowFirstOrDefault(pFilterExp, pSort, pRecordStates) : null;
    }

    /// <summary> Szybko ustawiana ograniczenia encji na tryb wymuszony. </summary>
    /// <param name="ds">Kolekcja na której wykonane ma być wymuszenie.</param>
    public static void EnableConstraintsFast(this DataSet ds)
    {
      // Materialised with ToList so the same columns can be switched back after constraints are
      // turned on.
      var nonNullColumns = ds.Tables.Cast<DataTable>().SelectMany(x => x.Columns.Cast<DataColumn>()).Where(x => !x.AllowDBNull).ToList();
      foreach (var col in nonNullColumns)
        col.AllowDBNull = true;
      // Throws ConstraintException if keys or relations are violated; the columns loosened above
      // get AllowDBNull = false back all the same.
      try { ds.EnforceConstraints = true; }
      finally { foreach (var col in nonNullColumns) col.AllowDBNull = false; }
    }

    /// <summary> Szybka funkcja mergowania dwóch <see cref="DataSet"/> z wyłączeniem wymuszenia własności dla wierszy. </summary>
    /// <param name="destination">
    ///   <see cref="DataSet"/> do którego ma ić mergowany.
    /// </param>
    /// <param name="source">
    ///   <see cref="DataSet"/> mergowany do <paramref name="destination"/>.
    /// </param>
    /// <param name="preserveChanges">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool)" path=" /param[@name='preserveChanges']" />
    /// </param>
    /// <param name="missingSchemaAction">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool, MissingSchemaAction)" path=" /param[@name='missingSchemaAction']" />
    /// </param>
    public static void MergeFast(this DataSet destination, DataSet source, bool preserveChanges = false, MissingSchemaAction missingSchemaAction = MissingSchemaAction.Add)
    {
      // The previous setting is captured so that a set that never enforced constraints stays that
      // way.
      var enableConstraints = destination.EnforceConstraints;
      destination.EnforceConstraints = false;
      // If Merge throws, the previous setting is restored all the same.
      try { destination.Merge(source, preserveChanges, missingSchemaAction); }
      finally { if (enableConstraints) destination.EnableConstraintsFast(); }
    }

    /// <summary> Szybka funkcja mergowania <see cref="DataTable"/> do <see cref="DataSet"/> z ominięciem wine wierszy docelowych. </summary>
    /// <param name="destination">
    ///   <see cref="DataSet"/> do którego ma ić mergowany.
    /// </param>
    /// <param name="source">
    ///   <see cref="DataSet"/> mergowany do <paramref name="destination"/>.
    /// </param>
    /// <param name="preserveChanges">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool)" path=" /param[@name='preserveChanges']" />
    /// </param>
    /// <param name="missingSchemaAction">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool, MissingSchemaAction)" path=" /param[@name='missingSchemaAction']" />
    /// </param>
    public static void MergeFast(this DataSet destination, DataTable source, bool preserveChanges = false, MissingSchemaAction missingSchemaAction = MissingSchemaAction.Add)
    {
      // Same pattern as the DataSet overload: constraints are off during the merge and re-enabled
      // only if they were on before.
      var enableConstraints = destination.EnforceConstraints;
      destination.EnforceConstraints = false;
      try { destination.Merge(source, preserveChanges, missingSchemaAction); }
      finally { if (enableConstraints) destination.EnableConstraintsFast(); }
    }

    /// <summary> Szybka funkcja mergowania wierszy do <see cref="DataSet"/> z ominięciem wine wierszy docelowych. </summary>
    /// <param name="destination">
    ///   <see cref="DataSet"/> do którego ma ić mergowany.
    /// </param>
    /// <param name="source">
    ///   <see cref="DataSet"/> mergowany do <paramref name="destination"/>.
    /// </param>
    /// <param name="preserveChanges">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool)" path=" /param[@name='preserveChanges']" />
    /// </param>
    /// <param name="missingSchemaAction">
    ///   <inheritdoc cref="DataSet.Merge(DataSet, bool, MissingSchemaAction)" path=" /param[@name='missingSchemaAction']" />
    /// </param>
    public static void MergeFast(this DataSet destination, DataRow[] source, bool preserveChanges = false, MissingSchemaAction missingSchemaAction = MissingSchemaAction.Add)
    {
      // Same pattern as the DataSet overload, applied to a loose array of rows.
      var enableConstraints = destination.EnforceConstraints;
      destination.EnforceConstraints = false;
      try { destination.Merge(source, preserveChanges, missingSchemaAction); }
      finally { if (enableConstraints) destination.EnableConstraintsFast(); }
    }

    /// <summary> Przenosi tabelę pomiędzy 2 obiektami <see cref="DataSet"/>a.  </summary>
    /// <param name="destination">
    /// Obiekty, do którego będze przeniesiona tabela danych.
    /// </param>
    /// <param name="table">
    /// Tabela który zostanie przeniesiona do <paramref name="destination"/>.
    /// </param>
    /// <param name="replaceIfExists">
    ///   Flaga określająca czy ma zostać nadpisana istniejąca tabela danych.
    /// </param>
    public static void MoveTable(this DataSet destination, DataTable table, bool replaceIfExists = false)
    {
      // A null table is ignored rather than reported.
      if (table == null) return;
      // Usunięcie tabeli i wyczczyszczenie relacji z datasetu źródłowego, jeżeli miejsce źródłowe zostało wskazane.
      if (table.DataSet != null)
      {
        // Tworzenie listy wszystkich ograniczeń i usunięcie z wskazanej tabeli wszystkiej jej relacji i odwołań z szystkich tabel danych do niej mających dostęp.
        foreach (DataRelation item in table.DataSet.Relations.Cast<DataRelation>().Where(x => x.ChildTable == table || x.ParentTable == table).ToList())
        {
          // The child key constraint is taken before the relation is removed, since it is dropped
          // separately afterwards.
          var constraint = item.ChildKeyConstraint;
          // A table that still takes part in a relation cannot be removed from its set, so
          // relations go first.
          table.DataSet.Relations.Remove(item);
          // A relation created without constraints has no child key constraint to drop.
          constraint?.Table.Constraints.Remove(constraint);
        }
        // Usunięcie tabeli z pierwotnego datasetu.
        table.DataSet.Tables.Remove(table);
      }

      // Usunięcie tabeli z datasetu docelowego i wstawienie niezmienionej tabeli bez ograniczeń relacyjnych.
      if (replaceIfExists)
      {
        // Without replaceIfExists a name clash makes Tables.Add throw DuplicateNameException.
        var tableToDel = destination.Tables[table.TableName];
        if (tableToDel != null) destination.Tables.Remove(tableToDel);
      }
      // The table arrives with its rows and keys but without any relations it had in the source
      // set.
      destination.Tables.Add(table);
    }
  }
}
