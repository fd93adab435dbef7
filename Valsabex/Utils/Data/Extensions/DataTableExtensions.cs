using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

using Valsabex.Utils.Data.Models;
using Valsabex.Utils.Extensions;

namespace Valsabex.Utils.Data.Extensions
{
  /// <summary> Zawiera metody rozszerzające dla <see cref="DataTable"/>. </summary>
  public static class DataTableExtensions
  {
    #region Definitions
    /// <summary>
    /// Pola systemowe.
    /// </summary>
    public readonly static string[] SystemFields = new string[] { "CreatedOn", "ModifiedOn", "CreatedBy", "ModifiedBy", "OwnerId" };
    #endregion Definitions
    #region Columns
    /// <summary> Dodaje kolumnę do <see cref="DataTable"/>. </summary>
    /// <param name="table">Tabela, do której ma zostać dodana kolumna.</param>
    /// <param name="columnName">Nazwa dodawanej kolumny.</param>
    /// <param name="type">Typ dodawanych danych. Ustawiony na <see langword="null"/> stanowi typ <see cref="string"/>.</param>
    /// <param name="allowNull">Flaga określająca czy wstawione dane mogą przyjmować wartości <see langword="null"/>.</param>
    /// <param name="maxLength">
    ///   Maksymalna dopuszczalna długość danych dodawanych do kolumny. Wartości 0 lub ujemne oznaczają brak ograniczenia.
    /// </param>
    /// <param name="expression">Definicja wyrażenia, które zostanie wykonane w kolumnie.</param>
    /// <returns> Dodana kolumna. </returns>
    public static DataColumn ColumnAdd(this DataTable table, string columnName, Type type, bool allowNull = true, int maxLength = -1, string expression = "")
    {
      // A null type throws ArgumentNullException (no string default is applied); a name already
      // present throws DuplicateNameException.
      var column = table.Columns.Add(columnName, type);
      // Negative values, including the default -1, mean no length limit.
      column.MaxLength = maxLength;
      // Setting an expression makes the column read only and computed; an empty string leaves it
      // normal.
      column.Expression = expression;
      column.AllowDBNull = allowNull;
      return column;
    }

    /// <summary> Dodaje kolumnę do <see cref="DataTable"/>. </summary>
    /// <param name="table">Tabela, do której ma zostać dodana kolumna.</param>
    /// <param name="columnName">Nazwa dodawanej kolumny.</param>
    /// <param name="type">Typ dodawanych danych. Ustawiony na <see langword="null"/> stanowi typ <see cref="string"/>.</param>
    /// <param name="allowNull">Flaga określająca czy wstawione dane mogą przyjmować wartości <see langword="null"/>.</param>
    /// <param name="maxLength">
    ///   Maksymalna dopuszczalna długość danych dodawanych do kolumny. Wartości 0 lub ujemne oznaczają brak ograniczenia.
    /// </param>
    /// <param name="expression">Definicja wyrażenia, które zostanie wykonane w kolumnie.</param>
    /// <param name="caption">Opis kolumny.</param>
    /// <param name="extProperties">Lista dodatkowych właściwości.</param>
    /// <returns> Dodana kolumna. </returns>
    public static DataColumn ColumnAdd(this DataTable table, string columnName, Type type, bool allowNull = true, int maxLength = -1, string expression = "", string caption = "", params KeyValuePair<string, object>[] extProperties)
    {
      // Same setup as the shorter overload, with caption and extended properties added.
      var column = table.Columns.Add(columnName, type);
      column.MaxLength = maxLength;
      column.Expression = expression;
      column.AllowDBNull = allowNull;
      // An empty caption means the column shows its name as caption.
      column.Caption = caption;
      if (extProperties != null)
      {
        foreach (var ext in extProperties)
        {
          // A duplicate key in extProperties throws, leaving the column already added to the
          // table.
          column.ExtendedProperties.Add(ext.Key, ext.Value);
        }
      }
      return column;
    }

    /// <summary> Wstawia kolumnę do tabeli danych z wartością domyślną. </summary>
    /// <param name="table">Tabela, do której ma zostać dodana kolumna.</param>
    /// <param name="columnName">Nazwa dodawanej kolumny.</param>
    /// <param name="type">Typ dodawanych danych. Ustawiony na <see langword="null"/> stanowi typ <see cref="string"/>.</param>
    /// <param name="defaultValue">Wartość domyślna, wpisywana do kolumny nowym wierszom.</param>
    /// <param name="allowNull">Flaga określająca czy wstawione dane mogą przyjmować wartości <see langword="null"/>.</param>
    /// <param name="maxLength">
    ///   Maksymalna dopuszczalna długość danych dodawanych do kolumny. Wartości 0 lub ujemne oznaczają brak ograniczenia.
    /// </param>
    /// <param name="expression">Definicja wyrażenia, które zostanie wykonane w kolumnie.</param>
    /// <returns> Dodana kolumna. </returns>
    public static DataColumn ColumnAddWithDefault(this DataTable table, string columnName, Type type, object defaultValue, bool allowNull = true, int maxLength = -1, string expression = "")
    {
      // Returns null when the column exists, without changing its type or default.
      if (!table.Columns.Contains(columnName))
      {
        var column = new DataColumn(columnName, type);
        // DefaultValue only applies to rows created later, so existing rows are filled explicitly
        // below.
        column.DefaultValue = defaultValue;
        column.MaxLength = maxLength;
        column.Expression = expression;
        table.Columns.Add(column);
        // The column is added before the fill so the rows have the cell; only current rows are
        // set, Deleted ones are skipped.
        table.SetValue(defaultValue, columnName);
        // AllowDBNull is set last so that existing rows already hold the default when a non-null
        // rule is applied.
        column.AllowDBNull = allowNull;
        return column;
      }
      return null;
    }

