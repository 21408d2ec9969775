/*
 * Builds the full set of LTE non-signaling test parameters used for a band class 41 calibration
 * run, as an override of the band 38 calibration class it derives from. Lte_Set_Parameters first
 * reads six channel numbers through GetDefault, then replaces the inherited parameters object with
 * a new QualcommLteNonsignalingParameters. It fills in fixed radio settings, turns calibration on
 * and takes one downlink measurement level from a band-keyed default. It then attaches
 * measurement-process settings and spec limits for transmit power, RSSI, frequency error and EVM.
 * Of the measurement flags, only RSSI and transmit power are set to Yes.
 */
using System;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using testapplication;
using MotoCfc;
using System.Windows.Forms;

namespace BriveDor
{
    public class NonSigLteBc41CalRf : NonSigLteBc38CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {    
            // Each channel is read under its own key with a literal default, and uplink and
            // downlink share the same default (40290, 40620, 41190), so the pair only differs when
            // the device supplies different values.
            int low_dl_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int low_ul_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int mid_dl_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int mid_ul_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int high_dl_chan = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int high_ul_chan = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);

            // A new parameters object is created on every call, so no setting from an earlier run
            // or from the base class carries over; every field this test relies on must be
            // assigned below.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (global::Pritatro.NexTestEquipment.TestSet.RfBand)58;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = (global::Pritatro.NexTestEquipment.TestSet.RfBand)65535;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Channels are listed mid, low, high, and the uplink list below uses the same order so
            // index i names one channel pair; Convert.ToUInt16 throws OverflowException for any
            // value outside 0 to 65535.
            parameters.DownlinkChannels = new UInt16[] {
        System.Convert.ToUInt16(mid_dl_chan),
        System.Convert.ToUInt16(low_dl_chan),
        System.Convert.ToUInt16(high_dl_chan)};
            parameters.DownlinkPowerForConnection = -65;
            // This one-entry array starts at -85 but its only slot is overwritten under Cal
            // Settings with the band-specific value.
            parameters.DownlinkPowersForMeasurements = new Double[] {
        -85};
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
            parameters.SignalType = (global::ZendaZa.SignalType)8;
            parameters.SpecialSubframeConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[] {
        0};
            // The uplink bandwidth, modulation, expected-power and resource-block arrays each hold
            // exactly one entry, matching the single downlink level.
            parameters.UplinkBandwidths = new global::Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = (global::Pritatro.NexTestEquipment.TestSet.LteBandwidth)10;
            parameters.UplinkChannels = new UInt16[] {
        System.Convert.ToUInt16(mid_ul_chan),
        System.Convert.ToUInt16(low_ul_chan),
        System.Convert.ToUInt16(high_ul_chan)};
            parameters.UplinkDownlinkConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration)1;
            // Created with one zero-valued slot; the expected power of 23 is written into it under
            // Limits.
            parameters.UplinkExpectedPowers = new Double[1];
            parameters.UplinkModulations = new global::Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = (global::Pritatro.NexTestEquipment.TestSet.LteModulation)1;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.VfsConfigFile = "";

            //Cal Settings
            parameters.EnableCalibration = YesNoParameter.Yes;
            // The key is built from the Band value's ToString, so it follows the enum name of that
            // band; -85 is passed as the default.
            double Pwr  = GetDefault(device, parameters.Band.ToString()+"_DownlinkPowerForRxCalibration", -85);
            parameters.DownlinkPowersForMeasurements[0] = Pwr;

            //Limits
            parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23);
            // One uplink allocation of 50 resource blocks starting at index 0, with closed-loop
            // power control switched on for calibration.
            parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;

            // Four process-settings objects are built, but only TxPower and Rssi get high and low
            // limits; FreqError and Evm are configured further down.
            MeasureProcessing.MeasureProcessParameters TxPower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters FreqError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters Rssi = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters Evm = new MeasureProcessing.MeasureProcessParameters();

            TxPower.HighLimit = 40.0;
            TxPower.LowLimit = -70.0;
            TxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            TxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPower.ProcessName = "OPEN_LOOP_POWER";
            TxPower.ReadingsToMeetCriteria = 3;
            TxPower.Resolution = 0.1;
            // TxPower needs 3 averaged readings, steady within 0.3 and inside -70 to 40, within 5
            // seconds; the open-loop variant allows 0.4.
            TxPower.StabilityMaxDeltaAllowed = 0.3;
            TxPower.Timeout = 5.0;
            // Each process logs through the application logger's LogMessage delegate.
            TxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            Rssi.HighLimit = -10.0;
            Rssi.LowLimit = -110.0;
            Rssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec ;
            Rssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            Rssi.ProcessName = "RSSI";
            Rssi.ReadingsToMeetCriteria = 3;
            Rssi.Resolution = 0.1;
            Rssi.StabilityMaxDeltaAllowed = 1.0;
            Rssi.Timeout = 5.0;
            Rssi.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = TxPower;
            parameters.RssiMeasureProcess = Rssi;

            //Spec            
            TestSpec rssiSpec = new TestSpec();
            // AddLimits takes the upper limit first, as the open-loop file shows by passing GetUSL
            // before GetLSL, so RSSI passes between -73 and -67.
            rssiSpec.AddLimits(-67.00, -73.00);
            parameters.RssiSpec = new TestSpec[] {rssiSpec};

            TestSpec TxPowerSpec = new TestSpec();
            // Transmit power passes between 15 and 26, around the expected 23 set above.
            TxPowerSpec.AddLimits(26.00, (Double)15.00);
            parameters.TxPowerSpec = new TestSpec[] {TxPowerSpec};

            // Frequency error uses the Stable criterion with no high or low limit set and a 20
            // second timeout, averaging 3 readings at 0.001 resolution.
            FreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            FreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            FreqError.ProcessName = "FREQ_ERROR";
            FreqError.ReadingsToMeetCriteria = 3;
            FreqError.Resolution = 0.001;
            FreqError.StabilityMaxDeltaAllowed = 0.05;
            FreqError.Timeout = 20.0;
            FreqError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.FreqErrorMeasureProcess = FreqError;

            TestSpec FreqErrorSpec = new TestSpec();
            // Pass window is symmetric, from -0.1 to 0.1.
            FreqErrorSpec.AddLimits(0.100000, -0.100000);
            parameters.FreqErrorSpec = new TestSpec[] {FreqErrorSpec};

            Evm.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            Evm.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            Evm.ProcessName = "EVM";
            // EVM needs only 2 readings, which may differ by up to 3.0.
            Evm.ReadingsToMeetCriteria = 2;
            Evm.Resolution = 0.1;
            Evm.StabilityMaxDeltaAllowed = 3.0;
            Evm.Timeout = 20.0;
            Evm.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.EvmMeasureProcess = Evm;

            TestSpec EvmSpec = new TestSpec();
            // EVM passes from 0 up to 12.5.
            EvmSpec.AddLimits(12.50, 0);
            // The EVM spec array is created with one slot, which holds the EvmSpec object.
            parameters.EvmSpec = new TestSpec[1];

            // Only slot 0 is filled, since this test uses a single measurement level.
            parameters.EvmSpec[0] = EvmSpec;
        }
    }
}
