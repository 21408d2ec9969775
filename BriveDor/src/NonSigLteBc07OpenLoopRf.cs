/*
 * Builds the configuration for an open-loop LTE RF test that measures uplink transmit power and
 * downlink RSSI over three channels at five signal levels. The single override reads six channel
 * numbers from per-device settings, with literal fallbacks. It then fills a new
 * QualcommLteNonsignalingParameters object and stores it in the inherited parameters field. That
 * object carries the radio settings, two measurement processes and the pass/fail limit tables. The
 * five power levels, the uplink arrays and the limit keys all line up by index, so a change to one
 * list has to be mirrored in the others.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Inherits everything from NonSigLteBc04OpenLoopMidRf except the parameter setup, which it
    /// replaces with its own channels, levels and limits.
    /// </summary>
    public class NonSigLteBc07OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        #region Protected Methods
        /// <summary>
        /// Produces a complete parameter set on each call; nothing is kept from the base class's
        /// setup, because the field is reassigned rather than edited.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is read through GetDefault under a device key; the literal is the value
            // passed as the default. The keys are the same ones the TX quality class below reads,
            // so both tests follow the same configured channels.
            int downlink_low_ch = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            int uplink_low_ch = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            int downlink_mid_ch = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            int uplink_mid_ch = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            int downlink_high_ch = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            int uplink_high_ch = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);

            // A fresh object means any property not assigned below keeps that type's own default,
            // not a value from an earlier setup.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = (RfBand)21;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[3];
            // Convert.ToUInt16 throws OverflowException if a configured channel is negative or
            // above 65535. Channels go in mid, low, high order, and the uplink array uses the same
            // order so each index pairs one downlink channel with its uplink channel.
            parameters.DownlinkChannels[0] = System.Convert.ToUInt16(downlink_mid_ch);
            parameters.DownlinkChannels[1] = System.Convert.ToUInt16(downlink_low_ch);
            parameters.DownlinkChannels[2] = System.Convert.ToUInt16(downlink_high_ch);
            parameters.DownlinkPowerForConnection = -65;
            // The five levels line up by index with the RSSI limit keys read later (LTE_RSSI_-70
            // through LTE_RSSI_-28), so the two lists must be reordered together.
            parameters.DownlinkPowersForMeasurements = new double[5];
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.DownlinkPowersForMeasurements[1] = -57;
            parameters.DownlinkPowersForMeasurements[2] = -50;
            parameters.DownlinkPowersForMeasurements[3] = -38;
            parameters.DownlinkPowersForMeasurements[4] = -28;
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
            parameters.SignalType = (SignalType)7;
            parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // The five uplink arrays share the index of the five downlink levels. Every entry asks
            // for 50 resource blocks starting at index 0, with the same bandwidth and modulation
            // casts, so only the expected power differs between steps.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[5];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[1] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[2] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[3] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[4] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[5];
            parameters.UplinkBandwidths[0] = (LteBandwidth)10;
            parameters.UplinkBandwidths[1] = (LteBandwidth)10;
            parameters.UplinkBandwidths[2] = (LteBandwidth)10;
            parameters.UplinkBandwidths[3] = (LteBandwidth)10;
            parameters.UplinkBandwidths[4] = (LteBandwidth)10;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = System.Convert.ToUInt16(uplink_mid_ch);
            parameters.UplinkChannels[1] = System.Convert.ToUInt16(uplink_low_ch);
            parameters.UplinkChannels[2] = System.Convert.ToUInt16(uplink_high_ch);
            parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration)1;
            // The expected powers 20.5, 10, 5, -10 and -20 match, in order, the open-loop power
            // limit keys read later (…20.5dBm through …-20dBm).
            parameters.UplinkExpectedPowers = new double[5];
            parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(20.5);
            parameters.UplinkExpectedPowers[1] = System.Convert.ToDouble(10);
            parameters.UplinkExpectedPowers[2] = System.Convert.ToDouble(5);
            parameters.UplinkExpectedPowers[3] = System.Convert.ToDouble(-10);
            parameters.UplinkExpectedPowers[4] = System.Convert.ToDouble(-20);
            parameters.UplinkModulations = new LteModulation[5];
            parameters.UplinkModulations[0] = (LteModulation)1;
            parameters.UplinkModulations[1] = (LteModulation)1;
            parameters.UplinkModulations[2] = (LteModulation)1;
            parameters.UplinkModulations[3] = (LteModulation)1;
            parameters.UplinkModulations[4] = (LteModulation)1;
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[5];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[1] = System.Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[2] = System.Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[3] = System.Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[4] = System.Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // TX power & RSSI process
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters
            {
                HighLimit = 40,
                LowLimit = -70,
                MeasureCriteria = MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureReturnType.Average,
                ProcessName = "OPEN_LOOP_POWER",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.4,
                Timeout = 5
            };

            // The window from -110 to -10 contains every downlink level set above (-70 to -28).
            // Its stability delta of 1 is looser than the 0.4 used for TX power.
            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters
            {
                HighLimit = -10,
                LowLimit = -110,
                MeasureCriteria = MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureReturnType.Average,
                ProcessName = "RSSI",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 1,
                Timeout = 5
            };

            // The TX power window of -70 to 40 spans every expected uplink power (-20 to 20.5).
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            // RSSI specs
            TestSpec rssiSpec70 = new TestSpec();
            TestSpec rssiSpec57 = new TestSpec();
            TestSpec rssiSpec50 = new TestSpec();
            TestSpec rssiSpec38 = new TestSpec();
            TestSpec rssiSpec28 = new TestSpec();

            // The upper limit is passed first and the lower second, the same order as literal
            // pairs such as (25, 20) in the TX quality file.
            rssiSpec70.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            rssiSpec57.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            rssiSpec50.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            rssiSpec38.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            rssiSpec28.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // 15 slots are the three channels times the five levels, and slot i holds the spec for
            // level i % 5. For example, slot 7 gives 7 % 5 = 2, which is rssiSpec50, the -50
            // level. Each TestSpec instance sits in three slots, so changing the limits on one
            // object changes them for all three channels.
            parameters.RssiSpec = new TestSpec[15];
            parameters.RssiSpec[0] = rssiSpec70;
            parameters.RssiSpec[1] = rssiSpec57;
            parameters.RssiSpec[2] = rssiSpec50;
            parameters.RssiSpec[3] = rssiSpec38;
            parameters.RssiSpec[4] = rssiSpec28;
            parameters.RssiSpec[5] = rssiSpec70;
            parameters.RssiSpec[6] = rssiSpec57;
            parameters.RssiSpec[7] = rssiSpec50;
            parameters.RssiSpec[8] = rssiSpec38;
            parameters.RssiSpec[9] = rssiSpec28;
            parameters.RssiSpec[10] = rssiSpec70;
            parameters.RssiSpec[11] = rssiSpec57;
            parameters.RssiSpec[12] = rssiSpec50;
            parameters.RssiSpec[13] = rssiSpec38;
            parameters.RssiSpec[14] = rssiSpec28;

            // TX power specs
            TestSpec txPowerSpec1 = new TestSpec();
            TestSpec txPowerSpec2 = new TestSpec();
            TestSpec txPowerSpec3 = new TestSpec();
            TestSpec txPowerSpec4 = new TestSpec();
            TestSpec txPowerSpec5 = new TestSpec();

            txPowerSpec1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            txPowerSpec2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            txPowerSpec3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            txPowerSpec4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            txPowerSpec5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // Same layout as the RSSI table: slot 13 gives 13 % 5 = 3, which is txPowerSpec4, read
            // from the -10 dBm keys.
            parameters.TxPowerSpec = new TestSpec[15];
            parameters.TxPowerSpec[0] = txPowerSpec1;
            parameters.TxPowerSpec[1] = txPowerSpec2;
            parameters.TxPowerSpec[2] = txPowerSpec3;
            parameters.TxPowerSpec[3] = txPowerSpec4;
            parameters.TxPowerSpec[4] = txPowerSpec5;
            parameters.TxPowerSpec[5] = txPowerSpec1;
            parameters.TxPowerSpec[6] = txPowerSpec2;
            parameters.TxPowerSpec[7] = txPowerSpec3;
            parameters.TxPowerSpec[8] = txPowerSpec4;
            parameters.TxPowerSpec[9] = txPowerSpec5;
            parameters.TxPowerSpec[10] = txPowerSpec1;
            parameters.TxPowerSpec[11] = txPowerSpec2;
            parameters.TxPowerSpec[12] = txPowerSpec3;
            parameters.TxPowerSpec[13] = txPowerSpec4;
            parameters.TxPowerSpec[14] = txPowerSpec5;
        }
        #endregion
    }
}
