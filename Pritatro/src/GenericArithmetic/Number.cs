using System;
using System.Globalization;

namespace GenericArithmetic
{
   /// <summary>
   /// Wraps a value of a numeric type so that the usual operators can be written on it in
   /// generic code; each operator delegates to the ICalculator for T.
   /// </summary>
   /// <typeparam name="T">The data type (numeric) contained in a class.</typeparam>
   public class Number<T> : IComparable<Number<T>> where T : IComparable, IConvertible
   {
      private static readonly ICalculator<T> calculator = new ConvertibleCalculator<T>();

      private readonly T value;

      public Number(T value)
      {
         this.value = value;
      }

      public static implicit operator Number<T>(T value) { return new Number<T>(value); }

      public static explicit operator T(Number<T> number) { return number.value; }

      public static Number<T> operator +(Number<T> a, Number<T> b) { return calculator.Sum(a.value, b.value); }

      public static Number<T> operator -(Number<T> a, Number<T> b) { return calculator.Difference(a.value, b.value); }

      public static Number<T> operator *(Number<T> a, int b) { return calculator.Multiply(a.value, b); }

      public static Number<T> operator /(Number<T> a, int b) { return calculator.Divide(a.value, b); }

      public static bool operator <(Number<T> a, Number<T> b) { return calculator.Compare(a.value, b.value) < 0; }

      public static bool operator >(Number<T> a, Number<T> b) { return calculator.Compare(a.value, b.value) > 0; }

      public int CompareTo(Number<T> other) { return calculator.Compare(value, other.value); }
   }

   /// <summary>
   /// The calculator for any convertible numeric type: it computes in double and converts the
   /// result back to T, truncating toward zero for integer types as their own division does.
   /// </summary>
   public class ConvertibleCalculator<T> : ICalculator<T> where T : IComparable, IConvertible
   {
      private static readonly TypeCode code = Type.GetTypeCode(typeof(T));
      private static readonly bool integral = code >= TypeCode.SByte && code <= TypeCode.UInt64;

      private static double D(T a) { return a.ToDouble(CultureInfo.InvariantCulture); }

      private static T Back(double result)
      {
         return (T)Convert.ChangeType(integral ? Math.Truncate(result) : result, code, CultureInfo.InvariantCulture);
      }

      public T Sum(T a, T b) { return Back(D(a) + D(b)); }

      public T Difference(T a, T b) { return Back(D(a) - D(b)); }

      public int Compare(T a, T b) { return a.CompareTo(b); }

      public T Multiply(T a, T b) { return Back(D(a) * D(b)); }

      public T Multiply(T a, int b) { return Back(D(a) * b); }

      public T Divide(T a, T b) { return Back(D(a) / D(b)); }

      public T Divide(T a, int b) { return Back(D(a) / b); }
   }
}
