using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Valsabex.Utils.Extensions;

namespace Valsabex.Utils.Data.Extensions
{
  /// <summary> Zawiera metody rozszerzające dla interfejsu <see cref="DataRow"/>. </summary>
  public static class DataRowExtensions
  {
    /// <summary> Dodaje wiersz do tabeli, jeżeli jego status jest ustawiony na Detached. </summary>
    /// <param name="row">     Wiersz który będzie doadwny. </param>
    /// <param name="table">   Tabela do której będzie dodany <paramref name="row"/>. </param>
    public static void AddIfDeteached(this DataRow row, DataTable table)
    {
      // A row already in this or any other table is skipped, so calling this twice never adds the
      // same row again; a Detached row that breaks a constraint of the table makes Add throw.
      if (row.RowState == DataRowState.Detached)
        table.Rows.Add(row);
    }

    /// <summary> Pobiera wszystkie kolumny wiersza, które zostały zmienione. </summary>
    /// <param name="row">   Wiersz z którego będą pobierane zmienione kolumny. </param>
    /// <returns> Zmienione kolumny, lub puste, jeżeli wiersz nie został zmieniony. </returns>
    public static IEnumerable<DataColumn> GetChangedColumns(this DataRow row)
    {
      // Deleted rows have no current version and Detached rows have no original version, so
      // reading either would throw; they report no changed columns instead.
      if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Detached)
        return new List<DataColumn>();
      else if (row.RowState == DataRowState.Added)
        return row.Table.Columns.Cast<DataColumn>().ToList();
      else
        return row.Table.Columns.Cast<DataColumn>().Where(c => !row[c].Equals(row[c, DataRowVersion.Original])).ToList();
    }

    /// <summary> Pobiera wartość kolumny z pierwszej kolumny, która występuje w wierszu. </summary>
    /// <typeparam name="T">  Typ zwracanej zmiennej. </typeparam>
    /// <param name="row">    Wiersz zawierający wartość kolumny. </param>
    /// <param name="columns">Spis kolumn do przeszukania. </param>
    /// <returns> Wartość pierwszej kolumny z listy <paramref name="columns"/> występującej w wierszu
    /// lub wartość <see langword="default"/(<typeparamref name="T"/> )</returns>
    public static T GetValueSafeFromAlternativeColumn<T>(this DataRow row, string[] columns) => row is null ? default : GetValueSaveFromAlternativeColumn(row, columns, default(T));

    /// <summary> Pobiera wartość kolumny z <see cref="DataRow"/>, która może być wartością <see langword="DBNull"/>. </summary>
    /// <remarks> Metoda ta pozwala bezpiecznie pobrac wartość w sytuacji gdy w typie <see cref="DataRow"/> musi
    /// zostać stosowana przez programistę operacja na wartości kolumny typu <see last-param="default"/>. Kolejna taka
    /// operacja pozwala pobrać wartość kolumny z wiersza danych i zwraca domyślną wartość dla typu <see last-param="T"/>,
    /// gdy ta kw kategoriach języka C# jest wartością <b><see langword="null"/></b>. </remarks>
    /// <typeparam name="T">           Typ zwracanej zmiennej. </typeparam>
    /// <param name="row">             Wiersz zawierający kolumnę. </param>
    /// <param name="columns">         Spis kolumn z której zostanie pobrania pierwsza <see langword="DBNull"/>. </param>
    /// <param name="defaultValue">    Wartość domyślna jeżeli <see cref="DataRow"/> był nullem lub zwarcana wartość kolumny
    /// jest <see langword="DBNull"/>. </param>
    /// <returns> Wartość pierwszej kolumny z listy <paramref name="columns"/> występującej w wierszu
    /// lub wartość <see langword="default"/(<typeparamref name="T"/> )</returns>
    public static T GetValueSaveFromAlternativeColumn<T>(this DataRow row, string[] columns, T defaultValue)
    {
      // An empty or null column list returns the caller's default without touching the row.
      if (row is null || columns is null || columns.Count() == 0) return defaultValue;
      // Stays default(T), not defaultValue, until the loop assigns it; the loop always runs at
      // least once here.
      T value = default(T);
      foreach (var column in columns)
      {
        // Missing columns and DBNull cells both come back as defaultValue, so they are skipped the
        // same way.
        value = row.GetValueSafe(column, defaultValue);
        // Stops at the first column whose value differs from defaultValue; if none does, the last
        // column's value is returned, which equals defaultValue. A real cell value equal to
        // defaultValue, such as 0 with default 0, is treated as absent.
        if (!(value is null) && !value.Equals(defaultValue)) break;
      }
      return value;
    }


