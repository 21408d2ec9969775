/*
 * Builds the open-loop receive and transmit power test setup for LTE band 26 in non-signaling
 * mode, replacing the parent's band 4 setup. Lte_Set_Parameters reads three downlink/uplink
 * channel pairs from the device, with built-in fallback values, and fills a fresh parameters
 * object. Only RSSI and TX power are switched on. Each of these is checked at five levels, with
 * pass limits looked up from the device by name. The spec arrays repeat the five level specs in
 * three groups of five.
 */
using System;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using testapplication;
using System.Linq;

namespace BriveDor
{
    public class NonSigLteBc26OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        #region setup parameters
        /// <summary>
        /// Overrides the parent's setup and does not call it, so every setting the test relies on
        /// is assigned here. It runs in three steps: resolve channels, fill the general settings,
        /// then attach the measurement processes and spec limits. It has no return value; its
        /// result is the inherited parameters field.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each GetDefault call passes the value it is given for that name. Within each pair
            // the uplink channel is the downlink channel plus 18000: low 8740 gives 26740, mid
            // 8865 gives 26865, and high 8990 gives 26990. A value read from the device is not
            // checked against its partner channel.
            int lowLchannel = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            int lowUchannel = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);

            int midLchannel = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int midUchannel = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);

            int highLchannel = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int highUchannel = GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);

            // A new object replaces whatever parameters held before. Any property not assigned
            // below keeps the default set by its constructor, not a value from the parent class.
            parameters = new QualcommLteNonsignalingParameters();

            #region General settings
            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are listed mid, low, high, and the uplink array uses the same order.
            // Convert.ToUInt16 throws OverflowException for any value outside 0 to 65535, so a bad
            // channel number read from the device stops setup at this point.
            parameters.DownlinkChannels = new ushort[3] { Convert.ToUInt16(midLchannel), Convert.ToUInt16(lowLchannel), Convert.ToUInt16(highLchannel) };
            parameters.DownlinkPowerForConnection = -65.00;
            // These five downlink levels match the five RSSI limit names below: -70, -57, -50, -38
            // and -28. That keeps index 0 here lined up with rssiSpecLevel0 and index 4 with
            // rssiSpecLevel4.
            parameters.DownlinkPowersForMeasurements = new double[5] { -70.00, -57.00, -50.00, -38.00, -28.00 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.00;
            // Every per-level uplink array has five entries to match the five levels. The expected
            // powers 20.5, 10, 5, -10 and -20 dBm line up with the five TX power limit names
            // below.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[5] { 0, 0, 0, 0, 0 };
            parameters.UplinkBandwidths = new LteBandwidth[5] { LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[3] { Convert.ToUInt16(midUchannel), Convert.ToUInt16(lowUchannel), Convert.ToUInt16(highUchannel) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[5] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20)  };
            parameters.UplinkModulations = new LteModulation[5] { LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[5] { Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50)  };
            parameters.VfsConfigFile = String.Empty;
            parameters.EnableCalibration = YesNoParameter.No;
            #endregion
            #region TxP measurement parameters
            // TX power readings outside -70 to 40 fall outside this process's own window, which is
            // wider than the per-level pass limits read from the device. No LoggingHandler is set
            // here, unlike the TX quality setup.
            MeasureProcessing.MeasureProcessParameters txPowerMeasureParam = new MeasureProcessing.MeasureProcessParameters()
            {
                HighLimit = 40.0,
                LowLimit = -70.0,
                MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "OPEN_LOOP_POWER",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.4,
                Timeout = 5,
            };
            // RSSI allows a stability spread of 1.0 between readings, compared with 0.4 for TX
            // power, within a -110 to -10 window.
            MeasureProcessing.MeasureProcessParameters rssiMeasureParam = new MeasureProcessing.MeasureProcessParameters()
            {
                HighLimit = -10.0,
                LowLimit = -110.0,
                MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "RSSI",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 1.0,
                Timeout = 5,
            };
            parameters.TxPowerMeasureProcess = txPowerMeasureParam;
            parameters.RssiMeasureProcess = rssiMeasureParam;

            TestSpec rssiSpecLevel0 = new TestSpec();
            TestSpec rssiSpecLevel1 = new TestSpec();
            TestSpec rssiSpecLevel2 = new TestSpec();
            TestSpec rssiSpecLevel3 = new TestSpec();
            TestSpec rssiSpecLevel4 = new TestSpec();

            // AddLimits takes the upper limit first and the lower limit second, so the GetUSL
            // value comes before the GetLSL value. The key text, for example "LTE_RSSI_-70", must
            // match the limit names stored for the device.
            rssiSpecLevel0.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            rssiSpecLevel1.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            rssiSpecLevel2.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            rssiSpecLevel3.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            rssiSpecLevel4.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // The length of 15 is three channels times five levels. The same five specs repeat in
            // each group of five, so entry 7 uses rssiSpecLevel2 just as entries 2 and 12 do.
            // Every channel is therefore judged against identical limits.
            parameters.RssiSpec = new TestSpec[15] { rssiSpecLevel0, rssiSpecLevel1, rssiSpecLevel2, rssiSpecLevel3, rssiSpecLevel4,
                                                     rssiSpecLevel0, rssiSpecLevel1, rssiSpecLevel2, rssiSpecLevel3, rssiSpecLevel4,
                                                     rssiSpecLevel0, rssiSpecLevel1, rssiSpecLevel2, rssiSpecLevel3, rssiSpecLevel4 };

            TestSpec txPowerSpecLevel0 = new TestSpec();
            TestSpec txPowerSpecLevel1 = new TestSpec();
            TestSpec txPowerSpecLevel2 = new TestSpec();         
            TestSpec txPowerSpecLevel3 = new TestSpec();
            TestSpec txPowerSpecLevel4 = new TestSpec();

            // Each key carries the expected power from UplinkExpectedPowers at the same index.
            // Level 0 reads the "20.5dBm" limits, and level 4 reads the "-20dBm" limits.
            txPowerSpecLevel0.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            txPowerSpecLevel1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            txPowerSpecLevel2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            txPowerSpecLevel3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            txPowerSpecLevel4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            parameters.TxPowerSpec = new TestSpec[15] { txPowerSpecLevel0, txPowerSpecLevel1, txPowerSpecLevel2, txPowerSpecLevel3, txPowerSpecLevel4,
                                                        txPowerSpecLevel0, txPowerSpecLevel1, txPowerSpecLevel2, txPowerSpecLevel3, txPowerSpecLevel4,
                                                        txPowerSpecLevel0, txPowerSpecLevel1, txPowerSpecLevel2, txPowerSpecLevel3, txPowerSpecLevel4 };

            #endregion

        }
        #endregion
    }
}
