/*
 * Runs LTE transmit/receive calibration channel by channel without a call connection. TestRun
 * builds one shared QualcommLteNonsignalingParameters and fills the settings common to every band.
 * It then lets the band-specific Lte_Set_Unique_Parameters set band, signal type, ARB file and the
 * tx/rx channel lists. For each channel pair it rewrites the single uplink and downlink channel
 * slot and runs a fresh QualcommLteNonsignalingCal_V2, giving each pair up to two attempts. A pair
 * that fails both attempts marks the whole step failed, while the loop carries on with the
 * remaining pairs. The base class covers band 4; each subclass overrides only the unique-parameter
 * method.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Calc;
using Testapplication = testapplication.Testapplication;
namespace BriveDor
{
    /// <summary>
    /// Both setup methods are virtual and write into the protected parameters field, so a subclass
    /// can replace either one; TestRun always calls the common one before the unique one.
    /// </summary>
    public class NonSigLteBc04_TxRx_Cal_ChByCh : RfTest
    {
        /// <summary>
        /// Created anew at the start of each TestRun and shared by the setup methods and the
        /// channel loop; every channel reuses this same object, with only index 0 of the channel
        /// arrays changed.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;
        /// <summary>
        /// Filled by GetDefaultTxRxTestChannel inside Lte_Set_Unique_Parameters and read pairwise
        /// by index: tx entry i goes with rx entry i.
        /// </summary>
        protected int[] txTestChannels, rxTestChannels;
        
        /// <summary>
        /// Uses the runtime type's full name, so runs of a subclass log under that subclass's name.
        /// </summary>
        protected string TAG => this.GetType().FullName;
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Starts as Passed and only ever moves to Failed; with an empty tx channel list the
            // loop does nothing and Passed is returned.
            StepResult OverallStepResult = StepResult.Passed;
            StepResult SingleStepResult = StepResult.Passed;
            parameters = new QualcommLteNonsignalingParameters();
            // Order matters: common setup allocates the one-element UplinkExpectedPowers,
            // UplinkChannels and DownlinkChannels arrays that the unique setup and the loop write
            // into.
            Lte_Set_Common_Parameters(device);
            Lte_Set_Unique_Parameters(device, true);
            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");
            // Iterates over txTestChannels and reads rxTestChannels at the same index; if the rx
            // list is shorter, the IndexOutOfRangeException is raised inside the try and handled
            // like a failed attempt.
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                int retry = 0;
                retry = 0;
                // Two attempts per pair. For example, attempt with retry 0 throws, logs "retry"
                // and retry becomes 1; attempt with retry 1 throws, logs "still fail", retry
                // becomes 2 and the loop exits with SingleStepResult Failed. A pass breaks out at
                // once.
                while (retry < 2)
                {
                    try
                    {
                        parameters.DownlinkChannels[0] = Convert.ToUInt16(rxTestChannels[i]);
                        parameters.UplinkChannels[0] = Convert.ToUInt16(txTestChannels[i]);
                        Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.UplinkChannels[0]},Rx Channel {parameters.DownlinkChannels[0]}************************");
                        // A new task object is built for every attempt, so no task state carries
                        // over between attempts or channels; only the shared parameters object
                        // does.
                        QualcommLteNonsignalingCal_V2 lteNonSignalingTaskBase = new QualcommLteNonsignalingCal_V2(parameters);
                        lteNonSignalingTaskBase.SetCalTable(rfCalTable);
                        lteNonSignalingTaskBase.SetTestSet(testSet);
                        lteNonSignalingTaskBase.SetModel(device.Model);
                        lteNonSignalingTaskBase.SetLog(Moto.Log);
                        lteNonSignalingTaskBase.SetDevice(device);
                        lteNonSignalingTaskBase.SetRfTest(this);
                        lteNonSignalingTaskBase.Execute();
                        SingleStepResult = StepResult.Passed;
                    }
                    catch (Exception err)
                    {
                        // Each exception is logged with its stack trace and turned into a Failed
                        // attempt instead of propagating.
                        Moto.Log.Error(TAG, err.Message + Environment.NewLine + err.StackTrace);
                        SingleStepResult = StepResult.Failed;
                        if (retry < 1)
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.UplinkChannels[0]},Rx Channel {parameters.DownlinkChannels[0]} fail, retry************************");
                        }
                        else
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.UplinkChannels[0]},Rx Channel {parameters.DownlinkChannels[0]} retry 2 times still fail.************************");
                        }
                    }
                    if (SingleStepResult == StepResult.Passed)
                    {
                        break;
                    }
                    retry++;
                }
                // A later passing pair does not reset the overall result back to Passed.
                if (SingleStepResult != StepResult.Passed)
                {
                    OverallStepResult = SingleStepResult;
                }
            }
            return OverallStepResult;
        }
        /// <summary>
        /// Sets what all bands share: one 10 MHz QPSK uplink carrier, one downlink measurement
        /// level of -70, calibration on, and only RSSI and TX power measured. The TDD subframe and
        /// uplink/downlink configurations are set here for every band, FDD ones included.
        /// </summary>
        protected virtual void Lte_Set_Common_Parameters(IDevice device)
        {
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = (Pritatro.NexTestEquipment.TestSet.RfBand)65535;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            // One-element arrays for a single carrier; TestRun overwrites index 0 of
            // DownlinkChannels and UplinkChannels for every channel pair.
            parameters.DownlinkChannels = new System.UInt16[1];
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = BriveDor.TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new System.UInt16[1];
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Allocated with its single slot at 0.0; each Lte_Set_Unique_Parameters stores the
            // expected uplink power there.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] =Convert.ToInt32(1);
            parameters.VfsConfigFile = "";
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.Abort;
            // Replaces the 1 stored above, so 50 resource blocks starting at index 0 is the
            // setting that stays.
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new System.Double[1];
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.PeMax = 30;
            parameters.EnableCalibration = YesNoParameter.Yes;
            // The extra wait falls back to "1.7" when the key has no configured value.
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.7");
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
            MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters RssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // TX power uses Stable and no HighLimit/LowLimit; it needs 3 readings agreeing within
            // 0.4 and allows a timeout of 20, against 5 for RSSI.
            TxPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            TxPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPowerMeasureProcess.ProcessName = "TX_POWER";
            TxPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            TxPowerMeasureProcess.Resolution = 0.1;
            TxPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            TxPowerMeasureProcess.Timeout = 20;
            TxPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = TxPowerMeasureProcess;
            TestSpec TxPowerSpec1 = new TestSpec();
            // Upper 30, lower -50, taking the upper limit first as AddLimits expects; this window
            // contains the expected uplink power of 23 set per band.
            TxPowerSpec1.AddLimits(30.0, -50.0);
            parameters.TxPowerSpec = new TestSpec[1] { TxPowerSpec1 };
            // RSSI uses StableInSpec with readings bounded to -110..-10 and needs 3 readings
            // agreeing within 1.
            RssiMeasureProcess.HighLimit = -10;
            RssiMeasureProcess.LowLimit = -110;
            RssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            RssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            RssiMeasureProcess.ProcessName = "RSSI";
            RssiMeasureProcess.ReadingsToMeetCriteria = 3;
            RssiMeasureProcess.Resolution = 0.1;
            RssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            RssiMeasureProcess.Timeout = 5;
            RssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = RssiMeasureProcess;
            TestSpec RssiSpec1 = new TestSpec();
            // Upper -67, lower -73: a window of 3 on each side of the -70 measurement level set
            // above. For example, a reading of -71.2 lies inside it and -73.5 lies outside.
            RssiSpec1.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1] { RssiSpec1 };
        }
        /// <summary>
        /// Band-specific hook; this version is band 4 with FDD signalling. It writes
        /// UplinkExpectedPowers[0], so common setup must already have run, and it must assign both
        /// channel arrays because TestRun loops over them.
        /// </summary>
        protected virtual void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC4;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channel lists are looked up for the band chosen above, so Band must be assigned
            // before this call.
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }

    /// <summary>
    /// Each subclass below repeats the base's unique setup with a different band; common
    /// parameters, the retry loop and result handling stay as in the base. This one is band 13,
    /// FDD.
    /// </summary>
    public class NonSigLteBc13_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC13;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 1, FDD, with the same expected power and downlink file as band 4.
    /// </summary>
    public class NonSigLteBc01_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC1;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 2, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc02_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC2;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 3, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc03_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 5, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc05_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC5;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 7, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc07_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC7;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 8, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc08_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC8;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 17, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc17_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 20, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc20_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC20;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 26, FDD, otherwise identical to band 4.
    /// </summary>
    public class NonSigLteBc26_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC26;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 38 switches SignalType to LTE_TDD and uses the TDD downlink ARB file; its TDD subframe
    /// and uplink/downlink configurations come from common setup.
    /// </summary>
    public class NonSigLteBc38_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC38;
            parameters.SignalType = ZendaZa.SignalType.LTE_TDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
    /// <summary>
    /// Band 39 uses the same TDD signalling and downlink file as band 38; only the band differs.
    /// </summary>
    public class NonSigLteBc39_TxRx_Cal_ChByCh : NonSigLteBc04_TxRx_Cal_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC39;
            parameters.SignalType = ZendaZa.SignalType.LTE_TDD;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }

}