    /// <summary> Wstawia kolumnę z wartościami do tabeli danych kolumny o ile nie istnieje już kolumna o takiej nazwie. </summary>
    /// <param name="table">Tabela, do której ma zostać dodana kolumna.</param>
    /// <param name="columnName">Nazwa dodawanej kolumny.</param>
    /// <param name="type">Typ dodawanych danych. Ustawiony na <see langword="null"/> stanowi typ <see cref="string"/>.</param>
    /// <param name="allowNull">Flaga określająca czy wstawione dane mogą przyjmować wartości <see langword="null"/>.</param>
    /// <param name="maxLength">
    ///   Maksymalna dopuszczalna długość danych dodawanych do kolumny. Wartości 0 lub ujemne oznaczają brak ograniczenia.
    /// </param>
    /// <param name="expression">Definicja wyrażenia, które zostanie wykonane w kolumnie.</param>
    /// <returns> Dodana kolumna lub <see langword="null"/>, jeżeli nie dodano nic. </returns>
    public static DataColumn ColumnAddIfNotExist(this DataTable table, string columnName, Type type, bool allowNull = true, int maxLength = -1, string expression = "")
    {
      // Existing columns are left as they are, even with a different type.
      if (!table.Columns.Contains(columnName))
        return table.ColumnAdd(columnName, type, allowNull, maxLength, expression);
      return null;
    }

    /// <summary> Grupowo ustawia flagę only read na podanej w parametrze kolekcji nazw kolumn, pod warunkiem, że takie istnieją. </summary>
    /// <param name="table">           Tabela zawierająca wskazane kolumny. </param>
    /// <param name="isReadonly">      Wskazuje, czy kolumny powinny być tylko do odczytu. </param>
    /// <param name="columnName">      Nazwy kolumn dla których ma zastać ustawiona flaga ro. </param>
    public static void ColumnReadOnlyIfExists(this DataTable table, bool isReadonly, params string[] columnName)
    {
      foreach (var oneCol in columnName)
      {
        // Unknown names are skipped without an error.
        if (table.Columns.Contains(oneCol))
        {
          table.Columns[oneCol].ReadOnly = isReadonly;
        }
      }
    }

    /// <summary> Zwraca wartość pierwszego znalezionego wiersza tabeli lub <see lanword="null" />. </summary>
    /// <param name="table">Tabela w której będzie zostanie zlokalizowana wartość.</param>
    /// <param name="columnName">Kolumna z której zostanie zwrócona wartość pierwszego wiersza tabeli.</param>
    /// <param name="filterExpression">Wyrażenie filtrujące tabelę danych.</param>
    /// <returns>Wartość pierwszego wiersza danych.</returns>
    public static object FirstValueOrDefault(this DataTable table, string columnName, string filterExpression = "")
    {
      // A null table yields null; a filter that matches nothing also yields null.
      DataRow row = table?.RowFirstOrDefault(filterExpression);
      // Throws for an unknown column when a row was found.
      return row?[columnName];
    }

    /// <summary> Usuwa daną kolumnę z <see cref="DataTable" />, jeżeli takowa istnieje. </summary>
    /// <param name="table">   Tabela zawierająca kolumnę które mają absolutnie zostać usunięte. </param>
    /// <param name="columnNames">   Kolejne kolumny, które mają zostać usunięte jeżeli istnieją. </param>
    public static void ColumnsRemove(this DataTable table, params string[] columnNames)
    {
      foreach (var col in columnNames)
      {
        // Expressions are cleared first because a column used by another computed column cannot be
        // removed while the expression refers to it.
        if (table.Columns.Contains(col)) { table.Columns[col].Expression = default; } // Kolumny wyliczeniowe trzeba usunąć przed właściwymi.
      }
      foreach (var col in columnNames)
      {
        // Remove by name does not check existence here, so an unknown name throws
        // ArgumentException.
        table.Columns.Remove(col);
      }
    }

    /// <summary> Usuwa wszystkie kolumny z <see cref="DataTable" />, poza wskazanymi. </summary>
    /// <param name="table">   Tabela, ze wskazanych kolumn które mają absolutnie zostać usunięte. </param>
    /// <param name="isCaseSensitive">Flaga definiująca czy nazwy wskazanych kolumn muszą pasować wielkością znaków.
    ///                               Domyślnie <see langword="true"/>.</param>
    /// <param name="columnNames">   Kolejne kolumny, które mają pozostać w tabeli danych.
    ///                               Parametr jest typu <see cref="IList{T}"/>, aby uniknąć wywołania nieskończonej pętli.</param>
    public static void ColumnsRemoveBeside(this DataTable table, bool isCaseSensitive = true, params IList<string> columnNames)
    {
      // The capacity is only a starting size; the list grows as needed.
      List<DataColumn> toDelete = new List<DataColumn>(columnNames.Count);
      foreach (DataColumn column in table.Columns)
      {
        // The case-insensitive branch uses ToUpper with the current culture, so results for some
        // letters depend on the thread culture.
        if (isCaseSensitive ? !columnNames.Contains(column.ColumnName) : !columnNames.Any(x => x.ToUpper().Equals(column.ColumnName.ToUpper())))
        {
          // Cleared on every removed column before any removal, so remaining expressions referring
          // to them do not block it.
          column.Expression = null; // Kolumny wyliczeniowe trzeba usunąć przed właściwymi.
          toDelete.Add(column);
        }
      }
      // Removal is done after the scan because the column collection cannot change while it is
      // being enumerated.
      foreach (var col in toDelete)
      {
        table.Columns.Remove(col);
      }
    }

