/*
 * Runs an LTE receiver sensitivity test on band LTE_BC4 (FDD) channel by channel, with BLER as the
 * only measurement switched on. TestRun builds one QualcommLteNonsignalingParameters object and
 * fills it through Lte_Set_Common_Parameters and then Lte_Set_Unique_Parameters; the second call
 * also loads the paired tx/rx channel lists. For each channel pair it writes the two channels into
 * slot 0 of the shared parameters. It then builds a fresh QualcommLteNonsignaling bound to the cal
 * table, test set, model, log and device, and executes it, with up to two attempts. A pair that
 * fails both attempts marks the whole step Failed, but the remaining pairs still run.
 */
using System;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Both setup methods are virtual, so a subclass can change band, limits or measurements and
    /// still reuse the channel loop in TestRun.
    /// </summary>
    public class NonSigLteBc04_RxSensitivity_Test_ChByCh : RfTest
    {
        /// <summary>
        /// Shared by every channel attempt; between attempts only index 0 of the uplink and
        /// downlink channel arrays changes.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        // These are test frequencies are set for each RAT type in the inherited test methods! See below.
        protected int[] txTestChannels;
        /// <summary>
        /// Paired by position with txTestChannels: TestRun reads rxTestChannels[i] next to
        /// txTestChannels[i], and the loop count comes from txTestChannels alone.
        /// </summary>
        protected int[] rxTestChannels;
        /// <summary>
        /// Uses the runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Returns Passed unless some pair failed on both attempts. Example with three pairs: the
        /// second fails once and then passes, so trsRet ends Passed; if the third then fails twice,
        /// ttsRet becomes Failed and is returned.
        /// </summary>
        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            StepResult ttsRet = StepResult.Passed;
            StepResult trsRet = StepResult.Passed;
            // A new object on each run keeps values from an earlier run out. The common setup must
            // come before the unique setup because it creates the one-element arrays that the
            // unique setup and the channel loop write into.
            parameters = new QualcommLteNonsignalingParameters();

            // Common Parameter must call at first.
            this.Lte_Set_Common_Parameters(device);
            //Set Unique Parameters other than common parameters during each RAT
            this.Lte_Set_Unique_Parameters(device, false);

            IRfSignalGenerator RfSignalGenerator = this.testSet as IRfSignalGenerator;
            RfSignalGenerator.IRfSignalGeneratorSetPrimaryRfPath("");  //restore the link IRfSignalGeneratorSetPrimaryRfPath
            for (int i = 0; i < this.txTestChannels.Length; i++)
            {
                int j = 0;
                // Two attempts at most: a success reaches the break after the try, while a caught
                // exception sets Failed and continues to the next attempt.
                for (j = 0; j < 2; j++)
                {
                    try
                    {

                        // Convert.ToUInt16 throws OverflowException for a channel outside 0 to
                        // 65535; this happens inside the try, so it counts as a failed attempt
                        // like any other exception.
                        this.parameters.DownlinkChannels[0] = System.Convert.ToUInt16(rxTestChannels[i]);
                        this.parameters.UplinkChannels[0] = System.Convert.ToUInt16(txTestChannels[i]);

                        Log.Debug(TAG, string.Format("************************Test For Tx Channel {0},Rx Channel {1}************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));

                        // Built again on each attempt, so a retry gets a fresh runner that still
                        // shares the same parameters object.
                        QualcommLteNonsignaling ltenonsig = new QualcommLteNonsignaling(parameters);

                        ltenonsig.SetCalTable(this.rfCalTable);
                        ltenonsig.SetTestSet(this.testSet);
                        ltenonsig.SetModel(device.Model);
                        ltenonsig.SetLog(Moto.Log);
                        ltenonsig.SetDevice(device);
                        ltenonsig.SetRfTest(this);

                        // Only an exception escaping Execute makes an attempt fail; a normal
                        // return counts as a pass.
                        ltenonsig.Execute();

                        trsRet = StepResult.Passed;
                    }
                    catch (Exception e)
                    {
                        Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                        trsRet = StepResult.Failed;
                        // j is 0 on the first attempt, so the first failure logs a retry and the
                        // second logs the final failure.
                        if (j < 1)
                        {
                            Log.Debug(TAG, string.Format("************************Test For Tx Channel {0},Rx Channel {1} fail, retry************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));
                        }
                        else
                        {
                            Log.Debug(TAG, string.Format("************************Test For Tx Channel {0},Rx Channel {1} retry 2 times still fail.************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));
                        }

                        continue;
                    }

                    break;
                }
                // Only the last attempt's outcome counts, and no later pass resets ttsRet once it
                // is Failed.
                if (trsRet != StepResult.Passed)
                {
                    ttsRet = trsRet;
                }
            }


            return ttsRet;
        }

        /// <summary>
        /// Sets the values every channel shares: one-element arrays for a single uplink carrier,
        /// connection setup and teardown, and BLER with its limit as the only enabled measurement.
        /// </summary>
        protected virtual void Lte_Set_Common_Parameters(IDevice device)
        {
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = 65535;
            this.parameters.CellId = 0;
            this.parameters.DownlinkChannels = new ushort[1];
            this.parameters.EnableVfs = YesNoParameter.No;
            this.parameters.EstablishConnection = YesNoParameter.Yes;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            this.parameters.TerminateConnection = YesNoParameter.Yes;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400.0;
            this.parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            this.parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            this.parameters.UplinkBandwidths = new LteBandwidth[1];
            this.parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            this.parameters.UplinkChannels = new ushort[1];
            this.parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            this.parameters.UplinkExpectedPowers = new double[1];
            this.parameters.UplinkModulations = new LteModulation[1];
            this.parameters.UplinkModulations[0] = LteModulation.QPSK;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            this.parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(1);
            this.parameters.VfsConfigFile = "";
            // Replaces the 1 written above, so the uplink uses 50 resource blocks from start index
            // 0.
            this.parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            this.parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkPowerControl = PowerControlBitsPattern.Equal1PCbitValueOtherBits0;
            this.parameters.PeMax = 30;
            this.parameters.DownlinkPowerForConnection = -65.0;
            this.parameters.DownlinkPowersForMeasurements = new double[1];
            this.parameters.EnableCalibration = YesNoParameter.No;

            // Can be changed as needed

            this.parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0.2");
            this.parameters.MeasureAclr = YesNoParameter.No;
            this.parameters.MeasureBler = YesNoParameter.Yes;
            this.parameters.MeasureEvm = YesNoParameter.No;
            this.parameters.MeasureFreqError = YesNoParameter.No;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.No;

            TestSpec spec = new TestSpec();


            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // Each AddLimits call in this class passes the larger bound first; here BLER is
            // bounded by 0.0 and 5.0.
            spec.AddLimits(5.0, 0.0);
            this.parameters.BlerSpec = new TestSpec[] { spec };

            rssiMeasureProcess.HighLimit = -10.0;
            rssiMeasureProcess.LowLimit = -110.0;
            // RSSI is set up with StableInSpec, three readings, a maximum delta of 1.0, 0.1
            // resolution and a 5.0 timeout, and returns the average of its readings.
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasureProcess.Timeout = 5.0;
            rssiMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.RssiMeasureProcess = rssiMeasureProcess;


            spec = new TestSpec();
            // Bounds RSSI between -73.0 and -67.0, again with the larger value first.
            spec.AddLimits(-67.0, -73.0);
            this.parameters.RssiSpec = new TestSpec[] { spec };



        }

        /// <summary>
        /// Sets the band-specific values: LTE_BC4 as FDD, 23.0 expected uplink power, the
        /// measurement downlink power from GetDefault and the downlink waveform file. It writes
        /// only index 0 of arrays that the common setup created.
        /// </summary>
        protected virtual void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            this.parameters.Band = RfBand.LTE_BC4;
            this.parameters.SignalType = SignalType.LTE_FDD;
            this.parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23.0);
            // The key is built from the enum member name. With this band it becomes
            // "LTE_LTE_BC4_DownlinkPowerForBerMeasurements", and it falls back to -94.0
            // when no default is configured.
            this.parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "LTE_" + this.parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0");


            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Fills both channel arrays through out parameters; the loop in TestRun reads them
            // afterwards, so this call must come before it.
            this.GetDefaultTxRxTestChannel(device, this.parameters.Band, out this.txTestChannels, out this.rxTestChannels);
        }
    }
}
