using System;
using System.Windows.Forms.DataVisualization.Charting;

namespace Calc
{
    public class ConfidenceInterval
    {
        /// <summary>
        /// Get the most accurate confidence interval (highest bounds of all methods)
        /// </summary>
        /// <param name="numberOfPassOrFails">The number of passes or fails counted</param>
        /// <param name="totalSamples">the number of samples taken</param>
        /// <param name="lower">lower confidence bound</param>
        /// <param name="upper">upper confidence bound</param>
        /// <param name="confidencePercent">percentage for confidence, must be in between 0 and 1</param>
        public static void Get(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            // Returns the tighter of the adjusted Wald and Clopper-Pearson bounds: the larger
            // lower bound and the smaller upper bound.
            int x = numberOfPassOrFails;
            int n = totalSamples;

            double lowerCPGet, upperCPGet, lowerAWGet, upperAWGet;
            GetAdjustedWald(out lowerAWGet, out upperAWGet, x, n, confidencePercent);
            GetClopperPearson(out lowerCPGet, out upperCPGet, x, n, confidencePercent);

            lower = (lowerAWGet < lowerCPGet) ? lowerCPGet : lowerAWGet;
            upper = (upperAWGet > upperCPGet) ? upperCPGet : upperAWGet;

            
        }

        /// <summary>
        /// Gets the true accurate Clopper Pearson confidence interval
        /// </summary>
        /// <param name="lower"></param>
        /// <param name="upper"></param>
        /// <param name="numberOfPassOrFails"></param>
        /// <param name="totalSamples"></param>
        /// <param name="confidencePercent"></param>
        public static void GetClopperPearson(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            int x = numberOfPassOrFails;
            int n = totalSamples;


            if(x > n)
            {
                throw new ArgumentException("Value for x cannot be less than value for n", x.ToString());
            }
            if(confidencePercent <= 0 || confidencePercent >=1)
            {
                throw new ArgumentException("The confidencePercent variable does not meet rule of 0 < confidence percent < 1", confidencePercent.ToString());
            }
            if(x < 0)
            {
                throw new ArgumentException("Value for x cannot be less than 0", x.ToString());
            }


            Chart chart = new Chart();
            double alpha, fDstar1, fDstar2;

            // Two-sided tail per side; for confidencePercent 0.95, alpha = (100 - 95) / 200 =
            // 0.025.
            alpha = (100 - (confidencePercent * 100)) / 200;

            // The x == 0 and x == n cases skip the F inverse because one of its degrees of freedom
            // would be zero.
            fDstar1 = (x == 0) ? 0 : chart.DataManipulator.Statistics.InverseFDistribution(alpha, (2 *n) - (2 * x) + 2, 2 * x);
            fDstar2 = (x == n) ? 1 : chart.DataManipulator.Statistics.InverseFDistribution(alpha, (2 * x) + 2, (2 * n) - (2 * x));

            // With fDstar1 from the inverse F, lower = 1 / (1 + (n-x+1)·F / x).
            lower = (x == 0) ? 0 : Math.Pow(1 + (((double)n - (double)x + 1)/((double)x/fDstar1)),-1);
            upper = (x == n) ? 1 : Math.Pow(1 + (((double)n - (double)x)/((double)(x + 1) * fDstar2)),-1);

            lower = (lower < 0) ? 0 : lower;
            upper = (upper > 1) ? 1 : upper;
        }

        /// <summary>
        /// Uses normal Wald method for approximating confidence interval. Does fairly well on most values expect
        /// failures are close to 0 or number of samples.
        /// </summary>
        /// <param name="lower"></param>
        /// <param name="upper"></param>
        /// <param name="numberOfPassOrFails"></param>
        /// <param name="totalSamples"></param>
        /// <param name="confidencePercent"></param>
        public static void GetWald(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            int x = numberOfPassOrFails;
            int n = totalSamples;


            if (x > n)
            {
                throw new ArgumentException("Value for x cannot be less than value for n", x.ToString());
            }
            if (confidencePercent <= 0 || confidencePercent >= 1)
            {
                throw new ArgumentException("The confidencePercent variable does not meet rule of 0 < confidence percent < 1", confidencePercent.ToString());
            }
            if (x < 0)
            {
                throw new ArgumentException("Value for x cannot be less than 0", x.ToString());
            }

            Chart chart = new Chart();

            //z or zStar
            double z = -chart.DataManipulator.Statistics.InverseNormalDistribution((100 - (confidencePercent * 100)) / 200);

            // P hat
            double pHat = (double)x / (double)n;

            lower = pHat - (z * Math.Sqrt((pHat*(1-pHat)) / n));
            upper = pHat + (z * Math.Sqrt((pHat*(1-pHat)) / n));

            //make sure it does not go outside dimensions of what a perentage should be
            lower = (lower < 0) ? 0 : lower;
            upper = (upper > 1) ? 1 : upper;
        }

        /// Uses adjusted normal wald method for approximating confidence interval.
        public static void GetAdjustedWald(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            int x = numberOfPassOrFails;
            int n = totalSamples;


            if (x > n)
            {
                throw new ArgumentException("Value for x cannot be less than value for n", x.ToString());
            }
            if (confidencePercent <= 0 || confidencePercent >= 1)
            {
                throw new ArgumentException("The confidencePercent variable does not meet rule of 0 < confidence percent < 1", confidencePercent.ToString());
            }
            if (x < 0)
            {
                throw new ArgumentException("Value for x cannot be less than 0", x.ToString());
            }

            Chart chart = new Chart();

            //z or zStar
            double z = -chart.DataManipulator.Statistics.InverseNormalDistribution((100 - (confidencePercent * 100)) / 200);



            // The estimate adds z²/2 to the count and z² to the sample size, about 2 and 4 at 95%
            // confidence.
            double pTildeNumerator = (double)x + (Math.Pow(z, 2) / 2);
            double pTildeDeneominator = (double)n + Math.Pow(z, 2);

            double pTilde = pTildeNumerator / pTildeDeneominator;

            // The spread divides by the adjusted denominator.
            lower = pTilde - (z * Math.Sqrt((pTilde * (1 - pTilde)) / pTildeDeneominator));
            upper = pTilde + (z * Math.Sqrt((pTilde * (1 - pTilde)) / pTildeDeneominator));

            lower = (lower < 0) ? 0 : lower;
            upper = (upper > 1) ? 1 : upper;
        }
    }
}