    /// <summary> Pobiera wartość kolumny z <see cref="DataRow"/>, która może być wartością <see langword="DBNull"/>. </summary>
    /// <remarks> Metoda ta pozwala bezpiecznie pobrac wartość w sytuacji gdy w typie <see cref="DataRow"/> musi
    /// zostać stosowana przez programistę operacja na wartości kolumny typu <see last-param="default"/>. Kolejna taka
    /// operacja pozwala pobrać wartość kolumny z wiersza danych i zwraca domyślną wartość dla typu <see last-param="T"/>,
    /// gdy ta kw kategoriach języka C# jest wartością <b><see langword="null"/></b>. </remarks>
    /// <typeparam name="T">           Typ zwracanej zmiennej. </typeparam>
    /// <param name="row">             Wiersz zawierający kolumnę. </param>
    /// <param name="columnName">      Nazwa kolumny z której ma zostac pobrana wartość. </param>
    /// <returns> Wartość pobrana z <paramref name="row"/>. </returns>
    public static T GetValueSafe<T>(this DataRow row, string columnName)
    {
      // Throws NullReferenceException for a null row or a row with no table; only a missing column
      // is handled here.
      if (!row.Table.Columns.Contains(columnName)) return default;
      return row.CastNull<T>(columnName);
    }

    /// <summary> Pobiera wartość kolumny z <see cref="DataRow"/>, która może być wartością <see langword="DBNull"/>. </summary>
    /// <remarks> Metoda ta pozwala bezpiecznie pobrac wartość w sytuacji gdy w typie <see cref="DataRow"/> musi
    /// zostać stosowana przez programistę operacja na wartości kolumny typu <see last-param="default"/>. Kolejna taka
    /// operacja pozwala pobrać wartość kolumny z wiersza danych i zwraca domyślną wartość dla typu <see last-param="T"/>,
    /// gdy ta kw kategoriach języka C# jest wartością <b><see langword="null"/></b>. </remarks>
    /// <typeparam name="T">           Typ zwracanej zmiennej. </typeparam>
    /// <param name="row">             Wiersz zawierający kolumnę. </param>
    /// <param name="columnName">      Nazwa kolumny z której ma zostac pobrana wartość. </param>
    /// <param name="defaultValue">    Wartość domyślna jeżeli <see cref="DataRow"/> był nullem lub zwarcana wartość kolumny
    /// jest <see langword="DBNull"/>. </param>
    /// <returns> Wartość pobrana z <paramref name="row"/>. </returns>
    public static T GetValueSafe<T>(this DataRow row, string columnName, T defaultValue)
    {
      // Same as the overload above, but a missing column yields the caller's defaultValue instead
      // of default(T).
      if (!row.Table.Columns.Contains(columnName)) return defaultValue;
      return row.CastNull<T>(columnName, defaultValue);
    }

    /// <summary> Konwertuje wartość kolumny <see cref="DataRow"/> na podany typ. </summary>
    /// <typeparam name="T">
    ///   Określa typ dla konwersji.
    /// </typeparam>
    /// <param name="row">
    ///   Wiersz z którego wartość będzie traktowana jako wejściowa w konwersji.
    /// </param>
    /// <param name="columnName">
    ///   Określa kolumnę dla której wartość będzie konwertowana.
    /// </param>
    /// <param name="valueIfNull">     Wartość zwracana, gdy wartość będąca źródłem konwersji jest nullem, lub
    /// wartością <see langword="DBNull"/>. </param>
    /// <returns> Wartość przekonwertowana na typ <typeparamref name="T"/>, lub <b><paramref name="valueIfNull"/></b>. </returns>
    public static T CastNull<T>(this DataRow row, string columnName, object valueIfNull = null)
    {
      // Throws for an unknown column name, and reading a Deleted row throws because it has no
      // current version.
      return row[columnName].ToTypeNull<T>(valueIfNull);
    }

    /// <summary> Ustawia wartość zmiennej i jeżeli żądana jest ochrona przed zmianą local readonly, to ta jest ustawiana. </summary>
    /// <param name="row">       Wiersz w którym ma być nadpisana wartość. </param>
    /// <param name="columnName">Nazwa kolumny w której ma być nadpisana wartość. </param>
    /// <param name="value">     Wartość, która ma być wpisana do komórki <paramref name="row"/>[<paramref name="columnName"/>]. </param>
    /// <param name="readOnly">  Flaga readonly na dodawanej kolumnie. </param>
    public static void CellSetValueSafe(this DataRow row, string columnName, object value, bool readOnly)
    {
      // Silently does nothing when the column is missing, so a misspelled name is not reported.
      if (row.Table.Columns.Contains(columnName))
      {
        row[columnName] = value;
        // The value is written before the flag is set, otherwise this write would itself be
        // rejected; once set, later writes to the column fail in every row of the table.
        if (readOnly) row.Table.Columns[columnName].ReadOnly = true;
      }
    }

