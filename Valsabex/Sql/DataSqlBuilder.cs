/*
 * Renders date and date-time literals wrapped in # marks, formatted with invariant-culture rules,
 * in place of the SQL Server quoted forms.
 */
using System;
using System.Globalization;

namespace Valsabex.Sql
{
    public class DataSqlBuilder : MsSqlSqlBuilder
    {
        public override string GetSqlDate(DateTime pDate)
        {
            // Date zeroes the time, but the default format still prints it as 00:00:00.
            return string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", pDate.Date);
        }
        public override string GetSqlDateTime(DateTime pDate)
        {
            return string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", pDate);
        }
    }
}
