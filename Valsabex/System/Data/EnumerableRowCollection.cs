/*
 * Abstract non-generic base for row collections; derived types supply the element type and the
 * DataTable the rows come from.
 */
using System.Collections;
using System.Data.Common;
using System.Collections.Generic;

namespace System.Data
{
    internal abstract class EnumerableRowCollection : IEnumerable
    {
        internal abstract Type ElementType { get; }

        internal abstract DataTable Table { get; }

        internal EnumerableRowCollection()
        { }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return null;
        }
    }
}
