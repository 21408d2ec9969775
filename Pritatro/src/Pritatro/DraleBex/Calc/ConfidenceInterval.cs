namespace Pritatro.DraleBex.Calc
{
    using System;
    using System.Windows.Forms.DataVisualization.Charting;

    /// <summary>
    /// Confidence interval
    /// </summary>
    public class ConfidenceInterval
    {
        /// <summary>
        /// Gets the specified lower.
        /// </summary>
        /// <param name="lower">The lower.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="numberOfPassOrFails">The value x.</param>
        /// <param name="totalSamples">The value n.</param>
        /// <param name="confidencePercent">The confidence percent.</param>
        public static void Get(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            // Returns the narrower of two intervals, keeping the larger lower bound and the
            // smaller upper bound. For n <= 0 the bounds are left unbounded.
            int x = numberOfPassOrFails;
            int n = totalSamples;
            if (totalSamples > 0)
            {
                double l1, l2, u1, u2;
                GetAdjustedWald(out l1, out u1, x, n, confidencePercent);
                GetClopperPearson(out l2, out u2, x, n, confidencePercent);
                lower = (l1 < l2 ? l2 : l1);
                upper = (u1 > u2 ? u2 : u1);
            }
            else
            {
                lower = double.MinValue;
                upper = double.MaxValue;
            }
        }

        /// <summary>
        /// Gets the specified lower.
        /// </summary>
        /// <param name="lower">The lower.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="numberOfPassOrFails">The value x.</param>
        /// <param name="totalSamples">The value n.</param>
        /// <param name="confidencePercent">The confidence percent.</param>
        public static void GetClopperPearson(out double lower, out double upper, int numberOfPassOrFails, int totalSamples, double confidencePercent)
        {
            int x = numberOfPassOrFails;
            int n = totalSamples;
            if (x > n)
            {
                // All three methods take confidencePercent as a fraction, for example 0.95, not
                // 95.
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
            // Upper-tail probability per side: 0.95 gives (100 - 95) / 200 = 0.025.
            double alpha_2 = (100 - confidencePercent * 100) / 200;
            // At x = 0 or x = n the F quantile would have a zero degree of freedom, so the bound
            // is fixed at 0 or 1 instead.
            double fl = (x == 0) ? 0 : chart.DataManipulator.Statistics.InverseFDistribution(alpha_2, 2 * n - 2 * x + 2, 2 * x);            
            double fu = (x == n) ? 1 : chart.DataManipulator.Statistics.InverseFDistribution(alpha_2, 2 * x + 2, 2 * n - 2 * x);
            // Clopper-Pearson bounds expressed through F-distribution quantiles.
            lower = (x == 0) ? 0 : Math.Pow((1.0 + (n - x + 1) / (x / fl)), -1);
            upper = (x == n) ? 1 : Math.Pow((1.0 + (n - x) / ((x + 1) * fu)), -1);

            if (lower < 0)
            {
                lower = 0;
            }

            if (upper > 1)
            {
                upper = 1;
            }
        }

        /// <summary>
        /// Gets the wald.
        /// </summary>
        /// <param name="lower">The lower.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="numberOfPassOrFails">The value x.</param>
        /// <param name="totalSamples">The value n.</param>
        /// <param name="confidencePercent">The confidence percent.</param>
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
            // InverseNormalDistribution of the small tail area is negative, so the minus gives a
            // positive z. At 0.95, z ≈ 1.96.
            double z_alpha_over_2 = -chart.DataManipulator.Statistics.InverseNormalDistribution((100 - confidencePercent * 100) / 200);
            // n = 0 gives 0/0 = NaN here. The clamps below do not catch NaN.
            double p_adj = (double)x / n;
            lower = p_adj - z_alpha_over_2 * Math.Sqrt((p_adj * (1 - p_adj)) / n);
            upper = p_adj + z_alpha_over_2 * Math.Sqrt((p_adj * (1 - p_adj)) / n);

            if (lower < 0)
            {
                lower = 0;
            }

            if (upper > 1)
            {
                upper = 1;
            }
        }

        /// <summary>
        /// Gets the adjusted wald.
        /// </summary>
        /// <param name="lower">The lower.</param>
        /// <param name="upper">The upper.</param>
        /// <param name="numberOfPassOrFails">The value x.</param>
        /// <param name="totalSamples">The value n.</param>
        /// <param name="confidencePercent">The confidence percent.</param>
        /// <exception cref="System.ArgumentException">
        /// Value for x cannot be less than value for n;x
        /// or
        /// The confidencePercent variable does not meet rule of 0 &lt; confidence percent &lt; 1;confidencePercent
        /// or
        /// Value for x cannot be less than 0;x
        /// </exception>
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
            double z_alpha_over_2 = -chart.DataManipulator.Statistics.InverseNormalDistribution((100 - confidencePercent * 100) / 200);
            // Adds z²/2 to x and z² to n before computing the proportion. At 0.95, x = 0 and n = 10
            // give p ≈ 1.92/13.84 ≈ 0.14.
            double x_adj = x + Math.Pow(z_alpha_over_2, 2) / 2;
            double n_adj = n + Math.Pow(z_alpha_over_2, 2);

            double p_adj = x_adj / n_adj;
            // The spread divides by n_adj.
            lower = p_adj - z_alpha_over_2 * Math.Sqrt((p_adj * (1 - p_adj)) / n_adj);
            upper = p_adj + z_alpha_over_2 * Math.Sqrt((p_adj * (1 - p_adj)) / n_adj);
            if (lower < 0)
            {
                lower = 0;
            }

            if (upper > 1)
            {
                upper = 1;
            }
        }
    }
}
