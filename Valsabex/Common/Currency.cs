using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Valsabex.Common
{
   public class Currency
   {
      public static string ToString(decimal pNumber)
      {
         // Convert.ToInt64 rounds halves to even, so 12.345 becomes 1234 grosze before the split.
         // 1234.56 splits into 1234 złoty and 56 grosze.
         long zloty = System.Convert.ToInt64(decimal.Multiply(pNumber, 100m)) / 100L;
         long grosze = System.Convert.ToInt64(decimal.Multiply(pNumber, 100m)) % 100L;
         return Strings.Trim(ConvNbr2Words(zloty) + GetEnd(":złotych:złoty:złote:złotych:", (int)zloty) + ConvNbr2Words(grosze) + GetEnd(":groszy:grosz:grosze:groszy:", (int)grosze));
      }

      public static double VATDel(Double pValue, int pVat)
      {
         // Removes VAT from a gross amount: 123 at 23 gives 123 / 1.23 = 100.
         return System.Math.Round(pValue / (1.0 + pVat / 100.0), 2);
      }


      private static string ConvNbr2Words(long number)
      {
         if (number != 0L)
         {
            int millions = (int)(number / 1000000L);
            // The leading empty element makes GetEnd return nothing for zero millions or
            // thousands. 2000000 gives "dwa miliony".
            string millionsWords = Get1To999(millions) + GetEnd("::milion:miliony:milionów:", millions);
            int thousands = (int)(number / 1000L % 1000L);
            string thousandsWords = millionsWords + Get1To999(thousands) + GetEnd("::tysiąc:tysiące:tysięcy:", thousands);
            int units = (int)(number % 1000L);
            return thousandsWords + Get1To999(units);
         }

         return "zero ";
      }

      private static string Get1To999(int Nbr)
      {
         if (Nbr == 0)
            return "";
         string hundreds = GetElement(":sto:dwieście:trzysta:czterysta:pięćset:sześćset:siedemset:osiemset:dziewięćset:", Nbr / 100);
         // 11–19 take the teen forms. Other values join tens and units, so 345 gives "trzysta
         // czterdzieści pięć".
         return Nbr % 100 >= 11 & Nbr % 100 <= 19 ? hundreds + GetElement(":jedenaście:dwanaście:trzynaście:czternaście:piętnaście:szesnaście:siedemnaście:osiemnaście:dziewiętnaście:", Nbr % 100 - 10) : hundreds + GetElement(":dziesięć:dwadzieścia:trzydzieści:czterdzieści:pięćdziesiąt:sześćdziesiąt:siedemdziesiąt:osiemdziesiąt:dziewięćdziesiąt:", Nbr % 100 / 10) + GetElement(":jeden:dwa:trzy:cztery:pięć:sześć:siedem:osiem:dziewięć:", Nbr % 10);
      }

      /// <summary>
      /// Source must start with a colon. Element No (1–9) is the text between the No-th colon and
      /// the next one; any other No gives an empty string.
      /// </summary>
      private static string GetElement(string Source, int No)
      {
         string element = "";
         if (No > 0 & No <= 9)
         {
            int Start = 0;

            for (int i = 1; i <= No; i++)
               Start = Strings.InStr(Start + 1, Source, ":");

            element = Strings.Mid(Source, Start + 1, Strings.InStr(Start + 1, Source, ":", CompareMethod.Text) - (Start + 1));
            // The trailing space separates concatenated words, and ToString trims the last one.
            if (Operators.CompareString(element, "", true) != 0)
               element += " ";
         }

         return element;
      }

      /// <summary>
      /// Picks the plural form: element 1 for zero, 2 for one, 3 for endings 2–4 except 12–14, and
      /// 4 otherwise. So 22 takes element 3, while 112 and 5 take element 4.
      /// </summary>
      private static string GetEnd(string Source, int number)
      {
         switch (number)
         {
            case 0:
               return GetElement(Source, 1);
            case 1:
               return GetElement(Source, 2);
            case 2:
            case 3:
            case 4:
               return GetElement(Source, 3);
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
               return GetElement(Source, 4);
            default:
               int lastTwoDigits = number % 100;
               if (lastTwoDigits < 11 || lastTwoDigits > 19)
               {
                  switch (number % 10)
                  {
                     case 2:
                     case 3:
                     case 4:
                        return GetElement(Source, 3);
                  }
               }
               return GetElement(Source, 4);
         }
      }
   }
}
