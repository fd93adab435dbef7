/*
 * Builds small DataTables for the CommonData tests from a compact column schema and a flat array
 * of values, then sets their primary key and accepts the rows.
 */
using System;
using System.Data;

namespace Valsabex.Tests.CommonData
{
    /// <summary>Builds small tables: columns "Id*:Int32,Name:String" ('*' marks a key column), values row after row.</summary>
    internal static class CommonDataFixture
    {
        internal static DataTable Table(string pName, string pColumns, params object[] pValues)
        {
            var myTable = new DataTable(pName);
            var myKey = new System.Collections.Generic.List<DataColumn>();
            foreach (var mySpec in pColumns.Split(','))
            {
                var myParts = mySpec.Split(':');
                var myColumn = myTable.Columns.Add(myParts[0].TrimEnd('*'), Type.GetType("System." + myParts[1]));
                if (myParts[0].EndsWith("*"))
                    myKey.Add(myColumn);
            }
            myTable.PrimaryKey = myKey.ToArray();
            int myWidth = myTable.Columns.Count;
            // Values fill rows one width at a time: four values for "Id*:Int32,Name:String" give
            // two rows. A count that is not a multiple of the width makes Array.Copy throw.
            for (int i = 0; i < pValues.Length; i += myWidth)
            {
                var myRow = new object[myWidth];
                Array.Copy(pValues, i, myRow, 0, myWidth);
                myTable.Rows.Add(myRow);
            }
            // Accepting the changes leaves every row Unchanged, so tests can tell their own later
            // edits apart.
            myTable.AcceptChanges();
            return myTable;
        }
    }
}
