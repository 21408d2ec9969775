/*
 * Runs an LTE transmitter quality test on band LTE_BC4 (FDD) channel by channel, measuring TX
 * power, ACLR, EVM, frequency error and spectrum flatness while BLER is off. TestRun fills one
 * shared QualcommLteNonsignalingParameters object through Lte_Set_Common_Parameters and then
 * Lte_Set_Unique_Parameters; the second call also loads the paired tx/rx channel lists. For each
 * pair it sets slot 0 of the channel arrays and executes a fresh QualcommLteNonsignaling, with up
 * to two attempts. Any pair that fails both attempts makes the step Failed, while later pairs
 * still run. Its control flow matches NonSigLteBc04_RxSensitivity_Test_ChByCh; the differences are
 * the enabled measurements, their process settings and limits, and a fixed -70.0 downlink
 * measurement power.
 */
using System;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Both setup methods are virtual, so a subclass can swap band, limits or measurement choices
    /// and still reuse TestRun's loop.
    /// </summary>
    public class NonSigLteBc04_TxQuality_Test_ChByCh : RfTest
    {
        /// <summary>
        /// One instance serves all channel attempts of a run; only index 0 of the channel arrays is
        /// rewritten between attempts.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        // These are test frequencies are set for each RAT type in the inherited test methods! See below.
        protected int[] txTestChannels;
        /// <summary>
        /// Read by the same index as txTestChannels, whose length alone sets the number of pairs
        /// tested.
        /// </summary>
        protected int[] rxTestChannels;
        /// <summary>
        /// Logs under the runtime type's full name, so a subclass shows up under its own name.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Returns Failed if any pair fails both attempts and Passed otherwise. Example: the first
        /// pair fails once and then passes, so its trsRet ends Passed and ttsRet stays Passed; if
        /// the second pair fails twice, ttsRet turns Failed and stays so.
        /// </summary>
        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            StepResult ttsRet = StepResult.Passed;
            StepResult trsRet = StepResult.Passed;
            // Recreated on each run. The common setup must run before the unique setup, because
            // the unique setup and the loop write index 0 of the one-element arrays the common
            // setup creates.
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
                // At most two attempts per pair; break follows a success, and continue follows a
                // caught failure.
                for (j = 0; j < 2; j++)
                {
                    try
                    {

                        // A channel value outside the ushort range makes Convert.ToUInt16 throw
                        // inside the try, so it is logged and counted as a failed attempt.
                        this.parameters.DownlinkChannels[0] = System.Convert.ToUInt16(rxTestChannels[i]);
                        this.parameters.UplinkChannels[0] = System.Convert.ToUInt16(txTestChannels[i]);

                        Log.Debug(TAG, string.Format("************************Test For Tx Channel {0},Rx Channel {1}************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));

                        // A new runner for each attempt, all sharing the same parameters object.
                        QualcommLteNonsignaling ltenonsig = new QualcommLteNonsignaling(parameters);

                        ltenonsig.SetCalTable(this.rfCalTable);
                        ltenonsig.SetTestSet(this.testSet);
                        ltenonsig.SetModel(device.Model);
                        ltenonsig.SetLog(Moto.Log);
                        ltenonsig.SetDevice(device);
                        ltenonsig.SetRfTest(this);

                        // The attempt passes when Execute returns and fails when it throws.
                        ltenonsig.Execute();

                        trsRet = StepResult.Passed;
                    }
                    catch (Exception e)
                    {
                        Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                        trsRet = StepResult.Failed;
                        // On the first attempt (j is 0) the log says a retry follows; on the
                        // second it reports the final failure.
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
                // Reflects only the last attempt; a Failed ttsRet is never set back to Passed.
                if (trsRet != StepResult.Passed)
                {
                    ttsRet = trsRet;
                }
            }


            return ttsRet;
        }

        /// <summary>
        /// Sets the shared link settings (single 10 MHz QPSK uplink carrier, 50 resource blocks,
        /// power control on) and enables the TX measurements, each with its measurement process and
        /// limits.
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
            // Overwrites the earlier 1, leaving 50 resource blocks as the value used.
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
            // BLER and RSSI are off here and ACLR, EVM, frequency error, spectrum flatness and TX
            // power are on, the reverse of the sensitivity variant's choices.
            this.parameters.MeasureAclr = YesNoParameter.Yes;
            this.parameters.MeasureBler = YesNoParameter.No;
            this.parameters.MeasureEvm = YesNoParameter.Yes;
            this.parameters.MeasureFreqError = YesNoParameter.Yes;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.Yes;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.Yes;

            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // TX power waits for three stable readings within 0.4 of each other, at 0.1 resolution
            // and with a 20.0 timeout, and returns their average.
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20.0;
            txPowerMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

            TestSpec item = new TestSpec();
            // Larger bound first: TX power must lie between 20.0 and 25.0, around the 23.0
            // expected uplink power set in the unique setup.
            item.AddLimits(25.0, 20.0);
            this.parameters.TxPowerSpec = new TestSpec[1];
            this.parameters.TxPowerSpec[0] = item;    
            MeasureProcessing.MeasureProcessParameters aclrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // ACLR uses ReadingCount with one reading and returns that last reading, so it applies
            // no stability check (maximum delta 0.0).
            aclrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0.0;
            aclrMeasureProcess.Timeout = 20.0;
            aclrMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.AlcrMeasureProcess = aclrMeasureProcess;


            item = new TestSpec();
            // All six ACLR specs share -100.0 as the lower bound; the upper bounds are -33.0 for
            // EUTRA1, -36.0 for UTRA1 and -39.0 for UTRA2, the same on the lower and upper sides.
            item.AddLimits(-33.0, -100.0);
            this.parameters.AclrLowerEutra1Spec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(-36.0, -100.0);
            this.parameters.AclrLowerUtra1Spec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(-39.0, -100.0);
            this.parameters.AclrLowerUtra2Spec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(-33.0, -100.0);
            this.parameters.AclrUpperEutra1Spec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(-36.0, -100.0);
            this.parameters.AclrUpperUtra1Spec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(-39.0, -100.0);
            this.parameters.AclrUpperUtra2Spec = new TestSpec[] { item };

            MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // EVM needs two stable readings within 3.0 of each other and returns their average,
            // with a 20.0 timeout.
            evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3.0;
            evmMeasureProcess.Timeout = 20.0;
            evmMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.EvmMeasureProcess = evmMeasureProcess;


            item = new TestSpec();
            // EVM must stay between 0.0 and 12.5.
            item.AddLimits(12.5, 0.0);
            this.parameters.EvmSpec = new TestSpec[] { item };

            item = new TestSpec();
            item.AddLimits(4.0, 0.0);
            // Spectrum flatness ripple is bounded by 4.0 for range 1 and 8.0 for range 2, and the
            // cross-range differences by 5.0 and 7.0.
            this.parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(5.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(599.0, 0.0);
            // The four subcarrier specs all use the same 599.0 and 0.0 pair.
            this.parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(599.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(8.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(7.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(599.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { item };
            item = new TestSpec();
            item.AddLimits(599.0, 0.0);
            this.parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { item };

            MeasureProcessing.MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            freqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcess.ReadingsToMeetCriteria = 2;
            // Frequency error uses a finer 0.001 resolution and a 0.05 stability delta, and
            // averages two stable readings.
            freqErrorMeasureProcess.Resolution = 0.001;
            freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcess.Timeout = 20.0;
            freqErrorMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;

            item = new TestSpec();
            // Frequency error must lie between -0.1 and 0.1.
            item.AddLimits(0.1, -0.1);
            this.parameters.FreqErrorSpec = new TestSpec[] { item };


        }

        /// <summary>
        /// Sets LTE_BC4 as FDD, 23.0 expected uplink power, a fixed -70.0 downlink measurement
        /// power instead of a GetDefault lookup, and the downlink waveform file. It writes only
        /// index 0 of arrays the common setup created.
        /// </summary>
        protected virtual void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            this.parameters.Band = RfBand.LTE_BC4;
            this.parameters.SignalType = SignalType.LTE_FDD;
            this.parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23.0);
            this.parameters.DownlinkPowersForMeasurements[0] = -70.0;


            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Loads the paired channel arrays through out parameters; TestRun's loop depends on
            // them, so this call must come before it.
            this.GetDefaultTxRxTestChannel(device, this.parameters.Band, out this.txTestChannels, out this.rxTestChannels);
        }
    }
}
