using System.Data.Common;
using System.Collections.Generic;

namespace System.Data
{
    /// <summary>
    /// This type implements IEqualityComparison of strong-typed DataRows.
    /// </summary>
    /// <typeparam name="TRow">
    /// The type of DataRow.
    /// </typeparam>
    /// <remarks>
    /// DataRowComparer is used by the LINQ standard query operators Distinct(), Union(), Intersect() and Except() to compare DataRows, etc.
    /// </remarks>
    internal sealed class DataRowComparer<TRow> : IEqualityComparer<TRow> where TRow : DataRow
    {
        /// <summary>
        /// One shared comparer per row type.
        /// </summary>
        private static DataRowComparer<TRow> s_instance = new DataRowComparer<TRow>();

        // Exists solely to avoid generating a public default constructor, which would violate our API Pattern rules.
        private DataRowComparer() { }

        /// <summary>
        /// Retrieves the default equality comparer for the type specified by T.
        /// </summary>
        /// <value>
        /// Retrieves the value of the default equality comparer for the type specified by T.
        /// </value>
        public static DataRowComparer<TRow> Default => s_instance;

        /// <summary>
        /// Determines whether the specified DataRows are equal.
        /// </summary>
        /// <param name="leftRow">
        /// The left DataRow to compare.
        /// </param>
        /// <param name="rightRow">
        /// The right DataRow to compare.
        /// </param>
        /// <returns>
        /// true if the specified DataRows are equal; otherwise false.
        /// </returns>
        public bool Equals(TRow leftRow, TRow rightRow)
        {
            // This runs before the Deleted check, so a deleted row still equals itself. Two nulls
            // are also equal here.
            if (object.ReferenceEquals(leftRow, rightRow))
            {
                return true;
            }
            else if (leftRow == null || rightRow == null)
            {
                return false;
            }

            // Deleted rows have no current values to compare.
            if (leftRow.RowState == DataRowState.Deleted || rightRow.RowState == DataRowState.Deleted)
            {
                throw DataSetUtil.InvalidOperation(SR.DataSetLinq_CannotCompareDeletedRow);
            }

            int columns = leftRow.Table.Columns.Count;
            if (columns != rightRow.Table.Columns.Count)
            {
                return false;
            }

            // Columns are compared by position, not name, so tables with the same column count but
            // different names can still match.
            for (int i = 0; i < columns; i++)
            {
                if (!DataRowComparer.AreEqual(leftRow[i], rightRow[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for the specified DataRow.
        /// </summary>
        /// <param name="row">
        /// The DataRow for which a hash code is to be returned.
        /// </param>
        /// <returns>
        /// A hash code for the specified DataRow.
        /// </returns>
        public int GetHashCode(TRow row)
        {
            DataSetUtil.CheckArgumentNull<TRow>(row, "row");

            if (row.RowState == DataRowState.Deleted)
            {
                throw DataSetUtil.InvalidOperation(SR.DataSetLinq_CannotCompareDeletedRow);
            }

            // Only the first column is hashed, which keeps rows that are equal under Equals in the
            // same bucket. Rows that differ only after column 0 collide.
            int hashCode = 0;
            if (row.Table.Columns.Count > 0)
            {
                object firstElement = row[0];
                Type elementType = firstElement.GetType();
                if (elementType.IsArray)
                {
                    Array array = firstElement as Array;
                    // Multi-dimensional arrays fall back to the array's own hash. A
                    // one-dimensional array hashes by its first element, so arrays with equal
                    // content hash alike. An empty one gives 0.
                    if (array.Rank > 1)
                    {
                        hashCode = firstElement.GetHashCode();
                    }
                    else if (array.Length > 0)
                    {
                        hashCode = array.GetValue(array.GetLowerBound(0)).GetHashCode();
                    }
                }
                else
                {
                    ValueType valueType = firstElement as ValueType;
                    if (valueType != null)
                    {
                        // assert is valueType is a genric ValueType or custom ValueType.
                        // call valueType.GetHashCode().
                        hashCode = valueType.GetHashCode();
                    }
                    else
                    {
                        // call firstElement.GetHastCode();
                        hashCode = firstElement.GetHashCode();
                    }
                }
            }
            return hashCode;
        }
    }
}
