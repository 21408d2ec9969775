/*
 * Sets up an open-loop LTE band 5 run that measures received signal strength and uplink transmit
 * power on three channel pairs at five levels each, replacing the parent's parameter set.
 * Lte_Set_Parameters reads channel overrides from the device. It then writes a fresh
 * QualcommLteNonsignalingParameters into the inherited parameters field and fills per-level arrays
 * that share indexes: downlink level i goes with expected uplink power i and with bandwidth,
 * modulation and resource-block entry i. Limits for each level come from device-keyed USL/LSL
 * lookups, and each spec array repeats the five level specs once per channel.
 */
using System;
using ZendaZa;
using BriveDor;
using testapplication;
using MeasureProcessing;
namespace BriveDor
{
    public class NonSigLteBc05OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// Overrides the parent's setup without calling base, so none of the parent's parameter
        /// values carry over and every value this run relies on must be assigned here.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region DEVICE
            // Each channel is read from the device by key, with the third argument as the
            // fallback. Every uplink fallback is its downlink fallback plus 18000 (2450/20450,
            // 2525/20525, 2600/20600), but the six keys are read separately, so overriding one
            // side does not move the other.
            int lowChannelDl = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            int lowChannelUl = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            int midChannelDl = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            int midChannelUl = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            int highChannelDl = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            int highChannelUl = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);
            #endregion

            //General
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC5;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            // 65535 is the largest ushort value; it is set together with CaSccBand NONE.
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order is mid, low, high, the same as UplinkChannels, so each index holds one
            // downlink and one uplink channel. Convert.ToUInt16 throws OverflowException for a
            // value outside 0 to 65535, so a bad device override fails at this point.
            parameters.DownlinkChannels = new ushort[]
			{
				Convert.ToUInt16(midChannelDl),
				Convert.ToUInt16(lowChannelDl),
				Convert.ToUInt16(highChannelDl)
			};
            parameters.DownlinkPowerForConnection = -65;
            // Five measurement levels in dBm. Every per-level array below (start indexes,
            // bandwidths, expected powers, modulations, resource-block counts) has five entries,
            // and the RSSI spec keys follow this same order, -70 through -28.
            parameters.DownlinkPowersForMeasurements = new double[]
			{
				-70,
				-57,
				-50,
				-38,
				-28
			};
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
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
			{
				0,
				0,
				0,
				0,
				0
			};
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[]
			{
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
			};
            parameters.UplinkChannels = new ushort[]
			{
				Convert.ToUInt16(midChannelUl),
				Convert.ToUInt16(lowChannelUl),
				Convert.ToUInt16(highChannelUl)
			};
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected uplink powers share their index with the five downlink levels, e.g. index 0
            // holds -70 dBm downlink and 20.5 dBm uplink; the open-loop power spec keys below use
            // these five values in the same order.
            parameters.UplinkExpectedPowers = new double[]
			{
				Convert.ToDouble(20.5),
				Convert.ToDouble(10),
				Convert.ToDouble(5),
				Convert.ToDouble(-10),
				Convert.ToDouble(-20)
			};
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[]
			{
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
			};
            // Power control is off here, while the tx-quality setup turns it on.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[]
			{
				Convert.ToInt32(50),
				Convert.ToInt32(50),
				Convert.ToInt32(50),
				Convert.ToInt32(50),
				Convert.ToInt32(50)
			};
            parameters.VfsConfigFile = "";
            
            parameters.EnableCalibration = YesNoParameter.No;

            // Both process settings start from default(MeasureProcessParameters); members not
            // assigned below, such as LoggingHandler, keep that default.
            MeasureProcessParameters measureprocessparameters = default(MeasureProcessParameters);
            MeasureProcessParameters measureprocessparameters2 = default(MeasureProcessParameters);
            #region TX_POWER Parameters

            // Transmit power is checked against a 40 to -70 window with StableInSpec, three
            // readings, a 0.4 stability delta and a 5.0 timeout.
            measureprocessparameters.HighLimit = 40;
            measureprocessparameters.LowLimit = -70;
            measureprocessparameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measureprocessparameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureprocessparameters.ProcessName = "OPEN_LOOP_POWER";
            measureprocessparameters.ReadingsToMeetCriteria = 3;
            measureprocessparameters.Resolution = 0.1;
            measureprocessparameters.StabilityMaxDeltaAllowed = 0.4;
            measureprocessparameters.Timeout = 5.0;


            // RSSI uses a -10 to -110 window and a looser 1.0 stability delta than transmit power.
            measureprocessparameters2.HighLimit = -10;
            measureprocessparameters2.LowLimit = -110;
            measureprocessparameters2.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measureprocessparameters2.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureprocessparameters2.ProcessName = "RSSI";
            measureprocessparameters2.ReadingsToMeetCriteria = 3;
            measureprocessparameters2.Resolution = 0.1;
            measureprocessparameters2.StabilityMaxDeltaAllowed = 1.0;
            measureprocessparameters2.Timeout = 5.0;

            parameters.TxPowerMeasureProcess = measureprocessparameters;
            parameters.RssiMeasureProcess = measureprocessparameters2;
            TestSpec testspec18 = new TestSpec();
            TestSpec testspec19 = new TestSpec();
            TestSpec testspec20 = new TestSpec();
            TestSpec testspec21 = new TestSpec();
            TestSpec testspec22 = new TestSpec();
            // Limits come from device lookups keyed by downlink level. AddLimits takes the upper
            // limit first, because GetUSL comes before GetLSL in every call.
            testspec18.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            testspec19.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            testspec20.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            testspec21.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            testspec22.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));
            // Fifteen entries: the five level specs repeated three times, the same count as three
            // channels times five levels. Position i holds the spec for level i mod 5, e.g.
            // position 7 is testspec20 for -50 dBm.
            parameters.RssiSpec = new TestSpec[]
			{
				testspec18,
				testspec19,
				testspec20,
				testspec21,
				testspec22,
				testspec18,
				testspec19,
				testspec20,
				testspec21,
				testspec22,
				testspec18,
				testspec19,
				testspec20,
				testspec21,
				testspec22
			};
            TestSpec testspec23 = new TestSpec();
            TestSpec testspec24 = new TestSpec();
            TestSpec testspec25 = new TestSpec();
            TestSpec testspec26 = new TestSpec();
            TestSpec testspec27 = new TestSpec();
            // Keys name the expected uplink powers, 20.5 down to -20 dBm, in the same order as
            // UplinkExpectedPowers.
            testspec23.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            testspec24.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            testspec25.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            testspec26.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            testspec27.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            // Built like RssiSpec: the five power specs repeated once per channel, fifteen entries
            // in all.
            parameters.TxPowerSpec = new TestSpec[]
			{
				testspec23,
				testspec24,
				testspec25,
				testspec26,
				testspec27,
				testspec23,
				testspec24,
				testspec25,
				testspec26,
				testspec27,
				testspec23,
				testspec24,
				testspec25,
				testspec26,
				testspec27
			};
            #endregion
        }
    }
}
