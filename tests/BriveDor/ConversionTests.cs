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
    }
}
