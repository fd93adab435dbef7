using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace Valsabex.Tests.SqlService
{
    /// <summary>
    /// Checks T-SQL text with the ScriptDom parser and runs code under a chosen culture.
    /// </summary>
    internal static class SqlServiceTSql
    {
        public static void AssertValid(string pSql)
        {
            new TSql160Parser(true).Parse(new StringReader(pSql), out IList<ParseError> myErrors);
            Assert.True(myErrors.Count == 0, pSql + "\n" + string.Join("\n", myErrors.Select(x => x.Message)));
        }

        /// <summary>pl-PL writes decimals with a comma and dates as dd.MM.yyyy.</summary>
        public static void InCulture(string pName, Action pAction)
        {
            var myOld = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(pName);
            try
            {
                pAction();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = myOld;
            }
        }
    }
}
