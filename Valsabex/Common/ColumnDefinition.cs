/*
 * Pairs a column name with its CLR type; the single-argument constructor defaults the type to
 * string.
 */
using System;

namespace Valsabex.Common
{
    public class ColumnDefinition
    {
        public string ColumnName { get; set; }
        public Type ColumnType { get; set; }

        public ColumnDefinition(string columnName)
        {
            ColumnName = columnName;
            ColumnType = typeof(string);
        }

        public ColumnDefinition(string columnName, Type columnType)
        {
            ColumnName = columnName;
            ColumnType = columnType;
        }
    }
}
