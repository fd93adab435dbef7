/*
 * Base for dialect-specific SQL text builders. Subclasses supply quoting, date keywords and
 * statement generation. The shared members here turn .NET values and DataRow cells into SQL
 * literals and join them into column lists, value lists and IN or NOT IN conditions. Literal
 * formatting goes through GetSqlValue, which switches on the CLR type name and throws
 * NotSupportedException for any type not listed.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Valsabex.Common;
using Valsabex.Utils.Extensions;

namespace Valsabex.Sql
{
	public abstract class SqlBuilder : ISqlBuilder
	{
		public abstract string GetDeleteSQL(DataTable pDstTable, BscSqlParameterCollection pParams);
		public abstract string GetInsertSQL(DataTable destinationTable, BscSqlParameterCollection pParams);
		public abstract string GetInsertUpdateSql(DataTable destinationTable, BscSqlParameterCollection parameters);
		public abstract string GetSeqNextVal(string pSeqName);

		public abstract string GetSqlAlterTable(string pTableName, DataColumn pAddColumn);
		public abstract string GetSqlCreateTable(DataTable pTable);
		public abstract string GetUpdateSQL(DataTable destinationTable, BscSqlParameterCollection parameters);
		public abstract string GetWhere(BscSqlParameterCollection parameters);
		public abstract string Quote(string pSqlText);
		public abstract string QuotedName(string pName);

		public abstract string ConcatOper { get; }

		public abstract string CurrentDate { get; }

		public abstract string CurrentDateTime { get; }

		public abstract string CurrentTime { get; }

		public abstract string FromNull { get; }

		public abstract string Lock { get; }

		/// <summary>
		/// Each column name is quoted and the names are joined with commas. A non-blank alias is
		/// prefixed, so alias t with columns Id and Name gives t.&lt;quoted Id&gt;, t.&lt;quoted
		/// Name&gt;. No columns give an empty string.
		/// </summary>
		public string GetSqlColumnList(System.Collections.Generic.IEnumerable<DataColumn> columns, string tableAlias = null)
		{
			var sb = new StringBuilder(1024);

			foreach (var column in columns)
			{
				if (sb.Length > 0)
				{
					sb.Append(", ");
				}

				if (!string.IsNullOrWhiteSpace(tableAlias))
				{
					sb.Append(tableAlias);
					sb.Append('.');
				}

				sb.Append(QuotedName(column.ColumnName));
			}
			return sb.ToString();
		}

		public virtual string GetSqlDate(DateTime pDate)
		{
			return "'" + pDate.ToFormatedDateString() + "'";
		}

		public virtual string GetSqlDateTime(DateTime pDate)
		{
			return "'" + pDate.ToString("yyyy-MM-dd HH:mm:ss") + "'";
		}

		public string GetSqlValue(object pValue)
		{
			// The type is read from the value itself, so a null pValue throws here; pass
			// DBNull.Value to get NULL.
			return GetSqlValue(pValue, pValue.GetType());
		}

		public virtual string GetSqlValue(object pValue, Type pType)
		{
			// DBNull gives the keyword NULL whatever pType says.
			if (pValue == DBNull.Value)
			{
				return "NULL";
			}

			switch (pType.Name)
			{
				case "Int16":
				case "Int32":
				case "Int64":
					return pValue.ToString();

				case "Decimal":
					// Decimal text follows the current culture, so a comma separator is replaced
					// with a dot: 12,5 becomes 12.5.
					return pValue.ToString().Replace(",", ".");

				case "String":
					return "'" + Quote(pValue.ToString()) + "'";

				case "Guid":
					// Parsing through Guid normalises the text, and malformed text throws.
					return "'" + new Guid(pValue.ToString()).ToString() + "'";

				default:
					throw new NotSupportedException(pType.ToString());
			}
		}

		public virtual string GetSqlValue(DataRow pRow, string pColumnName)
		{
			// This overload switches on the column's DataType, not on the value, so it also covers
			// Boolean, DateTime, Double and Byte[].
			var columnType = pRow.Table.Columns[pColumnName].DataType.Name;
			if (pRow[pColumnName] == DBNull.Value)
			{
				return "NULL";
			}

			switch (columnType)
			{
				case "Boolean":
					return gm.cInt(bool.Parse(pRow[pColumnName].ToString())).ToString();

				case "DateTime":
					// DateTime cells use the compact yyyyMMdd HH:mm:ss form, not the dashed form
					// of GetSqlDateTime.
					return "'" + ((DateTime)pRow[pColumnName]).ToString("yyyyMMdd HH:mm:ss") + "'";

				case "Decimal":
					return pRow[pColumnName].ToString().Replace(",", ".");

				case "Double":
					return pRow[pColumnName].ToString().Replace(",", ".");

				case "Guid":
					return "'" + pRow[pColumnName]?.ToString() + "'";

				case "Int16":
					return pRow[pColumnName].ToString();

				case "Int32":
					return pRow[pColumnName].ToString();

				case "Int64":
					return pRow[pColumnName].ToString();

				case "String":
					return "'" + Quote(pRow[pColumnName].ToString()) + "'";

				case "Byte[]":
					var vSb = new StringBuilder();
					vSb.Append("0x");
					foreach (var b in (byte[])pRow[pColumnName])
					{
						// Binary cells become a hex literal with two uppercase digits per byte, so
						// bytes 1 and 255 give 0x01FF.
						vSb.AppendFormat("{0:X2}", b);
					}

					return vSb.ToString();

				default:
					throw new NotSupportedException(columnType);
			}
		}

		public string GetSqlValueList<T>(System.Collections.Generic.IEnumerable<T> pList)
		{
			var sb = new StringBuilder();
			foreach (var value in pList)
			{
				if (sb.Length > 0)
				{
					sb.Append(", ");
				}

				// Each element's runtime type picks its formatting, so a null element throws.
				sb.Append(GetSqlValue(value, value.GetType()));
			}

			return sb.ToString();
		}

		public string GetSqlValueList(DataRow pRow)
		{
			return GetSqlValueList(pRow, false);
		}

		public string GetSqlValueList(DataRow pRow, bool pWithoutReadOnly)
		{
			var sb = new StringBuilder();
			foreach (DataColumn column in pRow.Table.Columns)
			{
				// When pWithoutReadOnly is true, read-only columns are skipped; otherwise every
				// column is written in table order.
				if (!pWithoutReadOnly || !column.ReadOnly)
				{
					if (sb.Length > 0)
					{
						sb.Append(", ");
					}

					sb.Append(GetSqlValue(pRow, column.ColumnName));
				}
			}

			return sb.ToString();
		}

		public string GetWhereListIn<T>(string pColumnName, System.Collections.Generic.IEnumerable<T> pList)
		{
			var result = pColumnName;
			// An empty list yields the always-false 1=0 in place of an empty IN list, and the
			// column name is dropped.
			if (pList.Any())
			{
				result = result + " IN (" + GetSqlValueList(pList) + ")";
			}
			else
			{
				result = " 1=0";
			}

			return result;
		}

		public string GetWhereListNotIn<T>(string pColumnName, System.Collections.Generic.IList<T> pList)
		{
			var result = pColumnName;
			// No values give the always-true 1=1 and one value gives a plain <> test. More values
			// give NOT IN, so column Id with the single value 3 gives Id <> 3.
			switch (pList.Count)
			{
				case 0:
					result = " 1=1";
					break;

				case 1:
					result = result + " <> " + GetSqlValue(pList[0], pList[0].GetType());
					break;

				default:
					result = result + " NOT IN (" + GetSqlValueList(pList) + ")";
					break;
			}

			return result;
		}

		/// <summary>
		/// The string return type exists only in the signature; every call throws
		/// NotImplementedException.
		/// </summary>
		protected string ThrowNotImpExc()
		{
			throw new NotImplementedException("Nie zaimplementowano metody!");
		}
	}
}
