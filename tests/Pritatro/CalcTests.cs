using System;
using System.Collections.Generic;
using System.Linq;
using Pritatro.DraleBex.Calc;
using Xunit;

namespace Tests.Pritatro
{
    public class CalcTests
    {
        [Fact]
        public void DescriptiveStatsOfAnOddSampleWithAnOutlier()
        {
            var stats = new DescriptiveStats<double>();
            stats.addDataRange(new List<double> { 100, 1, 2, 3, 4, 5, 6, 7, 8 });
            double min, q1, median, q3, max;
            stats.getFiveNumberSummary(out min, out q1, out median, out q3, out max);

            Assert.Equal(136.0 / 9, stats.Mean(), 9);
            Assert.Equal(5, stats.Median());
            // 9 = 4*2+1 values: Q1 = 0.25*x[1] + 0.75*x[2] and Q3 = 0.75*x[6] + 0.25*x[7].
            Assert.Equal(new[] { 1, 2.75, 5, 7.25, 100 }, new[] { min, q1, median, q3, max });
            Assert.Equal(4.5, stats.getInterQuartileRange());
            Assert.Equal(new List<double> { 100 }, stats.getOutliers());
            // Sum of squared deviations 10204 - 136^2/9 over n - 1 = 8.
            Assert.Equal(Math.Sqrt((10204 - 136.0 * 136 / 9) / 8), stats.StDev(), 9);
        }

        [Fact]
        public void EvenIntegerSampleSplitsIntoHalvesAndTruncates()
        {
            var stats = new DescriptiveStats<int>();
            stats.addDataRange(new List<int> { 9, 2, 4, 4, 4, 5, 5, 7 });
            int min, q1, median, q3, max;
            stats.getFiveNumberSummary(out min, out q1, out median, out q3, out max);

            // Halves 2 4 4 4 and 5 5 7 9; the median (4 + 5) / 2 truncates in int arithmetic.
            Assert.Equal(new[] { 2, 4, 4, 6, 9 }, new[] { min, q1, median, q3, max });
            Assert.Equal(4, stats.Median());
            Assert.Empty(stats.getOutliers());
        }

        [Fact]
        public void ThreeBinomialConfidenceIntervalsAndTheNarrowest()
        {
            double lower, upper;
            // z = 1.959964: 0.05 -/+ z * sqrt(0.05 * 0.95 / 100).
            ConfidenceInterval.GetWald(out lower, out upper, 5, 100, 0.95);
            Assert.Equal(0.0072836, lower, 6);
            Assert.Equal(0.0927164, upper, 6);
            // p = (5 + z^2/2) / (100 + z^2) = 0.066647, spread z * sqrt(p(1 - p) / (100 + z^2)).
            ConfidenceInterval.GetAdjustedWald(out lower, out upper, 5, 100, 0.95);
            Assert.Equal(0.0186764, lower, 6);
            Assert.Equal(0.1146178, upper, 6);
            // The exact interval for 5 of 100.
            ConfidenceInterval.GetClopperPearson(out lower, out upper, 5, 100, 0.95);
            Assert.Equal(0.0164319, lower, 6);
            Assert.Equal(0.1128349, upper, 6);
            ConfidenceInterval.Get(out lower, out upper, 5, 100, 0.95);
            Assert.Equal(0.0186764, lower, 6);
            Assert.Equal(0.1128349, upper, 6);
        }

        [Fact]
        public void ConfidenceIntervalRejectsBadInputAndLeavesNoSamplesUnbounded()
        {
            double lower, upper;
            Assert.Throws<ArgumentException>(() => ConfidenceInterval.GetClopperPearson(out lower, out upper, 11, 10, 0.95));
            Assert.Throws<ArgumentException>(() => ConfidenceInterval.GetWald(out lower, out upper, 1, 10, 95));
            Assert.Throws<ArgumentException>(() => ConfidenceInterval.GetAdjustedWald(out lower, out upper, -1, 10, 0.95));
            ConfidenceInterval.Get(out lower, out upper, 0, 0, 0.95);
            Assert.Equal(double.MinValue, lower);
            Assert.Equal(double.MaxValue, upper);
            // No failures: the bounds meet 0 exactly instead of going through the F quantile.
            ConfidenceInterval.GetClopperPearson(out lower, out upper, 0, 10, 0.95);
            Assert.Equal(0, lower);
            Assert.Equal(0.308497, upper, 5);
        }

