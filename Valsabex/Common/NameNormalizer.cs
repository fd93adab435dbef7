/*
 * Turns product names into a normalized search key and writes such keys into the "NameNorm" column
 * of DataTable rows. NormalizeName runs a fixed chain of string passes: upper-casing, prefix and
 * diacritic removal, and spacing numbers apart from text. It then drops units and multiplication
 * signs, expands form abbreviations, rescales decimals, splits on punctuation and pads single
 * digits. The NormalizeNames overloads pick rows by an UpdateApply mode and return how many rows
 * they rewrote.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Valsabex.Common
{
    /// <summary>
    ///    Normalizer nazewnictwa towarów (leków, opakowań, świadczeń, ...)
    /// </summary>
    public class NameNormalizer
    {
        #region Common Fields

        /// <summary>
        /// Cap on the key length; NormalizeName cuts the trimmed result to this many characters.
        /// </summary>
        private static int MaxNameNormLength = 256;

        #endregion


        #region Enums

        /// <summary>
        /// ToAll rewrites every row and ToEmpty only rows whose NameNorm is empty or DBNull.
        /// ToChanges rewrites only rows whose stored key differs from a fresh one, and ByFunction
        /// only rows for which the delegate returns true.
        /// </summary>
        public enum UpdateApply { ToAll = 0, ToEmpty = 1, ToChanges = 2, ByFunction = 3 };

        #endregion


        #region Delegats

        public delegate bool ProcHasChanges(DataRow pRow);

        #endregion


        #region Static Methods

        /// <summary>
        ///    Funkcja normalizująca nazwę (składnika, leku, świadczenia, ...) na potrzeby wyszukiwania z tolerancją błędów 
        /// </summary>
        public static string NormalizeName(string pItemName)
        {
            // Order matters. Upper-casing first lets later patterns list only capitals. Units are
            // matched after digits are split from text, and number rescaling runs after units and
            // forms are gone. PadSingleDigits needs the trailing space that SplitAndTrimName
            // adds, and Trim then removes it.
            pItemName = pItemName.ToUpper();
            // "Lek 500mg 20 tabl." becomes "LEK 500MG 20 TABL.", then " LEK 500 MG 20 TABL." after
            // digit separation. It then loses the MG unit, gets " TABL." expanded to " TABLETKI ",
            // and ends as "LEK 500 20 TABLETKI".
            pItemName = RemoveSpecificBegin(pItemName);
            pItemName = RemovePolishChars(pItemName);
            pItemName = SeparateDigitsFromText(pItemName);
            pItemName = RemoveUnits(pItemName);
            pItemName = RemoveMultiplication(pItemName);
            pItemName = ReplaceMedicineForm(pItemName);
            pItemName = SearchAndPrepareNumbers(pItemName);
            SplitAndTrimName(ref pItemName);
            pItemName = PadSingleDigits(pItemName);

            pItemName = pItemName.Trim();
            return pItemName.Substring(0, Math.Min(pItemName.Length, MaxNameNormLength));
        }


        public static int NormalizeNames(DataTable pTable, string pSrcColName, UpdateApply pUpdateType)
        {
            return NormalizeNames(pTable, pSrcColName, pUpdateType, null);
        }


        /// <summary>
        /// Leaves the choice of rows to pApplyFunction, called once per row.
        /// </summary>
        public static int NormalizeNames(DataTable pTable, string pSrcColName, ProcHasChanges pApplyFunction)
        {
            return NormalizeNames(pTable, pSrcColName, UpdateApply.ByFunction, pApplyFunction);
        }


        /// <summary>
        /// Also maps lower-case letters, so direct callers need not upper-case first; inside
        /// NormalizeName the text is already upper-case.
        /// </summary>
        public static string RemovePolishChars(string pItemName)
        {
            pItemName = pItemName.Replace('Ą', 'A');
            pItemName = pItemName.Replace('Ć', 'C');
            pItemName = pItemName.Replace('Ę', 'E');
            pItemName = pItemName.Replace('Ł', 'L');
            pItemName = pItemName.Replace('Ń', 'N');
            pItemName = pItemName.Replace('Ó', 'O');
            pItemName = pItemName.Replace('Ś', 'S');
            pItemName = pItemName.Replace('Ż', 'Z');
            pItemName = pItemName.Replace('Ź', 'Z');

            pItemName = pItemName.Replace('ą', 'a');
            pItemName = pItemName.Replace('ć', 'c');
            pItemName = pItemName.Replace('ę', 'e');
            pItemName = pItemName.Replace('ł', 'l');
            pItemName = pItemName.Replace('ń', 'n');
            pItemName = pItemName.Replace('ó', 'o');
            pItemName = pItemName.Replace('ś', 's');
            pItemName = pItemName.Replace('ż', 'z');
            pItemName = pItemName.Replace('ź', 'z');

            return pItemName;
        }

        #endregion


        #region Private Static Methods

        /// <summary>
        /// DBNull becomes an empty string through ToString, so a null source gives an empty key and
        /// a null NameNorm counts as empty. In ToChanges mode the fresh key is kept in newVal and
        /// reused for the write. Other modes normalize only the rows that need it.
        /// </summary>
        private static int NormalizeNames(DataTable pTable, string pSrcColName, UpdateApply pUpdateType, ProcHasChanges pApplyFunction)
        {
            int result = 0;

            foreach (DataRow row in pTable.Rows)
            {
                bool needUpdate = false;
                string newVal = "";

                switch (pUpdateType)
                {
                    case UpdateApply.ToEmpty:
                        needUpdate = (row["NameNorm"].ToString().Length == 0);
                        break;

                    case UpdateApply.ToChanges:
                        newVal = NormalizeName(row[pSrcColName].ToString());
                        needUpdate = row["NameNorm"].ToString() != newVal;
                        break;

                    case UpdateApply.ByFunction:
                        needUpdate = pApplyFunction(row);
                        break;

                    default:
                        needUpdate = true;
                        break;
                }

                if (needUpdate)
                {
                    if (newVal.Length == 0)
                    {
                        newVal = NormalizeName(row[pSrcColName].ToString());
                    }

                    row["NameNorm"] = newVal;
                    result++;
                }
            }

            return result;
         }


        private static string RemoveMultiplication(string pItemName)
        {
            // Matches an X used as a multiplication sign: a space, X, an optional space and a
            // number. Only the " X" in group multi becomes a space, so "20 X 10" turns into "20
            // 10" and both numbers stay. The loop rescans until no such X is left.
            Regex regex = new Regex(@"( |\)|[0-9])?(?<multi> X{1})[ ]?[0-9]*(\.|,)?[0-9]+", RegexOptions.Singleline);

            while (regex.IsMatch(pItemName))
            {
                MatchCollection mc = regex.Matches(pItemName);
                pItemName = pItemName.Substring(0, mc[0].Groups["multi"].Index) + " " + pItemName.Substring(mc[0].Groups["multi"].Index + mc[0].Groups["multi"].Length);
            }
            return pItemName;
        }


        private static string RemoveSpecificBegin(string pItemName)
        {
            // Runs after ToUpper, so lower-case prefixes are stripped too. The two checks are
            // sequential, so "REC.RECEPT." loses both parts, while a leading space prevents either
            // match.
            if (pItemName.StartsWith("REC."))
            {
                pItemName = pItemName.Substring(4);
            }

            if (pItemName.StartsWith("RECEPT."))
            {
                pItemName = pItemName.Substring(7);
            }

            return pItemName;
        }


        private static string RemoveUnits(string pItemName)
        {
            // A unit counts only right after a number (with optional space or closing parenthesis)
            // or a slash. It must be followed by a delimiter, the end of text, or an X with a
            // count. In the last case the count goes with the unit, so in "10 MGX 20" the 20
            // disappears along with MG. The number before the unit stays.
            Regex regex = new Regex(@"(/|([0-9]*(\.|,)?[0-9]+( |\))?))(?<unit>(MG|G|KG|L|ML|CM|M|MCG|JM|J\.M(\.)?)(,|\.|/| |$|\+|-|\*|\)|\(|}|{|X( )?([0-9]+))((MG|G|KG|L|ML|CM|M|MCG|H)?(,|\.|$| |\+|-|\*|\)|\(|}|{))?)", RegexOptions.Singleline);
            while (regex.IsMatch(pItemName))
            {
                MatchCollection mc = regex.Matches(pItemName);

                // usuwamy wybraną jednostkę oraz dodajemy 1 spacje na jej miejsce - 
                // tak by mieć pewność że nie występuje sytuacja braku spacji -> co mogło się zdarzyć przy takiej nazwie 1G 200ML
                pItemName = pItemName.Substring(0, mc[0].Groups["unit"].Index) + " " + pItemName.Substring(mc[0].Groups["unit"].Index + mc[0].Groups["unit"].Length);
            }

            return pItemName;
        }


        private static string ReplaceMedicineForm(string pItemName)
        {
            // Each pattern needs a space before the abbreviation and consumes the following comma,
            // dot or whitespace, so an abbreviation at the very start is left alone. Extra spaces
            // from the padded replacements are collapsed later. "KR" is expanded to both KROPLE
            // and KREM.
            var list = new System.Collections.Generic.Dictionary<string, string>();

            list.Add(@"( )+(AEROSOL|AER)(,|\.|\s|$)",                           " AEROZOL ");
            list.Add(@"( )+(AMP)(,|\.|\s|$)",                                   " AMPOLKI ");
            list.Add(@"( )+(CZOP|CZOPKOW)(,|\.|\s|$)",                          " CZOPKI ");
            list.Add(@"( )+(DRZ|DRAZ|(TABL\.DRAZ\.?))(,|\.|\s|$)",              " DRAZETKI ");
            list.Add(@"( )+(FIOL|FIOLKA)(,|\.|\s|$)",                           " FIOLKI ");
            list.Add(@"( )+(KPS|KAPS|KAPSOLKI|KAPSULKI)((\.| )(TW|TWARDE|TWARDYCH)|(EL|ELAST|ELASTYCZNYCH))?(,|\.|\s|$)", " KAPSULKI ");
            list.Add(@"( )+(KR)(,|\.|\s|$)",                                    " KROPLE KREM ");
            list.Add(@"( )+(KROP|KROPLE)(,|\.|\s|$)",                           " KROPLE ");
            list.Add(@"( )+(GRAN|PROSZ|PROSZEK)(,|\.|\s|$)",                    " PROSZEK ");
            list.Add(@"( )+(ROZTW|ROZTWOR)(,|\.|\s|$)",                         " ROZTWOR ");
            list.Add(@"( )+(SASZ|SASZET|SASZETEK|SASZETKI)(,|\.|\s|$)",         " SASZETKI ");
            list.Add(@"( )+(SZT|SZTUKI)(,|\.|\s|$)",                            " SZTUKI ");
            list.Add(@"( )+(PAST)(,|\.|\s|$)",                                  " PASTYLKI ");
            // The combined tablet forms come before the plain TB/TAB/TBL/TABL pattern. That
            // pattern also matches the " TABL." inside "TABL.POWL" and would leave "POWL" behind.
            list.Add(@"( )+(T|TB|TAB|TBL|TABL)\.(MUS|MUSUJ)(,|\.|\s|$)",        " TABLETKI MUSUJACE ");
            list.Add(@"( )+(((T|TB|TAB|TBL|TABL)\.(POW|POWL))|TABLP|TBLP)(,|\.|\s|$)",                                 " TABLETKI POWLEKANE ");
            list.Add(@"( )+(TB|TAB|TBL|TABL)(,|\.|\s|$)",                       " TABLETKI ");
            list.Add(@"( )+(ZAW|ZAWIESINA)(,|\.|\s|$)",                         " ZAWIESINA ");
            list.Add(@"( )+(GEL|ZEL)(,|\.|\s|$)",                               " ZEL ");
            list.Add(@"( )+(SYR\.)",                                            " SYROP ");  
            list.Add(@"( )+(BLISTER|BLIS\.|BLIST\.)",                             " BLISTRY ");  
            list.Add(@"( )+(MULTI-)",                                           " MULTI"); // "Doppel Hertz System MULTI-Calcium z magnezem" -> "Doppel Hertz System MULTICalcium z magnezem"     

            foreach (string key in list.Keys)
            {
                Regex regex = new Regex(key, RegexOptions.Singleline);
                pItemName = regex.Replace(pItemName, list[key]);
            }

            return pItemName;
        }

        /// <summary>
        ///    Wyszukiwanie i przygotowanie miar na potrzeby wyszukiwania
        /// </summary>
        /// <remarks>
        ///    Wyszukuje liczby ułamkowe tj np 1.5 -> 1500 lub 2.5 -> 2500 itp.
        /// </remarks>
        private static string SearchAndPrepareNumbers(string pItemName)
        {
            if (string.IsNullOrWhiteSpace(pItemName))
            {
                return pItemName;
            }

            // dopasowuje liczby zapisane jako 1.5 lub 1,5 lub 0.25
            Regex numberRegex = new Regex(@"(?<number>\d+[.,]\d+)", RegexOptions.Compiled);

            CultureInfo pl = new CultureInfo("pl-PL");
            string result = numberRegex.Replace(pItemName, m =>
            {
                string raw = m.Groups["number"].Value;
                // Both separators become a comma so the pl-PL culture parses them alike; text that
                // still fails to parse is returned unchanged.
                if (!double.TryParse(raw.Replace('.', ','), NumberStyles.Float, pl, out double value))
                {
                    return raw;
                }

                // Only numbers with a fractional part are rescaled, whatever unit they had. With
                // an integer part up to 1000 they are multiplied by 1000, so 0,25 becomes 250 and
                // 1.5 becomes 1500. Above 1000 the fraction is dropped, so 1500,5 becomes 1500. A
                // whole number written as 2,0 stays 2 and is later padded to 02.
                if (Math.Abs(value - Math.Truncate(value)) > 1e-12)
                {
                    if ((int)value > 1000)
                    {
                        value = (int)value;
                    }
                    else		// 0.5(kg) = 500(g) = 500000(mg)
                    {
                        value *= 1000;
                    }
                }

                // wpis 0.0 -> do pustego lub skrajnie mikroskopijne wartości
                if (Math.Abs(value) < 1e-12)
                {
                    return " ";
                }

                // Calculate result
                string norm = ((long)Math.Truncate(value)).ToString(pl);
                return $" {norm} ";

            });

            // normalizacja spacji po zamianie liczb
            return Regex.Replace(result, @"\s+", " ").Trim();
        }


        private static string SeparateDigitsFromText(string pItemName)
        {
            // Each digit run, with an optional decimal part and % sign, is surrounded by spaces
            // and the text between matches is trimmed, so "ABC500MG" becomes " ABC 500 MG".
            // Keeping "0.5" whole lets SearchAndPrepareNumbers rescale it.
            Regex d = new Regex(@"(\d)+((,|\.){1}(\d)+)?(\%)?", RegexOptions.Singleline); // 0.5 
            string newName = "";
            int lastIdx = 0;

            if (d.IsMatch(pItemName))
            {
                foreach (Match match in d.Matches(pItemName))
                {
                    newName = newName + " " + pItemName.Substring(lastIdx, match.Index - lastIdx).Trim() + " " + pItemName.Substring(match.Index, match.Length);
                    lastIdx = match.Index + match.Length;
                }
                pItemName = newName + " " + pItemName.Substring(lastIdx).Trim();
            }

            return pItemName;
        }


        private static string[] SplitAndTrimName(ref string pItemName)
        {
            // Every listed punctuation mark and space acts as a separator. Empty pieces are
            // dropped, so runs of separators collapse to one space, and the % kept by
            // SeparateDigitsFromText is removed here.
            string[] posList = pItemName.Split(new[] { " ", "/", "\\", "-", ".", ",", "(", ")", "[", "]", "{", "}", "?", "&", "%", "$", "#", "@", "!", "*", "+", "_", "\"", "\'" }, StringSplitOptions.RemoveEmptyEntries);
            pItemName = string.Join(" ", posList) + " ";
            return posList;
        }


        private static string PadSingleDigits(string pItemName)
        {
            // The lookarounds need a space on each side, so a digit at the very start is not
            // padded, and 0 and multi-digit numbers stay as they are. "LEK 5 " becomes "LEK 05 ".
            pItemName = Regex.Replace(pItemName, "(?<= )1(?= )", "01");
            pItemName = Regex.Replace(pItemName, "(?<= )2(?= )", "02");
            pItemName = Regex.Replace(pItemName, "(?<= )3(?= )", "03");
            pItemName = Regex.Replace(pItemName, "(?<= )4(?= )", "04");
            pItemName = Regex.Replace(pItemName, "(?<= )5(?= )", "05");
            pItemName = Regex.Replace(pItemName, "(?<= )6(?= )", "06");
            pItemName = Regex.Replace(pItemName, "(?<= )7(?= )", "07");
            pItemName = Regex.Replace(pItemName, "(?<= )8(?= )", "08");
            pItemName = Regex.Replace(pItemName, "(?<= )9(?= )", "09");
            return pItemName;
        }
        #endregion
    }
}
