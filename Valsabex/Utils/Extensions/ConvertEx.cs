using System;
using System.Collections.Generic;
using Valsabex.Common;

namespace Valsabex.Utils.Extensions
{
    public static class ConvertEx
    {
        /// <summary>
        /// Converts <paramref name="value"/> to <typeparamref name="T"/>; null and DBNull give
        /// <paramref name="valueIfNull"/> (converted too) or default(T).
        /// </summary>
        public static T ToTypeNull<T>(this object value, object valueIfNull = null)
        {
            return GenericMethods.cCastNull<T>(value, valueIfNull);
        }

        /// <summary>
        /// <see cref="List{T}"/> of the items, created with the given capacity.
        /// </summary>
        public static List<T> ToList<T>(this IEnumerable<T> source, int capacity)
        {
            var list = new List<T>(capacity);
            list.AddRange(source);
            return list;
        }

        /// <summary>
        /// Date part as yyyy-MM-dd (the form SQL date literals use).
        /// </summary>
        public static string ToFormatedDateString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