    /// <summary> Usuwa daną kolumnę z <see cref="DataTable" />, jeżeli takowa istnieje. </summary>
    /// <param name="table">   Tabela zawierająca kolumnę które mają absolutnie zostać usunięte. </param>
    /// <param name="columnNames">   Kolejne kolumny, które mają zostać usunięte jeżeli istnieją. </param>
    public static void ColumnsRemoveIfExist(this DataTable table, params string[] columnNames)
    {
      // Names are checked once; a duplicate name in the list would be removed twice and throw on
      // the second removal.
      var toDelete = columnNames.Where(myCol => table.Columns.Contains(myCol)).ToList();
      foreach (var dcol in toDelete)
        table.Columns[dcol].Expression = default; // Kolumny wyliczeniowe trzeba usunąć przed właściwymi.
      foreach (var dcol in toDelete)
        table.Columns.Remove(dcol);
    }

    /// <summary> Usuwa wszystkie kolumny wirtualne z <see cref="DataTable" />. </summary>
    /// <param name="table">   Tabela ze wktualnymi kolumnami które mają zostać usunięte. </param>
    public static void ColumnsRemoveVirtual(this DataTable table)
    {
      // Zbieramy kolumny virtualne do zniszczenia.
      var toDelete = table.Columns.Cast<DataColumn>().Where(x => x.IsVirtual()).ToList();
      // All expressions are cleared before any removal, so virtual columns referring to each other
      // do not block it.
      foreach (var column in toDelete)
        column.Expression = default; // Kolumny wyliczeniowe trzeba usunąć przed właściwymi.
      foreach (var column in toDelete)
        table.Columns.Remove(column);
    }
    #endregion Columns
    #region Rows
    /// <summary>
    /// Pobiera wartości charakterystyczne dla wierszy danych.
    /// </summary>
    /// <remarks> Metoda ta działa na głównie z danymi typu listowego. </remarks>
    /// <typeparam name="T">
    ///   Określa typ pola, dla którego będzie iterowane pobieranie danych.
    /// </typeparam>
    /// <param name="table">
    ///   Tabela z wierszami danych.
    /// </param>
    /// <param name="columnName">
    ///   Kolumna z której będą pobierane dane.
    /// </param>
    /// <return>
    ///   Zwraca unikatowe wartości dla pola i typu danych.
    /// </return>
    public static List<T> Distinct<T>(this DataTable table, string columnName)
    {
      var list = new List<T>();
      // A null table yields an empty list instead of an exception.
      if (table != null && table.Rows != null)
        foreach (DataRow row in table.Rows)
        {
          // Deleted rows are skipped because their current value cannot be read.
          if (row.RowState != DataRowState.Deleted && row[columnName] != DBNull.Value)
          {
            // Values whose text is empty are skipped, so an empty string never appears in the
            // result.
            if (string.IsNullOrEmpty(row[columnName].ToString()) == false)
            {
              // Unboxing cast: T must be the exact column type, otherwise InvalidCastException.
              var value = (T)row[columnName];
              if (!list.Contains(value)) list.Add(value);
            }
          }
        }
      return list;
    }

    /// <summary> Metoda wyłuskuje jedynie tabelę z unikalnymi danymi dla zadanych kolumn. </summary>
    /// <remarks> Wiersze o tej samej harakterystyce dla tej grupy kolumn nie będa uwzględnione. </remarks>
    /// <param name="table">
    ///   Tabela z wierszami danych.
    /// </param>
    /// <param name="columnName">
    ///   Kolumna z której będą pobierane dane.
    /// </param>
    /// <return>
    ///   Zwraca unikatowe wartości dla pola i typu danych.
    /// </return>
    public static DataTable DistinctTable(this DataTable table, params string[] columnName)
    {
      var dv = new DataView(table);
      // Only the named columns are kept and rows identical across all of them are collapsed; no
      // names gives a copy of all columns with duplicates removed.
      return dv.ToTable(true, columnName);
    }

    /// <summary> Pobiera wartości jakie występują wtrakcie i po wykonaniu operacji. </summary>
    /// <typeparam name="T"> Określa typ pola, dla którego będzie iterowane pobieranie danych. </typeparam>
    /// <param name="table"> Tabela z wierszami danych. </param>
    /// <param name="columnName">Kolumna z której będą pobierane dane.</param>
    /// <param name="rowState">Stan, w którym mają być wybierane dane. Domyślnie Added, Deleted, ModifiedCurrent i Unchanged.</param>
    /// <return>Zwraca unikatowe wartości dla pola i typu danych.</return>
    public static List<T> DistinctWithDeleted<T>(this DataTable table, string columnName, DataViewRowState rowState = DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged)
    {
      // The default row state includes deleted rows, read from their original version.
      return table.ListGetWithDeleted<T>(columnName, rowState).Distinct().ToList();
    }

