/*
 * Runs a WCDMA non-signaling RF test through a test set. It prepares cal factors, sets up the
 * signal generator and analyzer first for the connection and then for measurement, and collects
 * uplink readings until each requested measurement process is finished. It then checks the stored
 * results against named limits. All settings come from the WcdmaNonsignalingParameters held in bf,
 * which every method reads and the cal-factor helpers change through ChannelIndex.
 * EvaluateAndLogResults reads the MeasurementResults that MeasureUplinkQuality fills, so measuring
 * has to come before evaluation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using ZendaZa_WCDMA;
using testapplication;
using Moto;

namespace BriveDor
{
   /// <summary>
   /// WCDMA specialisation of Nonsignaling. Each measured quantity has its own MeasureProcess. The
   /// process takes readings one at a time and reports when it is done, whether the readings were
   /// unstable, and a final value.
   /// </summary>
   public class WcdmaNonsignaling : Nonsignaling
    
	{
        //
        // Class data
        //
        
        private string TAG
        {
            // Uses the runtime type, so a derived class logs under its own full name rather than
            // this one.
            get { return this.GetType().FullName; }
        }
        // Configurations
        protected WcdmaNonsignalingParameters bf;
        // Measurement process
        protected MeasureProcessing.MeasureProcess TxPowerMeasProcess;
        protected MeasureProcessing.MeasureProcess TxCurrentMeasProcess;
        protected MeasureProcessing.MeasureProcess FreqErrorMeasProcess;
        protected MeasureProcessing.MeasureProcess EvmMeasProcess;
        protected MeasureProcessing.MeasureProcess AclrPlus5MHzMeasProcess;
        protected MeasureProcessing.MeasureProcess AclrPlus10MHzMeasProcess;
        protected MeasureProcessing.MeasureProcess AclrMinus5MHzMeasProcess;
        protected MeasureProcessing.MeasureProcess AclrMinus10MHzMeasProcess;
        protected MeasureProcessing.MeasureProcess RssiMeasureProcess;
        // Measurement results
        protected Pritatro.NexTestEquipment.TestSet.WcdmaSignalQualityResults MeasurementResults;
        /// <summary>
        /// Starts as null and is public, so callers must check it before use.
        /// </summary>
        public double[] InnerLoopRelativePowerMeasurements = null;
        public double[] InnerLoopSlotPowerMeasurements { get; set; }
        //
        // Constructor(s)
        //
        public WcdmaNonsignaling(WcdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {

            // Access to configurations
            this.bf = inputParameters;

            // Create the measurement process
            TxPowerMeasProcess = new MeasureProcessing.MeasureProcess(bf.TxPowerMeasureProcess);
            FreqErrorMeasProcess = new MeasureProcessing.MeasureProcess(bf.FreqErrorMeasureProcess);
            EvmMeasProcess = new MeasureProcessing.MeasureProcess(bf.EvmMeasureProcess);
            // The four ACLR offsets share one parameter set, bf.AlcrMeasureProcess, but each gets
            // its own MeasureProcess instance. This lets each offset count its own readings and
            // finish on its own.
            AclrPlus5MHzMeasProcess = new MeasureProcessing.MeasureProcess(bf.AlcrMeasureProcess);
            AclrPlus10MHzMeasProcess = new MeasureProcessing.MeasureProcess(bf.AlcrMeasureProcess);
            AclrMinus5MHzMeasProcess = new MeasureProcessing.MeasureProcess(bf.AlcrMeasureProcess);
            AclrMinus10MHzMeasProcess = new MeasureProcessing.MeasureProcess(bf.AlcrMeasureProcess);
            RssiMeasureProcess = new MeasureProcessing.MeasureProcess(bf.RssiMeasureProcess);

            // Created once and reused: every MeasureUplinkQuality call overwrites its power,
            // frequency, EVM and ACLR fields.
            MeasurementResults = new Pritatro.NexTestEquipment.TestSet.WcdmaSignalQualityResults();
        }// WcdmaNonsignaling

        

        /// <summary>
        /// Gets the SFR/SGA cal strings for the configured band, then builds the ARB waveform name
        /// and programs the generator and the analyzer. Which path prepares the cal data depends on
        /// EnableCalibration first and EstablishConnection second.
        /// </summary>
        public override void SetupTestSetForConnection()
        {
            Moto.Log.Debug(TAG, "Start method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            Testapplication.Logger.LogMessage(logEquipName,
                                              "Connect",
                                              "Setting up test set for connection...",
                                              System.Diagnostics.TraceEventType.Information);

            // Variables
            string SFR = string.Empty;
            string SGA = string.Empty;
            SignalType signalType = SignalType.WCDMA;

            // Base waveform name, extended below. With power control On, UplinkPowerControl X and
            // chipset suffix Y it becomes "WCDMA_downlink_RMC12_2_CLP_X_Y". With it Off it becomes
            // "WCDMA_downlink_RMC12_2_OLP_Y".
            string loopback = "WCDMA_downlink_RMC12_2";
            // During calibration, default Tx/Rx losses are written for every channel before
            // connecting. The GetWCDMACalFactor lookup below then finds entries even before real
            // calibration values exist.
            if (bf.EnableCalibration == YesNoParameter.Yes)
            {
                double defaultTxCalLoss = rfTest.GetDefaultTxCalLoss(device, rfTest, signalType.ToString(), bf.Band.ToString(), true);
                double defaultRxCalLoss = rfTest.GetDefaultRxCalLoss(device, rfTest, signalType.ToString(), bf.Band.ToString(), true);
                Moto.Log.Info(TAG, "Calibration is Running, give default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalLoss + ",defaultRxCalFactor:" + defaultRxCalLoss);
                BuildInitCalFactorForCalibrationAndSaveToCalFile(strModel, defaultTxCalLoss, defaultRxCalLoss);
            }

            else if (bf.EstablishConnection == YesNoParameter.Yes)
            {
                Moto.Log.Info(TAG, "To Establish Connection, check any cal factor available, if not, use default value to set up Connection.");
                // This first lookup only checks whether a stored cal factor exists. An exception
                // is taken to mean there is none, and defaults are written instead.
                try
                {                    
                     rfCalTable.GetWCDMACalFactor(strModel, signalType.ToString(), bf.Band.ToString(), ref SFR, ref SGA);                    
                }
                catch (Exception)
                {                  
                    double defaultTxCalLoss = rfTest.GetDefaultTxCalLoss(device, rfTest, signalType.ToString(), bf.Band.ToString(), true);
                    double defaultRxCalLoss = rfTest.GetDefaultRxCalLoss(device, rfTest, signalType.ToString(), bf.Band.ToString(), true);
                    Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalLoss + ",defaultRxCalFactor:" + defaultRxCalLoss);
                    BuildInitCalFactorForCalibrationAndSaveToCalFile(strModel, defaultTxCalLoss, defaultRxCalLoss);
                }
                // Empties the ref strings the check may have filled, so the lookup below starts
                // from empty values.
                SFR = string.Empty;
                SGA = string.Empty;
            }
            // Runs on every path, including when neither flag is Yes. In that case it relies only
            // on factors already stored, and nothing here catches an exception it throws.
            rfCalTable.GetWCDMACalFactor(strModel, signalType.ToString(), bf.Band.ToString(), ref SFR, ref SGA);
            
            if (bf.UplinkPowerControlState == OnOffState.On)
                loopback = String.Format("{0}_CLP_{1}_{2}", loopback, bf.UplinkPowerControl, bf.ArbFileChipsetSuffix);
            else
                loopback = String.Format("{0}_OLP_{1}", loopback, bf.ArbFileChipsetSuffix);

            // Configure Generator
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(signalType.ToString());
            RfSignalGenerator.IRfSignalGeneratorSetWaveform(Modulation.ARB.ToString(), loopback);
            RfSignalGenerator.IRfSignalGeneratorSetBand(bf.Band.ToString(), SFR, SGA);
            RfSignalGenerator.IRfSignalGeneratorSetChannel((int)bf.DownlinkChannel);
            RfSignalGenerator.IRfSignalGeneratorSetPowerControlBits(PowerControlBitsPattern.UP.ToString()); //Alway UP with specified downlink power level.
            RfSignalGenerator.IRfSignalGeneratorSetPowerControlAlgorithm(bf.PowerControlAlgorithm.ToString(),
                                                                         bf.PowerControlStepSize.ToString());
            // Connection uses DownlinkPowerForConnection. SetupTestSetForMeasurement later
            // switches the level to DownlinkPowerForMeasurements.
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(bf.DownlinkPowerForConnection);
            RfSignalGenerator.IRfSignalGeneratorSetWcdmaCodeChannelLevels(bf.CpichLevel,
                                                                          bf.SchLevel,
                                                                          bf.DpchLevel,
                                                                          bf.PichLevel,
                                                                          bf.PccpchLevel,
                                                                          bf.SccpchLevel,
                                                                          (int)bf.DpchChannelCode);

            // Configure Analyzer
            RfSignalAnalyzer.IRfSignalAnalyzerSetSignalType(signalType.ToString());
            RfSignalAnalyzer.IRfSignalAnalyzerSetBand(bf.Band.ToString(), SFR, SGA);
            RfSignalAnalyzer.IRfSignalAnalyzerSetChannel((int)bf.UplinkChannel);
            RfSignalAnalyzer.IRfSignalAnalyzerSetExpectedPower(bf.ExpectedMobilePower);

            // EnableVfs No selects synchronous measurement coordination, and any other value
            // selects asynchronous.
            if (bf.EnableVfs == YesNoParameter.No)
            {
                RfSignalAnalyzer.IRfSignalAnalyzerSetMeasurementCoordination(MeasurementCoordinationType.Synchronous.ToString());
            }
            else
            {
                RfSignalAnalyzer.IRfSignalAnalyzerSetMeasurementCoordination(MeasurementCoordinationType.Asynchronous.ToString());
            }

            Testapplication.Logger.LogMessage(logEquipName,
                                              "Connect",
                                              "Set up test set for connection completed.",
                                              System.Diagnostics.TraceEventType.Stop);
        }// SetupTestSetForConnection

        /// <summary>
        /// Changes only what differs between connecting and measuring. The fixed UP power-control
        /// pattern becomes bf.UplinkPowerControl, the downlink level becomes the measurement level,
        /// and expected power is set again. Band, channel and waveform stay as the connection setup
        /// left them.
        /// </summary>
        public override void SetupTestSetForMeasurement()
        {
            // Modify the generator

            Testapplication.Logger.LogMessage(logEquipName,
                                              "",
                                              "Setting up test set for measurement...",
                                              System.Diagnostics.TraceEventType.Information);

            RfSignalGenerator.IRfSignalGeneratorSetPowerControlBits(bf.UplinkPowerControl.ToString());
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(bf.DownlinkPowerForMeasurements);

            // Modify the analyzer

            RfSignalAnalyzer.IRfSignalAnalyzerSetExpectedPower(bf.ExpectedMobilePower);

            Testapplication.Logger.LogMessage(logEquipName,
                                              "",
                                              "Set up test set for measurement completed.",
                                              System.Diagnostics.TraceEventType.Stop);
        }// SetupTestSetForMeasurement

        /// <summary>
        /// Reads uplink quality using a bitmask: 0x01 power, 0x02 frequency error, 0x04 EVM, 0x08
        /// ACLR. Each loop pass takes one sample and feeds it to the processes whose bits are still
        /// set. Each bit is cleared once its process is done, and the loop ends when the mask
        /// reaches zero. Frequency error, EVM and ACLR get readings only after the uplink power
        /// gate has opened.
        /// </summary>
        public override void MeasureUplinkQuality()
        {
            // Variables
            int uplinkMeasurementFlags = bf.UplinkMeasurementFlags;
            ZendaZa_WCDMA.WcdmaSignalQualityResults ssr = null;
            List<ZendaZa_WCDMA.WcdmaSignalQualityResults> ssrList = null;
            int maxSamplesNeeded = 0;
            bool mobilePowerIsValid = false;

            // Determine if we really need to measure power: I can save time!
            if ((bf.MeasureTxPower == YesNoParameter.No && uplinkMeasurementFlags == 0x01) ||
                (uplinkMeasurementFlags & 0x01) == 0x00)
            {
                mobilePowerIsValid = true;
                UplinkPowerIsValidEvent.Set();
            }// if

            // Configure the power measurement boundaries.
            if (bf.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec ||
                bf.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec)
            {
                if (bf.TxPowerSpec.Length > 1)
                {
                    MeasureProcessing.MeasureProcessParameters mpp = bf.TxPowerMeasureProcess;
                    mpp.LimitMeasCode = bf.TxPowerSpec[bf.LimitIndex].MeasCode;
                    mpp.HighLimit = bf.TxPowerSpec[bf.LimitIndex].HighLimit;
                    mpp.LowLimit = bf.TxPowerSpec[bf.LimitIndex].LowLimit;
                    TxPowerMeasProcess = new MeasureProcessing.MeasureProcess(mpp);
                }// if
            }// if

            // Clear the measurements
            TxPowerMeasProcess.ClearMeasurement();
            FreqErrorMeasProcess.ClearMeasurement();
            EvmMeasProcess.ClearMeasurement();
            AclrPlus5MHzMeasProcess.ClearMeasurement();
            AclrPlus10MHzMeasProcess.ClearMeasurement();
            AclrMinus5MHzMeasProcess.ClearMeasurement();
            AclrMinus10MHzMeasProcess.ClearMeasurement();

            // Initiate the measurements
            maxSamplesNeeded = 0;

            if (bf.MeasureEvm == YesNoParameter.Yes &&
                bf.EvmMeasureProcess.ReadingsToMeetCriteria > maxSamplesNeeded)
            {
                maxSamplesNeeded = bf.EvmMeasureProcess.ReadingsToMeetCriteria;
            }

            if (bf.MeasureFreqError == YesNoParameter.Yes &&
                bf.FreqErrorMeasureProcess.ReadingsToMeetCriteria > maxSamplesNeeded)
            {
                maxSamplesNeeded = bf.FreqErrorMeasureProcess.ReadingsToMeetCriteria;
            }

            if (maxSamplesNeeded == 0) // Only need power and/or ACLR
            {
                if (bf.MeasureTxPower == YesNoParameter.Yes &&
                    bf.TxPowerMeasureProcess.ReadingsToMeetCriteria > maxSamplesNeeded)
                {
                    maxSamplesNeeded = bf.TxPowerMeasureProcess.ReadingsToMeetCriteria;
                }

                if (bf.MeasureAclr == YesNoParameter.Yes &&
                    bf.AlcrMeasureProcess.ReadingsToMeetCriteria > maxSamplesNeeded)
                {
                    maxSamplesNeeded = bf.AlcrMeasureProcess.ReadingsToMeetCriteria;
                }
            }

            // initiate the measurements
            if (maxSamplesNeeded > 1)
            {
                RfSignalAnalyzer.MeasureWcdmaSignalQuality(MeasureAction.Initiate.ToString(),
                                                           uplinkMeasurementFlags,
                                                           maxSamplesNeeded);
                ssrList = RfSignalAnalyzer.MeasureWcdmaSignalQuality(MeasureAction.Fetch.ToString(),
                                                                   uplinkMeasurementFlags,
                                                                   maxSamplesNeeded);
            }

            // Counts every pass, including those served from the prefetched list. The counter
            // reaches 50 on the 50th pass and throws before any reading is taken, so at most 49
            // readings are processed. The power error code is used even when another measurement
            // is the one still running.
            int RetryNumberMax = 50;
            int RetryNumber = 0;
            // Fetch the measurements: do not measure more than needed.
            do
            {
                // Checking retry number
                RetryNumber++;
                if (RetryNumber >= RetryNumberMax)
                {
                    throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                                         "Power measurement is not valid after max retry", 
                                         TraceEventType.Error);
                }

                // Removes from the front so readings are processed in the order the analyzer
                // returned them. Once the list is empty, the else branch takes single readings.
                if (ssrList != null && ssrList.Count > 0)
                {
                    ssr = ssrList[0];
                    ssrList.RemoveAt(0);
                }
                else // Either we did not pre-measure or ssrList does not have enough results
                {
                    RfSignalAnalyzer.MeasureWcdmaSignalQuality(MeasureAction.Initiate.ToString(),
                                                               uplinkMeasurementFlags);
                    ssr = RfSignalAnalyzer.MeasureWcdmaSignalQuality(MeasureAction.Fetch.ToString(),
                                                                     uplinkMeasurementFlags);
                }

                // Determine if power complete 
                if ((uplinkMeasurementFlags & 0x01) == 0x01)
                {
                    TxPowerMeasProcess.ProcessNextReading(ssr.CarrierChannelPower);
                    if (mobilePowerIsValid == false)
                    {
                        if (ssr.CarrierChannelPower >= bf.TxPowerSpec[bf.UplinkPowerIndex].LowLimit &&
                            ssr.CarrierChannelPower <= bf.TxPowerSpec[bf.UplinkPowerIndex].HighLimit)
                        {
                            Testapplication.Logger.LogMessage(logEquipName,
                                                              "Measure",
                                                              String.Format("Uplink signal power is NOW valid to take other measurements.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", ssr.CarrierChannelPower, bf.TxPowerSpec[bf.UplinkPowerIndex].LowLimit, bf.TxPowerSpec[bf.UplinkPowerIndex].HighLimit),
                                                              TraceEventType.Information);
                            mobilePowerIsValid = true;
                            UplinkPowerIsValidEvent.Set();
                        }
                        else if (TxPowerMeasProcess.MeasurementDone) // Can't become valid so we can just give up here and release the hound.
                        {
                            Testapplication.Logger.LogMessage(logEquipName,
                                                              "Measure",
                                                              String.Format("Uplink signal power never became valid to take other measurements; taking other measurements now since power measurmeent process is complete.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", ssr.CarrierChannelPower, bf.TxPowerSpec[bf.UplinkPowerIndex].LowLimit, bf.TxPowerSpec[bf.UplinkPowerIndex].HighLimit),
                                                              TraceEventType.Warning);
                            mobilePowerIsValid = true;
                            UplinkPowerIsValidEvent.Set();
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName,
                                                              "Measure",
                                                              String.Format("Uplink signal power is NOT valid yet to take other measurements.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", ssr.CarrierChannelPower, bf.TxPowerSpec[bf.UplinkPowerIndex].LowLimit, bf.TxPowerSpec[bf.UplinkPowerIndex].HighLimit),
                                                              TraceEventType.Information);
                        }
                    }// if
                }// if


                // Samples taken before the gate opens are dropped for frequency error, EVM and
                // ACLR; they still count toward the retry limit.
                if (mobilePowerIsValid)
                {
                    if ((uplinkMeasurementFlags & 0x02) == 0x02)
                    {
                        FreqErrorMeasProcess.ProcessNextReading(ssr.FrequencyErrorInHz);
                    }
                    if ((uplinkMeasurementFlags & 0x04) == 0x04)
                    {
                        EvmMeasProcess.ProcessNextReading(ssr.RmsEvm);
                    }
                    // ACLR has only one bit for four processes, and that bit is cleared only when
                    // all four are done. The per-offset MeasurementDone checks stop an offset that
                    // has already finished from getting extra readings while the others continue.
                    // Index 0 is the 5 MHz channel and index 1 the 10 MHz channel.
                    if ((uplinkMeasurementFlags & 0x08) == 0x08)
                    {
                        if (!AclrPlus5MHzMeasProcess.MeasurementDone)
                            AclrPlus5MHzMeasProcess.ProcessNextReading(ssr.Aclr.AclrUpperUtraChannels[0]);
                        if (!AclrPlus10MHzMeasProcess.MeasurementDone)
                            AclrPlus10MHzMeasProcess.ProcessNextReading(ssr.Aclr.AclrUpperUtraChannels[1]);
                        if (!AclrMinus5MHzMeasProcess.MeasurementDone)
                            AclrMinus5MHzMeasProcess.ProcessNextReading(ssr.Aclr.AclrLowerUtraChannels[0]);
                        if (!AclrMinus10MHzMeasProcess.MeasurementDone)
                            AclrMinus10MHzMeasProcess.ProcessNextReading(ssr.Aclr.AclrLowerUtraChannels[1]);
                    }
                }// if

                // Determine to stop measurement process if all is done:
                if (TxPowerMeasProcess.MeasurementDone) uplinkMeasurementFlags &= ~(0x01);
                if (FreqErrorMeasProcess.MeasurementDone) uplinkMeasurementFlags &= ~(0x02);
                if (EvmMeasProcess.MeasurementDone) uplinkMeasurementFlags &= ~(0x04);
                if (AclrPlus5MHzMeasProcess.MeasurementDone &&
                    AclrPlus10MHzMeasProcess.MeasurementDone &&
                    AclrMinus5MHzMeasProcess.MeasurementDone &&
                    AclrMinus10MHzMeasProcess.MeasurementDone) uplinkMeasurementFlags &= ~(0x08);

            } while (uplinkMeasurementFlags != 0x00); // Stop measuring if everything we asked for has been measured.

            // Store the measurements
            MeasurementResults.CarrierChannelPower = TxPowerMeasProcess.FinalMeasurement;
            MeasurementResults.FrequencyErrorInHz = FreqErrorMeasProcess.FinalMeasurement;
            // Hz divided by UplinkFrequency. If UplinkFrequency is in MHz the result is in ppm;
            // for example, 100 Hz at 1950 gives about 0.0513.
            MeasurementResults.FrequencyErrorInPpm = MeasurementResults.FrequencyErrorInHz / bf.UplinkFrequency;
            MeasurementResults.RmsEvm = EvmMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr = new Pritatro.NexTestEquipment.TestSet.AclrResults(2,0); // we only measure 5 and 10 MHz.
            MeasurementResults.Aclr.AclrLowerUtraChannels[0] = AclrMinus5MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrLowerUtraChannels[1] = AclrMinus10MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrUpperUtraChannels[0] = AclrPlus5MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrUpperUtraChannels[1] = AclrPlus10MHzMeasProcess.FinalMeasurement;

            // Look for measurement unstable
            if (TxPowerMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                                                   "Power measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (FreqErrorMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.FrequencyErrorMeasurementIsUnstable,
                                                   "Frequency error measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (EvmMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.EvmMeasurementIsUnstable,
                                                   "EVM measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (AclrPlus5MHzMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.AclrPlus5MHzMeasurementUnstable,
                                                   "ACLR +5MHz measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (AclrPlus10MHzMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.AclrPlus10MHzMeasurementUnstable,
                                                   "ACLR +10MHz measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (AclrMinus5MHzMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.AclrMinus5MHzMeasurementUnstable,
                                                   "ACLR -5MHz measurement is unstable",
                                                   TraceEventType.Error);
            }
            if (AclrMinus10MHzMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.AclrMinus10MHzMeasurementUnstable,
                                                   "ACLR -10MHz measurement is unstable",
                                                   TraceEventType.Error);
            }            
            if (bf.MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                Testapplication.Logger.LogMessage(logEquipName,
                                                  "ILPC",
                                                  "Measuring WCDMA Inner Loop Power...",
                                                  TraceEventType.Information);
            }

        }// MeasureUplinkQuality

        /// <summary>
        /// Checks each enabled measurement with rfTest.CheckLimits against a named limit, keyed by
        /// band and channel. Any result that is not Passed overwrites overallStatus, so the last
        /// failing check decides the reported status. The method throws if the final status is not
        /// Passed.
        /// </summary>
        public override void EvaluateAndLogResults()
        {
            // Variables
            StepResult overallStatus = StepResult.Passed;
            StepResult limitCheckResult = StepResult.Unknown;
            var limitIndex = bf.LimitIndex;
            string wcdmaDeviceLimitType = String.Empty;
            string wcdmaLoopbackLimitType = String.Empty;

            // to get limit name
            if (bf.MeasureRssi == YesNoParameter.Yes)
            {
                // to limit rssi name by band.
                if (bf.DownlinkPowerForMeasurements == -90)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-90";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_11dBm";                    
                }
                else if (bf.DownlinkPowerForMeasurements == -80)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-80";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_1dBm";
                }
                else if (bf.DownlinkPowerForMeasurements == -70)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-70";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_-9dBm";                    
                }
                else if (bf.DownlinkPowerForMeasurements == -60)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-60";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_-19dBm";
                }
                else if (bf.DownlinkPowerForMeasurements == -50)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-50";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_-29dBm";
                }
                else if (bf.DownlinkPowerForMeasurements == -40)
                {
                    wcdmaDeviceLimitType = "WCDMA_RSSI_-40";
                    wcdmaLoopbackLimitType = "WCDMA_OPEN_LOOP_POWER_-39dBm";
                }
            }
            else
            {
                // Without RSSI, Tx power is checked against "WCP_MAX_POWER", and the device limit
                // name stays empty.
                wcdmaLoopbackLimitType = "WCP_MAX_POWER";
            }            

            // We now check limits with all configured measurement parameters.

            //WCDMA device
            if (bf.MeasureTxPower == YesNoParameter.Yes)
            {
                // Tx power is checked only when the process name equals the literal "TX_POWER"
                // that nameof yields for that enum member.
                if (bf.TxPowerMeasureProcess.ProcessName == nameof(MeasureProcessing.MeasureProcess.MeasureProcessNameType.TX_POWER))
                {
                    Moto.Log.Debug(nameof(EvaluateAndLogResults), "EvaluateAndLogResults for TX_POWER");

                    // Uplink quantities (power, frequency error, EVM, ACLR) are looked up by
                    // uplink channel. RSSI and BER below use the downlink channel.
                    limitCheckResult = rfTest.CheckLimits(device, wcdmaLoopbackLimitType, 
                    bf.Band.ToString(), bf.UplinkChannel.ToString(), MeasurementResults.CarrierChannelPower);
                    if (limitCheckResult != StepResult.Passed)
                        overallStatus = limitCheckResult;
                }

            }// if

            if (bf.MeasureFreqError == YesNoParameter.Yes)
            {
                limitCheckResult = rfTest.CheckLimits(device, "WWQ_FREQ_OFFSET", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.FrequencyErrorInHz);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;
            }// if

            if (bf.MeasureEvm == YesNoParameter.Yes)
            {
                limitCheckResult = rfTest.CheckLimits(device, "WWQ_EVM", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.RmsEvm);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;
            }// if

            if (bf.MeasureAclr == YesNoParameter.Yes)
            {
                //ACLR
                limitCheckResult = rfTest.CheckLimits(device, "WACLR_+10MHZ", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[1]);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;

                //ACLR
                limitCheckResult = rfTest.CheckLimits(device, "WACLR_+5MHZ", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[0]);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;

                //ACLR
                limitCheckResult = rfTest.CheckLimits(device, "WACLR_-5MHZ", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[0]);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;
                
                //ACLR
                limitCheckResult = rfTest.CheckLimits(device, "WACLR_-10MHZ", bf.Band.ToString(),
                bf.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[1]);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;                
            }// if
           
            //Loop back

            if (bf.MeasureRssi == YesNoParameter.Yes)
            {
                limitCheckResult = rfTest.CheckLimits(device, wcdmaDeviceLimitType, bf.Band.ToString(), bf.DownlinkChannel.ToString(), MeasurementResults.Rssi);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;
            }// if

            if (bf.MeasureBer == YesNoParameter.Yes)
            {
                limitCheckResult = rfTest.CheckLimits(device, "WCDMA_BER", bf.Band.ToString(), bf.DownlinkChannel.ToString(), MeasurementResults.Ber);
                if (limitCheckResult != StepResult.Passed)
                    overallStatus = limitCheckResult;
            }// if

            Moto.Log.Debug(nameof(EvaluateAndLogResults), "Limit check done for DL:" + bf.DownlinkChannel.ToString() + " UL:" + bf.UplinkChannel.ToString() + ",OverallStatus:" + overallStatus.ToString());

            // The exception message carries the final status, for example "Test overallStatus:"
            // followed by the last failing StepResult.
            if (overallStatus != StepResult.Passed)
            {
                string errorMsg = "Test overallStatus:" + overallStatus.ToString();
                throw new TestApplicationException(TestAppErrorCode.UnhandledExceptionError, errorMsg, TraceEventType.Error);
            }            
            return;
        }//EvaluateAndLogResults


        /// <summary>
        /// Writes default cal records for every channel index from 0 to TotalChannels−1. Each pass
        /// stores and logs a Downlink record "model,band,Downlink,channel,rx" and an Uplink record
        /// with the Tx value. Values use two decimals, so 1.5 is stored as "1.50".
        /// </summary>
        protected void BuildInitCalFactorForCalibrationAndSaveToCalFile(string model, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The loop moves bf.ChannelIndex and reads bf.DownlinkChannel and bf.UplinkChannel on
            // each pass. The caller's index is saved here and put back on the last line so the
            // shared parameters are left as they were found.
            var channelIndexBak = bf.ChannelIndex;
            bf.ChannelIndex = 0;
            while (bf.ChannelIndex < bf.TotalChannels)
            {
                Testapplication.Logger.LogMessage(logEquipName,
                                            "RF_CAL",
                                             model + "," + bf.Band.ToString() + ",Downlink," + bf.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor),
                                            TraceEventType.Information);

                rfCalTable.StoreCalFactor(model + "," + bf.Band.ToString() +
                                                 ",Downlink," + bf.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor));


                Testapplication.Logger.LogMessage(logEquipName,
                                            "RF_CAL",
                                            model + "," + bf.Band.ToString() + ",Uplink," + bf.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor),
                                            TraceEventType.Information);

                rfCalTable.StoreCalFactor(model + "," + bf.Band.ToString() +
                                                 ",Uplink," + bf.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
                bf.ChannelIndex = bf.ChannelIndex + 1;
            }
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            bf.ChannelIndex = channelIndexBak;
        }

        /// <summary>
        /// Builds comma-separated cal strings by appending to the SFR and SGA passed in. For each
        /// channel index, SFR gets an uplink and a downlink frequency; the ChannelToFrequency value
        /// is multiplied by 1E6. SGA then gets one copy of the Tx factor for each SFR field. Two
        /// channels starting from empty strings give four SFR fields and four SGA copies.
        /// bf.ChannelIndex is left at TotalChannels, not restored.
        /// </summary>
        protected void BuildDefaultWCDMACalFactor(SignalType signalType, RfBand rfBand, double defaultTxCalFactor, double defaultRxCalFactor, ref string SFR, ref string SGA)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            string bandStr = String.Empty;
            bf.ChannelIndex = 0;
            while (bf.ChannelIndex < bf.TotalChannels)
            {
                double uplinkFrequencyHz = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(signalType.ToString(),
                                                              rfBand.ToString(),
                                                              (int)bf.UplinkChannel,
                                                              RfDirection.Uplink,
                                                              out bandStr) * 1E6;

                double downlinkFrequencyHz = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(signalType.ToString(),
                                                              rfBand.ToString(),
                                                              (int)bf.DownlinkChannel,
                                                              RfDirection.Downlink,
                                                              out bandStr) * 1E6;
                // Trimming the outer commas before appending keeps the list free of empty fields
                // when the incoming SFR starts or ends with a comma.
                if (SFR.Length == 0)
                    SFR = uplinkFrequencyHz.ToString() + "," + downlinkFrequencyHz.ToString();
                else
                    SFR = SFR.Trim(Convert.ToChar(",")) + "," + uplinkFrequencyHz.ToString() + "," + downlinkFrequencyHz.ToString();

                bf.ChannelIndex = bf.ChannelIndex + 1;
            }

            // The field count includes any SFR entries that existed before this call, so SGA grows
            // to match the whole SFR list, not just the new entries.
            for (int i = 0; i < SFR.Split(Convert.ToChar(",")).Length; i++)
            {
                if (SGA.Length == 0)
                    SGA = defaultTxCalFactor.ToString();
                else
                    SGA = SGA.Trim(Convert.ToChar(",")) + "," + defaultTxCalFactor.ToString();
            }
            Moto.Log.Info(TAG, "Builded Default WCDMA Cal Factor, SFR:" + SFR + " SGA:" + SGA);
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// WCDMA as the active connection type counts as correctly connected. Any other active type
        /// counts as connected with the wrong technology when IsConnected is true, and as not
        /// connected otherwise.
        /// </summary>
        public override ConnectionState ConnectedState
        {
            get
            {
                if (ActiveConnectionType == ZendaZa.SignalType.WCDMA)
                {
                    return ConnectionState.ConnectedWithCorrectTechnology;
                }
                else
                    if (IsConnected)
                    return ConnectionState.ConnectedWithWrongTechnology;
                else
                    return ConnectionState.NotConnected;
            }
        }
    }// class
}// namespace
