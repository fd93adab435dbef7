/*
 * Provides conversions that tolerate missing values. IsNull treats null and DBNull as missing, and
 * IsEmpty also counts blank strings. The converters return a type default (0, "", false,
 * DateTime.MinValue, Guid.Empty) for missing input. Numeric converters share ParseDecimal, and the
 * integer ones round its decimal result. cDec, cDate and cGuid simply forward to their Null
 * variants.
 */
using System;
using System.Globalization;

namespace Valsabex.Common
{
    /// <summary>
    /// Konwersje odporne na null i DBNull (pusta wartość daje wartość domyślną typu).
    /// </summary>
    public static class GenericMethods
    {
        private static bool IsNull(object pValue)
        {
            return pValue == null || pValue == DBNull.Value;
        }

        private static bool IsEmpty(object pValue)
        {
            return IsNull(pValue) || (pValue is string myText && myText.Trim().Length == 0);
        }

        private static decimal ParseDecimal(object pValue)
        {
            if (pValue is string myText)
            {
                // The current culture is tried first, so text that parses in both cultures takes
                // the current culture's meaning, with invariant as the fallback. Text that fails
                // both gives 0 instead of an exception.
                if (decimal.TryParse(myText, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal myResult)
                    || decimal.TryParse(myText, NumberStyles.Any, CultureInfo.InvariantCulture, out myResult))
                    return myResult;
                return 0;
            }
            // Non-string values such as int or double go through Convert.ToDecimal, which throws
            // for types it cannot convert.
            return Convert.ToDecimal(pValue, CultureInfo.InvariantCulture);
        }

        public static string cStrNull(this object pValue)
        {
            // Only null and DBNull become ""; a whitespace-only string is returned unchanged,
            // unlike in the numeric converters.
            return IsNull(pValue) ? "" : pValue.ToString();
        }

        public static int cIntNull(object pValue)
        {
            // Math.Round defaults to banker's rounding, so "2.5" gives 2 and "3.5" gives 4. The
            // decimal-to-int cast throws OverflowException outside int range.
            return IsEmpty(pValue) ? 0 : (int)Math.Round(ParseDecimal(pValue));
        }

        public static long cLngNull(object pValue)
        {
            return IsEmpty(pValue) ? 0 : (long)Math.Round(ParseDecimal(pValue));
        }

        public static decimal cDecNull(object pValue)
        {
            return IsEmpty(pValue) ? 0 : ParseDecimal(pValue);
        }

        public static decimal cDec(object pValue)
        {
            return cDecNull(pValue);
        }

        public static DateTime cDateNull(object pValue)
        {
            if (IsEmpty(pValue))
                return DateTime.MinValue;
            if (pValue is DateTime myDate)
                return myDate;
            DateTime myResult;
            // Text that parses in neither culture ends at DateTime.MinValue, the same result as
            // empty input.
            if (DateTime.TryParse(pValue.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out myResult)
                || DateTime.TryParse(pValue.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out myResult))
                return myResult;
            return DateTime.MinValue;
        }

        public static DateTime cDate(object pValue)
        {
            return cDateNull(pValue);
        }

        /// <summary>
        /// true dla true/"true"/"1"/'1'/"T"/"Y"/"tak" i liczb różnych od zera.
        /// </summary>
        public static bool cBoolNull(object pValue)
        {
            if (IsEmpty(pValue))
                return false;
            if (pValue is bool myBool)
                return myBool;
            string myText = pValue.ToString().Trim().ToLowerInvariant();
            // The comparison runs after trimming and lower-casing, so " TAK " is true. Any other
            // word falls to the number test: "0" or "no" give false, while "-2" gives true.
            if (myText == "true" || myText == "t" || myText == "y" || myText == "tak")
                return true;
            return decimal.TryParse(myText, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal myNumber) && myNumber != 0;
        }

        public static bool cBoolNull(char pValue)
        {
            // '1' becomes "1" and is true through the number test.
            return cBoolNull(pValue.ToString());
        }

        public static Guid cGuidNull(object pValue)
        {
            if (IsEmpty(pValue))
                return Guid.Empty;
            if (pValue is Guid myGuid)
                return myGuid;
            return Guid.TryParse(pValue.ToString(), out myGuid) ? myGuid : Guid.Empty;
        }

        public static Guid cGuid(object pValue)
        {
            return cGuidNull(pValue);
        }

        /// <summary>
        /// Wartość przekonwertowana na T; dla null/DBNull pValueIfNull (albo default(T)).
        /// </summary>
        public static T cCastNull<T>(object pValue, object pValueIfNull)
        {
            // Blank counts as missing except when T is string, where "  " is returned as is.
            // pValueIfNull is converted by this same method with no further fallback.
            if (IsNull(pValue) || (typeof(T) != typeof(string) && IsEmpty(pValue)))
                return pValueIfNull == null ? default(T) : cCastNull<T>(pValueIfNull, null);
            if (pValue is T myValue)
                return myValue;
            // Nullable targets convert through their underlying type, so "5" with T of int?
            // becomes 5.
            Type myType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (myType == typeof(Guid))
                return (T)(object)cGuidNull(pValue);
            if (myType.IsEnum)
                return (T)Enum.Parse(myType, pValue.ToString(), true);
            // ChangeType uses only the current culture, with no invariant retry, and throws on
            // text it cannot parse.
            return (T)Convert.ChangeType(pValue, myType, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Wartość wyliczenia T z tekstu (nazwa albo liczba); pusta daje pValueIfNull (albo default(T)).
        /// </summary>
        public static T cEnumNull<T>(object pValue, object pValueIfNull)
        {
            if (IsEmpty(pValue))
                return pValueIfNull == null ? default(T) : cEnumNull<T>(pValueIfNull.ToString(), null);
            // Text may be a member name or a number; an unknown name throws instead of falling
            // back to pValueIfNull.
            return (T)Enum.Parse(typeof(T), pValue.ToString().Trim(), true);
        }

        public static int cIntHex(string pValue)
        {
            // Base-16 parse: "ff" gives 255, and "FFFFFFFF" gives -1.
            return string.IsNullOrWhiteSpace(pValue) ? 0 : Convert.ToInt32(pValue.Trim(), 16);
        }

        public static int cInt(bool pValue)
        {
            return pValue ? 1 : 0;
        }

        /// <summary>
        /// Nazwa typu; dla Nullable&lt;T&gt; nazwa typu T.
        /// </summary>
        public static string GetTypeName(this Type pType)
        {
            // typeof(int?).GetTypeName() gives "Int32".
            return (Nullable.GetUnderlyingType(pType) ?? pType).Name;
        }
    }
}
