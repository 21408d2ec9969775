namespace GenericArithmetic
{
   /// <summary>
   /// This interface provides the mechanism to define how
   /// summation, difference, multiplication, division, and
   /// comparison are performed for all numeric types.
   /// </summary>
   /// <typeparam name="T">The data type (numeric) contained in a class.</typeparam>
   public interface ICalculator<T>
   {
      /// <summary>
      /// The implementation defines the arithmetic that operator overloads on generic numbers
      /// delegate to.
      /// </summary>
      T Sum(T a, T b);

      T Difference(T a, T b);

      /// <summary>
      /// Follows the usual convention: negative, zero or positive for less, equal or greater.
      /// </summary>
      int Compare(T a, T b);

      T Multiply(T a, T b);

      /// <summary>
      /// The int overloads let fixed factors such as 3 and 2 be applied without converting them to
      /// T.
      /// </summary>
      T Multiply(T a, int b);

      T Divide(T a, T b);

      T Divide(T a, int b);
   }
}
