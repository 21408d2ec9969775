using System;
using System.Collections.Generic;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// Timing and frequency arithmetic of the test-set drivers: LTE TDD frame structure, LTE
    /// subcarriers and EVM spectrum-flatness ranges, GLONASS FDMA channels and how long a
    /// transmitter takes to settle after a step.
    /// </summary>
    public static partial class Conversion
    {
        // LTE TDD uplink-downlink configurations 0..6 (36.211 table 4.2-2), subframes 0..9:
        // D downlink, S special, U uplink.
        private static readonly string[] LteTddSubframePatterns =
        {
            "DSUUUDSUUU", "DSUUDDSUUD", "DSUDDDSUDD", "DSUUUDDDDD", "DSUUDDDDDD", "DSUDDDDDDD", "DSUUUDSUUD"
        };

        // Uplink width in MHz of the LTE bands whose range-2 edges are checked (36.101 table 5.5-1).
        private static readonly Dictionary<int, double> LteUplinkWidths = new Dictionary<int, double>
        {
            { 1, 60 }, { 2, 60 }, { 3, 75 }, { 4, 45 }, { 5, 25 }, { 7, 70 }, { 8, 35 }, { 12, 17 },
            { 13, 10 }, { 17, 12 }, { 20, 30 }, { 25, 65 }, { 26, 35 }, { 28, 45 },
        };

        /// <summary>Indexes (0..9) of the uplink subframes of one frame; config 1 gives 2, 3, 7, 8.</summary>
        public static List<int> GetLteTddUplinkSubframeIndexes(LteTddUplinkDownlinkConfiguration configuration)
        {
            List<int> indexes = new List<int>();
            string pattern = LteTddSubframePatterns[(int)configuration];
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] == 'U')
                {
                    indexes.Add(i);
                }
            }
            return indexes;
        }

        public static int GetLteTddTotalUplinkSubframesPerFrame(LteTddUplinkDownlinkConfiguration configuration)
        {
            return GetLteTddUplinkSubframeIndexes(configuration).Count;
        }

        /// <summary>
        /// Frequency in MHz of uplink subcarrier index (0 = lowest) of a signal centred on
        /// centreFrequency MHz with the given channel bandwidth in MHz: 15 kHz spacing, the
        /// SC-FDMA half-subcarrier shift, 12 subcarriers per resource block.
        /// </summary>
        public static double CalculateLteSubcarrierFrequency(int index, double centreFrequency, double bandwidth)
        {
            int resourceBlocks = bandwidth < 2 ? 6 : bandwidth < 4 ? 15 : (int)Math.Round(bandwidth * 5);
            int subcarriers = resourceBlocks * 12;
            return centreFrequency + (index - subcarriers / 2 + 0.5) * 0.015;
        }

        /// <summary>
        /// EVM spectrum-flatness range of an uplink frequency (MHz): 2 within 3 MHz of the band's
        /// uplink edges, else 1. The band is the text the driver holds, ending in its number.
        /// </summary>
        public static int GetLteEvmSpectrumFlatnessRange(string band, double frequency)
        {
            string digits = string.Empty;
            for (int i = band.Length - 1; i >= 0 && char.IsDigit(band[i]); i--)
            {
                digits = band[i] + digits;
            }
            int number;
            double width;
            if (!int.TryParse(digits, out number) || !LteBands.ContainsKey(number) || !LteUplinkWidths.TryGetValue(number, out width))
            {
                return 1;
            }
            double low = LteBands[number][2];
            return (frequency < low + 3 || frequency > low + width - 3) ? 2 : 1;
        }

        /// <summary>
        /// GLONASS FDMA frequency channel (k = -7..+6) of a channel and its sub-band (1 for L1);
        /// any other channel throws.
        /// </summary>
        public static void GetGlonassSubBandAndFrequencyChannel(int channel, out int subBand, out int frequencyChannel)
        {
            if (channel < -7 || channel > 6)
            {
                throw new ArgumentOutOfRangeException("channel", channel, "GLONASS frequency channels run from -7 to +6.");
            }
            subBand = 1;
            frequencyChannel = channel;
        }

        /// <summary>
        /// Time in microseconds a transmitter of this signal type takes to settle after a power or
        /// frequency step (its transient period), which a list measurement leaves out of each step.
        /// </summary>
        public static int SignalTransitionPeriod(SignalType signal)
        {
            if (DoesSignalTypeHaveWcdma(signal))
            {
                return 25;
            }
            if (DoesSignalTypeHaveLte(signal) || DoesSignalTypeHaveTdScdma(signal) || DoesSignalTypeHaveCdma(signal))
            {
                return 50;
            }
            if (DoesSignalTypeHaveGsm(signal))
            {
                return 28;
            }
            return 100;
        }
    }
}