    /// <summary> Porównuje dwa <see cref="DataRow"/> i przy pierwszej znalezionej różnicy zwraca <see langword="false"/>. </summary>
    /// <param name="row">            <see cref="DataRow"/> podstawowy. </param>
    /// <param name="secondRow">      <see cref="DataRow"/> po którym ma przejść iteracja. </param>
    /// <param name="excludedColumns"> Kolumny które mają zostać zignorowane w testach porównczych. </param>
    /// <returns> Charakterystyka pozytywna w sytuacji gdy nie wykryto różnic we wskazanych iterowanych kolumnach. </returns>
    public static bool CompareTo(this DataRow row, DataRow secondRow, params string[] excludedColumns)
    {
      // Iterates the first row's columns only; a column absent from secondRow throws, and extra
      // columns in secondRow are ignored.
      foreach (DataColumn column in row.Table.Columns)
      {
        // Boxed object.Equals: DBNull equals DBNull, but values of different CLR types such as int
        // and long never match. Exclusion is case sensitive.
        if (!excludedColumns.Contains(column.ColumnName) && !row[column.ColumnName].Equals(secondRow[column.ColumnName])) { return false; }
      }
      return true;
    }

    /// <summary> Kopiuje wartości komórek <see cref="DataRow"/> z tabeli źródłowej do obecnego wiersza. </summary>
    /// <param name="row">           Wiersz do którego mają trafić skopiowane wartości. </param>
    /// <param name="source">        Wiersz ze źródłowymi wartościami komórek. </param>
    /// <param name="columnNames">   Lista kolumn które mają zostać skopiowane. </param>
    public static void CopyValuesFrom(this DataRow row, DataRow source, params string[] columnNames)
    {
      // With explicit names every one must exist in both rows or the indexer throws; with none
      // given only columns present in both tables are copied.
      if (columnNames.Any())
      {
        foreach (var column in columnNames)
          row[column] = source[column];
      }
      else
      {
        // Name lookup in the source table is case insensitive unless the table's CaseSensitive is
        // set.
        foreach (string name in row.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName))
        {
          if (source.Table.Columns.Contains(name))
            row[name] = source[name];
        }
      }
    }

    /// <summary> Pobiera wartości charakterystyczne dla wierszy danych, ale bez duplikatów. </summary>
    /// <remarks> Metoda ta działa na głównie z danymi typu listowego. </remarks>
    /// <typeparam name="T">
    ///   Określa typ pola, dla którego będzie iterowane pobieranie danych.
    /// </typeparam>
    /// <param name="rows">
    ///   Wiersze danych.
    /// </param>
    /// <param name="columnName">
    ///   Kolumna z której będą pobierane dane.
    /// </param>
    /// <return>
    ///   Zwraca unikatowe wartości dla pola i typu danych.
    /// </return>
    public static List<T> Distinct<T>(this ICollection<DataRowView> rows, string columnName)
    {
      var list = new List<T>();
      foreach (DataRowView row in rows)
      {
        // A direct unboxing cast: DBNull or a value of another CLR type throws
        // InvalidCastException, so T must match the column type exactly.
        var value = (T)row[columnName];
        // List.Contains makes this O(n²) over the rows; first occurrence order is kept.
        if (!list.Contains(value)) list.Add(value);
      }
      return list;
    }

    /// <summary> Pobiera wszystkie wartości musące być obecnymi w tabeli po aplikowaniu zmian. </summary>
    /// <remarks> Metoda pobiera wartości bieżące i po zmianach zapisujac je w tym samym zbiorze. </remarks>
    /// <typeparam name="T"> Określa typ pola, dla którego będzie iterowane pobieranie danych. </typeparam>
    /// <param name="rows">Wiersze danych. </param>
    /// <param name="columnName">Kolumna z której będą pobierane dane. </param>
    /// <returns>Zwraca unikatowe wartości dla pola i typu danych. </returns>
    public static List<T> DistinctWithDeleted<T>(this IEnumerable<DataRow> rows, string columnName)
    {
      // Distinct uses the default equality comparer for T and keeps first occurrence order.
      return ListGetWithDeleted<T>(rows, columnName).Distinct().ToList();
    }

    /// <summary> Zwraca <see cref="DataRow"/> które mają zmieniony stan. </summary>
    /// <param name="rows">Wiersze, z których będą wybrane te, które maja nowy stan. </param>
    /// <returns> Wiersze z nowym stanem. </returns>
    public static DataRow[] GetChanged(this IEnumerable<DataRow> rows)
    {
      // Deleted and Detached rows are included too, since only Unchanged is filtered out.
      return rows.Where(x => x.RowState != DataRowState.Unchanged).ToArray<DataRow>();
    }

    /// <summary> Pobiera typ kolumny z <see cref="DataRow"/>. </summary>
    /// <param name="row">           <see cref="DataRow"/>, z którego pochodzi kolumna. </param>
    /// <param name="columnName">    Nazwa kolumny w <see cref="DataRow"/>, którego typ będzie pobrany. </param>
    /// <returns> Typ wskazanej kolumny lub <see lanword="null"/>. </returns>
    public static System.Type GetColumnTypeSafe(this DataRow row, string columnName) => row.Table.GetColumnTypeSafe(columnName);

    /// <summary> Pobiera wartości charakterystyczne dla wierszy danych. </summary>
    /// <remarks> Metoda ta działa na głównie z danymi typu listowego. </remarks>
    /// <typeparam name="T"> Określa typ pola, dla którego będzie iterowane pobieranie danych. </typeparam>
    /// <param name="rows">Wiersze danych. </param>
    /// <param name="columnName">Kolumna z której będą pobierane dane. </param>
    /// <returns> Lista indywidualnych wartości. </returns>
    public static List<T> ListGetWithDeleted<T>(this IEnumerable<DataRow> rows, string columnName)
    {
      var list = new List<T>();
      foreach (DataRow row in rows)
      {
        // Deleted rows are read from their original version because their current version no
        // longer exists; the cast throws for DBNull or a mismatched type.
        var value = (T)row[columnName, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current];
        list.Add(value);
      }
      return list;
    }

    /// <summary> Ustawia wartość wiersza w kolumnie, która musi istnieć. </summary>
    /// <param name="row">
    ///   Wiersz w którym ma być ustawiana wartość.
    /// </param>
    /// <param name="value">
    ///   Wartość wstawiana do kolumny.
    /// </param>
    /// <param name="columnName">
    ///   Nazwa kolumny w której będzie wstawiona wartość.
    /// </param>
    public static void SetValueIfColumnExists(this DataRow row, object value, string columnName)
    {
      // Jeżeli kolumna istnieje, to zapisywana jest jej wartość.
      if (row.Table.Columns.Contains(columnName))
      {
        // Fails if the column is read only or the value cannot be converted to the column type.
        row[columnName] = value;
      }
    }

    /// <summary> Ustawia wartość w kolumnie, tymczasowo zdejmując z niej flagę readonly. </summary>
    /// <param name="row">       Wiersz w którym ma być ustawiona wartość. </param>
    /// <param name="columnName">Nazwa kolumny w której ma być ustawiona wartość. </param>
    /// <param name="value">     Wartość wstawiana do kolumny. </param>
    public static void SetValueOnReadOnly(this DataRow row, string columnName, object value)
    {
      // Throws NullReferenceException when the column does not exist.
      var isReadOnly = row.Table.Columns[columnName].ReadOnly;
      // The flag is restored also when the assignment throws.
      if (isReadOnly) row.Table.Columns[columnName].ReadOnly = false;
      try { row[columnName] = value; }
      finally { if (isReadOnly) row.Table.Columns[columnName].ReadOnly = true; }
    }

    /// <summary> Wykonuje edycję wiersza w bloku BeginEdit/EndEdit, a w razie błędu ją anuluje. </summary>
    /// <param name="row">       Wiersz, który ma być edytowany. </param>
    /// <param name="editAction">Akcja wykonująca edycję. </param>
    public static void BeginEdit(this DataRow row, Action editAction)
    {
      // BeginEdit is inside the try so that a failure in it also reaches CancelEdit.
      try
      {
        row.BeginEdit();
        editAction();
        // Constraint checks run at EndEdit, so a violation here is also caught and the edit
        // cancelled.
        row.EndEdit();
      }
      catch
      {
        row.CancelEdit();
        // Rethrows with the original stack trace after the row is returned to its state before the
        // edit.
        throw;
      }
    }
  }
}
