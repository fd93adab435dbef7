/*
 * Builds a WHERE condition as text in a StringBuilder, together with a dictionary of named
 * parameter values. The append methods strip a leading WHERE keyword, join the new condition to
 * the existing text with AND or OR, and register parameters through AddParamValue, which accepts a
 * repeated name only with an equal value. The joining is purely textual, so the order of calls
 * decides how AND and OR group. AddAND and AppendAnd(WhereBuilder) add brackets. Builders can be
 * copied, or combined with +, which ANDs the second builder into a copy of the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valsabex.Common;

namespace Valsabex.Sql
{
	public class WhereBuilder
	{
		private readonly StringBuilder _sb;
		private readonly MsSqlSqlBuilder _msSqlBuilder = new MsSqlSqlBuilder();

		public Dictionary<string, object> Params { get; } = new Dictionary<string, object>();

		public WhereBuilder()
		{
			_sb = new StringBuilder();
		}

		/// <summary>
		/// The prototype's text is copied through the string constructor, which trims it, and then
		/// its parameters are copied.
		/// </summary>
		public WhereBuilder(WhereBuilder prototype) : this(prototype.Where)
		{
			foreach (var pair in prototype.Params)
			{
				AddParamValue(pair.Key, pair.Value);
			}
		}

		public WhereBuilder(string pInitWhere)
		{
			// The text is trimmed, and a null pInitWhere throws.
			_sb = new StringBuilder(pInitWhere.Trim());
		}

		public WhereBuilder(string pFieldName, object pValue)
		{
			_sb = new StringBuilder(GetClause(pFieldName, pValue));
		}

		public WhereBuilder(string pCondition, string pParamName, object pParamValue)
		{
			_sb = new StringBuilder();
			AppendAndCondition(pCondition, pParamName, pParamValue);
		}

		public bool AddAND(string pClause)
		{
			if (pClause.Length == 0)
			{
				return false;
			}

			// A clause containing OR is bracketed so it acts as one term under AND: a=1 OR b=2
			// becomes (a=1 OR b=2). Only the upper-case word with spaces around it is detected.
			if (pClause.Contains(" OR "))
			{
				pClause = "(" + pClause + ")";
			}

			AppendAnd(pClause);
			return true;
		}

		public void AddParamValue(string pParamName, object pValue)
		{
			if (Params.ContainsKey(pParamName))
			{
				// object.Equals compares boxed values by value, so the same name given 5 twice
				// passes, while 5 and then 6 throws.
				if (!Equals(Params[pParamName], pValue))
				{
					throw new ArgumentException("This param already exist and have other value than that param!", pParamName);
				}
			}
			else
			{
				Params.Add(pParamName, pValue);
			}
		}

		public void AddParamListIn<T>(string pName, System.Collections.Generic.IEnumerable<T> pValueList)
		{
			var values = pValueList.Select(x => gm.cStrNull(x));

			// The whole list becomes one parameter, with the values converted by gm.cStrNull and
			// joined by semicolons.
			AddParamValue(pName, string.Join(";", values.ToArray()));
		}

		public void AppendAnd(string pCondition)
		{
			pCondition = CutWhere(pCondition);
			// An empty condition, including a bare WHERE, adds nothing, so no AND is left
			// dangling.
			if (pCondition.Length == 0)
			{
				return;
			}

			if (!IsEmpty)
			{
				_sb.Append(" AND ");
			}

			_sb.Append(pCondition);
		}

		public void AppendAnd(string pFieldName, object pValue)
		{
			// The parameter is named after the field with an @ prefix, so Id gives Id = @Id.
			AppendAnd(pFieldName, pValue, $"@{pFieldName}");
		}

		public void AppendAnd(string pFieldName, object pValue, string pParamName)
		{
			AppendAnd($"{pFieldName} = {pParamName}");
			AddParamValue(pParamName, pValue);
		}

		public void AppendAnd(WhereBuilder whereBuilder)
		{
			var whereClause = whereBuilder.Where;
			if (!string.IsNullOrWhiteSpace(whereClause))
			{
				// The other builder's text is bracketed so its OR terms stay together. Its
				// parameters are merged even when its text is blank.
				AppendAnd("(" + whereClause + ")");
			}

			foreach (var pair in whereBuilder.Params)
			{
				AddParamValue(pair.Key, pair.Value);
			}
		}

		public void AppendAndLike(string pFieldName, object pValue, string pParamName)
		{
			AppendAnd($"{pFieldName} like {pParamName}");
			AddParamValue(pParamName, pValue);
		}

		public void AppendAndCondition(string pCondition, string pParamName, object pParamValue)
		{
			AppendAnd(pCondition);
			AddParamValue(pParamName, pParamValue);
		}

		public void AppendAndFormat(string pCondition, params object[] args)
		{
			pCondition = CutWhere(pCondition);

			if (!IsEmpty)
			{
				_sb.Append(" AND ");
			}

			// Unlike AppendAnd, an empty condition is not skipped. The text is a composite format
			// string, so literal braces must be doubled.
			_sb.AppendFormat(pCondition, args);
		}

		public void AppendAndIn<T>(string pColumnName, System.Collections.Generic.IEnumerable<T> pValues)
		{
			AppendAnd(GetClause(pColumnName, pValues));
		}

		public void AppendOr(string pFieldName, object pValue, string pParamName)
		{
			AppendOr($"{pFieldName} = {pParamName}");
			AddParamValue(pParamName, pValue);
		}

		public void AppendOr(string pCondition)
		{
			pCondition = CutWhere(pCondition);

			// OR is joined to the whole existing text without brackets: a=1 AND b=2 followed by
			// c=3 gives a=1 AND b=2 OR c=3, which SQL reads as (a=1 AND b=2) OR c=3.
			if (!IsEmpty)
			{
				_sb.Append(" OR ");
			}

			_sb.Append(pCondition);
		}

		public void AppendOrLike(string pFieldName, object pValue, string pParamName)
		{
			AppendOr($"{pFieldName} like {pParamName}");
			AddParamValue(pParamName, pValue);
		}

		public void AppendOrCondition(string pCondition, string pParamName, object pParamValue)
		{
			AppendOr(pCondition);
			AddParamValue(pParamName, pParamValue);
		}

		public static WhereBuilder FalseWhere()
		{
			return new WhereBuilder("0=1");
		}

		public static string GetClause(string pFieldName, string pValue)
		{
			// Single quotes are doubled, so it's gives 'it''s', and a null value gives ''.
			return $"{pFieldName} = '{pValue?.Replace("'", "''")}'";
		}

		public string GetClause(string pFieldName, object pValue)
		{
			return _msSqlBuilder.GetCondition(pFieldName, pValue);
		}

		public static string GetClause(string pFieldName, Guid[] pValues)
		{
			var result = string.Empty;
			var conditions = new List<string>();

			foreach (var value in pValues)
			{
				conditions.Add($"{pFieldName} = '{value}'");
			}

			if (conditions.Count > 0)
			{
				// The values are ORed inside brackets, so two Guids give (F = 'g1' OR F = 'g2').
				// An empty array gives an empty string, which AppendAnd then ignores.
				result = "(" + string.Join(" OR ", conditions.ToArray()) + ")";
			}

			return result;
		}

		public static string GetClause(string pFieldName, int[] pValues)
		{
			return GetClause(pFieldName, new List<int>(pValues));
		}

		public static string GetClause<T>(string pFieldName, System.Collections.Generic.IEnumerable<T> pValues)
		{
			return new MsSqlSqlBuilder().GetWhereListIn(pFieldName, pValues);
		}

		public static string GetClauseNotIn<T>(string pFieldName, System.Collections.Generic.IList<T> pValues)
		{
			return new MsSqlSqlBuilder().GetWhereListNotIn(pFieldName, pValues);
		}
		/// <summary>
		/// Neither operand changes. The result is a copy of a with b ANDed on, and clashing
		/// parameter values throw.
		/// </summary>
		public static WhereBuilder operator +(WhereBuilder a, WhereBuilder b)
		{
			var result = new WhereBuilder(a);
			result.AppendAnd(b);
			return result;
		}

		/// <summary>
		/// The new modifier hides object.ToString only for calls made through a WhereBuilder
		/// reference; a call through object runs the default ToString.
		/// </summary>
		public new string ToString()
		{
			return _sb.ToString();
		}

		public string ToString(bool pWithWhere)
		{
			if (pWithWhere && !IsEmpty)
			{
				return "WHERE " + _sb;
			}

			return _sb.ToString();
		}

		/// <summary>
		/// Matching ignores case, so "where x=1" is also cut to "x=1"; a longer word such as
		/// "WhereFrom" is left whole.
		/// </summary>
		private string CutWhere(string pCondition)
		{
			if (pCondition.StartsWith("WHERE", StringComparison.CurrentCultureIgnoreCase) && (pCondition.Length == 5 || !char.IsLetterOrDigit(pCondition[5]) && pCondition[5] != '_'))
			{
				// The text after the keyword is trimmed, so "WHERE  a=1" gives "a=1".
				return pCondition.Substring(5).Trim();
			}

			return pCondition;
		}

		/// <summary>
		/// Empty and IsEmpty return the same result.
		/// </summary>
		public bool Empty => _sb.Length == 0;

		public bool IsEmpty => _sb.Length == 0;

		public string Where => ToString();
	}
}
