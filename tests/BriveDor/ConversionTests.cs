using System;
using System.Collections.Generic;
using System.Linq;
using Pritatro.DraleBex.Conversions;
using Xunit;
using RfDirection = ZendaZa.RfDirection;

namespace Tests.BriveDor
{
    public class ConversionTests
    {
        [Theory]
        [InlineData("LTE_BC4", 20175, RfDirection.Uplink, 1732.5)]
        [InlineData("LTE_BC4", 2175, RfDirection.Downlink, 2132.5)]
        [InlineData("LTE_BC41", 40620, RfDirection.Uplink, 2593)]
        [InlineData("WCDMA_BC1", 10700, RfDirection.Downlink, 2140)]
        [InlineData("WCDMA_BC4", 1413, RfDirection.Uplink, 1732.6)]
        [InlineData("CELLULAR_BC0", 1013, RfDirection.Uplink, 824.7)]
        [InlineData("CELLULAR_BC0", 358, RfDirection.Downlink, 880.74)]
        [InlineData("GSM_1800", 512, RfDirection.Downlink, 1805.2)]
        [InlineData("WLAN_80211_2_4G", 6, RfDirection.Uplink, 2437)]
        [InlineData("WLAN_80211_5G", 36, RfDirection.Uplink, 5180)]
        public void ChannelToFrequencyFollowsTheBandRaster(string band, int channel, RfDirection direction, double mhz)
        {
            string error;
            Assert.Equal(mhz, Conversion.ChannelToFrequency("TECH", band, channel, direction, out error), 3);
            Assert.Equal(string.Empty, error);
        }

        [Fact]
        public void UnknownBandGivesNaNAndTheReason()
        {
            string error;
            Assert.True(double.IsNaN(Conversion.ChannelToFrequency("LTE", "NOT_A_BAND", 300, RfDirection.Downlink, out error)));
            Assert.Contains("NOT_A_BAND", error);
        }

        [Fact]
        public void AssemblyVersionValuesOrderLikeTheVersions()
        {
            Assert.True(Conversion.AssemblyVersionToValue("1.2.10.0") > Conversion.AssemblyVersionToValue("1.2.9.9"));
            Assert.Equal(Conversion.AssemblyVersionToValue("3.1"), Conversion.AssemblyVersionToValue("3.1.0.0"));
        }

        // 1 V peak at f0 plus a 0.1 V second harmonic: THD 10 %.
        private static List<double> Tone(double f0, double sampleRate, int count)
        {
            return Enumerable.Range(0, count).Select(i => Math.Sin(2 * Math.PI * f0 * i / sampleRate) + 0.1 * Math.Sin(2 * Math.PI * 2 * f0 * i / sampleRate)).ToList();
        }

        [Fact]
        public void DftThdCountsOnlyTheHarmonics()
        {
            Assert.Equal(10, new Calc.DiscreteFourierTransform<double>(Tone(50, 1024, 1024), 1024, Calc.WindowFunction.NONE).THD(50), 6);
        }

        [Fact]
        public void DftThdOfAToneWhoseHarmonicsPassHalfTheSampleRate()
        {
            // At 1 kHz and 8 kHz the 4th and 5th harmonics reach fs/2 and read as zero.
            Assert.Equal(10, new Calc.DiscreteFourierTransform<double>(Tone(1000, 8000, 800), 8000, Calc.WindowFunction.NONE).THD(1000), 6);
        }
    }
}