        // 1 V peak at 50 Hz plus a 0.1 V second harmonic, 1024 samples at 1024 Hz.
        private static List<double> Tone()
        {
            return Enumerable.Range(0, 1024).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1024) + 0.1 * Math.Sin(2 * Math.PI * 100 * i / 1024)).ToList();
        }

        [Fact]
        public void DftFindsThePeakAndThd()
        {
            var dft = new DiscreteFourierTransform<double>(Tone(), 1024, WindowFunction.NONE);
            Assert.Equal(50, dft.maxAmplitudeFrequency());
            Assert.Equal(Math.Sqrt(0.5), dft.AmplitudeAtFrequency(50), 9);
            // The sum runs over the 2nd to 5th harmonics: 0.1 of the fundamental.
            Assert.Equal(10, dft.THD(50), 6);
        }

        // An index in the upper half of the spectrum reads its own bin, the mirror of a lower one: 50 Hz shows at 1024 - 50 too.
        [Fact]
        public void AmplitudeAtAnUpperHalfIndexIsItsMirrorBin()
        {
            Assert.Equal(Math.Sqrt(0.5), new DiscreteFourierTransform<double>(Tone(), 1024, WindowFunction.NONE).AmplitudeAtIndex(1024 - 50), 9);
            Assert.Equal(Math.Sqrt(0.5), new FastFourierTransform<double>(Tone(), 1024, WindowFunction.NONE).AmplitudeAtIndex(1024 - 50), 5);
        }

        [Fact]
        public void ThdOfAToneWhoseHarmonicsPassHalfTheSampleRate()
        {
            // 1 kHz plus a 0.1 V second harmonic at 8 kHz: the 4th and 5th harmonics reach fs/2 and read as zero.
            var tone = Enumerable.Range(0, 800).Select(i => Math.Sin(2 * Math.PI * 1000 * i / 8000) + 0.1 * Math.Sin(2 * Math.PI * 2000 * i / 8000)).ToList();
            Assert.Equal(10, new DiscreteFourierTransform<double>(tone, 8000, WindowFunction.NONE).THD(1000), 6);
        }

        [Fact]
        public void BlackmanHarrisNoiseBandwidthIsThatOfItsWindow()
        {
            // N * sum(w^2) / sum(w)^2 of a0 - a1 cos x + a2 cos 2x for large N: (a0^2 + (a1^2 + a2^2) / 2) / a0^2.
            double bandwidth = (0.42323 * 0.42323 + (0.49755 * 0.49755 + 0.07922 * 0.07922) / 2) / (0.42323 * 0.42323);
            Assert.Equal(bandwidth, FastFourierTransform<double>.GetEquivNoiseBandwidth(WindowFunction.BLACKMAN_HARRIS), 6);
            Assert.Equal(bandwidth, new DiscreteFourierTransform<double>(Tone(), 1024, WindowFunction.BLACKMAN_HARRIS).EquivNoiseBandwidth, 6);
        }

        [Fact]
        public void FftFindsThePeakWithAndWithoutWindow()
        {
            var plain = new FastFourierTransform<double>(Tone(), 1024, WindowFunction.NONE);
            Assert.Equal(50, plain.maxAmplitudeFrequency());
            Assert.Equal(Math.Sqrt(0.5), plain.AmplitudeAtFrequency(50), 5);
            Assert.Equal(0.1 * Math.Sqrt(0.5), plain.AmplitudeAtFrequency(100), 5);
            var hanning = new FastFourierTransform<double>(Tone(), 1024, WindowFunction.HANNING);
            Assert.Equal(50, hanning.maxAmplitudeFrequency());
            Assert.Equal(Math.Sqrt(0.5), hanning.AmplitudeAtFrequency(50), 2);
        }

        [Fact]
        public void EmptySampleGivesAnEmptySpectrum()
        {
            var dft = DiscreteFourierTransform<int>.Create(new int[0], 1000, (int)WindowFunction.HANNING);
            Assert.Equal(0, dft.DataSize);
            Assert.Empty(dft.RmsAmplitudes);
            Assert.Equal(0, dft.FrequencyToIndex(50));
        }

        [Fact]
        public void CurveFits()
        {
            var x = new List<double> { 0, 1, 2, 3, 4 };
            List<double> y;
            var coeffs = CurveFit.polynomial(x, x.Select(v => 1 + 2 * v + 3 * v * v).ToList(), new List<double> { 5 }, out y, 2);
            Assert.Equal(new[] { 1.0, 2, 3 }, coeffs.Select(c => Math.Round(c, 9)));
            Assert.Equal(86, y[0], 9);

            double a, b, single;
            CurveFit.exponential(x, x.Select(v => 2 * Math.Exp(0.5 * v)).ToList(), 2, out single, out a, out b);
            Assert.Equal(2, a, 9);
            Assert.Equal(0.5, b, 9);
            Assert.Equal(2 * Math.E, single, 9);

            // Unsorted points (10, 5) and (0, 0); outside them the end segment is extended.
            CurveFit.piecewiseLinear(new List<double> { 10, 0 }, new List<double> { 5, 0 }, new List<double> { 4, -2, 12 }, out y);
            Assert.Equal(new[] { 2.0, -1, 6 }, y);

            // Natural spline through (0,0) (1,1) (2,0): m1 = -12 / 4 = -3, so at 0.5 it is 0.5 + 3 * 0.375 / 6.
            CurveFit.spline(new List<double> { 2, 0, 1 }, new List<double> { 0, 0, 1 }, new List<double> { 0.5, 1, 1.5 }, out y);
            Assert.Equal(new[] { 0.6875, 1, 0.6875 }, y.Select(v => Math.Round(v, 9)));
            CurveFit.spline(x, x.Select(v => 3 * v + 1).ToList(), -1, out single);
            Assert.Equal(-2, single, 9);
        }

        [Fact]
        public void PolynomialNeedsMorePointsThanTheOrder()
        {
            List<double> y;
            Assert.Throws<ArgumentException>(() => CurveFit.polynomial(new List<double> { 0, 1 }, new List<double> { 0, 1 }, new List<double> { 2 }, out y, 2));
        }

        [Fact]
        public void HighPassFilterStopsDcAndPassesNyquist()
        {
            double[] dc = Filters.HighPassFilter(Enumerable.Repeat(5.0, 10).ToArray(), Filters.HighPassFilterOrder.Fourth);
            Assert.All(dc, v => Assert.Equal(0, v, 9));
            double[] alternating = Filters.HighPassFilter(Enumerable.Range(0, 10).Select(i => i % 2 == 0 ? 1.0 : -1.0).ToArray(), Filters.HighPassFilterOrder.Fourth);
            // 2a - 2b + c of the taps a, b, c, b, a; the first and last two outputs stay 0.
            Assert.Equal(0, alternating[1]);
            Assert.Equal(0.763441, alternating[2], 6);
            Assert.Equal(-0.763441, alternating[3], 6);
            Assert.Throws<ArgumentException>(() => Filters.HighPassFilter(new double[20], (Filters.HighPassFilterOrder)12));
        }

        [Fact]
        public void Md5HexAndFolded64Bit()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Hash.CalculateMD5Hash("abc"));
            // 0xB04FD23C98500190 ^ 0x727FE1287D3F96D6 from the two little-endian halves.
            Assert.Equal(0xC2303314E56F9746UL, Hash.CalculateMD5Hash64Bit("abc"));
            // Hashed as UTF-8: accented letters are not folded to '?'.
            Assert.Equal("07117FE4A1EBD544965DC19573183DA2", Hash.CalculateMD5Hash("caf\u00e9"));
        }

        [Fact]
        public void MonotonicChecks()
        {
            var rising = new List<int> { 1, 2, 2, 3 };
            var falling = new List<int> { 5, 3, 3 };
            Assert.True(rising.isIncreasingMonotonic());
            Assert.False(rising.isIncreasingStrictlyMonotonic());
            Assert.False(rising.isDecreasingMonotonic());
            Assert.True(falling.isDecreasingMonotonic());
            Assert.False(falling.isDecreasingStrictlyMonotonic());
            Assert.True(new List<int> { 3, 2, 1 }.isDecreasingStrictlyMonotonic());
        }
    }
}
