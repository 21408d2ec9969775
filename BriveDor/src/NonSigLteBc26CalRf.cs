/*
 * Sets up the band 26 calibration step, which measures TX power and RSSI on three channel pairs.
 * Six channel numbers are read from device settings, with defaults. A new parameter object then
 * replaces the inherited parameters field. Its flags and arrays are filled in, and a few array
 * entries and the power-control state are overwritten afterwards. Then a stable-average
 * measurement process and a pass limit are attached for each of TX power, RSSI, frequency error
 * and EVM.
 */
using System;
using ZendaZa;
using System.Threading;
using MotoCfc;
using System.Windows.Forms;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Calibration step for LTE band 26 that measures TX power and RSSI on all three channel pairs.
    /// </summary>
    public class NonSigLteBc26CalRf : NonSigLteBc04CalRf
    {
        /// <summary>
        /// Overrides the base class's parameter setup and builds the whole parameter set for this
        /// band from scratch on each call.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each uplink default is its downlink default plus 18000, for example 8740 becomes
            // 26740. The downlink defaults step by 125: 8740, 8865, 8990.
            int lowChannelDownlink = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            int lowChannelUplink = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);
            int midChannelDownlink = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int midChannelUplink = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);
            int highChannelDownlink = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int highChannelUplink = GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);

            // Because the object is new, any property not assigned below keeps the value a fresh
            // object starts with, not a value from an earlier step.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE; 
            parameters.CaSccDownlinkChannel = 65535; 
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are listed low, mid, high, which is the reverse of the band 20 sensitivity
            // step. The uplink array follows the same order.
            parameters.DownlinkChannels = new ushort[3] {
                System.Convert.ToUInt16(lowChannelDownlink),
                System.Convert.ToUInt16(midChannelDownlink),
                System.Convert.ToUInt16(highChannelDownlink)};
            parameters.DownlinkPowerForConnection = -65;
            // The single -70 entry is the downlink level for every channel pair. The RSSI limits
            // further down are built around this level.
            parameters.DownlinkPowersForMeasurements = new double[1] { -70};
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // With RSSI measurement on, the RSSI process and RssiSpec attached below decide this
            // result.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            // Only RSSI and TX power are measured. The frequency error and EVM processes below are
            // attached but not turned on.
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // One start index, one bandwidth, one modulation and one resource-block count serve
            // all three channel pairs.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[1] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[3] {
                System.Convert.ToUInt16(lowChannelUplink),
                System.Convert.ToUInt16(midChannelUplink),
                System.Convert.ToUInt16(highChannelUplink)};
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The values set here for expected power (20.5) and power control (Off) are replaced a
            // few lines further down.
            parameters.UplinkExpectedPowers = new double[1] { System.Convert.ToDouble(20.5)};
            parameters.UplinkModulations = new LteModulation[1] { LteModulation.QPSK };
            // Power control starts Off here and is switched On by the later assignment, so the
            // step runs with it On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;
            
            // These assignments run after the initial values and take effect: expected power
            // becomes 23 and power control is turned on. Any edit to the earlier values has no
            // effect unless these lines change too.
            parameters.DownlinkPowersForMeasurements[0] = -70;
            // These indexed writes reuse the one-element arrays created above. Shrinking any of
            // those arrays to zero length would make the writes throw.
            parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;
            
            //Measurement processing
            MeasureProcessing.MeasureProcessParameters psWrapperTXpower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperRSSI = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperFreqError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperEVM = new MeasureProcessing.MeasureProcessParameters();

            //Measurement processing parameters
            psWrapperTXpower.HighLimit = 40;
            psWrapperTXpower.LowLimit = -70;
            psWrapperTXpower.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            psWrapperTXpower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperTXpower.ProcessName = "OPEN_LOOP_POWER";
            psWrapperTXpower.ReadingsToMeetCriteria = 3;
            psWrapperTXpower.Resolution = 0.1;
            // Three TX power readings must fall within 0.3 of each other before the 5 second
            // timeout.
            psWrapperTXpower.StabilityMaxDeltaAllowed = 0.3;
            psWrapperTXpower.Timeout = 5;
            psWrapperTXpower.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            // RSSI readings outside -110 to -10 are not counted. Three counted readings must agree
            // within 1 before the 5 second timeout, and their average is returned.
            psWrapperRSSI.HighLimit = -10;
            psWrapperRSSI.LowLimit = -110;
            psWrapperRSSI.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            psWrapperRSSI.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperRSSI.ProcessName = "RSSI";
            psWrapperRSSI.ReadingsToMeetCriteria = 3;
            psWrapperRSSI.Resolution = 0.1;
            psWrapperRSSI.StabilityMaxDeltaAllowed = 1;
            psWrapperRSSI.Timeout = 5;
            psWrapperRSSI.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            // Both processes are fully configured before they are attached, and each carries its
            // own logging handler.
            parameters.TxPowerMeasureProcess = psWrapperTXpower;
            parameters.RssiMeasureProcess = psWrapperRSSI;

            TestSpec powerrssilim = new TestSpec();
            // RSSI passes from -73 to -67, about ±3 around the -70 downlink level set above.
            powerrssilim.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = powerrssilim;

            TestSpec powerlim = new TestSpec();
            // High limit first: TX power passes from 15 to 26, which brackets the expected uplink
            // power of 23.
            powerlim.AddLimits(26, 15);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = powerlim;

            // Frequency error needs three readings within 0.05 of each other and gives up after a
            // timeout of 20, returning the average.
            psWrapperFreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            psWrapperFreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperFreqError.ProcessName = "FREQ_ERROR";
            psWrapperFreqError.ReadingsToMeetCriteria = 3;
            // Frequency error uses a finer resolution of 0.001 because its limits are only ±0.1.
            psWrapperFreqError.Resolution = 0.001;
            psWrapperFreqError.StabilityMaxDeltaAllowed = 0.05;
            psWrapperFreqError.Timeout = 20;
            psWrapperFreqError.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = psWrapperFreqError;

            TestSpec freqerrlim = new TestSpec();
            // Frequency error passes from -0.1 to 0.1.
            freqerrlim.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqerrlim;

            // EVM averages two readings that lie within 3 of each other and has a timeout of 20.
            psWrapperEVM.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            psWrapperEVM.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperEVM.ProcessName = "EVM";
            psWrapperEVM.ReadingsToMeetCriteria = 2;
            psWrapperEVM.Resolution = 0.1;
            psWrapperEVM.StabilityMaxDeltaAllowed = 3;
            psWrapperEVM.Timeout = 20;
            psWrapperEVM.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = psWrapperEVM;

            TestSpec evmlim = new TestSpec();
            // EVM passes from 0 to 12.5, with the high limit given first as in every AddLimits
            // call here.
            evmlim.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmlim;
        }
    }
}
