/*
 * Defines the contract for building SQL text in one database dialect. It covers insert, update,
 * delete and where text built from a destination DataTable and a BscSqlParameterCollection. It
 * also covers literals for values, dates and lists, quoting of text and names, and dialect
 * fragments such as the concatenation operator and current-date expressions.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Valsabex.Sql
{
	/// <summary>
	/// Budowniczy tekstu SQL dla danego dialektu (publiczne składowe <see cref="SqlBuilder"/>).
	/// </summary>
	public interface ISqlBuilder
	{
		string GetDeleteSQL(DataTable pDstTable, BscSqlParameterCollection pParams);
		string GetInsertSQL(DataTable destinationTable, BscSqlParameterCollection pParams);
		string GetInsertUpdateSql(DataTable destinationTable, BscSqlParameterCollection parameters);
		string GetSeqNextVal(string pSeqName);
		string GetSqlAlterTable(string pTableName, DataColumn pAddColumn);
		string GetSqlCreateTable(DataTable pTable);
		string GetUpdateSQL(DataTable destinationTable, BscSqlParameterCollection parameters);
		string GetWhere(BscSqlParameterCollection parameters);
		string Quote(string pSqlText);
		string QuotedName(string pName);
		/// <summary>
		/// These properties return dialect fragments as SQL text for splicing into statements.
		/// </summary>
		string ConcatOper { get; }
		string CurrentDate { get; }
		string CurrentDateTime { get; }
		string CurrentTime { get; }
		string FromNull { get; }
		string Lock { get; }
		string GetSqlColumnList(IEnumerable<DataColumn> columns, string tableAlias = null);
		string GetSqlDate(DateTime pDate);
		string GetSqlDateTime(DateTime pDate);
		string GetSqlValue(object pValue);
		string GetSqlValue(object pValue, Type pType);
		/// <summary>
		/// Reads the named column of pRow and renders it as a SQL literal.
		/// </summary>
		string GetSqlValue(DataRow pRow, string pColumnName);
		string GetSqlValueList<T>(IEnumerable<T> pList);
		string GetSqlValueList(DataRow pRow);
		string GetSqlValueList(DataRow pRow, bool pWithoutReadOnly);
		string GetWhereListIn<T>(string pColumnName, IEnumerable<T> pList);
		/// <summary>
		/// Takes IList, unlike GetWhereListIn's IEnumerable, so callers must pass a materialized
		/// list.
		/// </summary>
		string GetWhereListNotIn<T>(string pColumnName, IList<T> pList);
	}
}