    /// <summary> Pobiera wartości charakterystyczne dla wierszy danych. </summary>
    /// <remarks> Metoda ta działa na głównie z danymi typu listowego. </remarks>
    /// <typeparam name="T"> Określa typ pola, dla którego będzie iterowane pobieranie danych. </typeparam>
    /// <param name="table">Tabela z wierszami danych.</param>
    /// <param name="columnName">Kolumna z której będą pobierane dane.</param>
    /// <param name="rowState">
    ///   Stan, w którym mają być wybierane dane. Domyślnie Added, Deleted, ModifiedCurrent i Unchanged.
    /// </param>
    /// <return> Lista indywidualnych wykluczeń nawet dla danych już skasowanych. </return>
    public static List<T> ListGetWithDeleted<T>(this DataTable table, string columnName, DataViewRowState rowState = DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged)
    {
      // An empty filter and sort select every row in the given states.
      return table.Select("", "", rowState).ListGetWithDeleted<T>(columnName);
    }

    /// <summary>
    /// Porządkuje kolejność kolumn na postawie listy nazw kolumn.
    /// </summary>
    /// <param name="table">
    ///   Tabela do uporządkowania.
    /// </param>
    /// <param name="columnsOrder">
    ///   Nazwy kolumn w kolejności w jakiej mają występować w <paramref name="table"/>.
    /// </param>
    public static void OrderColumns(this DataTable table, params IList<string> columnsOrder)
    {
      // Each column is placed at index i in turn; an unknown name throws NullReferenceException,
      // and columns not listed end up after those listed.
      for (int i = 0; i < columnsOrder.Count; i++)
        table.Columns[columnsOrder[i]].SetOrdinal(i);
    }

    /// <summary> Przyjmują kolekcję kolumn, restuje klucz główny i go ustawia na nową kolekcję kluczy </summary>
    /// <param name="table"> Tabela, której klucz główny ma być zrestartowany. </param>
    /// <param name="columnNames"> Nazwy kolumn. </param>
    public static void PrimaryKeySet(this DataTable table, params string[] columnNames)
    {
      // Unknown names give null entries, which are reported together below.
      var keys = columnNames.Select(x => table.Columns[x]).ToArray();
      // Lists every missing name in one message so the caller can see them all at once.
      if (keys.Any(x => x is null)) throw new ArgumentNullException("Nie znaleziono kolumn: [" + string.Join(", ", columnNames.Where(x => !table.Columns.Contains(x))) + "]");
      // Throws if the chosen columns hold duplicate or DBNull values in existing rows.
      table.PrimaryKey = keys;
      if (table.PrimaryKey == null || table.PrimaryKey.Length != keys.Length) throw new ArgumentNullException();
    }

    /// <summary> Przyjmują kolekcję kolumn, restuje klucz główny i go ustawia na nową kolekcję kluczy </summary>
    /// <param name="table"> Tabela, której klucz główny ma być zrestartowany. </param>
    /// <param name="columnNames"> Nazwy kolumn. </param>
    public static void PrimaryKeySetNew(this DataTable table, params string[] columnNames)
    {
      // The old key is dropped first so setting the new key never clashes with the constraint of
      // the old one.
      table.PrimaryKeyReset();
      table.PrimaryKeySet(columnNames);
    }

    /// <summary> Restartuje klucz główny tabeli danych. </summary>
    /// <param name="table"> Tabela, której klucz główny ma być zrestartowany. </param>
    public static void PrimaryKeyReset(this DataTable table)
    {
      table.PrimaryKey = default;
    }

    /// <summary> Zwraca pierwszy wiersz danych na podstawie wyrażenia filtrującego lub wyjątek, jeżeli brak takiego. </summary>
    /// <remarks> Metoda nie tworzy obiektu <see cref="DataView"/>, więc tabela, na której jest wykonywana musi być traktowana jako zamrożona. </remarks>
    /// <param name="table">            Tabela w której elementy będą porównywane. </param>
    /// <param name="filterExp">Wyrażenie filtrujące, wg którego mają być przeglądane wiersze. </param>
    /// <param name="sort">    Kryterium sortowania wierszy, wg którego mają być przeglądane wiersze. </param>
    /// <param name="recordState"> Wartość standardu rekordu w dopasowaniu którego mają być porówywane elementy. </param>
    /// <returns> Pierwszy wiersz odpowiadający dotoczonym kryteriom. </returns>
    /// <exception cref="InvalidOperationException"> Wyjątek w momencie braku wiersza spełniającego przekazane kryteria. </exception>
    public static DataRow RowFirst(this DataTable table, string filterExp, string sort = "", DataViewRowState recordState = DataViewRowState.CurrentRows)
    {
      // Filter syntax errors throw; an empty filter matches every row in the given state.
      var rows = table.Select(filterExp, sort, recordState);
      if (rows.Length == 0) throw new InvalidOperationException("Brak wierszy spełniających kryteria");
      return rows[0];
    }

