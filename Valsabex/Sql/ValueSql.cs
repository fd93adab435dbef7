/*
 * Wraps one object value and exposes it converted to several types, or rendered as an SQL literal
 * through MsSqlSqlBuilder. GetAsType picks the conversion from the target type's name and falls
 * back to the SQL literal for any other type.
 */
using System;
using Valsabex.Common;

namespace Valsabex.Sql
{
	/// <summary>
	///  is used to wrap simple value in order to distiguish it from other string values. Check Where condition.
	/// </summary>
	public class ValueSql
	{
		public ValueSql(object pValue)
		{
			Value = pValue;
		}

		public object GetAsType(Type pType)
		{
			switch (pType.Name)
			{
				case "Int32":
					return Int32;

				case "DateTime":
					return DateTime;

				case "Guid":
					return Guid;

				case "Decimal":
					return Decimal;

				case "String":
					return String;

				default:
					return Sql;
			}
		}

		public string ToSql()
		{
			return new MsSqlSqlBuilder().GetSqlValue(Value);
		}

		public DateTime DateTime => Convert.ToDateTime(Value);

		public decimal Decimal => Convert.ToDecimal(Value);

		public Guid Guid => new Guid(Value.ToString());

		/// <summary>
		/// HasValue excludes both null and DBNull. IsEmpty is true only for null, and IsNull only
		/// for DBNull.
		/// </summary>
		public bool HasValue => Value != null && Value != DBNull.Value;

		public int Int32 => Convert.ToInt32(Value);

		public bool IsEmpty => Value == null;

		public bool IsNull => Value != null && Value == DBNull.Value;

		public string Sql => ToSql();

		public string String => Convert.ToString(Value);

		public string StringQuoted => new MsSqlSqlBuilder().Quote(String);

		public object Value { get; set; }
	}
}
