using System.Globalization;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Grades a calibration item of an XTT run against its limits and keeps it in calInfoCache
        /// as "name,result,low,high". The item is already logged by EvalAndLogResults; a calibration
        /// item outside its limits does not fail the step, so this always returns 0.
        /// </summary>
        private int EvalAndLogResults_Cal(string testName, TestSpec spec, double result, out int status,
            string szTestTime = null, string message1 = null, string message2 = null)
        {
            status = EvaluateResults(spec, result) ? 0 : 1;
            calInfoCache.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", spec.MeasCodeDescription, result, spec.LowLimit, spec.HighLimit));
            return 0;
        }
    }
}
