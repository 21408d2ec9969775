/*
 * Builds the default parameter set for a Band 38 TDD non-signaling calibration run by overriding
 * Lte_Set_Parameters from NonSigLteBc04CalRf. The method reads six channel numbers through
 * GetDefault, replaces the inherited parameters field with a new QualcommLteNonsignalingParameters
 * object and fills its fields. It then attaches measure-process settings and TestSpec limits for
 * Tx power, RSSI, frequency error and EVM. Several one-element arrays are created early and
 * written by index later, so those allocations must stay ahead of the writes. RSSI and Tx power
 * are the only measurements switched on, though frequency error and EVM settings are filled in as
 * well.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;
using testapplication;
using MeasureProcessing;
using System.Xml.Serialization;

namespace BriveDor
{
    /// <summary>
    /// LTE Band 38 TDD
    /// </summary>
    public class NonSigLteBc38CalRf : NonSigLteBc04CalRf
    {
        /// <summary>
        /// All default non-signaling parameter values are set in this function.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // Low, mid and high channels are each looked up under their own key for downlink and
            // uplink, with 37800, 38000 and 38200 passed as defaults for both directions; the same
            // keys and defaults appear in the other Band 38 variants.
            int LowDownlinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            int LowUplinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            int MidDownlinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int MidUplinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            int HighDownlinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            int HighUplinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            // A new object replaces whatever the parameters field held, so nothing from the base
            // class or an earlier call carries over into the settings below.
            parameters = new QualcommLteNonsignalingParameters();
            // Test Parameters
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Channels are ordered mid, low, high, and UplinkChannels below keeps that order, so
            // index i of both arrays names the same channel position. Convert.ToUInt16 throws
            // OverflowException if a looked-up value is below 0 or above 65535.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(MidDownlinkChannel), Convert.ToUInt16(LowDownlinkChannel), Convert.ToUInt16(HighDownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65.0;
            // The -85 entry is overwritten further down by the band-specific Rx calibration
            // lookup, which writes index 0 and so needs this array to exist first.
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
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
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(MidUplinkChannel), Convert.ToUInt16(LowUplinkChannel), Convert.ToUInt16(HighUplinkChannel) };

            //Add Tdd specific parameters.
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Created with a single zero entry; index 0 is set to 23.0 further down, as is index 0
            // of the resource block array created below.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.VfsConfigFile = "";


            // Yes here, whereas the Band 38 open-loop and Tx quality variants set No.
            parameters.EnableCalibration = YesNoParameter.Yes;

            // RSSI and OLT Tx power calibrations
            double defDownlinkPowerForRxCalibration = GetDefault(device,
                parameters.Band.ToString() + "_DownlinkPowerForRxCalibration", -85);
            // The key is the enum name plus a suffix, LTE_BC38_DownlinkPowerForRxCalibration, with
            // -85 passed as default; the returned value replaces the entry written when the array
            // was built.
            parameters.DownlinkPowersForMeasurements[0] = defDownlinkPowerForRxCalibration;

            // Index 0 is the only valid index of these arrays, so giving more entries here means
            // enlarging the allocations above first; otherwise an IndexOutOfRangeException
            // follows.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;

            #region Tx and Rx measurement process setup

            // Tx Power measurement
            MeasureProcessParameters txPowerProcessParameters = new MeasureProcessParameters();
            MeasureProcessParameters rssiProcessParameters = new MeasureProcessParameters();

            //RSSI measurement process setup

            txPowerProcessParameters = new MeasureProcessParameters();
            // Tx power readings are bounded by -70 and 40 with a 0.3 stability delta, and RSSI
            // below by -110 and -10 with a delta of 1; both use Stable with Average over 3
            // readings and a 5.0 timeout.
            txPowerProcessParameters.HighLimit = 40;
            txPowerProcessParameters.LowLimit = -70;
            txPowerProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txPowerProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txPowerProcessParameters.ProcessName = "OPEN_LOOP_POWER";
            txPowerProcessParameters.ReadingsToMeetCriteria = 3;
            txPowerProcessParameters.Resolution = 0.1;
            txPowerProcessParameters.StabilityMaxDeltaAllowed = 0.3;
            txPowerProcessParameters.Timeout = 5.0;
            txPowerProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            rssiProcessParameters = new MeasureProcessParameters();
            rssiProcessParameters.HighLimit = -10;
            rssiProcessParameters.LowLimit = -110;
            rssiProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            rssiProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            rssiProcessParameters.ProcessName = "RSSI";
            rssiProcessParameters.ReadingsToMeetCriteria = 3;
            rssiProcessParameters.Resolution = 0.1;
            rssiProcessParameters.StabilityMaxDeltaAllowed = 1;
            rssiProcessParameters.Timeout = 5.0;
            rssiProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerProcessParameters;
            parameters.RssiMeasureProcess = rssiProcessParameters;

            // Note that for Subtests with multiple offsets we need to have one Spec array of 
            // size numSubtests * OffsetsPerSubtest
            TestSpec rssiSpec= new TestSpec();
            // AddLimits takes the upper limit first and the lower second, as the open-loop variant
            // shows by passing GetUSL before GetLSL, so RSSI is bounded by -73 and -67 and Tx
            // power by 15 and 26.
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] { rssiSpec };
            TestSpec txspec = new TestSpec();
            txspec.AddLimits(26, 15);
            parameters.TxPowerSpec = new TestSpec[] { txspec };

            //Tx Freq Error measurements
            MeasureProcessParameters txFeqerrorProcessParameters = new MeasureProcessParameters();
            // This process and the EVM one below are assigned while MeasureFreqError and
            // MeasureEvm stay No above; frequency error uses 3 readings, a 0.001 resolution, a
            // 0.05 delta and limits of 0.1 and -0.1.
            txFeqerrorProcessParameters = new MeasureProcessParameters();
            txFeqerrorProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txFeqerrorProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txFeqerrorProcessParameters.ProcessName = "FREQ_ERROR";
            txFeqerrorProcessParameters.ReadingsToMeetCriteria = 3;
            txFeqerrorProcessParameters.Resolution = 0.001;
            txFeqerrorProcessParameters.StabilityMaxDeltaAllowed = 0.05;
            txFeqerrorProcessParameters.Timeout = 20.0;
            txFeqerrorProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = txFeqerrorProcessParameters;
            TestSpec txFreqError = new TestSpec();
            txFreqError.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { txFreqError };

            MeasureProcessParameters txEvmProcessParameters = new MeasureProcessParameters();
            txEvmProcessParameters = new MeasureProcessParameters();
            txEvmProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txEvmProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txEvmProcessParameters.ProcessName = "EVM";
            txEvmProcessParameters.ReadingsToMeetCriteria = 2;
            txEvmProcessParameters.Resolution = 0.1;
            txEvmProcessParameters.StabilityMaxDeltaAllowed = 3.0;
            txEvmProcessParameters.Timeout = 20.0;
            txEvmProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = txEvmProcessParameters;
            TestSpec txEvmError = new TestSpec();
            // EVM is bounded by 0 and 12.5 and needs only 2 readings with a 3.0 delta, the same
            // settings the Tx quality variant uses.
            txEvmError.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { txEvmError };
            #endregion
        }//end Lte_Set_Parameters()
    }//end class NonSigLte...
}
