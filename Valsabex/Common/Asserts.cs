using System;

namespace Valsabex.Common
{
   /// <summary>
   /// Klasa ogóna służąca do klasycznego sprawdzania parametrów
   /// </summary>
   public static class Asserts
   {
      public static void Assert(bool pCond, string pMessage)
      {
         if (!pCond)
         {
            if (pMessage == null)
               throw new Exception("Assertion failed");
            else
               throw new Exception("Assertion failed: " + pMessage);
         }
      }

      public static void Assert(bool pCond, Exception pThrowEx)
      {
         if (!pCond)
         {
            // A null exception falls back to the generic "Assertion failed" message.
            if (pThrowEx == null)
               throw new Exception("Assertion failed");
            else
               throw pThrowEx;
         }
      }

      public static void Assert(bool pCond)
      {
         // Passes empty rather than null, so a failure reads "Assertion failed: " with nothing
         // after.
         Assert(pCond, string.Empty);
      }
   }
}
