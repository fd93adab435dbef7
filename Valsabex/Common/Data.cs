namespace Valsabex.Common {

    using global::System;
    using global::System.Linq;
    using global::System.Diagnostics;
    using global::System.Collections;
    using global::System.Reflection;
    using global::System.Globalization;
    using global::System.Data;
    using global::System.Collections.Generic;
    using global::System.Text;
    using global::System.Security;
    using global::System.Net.Security;
    using global::System.IO;
    using global::System.Xml;
    using global::System.Xml.Serialization;
    using System.Data.SqlClient;
    using System.Data.Common;
    using Valsabex.Sql;
	using Valsabex.Utils.Data.Extensions;

    public static class Data {

        /// <summary>
        /// Dodaje relację do DataSet.<br/>
        /// Jeżeli rekord macierzysty będzie zmieniony (update, insert, delete) wtedy rekordy podległe mogą być<br/>
        /// automatycznie zmienione lub wyrzucony zostanie wyjątek w zależności od rodzaju relacji.<br/>
        /// Domyślna nazwa relacji: Relation_Parent_Child
        /// </summary>
        /// <param name="pDs">Data set</param>
        /// <param name="pParentTableName">Nazwa tabeli macierzystej</param>
        /// <param name="pParentColumn">Pole macierzyste</param>
        /// <param name="pChildTableName">Nazwa tabeli podległej</param>
        /// <param name="pChildColumn">Pole podległe</param>
        /// <remarks>
        /// <example>
        /// Opis zachowania pola ChildColumn po zmianach w macierzystej tabeli
        /// zostanie na podstawie wartości z pParentColumn.
        /// <code language="C#">
        /// AddDsRelation(dsSource, "dtCompany", "IdCompany", "dtProject", "IdCompany");
        /// </code> 
        /// </example>
        /// </remarks>
        public static void AddDsRelation(DataSet pDs, string pParentTableName, string pParentColumn, string pChildTableName, string pChildColumn) {
            AddDsRelation(pDs, pParentTableName, new[] { pParentColumn }, pChildTableName, new[] { pChildColumn });
        }

        /// <summary>
        /// Dodaje relację do DataSet.<br/>
        /// Jeżeli rekord macierzysty będzie zmieniony (update, insert, delete) wtedy rekordy podległe mogą być<br/>
        /// automatycznie zmienione lub wyrzucony zostanie wyjątek w zależności od rodzaju relacji.<br/>
        /// Nazwa relacji = Relation_Parent_Child
        /// </summary>
        /// <param name="pDs">Data set</param>
        /// <param name="pParentTableName">Nazwa tabeli macierzystej</param>
        /// <param name="pParentColumns">Pola macierzyste</param>
        /// <param name="pChildTableName">Nazwa tabeli podległej</param>
        /// <param name="pChildColumns">Pola podległe</param>
        /// <remarks>
        /// <example>
        /// Opis zachowania pól pChildColumns po zmianach w macierzystej tabeli
        /// zostanie na podstawie wartości z pParentColumns.
        /// </example>
        /// <code language="C#">
        /// AddDsRelation(dsSource, "dtCompany", new string[] {"Id"}, "dtProject", new string[] {"IdCompany"});
        /// </code>
        /// </remarks>
        public static void AddDsRelation(DataSet pDs, string pParentTableName, string[] pParentColumns, string pChildTableName, string[] pChildColumns) {
            // Default name. For example, dtCompany and dtProject give
            // "Relation_dtCompany_dtProject".
            var relationName = string.Format("Relation_{0}_{1}", pParentTableName, pChildTableName);
            AddDsRelation(pDs, relationName, pParentTableName, pParentColumns, pChildTableName, pChildColumns);
        }

        /// <summary>
        /// Dodaje relację do DataSet.<br/>
        /// Jeżeli rekord macierzysty będzie zmieniony (update, insert, delete) wtedy rekordy podległe mogą być<br/>
        /// automatycznie zmienione lub wyrzucony zostanie wyjątek w zależności od rodzaju relacji.
        /// </summary>
        /// <param name="pDs">Data set</param>
        /// <param name="pRelationName">Nazwa relacji</param>
        /// <param name="pParentTableName">Nazwa tabeli macierzystej</param>
        /// <param name="pParentColumn">Pole macierzyste</param>
        /// <param name="pChildTableName">Nazwa tabeli podległej</param>
        /// <param name="pChildColumn">Pole podległe</param>
        /// <remarks>
        /// <example>
        /// Poniżej został dodana relacja z kaskdowaniem zmian. Po zmianie wartości w macierzystej tabeli,
        /// zmiany zostaną przepisane d podległej tabeli.
        /// <code language="C#">
        /// AddDsRelation(dsSource, "Company_Child", "dtCompany", "Id", "dtProject", "IdCompany");
        /// </code> 
        /// </example>
        /// </remarks>
        public static void AddDsRelation(DataSet pDs, string pRelationName, string pParentTableName, string pParentColumn, string pChildTableName, string pChildColumn) {
            AddDsRelation(pDs, pRelationName, pParentTableName, new[] { pParentColumn }, pChildTableName, new[] { pChildColumn });
        }

        /// <summary>
        /// Dodaje relację do DataSet.<br/>
        /// Jeżeli rekord macierzysty będzie zmieniony (update, insert, delete) wtedy rekordy podległe mogą być<br/>
        /// automatycznie zmienione lub wyrzucony zostanie wyjątek w zależności od rodzaju relacji.
        /// </summary>
        /// <param name="pDs">Data set</param>
        /// <param name="pRelationName">Nazwa relacji</param>
        /// <param name="pParentTableName">Nazwa tabeli macierzystej</param>
        /// <param name="pParentColumns">Pola macierzyste</param>
        /// <param name="pChildTableName">Nazwa tabeli podległej</param>
        /// <param name="pChildColumns">Pola podległe</param>
        /// <remarks>
        /// <example>
        /// Utworzenie zależności dwóch tablic dsSource.Company i dsSource.Project po polu IdCompany.
        /// Pole ChildColumns zostanie zmodyfikowane zgodnie z zmianamami w ParentColumns.
        /// <code language="C#">
        /// AddDsRelation(dsSource, "Company_Child", "dtCompany", new string[] {"Id"}, "dtProject", new string[] {"IdCompany"});
        /// </code> 
        /// </example>
        /// </remarks>
        public static void AddDsRelation(DataSet pDs, string pRelationName, string pParentTableName, string[] pParentColumns, string pChildTableName, string[] pChildColumns) {
            var parentTable = pDs.Tables[pParentTableName];
            var childTable = pDs.Tables[pChildTableName];
            Asserts.Assert(parentTable != null, "Brak tabeli parent!");
            Asserts.Assert(childTable != null, "Brak tabeli child!");
            // Columns are paired by position: parent column i matches child column i.
            Asserts.Assert(pParentColumns.Length == pChildColumns.Length, "Ilość kolumn parent i child powinna być taka sama!");
            var parentColumns = new List<DataColumn>();
            var childColumns = new List<DataColumn>();
            foreach (var pc in pParentColumns) {
                parentColumns.Add(parentTable.Columns[pc]);
            }
            foreach (var cc in pChildColumns) {
                childColumns.Add(childTable.Columns[cc]);
            }
            // Adding a relation this way also creates the matching unique and foreign key
            // constraints, so existing child values must already have parents.
            pDs.Relations.Add(pRelationName, parentColumns.ToArray(), childColumns.ToArray());
        }

        /// <summary>
        /// Dodaje relację do pDs.
        /// </summary>
        /// <param name="pDs">DataSet do którego proszę dodać relację</param>
        /// <param name="pSrcRelation">Relacja wzorcowa</param>
        public static void AddDsRelation(DataSet pDs, DataRelation pSrcRelation) {
            var parentColumns = new List<string>();
            var childColumns = new List<string>();
            foreach (DataColumn pc in pSrcRelation.ParentColumns) {
                parentColumns.Add(pc.ColumnName);
            }
            foreach (DataColumn cc in pSrcRelation.ChildColumns) {
                childColumns.Add(cc.ColumnName);
            }
            // The relation is rebuilt by table and column names, so pDs must hold tables and
            // columns with the same names as the source relation.
            AddDsRelation(pDs, pSrcRelation.RelationName, pSrcRelation.ParentTable.TableName, parentColumns.ToArray(), pSrcRelation.ChildTable.TableName, childColumns.ToArray());
        }

        /// <summary>
        /// Sprawdza istnienie kolumny w tabeli pTable.
        /// </summary>
        /// <param name="pTable">Testowana tabela</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        public static bool CheckExistColumn(DataTable pTable, string pColumnName) {
            return pTable.Columns.Contains(pColumnName);
        }

        /// <summary>
        /// Sprawdza istnienie listy kolumn rozdzielonych przez przecinek.
        /// </summary>
        /// <param name="pTable">Tabela sprawdzana</param>
        /// <param name="pColumnList">Lista kolumn rozdzielona przez przecinek</param>
        public static bool CheckExistColumns(DataTable pTable, string pColumnList) {
            // Names are split on ',' without trimming, so "A, B" looks for a column named " B".
            var columnList = new List<string>(pColumnList.Split(','));
            // If the list names more columns than the table has, it returns false early.
            if (pTable.Columns.Count < columnList.Count) {
                return false;
            }
            foreach (string c in columnList) {
                if (!Data.CheckExistColumn(pTable, c)) {
                    return false;
                }
            }
            return true;
        }

        public static void CheckPrimaryKey(DataTable pTable) {
            // An empty key array counts the same as no key.
            if (pTable.PrimaryKey == null || pTable.PrimaryKey.Length == 0) {
                throw new Exception($"PrimaryKey is required! [{pTable.TableName}]");
            }
        }

        /// <summary>
        /// Dodaje nową kolumnę do tabeli.
        /// </summary>
        /// <param name="pTable">Tabela w którym będzie dodana kolumna</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pType">Typ kolumny np. typeof(string)</param>
        /// <param name="pAllowNull">Czy ma to być warunek pusta wartość jest dozwolona.</param>
        /// <param name="pMaxLength">Maksymalna długość ciągu znaków</param>
        [Obsolete("This method is obsolete; use DataTable.ColumnAdd(...) instead")]
        public static DataColumn ColumnAdd(DataTable pTable, string pColumnName, Type pType, bool pAllowNull, int pMaxLength) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnAdd(pTable, pColumnName, pType, pAllowNull, pMaxLength, "");
        }

        /// <summary>
        /// Metoda ustawia właściwość ReadOnly kolumny, gdy kolumna o tej nazwie istnieje.
        /// </summary>
        /// <param name="pTable">Tabela zawierający kolumnę</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pNewValue">Nowa wartość właściwości ReadOnly</param>
        [Obsolete("This method is obsolete; use DataTable.SetReadOnlyIfExists(...) instead")]
        public static void ReadOnlySafe(DataTable pTable, string pColumnName, bool pNewValue) {
			if (pTable == null || string.IsNullOrWhiteSpace(pColumnName)) {
				return;
			}
			pTable.SetReadOnlyIfExists(pColumnName, pNewValue);
        }

        /// <summary>
        /// Dodaje nową kolumnę do tabeli z flagą AllowNull=true
        /// </summary>
        /// <param name="pTable">Tabela w którym będzie dodana kolumna</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pType">Typ kolumny np. typeof(string)</param>
        /// <param name="pMaxLength">Maksymalna długość ciągu znaków</param>
        /// <returns>Stworzona kolumna</returns>
        [Obsolete("This method is obsolete; use DataTable.ColumnAdd(...) instead")]
        public static DataColumn ColumnAdd(DataTable pTable, string pColumnName, Type pType, int pMaxLength) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnAdd(pTable, pColumnName, pType, true, pMaxLength, "");
        }

        /// <summary>
        /// Dodaje nową kolumnę do tabeli.
        /// </summary>
        /// <param name="pTable">Tabela w którym będzie dodana kolumna</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pType">Typ kolumny np. typeof(string)</param>
        /// <param name="pAllowNull">Czy ma to być warunek pusta wartość jest dozwolona.</param>
        [Obsolete("This method is obsolete; use DataTable.ColumnAdd(...) instead")]
        public static DataColumn ColumnAdd(DataTable pTable, string pColumnName, Type pType, bool pAllowNull) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnAdd(pTable, pColumnName, pType, pAllowNull, -1, "");
        }

        /// <summary>
        /// Dodaje nową kolumnę do tabeli.
        /// </summary>
        /// <param name="pTable">Tabela w którym będzie dodana kolumna</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pType">Typ kolumny np. typeof(string)</param>
        [Obsolete("This method is obsolete; use DataTable.ColumnAdd(...) instead")]
        public static DataColumn ColumnAdd(DataTable pTable, string pColumnName, Type pType, bool pAllowNull, string pExpression) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnAdd(pTable, pColumnName, pType, pAllowNull,-1, pExpression);
        }

        /// <summary>
        /// Dodaje nową kolumnę do tabeli, jeżeli kolumna o tej nazwie nie istnieje.
        /// </summary>
        /// <param name="pTable">Tabela w której będzie dodana kolumna</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pType">Typ kolumny np. typeof(string)</param>
        /// <param name="pAllowNull">Czy ma to być warunek pusta wartość jest dozwolona.</param>
        /// <param name="pExpression">Wyrażenie np. "IdAddressSale_IdCity + ', ' + IdAddressSale_FullName"</param>
        [Obsolete("This method is obsolete; use DataTable.ColumnAddIfNotExist(...) instead")]
        public static DataColumn ColumnAddSafe(DataTable pTable, string pColumnName, Type pType, bool pAllowNull = true, string pExpression = null, int? pMaxLength = null) {
            return pTable.ColumnAddIfNotExist(pColumnName, pType, pAllowNull, -1, pExpression);
        }

        public static bool ColumnIsPk(DataColumn pCol) {
            // The column must belong to a table; PrimaryKey is never null, so a table without a
            // key gives false.
            return Array.IndexOf(pCol.Table.PrimaryKey, pCol) >= 0;
        }

        public static bool ColumnRenameSafe(DataTable pTable, string pDestColName, Type pColumnType, params string[] pSourceColumnNames) {
            if (!ColumnRenameSafe(pTable, pDestColName, pSourceColumnNames)) {
                ColumnAddSafe(pTable, pDestColName, pColumnType, true, null, null);
                return false;
            }
            return true;
        }

        private static bool ColumnRenameSafe(DataTable pTable, string pDestColName, params string[] pSourceColumnNames) {
            for (int i = 0; i < pSourceColumnNames.Length; i++) {
                string srcColName = pSourceColumnNames[i];
                if (pTable.Columns.Contains(srcColName)) {
                    pTable.Columns[srcColName].ColumnName = pDestColName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ustawia wartość domyślną i właściwość ReadOnly kolumny, jeżeli kolumna istnieje.
        /// </summary>
        /// <param name="pTable">Table zawiera kolumnę</param>
        /// <param name="pColumnName">Nazwa kolumny</param>
        /// <param name="pDefValue">Wartość domyślna kolumny</param>
        /// <param name="pReadOnly">Czy używamy readonly</param>
        [Obsolete("This method is obsolete; use DataTable.ColumnSetDefValueSafe(...) instead")]
        public static void ColumnSetDefValueSafe(DataTable pTable, string pColumnName, object pDefValue, bool pReadOnly) {
            // The default value and read-only flag are set only when the column exists; pReadOnly
            // false never clears an existing read-only flag.
            if (pTable.Columns.Contains(pColumnName)) {
                pTable.Columns[pColumnName].DefaultValue = pDefValue;
                if (pReadOnly) {
                    pTable.Columns[pColumnName].ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Zmienia nazwy kolumn na podstawie mapy nazw.
        /// </summary>
        /// <param name="pMapList">Mapa nazw do konwersji.</param>
        /// <param name="pTable">Tabela w których kolumny będą zmienione</param>
        /// <param name="pThrowWhenNoColumn">Gdy ustawione na true wyrzuca wyjątek, kiedy kolumna ze źródła nie istnieje w tabeli.</param>
        public static void ColumnsRename(BscMapList pMapList, DataTable pTable, bool pThrowWhenNoColumn) {
            foreach (StringPair sp in pMapList) {
                // Renames follow map order, so a later entry can rename a column that an earlier
                // entry just created.
                if (pTable.Columns.Contains(sp.KeySrc)) {
                    pTable.Columns[sp.KeySrc].ColumnName = sp.KeyDst;
                } else if (pThrowWhenNoColumn) {
                    throw new Exception($"Column don't exist: {sp.KeySrc}");
                }
            }
        }

        /// <summary>
        /// Sprawdza czy wszystkie tabele z listy tableNames istnieją w pDs.
        /// </summary>
        /// <param name="pDs">Sprawdzany DataSet</param>
        /// <param name="pTableNames">Lista nazw tabel</param>
        /// <returns>True jeżeli wszystkie tabele istnieją.</returns>
        public static bool ContainsTables(DataSet pDs, params string[] pTableNames) {
            // A null DataSet gives false, while an empty name list gives true.
            if (pDs == null) {
                return false;
            }
            foreach (var t in pTableNames) {
                if (!pDs.Tables.Contains(t)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Funkcja tworzy nową tabelę i kopiuje do niej wskazane wiersze.
        /// </summary>
        /// <param name="pRows">Wiersz tabeli do skopiowania.</param>
        public static DataTable CopyTable(DataRow[] pRows) {
            // The array must not be empty; the schema comes from the first row's table. ImportRow
            // keeps each row's state and values.
            var table = pRows[0].Table.Clone();
            foreach (var r in pRows) {
                table.ImportRow(r);
            }
            return table;
        }

        /// <summary>
        /// Tworzy kopię tabeli na podstawie tabeli źródłowej.
        /// </summary>
        /// <param name="pSrcTable">Tabela źródłowa</param>
        /// <param name="pIncludeColumns">Przekazuje listę kolumn, które zostaną skopiowane do tabeli docelowej. Pozostałe kolumny ze źródłowej są usuwane.</param>
        public static DataTable CopyTable(DataTable pSrcTable, params string[] pIncludeColumns) {
            var newTable = pSrcTable.Copy();
            // The source columns are enumerated while columns are removed from the copy, so the
            // collection being changed is not the one being walked.
            foreach (DataColumn column in pSrcTable.Columns) {
                // The name match is exact and case-sensitive.
                if (!pIncludeColumns.Contains(column.ColumnName)) {
                    newTable.Columns.Remove(column.ColumnName);
                }
            }
            return newTable;
        }

        [Obsolete("This method is obsolete; use DataRow.CopyValues(...) instead")]
        public static void CopyValues(DataRow pSrc, DataRow pDst, string pColList) {
            // The column list is split on ',' without trimming.
            foreach (var colName in pColList.Split(',')) {
                pDst[colName] = pSrc[colName];
            }
        }

        [Obsolete("This method is obsolete. Use DataRow.CopyValues() instead")]
        public static void CopyValuesSafe(DataRow pSrc, DataRow pDst) {
            foreach (DataColumn col in pSrc.Table.Columns) {
                if (pDst.Table.Columns.Contains(col.ColumnName)) {
                    pDst[col.ColumnName] = pSrc[col.ColumnName];
                }
                // The value is also copied into a Table.Column-named target when one exists, the
                // form used by the cross-join tables.
                if (pDst.Table.Columns.Contains(FullColumnName(col))) {
                    pDst[FullColumnName(col)] = pSrc[col.ColumnName];
                }
            }
        }

        /// <summary>
        /// Funkcja kopiuje kolumny z tabeli źródłowej do tabeli docelowej. Kopiuje tylko te kolumny, których nie ma w tabeli docelowej.
        /// Wykorzystywane do join.
        /// </summary>
        /// <param name="pSrcTbl">Tabela źródłowa</param>
        /// <param name="pDstTbl">Tabela docelowa</param>
        /// <param name="pColumns">Lista kolumn które zostaną skopiowane. Nie ma możliwości skopiowania kolumn o tej samej nazwie. Aby ominąć ten problem proszę użyć parametru pFullColumnsName.</param>
        /// <param name="pFullColumnsName">Proszę ustawić prametr na true aby w nazwie kolumny znalazła się nazwa tabeli źródłowej. Np.: Table.ColumnName.</param>
        private static void CopyColumns(DataTable pSrcTbl, DataTable pDstTbl, string pColumns, bool pFullColumnsName) {
            // Gives the wildcard for the source table, for example "dtCompany.*", or just ".*"
            // when full names are off.
            var srcTblAllColumns = (pFullColumnsName ? pSrcTbl.TableName : "") + ".*";
            foreach (DataColumn srcCol in pSrcTbl.Columns) {
                var dstColName = srcCol.ColumnName;
                if (pFullColumnsName) {
                    dstColName = FullColumnName(srcCol);
                }

                // Existing target columns are never replaced, so the joined columns added
                // beforehand keep their type.
                if (!pDstTbl.Columns.Contains(dstColName))
                    if ((pColumns.IndexOf(dstColName) >= 0) || (pColumns.Contains(srcTblAllColumns))) {
                        pDstTbl.Columns.Add(dstColName, srcCol.DataType);
                    }
            }
        }

        /// <summary>
        /// Funkcja tworzy tabelę z wszystkimi kombinacjami wierszy tabel kolumn pJoinedColumn1 i pJoinedColumn2 (cross join).
        /// Wiersze odpowiadające wartościom z pSelectedValues mają ustawioną flagę IsChecked na true.
        /// Wynikowa tabela jest dodawana do pDs.
        /// </summary>
        /// <param name="pDs">Obiekt w którym zostanie dodana wynikowa tabela</param>
        /// <param name="pJoinedColumn1">Kolumna z pierwszej tabeli</param>
        /// <param name="pJoinedColumn2">Kolumna z drugiej tabeli</param>
        /// <param name="pSelectedValues">Tabela z zaznaczonymi wartościami lub null</param>
        /// <param name="pAddedColumnList">Lista dodatkowych kolumn w postaci Tabela.Kolumna lub Tabela.*</param>
        /// <returns>Tabela z zaznaczonymi zależnościami.</returns>
        public static DataTable CrossJoinPrepare(DataSet pDs, DataColumn pJoinedColumn1, DataColumn pJoinedColumn2, DataTable pSelectedValues, string pAddedColumnList) {
            MsSqlSqlBuilder sqlBuilder = new MsSqlSqlBuilder();
            DataTable dtRelation1 = pJoinedColumn1.Table;
            DataTable dtRelation2 = pJoinedColumn2.Table;
            DataTable crossTable = new DataTable(dtRelation1.TableName + dtRelation2.TableName + "Con");
            // IsChecked is added first, so it sits at index 0; the two joined columns sit at 1 and
            // 2. newRow[0], CrossJoinSelectValues and CrossJoinToCon rely on this order.
            crossTable.Columns.Add("IsChecked", typeof(bool));
            crossTable.Columns.Add(pJoinedColumn1.ColumnName, pJoinedColumn1.DataType);
            crossTable.Columns.Add(pJoinedColumn2.ColumnName, pJoinedColumn2.DataType);

            // Extra columns are named Table.Column. For example, pAddedColumnList "dtCompany.*"
            // copies every dtCompany column as dtCompany.Name and so on.
            Data.CopyColumns(dtRelation1, crossTable, pAddedColumnList, true);
            Data.CopyColumns(dtRelation2, crossTable, pAddedColumnList, true);

            // Every row of the first table is paired with every row of the second. For example, 3
            // and 4 rows give 12 cross rows.
            foreach (DataRow firstRow in dtRelation1.Select()) {
                foreach (DataRow secondRow in dtRelation2.Select()) {
                    DataRow newRow = crossTable.NewRow();
                    newRow[0] = false;
                    // CopyValuesSafe fills both plain-named and Table.Column-named targets, so the
                    // two joined columns and the extra columns are all filled from each side.
                    Data.CopyValuesSafe(firstRow, newRow);
                    Data.CopyValuesSafe(secondRow, newRow);
                    crossTable.Rows.Add(newRow);
                }
            }

            //z pSelectedValues zaznacz checkboxy
            if (pSelectedValues != null) {
                foreach (DataRow dtRSelected in pSelectedValues.Select()) {
                    //tworzymy warunek dla wyboru
                    string exp = sqlBuilder.GetSqlColumnValuePair(dtRSelected, pJoinedColumn1.ColumnName)
                                 + " AND " + sqlBuilder.GetSqlColumnValuePair(dtRSelected, pJoinedColumn2.ColumnName);

                    // The filter is built from the joined column names, so pSelectedValues must
                    // have columns with those same names.
                    foreach (DataRow dtr in crossTable.Select(exp)) {
                        dtr["IsChecked"] = true;
                    }
                }
            }
            // AcceptChanges leaves the freshly built rows and their IsChecked marks as Unchanged,
            // so later edits to the checkboxes show up as changes.
            crossTable.AcceptChanges();
            pDs.Tables.Add(crossTable);
            return crossTable;
        }

        /// <summary>
        /// Ustawia flagę IsChecked na true dla wierszy pCrossTable odpowiadających wartościom z pSelectedValues.
        /// </summary>
        /// <param name="pCrossTable">Źródło (Wynik funkcji CrossJoinPrepare)</param>
        /// <param name="pSelectedValues">Zaznaczone wartości (get_Con)</param>
        /// <param name="pColNameValue1">Nazwa kolumny z tabeli pSelectedValues</param>
        /// <param name="pColNameValue2">Nazwa kolumny z tabeli pSelectedValues</param>
        public static void CrossJoinSelectValues(DataTable pCrossTable, DataTable pSelectedValues, string pColNameValue1, string pColNameValue2) {
            //poprzednio zaznaczone checkboxy
            var sqlBuilder = new MsSqlSqlBuilder();
            foreach (DataRow dtRSelected in pSelectedValues.Select()) {
                // Columns 1 and 2 of the cross table are the joined columns placed there by
                // CrossJoinPrepare.
                string exp = pCrossTable.Columns[1].ColumnName + " = {0} AND " + pCrossTable.Columns[2].ColumnName + " = {1}";
                exp = string.Format(exp, sqlBuilder.GetSqlValue(dtRSelected, pColNameValue1), sqlBuilder.GetSqlValue(dtRSelected, pColNameValue2));
                Data.SetValue(true, pCrossTable.Select(exp), "IsChecked");
            }
        }

        /// <summary>
        /// Przenosi zaznaczenia z tabeli cross join do tabeli con: dodaje wiersze zaznaczone, których brak w con,
        /// i usuwa z con wiersze, które nie są zaznaczone.
        /// </summary>
        /// <param name="pCrossJoinTable">Źródło</param>
        /// <param name="pConTable">Cel</param>
        public static void CrossJoinToCon(DataTable pCrossJoinTable, DataTable pConTable) {
            var sqlBuilder = new MsSqlSqlBuilder();
            foreach (DataRow crossJoinRow in pCrossJoinTable.Select()) {
                //tworzymy warunek dla wyboru
                string exp = sqlBuilder.GetSqlColumnValuePair(crossJoinRow, crossJoinRow.Table.Columns[1].ColumnName)
                             + " AND " + sqlBuilder.GetSqlColumnValuePair(crossJoinRow, crossJoinRow.Table.Columns[2].ColumnName);
                var currentRows = pConTable.Select(exp);
                //jeżeli w con nie ma zależności a w crossJoin jest tę zależność należy zapisać
                if (gm.cBoolNull(crossJoinRow[0]) && currentRows.Length == 0) {
                    var dtRowToSave = pConTable.NewRow();
                    Data.SetPrimaryKeyValue(dtRowToSave);
                    Data.SetSystemFields(dtRowToSave, DBNull.Value, DBNull.Value);
                    Data.CopyValuesSafe(crossJoinRow, dtRowToSave);
                    pConTable.Rows.Add(dtRowToSave);
                }
                // An unchecked pair that exists exactly once in con is deleted. Pairs with several
                // matches are left untouched.
                if (!gm.cBoolNull(crossJoinRow[0]) && currentRows.Length == 1) {
                    //jeżeli w con jest zależność a w crossJoin jej nie ma należy usunąć
                    currentRows[0].Delete();
                }
            }
        }

        /// <summary>
        /// Zwraca obiekt do wykonywanie zapytań bezpośrednio na obiekcie DataSet.
        /// </summary>
        public static Valsabex.Sql.DataSqlBuilder SqlBuilder { get => new Valsabex.Sql.DataSqlBuilder(); }

        /// <summary>
        /// Usuwa wiersze o zadanym stanie i zawierające wymagania pFilterExpression
        /// </summary>
        public static void DeleteRows(DataTable pTable, string pFilterExpression, DataViewRowState pRowState) {
            var lstRows = new List<DataRow>();
            // Rows are collected before any is deleted, so the deletions do not change the set
            // being worked on.
            lstRows.AddRange(pTable.Select(pFilterExpression, "", pRowState));
            DeleteRows(lstRows);
        }

        /// <summary>
        /// Usuwa wiersze o stanie reprezentowanym DataViewRowState.CurrentRows i zawierające wymagania pFilterExpression
        /// </summary>
        /// <see cref="DeleteRows(DataTable, string, DataViewRowState)"/>
        public static void DeleteRows(DataTable pTable, string pFilterExpression) {
            Data.DeleteRows(pTable, pFilterExpression, DataViewRowState.CurrentRows);
        }

        public static void DeleteRows(IEnumerable<DataRow> pRows) {
            foreach (DataRow r in pRows) {
                r.Delete();
            }
        }

        public static void DeleteRows(DataTable pTable) {
            foreach (DataRow r in pTable.Select()) {
                r.Delete();
            }
        }

        /// <summary>
        /// Pobiera listę tabel bezpośrednio zależnych (pRecursive=false) LUB rekursywnie wszystkich tabel podległych (pRecursive=true).
        /// </summary>
        /// <param name="pParentTable">Table macierzysta</param>
        /// <param name="pRecursive">true oznacza rekursywne sprawdzanie, false oznacza, że sprawdzane są tylko elementy bezpośrednio powiązane z pParentTable</param>
        public static List<DataTable> GetChildTables(DataTable pParentTable, bool pRecursive) {
            List<DataTable> childTables = new List<DataTable>();

            FillChildTables(pParentTable, childTables, pRecursive);

            return childTables;
        }

        /// <summary>
        /// Zwraca listę powtarzających się wartości ze wskazanej kolumny.
        /// </summary>
        /// <typeparam name="T">Typ pobieranej kolumny</typeparam>
        /// <param name="pDT">Obiekt DataTable z którego będzie pobrana kolumna</param>
        /// <param name="pColumnName">Pobierana kolumna</param>
        /// <returns>Lista wartości, które wystąpiły więcej niż raz (każde kolejne wystąpienie jest dodawane).</returns>
        public static List<T> GetDuplicateValuesList<T>(DataTable pDT, string pColumnName) {
            object prevValue = new object();
            List<T> duplicates = new List<T>();
            foreach (DataRow srcRow in pDT.Select("", pColumnName)) {
                // Sorting on the column puts equal values next to each other, so comparing each
                // value with the one before it finds the repeats. For example, 1,1,1,2 gives
                // [1,1]. The starting sentinel is a fresh object that equals nothing, so the first
                // row is never counted.
                if (prevValue.Equals(srcRow[pColumnName])) {
                    duplicates.Add((T)srcRow[pColumnName]);
                }
                prevValue = srcRow[pColumnName];
            }
            return duplicates;
        }

        public static object GetFirstValueSafe(DataSet pDs, string pTableName, string pColumnName, string pFilterExpression = "") {
            DataRow row = GetFirstRowSafe(pDs, pTableName, pFilterExpression);
            return row == null ? null : row[pColumnName];
        }

        public static object GetFirstValueSafe(DataTable pDataTable, string pColumnName, string pFilterExpression = "") {
            DataRow row = Data.GetFirstRowSafe(pDataTable, pFilterExpression);
            return row == null ? null : row[pColumnName];
        }

        /// <summary>
        /// Zwraca kolejną wartość dla kolumny na podstawie wartości minimalnej w pColumn.
        /// </summary>
        /// <param name="pColumn">Kolumna</param>
        /// <returns>Kolejna wartość</returns>
        public static Int64 GetNextValueInt64(DataColumn pColumn) {
            // Non-auto-increment columns use seed -1 and step -1, so new keys are negative and sit
            // below the existing ones.
            if (pColumn.AutoIncrement) {
                return GetNextValueInt64(pColumn, pColumn.AutoIncrementSeed, pColumn.AutoIncrementStep);
            }
            return GetNextValueInt64(pColumn, -1, -1);
        }

        /// <summary>
        /// Zwraca kolejną wartość na podstawie wartości minimalnej w pColumn z parametryzacją seed i step.
        /// </summary>
        /// <param name="pColumn">Kolumna</param>
        /// <param name="pIncrementSeed">Seed</param>
        /// <param name="pIncrementumStep">Increment Step</param>
        public static Int64 GetNextValueInt64(DataColumn pColumn, Int64 pIncrementSeed, Int64 pIncrementumStep) {
            // A positive minimum, or an empty table, gives the seed. Otherwise the step is added
            // to the minimum, so keys keep going down. For example, with seed -1 and step -1, a
            // minimum of 3 gives -1 and a minimum of -5 gives -6.
            Int64 nextValue = pIncrementSeed;
            if (pColumn.Table.Rows.Count > 0) {
                // MIN is worked out over the whole column with Compute, with no filter.
                nextValue = gm.cLngNull(pColumn.Table.Compute("MIN(" + pColumn.ColumnName + ")", ""));
                if (nextValue > 0) {
                    nextValue = pIncrementSeed;
                } else {
                    nextValue = nextValue + pIncrementumStep;
                }
            }
            return nextValue;
        }

        /// <summary>
        /// Zwraca primary key w jednym polu z separatorem ','.
        /// </summary>
        /// <param name="pTable">Tabela w z primary key</param>
        public static string GetPkName(DataTable pTable) {
            // The key columns are joined with ',', which makes a sort string for ImportRows.
            return BscConvert.AToString(pTable.PrimaryKey, ",");
        }

        /// <summary>
        /// Zwraca tablicę nazw wszystkich pól wchodzących w primary key.
        /// </summary>
        /// <param name="pTable">Tabela z primary key</param>
        /// <returns>Nazwy pól primary key w tablicy</returns>
        public static string[] GetPkNameTable(DataTable pTable) {
            return (new List<DataColumn>(pTable.PrimaryKey)).ConvertAll<string>(c => c.ToString()).ToArray();
        }

        /// <summary>
        /// Pobiera wartość klucza głównego na podstawie pRow.
        /// </summary>
        /// <param name="pRow">Wiersz z kluczem głównym</param>
        /// <returns>Wartość klucza głównego</returns>
        public static object GetPkValue(DataRow pRow) {
            // Only the first key column is read, so compound keys return just their first part.
            return pRow[pRow.Table.PrimaryKey[0]];
        }

        /// <summary>
        /// Pobiera wartość pierwszego wiersza z pierwszego pola klucza głównego.
        /// </summary>
        /// <param name="pDs">Obiekt z danymi</param>
        /// <param name="pTableName">Nazwa tabeli</param>
        /// <returns>Wartość pobrana z pierwszego wiersza na podstawie pierwszego pola klucza głównego.</returns>
        public static object GetPkValueFirstRow(DataSet pDs, string pTableName) {
            // The table must exist and have at least one row and a primary key.
            return pDs.Tables[pTableName].Rows[0][pDs.Tables[pTableName].PrimaryKey[0]];
        }

        /// <summary>
        /// Pobiera wartości wszystkich pól klucza głównego na podstawie pRow.
        /// </summary>
        /// <param name="pRow">Wiersz z kluczem głównym</param>
        /// <returns>Wartość klucza głównego</returns>
        public static object[] GetPkValues(DataRow pRow) {
            var list = new List<object>();
            foreach (var pk in pRow.Table.PrimaryKey) {
                list.Add(pRow[pk]);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Tworzy tabelę z podanych wierszy zawierającą wyłącznie kolumny klucza głównego.
        /// </summary>
        /// <param name="pRowTable">Wiersze źródłowe</param>
        /// <returns>Nowa tabela zawierająca wyłącznie kolumny klucza głównego</returns>
        public static DataTable GetPkValues(DataRow[] pRowTable) {
            // Rows are imported with every column, then all but the key columns are dropped. The
            // array must not be empty.
            var dt = pRowTable[0].Table.Clone();
            foreach (var r in pRowTable) {
                dt.ImportRow(r);
            }
            RemoveColumnsBeside(dt, GetPkNameTable(dt));
            return dt;
        }

        /// <summary>
        /// Pobiera wszystkie wartości pól wchodzących w primary key
        /// </summary>
        /// <param name="pRow">Wiersz z kluczem głównym</param>
        /// <returns>Wartość klucza głównego</returns>
        public static object[] GetPrimaryKeyValues(DataRow pRow) {
            var list = new object[pRow.Table.PrimaryKey.Length];
            for (int i = 0; i < list.Length; i++) {
                list[i] = pRow[pRow.Table.PrimaryKey[i]];
            }
            return list;
        }

        /// <summary>
        /// Bezpiecznie pobiera wiersz z tabeli pTableName z dataset.
        /// Gdy tabela nie istnieje lub pRowIndex>=tabela.Rows.Count to zwracane jest null.
        /// </summary>
        /// <param name="pDs">Obiekt z danymi</param>
        /// <param name="pTableName">Nazwa tabeli</param>
        /// <param name="pRowIndex">Index wiersza w .Rows</param>
        /// <returns>Wiersz lub null</returns>
        public static DataRow GetRowSafe(DataSet pDs, string pTableName, int pRowIndex) {
            // A negative index is not guarded against here.
            if (pDs.Tables.Contains(pTableName) && pDs.Tables[pTableName].Rows.Count > pRowIndex) {
                return pDs.Tables[pTableName].Rows[pRowIndex];
            }
            return null;
        }

        public static DataColumn[] GetSchemaDiff(DataTable pTable1, DataTable pTable2) {
            List<DataColumn> retCols = new List<DataColumn>();
            foreach (DataColumn c1 in pTable1.Columns) {
                if (!pTable2.Columns.Contains(c1.ColumnName)) {
                    retCols.Add(c1);
                }
            }
            return retCols.ToArray();
        }

        public static object GetValueSafe(DataRow pRow, string pColumnName) {
            if (pRow != null && pRow.Table.Columns.Contains(pColumnName)) {
                // A Deleted row has no Current version, so its Original value is returned instead;
                // other row states read Current.
                return pRow[pColumnName, pRow.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current];
            }

            // DBNull, not null, marks both a missing row and a missing column.
            return System.DBNull.Value;
        }

        public static object GetValueSafe(DataSet pDs, string pTableName, int pRowIndex, string pColumnName) {
            DataRow row = GetRowSafe(pDs, pTableName, pRowIndex);
            if (row != null && pDs.Tables[pTableName].Columns.Contains(pColumnName)) {
                return row[pColumnName];
            }

            return System.DBNull.Value;
        }

        public static object GetValueSafe(DataTable pTable, int pRowIndex, string pColumnName) {
            // The column name is not checked here, unlike the row index.
            return (pTable != null && pTable.Rows.Count > pRowIndex) ? pTable.Rows[pRowIndex][pColumnName] : System.DBNull.Value;
        }

        /// <summary>
        /// Zwraca listę wartości ze wskazanej kolumny rozdzielonych ','.
        /// </summary>
        /// <param name="pTable">Tabela odczytana z bazy</param>
        /// <param name="pColumnName">Kolumna</param>
        /// <returns>Lista wartości</returns>
        public static string GetValuesList(DataTable pTable, string pColumnName) {
            return GetValuesList(pTable.Select(), pColumnName);
        }

        public static string GetValuesList(DataRow[] pRows, string pColumnName) {
            var sqlBuilder = new MsSqlSqlBuilder();
            StringBuilder result = new StringBuilder();
            foreach(DataRow dr in pRows) {
                if (result.Length > 0) {
                    result.Append(",");
                }
                result.Append(sqlBuilder.GetSqlValue(dr, pColumnName));
            }
            return result.ToString();
        }

        /// <summary>
        /// Funkcja importuje do pDstTable wiersze pSrcRows.
        /// </summary>
        /// <param name="pSrcRows">Pobierane wiersze</param>
        /// <param name="pDstTable">Dodawane do tej tablicy</param>
        public static void ImportRows(IEnumerable<DataRow> pSrcRows, DataTable pDstTable) {
            foreach (var sr in pSrcRows) {
                pDstTable.ImportRow(sr);
            }
        }

        /// <summary>
        /// Funkcja importuje wiersze z pSrcTable do pDstTable.
        /// </summary>
        /// <param name="pSrcTable">Źródło</param>
        /// <param name="pDstTable">Cel</param>
        /// <param name="pStartIndex">Index wiersza początkowego w Rows tabeli pSrcTable</param>
        /// <param name="pCount">Liczba zaimportowanych wierszy</param>
        public static void ImportRows(DataTable pSrcTable, DataTable pDstTable, int pStartIndex, int pCount) {
            // Sorting on the primary key keeps paging stable between calls.
            ImportRows(pSrcTable, pDstTable, pStartIndex, pCount, Data.GetPkName(pSrcTable));
        }

        /// <summary>
        /// Funkcja importuje wiersze z pSrcTable do pDstTable.
        /// </summary>
        /// <param name="pSrcTable">Źródło</param>
        /// <param name="pDstTable">Cel</param>
        /// <param name="pStartIndex">Index wiersza początkowego w Rows tabeli pSrcTable.</param>
        /// <param name="pCount">Liczba zaimportowanych wierszy</param>
        /// <param name="pSort">Sortownanie (w połączeniu z pStartIndex)</param>
        public static void ImportRows(DataTable pSrcTable, DataTable pDstTable, int pStartIndex, int pCount, string pSort) {
            int i = 0;
            foreach (DataRow dr in pSrcTable.Select("", pSort)) {
                // Only rows in the window are imported. For example, start 10 and count 5 take
                // positions 10 to 14 of the sorted order.
                if (i >= pStartIndex && i < pStartIndex + pCount) {
                    pDstTable.ImportRow(dr);
                }
                i++;
            }
        }

        /// <summary>
        /// Sprawdza czy wartość w kolumnie zmodyfikowanego wiersza różni się od wartości oryginalnej.
        /// </summary>
        /// <param name="pRow">Wiersz</param>
        /// <param name="pColumnName">Kolumna</param>
        /// <returns>true jeżeli wartość uległa zmianie</returns>
        public static bool IsCellChanged(DataRow pRow, string pColumnName) {
            // Only Modified rows have both an Original and a Current version. Added, Unchanged and
            // Deleted rows always give false.
            return pRow.RowState == DataRowState.Modified && !IsDBEqual(pRow[pColumnName, DataRowVersion.Original], pRow[pColumnName, DataRowVersion.Current]);
        }

        /// <summary>
        /// Sprawdza czy wartości są takie same. Tablice byte[] są porównywane element po elemencie.
        /// </summary>
        /// <param name="pObj1">Obiekt</param>
        /// <param name="pObj2">Obiekt</param>
        /// <returns>true jeżeli są takie same, false nie są takie same.</returns>
        public static bool IsDBEqual(object pObj1, object pObj2) {
            // Both arguments must be non-null, because GetType is called on each. Values of
            // different runtime types never count as equal; for example, int 1 and long 1 give
            // false.
            if (pObj1.GetType() == pObj2.GetType()) {
                // Arrays would otherwise be compared by reference, so byte[] is compared element
                // by element.
                if (pObj1 is byte[]) {
                    return (pObj1 as byte[]).SequenceEqual(pObj2 as byte[]);
                }

                return Object.Equals(pObj1, pObj2);
            }
            return false;
        }

        /// <summary>
        /// Sprawdza czy w zmodyfikowanym wierszu zmieniła się wartość którejkolwiek kolumny.
        /// </summary>
        /// <param name="pRow">Wiersz</param>
        public static bool IsRowChanged(DataRow pRow) {
            foreach (DataColumn col in pRow.Table.Columns) {
                if (Data.IsCellChanged(pRow, col.ColumnName)) {
                    return true;
                }
            }
            return false;
        }

        public static DataTable JoinLeftTables(DataTable pFirstTable, DataTable pSecondTable, string pFirstJoinColumn, string pSecondJoinColumn,
            bool pAddPostfixToAllColumnsName) {
            return Data.JoinTables(pFirstTable, pSecondTable, new DataColumn[] { pFirstTable.Columns[pFirstJoinColumn] }, new DataColumn[] { pSecondTable.Columns[pSecondJoinColumn] }, pAddPostfixToAllColumnsName, JoinType.LeftJoin);
        }

        /// <summary>
        /// Join to tables in one, based on pFirstJoinColumns and pSecondJoinColumns.
        /// Remenber that rows with NULL values<em> are joined together</em> (unlike in SQL).
        /// </summary>
        /// <param name="pFirstTable">
        /// First table.
        /// </param>
        /// <param name="pSecondTable">
        /// Second table.
        /// </param>
        /// <param name="pFirstJoinColumns">
        /// First join columns.
        /// </param>
        /// <param name="pSecondJoinColumns">
        /// Second join columns.
        /// </param>
        /// <param name="pAddPostfixToAllColumnsName">
        /// Add postfix to all columns name from second table.
        /// </param>
        /// <param name="pJoinType">
        /// Inner join or left join
        /// </param>
        /// <returns>
        /// Joined table.
        /// </returns>
        public static DataTable JoinTables(DataTable pFirstTable, DataTable pSecondTable, DataColumn[] pFirstJoinColumns, DataColumn[] pSecondJoinColumns,
            bool pAddPostfixToAllColumnsName, JoinType pJoinType) {
            DataTable joined_table = new DataTable("Join");
            using (DataSet ds = new DataSet()) {
                const int firstTable = 0;
                const int secondTable = 1;
                // Copies are needed because a table can belong to only one DataSet, and the
                // relation below must join tables from the same set.
                ds.Tables.AddRange(new[] { pFirstTable.Copy(), pSecondTable.Copy() });
                DataColumn[] parentCols = new DataColumn[pFirstJoinColumns.Length];
                for (int i = 0; i < parentCols.Length; i++) {
                    parentCols[i] = ds.Tables[firstTable].Columns[pFirstJoinColumns[i].ColumnName];
                }
                DataColumn[] childCols = new DataColumn[pSecondJoinColumns.Length];
                for (int i = 0; i < childCols.Length; i++) {
                    childCols[i] = ds.Tables[secondTable].Columns[pSecondJoinColumns[i].ColumnName];
                }
                // The relation lives only in this private DataSet, built over copies, so the
                // caller's tables and relations stay untouched; false means no constraints are
                // created, so keys that fail to match raise no error.
                DataRelation relation = new DataRelation(string.Empty, parentCols, childCols, false);
                ds.Relations.Add(relation);
                for (int i = 0; i < pFirstTable.Columns.Count; i++) {
                    joined_table.Columns.Add(pFirstTable.Columns[i].Clone());
                }
                for (int i = 0; i < pSecondTable.Columns.Count; i++) {
                    DataColumn column = pSecondTable.Columns[i].Clone();
                    if (pJoinType == JoinType.LeftJoin) {
                        // Columns from the second table must accept null in a left join, because
                        // parents without a match have no values there.
                        column.AllowDBNull = true;
                    }
                    if (!pAddPostfixToAllColumnsName && !joined_table.Columns.Contains(pSecondTable.Columns[i].ColumnName)) {
                        joined_table.Columns.Add(column);
                    } else {
                        // Second-table columns are renamed when the flag asks for it or the name
                        // is already taken. For example, Id becomes Id_Second.
                        column.ColumnName = pSecondTable.Columns[i].ColumnName + "_Second";
                        joined_table.Columns.Add(column);
                    }
                }
                // One parent can match several children, so cloned Unique flags are cleared;
                // otherwise a repeated parent value in a one-to-many join would break the
                // uniqueness rule.
                foreach (DataColumn column in joined_table.Columns) {
                    column.Unique = false;
                }
                // Loading stays in BeginLoadData mode until EndLoadData, so notifications, index
                // upkeep and constraint checks wait until all rows are in; LoadDataRow with true
                // leaves each row Unchanged.
                joined_table.BeginLoadData();
                foreach (DataRow parent in ds.Tables[firstTable].Rows) {
                    DataRow[] children = parent.GetChildRows(relation);
                    // In a left join a parent with no children still gives one row; its shorter
                    // ItemArray fills only the first-table columns and leaves the second-table
                    // ones empty, which is why those columns were made nullable above.
                    if ((children == null || children.Length == 0) && pJoinType == JoinType.LeftJoin) {
                        //dopisywanie wierszy z tabeli 1 gdy nie ma ich w tabeli 2
                        joined_table.LoadDataRow(parent.ItemArray, true);
                        continue;
                    }

                    object[] parentArray = parent.ItemArray;
                    foreach (DataRow child in children) {
                        object[] childArray = child.ItemArray;
                        // The result row is the parent values followed by the child values, in the
                        // same order as the columns added above. For example, with 3 first-table
                        // columns and 2 second-table columns the array has 5 slots.
                        object[] joinedArray = new object[parentArray.Length + childArray.Length];
                        Array.Copy(parentArray, 0, joinedArray, 0, parentArray.Length);
                        Array.Copy(childArray, 0, joinedArray, parentArray.Length, childArray.Length);
                        joined_table.LoadDataRow(joinedArray, true);
                    }
                }

                joined_table.EndLoadData();
            }
            return joined_table;
        }

        /// <summary>
        /// Łączy pFirstTable z pSecondTable (inner join) w oparciu o pole pFirstJoinColumn i pSecondJoinColumn.
        /// Wszystkie kolumny z pFirstTable są połączone z polami z pSecondTable. Kolumny z pSecondTable, których nazwy
        /// występują już w wyniku, dostają postfix "_Second".
        /// </summary>
        /// <param name="pFirstTable">Tabela pierwsza (nie jest modyfikowana)</param>
        /// <param name="pSecondTable">Tabela druga (będzie ona przywiązana do pierwszej)</param>
        /// <param name="pFirstJoinColumn">Pole łączące</param>
        /// <param name="pSecondJoinColumn">Drugie pole łączące</param>
        /// <param name="pAddPostfixToAllColumnsName">Wszystkie nazwy kolumn z pSecondTable dostaną postfix "_Second"</param>
        /// <returns>Nowa tabela z polami z pFirstTable i pSecondTable. Na podstawie pFirstJoinColumn/pSecondJoinColumn</returns>
        public static DataTable JoinTables(DataTable pFirstTable, DataTable pSecondTable, string pFirstJoinColumn, string pSecondJoinColumn, bool pAddPostfixToAllColumnsName) {
            return JoinTables(pFirstTable, pSecondTable, new DataColumn[] { pFirstTable.Columns[pFirstJoinColumn] }, new DataColumn[] { pSecondTable.Columns[pSecondJoinColumn] }, pAddPostfixToAllColumnsName, JoinType.InnerJoin);
        }

        /// <summary>
        /// Przenosi wiersze dodane, zmienione i usunięte z pSrc do pDst.
        /// </summary>
        public static void Merge(DataTable pSrc, DataTable pDst) {
            DataColumn[] pkCols = pSrc.PrimaryKey;
            List<object> lstpkColValues = new List<object>();
            // Added rows are copied first, then modified rows, then deleted rows. The modified and
            // deleted passes find target rows with Rows.Find, which needs a primary key on pDst
            // whose columns line up with pSrc.PrimaryKey.
            foreach (DataRow srcRow in pSrc.Select("", "", DataViewRowState.Added)) {
                DataRow newRow = pDst.NewRow();
                Data.RowCopy(srcRow, newRow);
                pDst.Rows.Add(newRow);
            }

            DataRow[] drsEx = pSrc.Select("", "", DataViewRowState.ModifiedCurrent);
            foreach (DataRow srcRow in drsEx) {
                lstpkColValues.Clear();
                foreach (DataColumn col in pkCols) {
                    lstpkColValues.Add(srcRow[col]);
                }
                DataRow tarRow = pDst.Rows.Find(lstpkColValues.ToArray());

                Data.RowCopyChangesOnly(srcRow, tarRow);
            }

            drsEx = pSrc.Select("", "", DataViewRowState.Deleted);
            foreach (DataRow srcRow in drsEx) {
                lstpkColValues.Clear();
                foreach (DataColumn col in pkCols) {
                    // A deleted row has no Current version, so the key is read from Original;
                    // reading Current here would throw.
                    lstpkColValues.Add(srcRow[col, DataRowVersion.Original]);
                }
                DataRow tarRow = pDst.Rows.Find(lstpkColValues.ToArray());
                tarRow.Delete();
            }
        }

        private static void FillChildTables(DataTable pParentTable, List<DataTable> pChildTables, bool pRecursive) {
            foreach (DataRelation dtr in pParentTable.ChildRelations) {
                // The Contains check keeps each table only once and stops endless recursion on
                // cyclic relations.
                if (!pChildTables.Contains(dtr.ChildTable)) {
                    pChildTables.Add(dtr.ChildTable);
                    if (pRecursive) {
                        FillChildTables(dtr.ChildTable, pChildTables, pRecursive);
                    }
                }
            }
        }

        private static string FullColumnName(DataColumn pColumn) {
            return pColumn.Table.TableName + "." + pColumn.ColumnName;
        }

        public static void Merge(DataSet pSourceDs, DataSet pDestDs, params string[] pTables) {
            foreach (string t in pTables) {
                pDestDs.Merge(pSourceDs.Tables[t]);
            }
        }

        /// <summary>
        /// Przenosi zmiany na tylko pTableName bez merge wszystkich danych.
        /// </summary>
        /// <param name="pSrcDs">Dataset ze zmianami</param>
        /// <param name="pDstDs">Datatset docelowy</param>
        /// <param name="pTableName">Nazwa tabeli do złączenia tylko z wprowadzonymi zmianami w nowym datasecie</param>
        public static void MergeChangesOnly(DataSet pSrcDs, DataSet pDstDs, string pTableName) {
            MergeChangesOnly(pSrcDs, pDstDs, pTableName, new string[0]);
        }
        
        /// <summary>
        /// Przenosi zmiany na tylko pTableName bez merge wszystkich danych.
        /// </summary>
        /// <param name="pSrcDs">Dataset ze zmianami</param>
        /// <param name="pDstDs">Datatset docelowy</param>
        /// <param name="pTableName">Nazwa tabeli do złączenia tylko z wprowadzonymi zmianami w nowym datasecie</param>
        /// <param name="pExcludedColumns">Kolumny które zostaną wyłączone z mergu</param>        
        public static void MergeChangesOnly(DataSet pSrcDs, DataSet pDstDs, string pTableName, params string[] pExcludedColumns) {
            DataTable dtDst = pDstDs.Tables[pTableName];
            DataTable dtSrc = pSrcDs.Tables[pTableName];
            // When the destination lacks the table, an empty clone of the source schema is added
            // first, so every source row then arrives as a new row.
            if (dtDst == null) {
                dtDst = pSrcDs.Tables[pTableName].Clone();
                pDstDs.Tables.Add(dtDst);
            }
            MergeChangesOnly(dtSrc, dtDst, pExcludedColumns);
        }

        public static void MergeChangesOnly(DataTable pSrcTable, DataTable pDstTable) {
            // The destination needs a primary key for Find. Deleted source rows are left out, as
            // their key can no longer be read; deletions are not carried over.
            foreach (DataRow srcRow in pSrcTable.Select("", "", DataViewRowState.CurrentRows)) {
                DataRow dstRow = pDstTable.Rows.Find(Data.GetPrimaryKeyValues(srcRow));
                if (dstRow == null)/*add row to destination table*/{
                    dstRow = pDstTable.NewRow();
                    Data.RowCopy(srcRow, dstRow);
                    pDstTable.Rows.Add(dstRow);
                } else {
                    //copy only changed data
                    Data.RowCopyChangesOnly(srcRow, dstRow);
                }
            }
        }

        public static void MergeChangesOnly( DataTable pSrcTable, DataTable pDstTable, params string[] pExcludedColumns) {
        	// CurrentRows leaves out deleted source rows, so deletions are not carried over; the
        	// rows that are carried over are added or updated by primary key.
        	foreach (DataRow srcRow in pSrcTable.Select("", "", DataViewRowState.CurrentRows)) {
				var dstRow = pDstTable.Rows.Find(Data.GetPrimaryKeyValues(srcRow));
				if (dstRow == null)/*add row to destination table*/{
					dstRow = pDstTable.NewRow();
					Data.RowCopy(srcRow, dstRow);
					pDstTable.Rows.Add(dstRow);
				} else {
					//copy only changed data
					Data.RowCopyChangesOnly(srcRow, dstRow, pExcludedColumns);
				}
			}        	
        }        

        /// <summary>
        /// Przenosi zmiany na tylko wskazane tabele bez merge wszystkich danych. Tabele, których nie ma w pSrcDs, są pomijane.
        /// </summary>
        /// <param name="pSrcDs">Dataset ze zmianami</param>
        /// <param name="pDstDs">Datatset docelowy</param>
        /// <param name="pTablesOrder">Kolejność tabel</param>        
        public static void MergeChangesSafe(DataSet pSrcDs, DataSet pDstDs, params string[] pTablesOrder) {
            foreach (var tableName in pTablesOrder) {
                if (pSrcDs.Tables.Contains(tableName)){
                    MergeChangesOnly(pSrcDs, pDstDs, tableName);
                }  
            }  
        }

        /// <summary>
        /// Przenosi zmiany z tabeli pTableName i usuwa z pDstDs niezmienione wiersze, których nie ma w pSrcDs.
        /// </summary>
        /// <param name="pSrcDs">Dataset ze zmianami</param>
        /// <param name="pDstDs">Datatset docelowy</param>
        /// <param name="pTableName">Nazwa tabeli</param>
        public static void MergeChangesWithDeleted(DataSet pSrcDs, DataSet pDstDs, string pTableName) {
            MergeChangesOnly(pSrcDs, pDstDs, pTableName);
            DataTable dtDst = pDstDs.Tables[pTableName];
            DataTable dtSrc = pSrcDs.Tables[pTableName];
            // Only Unchanged destination rows are checked. Rows the merge just added or updated
            // are Added or Modified, so they are never deleted here.
            foreach (DataRow dstRow in dtDst.Select("", "", DataViewRowState.Unchanged)) {
                DataRow srcRow = dtSrc.Rows.Find(Data.GetPrimaryKeyValues(dstRow));
                if (srcRow == null) {
                    dstRow.Delete();
                }
            }
        }

        /// <summary>
        /// Dodaje do dataset tabelę pTable i dodatkowo wszystkie tabele zagłębione.
        /// </summary>
        /// <param name="pDs">Destination data set.</param>
        /// <param name="pTable">Must be in data set.</param>
        public static void MergeTableWithChildRelations(DataSet pDs, DataTable pTable) {
            if (pTable != null) {
                // The parent is merged first, so its table exists in pDs before the child
                // relations are copied.
                pDs.Merge(pTable);
                foreach (DataRelation dr in pTable.ChildRelations) {
                    MergeTableWithChildRelations(pDs, dr.ChildTable);
                    // AddDsRelation looks tables up by name in pDs, so the child table has to be
                    // merged before the relation is added.
                    if (!pDs.Relations.Contains(dr.RelationName)) {
                        AddDsRelation(pDs, dr);
                    }
                }
            }
        }

        public static void ReadOnlyOff(DataSet pDs) {
            // A null DataSet is accepted and ignored.
            if (pDs == null || pDs.Tables == null) {
                return;
            }
            foreach (DataTable dt in pDs.Tables) {
                ReadOnlyOff(dt);
            }
        }

        public static void ReadOnlyOff(DataTable pTable) {
            if (pTable == null || pTable.Columns == null) {
                return;
            }
            foreach (DataColumn c in pTable.Columns) {
                c.ReadOnly = false;
            }
        }

        public static void ReadOnlyOffSafe(DataTable pTable, params string[] pColumnName) {
            // Null or empty input is ignored.
            if (pTable == null || pColumnName == null || pColumnName.Length == 0) {
                return;
            }
            foreach (string c in pColumnName) {
                // Columns that do not exist are skipped, as are empty names.
                ReadOnlySafe(pTable, c, false);
            }
        }

        public static void ReadOnlyOn(DataSet pDs) {
            foreach (DataTable dt in pDs.Tables) {
                ReadOnlyOn(dt);
            }
        }

        public static void ReadOnlyOn(DataTable pTable) {
            foreach (DataColumn c in pTable.Columns) {
                c.ReadOnly = true;
            }
        }

        [Obsolete("This method is obsolete. Use DataTable.ReadOnlyOnSafe() instead")]
        public static void ReadOnlyOnSafe(DataTable pTable, params string[] pColumnName) {
            foreach (string c in pColumnName) {
                ReadOnlySafe(pTable, c, true);
            }
        }

        [Obsolete("This method is obsolete. Use DataTable.ReadOnlyOnSystemFields() instead")]
        public static void ReadOnlyOnSystemFields(DataTable pTable) {
            // The audit column names here are the same ones filled by SetSystemFields.
            ReadOnlyOnSafe(pTable, "CreatedOn");
            ReadOnlyOnSafe(pTable, "ModifiedOn");
            ReadOnlyOnSafe(pTable, "CreatedBy");
            ReadOnlyOnSafe(pTable, "ModifiedBy");
            ReadOnlyOnSafe(pTable, "OwnerId");
        }

        public static void RemoveTableSafe(DataSet pDs, string pTableName, bool pRemoveChildren = false) {
            if (pDs.Tables.Contains(pTableName)) {
                var table = pDs.Tables[pTableName];
                if (pRemoveChildren) {
                    // Child tables are collected before the relations are cleared, because
                    // GetChildTables walks ChildRelations and would find nothing afterwards.
                    var childTables = GetChildTables(table, true);
                    ClearTableRelations(table, true);
                    foreach (var childTable in childTables) {
                        childTable.Reset();
                        pDs.Tables.Remove(childTable);
                        childTable.Dispose();
                    }
                }
                // The table is looked up again by name before it is reset, removed and disposed;
                // child tables are dropped first so that no relation still points at it.
                table = pDs.Tables[pTableName];
                table.Reset();
                pDs.Tables.Remove(table);
                table.Dispose();
            }
        }

        public static void ClearTableSafe(DataSet pDs, string pTableName, bool pRemoveChildren = false) {
            if (pDs.Tables.Contains(pTableName)) {
                var table = pDs.Tables[pTableName];
                if (pRemoveChildren) {
                    foreach (DataRelation dr in table.ChildRelations) {
                        dr.ChildTable.Rows.Clear();
                    }
                }
                // With pRemoveChildren, only directly related child tables are cleared first, not
                // deeper levels.
                table.Rows.Clear();
            }
        }

        public static void ReplaceStringInRows(DataRow[] pRows, string pOldValue, string pNewValue, params string[] pColumnNames) {
            // With no rows there is nothing to replace, so it returns at once.
            if (pRows.Length == 0) {
                return;
            }
            foreach (string colName in pColumnNames) {
                foreach (DataRow dr in pRows) {
                    // Each cell is converted to a string before the replace and is always written
                    // back as a string.
                    dr[colName] = gm.cStrNull(dr[colName]).Replace(pOldValue, pNewValue);
                }
            }
        }

        public static void RowCopy(DataRow pSrcRow, DataRow pDstRow) {
            if (pDstRow != null) {
                foreach (DataColumn col in pSrcRow.Table.Columns) {
                    // The destination must have every source column; a missing one throws.
                    pDstRow[col.ColumnName] = pSrcRow[col.ColumnName];
                }
            }
        }

        public static bool RowCopyChangesOnly(DataRow pSrcRow, DataRow pDstRow, params string[] pSrcColExclude) {
            var excluded = new List<string>(pSrcColExclude);
            bool changed = false;
            if (pDstRow != null) {
                foreach (DataColumn col in pSrcRow.Table.Columns) {
                    // Values are compared with Equals, so equal values of the same type are
                    // skipped and the destination row does not become Modified without need.
                    // Returns true if any value was written.
                    if (!excluded.Contains(col.ColumnName) && !pDstRow[col.ColumnName].Equals(pSrcRow[col.ColumnName])) {
                        pDstRow[col.ColumnName] = pSrcRow[col.ColumnName];
                        changed = true;
                    }
                }
            }
            return changed;
        }

        public static bool RowCopyChangesOnly(DataRow pSrcRow, DataRow pDstRow) {
            return RowCopyChangesOnly(pSrcRow, pDstRow, new string[0]);
        }

        public static bool RowCopyChangesOnlySafe(DataRow pSrcRow, DataRow pDstRow) {
            bool changed = false;
            foreach (DataColumn col in pSrcRow.Table.Columns) {
                // Only columns present in both rows are compared; extra columns on either side are
                // ignored.
                if (pDstRow.Table.Columns.Contains(col.ColumnName) && !pDstRow[col.ColumnName].Equals(pSrcRow[col.ColumnName])) {
                    pDstRow[col.ColumnName] = pSrcRow[col.ColumnName];
                    changed = true;
                }
            }
            return changed;
        }

        public static bool RowCopyChangesOnlySafe(DataRow pSrcRow, DataRow pDstRow, params string[] pColList) {
            bool changed = false;
            foreach (string colName in pColList) {
                // A column is copied only when it exists in both rows and the values differ.
                if (pSrcRow.Table.Columns.Contains(colName) && pDstRow.Table.Columns.Contains(colName) && !pDstRow[colName].Equals(pSrcRow[colName])) {
                    pDstRow[colName] = pSrcRow[colName];
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Metoda usuwa wszystkie relacje i ograniczenia z DataSet.
        /// </summary>
        /// <param name="pDs">DataSet w którym będą usunięte wszystkie relacje</param>
        public static void ClearDsRelations(DataSet pDs) {
            foreach (DataTable dt in pDs.Tables) {
                // The loop runs backwards because RemoveAt shifts the later indices. The foreign
                // key constraint carrying the relation's name is dropped from the child table
                // before the relation itself.
                for (int i = dt.ChildRelations.Count - 1; i >= 0; i--) {
                    dt.ChildRelations[i].ChildTable.Constraints.Remove(dt.ChildRelations[i].RelationName);
                    dt.ChildRelations.RemoveAt(i);
                }
                // Clearing after the loop also drops the parent-side relations and any remaining
                // constraints, unique ones included.
                dt.ChildRelations.Clear();
                dt.ParentRelations.Clear();
                dt.Constraints.Clear();
            }
        }

        /// <summary>
        /// Metoda usuwa wszystkie wyrażenia w podanej tabeli
        /// </summary>
        /// <param name="pTable">Tabela w której będą usunięte</param>
        public static void ClearExpressions(DataTable pTable) {
            foreach (DataColumn dc in pTable.Columns) {
                // Setting Expression to "" turns a computed column into a plain one that keeps its
                // data type.
                if (!string.IsNullOrWhiteSpace(dc.Expression)) {
                    dc.Expression = "";
                }
            }
        }

        /// <summary>
        /// Usuwa wszystkie zależności w tabeli
        /// </summary>
        /// <param name="pTable">Tabela do oczyszczenia</param>
        /// <param name="pExcursive">True oznacza, że metoda zostanie wykonana rekurencyjnie</param>
        public static void ClearTableRelations(DataTable pTable, bool pExcursive) {
            // The loop runs backwards for the same index-shift reason. The child table is captured
            // before RemoveAt, because after that the relation can no longer be reached by this
            // index.
            for (int i = pTable.ChildRelations.Count - 1; i >= 0; i--) {
                DataTable childTable = pTable.ChildRelations[i].ChildTable;
                childTable.Constraints.Remove(pTable.ChildRelations[i].RelationName);
                pTable.ChildRelations.RemoveAt(i);
                if (pExcursive) {
                    ClearTableRelations(childTable, pExcursive);
                }
            }
            // Parent relations and all constraints of this table are dropped as well.
            pTable.ChildRelations.Clear();
            pTable.ParentRelations.Clear();
            pTable.Constraints.Clear();
        }

        public static DataColumn ColumnCopy(DataColumn pColumn) {
            // Only the listed properties are copied; Expression, DefaultValue and AutoIncrement
            // are not.
            return new DataColumn(pColumn.ColumnName, pColumn.DataType)
            {
                Caption = pColumn.Caption,
                AllowDBNull = pColumn.AllowDBNull,
                MaxLength = pColumn.MaxLength,
                ReadOnly = pColumn.ReadOnly,
                Unique = pColumn.Unique
            };
        }

        /// <summary>
        /// Przepisuje wiersze z pSrcTable.Select(pSrcFilter) do pDstTable.
        /// </summary>
        /// <param name="pSrcTable">Tabela źródłowa</param>
        /// <param name="pDstTable">Tabela docelowa</param>
        /// <param name="pSrcFilter">Filtr, taki jak stosuje się w DataTable.Select(pFilter).</param>
        public static void RowsCopy(DataTable pSrcTable, DataTable pDstTable, string pSrcFilter) {
            foreach (DataRow srcRow in pSrcTable.Select(pSrcFilter)) {
                DataRow newRow = pDstTable.NewRow();
                Data.RowCopy(srcRow, newRow);
                pDstTable.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Przepisuje wszystkie bieżące wiersze z pSrcTable do pDstTable.
        /// </summary>
        /// <param name="pSrcTable">Tabela źródłowa</param>
        /// <param name="pDstTable">Tabela docelowa</param>
        public static void RowsCopy(DataTable pSrcTable, DataTable pDstTable) {
            Data.RowsCopy(pSrcTable, pDstTable, "");
        }

        /// <summary>
        /// Przycina wartości w tabeli wg Trim().
        /// </summary>
        /// <param name="pTable">Tabela do przycinania</param>
        /// <param name="pColumns">Kolumny w tabeli (domyślnie wszystkie kolumny typu string)</param>
        public static void RowsTrim(DataTable pTable, params string[] pColumns) {
            if (pColumns == null || pColumns.Length == 0) {
                // With no columns given, all string columns are used.
                pColumns = GetStringColumns(pTable);
            }
            foreach (DataRow dr in pTable.Select()) {
                foreach (string key in pColumns) {
                    // Every listed cell is written back as a trimmed string.
                    dr[key] = gm.cStrNull(dr[key]).Trim();
                }
            }
        }

        private static string[] GetStringColumns(DataTable pTable) {
            var columns = new List<string>();
            foreach (DataColumn c in pTable.Columns) {
                if (c.DataType == typeof(string)) {
                    columns.Add(c.ColumnName);
                }
            }
            return columns.ToArray();
        }

        /// <summary>
        /// Zmienia wartości null w kolumnach typu string na puste napisy.
        /// </summary>
        /// <param name="pTable">Tabela do przetworzenia</param>
        /// <param name="pColumns">Kolumny w tabeli</param>
        public static void RemoveNulls(DataTable pTable, params string[] pColumns) {
            if (pColumns == null || pColumns.Length == 0) {
                pColumns = GetStringColumns(pTable);
            }
            foreach (DataRow dr in pTable.Select()) {
                foreach (string key in pColumns) {
                    if (dr[key] == DBNull.Value || dr[key] == null) {
                        // Only string columns are changed, even when a listed column has another
                        // type.
                        if (dr.Table.Columns[key].DataType == typeof(string)) {
                            dr[key] = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Przycina wartości w tabeli wg Trim. Jeżeli w polu jest więcej niż jedna spacja pomiędzy wyrazami
        /// to zastępuje je pojedynczą. Puste wartości są zamieniane na DBNull (gdy kolumna na to pozwala) lub pusty napis.
        /// </summary>
        /// <param name="pTable">Tabela do przycinania</param>
        /// <param name="pColumns">Kolumny w tabeli</param>
        public static void RowsAllTrim(DataTable pTable, params string[] pColumns) {
            if (pColumns == null || pColumns.Length == 0) {
                pColumns = GetStringColumns(pTable);
            }
            RowsAllTrim(pTable.Select(), pColumns);
        }
        private static void RowsAllTrim(IEnumerable<DataRow> pRows, params string[] pColumns) {
            foreach (DataRow dr in pRows) {
                foreach (string key in pColumns) {
                    string s = dr[key].ToString();
                    // Blank text becomes DBNull when the column allows null, otherwise an empty
                    // string.
                    if (string.IsNullOrWhiteSpace(s)) {
                        if (dr.Table.Columns[key].AllowDBNull) {
                            dr[key] = DBNull.Value;
                        } else {
                            dr[key] = "";
                        }
                    } else {
                        // Runs of spaces shrink to one and the ends are trimmed. For example, "  a
                        // b " becomes "a b". Only the space character is split on, so tabs stay.
                        dr[key] = string.Join(" ", s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
            }
        }

        /// <summary>
        /// Selects a filtered array of System.Data.DataRow objects from an System.Data.DataView, using the current System.Data.DataView.Sort.
        /// </summary>
        /// <param name="pView">View</param>
        /// <param name="pFilterExpression">The filter to apply to the rows contained in the System.Data.DataView.Table</param>
        /// <returns> An array of System.Data.DataRow objects that match the filter criteria.</returns>
        public static DataRow[] Select(DataView pView, string pFilterExpression) {
            return Select(pView, pFilterExpression, "");
        }

        /// <summary>
        /// Selects a filtered array of System.Data.DataRow objects from the System.Data.DataView
        /// </summary>
        /// <param name="pView">View</param>
        /// <param name="pFilterExpression">The filter to apply to the rows contained in the System.Data.DataView.Table</param>
        /// <param name="pSort">The expression used to sort the returned rows. or a default string ("") that indicates that no sort is applied</param>
        /// <returns> An array of System.Data.DataRow objects that match the filter criteria.</returns>
        public static DataRow[] Select(DataView pView, string pFilterExpression, string pSort) {
            // The caller's filter is combined with the view's RowFilter. For example, "A=1" plus
            // "B=2" gives "A=1 AND (B=2)". With an empty RowFilter the result is "A=1 AND ()",
            // which the Replace below cuts back to "A=1".
            string filterExpression = pView.RowFilter;
            if (pFilterExpression.Length > 0) {
                filterExpression = pFilterExpression + " AND (" + filterExpression + ")";
            }
            filterExpression = filterExpression.Replace(" AND ()", "");

            // The extra sort is added after the view's own sort, so the view's order wins. For
            // example, "Name" plus "Id" gives "Name,Id".
            string sortExpression = pView.Sort;
            if (pSort.Length > 0) {
                sortExpression = (sortExpression.Length > 0) ? (sortExpression + "," + pSort) : pSort;
            }
            // The view's RowStateFilter is kept, so the result has the same row states the view
            // shows.
            return pView.Table.Select(filterExpression, sortExpression, pView.RowStateFilter);
        }

        /// <summary>
        /// Sets row state to Added.
        /// </summary>
        /// <param name="pTable">Table to change row state.</param>
        public static void SetAddedRows(DataTable pTable) {
            // SetAdded works only on Unchanged rows, so the changes are accepted first. Rows that
            // were Deleted are removed by AcceptChanges and do not come back as Added.
            pTable.AcceptChanges();
            foreach (DataRow dr in pTable.Rows) {
                dr.SetAdded();
            }
        }

        /// <summary>
        /// Metoda ustawia AllowDBNull dla wszystkich kolumn tabeli.
        /// </summary>
        /// <param name="pTable">Tabela, w której zostanie ustawiona właściwość</param>
        /// <param name="pAllowNull">Nowa wartość AllowDBNull</param>
        public static void SetAllowDbNull(DataTable pTable, bool pAllowNull) {
            foreach (DataColumn c in pTable.Columns) {
                c.AllowDBNull = pAllowNull;
            }
        }

        /// <summary>
        /// Ustawia wartości kluczy głównych dla wszystkich wierszy tabeli.
        /// </summary>
        /// <param name="pTable">Tabela</param>
        public static void SetPrimaryKeyValue(DataTable pTable) {
            foreach (DataRow dr in pTable.Rows) {
                // Each row gets a key through SetPrimaryKeyValue with no column name given.
                SetPrimaryKeyValue(dr, null);
            }
        }

        /// <summary>
        /// Metoda ustawia wartości pól wykorzystywanych przez system do określania autora i czasu modyfikacji danych
        /// oraz identyfikator klienta (OwnerId).
        /// </summary>
        /// <param name="pRow">Wiersz danych z polami audytu</param>
        /// <param name="pCustomerId">ID Klienta</param>
        /// <param name="pUserId">ID Użytkownika który modyfikuje dane</param>
        public static void SetSystemFields(DataRow pRow, object pCustomerId, object pUserId) {
            Data.SetSystemFields(pRow, false, pCustomerId, pUserId);
        }

        /// <summary>
        /// Metoda ustawia wartości pól wykorzystywanych przez system do określania autora i czasu modyfikacji danych
        /// oraz identyfikator klienta (OwnerId).
        /// </summary>
        /// <param name="pRow">Wiersz danych z polami audytu</param>
        /// <param name="pReadOnly">Czy pole będzie tylko do odczytu.</param>
        /// <param name="pCustomerId">ID Klienta</param>
        /// <param name="pUserId">ID Użytkownika który modyfikuje dane</param>
        public static void SetSystemFields(DataRow pRow, bool pReadOnly, object pCustomerId, object pUserId) {
            // CreatedOn and ModifiedOn get the same local time when the row is filled.
            pRow.CellSetValueSafe("CreatedOn", DateTime.Now, pReadOnly);
            pRow.CellSetValueSafe("ModifiedOn", DateTime.Now, pReadOnly);
            pRow.CellSetValueSafe("CreatedBy", pUserId, pReadOnly);
            pRow.CellSetValueSafe("ModifiedBy", pUserId, pReadOnly);
            // OwnerId is never made read-only, whatever pReadOnly says.
            pRow.CellSetValueSafe("OwnerId", pCustomerId, false);
        }

        /// <summary>
        /// Ustawia wartości domyślne pól systemowych tabeli na podstawie danych użytkownika.
        /// </summary>
        [Obsolete("This method is obsolete. Use DataTable.SetSystemFields() instead")]
        public static void SetSystemFields(DataTable pTable, bool pReadOnly, User pUser) {
            // DefaultValue is fixed when this runs, so every row added later gets this same
            // timestamp, not its own insert time.
            ColumnSetDefValueSafe(pTable, "CreatedOn", DateTime.Now, pReadOnly);
            ColumnSetDefValueSafe(pTable, "ModifiedOn", DateTime.Now, pReadOnly);
            // A Guid column gets the user's Guid, any other type gets UserUid.
            if (GetColumnTypeSafe(pTable, "CreatedBy") == typeof(Guid)) {
                ColumnSetDefValueSafe(pTable, "CreatedBy", pUser.UserGuid, pReadOnly);
            } else {
                ColumnSetDefValueSafe(pTable, "CreatedBy", pUser.UserUid, pReadOnly);
            }
            if (GetColumnTypeSafe(pTable, "ModifiedBy") == typeof(Guid)) {
                ColumnSetDefValueSafe(pTable, "ModifiedBy", pUser.UserGuid, pReadOnly);
            } else {
                ColumnSetDefValueSafe(pTable, "ModifiedBy", pUser.UserUid, pReadOnly);
            }
            // OwnerId is never made read-only.
            ColumnSetDefValueSafe(pTable, "OwnerId", pUser.CustomerGuid, false);
        }

        public static void SetSystemFields(DataTable pTable, object pCustomerId, object pUserId) {
            Data.SetSystemFields(pTable, false, pCustomerId, pUserId);
        }

        public static void SetSystemFields(DataTable pTable, bool pReadOnly, object pCustomerId, object pUserId) {
            ColumnSetDefValueSafe(pTable, "CreatedOn", DateTime.Now, pReadOnly);
            ColumnSetDefValueSafe(pTable, "ModifiedOn", DateTime.Now, pReadOnly);
            ColumnSetDefValueSafe(pTable, "CreatedBy", pUserId, pReadOnly);
            ColumnSetDefValueSafe(pTable, "ModifiedBy", pUserId, pReadOnly);
            ColumnSetDefValueSafe(pTable, "OwnerId", pCustomerId, false);
        }

        public static void SetSystemFieldsWithPK(DataRow pRow, User pUser) {
            // Audit fields are set before the key.
            Data.SetSystemFields(pRow, false, pUser);
            SetPrimaryKeyValue(pRow, null);
        }

        /// <summary>
        /// Metoda ustawia wskazaną wartość do wskazanej kolumny, dla wierszy wskazanych filtrem pFilter.
        /// </summary>
        /// <param name="pValue">Wartość do zastąpienia</param>
        /// <param name="pTable">Tabela</param>
        /// <param name="pFilter">Filtr dla tabeli</param>
        /// <param name="pColumnName">Kolumna do zastąpienia</param>
        public static void SetValue(object pValue, DataTable pTable, string pFilter, string pColumnName) {
            Data.SetValue(pValue, pTable.Select(pFilter), pColumnName);
        }

        public static void SetValue(object pValue, IEnumerable<DataRow> pRows, string pColumnName) {
            foreach (DataRow dr in pRows) {
                dr[pColumnName] = pValue;
            }
        }

        /// <summary>
        /// Ustawia wartość w polu tylko jeżeli ten wiersz ma inną wartość, od wartości wchodzącej.
        /// </summary>
        /// <param name="pValue">Wartość do zastąpienia</param>
        /// <param name="pRow">Row w którym zostanie zastąpiona wartość nowa</param>
        /// <param name="pColumnName">Kolumna do zastąpienia</param>
        /// <returns>True jeżeli wartość uległa zmianie</returns>
        public static bool SetValueIfNew(object pValue, DataRow pRow, string pColumnName) {
            // The cell is written only when the value differs by IsDBEqual, so equal values keep
            // the row state. A value of a different runtime type counts as different.
            if (!Data.IsDBEqual(pRow[pColumnName, DataRowVersion.Current], pValue)) {
                pRow[pColumnName] = pValue;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Ustawia wartość w polu tylko jeżeli bieżąca wartość jest DBNull, a nowa wartość nie jest pusta.
        /// </summary>
        /// <param name="pValue">Wartość do zastąpienia</param>
        /// <param name="pRow">Row w którym zostanie zastąpiona wartość nowa</param>
        /// <param name="pColumnName">Kolumna do zastąpienia</param>
        public static void SetValueIfNull(object pValue, DataRow pRow, string pColumnName) {
            // Writes only into a DBNull cell. Both null and DBNull as the new value leave the cell
            // unchanged.
            if (pRow[pColumnName, DataRowVersion.Current] == DBNull.Value && pValue != null && pValue != DBNull.Value) {
                pRow[pColumnName] = pValue;
            }
        }

        public static void SqlBulkMapAllColumns(SqlBulkCopy pSqlBulk, DataTable pTable) {
            foreach (DataColumn col in pTable.Columns) {
                // Each column maps to a target column with the same name, so the target table's
                // names must match.
                pSqlBulk.ColumnMappings.Add(col.ColumnName, col.ColumnName);
            }
        }

        /// <summary>
        /// Metoda sprawdza, czy tabela pTable2 zawiera wszystkie kolumny z pTable1 oraz czy kolumny o tych samych nazwach mają te same typy i AllowDBNull.
        /// </summary>
        /// <param name="pTable1">Tabela wzorcowa</param>
        /// <param name="pTable2">Tabela sprawdzana</param>
        /// <param name="pAllowExtend">Wskazuje, czy pTable2 ma zostać rozszerzona o brakującą kolumnę, która istnieje w pTable1</param>
        /// <param name="pThrowExcWhenDiff">Wskazuje, czy metoda ma rzutować wyjątkami, gdy występują rozbieżności pomiędzy schematami</param>
        /// <returns>Metoda zwraca stan, czy schematy są tożsame</returns>
        public static bool VerifySchema(DataTable pTable1, DataTable pTable2, bool pAllowExtend, bool pThrowExcWhenDiff) {
            bool allEquals = true;
            foreach (DataColumn col1 in pTable1.Columns) {
                if (pTable2.Columns.Contains(col1.ColumnName)) {
                    DataColumn col2 = pTable2.Columns[col1.ColumnName];
                    bool typesAreEquals = col1.DataType == col2.DataType && col1.AllowDBNull == col2.AllowDBNull;
                    if (!typesAreEquals) {
                        allEquals = false;
                    }
                    // A type or AllowDBNull mismatch throws only on request, but a missing column
                    // without pAllowExtend always throws.
                    if (!typesAreEquals && pThrowExcWhenDiff) {
                        throw new Exception(string.Format("Column {0} has difference schema.", col1.ColumnName));
                    }
                } else {
                    if (pAllowExtend) {
                        // A column added to extend the table is always nullable, so rows already
                        // in pTable2 stay valid. Extending still makes the result false.
                        DataColumn col2 = Data.ColumnCopy(col1);
                        col2.AllowDBNull = true;
                        pTable2.Columns.Add(col2);
                        allEquals = false;
                    } else {
                        throw new Exception(string.Format("Column {0} don't exist.", col1.ColumnName));
                    }
                }
            }
            return allEquals;
        }

        public static string DataRowToString(DataRow pDataRow, params string[] pColumnNames) {
            var result = new StringBuilder();
            foreach (string colName in pColumnNames) {
                if (pDataRow.Table.Columns.Contains(colName)) {
                    result.Append(colName + ": " + (pDataRow[colName]?.ToString() ?? "null") + "; ");
                } else {
                    // An unknown column name throws instead of being skipped.
                    throw new ArgumentException("Column '" + colName + "' does not exist in DataRow.");
                }
            }
            if (result.Length > 0) {
                // Cuts the trailing "; ". For example, Id and Name give "Id: 1; Name: x".
                result.Length -= 2;
            }
            return result.ToString();
        }

        [Obsolete("This method is obsolete; use method DataTable.RowFirstOrDefault(...) instead")]
        public static DataRow GetFirstRowSafe(DataTable pTable, string pFilterExp, string pSort, DataViewRowState pRecordStates) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.RowFirstOrDefault(pTable, pFilterExp, pSort, pRecordStates);
        }

        [Obsolete("This method is obsolete; use method DataTable.RowFirstOrDefault(...) instead")]
        public static DataRow GetFirstRowSafe(DataTable pTable) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.RowFirstOrDefault(pTable, "", "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataTable.RowFirstOrDefault(...) instead")]
        public static DataRow GetFirstRowSafe(DataTable pTable, string pFilterExp) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.RowFirstOrDefault(pTable, pFilterExp, "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataTable.RowFirstOrDefault(...) instead")]
        public static DataRow GetRowSafe(DataTable pTable, string pFilterExp) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.RowFirstOrDefault(pTable, pFilterExp, "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataSet.RowFirstOrDefault(...) instead")]
        public static DataRow GetFirstRowSafe(DataSet pDs, string pTableName, string pFilterExp) {
            return Valsabex.Utils.Data.Extensions.DataSetExtensions.RowFirstOrDefault(pDs, pTableName, pFilterExp, "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataSet.RowFirstOrDefault(...) instead")]
        public static DataRow GetFirstRowSafe(DataSet pDs, string pTableName) {
            return Valsabex.Utils.Data.Extensions.DataSetExtensions.RowFirstOrDefault(pDs, pTableName, "", "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataSet.RowFirstOrDefault(...) instead")]
        public static DataRow GetRowSafe(DataSet pDs, string pTableName, string pFilterExp) {
            return Valsabex.Utils.Data.Extensions.DataSetExtensions.RowFirstOrDefault(pDs, pTableName, pFilterExp, "", DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataTable.RowsRemove(...) instead")]
        public static void RemoveRows(DataTable pTable, string pFilterExpression, DataViewRowState pRowState) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.RowsRemove(pTable, pFilterExpression, pRowState);
        }

        [Obsolete("This method is obsolete; use method DataTable.RowsRemove(...) instead")]
        public static void RemoveRows(DataTable pTable, string pFilterExpression) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.RowsRemove(pTable, pFilterExpression, DataViewRowState.CurrentRows);
        }

        [Obsolete("This method is obsolete; use method DataTable.ColumnsRemove(...) instead")]
        public static void RemoveColumns(DataTable pTable, params string[] pColumns) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnsRemove(pTable, pColumns);
        }

        [Obsolete("This method is obsolete; use method DataTable.ColumnsRemoveIfExist(...) instead")]
        public static void RemoveColumnsSafe(DataTable pTable, params string[] pColumns) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnsRemoveIfExist(pTable, pColumns);
        }

        [Obsolete("This method is obsolete; use method DataTable.ColumnsRemoveBeside(...) instead")]
        public static void RemoveColumnsBeside(DataTable pTable, string[] pColumns, bool pIsCaseSensitive) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnsRemoveBeside(pTable, pIsCaseSensitive, pColumns);
        }

        [Obsolete("This method is obsolete; use method DataTable.ColumnsRemoveBeside(...) instead")]
        public static void RemoveColumnsBeside(DataTable pTable, params string[] pColumns) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.ColumnsRemoveBeside(pTable, true, pColumns);
        }

        [Obsolete("This method is obsolete; use method DataTable.DistinctCast(...) instead")]
        public static List<string> DistinctString(DataTable pTable, string pColumnName) {
            return Valsabex.Common.Extensions.DataTableExtensions.DistinctCast<string>(pTable, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.Distinct(...) instead")]
        public static List<T> DistinctCast<T>(ICollection<DataRow> pRows, string pColumnName) {
            return Valsabex.Common.Extensions.DataRowExtensions.Distinct<T>(pRows, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.Distinct(...) instead")]
        public static List<object> Distinct(DataRow[] pRowTable, string pColumnName) {
            return Valsabex.Common.Extensions.DataRowExtensions.Distinct<object>(pRowTable, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.Distinct(...) instead")]
        public static List<T> Distinct<T>(IEnumerable<DataRow> pRows, string pColumnName) {
            return Valsabex.Common.Extensions.DataRowExtensions.Distinct<T>(pRows, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.Distinct(...) instead")]
        public static List<string> DistinctString(DataRow[] pRowTable, string pColumnName) {
            return Valsabex.Common.Extensions.DataRowExtensions.Distinct<string>(pRowTable, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRowView>.Distinct(...) instead")]
        public static List<T> Distinct<T>(DataRowView[] pDataRowView, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataRowExtensions.Distinct<T>(pDataRowView, pColumnName);
        }

        [Obsolete("This method is obsolete; use method DataTable.ListGetWithDeleted(...) instead")]
        public static List<T> GetListSafe<T>(DataTable pTable, string pColumnName, DataViewRowState pRowState) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ListGetWithDeleted<T>(pTable, pColumnName, pRowState);
        }

        [Obsolete("This method is obsolete; use method DataTable.ListGetWithDeleted(...) instead")]
        public static List<T> GetListSafe<T>(DataTable pTable, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.ListGetWithDeleted<T>(pTable, pColumnName, DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.ListGetWithDeleted(...) instead")]
        public static List<T> GetListSafe<T>(IEnumerable<DataRow> pRows, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataRowExtensions.ListGetWithDeleted<T>(pRows, pColumnName);
        }

        [Obsolete("This method is obsolete; use method DataTable.DistinctWithDeleted(...) instead")]
        public static List<T> DistinctSafe<T>(DataTable pTable, string pColumnName, DataViewRowState pRowState) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.DistinctWithDeleted<T>(pTable, pColumnName, pRowState);
        }

        [Obsolete("This method is obsolete; use method DataTable.DistinctWithDeleted(...) instead")]
        public static List<T> DistinctSafe<T>(DataTable pTable, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.DistinctWithDeleted<T>(pTable, pColumnName, DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.ListGetWithDeleted(...) instead")]
        public static List<T> DistinctSafe<T>(DataRow[] pRows, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataRowExtensions.ListGetWithDeleted<T>(pRows, pColumnName);
        }

        [Obsolete("This method is obsolete; use method DataTable.SetValue(...) instead")]
        public static void SetValue(object pValue, DataTable pTable, string pColumnName) {
            Valsabex.Utils.Data.Extensions.DataTableExtensions.SetValue(pTable, pValue, pColumnName);
        }

        [Obsolete("This method is obsolete; use method ICollection<DataRow>.SetValueIfNew(...) instead")]
        public static void SetValueIfNew(object pValue, DataRow[] pRows, string pColumnName) {
            foreach (DataRow dr in pRows) {
                SetValueIfNew(pValue, dr, pColumnName);
            }
        }

        [Obsolete("This method is obsolete; use method DataRow.SetValueIfColumnExists(...) instead")]
        public static void CellSetValueSafe(DataRow pRow, string pColumnName, object pValue) {
            Valsabex.Utils.Data.Extensions.DataRowExtensions.SetValueIfColumnExists(pRow, pValue, pColumnName);
        }

        [Obsolete("This method is obsolete; use method DataRow.SetPrimaryKeyValue(...) instead")]
        public static bool SetPrimaryKeyValue(DataRow pRow, string pColumnName = null) {
            return Valsabex.Common.Extensions.DataRowExtensions.SetPrimaryKeyValue(pRow, pColumnName);
        }

        [Obsolete("This method is obsolete; use method DataRow.SetSystemFields(...) instead")]
        public static void SetSystemFields(DataRow pRow, bool pReadOnly, User pUser) {
            Valsabex.Common.Extensions.DataRowExtensions.SetSystemFields(pRow, pReadOnly, pUser);
        }

        [Obsolete("This method is obsolete; use method DataRow.SetAuditFields(...) instead")]
        public static void SetAuditFields(DataRow pRow, bool pReadOnly, User pUser) {
            Valsabex.Common.Extensions.DataRowExtensions.SetAuditFields(pRow, pReadOnly, pUser);
        }

        [Obsolete("This method is obsolete; use method DataTable.GetColumnTypeSafe(...) instead")]
        private static Type GetColumnTypeSafe(DataTable pTable, string pColumnName) {
            return Valsabex.Utils.Data.Extensions.DataTableExtensions.GetColumnTypeSafe(pTable, pColumnName);
        }

        /// <summary>
        /// The numbers of these values are fixed, so they can be stored or passed as integers.
        /// </summary>
        public enum JoinType {
            InnerJoin = 0,
            LeftJoin = 1
        }
    }
}
