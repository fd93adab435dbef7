using System;
using Valsabex.Data;
using System.Data;
using LogClientInterface;
using System.Data.SqlServerCe;
using Valsabex.Common;
using System.IO;

namespace Valsabex.DataUtil
{
    /// <summary>
    /// Wraps one session on a SQL Server Compact file. Tables are created or widened to match
    /// in-memory DataTables before each save. Duplicate primary keys are allowed in offline tables.
    /// </summary>
    public class DataCacheSqlCe : ICacheSimple, IDisposable
    {
        // Stałe:
        #region Pola prywatne
        readonly string m_DbPass = "<db-password>";
        #endregion

        // Konstruktor:
        #region Konstruktor
        /// <param name="pDatabaseFilename">Plik źródłowy używanej bazy danych.</param>
        /// <param name="pPassword">Hasło do bazy.</param>
        public DataCacheSqlCe(string pDatabaseFilename, string pPassword)
        {
            m_DbPass = pPassword;
            Init(pDatabaseFilename);
        }
        /// <param name="pDatabaseFilename">Plik źródłowy używanej bazy danych.</param>
        public DataCacheSqlCe(string pDatabaseFilename)
        {
            Init(pDatabaseFilename);
        }
        void Init(string pDatabaseFilename)
        {
            // The folder is created first so that a new database file can be made in a path that
            // does not exist yet.
            Common.OperationFile.SafeCreateDirectory(Path.GetDirectoryName(pDatabaseFilename));
            Open(pDatabaseFilename);
        }
        void Open(string pDatabaseFilename)
        {
            FileName = pDatabaseFilename;
            // m_DbPass holds the constructor argument, or the field's initial value when the
            // one-argument constructor was used.
            DbSession = new MsSqlCeSession(FileName, m_DbPass);
            // Pozwalamy programowo wstawiać rekordy z tym samym kluczem w tabelach offline
            DbSession.PrimaryKeyRequest = false;
        }
        #endregion

