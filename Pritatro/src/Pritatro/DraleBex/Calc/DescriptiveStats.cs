#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using GenericArithmetic;
#endregion

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// This is the class that will take statistics once data is input in.
    /// </summary>
    /// <typeparam name="T">This was defined to be a generic type, so that it could be input with any comparable, convertible type.</typeparam>
    public class DescriptiveStats<T> where T : IComparable, IConvertible
    {
        //This is the direction variable so that you don't keep sorting redundantly.
        private bool dataSorted;

        /// <summary>
        /// Initialize the list of input data.
        /// </summary>
        private List<Number<T>> inputData { get; set; }

        /// <summary>
        /// This is the constructor.
        /// </summary>
        public DescriptiveStats()
        {
            //Initialize the flag as not sorted because the data is empty.
            dataSorted = false;
            //Initialize the object storage.
            inputData = new List<Number<T>>();
        }

        /// <summary>
        /// Adds a single data point to the list of data points.
        /// </summary>
        /// <param name="data"></param>
        public void addData(T data)
        {
            //There are some addition and subtitraction operators that needed to be overloaded.
            //So this created a Class called Number that has overloaded operators.
            inputData.Add(new Number<T>(data));
            //Sort the data.
            inputData.Sort();
            //Set the sorted flag to true, so that further filtering does not waste time re-sorting.
            dataSorted = true;
        }

        /// <summary>
        /// Adds a range of data points, perhaps from an array, etc.
        /// </summary>
        /// <param name="dataList"></param>
        public void addDataRange(List<T> dataList)
        {
            //Loop through the list of input data.
            foreach (T data in dataList)
            {
                // The list is sorted once after the whole range is added, not per element as in
                // addData.
                inputData.Add(new Number<T>(data));
            }
            //Sort the data.
            inputData.Sort();
            //Set the sorted flag to true, so that further filtering does not waste time re-sorting.
            dataSorted = true;
        }

        /// <summary>
        /// Sums all data points in the list of data points.
        /// </summary>
        /// <returns></returns>
        public T Sum()
        {
            //Assume the first element has a value of zero.
            Number<T> sumResult = (Number<T>)default(T);
            //Loop through the array
            foreach (Number<T> number in inputData)
            {
                //Sum each index.
                sumResult += number;
            }
            // Starts from default(T), which is zero for the numeric types, so an empty list sums
            // to zero.
            return (T)sumResult;
        }

        /// <summary>
        /// This is just another name for the average function in case people looked for a mean function instead of an average function.
        /// </summary>
        /// <returns></returns>
        public T Mean()
        {
            // Kept as an alias so both names give the same result.
            return Average();
        }

        /// <summary>
        /// Averages all data points in the list of data points.
        /// </summary>
        /// <returns></returns>
        public T Average()
        {
            // The sum is divided by the count, so an empty list divides by zero.
            return (T)((Number<T>)Sum() / inputData.Count);
        }

        /// <summary>
        /// Gets the median value from the data points.
        /// The data is sorted first in case it has yet to be sorted.  It is also second nature
        /// to me, but it probably shouldn't be assumed that the data is already sorted.
        /// </summary>
        /// <returns></returns>
        public T Median()
        {
            //If the data was not sorted yet, sort it.
            if (!dataSorted) { inputData.Sort(); }

            // Both indices are zero-based. With an odd count they coincide, so 5 items give 2 and
            // 2.
            int indexLength = inputData.Count();
            // For 4 items lowerIndex is 1 and upperIndex is 2, so the median averages the two
            // middle values.
            int lowerIndex = (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
            int upperIndex = (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;

            // An empty list makes both indices -1 and the indexer throws.
            return (T)((inputData[lowerIndex] + inputData[upperIndex]) / 2);
        }

        /// <summary>
        /// The sample standard deviation: the square root of the summed squared distances from the
        /// mean over count - 1, worked out in double and converted back to T.
        /// </summary>
        /// <returns></returns>
        public T StDev()
        {
            double mean = inputData.Average(number => ((T)number).ToDouble(null));
            double squares = inputData.Sum(number => Math.Pow(((T)number).ToDouble(null) - mean, 2));
            return (T)Convert.ChangeType(Math.Sqrt(squares / (inputData.Count - 1)), typeof(T));
        }

        /// <summary>
        /// Gets the min, firstQuartile (Q1), median, thirdQuartile (Q3), and, max from a data set that has already been added in
        /// via one of the addData or addRange methods.  This follows closely to the method specified by en.wikipedia
        /// which is labelled Method 2 and is presented on the right side of http://en.wikipedia.org/wiki/Quartile.
        /// </summary>
        public void getFiveNumberSummary(out T min, out T firstQuartile, out T median, out T thirdQuartile, out T max)
        {
            //If the data was not sorted yet, sort it.
            if (!dataSorted) { inputData.Sort(); }

            //First get the median.
            int indexLength = inputData.Count();
            // The same median indices as in Median; for 6 items they are 2 and 3.
            int lowerIndex = (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
            int upperIndex = (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;

            //We are taking an approach so that we do not recalculate the indices, but also, that we extend the methodology reliably simply.
            int minIndex = 0;
            // Relies on the list being sorted ascending, so the last element is the maximum and
            // index 0 is the minimum.
            int maxIndex = inputData.Count() - 1;

            //Since every approach takes a median, that absolutely must be taken.
            min = (T)inputData[minIndex];
            max = (T)inputData[maxIndex];
            median = (T)((inputData[lowerIndex] + inputData[upperIndex]) / 2);

            // For an even count the data splits into two halves of equal size, each without a
            // shared median element.
            if (inputData.Count() % 2 == 0)
            {
                //We are creating another set of values below the median.
                indexLength = lowerIndex + 1;
                // Lower half is indices 0 to lowerIndex; for 6 items that is 3 values, giving
                // indices 1 and 1 through floor and ceiling of 2, minus one.
                int newLowerIndex = (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
                int newUpperIndex = (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;

                //Create the second set of values above the median.
                indexLength = inputData.Count() - upperIndex;
                // Upper half starts at upperIndex; for 6 items indexLength is 3 and both indices
                // become 4.
                int newLowerIndex2 = upperIndex + (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
                int newUpperIndex2 = upperIndex + (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;

                firstQuartile = (T)((inputData[newLowerIndex] + inputData[newUpperIndex]) / 2);
                thirdQuartile = (T)((inputData[newLowerIndex2] + inputData[newUpperIndex2]) / 2);
            }
            else 
            {
                //We are creating another set of values below the median.
                indexLength = lowerIndex;
                // Odd-count branch: indexLength is the count of values below the median index.
                int newLowerIndex = (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
                int newUpperIndex = (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;

                //Create the second set of values above the median.
                indexLength = inputData.Count() - upperIndex - 1;
                // Values above the median, excluding the median element itself, so they start at
                // upperIndex + 1.
                int newLowerIndex2 = upperIndex + 1 + (int)Math.Floor((double)(indexLength + 1) / 2) - 1;
                int newUpperIndex2 = upperIndex + 1 + (int)Math.Ceiling((double)(indexLength + 1) / 2) - 1;
                
                //Depending on the remainder, the value closer to the median or the one further away
                //is weighted three times for the first and the third quartile.
                //http://en.wikipedia.org/wiki/Quartile
                if (inputData.Count() %4 == 1)
                {
                    // Weighted quartile: one quarter of the far value plus three quarters of the
                    // near value.
                    firstQuartile = (T)((inputData[newLowerIndex] + inputData[newUpperIndex] + inputData[newUpperIndex] + inputData[newUpperIndex]) / 4);
                    thirdQuartile = (T)((inputData[newLowerIndex2] + inputData[newLowerIndex2] + inputData[newLowerIndex2] + inputData[newUpperIndex2]) / 4);
                }
                else
                {
                    // The weights are swapped relative to the count % 4 == 1 branch.
                    firstQuartile = (T)((inputData[newLowerIndex] + inputData[newLowerIndex] + inputData[newLowerIndex] + inputData[newUpperIndex]) / 4);
                    thirdQuartile = (T)((inputData[newLowerIndex2] + inputData[newUpperIndex2] + inputData[newUpperIndex2] + inputData[newUpperIndex2]) / 4);
                }
            }
        }

        /// <summary>
        /// This method calculates the interquartile range, and it is simply as stated Third Quartile - First Quartile,
        /// so that is what is done.  en.wikipedia presents this as a method rather than using the stored value as datasets can be modified over time, and this 
        /// is a "cheap" calculation to just compute again on the fly.
        /// </summary>
        public T getInterQuartileRange()
        {
            //Get all required variables.
            T min, firstQuartile, median, thirdQuartile, max;
            // Recomputes the full summary each call, so the range follows any data added since.
            this.getFiveNumberSummary(out min, out firstQuartile, out median, out thirdQuartile, out max);
            //Return the result.
            return (T)(new Number<T>(thirdQuartile) - new Number<T>(firstQuartile));
        }

        /// <summary>
        /// Outliers are not an exact measure as far as I could find, but I found an implementation that I thought was pretty reasonable:
        /// http://en.wikipedia.org/wiki/Outliers#Tukey.27s_test
        /// </summary>
        /// <returns></returns>
        public List<T> getOutliers() 
        {
            // Each value is returned as often as it appears in the data, in sorted order.
            List<T> outliers = new List<T>();

            //If the data was not sorted yet, sort it.
            if (!dataSorted) { inputData.Sort(); }

            //Get all required variables.
            T min, firstQuartile, median, thirdQuartile, max, interQuartileRange;
            // The summary is computed twice here, once directly and once inside
            // getInterQuartileRange.
            this.getFiveNumberSummary(out min, out firstQuartile, out median, out thirdQuartile, out max);
            interQuartileRange = this.getInterQuartileRange();
            Number<T> MIN = new Number<T>(min);
            Number<T> Q1 = new Number<T>(firstQuartile);
            Number<T> MDN = new Number<T>(median);
            Number<T> Q3 = new Number<T>(thirdQuartile);
            Number<T> MAX = new Number<T>(max);
            Number<T> IQR = new Number<T>(interQuartileRange);

            // Tukey fences at 1.5 times the IQR; multiplying by 3 before dividing by 2 keeps
            // integer types from losing the half early. For Q1 = 10 and IQR = 4 the lower bound is
            // 10 - 6 = 4.
            Number<T> lowerBound = Q1 - (IQR * 3 / 2);
            Number<T> upperBound = Q3 + (IQR * 3 / 2);

            foreach (Number<T> number in inputData)
            {
                T val = (T)(number);
                // Values exactly on a fence are not outliers.
                if ((Number<T>)val < lowerBound || (Number<T>)val > upperBound)
                {
                    outliers.Add(val);
                }
            }
            return outliers;
        }

    }
}
