using System;
using System.Collections.Generic;
using System.IO;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// Conversions the RF steps share: channel numbers to frequencies per band (3GPP, 3GPP2, IEEE
    /// 802.11 and Bluetooth channel rasters), signal type families and version numbers.
    /// </summary>
    public static partial class Conversion
    {
        // LTE E-UTRA operating bands (36.101 table 5.7.3-1): F_DL_low, N_Offs-DL, F_UL_low, N_Offs-UL.
        private static readonly Dictionary<int, double[]> LteBands = new Dictionary<int, double[]>
        {
            { 1, new[] { 2110, 0, 1920, 18000d } }, { 2, new[] { 1930, 600, 1850, 18600d } },
            { 3, new[] { 1805, 1200, 1710, 19200d } }, { 4, new[] { 2110, 1950, 1710, 19950d } },
            { 5, new[] { 869, 2400, 824, 20400d } }, { 6, new[] { 875, 2650, 830, 20650d } },
            { 7, new[] { 2620, 2750, 2500, 20750d } }, { 8, new[] { 925, 3450, 880, 21450d } },
            { 9, new[] { 1844.9, 3800, 1749.9, 21800d } }, { 10, new[] { 2110, 4150, 1710, 22150d } },
            { 11, new[] { 1475.9, 4750, 1427.9, 22750d } }, { 12, new[] { 729, 5010, 699, 23010d } },
            { 13, new[] { 746, 5180, 777, 23180d } }, { 14, new[] { 758, 5280, 788, 23280d } },
            { 17, new[] { 734, 5730, 704, 23730d } }, { 18, new[] { 860, 5850, 815, 23850d } },
            { 19, new[] { 875, 6000, 830, 24000d } }, { 20, new[] { 791, 6150, 832, 24150d } },
            { 21, new[] { 1495.9, 6450, 1447.9, 24450d } }, { 22, new[] { 3510, 6600, 3410, 24600d } },
            { 23, new[] { 2180, 7500, 2000, 25500d } }, { 24, new[] { 1525, 7700, 1626.5, 25700d } },
            { 25, new[] { 1930, 8040, 1850, 26040d } }, { 26, new[] { 859, 8690, 814, 26690d } },
            { 27, new[] { 852, 9040, 807, 27040d } }, { 28, new[] { 758, 9210, 703, 27210d } },
            { 30, new[] { 2350, 9770, 2305, 27660d } }, { 31, new[] { 462.5, 9870, 452.5, 27760d } },
            { 33, new[] { 1900, 36000, 1900, 36000d } }, { 34, new[] { 2010, 36200, 2010, 36200d } },
            { 35, new[] { 1850, 36350, 1850, 36350d } }, { 36, new[] { 1930, 36950, 1930, 36950d } },
            { 37, new[] { 1910, 37550, 1910, 37550d } }, { 38, new[] { 2570, 37750, 2570, 37750d } },
            { 39, new[] { 1880, 38250, 1880, 38250d } }, { 40, new[] { 2300, 38650, 2300, 38650d } },
            { 41, new[] { 2496, 39650, 2496, 39650d } }, { 42, new[] { 3400, 41590, 3400, 41590d } },
            { 43, new[] { 3600, 43590, 3600, 43590d } }, { 44, new[] { 703, 45590, 703, 45590d } },
            { 65, new[] { 2110, 65536, 1920, 131072d } }, { 66, new[] { 2110, 66436, 1710, 131972d } },
            { 71, new[] { 617, 68586, 663, 133122d } },
        };

        // UTRA FDD bands (25.101 table 5.1): UARFCN offset in MHz for uplink and downlink, F = offset + N / 5.
        private static readonly Dictionary<RfBand, double[]> WcdmaBands = new Dictionary<RfBand, double[]>
        {
            { RfBand.WCDMA_BC1, new[] { 0, 0d } }, { RfBand.WCDMA_BC2, new[] { 0, 0d } },
            { RfBand.WCDMA_BC3, new[] { 1525, 1575d } }, { RfBand.WCDMA_BC4, new[] { 1450, 1805d } },
            { RfBand.WCDMA_BC5, new[] { 0, 0d } }, { RfBand.WCDMA_BC6, new[] { 0, 0d } },
            { RfBand.WCDMA_BC7, new[] { 2100, 2175d } }, { RfBand.WCDMA_BC8, new[] { 340, 340d } },
            { RfBand.WCDMA_BC11, new[] { 733, 736d } }, { RfBand.WCDMA_BC19, new[] { 770, 735d } },
        };

        /// <summary>
        /// Returns the centre frequency in MHz of a channel of the band, in the given direction.
        /// The band is the RfBand name (any of its spellings); technology names the signal type and
        /// is only reported back. An unknown band or a channel outside the band's raster gives NaN
        /// and the reason in error.
        /// </summary>
        public static double ChannelToFrequency(string technology, string band, int channel, ZendaZa.RfDirection rfDirection, out string error)
        {
            error = string.Empty;
            RfBand rfBand;
            if (!Enum.TryParse(band, true, out rfBand))
            {
                error = string.Format("Band '{0}' of technology '{1}' is not known", band, technology);
                return double.NaN;
            }
            bool uplink = rfDirection == ZendaZa.RfDirection.Uplink;
            int bandValue = (int)rfBand;

            if (rfBand >= RfBand.LTE_BC1 && rfBand <= RfBand.LTE_BC100)
            {
                int lteBand = rfBand <= RfBand.LTE_BC40 ? bandValue - (int)RfBand.LTE_BC1 + 1 : bandValue - (int)RfBand.LTE_BC41 + 41;
                double[] raster;
                if (!LteBands.TryGetValue(lteBand, out raster))
                {
                    error = string.Format("LTE band {0} has no channel raster", lteBand);
                    return double.NaN;
                }
                double offset = uplink ? raster[3] : raster[1];
                double low = uplink ? raster[2] : raster[0];
                return Math.Round(low + 0.1 * (channel - offset), 3);
            }

            double[] wcdma;
            if (WcdmaBands.TryGetValue(rfBand, out wcdma))
            {
                return Math.Round((uplink ? wcdma[0] : wcdma[1]) + channel / 5.0, 3);
            }

            switch (rfBand)
            {
                case RfBand.CELLULAR_BC0:
                    {
                        double ul = channel >= 991 ? 825 + 0.03 * (channel - 1023) : 825 + 0.03 * channel;
                        return Math.Round(uplink ? ul : ul + 45, 3);
                    }
                case RfBand.CELLULAR_BC2:
                    return Math.Round((uplink ? 1850 : 1930) + 0.05 * channel, 3);
                case RfBand.CELLULAR_BC10:
                    return Math.Round((uplink ? 806 : 851) + 0.025 * channel, 3);
                case RfBand.GSM_850:
                    return Math.Round((uplink ? 824.2 : 869.2) + 0.2 * (channel - 128), 3);
                case RfBand.GSM_900:
                case RfBand.GSM_ER_GSM900:
                    {
                        double ul = channel >= 940 ? 890 + 0.2 * (channel - 1024) : 890 + 0.2 * channel;
                        return Math.Round(uplink ? ul : ul + 45, 3);
                    }
                case RfBand.GSM_1800:
                    return Math.Round((uplink ? 1710.2 : 1805.2) + 0.2 * (channel - 512), 3);
                case RfBand.GSM_1900:
                    return Math.Round((uplink ? 1850.2 : 1930.2) + 0.2 * (channel - 512), 3);
                case RfBand.TDSCDMA_BC34:
                case RfBand.TDSCDMA_BC39:
                case RfBand.TDSCDMA_BC40:
                    return Math.Round(channel / 5.0, 3);
                case RfBand.WLAN_80211_2_4G:
                    return channel == 14 ? 2484 : 2407 + 5 * channel;
                case RfBand.WLAN_80211_5G:
                    return 5000 + 5 * channel;
                case RfBand.BLUETOOTH:
                    return 2402 + channel;
                case RfBand.GPS:
                    return 1575.42;
                case RfBand.NR_N41:
                case RfBand.NR_N78:
                case RfBand.NR_N260:
                case RfBand.NR_N261:
                    if (channel < 600000) return Math.Round(0.005 * channel, 3);
                    if (channel < 2016667) return Math.Round(3000 + 0.015 * (channel - 600000), 3);
                    return Math.Round(24250.08 + 0.06 * (channel - 2016667), 3);
            }

            error = string.Format("Band '{0}' of technology '{1}' has no channel raster", band, technology);
            return double.NaN;
        }

        public static bool DoesSignalTypeHaveCdma(SignalType signal)
        {
            return signal == SignalType.CDMA || signal == SignalType.CDMA2000 || signal == SignalType.EVDO_REV0 || signal == SignalType.EVDO_REVA;
        }

        public static bool DoesSignalTypeHaveGsm(SignalType signal)
        {
            return signal == SignalType.GSM || signal == SignalType.EDGE;
        }

        public static bool DoesSignalTypeHaveLte(SignalType signal)
        {
            return signal == SignalType.LTE_FDD || signal == SignalType.LTE_TDD;
        }

        public static bool DoesSignalTypeHaveWcdma(SignalType signal)
        {
            return signal == SignalType.WCDMA || signal == SignalType.WCDMA_HSDPA || signal == SignalType.WCDMA_HSPA || signal == SignalType.WCDMA_HSPA_PLUS;
        }

        public static bool DoesSignalTypeHaveTdScdma(SignalType signal)
        {
            return signal == SignalType.TD_SCDMA;
        }

        /// <summary>
        /// "major.minor.build.revision" as one number that orders like the version (16 bits a part);
        /// missing parts count as 0.
        /// </summary>
        public static ulong AssemblyVersionToValue(string version)
        {
            ulong value = 0;
            string[] parts = (version ?? string.Empty).Split('.');
            for (int i = 0; i < 4; i++)
            {
                ulong part = 0;
                if (i < parts.Length)
                {
                    ulong.TryParse(parts[i].Trim(), out part);
                }
                value = (value << 16) | (part & 0xFFFF);
            }
            return value;
        }

        public static byte[] GetBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static MemoryStream FileToMemoryStream(string path)
        {
            return new MemoryStream(File.ReadAllBytes(path));
        }

        public static void MemoryStreamToFile(MemoryStream memoryStream, string path)
        {
            File.WriteAllBytes(path, memoryStream.ToArray());
        }
    }
}
