/*
 * Adapts the SQL Server builder to SQL Server Compact: strings map to Unicode NVARCHAR or NTEXT
 * with a 4000-character limit, decimals map to NUMERIC(20,6), and quoting also strips NUL
 * characters. The column-type mapping overrides the virtual base method, so inherited CREATE TABLE
 * and ALTER TABLE text uses these types. GetSqlParam hides the base version, so it applies only
 * when called through this type. The SQL fragment properties give the same text as the base class.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Valsabex.Sql
{
  public class MsSqlCeSqlBuilder : MsSqlSqlBuilder, ISqlBuilder
  {
    /// <summary>
    /// Declared with new, not override: a call through an MsSqlSqlBuilder reference runs the base
    /// mapping, with VarChar and DateTime2, instead.
    /// </summary>
    public new SqlParameter GetSqlParam(DataColumn pColumn, DataRowVersion pRowVersion)
    {
      SqlParameter param = new SqlParameter {ParameterName = BscSqlParameter.GetParamName(pColumn.ColumnName), SourceVersion = pRowVersion, SourceColumn = pColumn.ColumnName};
      switch (pColumn.DataType.Name)
      {
        case "String":
          // Strings longer than 4000 characters go to NText; a MaxLength of -1, the unset
          // DataColumn default, becomes NVarChar with Size Int32.MaxValue.
          if (pColumn.MaxLength > 4000)
          {
            param.SqlDbType = SqlDbType.NText;
            param.Size = pColumn.MaxLength;
          }
          else
          {
            param.SqlDbType = SqlDbType.NVarChar;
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
          param.SqlDbType = SqlDbType.DateTime;
          param.Size = 8;
          break;
        case "Boolean":
          param.SqlDbType = SqlDbType.Bit;
          param.Size = 1;
          break;
        case "Decimal":
          param.SqlDbType = SqlDbType.Decimal;
          // Precision 20 and scale 6 match the NUMERIC(20,6) used for this engine's column
          // definitions.
          param.Size = 13;
          param.Precision = 20;
          param.Scale = 6;
          break;
        case "Guid":
          param.SqlDbType = SqlDbType.UniqueIdentifier;
          param.Size = 16;
          break;
        case "Byte[]":
          param.SqlDbType = SqlDbType.Image;
          param.Size = Int32.MaxValue;
          break;
        default:
          // Byte, Char and Single have column types below but no parameter case, so they reach
          // this throw.
          throw new Exception(string.Format("Nieakceptowany typ:{0}", pColumn.DataType.Name));
      }
      return param;
    }

    public override String Quote(String pSqlText)
    {
      // Doubles each single quote, so it's becomes it''s, then removes NUL characters.
      return pSqlText.Replace("'", "''").Replace("\0", "");
    }

    protected override string GetSqlColumnDataType(DataColumn pColumn)
    {
      string type = "";
      switch (pColumn.DataType.Name)
      {
        case "String":
          // Unlike the parameter mapping, an unset length (-1) becomes NVARCHAR(4000) here, and
          // anything over 4000 becomes NTEXT.
          if (pColumn.MaxLength > 4000)
            type = "NTEXT";
          else if (pColumn.MaxLength == -1)
            type = "NVARCHAR(4000)";
          else
            type = "NVARCHAR(" + pColumn.MaxLength + ")";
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
          type = "NUMERIC(20,6)";
          break;
        case "Guid":
          type = "UNIQUEIDENTIFIER";
          break;
        case "Byte[]":
          type = "IMAGE";
          break;
        case "Byte":
          type = "TINYINT";
          break;
        case "Char":
          type = "NCHAR";
          break;
        case "Single":
          type = "REAL";
          break;
        default:
          throw new ArgumentException(string.Format("Nieakceptowany typ:{0}", pColumn.DataType.Name));
      }
      return type;
    }

    public override string ConcatOper => " + ";

    public override string CurrentDate => "dateadd(dd,0, datediff(dd,0,GetDate()))";

    public override string CurrentDateTime => "GetDate()";

    /// <summary>
    /// The current date-time minus today's midnight leaves the time of day, as a datetime on the
    /// zero base date.
    /// </summary>
    public override string CurrentTime => CurrentDateTime + " - " + CurrentDate;

    public string Exist => "EXISTS";

    public override string FromNull => " ";

    /// <summary>
    /// {0} is the condition, {1} the true branch and {2} the else branch; the trailing GO is a
    /// batch separator read by script tools, not by the server.
    /// </summary>
    public string IfElse => "IF ({0}) \r\nBEGIN {1} \r\nEND ELSE BEGIN \r\n{2} \r\nEND\r\nGO\r\n\r\n";

    public string IfExistsElse => "IF EXISTS({0}) \r\nBEGIN \r\n{1} \r\nEND ELSE BEGIN \r\n{2} \r\nEND\r\nGO\r\n\r\n";

    public override string Lock => " WITH (UPDLOCK)";
  }
}
