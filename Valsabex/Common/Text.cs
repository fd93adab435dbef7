using System;

namespace Valsabex.Common
{
    public static class Text
    {
        /// <summary>
        /// Najwyżej pLength pierwszych znaków (null daje null).
        /// </summary>
        public static string Left(string pText, int pLength)
        {
            return pText == null || pText.Length <= pLength ? pText : pText.Substring(0, pLength);
        }

        /// <summary>
        /// Części tekstu rozdzielone pSeparator; pusty tekst daje pustą tablicę.
        /// </summary>
        public static string[] Split(string pText, string pSeparator)
        {
            return string.IsNullOrEmpty(pText) ? new string[0] : pText.Split(new[] { pSeparator }, StringSplitOptions.None);
        }
    }
}
