/*
 * Builds the Band 38 TDD parameters for an open-loop run that measures RSSI and Tx power at
 * several levels on each channel, overriding Lte_Set_Parameters from NonSigLteBc04OpenLoopMidRf.
 * After reading six channels and filling the base fields, it reads a level count, sizes every
 * per-level array to it and fills them from two fixed five-entry tables of downlink levels and
 * expected uplink powers. Limits come from GetUSL and GetLSL under names built from those table
 * values, then repeat across channels in spec arrays of TotalChannels times the count. Power
 * control is Off and calibration is disabled.
 */
using System;
using System.Linq;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;
using testapplication;
using MeasureProcessing;
using System.Xml.Serialization;

namespace BriveDor
{
    /// <summary>
    ///  LTE Band 38 TDD Open Loop Power Measurement
    /// </summary>
    public class NonSigLteBc38OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// All default non-signaling parameter values are set in this function.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            //Get default channel from regworkspace
            int LowDownlinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            int LowUplinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            int MidDownlinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int MidUplinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            int HighDownlinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            int HighUplinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            parameters = new QualcommLteNonsignalingParameters();
            //Test Parameters
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Channels run mid, low, high for both downlink and uplink; the spec arrays below
            // repeat the full set of level specs once for each channel position.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(MidDownlinkChannel), Convert.ToUInt16(LowDownlinkChannel), Convert.ToUInt16(HighDownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65.0;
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
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(MidUplinkChannel), Convert.ToUInt16(LowUplinkChannel), Convert.ToUInt16(HighUplinkChannel) };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;

            // Off here, while the calibration, connect and Tx quality variants for this band set
            // On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.VfsConfigFile = "";

            // no incremental calibration applied . We have default values for Rx power cal and need to add Tx power cal separately later
            parameters.EnableCalibration = YesNoParameter.No;

            #region Tx and Rx measurement process setup

            // Tx Power measurement
            MeasureProcessParameters txPowerProcessParameters = new MeasureProcessParameters();
            MeasureProcessParameters rssiProcessParameters = new MeasureProcessParameters();
            txPowerProcessParameters = new MeasureProcessParameters();
            txPowerProcessParameters.HighLimit = 40;
            txPowerProcessParameters.LowLimit = -70;
            // Both processes use StableInSpec instead of the Stable criterion of the calibration
            // variant, the Tx power delta is 0.4 instead of 0.3, and no LoggingHandler is assigned
            // to either.
            txPowerProcessParameters.MeasureCriteria = MeasureCriteria.StableInSpec;
            txPowerProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txPowerProcessParameters.ProcessName = "OPEN_LOOP_POWER";
            txPowerProcessParameters.ReadingsToMeetCriteria = 3;
            txPowerProcessParameters.Resolution = 0.1;
            txPowerProcessParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerProcessParameters.Timeout = 5.0;
            rssiProcessParameters = new MeasureProcessParameters();
            rssiProcessParameters.HighLimit = -10;
            rssiProcessParameters.LowLimit = -110;
            rssiProcessParameters.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            rssiProcessParameters.ProcessName = "RSSI";
            rssiProcessParameters.ReadingsToMeetCriteria = 3;
            rssiProcessParameters.Resolution = 0.1;
            rssiProcessParameters.StabilityMaxDeltaAllowed = 1;
            rssiProcessParameters.Timeout = 5.0;
            parameters.TxPowerMeasureProcess = txPowerProcessParameters;
            parameters.RssiMeasureProcess = rssiProcessParameters;

            // This count sizes the uplink arrays, both spec tables and both power arrays. It must
            // not exceed 5, the length of powerArray and LTETxPowerArray, since each is read at
            // indexes 0 to count-1; with the default 4 the -28 level and the -20 power stay
            // unused. A count of 0 leaves every array empty.
            int txPowerDefaultCount = GetDefault(device, "Lte_Tdd_Number_Of_Downlink_Level_For_Rssi_Test", 4);
            parameters.UplinkActiveResourceBlockStartIndexes = new int[txPowerDefaultCount];
            parameters.UplinkBandwidths = new LteBandwidth[txPowerDefaultCount];
            parameters.UplinkModulations = new LteModulation[txPowerDefaultCount];
            parameters.UplinkTotalActiveResourceBlocksArray = new int[txPowerDefaultCount];
            // Each level gets the same uplink setup: start index 0, 10 MHz, QPSK and 12 resource
            // blocks, against 50 in the calibration variant.
            for (int i = 0; i < txPowerDefaultCount; i++)
            {
                parameters.UplinkActiveResourceBlockStartIndexes[i] = 0;
                parameters.UplinkBandwidths[i] = LteBandwidth.Bw10MHz;
                parameters.UplinkModulations[i] = LteModulation.QPSK;
                parameters.UplinkTotalActiveResourceBlocksArray[i] = Convert.ToInt32(12);
            }

            // Entry i here pairs with entry i of LTETxPowerArray, so the two tables must stay
            // aligned: level -70 goes with 20.5, -57 with 10, -50 with 5.
            double[] powerArray = new double[] { -70, -57, -50, -38, -28 };
            TestSpec[] rssi_spec = new TestSpec[txPowerDefaultCount];
            for (int i = 0; i < txPowerDefaultCount; i++)
            {
                rssi_spec[i] = new TestSpec();
                // The name comes from the level's ToString, so -70 gives LTE_RSSI_-70; AddLimits
                // receives the USL first and the LSL second.
                string specName = "LTE_RSSI_" + powerArray[i].ToString();
                rssi_spec[i].AddLimits(GetUSL(device, specName), GetLSL(device, specName));
            }
            // Note that for Subtests with multiple offsets we need to have 
            // one Spec array of size numSubtests

            parameters.RssiSpec = new TestSpec[parameters.TotalChannels * txPowerDefaultCount];
            // Each run of count entries repeats the level specs in order, since index i takes spec
            // i % count. With TotalChannels at 3 and count 4 the array has 12 entries, and index 9
            // maps to 9 % 4 = 1, the -57 spec in the third block. Entries for the same level share
            // one TestSpec object.
            for (int i = 0; i < parameters.TotalChannels * txPowerDefaultCount; i++)
            {
                parameters.RssiSpec[i] = rssi_spec[i % txPowerDefaultCount];
            }

            double[] LTETxPowerArray = new double[] { 20.5, 10, 5, -10, -20 };
            TestSpec[] Tx_spec = new TestSpec[txPowerDefaultCount];
            for (int i = 0; i < txPowerDefaultCount; i++)
            {
                Tx_spec[i] = new TestSpec();
                // Tx names append dBm to the power, so under a culture with a dot as decimal
                // separator 20.5 gives LTE_OPEN_LOOP_POWER_20.5dBm and -10 gives
                // LTE_OPEN_LOOP_POWER_-10dBm.
                string specName = "LTE_OPEN_LOOP_POWER_" + LTETxPowerArray[i].ToString() + "dBm";
                Tx_spec[i].AddLimits(GetUSL(device, specName), GetLSL(device, specName));
            }
            // Note that for Subtests with multiple offsets we need to have 
            // one Spec array of size numSubtests

            parameters.TxPowerSpec = new TestSpec[parameters.TotalChannels * txPowerDefaultCount];
            // Same repetition as for RSSI, so both spec arrays have equal length and index i in
            // each covers the same channel block and level.
            for (int i = 0; i < parameters.TotalChannels * txPowerDefaultCount; i++)
            {
                parameters.TxPowerSpec[i] = Tx_spec[i % txPowerDefaultCount];
            }

            // Filled last from the same tables and indexes used to build the spec names, so the
            // level set at index i matches the limits named after it.
            parameters.DownlinkPowersForMeasurements = new double[txPowerDefaultCount];
            parameters.UplinkExpectedPowers = new double[txPowerDefaultCount];
            for (int i = 0; i < txPowerDefaultCount; i++)
            {
                parameters.DownlinkPowersForMeasurements[i] = powerArray[i];
                parameters.UplinkExpectedPowers[i] = LTETxPowerArray[i];
            }

            #endregion Tx and Rx measurement process setup
        }//end Lte_Set_Parameters()
    }//end class NonSigLteBc38OpenLoopRf
}