    /// <summary> Zwraca pierwszy wiersz danych lub wyjątek, jeżeli brak takiego. </summary>
    /// <remarks> Metoda nie tworzy obiektu <see cref="DataView"/>, więc tabela, na której jest wykonywana musi być traktowana jako zamrożona. </remarks>
    /// <param name="table">
    ///   Tabela w której elementy będą porównywane.
    /// </param>
    /// <returns> Pierwszy wiersz odpowiadający dotoczonym kryteriom. </returns>
    /// <exception cref="InvalidOperationException"> Wyjątek w momencie braku wiersza spełniającego przekazane kryteria. </exception>
    public static DataRow RowFirst(this DataTable table)
    {
      // Rows[0] may be a Deleted row, because no row state filter is applied here.
      if (table.Rows.Count == 0) throw new InvalidOperationException("Brak wierszy spełniających kryteria");
      return table.Rows[0];
    }

    /// <summary> Zwraca pierwszy wiersz danych na podstawie wyrażenia filtrującego
    ///       lub wartość domyślną, jeżeli brak takiego wiersza. </summary>
    /// <remarks> Metoda nie tworzy obiektu <see cref="DataView"/>, więc tabela, na której jest wykonywana musi być traktowana jako zamrożona. </remarks>
    /// <param name="table">            Tabela w której elementy będą porównywane. </param>
    /// <param name="filterExp">Wyrażenie filtrujące, wg którego mają być przeglądane wiersze. </param>
    /// <param name="sort">    Kryterium sortowania wierszy, wg którego mają być przeglądane wiersze. </param>
    /// <param name="recordState"> Wartość standardu rekordu w dopasowaniu którego mają być porówywane elementy. </param>
    /// <returns> Pierwszy wiersz odpowiadający dotoczonym kryteriom lub <see langword="null"/>. </returns>
    public static DataRow RowFirstOrDefault(this DataTable table, string filterExp = "", string sort = "", DataViewRowState recordState = DataViewRowState.CurrentRows)
    {
      var rows = table.Select(filterExp, sort, recordState);
      // Returns null on no match instead of throwing, unlike RowFirst.
      return rows.Length == 0 ? default : rows[0];
    }

    /// <summary> Usuwa wiersze spełniające predykat z tabeli danych. </summary>
    /// <remarks> Usunięcie ma charakter bezpowrotny z punktu widzenia <see cref="DataTable"/>. Jeżeli zachodzi potrzeba utworzenia stanu
    ///     pośredniego dla tabeli hurtowej to mechanizm ten powinien uwzględniać sparowanie wiersze których wartości mają zostać usunięte
    ///     z tabel filtrujących i ich hurtowym uzupełnieniu realnymi danymi. </remarks>
    /// <param name="table">
    ///   Tabela z której ma być usunięty wiersz.
    /// </param>
    /// <param name="filterExp">
    ///   Filtr wierszy do usnięcia.
    /// </param>
    /// <param name="rowState">
    ///   Wartość standardu rekordu w dopasowaniu którego wskazane mają zostać usunięcie dane wiersze.
    /// </param>
    public static void RowsRemove(this DataTable table, string filterExp, DataViewRowState rowState = DataViewRowState.CurrentRows)
    {
      List<DataRow> rowList = new List<DataRow>();
      // Rows are collected before removal because removing during enumeration would change the
      // collection.
      rowList.AddRange(table.Select(filterExp, "", rowState));
      foreach (DataRow row in rowList)
      {
        // Rows.Remove drops the row outright rather than marking it Deleted, so no change is kept
        // for saving.
        table.Rows.Remove(row);
      }
    }

    /// <summary> Usuwa wiersze spełniające predykat z tabeli danych. </summary>
    /// <remarks> Usunięcie ma charakter bezpowrotny z punktu widzenia <see cref="DataTable"/>. Jeżeli zachodzi potrzeba utworzenia stanu
    ///     pośredniego dla tabeli hurtowej to mechanizm ten powinien uwzględniać sparowanie wiersze których wartości mają zostać usunięte
    ///     z tabel filtrujących i ich hurtowym uzupełnieniu realnymi danymi. </remarks>
    /// <param name="table">
    ///   Tabela z której ma być usunięty wiersz.
    /// </param>
    /// <param name="rowPredicate">
    ///   Predykat usuwania wierszy.
    /// </param>
    public static void RowsRemove(this DataTable table, Predicate<DataRow> rowPredicate)
    {
      // Materialised with ToList before any removal so the enumeration is not disturbed.
      var toRemove = table.AsEnumerable().Where(x => rowPredicate(x)).ToList();
      foreach (var row in toRemove)
      {
        // The row is removed outright, not marked Deleted.
        row.Table.Rows.Remove(row);
      }
    }

    /// <summary> Ustawia zadaną wartość dla danej kolumny i wszystkich bieżących wierszy w tabeli. </summary>
    /// <param name="table">Tabela, w której ustawiana ma być wartość.</param>
    /// <param name="value">Wartość ustawiana.</param>
    /// <param name="columnName">Kolumna, w której ma być ustawiona wartość.</param>
    public static void SetValue(this DataTable table, object value, string columnName)
    {
      // Select returns a copy, so only current rows are written, and Deleted rows are left
      // untouched.
      foreach (DataRow row in table.Select("", "", DataViewRowState.CurrentRows))
      {
        row[columnName] = value;
      }
    }

    #endregion Rows
    #region Order marks