        // Metody:
        /// <summary>
        /// Zwraca nową instancję połączonyą z bazą danych, z którą połączona jest bieżąca instancja.
        /// </summary>
        /// <returns>Instancja klasy <see cref="DataCacheSqlCe"/></returns>
        public DataCacheSqlCe GetNewConnection()
        {
            // The new instance opens its own session on the same file with the same password and
            // does not share this one.
            return new DataCacheSqlCe(FileName, m_DbPass);
        }
        /// <summary>
        /// Zwraca nazwę pliku z kopią zapasową.
        /// </summary>
        /// <param name="pLogFile">Instancja <see cref="ILogClient"/>, przez którą rejestrowane są zdarzenia podczas wykonywania metody.</param>
        /// <returns>Pełna ścieżka pliku z kopią zapasową bazy. <see langword="Null"/> w przypadku niepowodzenia.</returns>
        public string Backup(ILogClient pLogFile)
        {
            // The name is a 14-digit yyyyMMddHHmmss stamp, an underscore and the database file
            // name, so cache.sdf becomes <stamp>_cache.sdf. Two calls in the same second produce
            // the same name.
            string tmpBkpFile = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Path.GetFileName(FileName);
            return Backup(pLogFile, tmpBkpFile);
        }

     
        /// <summary>
        /// Zwraca nazwę pliku z kopią zapasową.
        /// </summary>
        /// <param name="pLogFile">Instancja <see cref="ILogClient"/>, przez którą rejestrowane są zdarzenia podczas wykonywania metody.</param>
        /// <param name="pBackupFileName">Nazwa pliku z kopią zapasową (same nazwa+ rozszerzenie bez ścieżki, gdzie zostanie ona zapisana).</param>
        /// <returns>Pełna ścieżka pliku z kopią zapasową bazy. <see langword="Null"/> w przypadku niepowodzenia.</returns>
        public string Backup(ILogClient pLogFile, string pBackupFileName)
        {
                // The copy is placed next to the database file. Only the file name of
                // pBackupFileName is meant to be given.
                string tmpBackupCopyFile = Path.Combine(Path.GetDirectoryName(FileName), pBackupFileName);
            try
            {
                pLogFile.WriteLog("Kopiowanie bazy do: " + tmpBackupCopyFile);
                // File.Copy does not overwrite. An existing target makes it throw, which is logged
                // below, and the existing file's path is still returned.
                File.Copy(FileName, tmpBackupCopyFile);             
            }
            catch (Exception ex)
            {                
                pLogFile.WriteLogExMsg(ex, "Podczas kopiowania bazy wystąpił błąd");
            }
            // Bez sprawdzenia przez klienta czy plik istnieje w środku metody zwracamy 'null' w przypadku niepowodzenia
            return File.Exists(tmpBackupCopyFile) ? tmpBackupCopyFile : null;
        }
        /// <summary>
        /// Zamyka połączenie z bazą danych.
        /// </summary>
        public void Close()
        {
            Dispose();
        }
        /// <summary>
        /// Tworzy nową tabelę w miejscowej bazie danych.
        /// </summary>
        /// <param name="pDs">Źródłowy zbiór danych.</param>
        /// <param name="pTableName">Źródłowa tablica zbioru danych.</param>
        public void CreateOffline(DataSet pDs, string pTableName)
        {           
            if (!DbSession.IsTableExist(pTableName))
            {
                // The DataSet must contain pTableName, otherwise Tables[...] yields null.
                string tmpCreateTableSql = DbSession.SqlBuilder.GetSqlCreateTable(pDs.Tables[pTableName]);
                DbSession.Execute(tmpCreateTableSql);
            }
            else
            {
                var tmpDs = new DataSet();               
                DbSession.SelectSchema(tmpDs, pTableName);

                // Only columns reported by GetSchemaDiff are added, each with its own ALTER
                // statement. The stored table is never recreated, so its rows stay.
                foreach (DataColumn dc in Common.Data.GetSchemaDiff(pDs.Tables[pTableName], tmpDs.Tables[pTableName]))
                {
                    string tmpAlterTableSql = DbSession.SqlBuilder.GetSqlAlterTable(pTableName, dc);
                    DbSession.Execute(tmpAlterTableSql);
                }
            }
        }
        /// <summary>
        /// Usuwa bazę offline.
        /// </summary>
        public void DeleteOffline()
        {
            // Close sets DbSession to null, which is why Open below must create a new session.
            if (DbSession != null) Close();
            try
            {
                File.Delete(FileName);
            }

            finally
            {
                // Runs even if the delete throws, so the instance keeps a session on the same
                // path. The delete exception still propagates.
                Open(FileName);
            }
        }
        public void DropTable(string pTable)
        {            
            DbSession.Execute("DROP TABLE " + pTable);            
        }
        /// <summary>
        /// Ładuje do wskazanego zbioru tablicę z offline pochodzącą z wybranej bazy SQL CE.
        /// </summary>
        /// <param name="pDs">Zbiór docelowy.</param>
        /// <param name="pTableName">Nazwa źródłowej tablicy offline.</param>
        public void LoadOffline(DataSet pDs, string pTableName)
        {
            LoadOffline(pDs, pTableName, "");
        }
        /// <summary>
        /// Ładuje do wskazanego zbioru tablicę z offline pochodzącą z wybranej bazy SQL CE.
        /// </summary>
        /// <param name="pDs">Zbiór docelowy.</param>
        /// <param name="pTableName">Nazwa źródłowej tablicy offline.</param>
        /// <param name="pWhere">Selekcja wierszy.</param>
        public void LoadOffline(DataSet pDs, string pTableName, string pWhere)
        {
            // A table absent from the offline file leaves pDs unchanged without raising an error.
            if (DbSession.IsTableExist(pTableName))
            {
                string tmpSelectMasterSql = "SELECT * FROM " + pTableName;
                // An empty pWhere loads every row. A null pWhere throws here. The filter text is
                // appended to the SQL as given.
                if (pWhere.Length > 0)
                    tmpSelectMasterSql += " WHERE " + pWhere;
                DbSession.Select(pDs, pTableName, tmpSelectMasterSql, true);
            }
        }
        /// <summary>
        /// Wstępnie przygotowuje tablicę w zbiorze cache dla wskazanej tabliczy w zbiorze z danymi webservisu.
        /// </summary>
        /// <param name="pCacheDs">Zbiór cache z lokalnymi danymi offline.</param>
        /// <param name="pWsDs">Zbiór danych z webservisu.</param>
        /// <param name="pTableName">Nazwa przetwarzanej tabeli.</param>
        public void PrepareOffline(DataSet pCacheDs, DataSet pWsDs, string pTableName)
        {
            // Dodajemy nową tabelę
            if (!pCacheDs.Tables.Contains(pTableName))
            {
                // Clone copies only the schema, so the new cache table starts empty.
                pCacheDs.Tables.Add(pWsDs.Tables[pTableName].Clone());
            }

            else // Aktualizujemy istniejącą tabelę
            {
                // A schema mismatch drops the cached table together with any unsaved row changes,
                // then reloads it from the offline file. If the file has no such table, none is
                // added back.
                if (Common.Data.GetSchemaDiff(pWsDs.Tables[pTableName], pCacheDs.Tables[pTableName]).Length > 0)
                {
                    pCacheDs.Tables.Remove(pTableName);
                    LoadOffline(pCacheDs, pTableName);
                }              
            }
        }
        /// <summary>
        /// Próbuje naprawić (w przypadku jej uszkodzenia) bazę danych.
        /// </summary>
        /// <param name="pLogFile">Instancja <see cref="ILogClient"/>, przez którą rejestrowane są zdarzenia podczas wykonywania metody.</param>
        /// <returns><see langword="True"/>, gdy operacja się powiodła, <see langword="False"/> w przeciwnym razie.</returns>
        public bool Repair(ILogClient pLogFile)
        {
            return Repair(pLogFile, true);
        }
        /// <summary>
        /// Próbuje naprawić (w przypadku jej uszkodzenia) bazę.
        /// </summary>
        /// <param name="pLogFile">Instancja <see cref="ILogClient"/>, przez którą rejestrowane są zdarzenia podczas wykonywania metody.</param>
        /// <param name="pRecoverCorruptedRows"></param>
        /// <returns><see langword="True"/>, gdy operacja się powiodła, <see langword="False"/> w przeciwnym razie.</returns>
        public bool Repair(ILogClient pLogFile, bool pRecoverCorruptedRows)
        {
            RepairOption tmpRecoverCorruptedRows;            
            if (pRecoverCorruptedRows) tmpRecoverCorruptedRows = RepairOption.RecoverCorruptedRows;
            else tmpRecoverCorruptedRows = RepairOption.DeleteCorruptedRows;
            if (FileName.Length == 0)
            {
                pLogFile.WriteLog("Próba naprawienia bazy nie powiodła się: brak poprzednio otwartej sesji");
                return false;
            }

            // Nie przejmuj własnością obiektów bieżącej instancji '_dbs'
            pLogFile.WriteLog("Próba naprawy bazy: " + FileName);          
            
            // Closing here leaves DbSession null. The copy and the repair then run with this
            // instance holding no connection to the file.
            Close();
            // The backup result is not checked, so the repair goes ahead even when no copy was
            // made.
            Backup(pLogFile);
           
            try
            {
                MsSqlCeSession.Repair(FileName, m_DbPass, tmpRecoverCorruptedRows);                
            }

            catch (Exception ex)
            {
                pLogFile.WriteLogExMsg(ex, "Podczas procedury naprawy bazy wystąpił błąd");
            }
            
            // Reopened even when the repair threw, so the instance always ends with a live
            // session. IsCorrupted reads that session's login error.
            Open(FileName);
            
            // Only native error 25017 on the reopened session counts as corruption. Any other
            // outcome reports success.
            bool isRepaired = !IsCorrupted;

            if (isRepaired)
                pLogFile.WriteLog("Baza naprawiona pomyślnie.");
            else 
                pLogFile.WriteLog("Baza nie została naprawiona.");

            return isRepaired;
        }
        /// <summary>
        /// Zapisuje wskazaną tabelę do bazy danych offline.
        /// </summary>
        /// <param name="ds">Zbiór danych, z którego pochodzi wybrana tabela.</param>
        /// <param name="tableName">Wybrana tabela.</param>
        /// <param name="optimisticConcurrencyChecksEnabled"><see langword="True"/> aby przedsięwzięte były check'i optymistycznej współbieżności, <see langword="False"/> w przeciwnym razie.</param>
        public void SaveOffline(DataSet ds, string tableName, bool optimisticConcurrencyChecksEnabled = true)
        {            
            CreateOffline(ds, tableName);
            DbSession.Update(ds, tableName, 1, false, optimisticConcurrencyChecksEnabled, true);
        }
        /// <summary>
        /// Zapisuje wskazaną tabelę do bazy danych offline. Uwaga: Jeśli tabela nie należy do zbioru danych (jest to jeszcze nedozwolone), zostanie anonimowo do niego dodany.
        /// </summary>
        /// <param name="table">Tabela z danymi.</param>
        /// <param name="optimisticConcurrencyChecksEnabled"><see langword="True"/> aby przedsięwzięte były check'i optymistycznej współbieżności, <see langword="False"/> w przeciwnym razie.</param>
        /// <remarks>Zmiana kolejności parametrów: <see langword="Public"/> overload  <c>SaveOffline(table, optimisticConcurrencyChecksEnabled)</c> jest tylko skrótem dla metody <c>SaveOffline(ds, tableName, optimisticConcurrencyChecksEnabled)</c> i nie może zostać przeciążona jako niemożliwa, gdyż parametry sygnatury <c>SaveOffline(DataTable, bool)</c> i <c>SaveOffline(DataSet, string)</c> koliduje z sobą (<c>DataSet</c> <=> <c>DataTable</c> <=> <c>bool</c> i <c>string</c> <=> <c>DataSet</c> <=> <c>bool</c>) (społeczność programistów Microsoft .Net). </remarks>
        /// <remarks>Ref: <seealso href="https://blogs.msdn.microsoft.com/ericlippert/2004/04/09/why-cant-the-compiler-resolve-this-overloading-ambiguity/"/>. In field ‘Argument Type’ statement 'Implicit conversion from argument’s expression tree type to parameter’s CLR type'.</remarks>
        public void SaveOffline(DataTable table, bool optimisticConcurrencyChecksEnabled = true)
        {          
            // Recorded before the temporary DataSet is attached, because table.DataSet is non-null
            // afterwards.
            bool tblHasDataSet = table.DataSet != null;
            if (!tblHasDataSet)
            {
                // Anonimowy zbiór danych. Usunięty automatycznie przez GC
                var ds = new DataSet();
                // CreateOffline and Update work on a DataSet plus a table name, so a detached
                // table is hosted in a throwaway set for this call.
                ds.Tables.Add(table);
            }
            CreateOffline(table.DataSet, table.TableName); // Jeśli tabela nie należy do zbioru danych zostanie do niego telaz dodana
            DbSession.Update(table.DataSet, table.TableName, 1, false, optimisticConcurrencyChecksEnabled, true);
            // Detach the table again only if it had no DataSet on entry. A DataTable can belong to
            // only one DataSet, so the caller gets it back free to be added elsewhere.
            if (!tblHasDataSet) table.DataSet?.Tables.Remove(table);  // Usuwamy tabelę ze zgórśtwa danych, jeśli tam dotychczas nie było
        }
        #region Właściwości
        /// <summary>
        /// Czy baza jest uszkodzona (prawe przypadku braku połączenia - instancji obiektu i wyjątku otwierania połączenia, tzn oba warunki muszą być spełnione).
        /// </summary>
        public bool IsCorrupted
        {
            get
            {
                var isCorrupted = false;
                if (DbSession != null)
                {
                    // With no session, which is the state after Close or Dispose, the database is
                    // reported as not corrupted.
                    if (DbSession.LoginException is SqlCeException lEx && lEx.NativeError == 25017) isCorrupted = true;
                }
                return isCorrupted;
            }
        }
        public MsSqlCeSession DbSession { get; private set; }
        public string FileName { get; private set; }
        #endregion
        #region Implementacja ICacheSimple
        /// <summary>
        /// Sprawdza czy istnieje tabela z wybraną nazwą.
        /// </summary>
        /// <param name="pTableName">Nazwa sprawdzanej tabeli.</param>
        /// <returns>True, jeśli tabela istnieje; w przeciwnym razie wartość False.</returns>
        public bool IsTableExist(string pTableName)
        {
            return DbSession.IsTableExist(pTableName);
        }
        /// <summary>
        /// Sprawdza czy istnieje kolumna z wybraną nazwą.
        /// </summary>
        /// <param name="pTableName">Nazwa tabeli sprawdzanej kolumny.</param>
        /// <param name="pColumnName">Nazwa sprawdzanej kolumny.</param>
        /// <returns>True, jeśli kolumna istnieje; w przeciwnym razie wartość False.</returns>
        public bool IsColumnExist(string pTableName, string pColumnName)
        {
            return DbSession.IsColumnExist(pTableName, pColumnName);
        }
        public void Save(DataTable table, bool optimisticConcurrencyChecksEnabled = true)
        {
            // SaveOffline(DataTable, bool) also takes a table that belongs to no DataSet.
            SaveOffline(table, optimisticConcurrencyChecksEnabled);
        }
        public void Load(DataSet pDs, string pTableName, string pWhere)
        {
            LoadOffline(pDs, pTableName, pWhere);
        }
        public void LoadSql(DataSet pDs, string pTableName, string pSql)
        {
            DbSession.Select(pDs, pTableName, pSql, true);
        }
        public void ExecSql(string pSql)
        {
            DbSession.Execute(pSql);
        }
        #endregion
        #region Implementacja IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }        
        /// <summary>
        /// The only release is closing the session. Nothing is done when called with false.
        /// </summary>
        protected virtual void Dispose(bool releaseManagedResources)
        {
            if (releaseManagedResources)
            {              
                DbSession?.CloseConnection();
                DbSession = null;
            }
        }
        #endregion
    }
}
