/*
 * Fills the shared parameters object for an LTE band 1 non-signaling calibration step by
 * overriding the Lte_Set_Parameters hook of the BC04 parent. Six channel numbers are read through
 * GetDefault, each with a device key and a numeric fallback, and are packed into paired downlink
 * and uplink arrays. A fresh QualcommLteNonsignalingParameters replaces whatever the field held.
 * Flags, levels, measurement-process settings and pass limits are then set on it. Only RSSI and TX
 * power are switched on for measurement, and calibration is enabled.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using IDevice = ZendaZa.IDevice;
using MeasureCriteria = MeasureProcessing.MeasureCriteria;
using MeasureProcessParameters = MeasureProcessing.MeasureProcessParameters;
using MeasureReturnType = MeasureProcessing.MeasureReturnType;
using MeasLoggingHandler = MeasureProcessing.MeasLoggingHandler;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; every other member comes from NonSigLteBc04CalRf.
    /// </summary>
    public class NonSigLteBc01CalRf : NonSigLteBc04CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region LTE BC01
            // The defaults place each uplink channel 18000 above its downlink partner: low 50
            // pairs with 18050, mid 300 with 18300, high 550 with 18550. A device value for one
            // key of a pair does not change the other key.
            int bc01LowDl = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
            int bc01LowUl = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
            int bc01MidDl = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
            int bc01MidUl = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
            int bc01MaxDl = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
            int bc01MaxUl = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);
            #endregion

            // A new object is created rather than edited, so no value from the field's previous
            // contents carries over. Any property not set below keeps the value the new object
            // starts with.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC1;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Index 0 is the mid channel, then low, then high. The uplink array uses the same
            // order, so entries at the same index form a pair. Convert.ToUInt16 throws
            // OverflowException for a device value below 0 or above 65535.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(bc01MidDl); 
            parameters.DownlinkChannels[1] = Convert.ToUInt16(bc01LowDl);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(bc01MaxDl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // -70 is the single measurement level. RssiSpec below accepts -73 to -67, which is 3
            // either side of it.
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Of the Measure flags, only RSSI and TX power are Yes in this step.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(bc01MidUl);
            parameters.UplinkChannels[1] = Convert.ToUInt16(bc01LowUl);
            parameters.UplinkChannels[2] = Convert.ToUInt16(bc01MaxUl);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);
            parameters.UplinkModulations = new[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;
            parameters.DownlinkPowersForMeasurements[0] = -70;
            // These writes run after the ones above, so the values in effect are 23 for expected
            // uplink power and On for power control. The other three repeat values that are
            // already set.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;
            // HighLimit 40 and LowLimit -70 belong to the measurement process and are separate
            // from the 26 and 15 pass limits given to txSpec below.
            MeasureProcessParameters powMeasProc = default(MeasureProcessParameters);
            powMeasProc.HighLimit = 40;
            powMeasProc.LowLimit = -70;
            powMeasProc.MeasureCriteria = MeasureCriteria.StableInSpec;
            powMeasProc.MeasureReturnType = MeasureReturnType.Average;
            powMeasProc.ProcessName = "OPEN_LOOP_POWER";
            powMeasProc.ReadingsToMeetCriteria = 3;
            powMeasProc.Resolution = 0.1;
            powMeasProc.StabilityMaxDeltaAllowed = 0.3;
            powMeasProc.Timeout = 5;
            powMeasProc.LoggingHandler = Testapplication.Logger.LogMessage;
            // Same shape as the power process but with a looser StabilityMaxDeltaAllowed of 1 and
            // process limits of -110 to -10.
            MeasureProcessParameters rssiProc = default(MeasureProcessParameters);

            rssiProc.HighLimit = -10;
            rssiProc.LowLimit = -110;
            rssiProc.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiProc.MeasureReturnType = MeasureReturnType.Average;
            rssiProc.ProcessName = "RSSI";
            rssiProc.ReadingsToMeetCriteria = 3;
            rssiProc.Resolution = 0.1;
            rssiProc.StabilityMaxDeltaAllowed = 1;
            rssiProc.Timeout = 5;
            rssiProc.LoggingHandler = Testapplication.Logger.LogMessage;
           parameters.TxPowerMeasureProcess = powMeasProc;
            parameters.RssiMeasureProcess = rssiProc;
            TestSpec rssiSpec = new TestSpec();
            // In each AddLimits call in this file, the first argument is the upper value: -67 over
            // -73 here.
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new[] { rssiSpec };
            TestSpec txSpec = new TestSpec();
            // TX power passes between 15 and 26, which puts the expected 23 at 3 below the top and
            // 8 above the bottom.
            txSpec.AddLimits(26, 15);
            parameters.TxPowerSpec = new[] { txSpec };

            //Measure parameters
            MeasureProcessParameters ferProc = default(MeasureProcessParameters);
            // Unlike the two processes above, HighLimit and LowLimit are not set here, so they
            // keep their values from default(MeasureProcessParameters). The criteria is Stable
            // rather than StableInSpec, and the timeout is 20 instead of 5.
            ferProc.MeasureCriteria = MeasureCriteria.Stable;
            ferProc.MeasureReturnType = MeasureReturnType.Average;
            ferProc.ProcessName = "FREQ_ERROR";
            ferProc.ReadingsToMeetCriteria = 3;
            ferProc.Resolution = 0.001;
            ferProc.StabilityMaxDeltaAllowed = 0.05;
            ferProc.Timeout = 20;
            ferProc.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = ferProc;
            TestSpec ferSpec = new TestSpec();
            // Frequency error passes within plus or minus 0.1 of zero, with readings at 0.001
            // resolution.
            ferSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new[] { ferSpec };

            MeasureProcessParameters evmProcess = default(MeasureProcessParameters);
            evmProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmProcess.MeasureReturnType = MeasureReturnType.Average;
            evmProcess.ProcessName = "EVM";
            // EVM needs two readings instead of three and allows a stability delta of 3.
            evmProcess.ReadingsToMeetCriteria = 2;
            evmProcess.Resolution = 0.1;
            evmProcess.StabilityMaxDeltaAllowed = 3;
            evmProcess.Timeout = 20;
            evmProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = evmProcess;

            TestSpec evmSpec = new TestSpec();
            // EVM passes from 0 up to 12.5.
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new[] { evmSpec };

        }
    }
}