    /// <summary> Ustawia flagę readonly na polach systemowych (<see cref="SystemFields"/>) w <see cref="DataTable"/>, jeśli istnieją. </summary>
    /// <param name="table">Tabela, w której ma być ustawiona flaga readonly.</param>
    /// <param name="isReadonly">
    ///   Wartość określająca czy flaga readonly ma być ustawiona na <see langword="true"/> lub nie..
    /// </param>
    public static void SystemFieldsReadOnly(this DataTable table, bool isReadonly = true)
    {
      // Only the system fields that exist are changed.
      table.ColumnReadOnlyIfExists(isReadonly, SystemFields);
    }

    /// <summary> Ustawia flagę readonly na podanej kolumnie w <see cref="DataTable"/>, jeśli istnieje. </summary>
    /// <param name="table">Tabela, w której ma być ustawiona flaga readonly.</param>
    /// <param name="columnName">Nazwa kolumny, dla której ma być ustawiona flaga <see cref="DataColumn.ReadOnly"/>.</param>
    /// <param name="isReadonly">
    ///   Wartość określająca czy flaga <see cref="DataColumn.ReadOnly"/> ma być ustawiona na <see langword="true"/> lub nie.
    /// </param>
    public static void SetReadOnlyIfExists(this DataTable table, string columnName, bool isReadonly = true)
    {
      // A missing column is ignored without an error.
      if (table.Columns.Contains(columnName)) table.Columns[columnName].ReadOnly = isReadonly;
    }
    #endregion Order marks
    #region Helpers
    /// <summary> Pobiera typ kolumny z <see cref="DataTable"/>. </summary>
    /// <param name="table">         <see cref="DataTable"/> z którego pochodzi kolumna. </param>
    /// <param name="columnName">    Nazwa kolumny w <see cref="DataTable"/>, którego typ będzie pobrany. </param>
    /// <returns> Typ wskazanej kolumny lub <see lanword="null"/>. </returns>
    public static System.Type GetColumnTypeSafe(this DataTable table, string columnName) => table.Columns.Contains(columnName) ? table.Columns[columnName].DataType : null;

    /// <summary> Dogłębnie i skrupulatnie sprawdza czy zbiór danych zawiera ten ciąg znaków, który
    ///   przekracza zadaną długość. </summary>
    /// <param name="table">Tabela, którą chcemy sprawdzić.</param>
    /// <param name="stringColumnName">Nazwa kolumny z ciągami znaków.</param>
    /// <param name="maxDataLength">Zadana, maksymalna długość zmiennej typu string.</param>
    /// <returns>
    ///   Wektor (<see cref="bool">zmienną typu bool</see> ), który informuje nas o tym, czy zmienna elementu danych przekracza
    ///   wszystkie maksymalne dane dotyczące skompresowanego ciągu znaków.
    /// </returns>
    public static bool CheckDataExceedsMaxLength(this DataTable table, string stringColumnName, int maxDataLength) => table.Select("LEN(" + stringColumnName + ") > " + maxDataLength.ToString()).Length != 0;

    /// <summary> Modyfikuje bieżącą tabelę, dodając do niej wiersze z tabeli źródłowej.  </summary>
    /// <param name="table">     Tabela do zasilania. </param>
    /// <param name="source"> Tabela danych do przelania. </param>
    /// <param name="columnNames"> Lista kolumn które mają zostać brane pod uwagę jako matchowe. </param>
    public static void CopyValuesFrom(this DataTable table, DataTable source, params string[] columnNames) => CopyValuesFrom(table, source.AsEnumerableWithoutDeleted().ToList(source.Rows.Count), columnNames);

    /// <summary> Modyfikuje bieżącą tabelę, dodając do niej wiersze z tabeli źródłowej.  </summary>
    /// <param name="table">     Tabela do zasilania. </param>
    /// <param name="source"> Tabela danych do przelania. </param>
    /// <param name="columnNames"> Lista kolumn które mają zostać brane pod uwagę jako matchowe. </param>
    public static void CopyValuesFrom(this DataTable table, IReadOnlyCollection<DataRow> source, params string[] columnNames)
    {
      // Reserves room for all incoming rows plus a margin of 10, e.g. 100 existing + 50 new = 160.
      table.MinimumCapacity = table.Rows.Count + source.Count + 10;
      foreach (var row in source)
      {
        var newRow = table.NewRow();
        // Without column names only columns present in both tables are copied; the remaining cells
        // keep their defaults.
        newRow.CopyValuesFrom(row, columnNames);
        // Each new row is added as Added; a key or constraint violation throws and stops the copy
        // part way.
        table.Rows.Add(newRow);
      }
    }

    /// <summary> Konwertuje tabelę danych w ciąg znaków formatowanych na wzór pliku csv. </summary>
    /// <param name="dt">Tabela danych, którą chcemy przekonwertować.</param>
    /// <returns></returns>
    public static StringBuilder ConvertToCsv(this DataTable dt)
    {
      return ConvertToCsv(dt, ',');
    }

    /// <summary> Konwertuje tabelę danych w ciąg znaków formatowanych na wzór pliku tsv. </summary>
    /// <param name="dt">Tabela danych, którą chcemy przekonwertować.</param>
    /// <returns></returns>
    public static StringBuilder ConvertToTsv(this DataTable dt)
    {
      return ConvertToCsv(dt, '\t');
    }

