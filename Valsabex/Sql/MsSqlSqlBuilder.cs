/*
 * Generates T-SQL text for SQL Server in two styles. Methods that take a BscSqlParameterCollection
 * choose INSERT and UPDATE columns by each parameter's ScriptTo flags and build the WHERE from
 * parameters marked Pk. GetInsertUpdateSql and its variants join these parts into one IF EXISTS
 * upsert. Methods that take a DataRow read the row's values and its table's primary key to build
 * SELECT, INSERT, UPDATE or an IF EXISTS merge. Values go into the text as literals through
 * GetSqlValue, while GetSqlParam builds a SqlParameter for binding instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valsabex.Common;

namespace Valsabex.Sql
{
  public class MsSqlSqlBuilder : SqlBuilder, ISqlBuilder
  {
    /// <summary>
    /// Null and DBNull give IS NULL, since = NULL never matches a row in SQL.
    /// </summary>
    public string GetCondition(string pFieldName, object pValue)
    {
      if (pValue == null || pValue == DBNull.Value)
        return QuotedName(pFieldName) + " IS NULL";
      return QuotedName(pFieldName) + " = " + GetSqlValue(pValue);
    }

    /// <summary>
    /// GetWhere returns an empty string when no parameter is Pk; the statement then has no WHERE
    /// and deletes every row.
    /// </summary>
    public string GetDeleteSql(DataTable pDstTable, BscSqlParameterCollection pParams)
    {
        return "DELETE FROM " + QuotedName(pDstTable.TableName) + GetWhere(pParams);
    }

    public override string GetDeleteSQL(DataTable pDstTable, BscSqlParameterCollection pParams)
    {
      return "DELETE FROM " + QuotedName(pDstTable.TableName) + "\n ";
    }

    /// <summary>
    /// Inserts only when no row matches the Pk parameters, using the same WHERE text in the
    /// existence check.
    /// </summary>
    public string GetInsertOnlyNewSql(DataTable pDstTable, BscSqlParameterCollection pParams)
    {
      string sql = GetInsertSQL(pDstTable, pParams);
      return "IF NOT EXISTS(SELECT * FROM " + QuotedName(pDstTable.TableName) + GetWhere(pParams) + ") \nBEGIN\n " + sql + " \n END ";
    }

    /// <summary>
    /// Uses INSERT ... SELECT with each parameter's ToString() text as its value, so columns and
    /// values stay in the same order; returns an empty string when no parameter has the Insert
    /// flag.
    /// </summary>
    public override string GetInsertSQL(DataTable destinationTable, BscSqlParameterCollection parameters)
    {
      var names = new ArrayList();
      var values = new ArrayList();
      
      // The mask test needs every Insert bit in ScriptTo, so a parameter that also has other bits
      // set still qualifies.
      foreach (BscSqlParameter param in parameters.Where(parameter => (parameter.ScriptTo & BscDbCommandType.Insert) == BscDbCommandType.Insert))
      {
        names.Add(QuotedName(param.ColumnName));
        values.Add(param.ToString());
      }
      if (names.Count == 0)
        return "";
      return "INSERT INTO " + QuotedName(destinationTable.TableName) + @" (" + BscConvert.ArrayListToString(names, ", ") + ")\n" +
                      @" SELECT " + BscConvert.ArrayListToString(values, ", ");
    }

    /// <summary>
    /// Fills values from rowToFill into parameters that have no ConstSql, then builds the upsert.
    /// </summary>
    public string GetInsertUpdateSql(DataTable destinationTable, BscSqlParameterCollection parameters, DataRow rowToFill)
    {
      return GetInsertUpdateSql(destinationTable, CreateParametersFromRow(parameters, rowToFill));
    }

    /// <summary>
    /// The WHERE is built once and used in both the existence check and the UPDATE, so both address
    /// the same rows. With no Pk parameters it is empty, so the check covers the whole table and
    /// the update touches every row.
    /// </summary>
    public override string GetInsertUpdateSql(DataTable destinationTable, BscSqlParameterCollection parameters)
    {
      var whereSql = GetWhere(parameters);
      var updateSql = GetUpdateSQL(destinationTable, parameters) + "\n" + whereSql;
      var insertSql = GetInsertSQL(destinationTable, parameters);
        
      // With no Update parameters, updateSql would hold only the WHERE text, and with no Insert
      // parameters the insert text would be empty; SELECT 1 keeps each branch valid as a no-op.
      if (parameters.GetCount(BscDbCommandType.Update) == 0)
        updateSql = "SELECT 1";
      if (parameters.GetCount(BscDbCommandType.Insert) == 0)
        insertSql = "SELECT 1";

      return "IF EXISTS(SELECT * FROM " + QuotedName(destinationTable.TableName) + whereSql + ") \nBEGIN\n " + updateSql + " \nEND ELSE BEGIN\n " +
        insertSql + " \n END ";
    }

    /// <summary>
    /// Builds the same upsert as GetInsertUpdateSql, but the WHERE matches the columns named in
    /// pkColumns, not the parameters marked Pk; the converted collection is used for every part.
    /// </summary>
    public string GetInsertUpdateSqlWithoutPk(DataTable destinationTable, BscSqlParameterCollection parameters, DataRow rowToFill, params string[] pkColumns)
    {
      var convertedParams = CreateParametersFromRow(parameters, rowToFill);
      var whereSql = GetWhereWithoutPk(convertedParams, pkColumns);
      var updateSql = GetUpdateSQL(destinationTable, convertedParams) + "\n" + whereSql;
      var insertSql = GetInsertSQL(destinationTable, convertedParams);
        
      if (convertedParams.GetCount(BscDbCommandType.Update) == 0)
        updateSql = "SELECT 1";
      if (convertedParams.GetCount(BscDbCommandType.Insert) == 0)
        insertSql = "SELECT 1";

      return "IF EXISTS(SELECT * FROM " + QuotedName(destinationTable.TableName) + whereSql + ") \nBEGIN\n " + updateSql + " \nEND ELSE BEGIN\n " +
        insertSql + " \n END ";
    }

    public override string GetSeqNextVal(string pSeqName)
    {
      return ThrowNotImpExc();
    }

    public override string GetSqlAlterTable(string pTableName, DataColumn pAddColumn)
    {
      return string.Format("ALTER TABLE {0}\nADD {1}\n", QuotedName(pTableName), GetSqlColumn(pAddColumn));
    }

    public string GetSqlColumnValuePair(DataRow pRow, string pColumnName)
    {
      if (pRow[pColumnName] == DBNull.Value)
        return QuotedName(pColumnName) + " IS NULL";
      return QuotedName(pColumnName) + " = " + GetSqlValue(pRow, pColumnName);
    }

    public string GetSqlColumnValuePairList(DataRow pRow)
    {
      return GetSqlColumnValuePairList(pRow, false);
    }

    /// <summary>
    /// With pWithoutReadOnly set, read-only columns are skipped; GetSqlUpdate uses this to leave
    /// them out of SET. Pairs are joined with ",\r\n"; a DBNull value is set with "= NULL".
    /// </summary>
    public string GetSqlColumnValuePairList(DataRow pRow, bool pWithoutReadOnly)
    {
      StringBuilder result = new StringBuilder();
      foreach (DataColumn column in pRow.Table.Columns)
      {
        if (!pWithoutReadOnly || !column.ReadOnly)
        {
          if (result.Length > 0)
            result.Append(",\r\n");
          result.Append(QuotedName(column.ColumnName) + " = " + GetSqlValue(pRow, column.ColumnName));
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// Each column line comes from GetSqlColumn; a PRIMARY KEY line is added only when the table
    /// has key columns, and all lines are joined with a comma and a newline.
    /// </summary>
    public override string GetSqlCreateTable(DataTable pTable)
    {
      string result = "CREATE TABLE {0}\n(\n{1}\n)";
      var columns = new List<string>();
      foreach (DataColumn column in pTable.Columns)
        columns.Add(GetSqlColumn(column));
      if (pTable.PrimaryKey.Length > 0)
        columns.Add("PRIMARY KEY (" + GetSqlColumnList(pTable.PrimaryKey, null) + ")");
      result = string.Format(result, QuotedName(pTable.TableName), BscConvert.AToString(columns.ToArray(), ",\n"));
      return result;
    }
      
    public override string GetSqlDate(DateTime pDate)
    {
      // SQL Server reads the unseparated yyyyMMdd form the same way under any language or
      // DATEFORMAT setting.
      return "'" + pDate.ToString("yyyyMMdd") + "'";
    }

    public override string GetSqlDateTime(DateTime pDate)
    {
      return "'" + pDate.ToString("yyyyMMdd HH:mm:ss") + "'";
    }

    public string GetSqlInsert(DataRow row)
    {
      // The column list skips read-only columns, as GetSqlUpdate does for its SET list.
      return "INSERT INTO " + QuotedName(row.Table.TableName) + @" (" + GetSqlColumnList(row.Table.Columns.Cast<DataColumn>().Where(x => !x.ReadOnly), null) + ") \r\nSELECT " + GetSqlValueList(row, true);
    }

    /// <summary>
    /// Puts one row's key-based SELECT, UPDATE and INSERT into IfExistsElse; the result ends with
    /// GO, so it suits scripts run by tools that split batches.
    /// </summary>
    public string GetSqlMerge(DataRow pRow)
    {
      return string.Format(IfExistsElse, GetSqlSelect(pRow), GetSqlUpdate(pRow), GetSqlInsert(pRow));
    }

    /// <summary>
    /// Maps the column's .NET type name to a SqlDbType, size and, where needed, precision and
    /// scale; the parameter is named from the column and bound to it through SourceColumn and
    /// pRowVersion. Other types, such as Single, reach the throw.
    /// </summary>
    public SqlParameter GetSqlParam(DataColumn pColumn, DataRowVersion pRowVersion)
    {
      SqlParameter param = new SqlParameter
                           {
                             ParameterName = BscSqlParameter.GetParamName(pColumn.ColumnName),
                             SourceVersion = pRowVersion,
                             SourceColumn = pColumn.ColumnName
                           };

      switch (pColumn.DataType.Name)
      {
        case "String":
          // Strings over 8000 characters become Text; a MaxLength of -1 (unset) becomes VarChar
          // with Size Int32.MaxValue.
          if (pColumn.MaxLength > 8000)
          {
            param.SqlDbType = SqlDbType.Text;
            param.Size = pColumn.MaxLength;
          }
          else
          {
            param.SqlDbType = SqlDbType.VarChar;
            if (pColumn.MaxLength == -1)
              param.Size = Int32.MaxValue;
            else
              param.Size = pColumn.MaxLength;
          }
          break;
        case "Int16":
          param.SqlDbType = SqlDbType.SmallInt;
          param.Size = 2;
          break;
        case "Int32":
          param.SqlDbType = SqlDbType.Int;
          param.Size = 4;
          param.Precision = 10;
          break;
        case "Int64":
          param.SqlDbType = SqlDbType.BigInt;
          param.Size = 8;
          break;
        case "Double":
          param.SqlDbType = SqlDbType.Float;
          param.Size = 8;
          break;
        case "DateTime":
          param.SqlDbType = SqlDbType.DateTime2;
          param.Size = 8;
          break;
        case "Boolean":
          param.SqlDbType = SqlDbType.Bit;
          param.Size = 1;
          break;
        case "Decimal":
          // Precision 19 and scale 4 allow 15 digits before the decimal point and 4 after it.
          param.SqlDbType = SqlDbType.Decimal;
          param.Size = 9;
          param.Precision = 19;
          param.Scale = 4;
          break;
        case "Guid":
          param.SqlDbType = SqlDbType.UniqueIdentifier;
          param.Size = 16;
          break;
        case "Byte[]":
          param.SqlDbType = SqlDbType.Image;
          param.Size = Int32.MaxValue;
          break;
        case "Byte":
          param.SqlDbType = SqlDbType.TinyInt;
          param.Size = 1;
          break;
        default:
          throw new Exception(string.Format("Nieakceptowany typ:{0}", pColumn.DataType.Name));
      }
      return param;
    }

    public string GetSqlSelect(DataRow pRow)
    {
      return string.Format("SELECT * FROM {0} WHERE {1}", QuotedName(pRow.Table.TableName), GetSqlWhere(pRow));
    }

    public string GetSqlUpdate(DataRow pRow)
    {
      // SET lists every column that isn't read-only, including writable key columns; the WHERE
      // uses the primary key.
      return string.Format("UPDATE {0} \r\nSET {1} \r\nWHERE {2}", QuotedName(pRow.Table.TableName), GetSqlColumnValuePairList(pRow, true), GetSqlWhere(pRow));
    }

    public string GetSqlValue(decimal pValue)
    {
      // ToString uses the current culture, so a comma decimal separator is turned into a point:
      // 12,5 becomes 12.5.
      return pValue.ToString().Replace(",", ".");
    }

    public string GetSqlValue(Guid pValue)
    {
      return "'{" + pValue + "}'";
    }

    public string GetSqlWhere(DataRow pRow)
    {
      // Each primary key column gives one condition through GetSqlColumnValuePair, joined with
      // AND, so a key (A, B) with B null yields [A] = <value> AND [B] IS NULL.
      Data.CheckPrimaryKey(pRow.Table);
      ArrayList conditions = new ArrayList();
      foreach (DataColumn column in pRow.Table.PrimaryKey)
        conditions.Add(GetSqlColumnValuePair(pRow, column.ColumnName));
      return BscConvert.ArrayListToString(conditions, " AND ");
    }

    /// <summary>
    /// Only parameters flagged Update become SET items through NameValueSql; no WHERE is added
    /// here, because callers append it, and the result is empty when no parameter qualifies.
    /// </summary>
    public override string GetUpdateSQL(DataTable destinationTable, BscSqlParameterCollection parameters)
    {
      var values = new ArrayList();
      var updateClause = "";
      foreach (BscSqlParameter param in parameters.Where(parameter => (parameter.ScriptTo & BscDbCommandType.Update) == BscDbCommandType.Update))
        values.Add(param.NameValueSql);
      if (values.Count > 0)
        updateClause = "UPDATE " + QuotedName(destinationTable.TableName) + "\n SET " + BscConvert.ArrayListToString(values, ",\n");
      return updateClause;
    }

    /// <summary>
    /// The leading space lets callers append the result straight after a table name; it is empty
    /// when no parameter has Pk set.
    /// </summary>
    public override string GetWhere(BscSqlParameterCollection parameters)
    {
      string result = "";
      var whereList = new ArrayList();
      foreach (BscSqlParameter param in parameters.Where(parameter => parameter.Pk))
        whereList.Add(param.NameValueSql);
      if (whereList.Count > 0)
        result = " WHERE " + BscConvert.ArrayListToString(whereList, " AND "); 
      return result;
    }

    public static string GetWhereWithoutPk(BscSqlParameterCollection parameters, params string[] pkColumns)
    {
      string result = "";
      var whereList = new ArrayList();

      // Walks pkColumns in order and takes the first parameter with that exact column name; names
      // with no match are skipped, so an empty or unmatched list gives no WHERE.
      foreach (var parameter in pkColumns.Select(column => parameters.FirstOrDefault(x => x.ColumnName == column)).Where(parameter => parameter != null))
        whereList.Add(parameter.NameValueSql);
      

      if (whereList.Count > 0)
        result = " WHERE " + BscConvert.ArrayListToString(whereList, " AND "); 
      return result;
    }

    public override string Quote(string pSqlText)
    {
      // Doubles each single quote for use inside a string literal: it's becomes it''s.
      return pSqlText.Replace("'", "''");
    }

    public static string StaticQuote(string pSqlText)
    {
      return pSqlText.Replace("'", "''");
    }

    public override string QuotedName(string pName)
    {
      // A name that already contains [ is returned as is, so [dbo].[T] passes through, while dbo.T
      // becomes [dbo.T].
      if(!pName.Contains("["))
        return "[" + pName + "]";

      return pName;
    }

    public string SqlFillDataRowValues(string pSql, DataRow pRow)
    {
      var result = pSql;
      var paramValuesId = new Dictionary<string, Guid>();
      // Longer names go first, so "@IdX" is marked before "@Id" could match its beginning.
      foreach (DataColumn column in pRow.Table.Columns.Cast<DataColumn>().OrderByDescending(x => x.ColumnName.Length))
      {
        paramValuesId.Add(column.ColumnName, Guid.NewGuid());
        result = result.Replace(BscSqlParameter.GetParamName(column.ColumnName), "{@" + paramValuesId[column.ColumnName] + "@}");
      }
      // Values go in only after every name has become a token, so a value that contains text like
      // a parameter name can't be rewritten by a later column's replacement.
      foreach (DataColumn column in pRow.Table.Columns)
      {
        var newValue = GetSqlValue(pRow, column.ColumnName); 
        result = result.Replace("{@" + paramValuesId[column.ColumnName] + "@}", newValue);
      }
      return result;
    }

    public string SqlFillValue(string pSql, string pParamName, DataRow pRow, DataColumn pCol)
    {
      var newValue = GetSqlValue(pRow, pCol.ColumnName); 
      // Replace hits every occurrence, including the start of a longer name that begins with
      // pParamName.
      return pSql.Replace(pParamName, newValue);
    }

    /// <summary>
    /// Virtual so a subclass can give its own type names; GetSqlColumn, and through it CREATE TABLE
    /// and ALTER TABLE, calls it.
    /// </summary>
    protected virtual string GetSqlColumnDataType(DataColumn pColumn)
    {
      string type = "";
      switch (pColumn.DataType.Name)
      {
        case "String":
          if (pColumn.MaxLength > 8000)
            type = "TEXT";
          else if (pColumn.MaxLength == -1)
            type = "VARCHAR(8000)";
          else
            type = "VARCHAR(" + pColumn.MaxLength + ")";
          break;
        case "Int16":
          type = "SMALLINT";
          break;
        case "Int32":
          type = "INT";
          break;
        case "Int64":
          type = "BIGINT";
          break;
        case "Double":
          type = "FLOAT";
          break;
        case "DateTime":
          type = "DATETIME";
          break;
        case "Boolean":
          type = "BIT";
          break;
        case "Decimal":
          type = "NUMERIC(18,4)";
          break;
        case "Guid":
          type = "UNIQUEIDENTIFIER";
          break;
        case "Single":
          type = "REAL";
          break;
        default:
          throw new ArgumentException(string.Format("Nieakceptowany typ:{0}", pColumn.DataType.Name));
      }
      return type;
    }

    /// <summary>
    /// Builds a new collection from oldParameters; each parameter with no ConstSql gets the literal
    /// of rowToFill's value in that column, and parameters that already have ConstSql keep it.
    /// </summary>
    private BscSqlParameterCollection CreateParametersFromRow(BscSqlParameterCollection oldParameters, DataRow rowToFill)
    {
      var parameters = new BscSqlParameterCollection(oldParameters);
      foreach (BscSqlParameter param in parameters.Where(parameter => parameter.ConstSql == null))
        param.ConstSql = GetSqlValue(rowToFill, param.ColumnName);
      return parameters;
    }

    private string GetSqlColumn(DataColumn pColumn)
    {
      // The name is bracketed directly, not through QuotedName; a non-nullable Int32 column Qty
      // gives [Qty] INT NOT NULL.
      return string.Format("[{0}] {1} {2}", pColumn.ColumnName, GetSqlColumnDataType(pColumn), (pColumn.AllowDBNull ? "NULL" : "NOT NULL"));
    }
        
    public override string ConcatOper => " + ";

    /// <summary>
    /// datediff counts whole days since day zero and dateadd adds them back, leaving today's date
    /// at midnight.
    /// </summary>
    public override string CurrentDate => "dateadd(dd,0, datediff(dd,0,GetDate()))";

    public override string CurrentDateTime => "GetDate()";

    public override string CurrentTime => CurrentDateTime + " - " + CurrentDate;

    public string Exist => "EXISTS";

    public override string FromNull => " ";

    public string IfElse => "IF ({0}) \r\nBEGIN {1} \r\nEND ELSE BEGIN \r\n{2} \r\nEND\r\nGO\r\n\r\n";

    public string IfExistsElse => "IF EXISTS({0}) \r\nBEGIN \r\n{1} \r\nEND ELSE BEGIN \r\n{2} \r\nEND\r\nGO\r\n\r\n";

    /// <summary>
    /// UPDLOCK table hint: rows read stay locked for update until the transaction ends.
    /// </summary>
    public override string Lock => " WITH (UPDLOCK)";
  }
}
