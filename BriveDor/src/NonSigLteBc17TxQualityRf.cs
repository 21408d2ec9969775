/*
 * Builds the fixed test setup for a non-signaling LTE band 17 transmit-quality run by overriding a
 * parameter hook inherited from the band 4 mid-channel class. The override fills a new
 * QualcommLteNonsignalingParameters object held in the inherited parameters field. It sets the
 * band and channels, the connection and measurement switches, and one uplink configuration. It
 * then adds a measure process and pass limits for each of TX power, ACLR, EVM and frequency error.
 * Only the downlink and uplink channels can vary, since they are read through GetDefault; every
 * other value is a literal.
 */
using System;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Inherits everything from NonSigLteBc04TxQualityMidRf except Lte_Set_Parameters, so the band
    /// 17 variant differs from its parent only in the parameter set built below.
    /// </summary>
    public class NonSigLteBc17TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// Replaces the parameters field with a freshly built object on each call, so nothing set
        /// earlier on that field survives; the device argument is used only for the two channel
        /// lookups.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // GetDefault is given a band-specific key and a fallback channel, 5790 for downlink
            // and 23790 for uplink; the int it returns is later narrowed to ushort.
            int dlChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int ulChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new BriveDor.QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException when the channel is below 0 or above
            // 65535, so an out-of-range stored value fails here, before the parameters are
            // complete.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(dlChan) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            // Connection establishment and termination are both off, and of the measurement
            // switches only TX power, ACLR, EVM and frequency error are Yes; those four are the
            // ones given a measure process and specs further down.
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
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
            // Each uplink array has exactly one entry, describing a single uplink point: channel
            // ulChan, 10 MHz bandwidth, QPSK, 50 active resource blocks starting at index 0, and
            // an expected power of 23.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(ulChan) };
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // One measure process is created for each enabled measurement; each is filled,
            // attached to parameters, and followed by its limits.
            MeasureProcessing.MeasureProcessParameters measTx = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measAclr = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measEvm = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measFreqError = new MeasureProcessing.MeasureProcessParameters();

            // TX power uses the Stable criterion with 3 readings, a maximum delta of 0.4 and a
            // resolution of 0.1, returns the average, and has a timeout of 20.
            measTx.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measTx.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measTx.ProcessName = "TX_POWER";
            measTx.ReadingsToMeetCriteria = 3;
            measTx.Resolution = .1;
            measTx.StabilityMaxDeltaAllowed = .4;
            measTx.Timeout = 20;
            // All four processes log through the same delegate,
            // testapplication.Testapplication.Logger.LogMessage.
            measTx.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = measTx;
            TestSpec txPowerSpec = new TestSpec();
            // In every AddLimits call in this method the first value is the larger of the two;
            // here 25 and 20 bracket the expected power of 23 set on the uplink.
            txPowerSpec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };

            // ACLR uses ReadingCount with a single reading and returns LastOne, with a stability
            // delta of 0, unlike the Stable criterion used by the other three processes.
            measAclr.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            measAclr.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            measAclr.ProcessName = "ACLR";
            measAclr.ReadingsToMeetCriteria = 1;
            measAclr.Resolution = .1;
            measAclr.StabilityMaxDeltaAllowed = 0;
            measAclr.Timeout = 20;
            measAclr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = measAclr;
            // The six ACLR specs cover the lower and upper sides for EUTRA1, UTRA1 and UTRA2,
            // using -33, -36 and -39 against a common -100. The lower and upper sides get
            // identical values.
            TestSpec aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1] { aclrSpec };
            // A new TestSpec is created before each assignment, so each of the six arrays holds
            // its own object rather than all pointing to one.
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1] { aclrSpec };

            // EVM uses the Stable criterion with 2 readings and a much wider allowed delta of 3,
            // averaged; its spec spans 12.5 down to 0.
            measEvm.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measEvm.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measEvm.ProcessName = "EVM";
            measEvm.ReadingsToMeetCriteria = 2;
            measEvm.Resolution = .1;
            measEvm.StabilityMaxDeltaAllowed = 3;
            measEvm.Timeout = 20;
            measEvm.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = measEvm;
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1] { evmSpec };
            parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };
            // The flatness ripple limits are 4 for range 1 and 8 for range 2. The cross-range
            // difference limits are 5 and 7. Each max and min power subcarrier entry gets 599. The
            // other limit is 0 in all of them.
            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4, 0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1RippleSpec };
            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec };
            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec };
            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec };
            TestSpec evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8, 0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2RippleSpec };
            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec };
            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec };
            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec };
            // Frequency error uses the finest resolution in this method, 0.001, with 2 readings
            // that must fall within 0.05, averaged; its spec is symmetric, 0.1 down to -0.1.
            measFreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measFreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measFreqError.ProcessName = "FREQ_ERROR";
            measFreqError.ReadingsToMeetCriteria = 2;
            measFreqError.Resolution = .001;
            measFreqError.StabilityMaxDeltaAllowed = .05;
            measFreqError.Timeout = 20;
            measFreqError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = measFreqError;
            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(.1, -.1);
            parameters.FreqErrorSpec = new TestSpec[1] { freqErrorSpec };
        }
    }
}
