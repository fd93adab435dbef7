/*
 * Supplies Oracle SQL fragments: a sequence next-value query, the || concat operator, current date
 * and time expressions, a FROM DUAL clause for selects that read no table, and a FOR UPDATE lock
 * suffix. The statement-building and quoting methods return the base class's ThrowNotImpExc result
 * instead of building SQL.
 */
using System.Data;

namespace Valsabex.Sql
{
    public class OracleSqlBuilder : SqlBuilder, ISqlBuilder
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
            // Selecting NEXTVAL from the one-row DUAL table advances the sequence once and returns
            // the new value.
            return string.Format("SELECT {0}.NEXTVAL FROM dual", pSeqName);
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
            get {
            return " || ";
            }
        }

        public override string CurrentDate
        {
            get {
            // TRUNC cuts the time off SYSDATE, leaving midnight today.
            return "TRUNC(SYSDATE)";
            }
        }

        public override string CurrentDateTime
        {
            get {
            // CURRENT_DATE is a DATE that includes the time of day, taken in the session time zone
            // rather than from the server clock that SYSDATE uses.
            return "CURRENT_DATE"; }
        }

        public override string CurrentTime
        {
            get {
            // Subtracting DATE values gives a number of days, so at noon this is 0.5.
            return "SYSDATE - TRUNC(SYSDATE)";
            }
        }

        public override string FromNull
        {
            get {
            return " FROM DUAL";
            }
        }

        public override string Lock
        {
            get {
            // Appended after a query, it locks the selected rows until commit or rollback.
            return " FOR UPDATE";
            }
        }
    }
}
