/*
 * Scores CPU speed by counting passes through a small arithmetic loop for five seconds, then
 * scaling the count into a score that must lie between 90 and 999999.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public class ProcessorBenchmark : CitTest
    {
        #region Properties
        private string TAG { get { return GetType().FullName; } }
        #endregion

        #region Methods

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            DateTime startTime = DateTime.Now;
            double count = 1;
            var runtime = TimeSpan.FromSeconds(5);
            while(DateTime.Now.Subtract(startTime).TotalSeconds < runtime.TotalSeconds)
            {
                // Run CPU intensive code
                for(int i = 1; i < 100; i++)
                {
                    var result = ((i * 2 / 5.0) + 17.0 - 250) % 27;

                    count = count + 5;
                }
            }

            // Do math to be at the factor of 100 level
            count = (count / (100000000.0));

            // Score is count / 1e8 / 1.7 × 100, e.g. a count of 2.7e9 gives 27 / 1.7 × 100 ≈ 1588;
            // a pass needs a count of at least about 1.53e8.
            count /= 1.7;

            count *= 100;

            return CheckLimits(device, "CPU_SCORE", count, 90, 999999);
        }

        #endregion
    }
}
