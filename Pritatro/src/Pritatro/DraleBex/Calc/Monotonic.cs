#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// Extension methods that check whether a list is monotonic.
    /// </summary>
    public static class Monotonic
    {
        /// <summary>
        /// Increasing Monotonic check that takes a list of type IComparable<T>
        /// This is an extension, which is why "this" is defined.
        /// </summary>
        /// <typeparam name="T">Any type as long as it is an IComparable as this was used to compare the following value to the prior.</typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isIncreasingMonotonic<T>(this List<T> list) where T : System.IComparable
        {
            //Start with a flag set so that it is increasing monotonic.
            bool result = true;
            //Start the loop so that you are comparing each subsequent element to the prior one.
            for (int i = 1; i < list.Count; i++)
            {
                //If the current element is smaller than the previous one, the list is not increasing.
                //Equal neighbouring elements are allowed.
                if (list[i - 1].CompareTo(list[i]) > 0)
                {
                    // No early exit, so every pair is still compared after a fall is found; an
                    // empty or one-element list returns true.
                    result = false;
                }
            }
            //Return whether it is monotonic or not.
            return result;
        }

        /// <summary>
        /// Decreasing Monotonic check that takes a list of type IComparable<T>
        /// This is an extension, which is why "this" is defined.
        /// </summary>
        /// <typeparam name="T">Any type as long as it is an IComparable as this was used to compare the following value to the prior.</typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isDecreasingMonotonic<T>(this List<T> list) where T : System.IComparable
        {
            // Same rule as the increasing check with the comparison reversed: equal neighbours
            // keep the result true.
            bool result = true;
            for (int i = 1; i < list.Count; i++)
            {
                // A rise between neighbours, such as 3 followed by 4, makes the list not
                // decreasing.
                if (list[i - 1].CompareTo(list[i]) < 0)
                {
                    result = false;
                }
            }
            // An empty or one-element list is reported as decreasing.
            return result;
        }

        /// <summary>
        /// Increasing Strictly Monotonic check that takes a list of type IComparable<T>
        /// This is an extension, which is why "this" is defined.
        /// </summary>
        /// <typeparam name="T">Any type as long as it is an IComparable as this was used to compare the following value to the prior.</typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isIncreasingStrictlyMonotonic<T>(this List<T> list) where T : System.IComparable
        {
            //Start with a flag set so that it is increasing monotonic.
            bool result = true;
            //Start the loop so that you are comparing each subsequent element to the prior one.
            for (int i = 1; i < list.Count; i++)
            {
                //If the current element is not larger than the previous one, the list is not strictly increasing.
                if (list[i - 1].CompareTo(list[i]) >= 0)
                {
                    // Equal neighbours fail here, so a list such as 1, 2, 2, 3 is increasing but
                    // not strictly increasing.
                    result = false;
                }
            }
            //Return whether it is monotonic or not.
            return result;
        }

        /// <summary>
        /// Decreasing Strictly Monotonic check that takes a list of type IComparable<T>
        /// This is an extension, which is why "this" is defined.
        /// </summary>
        /// <typeparam name="T">Any type as long as it is an IComparable as this was used to compare the following value to the prior.</typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isDecreasingStrictlyMonotonic<T>(this List<T> list) where T : System.IComparable
        {
            // An empty or one-element list returns true, as in the other three checks.
            bool result = true;
            for (int i = 1; i < list.Count; i++)
            {
                // Equal neighbours also fail, so 5, 3, 3 is decreasing but not strictly
                // decreasing.
                if (list[i - 1].CompareTo(list[i]) <= 0)
                {
                    result = false;
                }
            }
            return result;
        }
    }

}
