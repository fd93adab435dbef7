using System;

namespace Valsabex.Common
{
    /// <summary>
    /// Enum z trzema wartościami W tym wartość NULL - pobierane z bazy danych. 
    /// </summary>
   public  abstract class Bool3 : IComparable<Bool3>
   {
      public static readonly Bool3 True = new Bool3True();
      public static readonly Bool3 False = new Bool3False();
      public static readonly Bool3 None = new Bool3None();

      protected Bool3() { }

      public int CompareTo(Bool3 other)
      {
         return IntValue.CompareTo(other.IntValue);
      }

      public override bool Equals(object other)
      {
         return other is Bool3 myOther && this == myOther;
      }

      public override int GetHashCode()
      {
         return IntValue;
      }

      public static bool operator ==(Bool3 a, Bool3 b)
      {
         return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.IntValue == b.IntValue);
      }
      public static bool operator !=(Bool3 a, Bool3 b)
      {
         return !(a == b);
      }

      public static bool operator >(Bool3 a, Bool3 b)
      {
         return a.IntValue > b.IntValue;
      }

      public static bool operator <(Bool3 a, Bool3 b)
      {
         return a.IntValue < b.IntValue;
      }

      public abstract object DbValue { get; }

      protected abstract int IntValue { get; }

      #region private classes

      private class Bool3True : Bool3
      {
         public override object DbValue
         {
            get { return true; }
         }
         protected override int IntValue
         {
            get { return 1; }
         }
      }

      private class Bool3False : Bool3
      {
         public override object DbValue
         {
            get { return false; }
         }
         protected override int IntValue
         {
            get { return 0; }
         }
      }

      private class Bool3None : Bool3
      {
         public override object DbValue
         {
            get { return DBNull.Value; }
         }
         protected override int IntValue
         {
            get { return -1; }
         }
      }

      #endregion
   };
}
