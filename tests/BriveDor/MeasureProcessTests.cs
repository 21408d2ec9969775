using MeasureProcessing;
using Xunit;

namespace Tests.BriveDor
{
    public class MeasureProcessTests
    {
        private static MeasureProcess Run(MeasureProcessParameters parameters, double[] readings, out int used)
        {
            var process = new MeasureProcess(parameters);
            used = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(readings[used++]);
            }
            return process;
        }

        private static MeasureProcessParameters Parameters(MeasureCriteria criteria, MeasureReturnType returnType, int toMeet, int max, double delta, double low, double high)
        {
            return new MeasureProcessParameters
            {
                ProcessName = "Test", MeasureCriteria = criteria, MeasureReturnType = returnType, ReadingsToMeetCriteria = toMeet,
                MaxReadingsAllowed = max, Timeout = -1, StabilityMaxDeltaAllowed = delta, HighLimit = high, LowLimit = low,
                LimitMeasCode = "", Resolution = 0, LoggingHandler = null
            };
        }

        [Fact]
        public void StableReadingsEndTheLoopWithTheirAverage()
        {
            // 1.5, 2.5, 3.5 lie within the delta but still rise, so the readings are not settled;
            // the first settled window is 2, 3, 2.5.
            int used;
            var process = Run(Parameters(MeasureCriteria.Stable, MeasureReturnType.Average, 3, 8, 2.5, double.MinValue, double.MaxValue),
                new double[] { 1.5, 2.5, 3.5, 5, 2, 3, 2.5, 6 }, out used);

            Assert.Equal(7, used);
            Assert.True(process.MeasurementCriteriaSatisfied);
            Assert.Equal(2.5, process.FinalMeasurement, 6);
        }

        [Fact]
        public void UnstableReadingsRunToTheReadingLimitUnsatisfied()
        {
            int used;
            var process = Run(Parameters(MeasureCriteria.Stable, MeasureReturnType.Average, 3, 5, 1.0, double.MinValue, double.MaxValue),
                new double[] { 3.1, 2.4, 7.5, 4.5, 3.2 }, out used);

            Assert.Equal(5, used);
            Assert.False(process.MeasurementCriteriaSatisfied);
        }

        [Fact]
        public void ReadingCountReturnsMaxOrMinOfTheWindow()
        {
            int used;
            var readings = new double[] { 1.5, 1.1, 9, 3, 3.5 };
            Assert.Equal(9, Run(Parameters(MeasureCriteria.ReadingCount, MeasureReturnType.Max, 5, 10, 1.5, double.MinValue, double.MaxValue), readings, out used).FinalMeasurement);
            Assert.Equal(1.1, Run(Parameters(MeasureCriteria.ReadingCount, MeasureReturnType.Min, 5, 10, 1.5, double.MinValue, double.MaxValue), readings, out used).FinalMeasurement);
        }

        [Fact]
        public void StableInSpecWaitsForAStableWindowInsideTheLimits()
        {
            int used;
            var process = Run(Parameters(MeasureCriteria.StableInSpec, MeasureReturnType.Average, 3, 10, 1.5, 3, 6),
                new double[] { 1.5, 2.5, 2, 3, 3.5, 4, 3.5, 6, 5, 5 }, out used);

            // 3, 3.5, 4 is in spec but rising; 3.5, 4, 3.5 is the first settled window in spec.
            Assert.True(process.MeasurementCriteriaSatisfied);
            Assert.Equal(7, used);
            Assert.Equal(11.0 / 3, process.FinalMeasurement, 6);
        }
    }
}