    /// <summary> Konwertuje tabelę danych w ciąg znaków formatowanych na wzór pliku csv. </summary>
    /// <param name="dt">Tabela danych, którą chcemy przekonwertować.</param>
    /// <param name="separator">Separator, który będzie użyty do rozdzielenia kolumn.</param>
    /// <param name="cultureInfo">Ustawienia kultury używane dla pozycyjnego konwertowania danych.</param>
    /// <param name="dateFormat"> Format daty. Gdy ustawiony na <see langword="null"/> zostanie użyty format pobrany z <paramref name="cultureInfo"/>. </param>
    /// <returns></returns>
    public static StringBuilder ConvertToCsv(this DataTable dt, char separator, System.Globalization.CultureInfo cultureInfo = null, string dateFormat = null)
    {
      StringBuilder sb = new StringBuilder();
      // Without a culture, en-GB is used, so numbers and dates are formatted consistently whatever
      // the thread culture is.
      cultureInfo = cultureInfo ?? new System.Globalization.CultureInfo("en-GB");

      // Dodanie nagłówków.
      for (int i = 0; i < dt.Columns.Count; i++)
      {
        // Headers are always quoted, with quotes inside a column name doubled.
        sb.Append("\"" + dt.Columns[i].ColumnName.Replace("\"", "\"\"") + "\"");
        if (i < dt.Columns.Count - 1) sb.Append(separator);
      }
      sb.AppendLine();

      // Dodanie wartości.
      foreach (DataRow dr in dt.AsEnumerableWithoutDeleted())
      {
        for (int i = 0; i < dt.Columns.Count; i++)
        {
          // A date format, when given, is applied with the invariant culture; all other values,
          // and dates without a format, use cultureInfo.
          string text = dateFormat != null && dr[i] is DateTime ? ((DateTime)dr[i]).ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture) : string.Format(cultureInfo, "{0}", dr[i]);
          // DBNull formats as an empty string and is written as an empty field.
          if (dr[i] != null && dr[i] != DBNull.Value)
          {
            // Fields are quoted only when they contain the separator, a quote or a line break.
            if (text.Contains(separator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r"))
            {
              // Inner quotes are doubled, e.g. a"b becomes "a""b".
              text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }
          }
          sb.Append(text);
          if (i < dt.Columns.Count - 1) sb.Append(separator);
        }
        sb.AppendLine();
      }

      return sb;
    }

    /// <summary> Wykonuje transformację na <see cref="DataRow"/> w <see cref="DataTable" /> na podstawie zadanej listy
    ///             obiektów klasy <see cref="Transformation"/>. </summary>
    /// <param name="dt"> <see cref="DataTable" /> poddawany transformacji. </param>
    /// <param name="transformations"> Lista transfomracji, poddawanych wykonaniu. </param>
    public static void Transform(this DataTable dt, List<Transformation> transformations)
    {
      // A null table is ignored.
      if (dt == null ||
          dt.Columns == null ||
          dt.Rows == null)
        return;

      foreach (DataRow row in dt.Rows)
      {
        foreach (Transformation trans in transformations)
        {
          // Compared by value, so boxed numbers and equal strings match.
          if (Equals(row[trans.ColumnName], trans.FromValue))
            row[trans.ColumnName] = trans.ToValue;
        }
      }
    }

    /// <summary> Metoda tworzy i wypełnia <see cref="DataTable"/> klasy <typeparamref name="T"/>. </summary>
    /// <typeparam name="T">Typ dla którego będzie tworzona i wypełniana <see cref="DataTable"/>.</typeparam>
    /// <param name="dt">    <see cref="DataTable"/> pokrywająca się typem z <typeparamref name="T"/> dla której wykonane będzie wypełnienie.</param>
    /// <param name="items">   Lista danych, które mają być wpisane do <paramref name="dt"/></param>
    public static void Fill<T>(this DataTable dt, List<T> items)
    {
      // Inicja.
      if (dt == null)
        dt = new DataTable();

      //  Pobieranie definicji pól i propert w oparciu o przekazany typ.
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
      // Only public instance and static fields are returned by GetFields with no flags.
      FieldInfo[] fields = typeof(T).GetFields();

      // Pętla definująca kolumny.
      if (props != null)
        foreach (PropertyDescriptor prop in props)
        {
          // Value types, which include nullable ones, and strings become columns; a nullable type
          // gets its underlying type with nulls allowed, e.g. int? becomes an int column.
          if (prop.PropertyType.IsPrimitive || prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
            if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
              dt.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType)).AllowDBNull = true;
            else
              dt.Columns.Add(prop.Name, prop.PropertyType);
        }

      if (fields != null)
        foreach (FieldInfo field in fields)
        {
          // Always true here, as GetFields returned only public fields.
          if (field.IsPublic)
          {
            // The same rule as for properties, on the field type.
            if (field.FieldType.IsPrimitive || field.FieldType.IsValueType || field.FieldType == typeof(string))
              if (Nullable.GetUnderlyingType(field.FieldType) != null)
                dt.Columns.Add(field.Name, Nullable.GetUnderlyingType(field.FieldType)).AllowDBNull = true;
              else
                dt.Columns.Add(field.Name, field.FieldType);
          }
        }

      // Pętla aplikująca do kolumn wiersze.
      foreach (T item in items)
      {
        // Rows are added only after every cell is filled so a partly filled row never enters the
        // table.
        DataRow row = dt.NewRow();

        if (props != null)
          foreach (PropertyDescriptor prop in props)
          {
            // The same rule as the column loop, so every written cell has a matching column.
            if (prop.PropertyType.IsPrimitive || prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
              if (prop.GetValue(item) != null) row[prop.Name] = prop.GetValue(item);
              else row[prop.Name] = DBNull.Value;
          }

        if (fields != null)
          foreach (FieldInfo field in fields)
          {
            if (field.IsPublic)
            {
              // Mirrors the column loop, which also tests the field type.
              if (field.FieldType.IsPrimitive || field.FieldType.IsValueType || field.FieldType == typeof(string))
                if (field.GetValue(item) != null) row[field.Name] = field.GetValue(item);
                else row[field.Name] = DBNull.Value;
            }
          }

        // The table is filled in place; the new table made for a null argument is never returned.
        dt.Rows.Add(row);
      }
    }

    /// <summary> Kopiuje zbiór kluczy głównych do nowej tabeli. </summary>
    /// <remarks> Metoda nie sprawdza tożsamości kolumn i nie usytuowuje ich rosnąco lub malejąco. </remarks>
    /// <param name="table">   Tabela docelowa. </param>
    /// <param name="tableWithKeyToCopy">Tabela z której mają zostać przeniesione klucze główne. </param>
    public static void PrimaryKeyCopy(this DataTable table, DataTable tableWithKeyToCopy)
    {
      // The old key is dropped even when the source has no key, leaving the table with none.
      table.PrimaryKeyReset();
      if (tableWithKeyToCopy.PrimaryKey.Length > 0)
      {
        var cols = new List<string>();
        foreach (var col in tableWithKeyToCopy.PrimaryKey)
        {
          // Only key columns present in the target are used, so the copied key may have fewer
          // columns than the source key.
          if (table.Columns.Contains(col.ColumnName))
            cols.Add(col.ColumnName);
        }
        // Throws if the remaining columns hold duplicate or DBNull values in the target.
        table.PrimaryKeySet(cols.ToArray());
      }
    }

    ///<summary> Metoda rozszerzająca zwracająca wszystkie <see cref="DataRow"/> nie będących w stanie Delete z <see cref="DataTable"/>. </summary>
    ///<param name="table">
    ///<see cref="DataRow"/> z którego mają zostać zwrócone wszystkie wiersze nie w stanie Delete.
    ///</param>
    ///<returns>
    ///<see cref="DataRow"/> z wszystkimi wierszami nie w stanie Delete.
    ///</returns>
    public static IEnumerable<DataRow> AsEnumerableWithoutDeleted(this DataTable table)
    {
      // Deleted rows are skipped, so the current values of the returned rows can be read.
      return table.AsEnumerable().Where(r => (r.RowState & DataRowState.Deleted) == 0);
    }

    /// <summary> Dodaje kolumnę do <see cref="DataTable"/> z kolejnymi numerami wierszy. </summary>
    /// <param name="table">
    /// <see cref="DataTable"/> do którego ma zostać dodana kolumna.
    /// </param>
    /// <param name="columnName">
    /// Nazwa kolumny z numerami wierszy. Domyślnie "RowNumber".
    /// </param>
    /// <param name="startNumber">
    /// Numer początkowy.
    /// </param>
    public static void AddRowNumberColumn(this DataTable table, string columnName = "RowNumber", int startNumber = 1)
    {
      // An existing column with this name is replaced, dropping its values.
      if (table.Columns.Contains(columnName))
        table.Columns.Remove(columnName);
      table.Columns.Add(columnName, typeof(int));
      int counter = startNumber;
      // Numbers follow the order of the row collection; Deleted rows, which cannot be written,
      // get no number.
      foreach (DataRow row in table.AsEnumerableWithoutDeleted())
        row[columnName] = counter++;
    }

    /// <summary> Dzieli oryginalny <see cref="DataTable"/> na wiele mniejszych tabel danych z określoną liczbą wierszy. </summary>
    /// <param name="table">
    /// Tabela danych do podziału.
    /// </param>
    /// <param name="chunkSize">
    /// Liczba wierszy w każdej mniejszej tabeli danych.
    /// </param>
    /// <returns>
    /// Wiele mniejszych tabel danych.
    /// </returns>
    public static IEnumerable<DataTable> Split(this DataTable table, int chunkSize)
    {
      // i is the index of the first row of the next chunk.
      int i = 0;  // inicjalizacja liczby wierszy
      // Lazy: the table is read at each step of enumeration, so changes to it between steps affect
      // later chunks. A chunkSize of 0 or less loops forever.
      while (i < table.Rows.Count)
      {
        // Clone copies the structure and keys but no rows.
        DataTable chunk = table.Clone(); // utworzenie nowej tabeli z taką samą strukturą, co oryginalna
        for (int j = i; j < Math.Min(i + chunkSize, table.Rows.Count); j++)  // skopiowanie wierszy z oryginalnej tabeli do mniejszej tabeli danych
        {
          // ImportRow keeps the row state and original values of each row, e.g. 25 rows with size
          // 10 give chunks of 10, 10 and 5.
          chunk.ImportRow(table.Rows[j]);
        }
        yield return chunk;
        i += chunkSize;  // przejście do następnej liczby wierszy
      }
    }

    #endregion Helpers
  }
}
