using System;
using System.Collections.Generic;
using System.Linq;

namespace Valsabex.Sql
{
	/// <summary>
	/// Polecenia, do których trafia parametr.
	/// </summary>
	[Flags]
	public enum BscDbCommandType
	{
		None = 0,
		Insert = 1,
		Update = 2
	}

	/// <summary>
	/// Parametr polecenia: kolumna, czy należy do klucza, do jakich poleceń trafia i jego wartość
	/// jako tekst SQL (ConstSql albo nazwa parametru @Kolumna).
	/// </summary>
	public class BscSqlParameter
	{
		public BscSqlParameter(string pColumnName, bool pPk = false, BscDbCommandType pScriptTo = BscDbCommandType.Insert | BscDbCommandType.Update, string pConstSql = null)
		{
			ColumnName = pColumnName;
			Pk = pPk;
			ScriptTo = pScriptTo;
			ConstSql = pConstSql;
		}

		public BscSqlParameter(BscSqlParameter pSource) : this(pSource.ColumnName, pSource.Pk, pSource.ScriptTo, pSource.ConstSql)
		{
		}

		public string ColumnName { get; set; }
		public bool Pk { get; set; }
		public BscDbCommandType ScriptTo { get; set; }

		/// <summary>
		/// Stała wartość jako tekst SQL; null oznacza parametr @Kolumna.
		/// </summary>
		public string ConstSql { get; set; }

		/// <summary>
		/// "[Kolumna] = wartość".
		/// </summary>
		public string NameValueSql => "[" + ColumnName + "] = " + ToString();

		public static string GetParamName(string pColumnName)
		{
			return "@" + pColumnName;
		}

		public override string ToString()
		{
			return ConstSql ?? GetParamName(ColumnName);
		}
	}

	/// <summary>
	/// Zestaw parametrów polecenia.
	/// </summary>
	public class BscSqlParameterCollection : List<BscSqlParameter>
	{
		public BscSqlParameterCollection()
		{
		}

		/// <summary>
		/// Głęboka kopia: zmiana parametru kopii nie zmienia parametru źródła.
		/// </summary>
		public BscSqlParameterCollection(IEnumerable<BscSqlParameter> pSource) : base(pSource.Select(x => new BscSqlParameter(x)))
		{
		}

		public int GetCount(BscDbCommandType pType)
		{
			return this.Count(x => (x.ScriptTo & pType) == pType);
		}
	}
}
