/*
 * Supplies Firebird SQL fragments: a generator next-value query, the concat operator, current date
 * and time expressions, a FROM clause for selects that read no table, and a row-lock suffix. The
 * statement-building and quoting methods here return the result of the base class's ThrowNotImpExc
 * instead of building SQL.
 */
using System.Data;

namespace Valsabex.Sql
{
    public class FirebirdSqlBuilder : SqlBuilder, ISqlBuilder
    {
        public override string GetDeleteSQL(DataTable pDstTable, BscSqlParameterCollection pParams)
        {
            return ThrowNotImpExc();
        }

        public override string GetInsertSQL(DataTable destinationTable, BscSqlParameterCollection pParams)
        {
            return ThrowNotImpExc();
        }

        public override string GetInsertUpdateSql(DataTable destinationTable, BscSqlParameterCollection parameters)
        {
            return ThrowNotImpExc();
        }

        public override string GetSeqNextVal(string pSeqName)
        {
            // GEN_ID adds 1 to the named generator and returns the new value; RDB$DATABASE holds
            // one row, so the query yields exactly one value.
            return string.Format("SELECT GEN_ID({0}, 1) FROM RDB$DATABASE", pSeqName);
        }

        public override string GetSqlAlterTable(string pTableName, DataColumn pAddColumn)
        {
            return ThrowNotImpExc();
        }

        public override string GetSqlCreateTable(DataTable pTable)
        {
            return ThrowNotImpExc();
        }

        public override string GetUpdateSQL(DataTable destinationTable, BscSqlParameterCollection parameters)
        {
            return ThrowNotImpExc();
        }

        public override string GetWhere(BscSqlParameterCollection parameters)
        {
            return ThrowNotImpExc();
        }

        public override string Quote(string pSqlText)
        {
            return ThrowNotImpExc();
        }

        public override string QuotedName(string pName)
        {
            return ThrowNotImpExc();
        }

        public override string ConcatOper
        {
            get
            {
                return " || ";
            }
        }

        public override string CurrentDate
        {
            get
            {
                // Casting the 'today' literal to DATE gives the current date with no time part.
                return "CAST('today' as DATE)";
            }
        }

        public override string CurrentDateTime
        {
            get
            {
                return "current_timestamp";
            }
        }

        public override string CurrentTime
        {
            get
            {
                // Casting 'now' to time gives the time of day.
                return "cast('now' as time)";
            }
        }

        public override string FromNull
        {
            get
            {
                // Appended to a SELECT that reads no table, since Firebird requires a FROM clause.
                return " FROM RDB$DATABASE";
            }
        }

        public override string Lock
        {
            get
            {
                // Appended after a SELECT to lock the fetched rows.
                return " WITH LOCK";
            }
        }
    }
}
