using System.Linq;
using System.Text.RegularExpressions;

namespace Valsabex.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Rozbija stringa oddzielonego przecinkami na granuły
        /// </summary>
        public static string[] ToParams(this string pStr, char pSplitter = ',')
        {
            // Parts that are empty or whitespace are dropped, so "a,,b " gives ["a","b"].
            return  pStr.Split(pSplitter)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .ToList()
                .ToArray();
        }

        /// <summary>
        /// Uswanie cudzysłowa na początku i końcu stringa
        /// </summary>
        public static string Unquote(this string pStr)
        {
            var str = pStr.Trim();

            // Only one pair of surrounding double quotes is removed, and only after outer
            // whitespace is trimmed.
            if (str.StartsWith("\"") && str.EndsWith("\""))
                str = str.Substring(1, System.Math.Max(0, str.Length - 2));

            return str;
        }

        public static string OnlyNumbers(this string pStr)
        {
            return Regex.Replace(pStr, @"[^0-9]+", string.Empty);
        }

        public static bool IsOnlyNumbers(this string pStr)
        {
            // An empty string returns false, because the pattern needs at least one digit.
            return (Regex.Match(pStr, @"^[0-9]+$")).Success;
        }

        /// <summary>
        /// Skraca stringa do wskazanej długości (domyślnie 200 znaków) ze wskazanym zakończeniem. Niczym "Czytaj dalej..."
        /// </summary>
        public static string Shorten(this string s, int length = 200, string ending = "...")
        {
            string result = s;
            // The ending is added after the cut, so the result can be up to length plus the
            // ending's length characters.
            if (s.Length > length)
                result = s.Substring(0, length) + ending;

            return result;
        }

        /// <summary>
        /// Zamienia pojedynczy znak ' na '' w celu poprawnego działania w zapytaniach SQL
        /// </summary>
        public static string GetEscapedSqlServerSpecialCharacters(this string str)
        {
            
            string res = str;

            // Null and empty input are returned as they are.
            if (!string.IsNullOrEmpty(str))
            {
                if (str.Contains("'"))
                {
                    res = str.Replace("'", "''");
                }
            }

            return res;
        }
    }
}
