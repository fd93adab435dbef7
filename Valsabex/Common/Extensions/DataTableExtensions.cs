/*
 * Cleans, reshapes and fills DataTables, mostly in place: dropping empty columns and rows, finding
 * repeated or distinct values, giving the audit columns CreatedOn, ModifiedOn, CreatedBy,
 * ModifiedBy and OwnerId default values and read-only flags, paging rows into a new table,
 * building a quoted SQL list and reading CSV into a table. CSV reading goes from
 * ConvertToDataTableFromCsvStream to CreateTable for the header and to SplitString for each
 * non-blank line. The audit defaults all go through ColumnSetDefValueSafe.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Valsabex.Common.Properties;
using Valsabex.Utils.Data.Extensions;

namespace Valsabex.Common.Extensions
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Standardowe pola systemowe (audytowe)
        /// </summary>
        public readonly static string[] SystemFields = new string[] { "CreatedOn", "ModifiedOn", "CreatedBy", "ModifiedBy", "OwnerId" };

        /// <summary>
        /// Usuwanie kolumn z tabeli źródłowej, jeśli wszystkie wartości w tych kolumnach są puste
        /// Usuwanie jest najpierw z kolumny Exprssion - jeśli zawiera nazwy do skopiowanych
        /// kolumn anulowane (empty) to usuwanie kolumn spowodowało by błąd, że nie ma jakieś kolumny
        /// </summary>
        public static void ColumnsRemoveEmpty(this DataTable table)
        {
            // A column counts as filled once any row holds a non-null value whose text is not
            // blank, so a column holding only whitespace strings is removed too.
            var columnHasValue = new Dictionary<string, bool>();
            foreach (DataColumn c in table.Columns)
            {
                columnHasValue.Add(c.ColumnName, false);
            }
            foreach (DataRow dr in table.Rows)
            {
                foreach (DataColumn c in table.Columns)
                {
                    if (dr[c] != null && dr[c] != DBNull.Value)
                    {
                        if (!string.IsNullOrWhiteSpace(dr[c].ToString()))
                        {
                            columnHasValue[c.ColumnName] = true;
                        }
                    }
                }
            }
            // All empty columns lose their Expression before any is removed, so an empty computed
            // column that refers to another empty column does not block that column's removal;
            // columns that keep values keep their expressions.
            foreach (var x in columnHasValue)
                if (!x.Value) table.Columns[x.Key].Expression = null;

            foreach (var x in columnHasValue)
                if (!x.Value) table.Columns.Remove(x.Key);
        }

        /// <summary>
        /// Usuwa wiersze, w których zawiera pustą wartość w kolumnie.
        /// </summary>
        public static bool RemoveEmptyValues<T>(this DataTable table, string columnName)
        {
            bool result = false;
            var rowsToRemove = new List<DataRow>();

            if (table != null)
                if (table.Rows != null)
                    foreach (DataRow row in table.Rows)
                    {
                        // Deleted rows are skipped, since their current values cannot be read; a
                        // cell counts as empty when it is DBNull or its text is blank.
                        if (row.RowState != DataRowState.Deleted)
                            if (row[columnName] == System.DBNull.Value || string.IsNullOrWhiteSpace(row[columnName].ToString()))
                            {
                                rowsToRemove.Add(row);
                            }
                    }
            result = rowsToRemove.Count > 0;

            // Rows are removed only after the scan so that table.Rows is not changed while it is
            // enumerated; Rows.Remove takes each row out of the table rather than marking it
            // Deleted.
            foreach (var row in rowsToRemove)
                table.Rows.Remove(row);

            return result;
        }

        /// <summary>
        /// Zwraca listę nadmiarowych (Redundant) wartości dla kolumny
        /// </summary>
        public static List<T> RedundantValues<T>(this DataTable table, string columnName)
        {
            // A value enters distinctSet when first seen and redundantSet when seen again, so each
            // repeated value is listed once, in the order of its first repeat: values 1, 2, 1, 1,
            // 3, 2 give [1, 2].
            List<T> distinctSet = new List<T>();
            List<T> redundantSet = new List<T>();

            if (table != null)
                if (table.Rows != null)
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState != DataRowState.Deleted)
                        {
                            // The cell is unboxed straight to T, so T must match the column's
                            // DataType exactly, and DBNull cells fail unless T is object.
                            var value = (T)row[columnName];
                            if (!distinctSet.Contains(value)) distinctSet.Add(value);
                            else
                                if (!redundantSet.Contains(value)) redundantSet.Add(value);
                        }
                    }
            return redundantSet;
        }

        /// <summary>
        /// Jak Distinct<>, ale wyniki przed zwróceniem są rzutowane na typ
        /// </summary>
        public static List<T> DistinctCast<T>(this DataTable table, string columnName)
        {
            // Select() without arguments returns the current rows and leaves deleted ones out,
            // before Distinct<T> drops repeated values.
            return table.Select().Distinct<T>(columnName);
        }

        /// <summary>
        /// Oryginalna funcja Select nie pozwala uzyskać wierszy w statusie Deleted. Ta metoda ma parametr określający jakich wierszy szukać.
        /// Jeśli nie znaleziono żadnego wiersza, zgłaszany jest InvalidOperationException.
        /// </summary>
        public static List<DataRow> SelectWithDeleted(this DataTable table, string filterExp = "", string sort = "", DataViewRowState recordState = DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent)
        {
            // Empty filterExp and sort match every row in the chosen states; the Deleted flag in
            // the default recordState is what admits deleted rows.
            var foundRows = table.Select(filterExp, sort, recordState).ToList();
            if (foundRows.Any() == false)
                throw new InvalidOperationException(Resources.Extensions_NoMatchingRows);

            return foundRows;
        }

        /// <summary>
        /// Ustawia wartości domyślne pól systemowych (audytowych) w kolumnach tabeli
        /// </summary>
        public static void SetSystemFields(this DataTable table, bool readOnly, User user)
        {
            // Only DefaultValue is set, so existing rows keep their values; DateTime.Now is taken
            // once here, so every row added later gets the same timestamp.
            table.ColumnSetDefValueSafe("CreatedOn", DateTime.Now, readOnly);
            table.ColumnSetDefValueSafe("ModifiedOn", DateTime.Now, readOnly);

            if (table.GetColumnTypeSafe("CreatedBy") == typeof(Guid))
                table.ColumnSetDefValueSafe("CreatedBy", user.UserGuid, readOnly);
            else
                table.ColumnSetDefValueSafe("CreatedBy", user.UserUid, readOnly);

            if (table.GetColumnTypeSafe("ModifiedBy") == typeof(Guid))
                table.ColumnSetDefValueSafe("ModifiedBy", user.UserGuid, readOnly);
            else
                table.ColumnSetDefValueSafe("ModifiedBy", user.UserUid, readOnly);

            // OwnerId always gets false, so it is never made read-only here.
            table.ColumnSetDefValueSafe("OwnerId", user.CustomerGuid, false);
        }

        /// <summary>
        /// Dodaje kolumny z nazwami użytkowników dla kolumn CreatedBy i ModifiedBy (o ile są typu T)
        /// </summary>
        public static void AddSystemFieldsName<T>(this DataTable table, System.Collections.Generic.Dictionary<T, string> userDictionary)
        {
            var standardFields = new Dictionary<string, string>();
            standardFields.Add("CreatedBy", "CreatedByName");
            standardFields.Add("ModifiedBy", "ModifiedByName");

            foreach (KeyValuePair<string, string> item in standardFields)
            {
                // Only an id column of exactly type T is handled; for any other key type no name
                // column is added.
                if (table.Columns.Contains(item.Key))
                    if (table.Columns[item.Key].DataType == typeof(T))
                    {
                        table.ColumnAddIfNotExist(item.Value, typeof(string));

                        foreach (DataRow dr in table.Rows)
                        {
                            if (!dr.IsNull(item.Key) && userDictionary.ContainsKey(dr.Field<T>(item.Key)))
                                dr[item.Value] = userDictionary[dr.Field<T>(item.Key)];
                        }
                    }
            }
        }

        /// <summary>
        /// A missing column is ignored; readOnly false never clears a ReadOnly flag already set, it
        /// only leaves the flag as it is.
        /// </summary>
        public static void ColumnSetDefValueSafe(this DataTable table, string columnName, object defValue, bool readOnly)
        {
            if (table.Columns.Contains(columnName))
            {
                table.Columns[columnName].DefaultValue = defValue;
                if (readOnly)
                    table.Columns[columnName].ReadOnly = true;
            }
        }

        /// <summary>
        /// Ustawia pola systemowe (audytowe) jako ReadOnly na DataTable
        /// </summary>
        public static void ReadOnlyOnSystemFields(this DataTable table)
        {
            table.ReadOnlyOnSafe("CreatedOn");
            table.ReadOnlyOnSafe("ModifiedOn");
            table.ReadOnlyOnSafe("CreatedBy");
            table.ReadOnlyOnSafe("ModifiedBy");
            table.ReadOnlyOnSafe("OwnerId");
        }

        public static void ReadOnlyOnSafe(this DataTable table, params string[] columnNames)
        {
            foreach (var name in columnNames)
                table.SetReadOnlyIfExists(name, true);
        }

        /// <summary>
        /// Zamiana na wartość null w kolumnach typu DateTime zawierających datę #1899/12/30#
        /// </summary>
        public static void FixIxlarelDataTimeColumns(this DataTable sourceTable, Action<string> logMessage)
        {
            string dateColumn = string.Empty;
            // Each DateTime column gets its own filter such as Name = #1899/12/30#, with the name
            // unbracketed, so column names must be plain identifiers in the filter syntax.
            string dateLiteral = @"#1899/12/30#";

            foreach (DataColumn column in sourceTable.Columns)
            {
                if (column.DataType == typeof(DateTime))
                {
                    dateColumn = column.ColumnName;

                    // Select returns an array, so cells can be changed inside the loop; only that
                    // day at midnight matches, and values with a time part are kept.
                    foreach (DataRow dr in sourceTable.Select(dateColumn + " = " + dateLiteral))
                    {
                        dr[dateColumn] = DBNull.Value;

                        if (logMessage != null)
                            logMessage(sourceTable.TableName + " " + dateColumn + " = " + dateLiteral + " StoreUid: {0}");
                    }
                }
            }
        }

        /// <summary>
        /// Zamienia w kolumnach typu DateTime daty wcześniejsze niż 1753/01/01 na 1753/01/01 i loguje 
        /// informacje przez parametr Action<string> logMessage.
        /// </summary>
        public static void NormalizeDataTimeColumns(this DataTable sourceTable, Action<string> logMessage)
        {
            string dateColumn = string.Empty;
            string dateLiteral = @"#1753/01/01#";

            foreach (DataColumn column in sourceTable.Columns)
            {
                if (column.DataType == typeof(DateTime))
                {
                    dateColumn = column.ColumnName;

                    // Dates strictly before 1753-01-01 become that day at midnight, and an equal
                    // date is kept: 1600-05-10 becomes 1753-01-01.
                    foreach (DataRow dr in sourceTable.Select(dateColumn + " < " + dateLiteral))
                    {
                        dr[dateColumn] = new DateTime(1753, 1, 1);

                        if (logMessage != null)
                            logMessage(sourceTable.TableName + " " + dateColumn + " < " + dateLiteral + " StoreUid: {0}");
                    }
                }
            }
        }

        /// <summary>
        /// Zwraca taki sam DataTable, ale z ilością wierszy odpowiednią do parametrów partii.
        /// </summary>
        public static DataTable GetSubTableFromRange(this DataTable dataTable, int partNo, int partSize)
        {
            Asserts.Assert(partNo > 0, "Numeracja paczek powinna zaczynać się od 1");
            Asserts.Assert(partSize > 0, "Wielkość paczek powinna być większa niż 0");

            try
            {
                var subTable = new List<DataRow>();
                // If execution gets past the asserts, a non-positive partNo or partSize leaves
                // subTable empty, and an empty clone is returned.
                if (partNo > 0 && partSize > 0)
                {
                    // Powyżej wielkości sprawdzone. Tutaj numeracja od 1 na struktury od 0.
                    int end = partNo * partSize;
                    // Parts count from 1: partNo 3 with partSize 100 gives end 300 and start 200,
                    // so rows 200 to 299 are taken; with 250 rows only 200 to 249 are taken; with
                    // 150 rows start + 1 = 201 exceeds the count and nothing is taken.
                    int start = end - partSize;
                    if (start + 1 <= dataTable.Rows.Count)
                    {
                        for (int i = start; i < Math.Min(end, dataTable.Rows.Count); i++)
                        {
                            subTable.Add(dataTable.Rows[i]);
                        }
                    }
                }

                // CopyToDataTable throws on an empty sequence, so an empty selection returns
                // Clone(), which has the same columns and no rows; either result is a new table.
                return subTable.Count > 0 ? subTable.CopyToDataTable() : dataTable.Clone();
            }
            catch
            {
                // Any exception inside becomes a null result, so callers must handle a null table.
                return null;
            }
        }

        /// <summary>
        /// Zwraca listę wartości odpowiednich dla parametru IN w zapytaniu SQL
        /// </summary>
        /// <param name="removeEmptyFields">W wyniku nie będą obecne wartości pustych stringów</param>
        public static string ConvertColumnToSqlComaSeparatedList(this DataTable sourceTable, string columnName, bool removeEmptyFields = false)
        {
            // A null table or a missing column gives an empty string, as does a table with no
            // rows.
            if (sourceTable == null || sourceTable.Columns == null || !sourceTable.Columns.Contains(columnName))
                return string.Empty;

            List<string> commaSeparatedList = new List<string>();
            foreach (DataRow dr in sourceTable.Rows)
            {
                if (removeEmptyFields)
                {
                    if (!string.IsNullOrWhiteSpace(dr[columnName].cStrNull()))
                    {
                        // Each value is wrapped in single quotes after the quotes inside it are
                        // doubled, so it's and 12 give 'it''s','12'.
                        commaSeparatedList.Add("'" + dr[columnName].cStrNull().GetEscapedSqlServerSpecialCharacters() + "'");
                    }
                }
                else
                {
                    commaSeparatedList.Add("'" + dr[columnName].cStrNull().GetEscapedSqlServerSpecialCharacters() + "'");
                }
            }

            return string.Join(",", commaSeparatedList);
        }

        /// <summary>
        /// Zmiana kolejności kolumn w DataTable.
        /// </summary>
        public static void SetColumnsOrder(this DataTable sourceTable,  params string[] columns)
        {
            // Each listed column moves to the next position counting from 0, so the listed columns
            // come first in the given order and the rest keep their relative order: A, B, C, D
            // with (C, A) becomes C, A, B, D. A missing name yields a null column.
            int index = 0;
            foreach (var columnName in columns)
            {
                sourceTable.Columns[columnName].SetOrdinal(index);
                index++;
            }
        }
        /// <summary>
        /// Sprawdza, czy w tej tablicy istnieje owa kolumna i czy ma ustawione readonly(true)/
        /// </summary>
        public static bool CheckIfColumnIsReadOnlySafe(this DataTable sourceTable, string columnName)
        {
            var containsColumn = sourceTable.Columns.Contains(columnName);
            if (!containsColumn)
                return false;

            return sourceTable.Columns[columnName].ReadOnly;
        }
        /// <summary>
        /// Konwersja strumienia pamięci z formatu CSV do tablicy
        /// </summary>
        public static DataTable ConvertToDataTableFromCsvStream(this DataTable table, Stream stream, char separator = ',')
        {
            DataTable dataTable = null;
            using (StreamReader csvReader = new StreamReader(stream))
            {
                // The stream is rewound first, so it must support seeking and is always read from
                // its start; disposing the StreamReader also closes the stream.
                stream.Seek(0, SeekOrigin.Begin);
                dataTable = CreateTable(csvReader.ReadLine() ?? "", separator);
                while (!csvReader.EndOfStream)
                {
                    string contents = csvReader.ReadLine();
                    if (!string.IsNullOrWhiteSpace(contents))
                    {
                        // Fields fill columns in order; a line with more fields than header
                        // columns makes Rows.Add throw, and a shorter line leaves the remaining
                        // cells DBNull.
                        string[] rowData = SplitString(contents, separator);
                        dataTable?.Rows.Add(rowData);
                    }
                }
            }
            return dataTable;
        }
        /// <summary>
        /// Utworzenie domyślnej struktury tabeli wg nagłówka csv
        /// </summary>
        private static DataTable CreateTable(string header, char separator = ',')
        {
            string[] headers = SplitString(header, separator);
            // Each header field becomes a string column; a duplicate name makes AddRange throw,
            // and an empty one gets a default name when added.
            DataTable dataTable = new DataTable("BlobTable");
            var dataColumns = new List<DataColumn>();
            foreach (string column in headers)
            {
                dataColumns.Add(new DataColumn(column));
            }
            dataTable.Columns.AddRange(dataColumns.ToArray());

            return dataTable;
        }
        /// <summary>
        /// Podział tekstu linii csv na kolumny
        /// </summary>
        private static string[] SplitString(string inputString, char separator = ',')
        {
            var resultParts = new List<string>();
            // isQuoted is set by any quote met outside quotes, after which separators stay text
            // until isLastQuote marks a closing quote followed by the separator; isNewColumn marks
            // a separator that ends the field.
            bool isNewColumn = false;
            bool isQuoted = false;
            bool isLastQuote = false;
            System.Text.StringBuilder newString = new System.Text.StringBuilder();

            for (int i = 0; i <= inputString.Length - 1; i++)
            {
                if (inputString[i] == '"')
                {
                    if (!isQuoted)
                    {
                        isQuoted = true;
                        continue;
                    }

                    // A doubled quote inside quotes skips the first quote and keeps the second:
                    // "a""b" gives a"b.
                    if (i < inputString.Length - 1 && inputString[i + 1] == '"')
                    {
                        i++;
                    }
                    else
                    {
                        // A closing quote that ends the line adds the field at once; one before a
                        // separator is dropped and sets isLastQuote; any other quote inside quotes
                        // is kept as text.
                        if (i == inputString.Length - 1)
                        {
                            resultParts.Add(newString.ToString());
                            continue;
                        }
                        else if (inputString[i + 1] == separator)
                        {
                            isLastQuote = true;
                            continue;
                        }
                    }
                }

                // Outside quotes a separator always ends the field, but inside quotes only after
                // the closing quote: "x,y",z gives x,y and z.
                if ((inputString[i] == separator && isQuoted != false && isLastQuote != false)
                    || (inputString[i] == separator && !isQuoted && !isLastQuote))
                {
                    isNewColumn = true;
                }
                // The separator is appended and then stripped again when the field is flushed,
                // which yields an empty field between two separators: a,,b gives a, an empty field
                // and b.
                newString.Append(inputString[i]);

                // The last character always flushes what is left, so a trailing separator adds no
                // empty field: a, gives only a.
                if ((!isQuoted && !isLastQuote && isNewColumn != false) ||
                    (isQuoted && isLastQuote != false && isNewColumn != false) ||
                    i == inputString.Length - 1)
                {
                    if (newString[newString.Length - 1] == separator)
                    {
                        newString.Remove(newString.Length - 1, 1);
                    }
                    resultParts.Add(newString.ToString());

                    newString.Clear();
                    isNewColumn = false;
                    isQuoted = false;
                    isLastQuote = false;
                }
            }
            return resultParts.ToArray();
        }
        /// <summary>
        /// Dodaje do tabeli kolumnę z opisami ze słownika dla wartości klucza z kolumny kluczowej
        /// </summary>
        /// <param name="dt">Tabela do dodania kolumny z nazwami</param>
        /// <param name="dictionary">Słownik (z kluczami)</param>
        /// <param name="keyColumnName">Nazwa kolumny do dopasowana z Id (Key) słownika</param>
        /// <param name="descriptionColumnName">Nazwa kolumny dodawanej z nazwami znalezionymi w słowniku (Description)</param>
        public static void AddColumnWithDictionaryDescription(this DataTable dt, Dictionary dictionary, string keyColumnName, string descriptionColumnName, bool withKeyAsPrefix = true, string unknownKeySuffix = "nieznane")
        {
            string unknownKeyText = "";

            if (dt == null) return;

            // A suffix that neither starts with ( nor ends with ) is trimmed and wrapped, so the
            // default becomes (nieznane); one with either parenthesis is only trimmed, and a blank
            // one leaves unknownKeyText empty.
            if (!string.IsNullOrWhiteSpace(unknownKeySuffix))
                if (!unknownKeySuffix.StartsWith("(") && !unknownKeySuffix.EndsWith(")"))
                    unknownKeyText = "(" + unknownKeySuffix.Trim() + ")";
                else
                    unknownKeyText = unknownKeySuffix.Trim() ?? "";

            // A missing key column throws before the table is changed; a missing description
            // column is added as string.
            if (!dt.Columns.Contains(keyColumnName))
                throw new ArgumentException("Brak kolumny " + keyColumnName + ". Nie można określić wartości klucza słownika.", nameof(keyColumnName));

            if (!dt.Columns.Contains(descriptionColumnName))
                dt.Columns.Add(descriptionColumnName, typeof(string));

            dt.SetReadOnlyIfExists(descriptionColumnName, false);
            string key = "";
            string description = "";

            foreach (DataRow row in dt.Rows)
            {
                key = row[keyColumnName].cStrNull();

                // Rows with a blank key keep their description. The others get the trimmed text of
                // dictionary.GetValue, called with unknownKeyText as its second argument, and the
                // key is put in front when withKeyAsPrefix is set: key 7 and text Red give 7 -
                // Red.
                if (!string.IsNullOrWhiteSpace(key))
                {
                    description = string.Format("{0}", dictionary.GetValue(key, unknownKeyText)).Trim();

                    if (withKeyAsPrefix)
                        description = key + " - " + description;

                    row[descriptionColumnName] = description;
                }
            }
            dt.SetReadOnlyIfExists(descriptionColumnName, true);
        }
    }
}
