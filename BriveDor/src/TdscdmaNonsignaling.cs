/*
 * Drives a TD-SCDMA nonsignaling test through a signal generator and an analyzer. It seeds or
 * loads per-band cal factors, configures both instruments for the downlink and uplink, collects
 * uplink readings and checks results against named limits. MeasureUplinkQuality feeds each reading
 * into one MeasureProcess per quantity, and those processes decide when enough readings were taken
 * and whether they were stable. Their final values go into MeasurementResults, which
 * EvaluateAndLogResults reads, so evaluation must follow measurement. Measurement setup overrides
 * the power-control bits and output power chosen by connection setup, so it must come after it.
 * The parameters object is shared state whose ChannelIndex is stepped temporarily while default
 * cal factors are written for every channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using testapplication;

using MeasureProcessing;


namespace BriveDor
{
    public class TdscdmaNonsignaling : Nonsignaling
    {
        /// <summary>
        /// This is the same object the base constructor received, kept under its TD-SCDMA parameter
        /// type. Its ChannelIndex is changed and then restored by the cal-factor seeding below.
        /// </summary>
        protected TdscdmaNonsignalingParameters be;

        // The technology the cal factors, generator and analyzer are set up for.
        protected SignalType BaseSignalType { get { return SignalType.TD_SCDMA; } }

        /// <summary>
        /// There is one MeasureProcess per uplink quantity. Each keeps its own readings and its
        /// done and unstable state until its next ClearMeasurement.
        /// </summary>
        protected MeasureProcess TxPowerMeasProcess;
        protected MeasureProcess TxCurrentMeasProcess;
        protected MeasureProcess FrequencyErrorMeasProcess;
        protected MeasureProcess EvmMeasProcess;
        protected MeasureProcess IqImbalanceMeasProcess;
        protected MeasureProcess IqOriginOffsetMeasProcess;
        protected MeasureProcess PhaseErrorMeasProcess;
        protected MeasureProcess CodeDomainPowerMeasProcess;
        /// <summary>
        /// The four ACLR offsets share one parameter set but are separate objects, so each offset
        /// finishes, and is judged unstable, on its own.
        /// </summary>
        protected MeasureProcess AclrPlus1p6MHzMeasProcess;
        protected MeasureProcess AclrPlus3p2MHzMeasProcess;
        protected MeasureProcess AclrMinus1p6MHzMeasProcess;
        protected MeasureProcess AclrMinus3p2MHzMeasProcess;
        protected MeasureProcess RssiMeasureProcess;
        
        /// <summary>
        /// Uses the runtime type's full name, so derived classes log under their own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        #region public methods / props

        /// <summary>
        /// These are not assigned in this class, but EvaluateAndLogResults reads them for the BER
        /// and RSSI checks. They must therefore be filled before evaluation whenever those checks
        /// are enabled.
        /// </summary>
        public double BerFinalReading { get; protected set; }
        public double RssiFinalReading { get; protected set; }

        /// <summary>
        /// This stays null until a reading is taken with the WAVEFORM flag while power is valid.
        /// After that it holds the latest such raw reading.
        /// </summary>
        public ZendaZa_WCDMA.TdscdmaSignalQualityResults PowerVsTimeResults { get; protected set; }

        /// <summary>
        /// Holds each uplink quantity's final processed value, not a raw reading. It is created
        /// once here and overwritten field by field on every measurement run.
        /// </summary>
        public ZendaZa_WCDMA.TdscdmaSignalQualityResults MeasurementResults { get; protected set; }

        #endregion

        public TdscdmaNonsignaling(TdscdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            be = inputParameters;
            TxPowerMeasProcess = new MeasureProcess(be.TxPowerMeasureProcess);
            TxCurrentMeasProcess = new MeasureProcess(be.TxCurrentMeasureProcess);
            FrequencyErrorMeasProcess = new MeasureProcess(be.FreqErrorMeasureProcess);
            EvmMeasProcess = new MeasureProcess(be.EvmMeasureProcess);
            IqImbalanceMeasProcess = new MeasureProcess(be.IqImbalanceMeasureProcess);
            IqOriginOffsetMeasProcess = new MeasureProcess(be.IqOriginOffsetMeasureProcess);
            PhaseErrorMeasProcess = new MeasureProcess(be.PhaseErrorMeasureProcess);
            CodeDomainPowerMeasProcess = new MeasureProcess(be.CodeDomainPowerMeasureProcess);
            AclrPlus1p6MHzMeasProcess = new MeasureProcess(be.AlcrMeasureProcess);
            AclrPlus3p2MHzMeasProcess = new MeasureProcess(be.AlcrMeasureProcess);
            AclrMinus1p6MHzMeasProcess = new MeasureProcess(be.AlcrMeasureProcess);
            AclrMinus3p2MHzMeasProcess = new MeasureProcess(be.AlcrMeasureProcess);
            RssiMeasureProcess = new MeasureProcess(be.RssiMeasureProcess);
            PowerVsTimeResults = null;
            
            MeasurementResults = new ZendaZa_WCDMA.TdscdmaSignalQualityResults();
        }

        /// <summary>
        /// Makes sure a cal factor exists for the band and reads it back. When a connection or any
        /// link measurement is wanted, it programs the generator for the downlink and the analyzer
        /// for the uplink with that factor.
        /// </summary>
        public override void SetupTestSetForConnection()
        {
            string rfCalFactorRx = string.Empty;
            string rfCalFactorTx = string.Empty;

            // With calibration enabled, the defaults are stored for every channel of the band
            // before the read below, whatever factors existed before.
            if (be.EnableCalibration == YesNoParameter.Yes)
            {
                //for calibration, there is no cal factor available, setting up connection would fail, so provide an default value
                double defaultTxCalFactor = -30.0;
                double defaultRxCalFactor = -30.0;
                Moto.Log.Info(TAG, "Calibration is Running, give default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCalibrationAndSaveToCalFile(strModel, defaultTxCalFactor, defaultRxCalFactor);
            }
            else if (be.EstablishConnection == YesNoParameter.Yes)
            {
                //try to set up connection
                Moto.Log.Info(TAG, "To Establish Connection, check any cal factor available, if not, use default value to set up Connection.");
                try
                {
                    // A throw from this lookup is treated as no factor being stored. The catch
                    // then writes the defaults for every channel so that the later lookup can find
                    // them.
                    rfCalTable.GetWCDMACalFactor(strModel, ((SignalType)BaseSignalType).ToString(), be.Band.ToString(), ref rfCalFactorRx, ref rfCalFactorTx);
                    Moto.Log.Info(TAG, "Cal factor available in Cal file:" + rfCalFactorRx + "," + rfCalFactorTx);
                }
                catch (Exception)
                {
                    //no cal factor! use default value.
                    double defaultTxCalFactor = -30.0;
                    double defaultRxCalFactor = -30.0;
                    Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                    BuildInitCalFactorForCalibrationAndSaveToCalFile(strModel, defaultTxCalFactor, defaultRxCalFactor);
                }
                // Clearing the strings makes the lookup below fill them from scratch instead of
                // starting from the values just read.
                rfCalFactorRx = string.Empty;
                rfCalFactorTx = string.Empty;
            }

            //In some cases (ex:TX/RX Power and Intermodulation), we just want to load cal factor without measuring
            rfCalTable.GetWCDMACalFactor(strModel, ((SignalType)BaseSignalType).ToString(), be.Band.ToString(), ref rfCalFactorRx, ref rfCalFactorTx);
            // The lookup above runs on every path and has no guard, so an exception from it leaves
            // this method before any instrument is touched.
            Moto.Log.Info(TAG, "Cal factor to be loaded to test set:" + rfCalFactorRx + "," + rfCalFactorTx);
            // When none of these conditions hold, the factors are only logged and both instruments
            // keep their previous setup.
            if (be.EstablishConnection == YesNoParameter.Yes || be.IsDownlinkBeingMeasured || be.IsUplinkBeingMeasured)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "Connect", "Setting up test set for connection...", TraceEventType.Information);

                // build the signal generator wave based on D.O.C and power control state (On/Off)
                //Signal Tech-Modulation-voice/data-state-powercontrol--arb file suffix

                string arbFile = "TD-SCDMA_downlink_RMC12_2";

                // With power control on, the name becomes
                // TD-SCDMA_downlink_RMC12_2_CLP_{UplinkPowerControl}_{ArbFileChipsetSuffix}. With
                // it off, it becomes TD-SCDMA_downlink_RMC12_2_OLP_{ArbFileChipsetSuffix}.
                if (be.UplinkPowerControlState == OnOffState.On)
                    arbFile = string.Format("{0}_CLP_{1}_{2}", arbFile, be.UplinkPowerControl, be.ArbFileChipsetSuffix);
                else
                    arbFile = string.Format("{0}_OLP_{1}", arbFile, be.ArbFileChipsetSuffix);

                // configure test set 
                RfSignalGenerator.IRfSignalGeneratorSetSignalType(((SignalType)BaseSignalType).ToString());
                // The generator carries the downlink: it is tuned to DownlinkChannel and driven at
                // the connection power, which SetupTestSetForMeasurement later replaces.
                RfSignalGenerator.IRfSignalGeneratorSetWaveform(Modulation.ARB.ToString(), arbFile);
                RfSignalGenerator.IRfSignalGeneratorSetBand(be.Band.ToString(), rfCalFactorRx, rfCalFactorTx);
                RfSignalGenerator.IRfSignalGeneratorSetChannel((int)be.DownlinkChannel);
                RfSignalGenerator.IRfSignalGeneratorSetPowerControlStepSize(be.PowerControlStepSize.ToString());
                // During connection the power-control bits use the fixed Equal pattern.
                // SetupTestSetForMeasurement switches them to the configured UplinkPowerControl.
                RfSignalGenerator.IRfSignalGeneratorSetPowerControlBits(((PowerControlBitsPattern)((int)PowerControlBitsPattern.Equal)).ToString());
                RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(be.DownlinkPowerForConnection);


                // The analyzer receives the uplink. It gets the same band and cal-factor strings
                // as the generator but is tuned to UplinkChannel, with the timeslot layout and
                // expected mobile power.
                RfSignalAnalyzer.IRfSignalAnalyzerSetSignalType(((SignalType)BaseSignalType).ToString());
                RfSignalAnalyzer.IRfSignalAnalyzerSetBand(be.Band.ToString(), rfCalFactorRx, rfCalFactorTx);
                RfSignalAnalyzer.IRfSignalAnalyzerSetChannel((int)be.UplinkChannel);
                RfSignalAnalyzer.IRfSignalAnalyzerSetTdscdmaConfiguration(be.UplinkTimeslot.ToString(), be.DuplexSwitchPointTimeslot.ToString());
                RfSignalAnalyzer.IRfSignalAnalyzerSetExpectedPower(be.ExpectedUplinkMobilePower);
                RfSignalAnalyzer.IRfSignalAnalyzerSetMeasurementCoordination(((MeasurementCoordinationType)MeasurementCoordinationType.Asynchronous).ToString());

                testapplication.Testapplication.Logger.LogMessage(logEquipName, "Connect", "Set up test set for connection completed.", TraceEventType.Stop);
            }
        }

        /// <summary>
        /// Switches the instruments from connection to measurement conditions. It changes only
        /// power-control bits, output power and expected power, and relies on band, channels and
        /// waveform already set by the connection setup.
        /// </summary>
        public override void SetupTestSetForMeasurement()
        {
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "Setting up test set for measurement...", TraceEventType.Information);
            
            RfSignalGenerator.IRfSignalGeneratorSetPowerControlBits(be.UplinkPowerControl.ToString());
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(be.DownlinkPowerForMeasurements);
            RfSignalAnalyzer.IRfSignalAnalyzerSetExpectedPower(be.ExpectedUplinkMobilePower);

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "", "Set up test set for measurement completed.", TraceEventType.Stop);
        }
        
        /// <summary>
        /// Takes uplink readings until the process of every quantity named in
        /// UplinkMeasurementFlags reports done. It then saves each process's final value in
        /// MeasurementResults and throws if any process found its readings unstable.
        /// </summary>
        public override void MeasureUplinkQuality()
        {
            int measurementFlags = be.UplinkMeasurementFlags;
            ZendaZa_WCDMA.TdscdmaSignalQualityResults measurementResults = null;
            List<ZendaZa_WCDMA.TdscdmaSignalQualityResults> batchMeasurementResults = null;
            int desiredReadings = 0;

            // While this is false, every reading except power is discarded, so the other processes
            // only see readings taken after power entered its window, or after the power process
            // gave up.
            bool signalPowerIsValid = false;

            // it doesn't make sense to argue about power unless it's being measured or current is in order (and thus power is being measured)
            if ((be.MeasureTxPower == YesNoParameter.No) ||
                (be.MeasureTxCurrent == YesNoParameter.No && measurementFlags == (int)PowerMeasType.TX_POWER))
            {
                // Power gating is skipped when power is not measured, or when power alone is
                // requested and current is not measured. In those cases the event is raised before
                // any reading is taken.
                signalPowerIsValid = true;
                UplinkPowerIsValidEvent.Set();
            }

            // setup the process that determines the minimum number of readings to take based on the current power measurement
            // process.  Factory processes (with ProcessName = "TX_POWER") need to be imposed with the appropriate limits from
            // the UplinkPowerIndex, custom processes have full control over their limits.
            if (be.TxPowerMeasureProcess.MeasureCriteria == MeasureCriteria.InSpec ||
                be.TxPowerMeasureProcess.MeasureCriteria == MeasureCriteria.StableInSpec)
            {
                // With a multi-row power spec, the factory criteria take the LimitIndex row's code
                // and limits, and the process is rebuilt. This discards the process from the
                // constructor or from the last call. A single-row spec keeps the existing process.
                if (be.TxPowerSpec.Length > 1)
                {
                    MeasureProcessParameters tempTxPowerMeasureParameters = be.TxPowerMeasureProcess;
                    tempTxPowerMeasureParameters.LimitMeasCode = be.TxPowerSpec[be.LimitIndex].MeasCode;
                    tempTxPowerMeasureParameters.HighLimit = be.TxPowerSpec[be.LimitIndex].HighLimit;
                    tempTxPowerMeasureParameters.LowLimit = be.TxPowerSpec[be.LimitIndex].LowLimit;
                    TxPowerMeasProcess = new MeasureProcess(tempTxPowerMeasureParameters);
                }
            }
            
            // clear all of the measurements and calculate the number of readings to take base on the measurements to make
            TxPowerMeasProcess.ClearMeasurement();
            // Together with the power process above, these are the seven processes the loop feeds.
            // The current, IQ, phase-error, code-domain and RSSI processes are not reset here.
            FrequencyErrorMeasProcess.ClearMeasurement();
            EvmMeasProcess.ClearMeasurement();
            AclrPlus1p6MHzMeasProcess.ClearMeasurement();
            AclrPlus3p2MHzMeasProcess.ClearMeasurement();
            AclrMinus1p6MHzMeasProcess.ClearMeasurement();
            AclrMinus3p2MHzMeasProcess.ClearMeasurement();
           
            //HACK HACK HACK
            //
            //only do batch calls when not taking power vs. time measurements
            //else we get timeouts on the call to get the few readings in the batch measurement (this over-all looks like a driver issue, but I don't know for sure
            //
            //HACK HACK HACK

            desiredReadings = 0;

            // The batch size is the largest count among EVM and frequency error. Power and ACLR
            // counts are considered only when neither of those gives one. Example: EVM 5 and
            // frequency error 3 give 5; with both off, power 4 and ACLR 6 give 6.
            if (be.MeasurePowerVsTime == YesNoParameter.No)
            {
                if (be.MeasureEvm == YesNoParameter.Yes)
                    if (be.EvmMeasureProcess.ReadingsToMeetCriteria > desiredReadings)
                        desiredReadings = be.EvmMeasureProcess.ReadingsToMeetCriteria;

                if (be.MeasureFreqError == YesNoParameter.Yes)
                    if (be.FreqErrorMeasureProcess.ReadingsToMeetCriteria > desiredReadings)
                        desiredReadings = be.FreqErrorMeasureProcess.ReadingsToMeetCriteria;

                if (desiredReadings == 0)
                {
                    if (be.MeasureTxPower == YesNoParameter.Yes)
                        if (be.TxPowerMeasureProcess.ReadingsToMeetCriteria > desiredReadings)
                            desiredReadings = be.TxPowerMeasureProcess.ReadingsToMeetCriteria;

                    if (be.MeasureAclr == YesNoParameter.Yes)
                        if (be.AlcrMeasureProcess.ReadingsToMeetCriteria > desiredReadings)
                            desiredReadings = be.AlcrMeasureProcess.ReadingsToMeetCriteria;
                }
            }

            // request batch measurements if desired
            if (desiredReadings > 1)
            {
                // A count of exactly 1 is not batched, and the loop takes that reading singly.
                // Initiate arms the analyzer, and Fetch returns a list that the loop drains before
                // making single readings.
                RfSignalAnalyzer.MeasureTdscdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Initiate.ToString(), measurementFlags, desiredReadings);
                batchMeasurementResults = RfSignalAnalyzer.MeasureTdscdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Fetch.ToString(), measurementFlags, desiredReadings);
            }

            // keep doing measurements until all data is obtained
            do
            {
                // if any batch results are available, use those first otherwise, do a one reading at a time mode
                if (batchMeasurementResults != null && batchMeasurementResults.Count > 0)
                {
                    // Batch readings are used from the front, in the order returned. Once the list
                    // is empty, each pass makes one Initiate/Fetch pair with only the flags still
                    // set, so quantities that are already finished are no longer requested.
                    measurementResults = batchMeasurementResults[0];
                    batchMeasurementResults.RemoveAt(0);
                }
                else if (measurementFlags > 0)
                {
                    RfSignalAnalyzer.MeasureTdscdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Initiate.ToString(), measurementFlags);
                    measurementResults = RfSignalAnalyzer.MeasureTdscdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Fetch.ToString(), measurementFlags);
                }
                
                // check if power is being measured
                if ((measurementFlags & (int)PowerMeasType.TX_POWER) == (int)PowerMeasType.TX_POWER)
                {
                    // feed the result to the measurement process and update our flag
                    TxPowerMeasProcess.ProcessNextReading(measurementResults.CarrierChannelPower);
                    
                    // Validity is judged against the UplinkPowerIndex row of the spec, which can
                    // differ from the LimitIndex row given to the power process. Example: with
                    // limits of 22 to 25 dBm, a reading of 23.4 makes power valid, while 21.0
                    // keeps waiting unless the power process has already finished.
                    if (signalPowerIsValid == false)
                    {
                        if (measurementResults.CarrierChannelPower >= be.TxPowerSpec[be.UplinkPowerIndex].LowLimit &&
                            measurementResults.CarrierChannelPower <= be.TxPowerSpec[be.UplinkPowerIndex].HighLimit)
                        {
                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Measure",
                                string.Format("Uplink signal power is NOW valid to take other measurements.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", measurementResults.CarrierChannelPower, be.TxPowerSpec[be.UplinkPowerIndex].LowLimit, be.TxPowerSpec[be.UplinkPowerIndex].HighLimit),
                                TraceEventType.Information);
                            signalPowerIsValid = true;
                            UplinkPowerIsValidEvent.Set();
                        }
                        else if (TxPowerMeasProcess.MeasurementDone)
                        {
                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Measure",
                                string.Format("Uplink signal power never became valid to take other measurements; taking other measurements now since power measurmeent process is complete.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", measurementResults.CarrierChannelPower, be.TxPowerSpec[be.UplinkPowerIndex].LowLimit, be.TxPowerSpec[be.UplinkPowerIndex].HighLimit),
                                TraceEventType.Warning);
                            signalPowerIsValid = true;
                            UplinkPowerIsValidEvent.Set();
                        }
                        else
                        {
                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Measure",
                                string.Format("Uplink signal power is NOT valid yet to take other measurements.  Power reading is {0:0.00}dBm with limits of {1:0.00} to {2:0.00}dBm.", measurementResults.CarrierChannelPower, be.TxPowerSpec[be.UplinkPowerIndex].LowLimit, be.TxPowerSpec[be.UplinkPowerIndex].HighLimit),
                                TraceEventType.Information);
                        }
                    }
                }

                if (signalPowerIsValid)
                {
                    if ((measurementFlags & (int)PowerMeasType.FREQ_ERROR) == (int)PowerMeasType.FREQ_ERROR)
                    {
                        FrequencyErrorMeasProcess.ProcessNextReading(measurementResults.FrequencyErrorInHz);
                    }

                    if ((measurementFlags & (int)PowerMeasType.EVM) == (int)PowerMeasType.EVM)
                    {
                        EvmMeasProcess.ProcessNextReading(measurementResults.RmsEvm);
                    }

                    if ((measurementFlags & (int)PowerMeasType.ACLR) == (int)PowerMeasType.ACLR)
                    {
                        // Each offset stops taking readings once its own process is done, while
                        // the others continue. On each side, index 0 is the 1.6 MHz offset and
                        // index 1 is the 3.2 MHz offset.
                        if (AclrPlus1p6MHzMeasProcess.MeasurementDone == false)
                            AclrPlus1p6MHzMeasProcess.ProcessNextReading(measurementResults.Aclr.AclrUpperUtraChannels[0]);
                        if (AclrPlus3p2MHzMeasProcess.MeasurementDone == false)
                            AclrPlus3p2MHzMeasProcess.ProcessNextReading(measurementResults.Aclr.AclrUpperUtraChannels[1]);
                        if (AclrMinus1p6MHzMeasProcess.MeasurementDone == false)
                            AclrMinus1p6MHzMeasProcess.ProcessNextReading(measurementResults.Aclr.AclrLowerUtraChannels[0]);
                        if (AclrMinus3p2MHzMeasProcess.MeasurementDone == false)
                            AclrMinus3p2MHzMeasProcess.ProcessNextReading(measurementResults.Aclr.AclrLowerUtraChannels[1]);
                    }

                    if ((measurementFlags & (int)PowerMeasType.WAVEFORM) == (int)PowerMeasType.WAVEFORM)  //Power vs Time
                    {
                        // Only the latest waveform reading is kept, and no process decides when it
                        // is complete.
                        PowerVsTimeResults = measurementResults;
                    }
                }

                if (TxPowerMeasProcess.MeasurementDone == true)
                {
                    // Besides clearing this quantity's flag, the 0x1FF mask drops every flag bit
                    // at 0x200 and above. Example: flags 0x20F with this flag at 0x001 become
                    // 0x00E.
                    measurementFlags &= 0x1FF & ~((int)PowerMeasType.TX_POWER);
                }

                if (FrequencyErrorMeasProcess.MeasurementDone == true)
                {
                    measurementFlags &= 0x1FF & ~((int)PowerMeasType.FREQ_ERROR);
                }

                if (EvmMeasProcess.MeasurementDone == true)
                {
                    measurementFlags &= 0x1FF & ~((int)PowerMeasType.EVM);
                }

                // The ACLR flag is cleared only once all four offsets are done, so the slowest
                // offset decides how long ACLR readings continue.
                if (AclrPlus1p6MHzMeasProcess.MeasurementDone == true
                    && AclrPlus3p2MHzMeasProcess.MeasurementDone == true
                    && AclrMinus1p6MHzMeasProcess.MeasurementDone == true
                    && AclrMinus3p2MHzMeasProcess.MeasurementDone == true)
                {
                    measurementFlags &= 0x1FF & ~((int)PowerMeasType.ACLR);
                }

            } while (measurementFlags != 0);

            // save final results
            MeasurementResults.CarrierChannelPower = TxPowerMeasProcess.FinalMeasurement;
            // Final values are copied from every fed process, including quantities not requested
            // this run, so those fields hold whatever the cleared process reports.
            MeasurementResults.FrequencyErrorInHz = FrequencyErrorMeasProcess.FinalMeasurement;
            // Dividing hertz by the uplink frequency gives ppm when that frequency is in MHz.
            // Example: 100 Hz at 2010 MHz is about 0.0498 ppm.
            MeasurementResults.FrequencyErrorInPpm = MeasurementResults.FrequencyErrorInHz / be.UplinkFrequency;
            MeasurementResults.RmsEvm = EvmMeasProcess.FinalMeasurement;

            // A new ACLR object replaces the previous one. Lower channels hold the minus offsets
            // and upper channels the plus offsets, using the same index order as the loop.
            MeasurementResults.Aclr = new ZendaZa_WCDMA.AclrResults(2, 0);
            MeasurementResults.Aclr.AclrLowerUtraChannels[0] = AclrMinus1p6MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrLowerUtraChannels[1] = AclrMinus3p2MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrUpperUtraChannels[0] = AclrPlus1p6MHzMeasProcess.FinalMeasurement;
            MeasurementResults.Aclr.AclrUpperUtraChannels[1] = AclrPlus3p2MHzMeasProcess.FinalMeasurement;

            // test for unstable conditions
            if (TxPowerMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            // Stability is checked only after all final values are saved, so MeasurementResults is
            // filled even when one of these throws. The first unstable process decides the error
            // code, in the order power, frequency error, EVM, then the four ACLR offsets.
            if (FrequencyErrorMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.FrequencyErrorMeasurementIsUnstable, "Frequency error measurement is unstable", TraceEventType.Error);
            if (EvmMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.EvmMeasurementIsUnstable, "EVM measurement is unstable", TraceEventType.Error);
            if (AclrPlus1p6MHzMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.AclrPlus5MHzMeasurementUnstable, "ACLR +1.6MHz measurement is unstable", TraceEventType.Error);
            if (AclrPlus3p2MHzMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.AclrPlus10MHzMeasurementUnstable, "ACLR +3.2MHz measurement is unstable", TraceEventType.Error);
            if (AclrMinus1p6MHzMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.AclrMinus5MHzMeasurementUnstable, "ACLR -1.6MHz measurement is unstable", TraceEventType.Error);
            if (AclrMinus3p2MHzMeasProcess.ReadingsUnstable == true)
                throw new TestApplicationException(TestAppErrorCode.AclrMinus10MHzMeasurementUnstable, "ACLR -3.2MHz measurement is unstable", TraceEventType.Error);

        }
        
        /// <summary>
        /// Checks each enabled result against limits named per band and channel and keeps the last
        /// non-passing status. It then throws if any check did not pass.
        /// </summary>
        public override void EvaluateAndLogResults()
        {
            // The status stays Skipped when every enabled check passes or none is enabled, and
            // both cases return without an exception.
            ZendaZa.StepResult overallStatus = StepResult.Skipped;
            ZendaZa.StepResult stepresult = StepResult.Unknown;
            int limitIndex = be.LimitIndex;
            string rssi_KDM = string.Empty;
            string txCalKDM = string.Empty;
           
            if (be.MeasureRssi == YesNoParameter.Yes)
            {
                // Exact equality selects a pair of limit names. Each 10 dB rise in downlink
                // measurement power pairs with an open-loop power name 10 dB lower; for example,
                // -70 dBm gives TDSCDMA_RSSI_-70 and TDSCDMA_OPEN_LOOP_POWER_0dBm. Any other power
                // leaves both names empty.
                if (be.DownlinkPowerForMeasurements == -90.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-90";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_20dBm";
                }
                else if (be.DownlinkPowerForMeasurements == -80.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-80";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_10dBm";
                }
                else if (be.DownlinkPowerForMeasurements == -70.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-70";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_0dBm";
                }
                else if (be.DownlinkPowerForMeasurements == -60.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-60";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_-10dBm";
                }
                else if (be.DownlinkPowerForMeasurements == -50.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-50";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_-20dBm";
                }
                else if (be.DownlinkPowerForMeasurements == -40.0)
                {
                    rssi_KDM = "TDSCDMA_RSSI_-40";
                    txCalKDM = "TDSCDMA_OPEN_LOOP_POWER_-30dBm";
                }
            }
            else
                txCalKDM = "TDSCDMA_MAX_POWER";// if Rssi doesn't measure, CPC uses TDSCDMA_MAX_POWER

            // Which power limit name is used depends on the RSSI setting chosen above. The check
            // runs only for the factory TX_POWER process, matching the calibration path.
            if (be.MeasureTxPower == YesNoParameter.Yes && be.TxPowerMeasureProcess.ProcessName == "TX_POWER")
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for TX_POWER");
                stepresult = rfTest.CheckLimits(device, txCalKDM, be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.CarrierChannelPower);
                // A result other than Passed overwrites the overall status, so the last such
                // check decides what is reported.
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }
            
            if (be.MeasureFreqError == YesNoParameter.Yes)
            {
                // Uplink quantities are checked against the UplinkChannel entry, while RSSI and
                // BER below use DownlinkChannel.
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_FREQ_ERROR", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.FrequencyErrorInHz);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }

            if (be.MeasureEvm == YesNoParameter.Yes)
            {
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_EVM", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.RmsEvm);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }

            if (be.MeasureAclr == YesNoParameter.Yes)
            {
                // The offsets are checked in the order +3.2, +1.6, -1.6 and -3.2 MHz, and a later
                // failure among them replaces an earlier one in the overall status.
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_ACLR_+3.2MHz", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[1]);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_ACLR_+1.6MHZ", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[0]);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_ACLR_-1.6MHZ", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[0]);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_ACLR_-3.2MHZ", be.Band.ToString(), be.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[1]);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }


            if (be.MeasureRssi == YesNoParameter.Yes)
            {
                stepresult = rfTest.CheckLimits(device, rssi_KDM, be.Band.ToString(), be.DownlinkChannel.ToString(), RssiFinalReading);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }

            if (be.MeasureBer == YesNoParameter.Yes)
            {
                stepresult = rfTest.CheckLimits(device, "TDSCDMA_BER", be.Band.ToString(), be.DownlinkChannel.ToString(), BerFinalReading);
                if (stepresult != StepResult.Passed)
                    overallStatus = stepresult;
            }

            Moto.Log.Debug("EvaluateAndLogResults", "Limit check done for DL:" + be.DownlinkChannel.ToString() + " UL:" + be.UplinkChannel.ToString() + ",OverallStatus:" + overallStatus.ToString());
            // A check that did not pass ends in an exception, so this method returns normally
            // only when every check passed.
            if (overallStatus != StepResult.Skipped)
            {
                string errMsg = "Test overallStatus:" + overallStatus.ToString();
                throw new TestApplicationException(TestAppErrorCode.UnhandledExceptionError, errMsg, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Shows whether the nonsignaling object is connected to a signal of the expected type.
        /// </summary>
        public override Nonsignaling.ConnectionState ConnectedState
        {
            get 
            {
                // A matching active technology is tested first. Any other technology while
                // connected counts as wrong, and only an unconnected state reports NotConnected.
                if (ActiveConnectionType == BaseSignalType)
                    return ConnectionState.ConnectedWithCorrectTechnology;
                else if (IsConnected == true)
                    return ConnectionState.ConnectedWithWrongTechnology;
                else
                    return ConnectionState.NotConnected;
            }
        }
        
        /// <summary>
        /// For each of TotalChannels channels, writes one Downlink record and one Uplink record in
        /// the form model,band,direction,channel,factor, and logs each under RF_CAL. For example, 3
        /// channels give 6 records.
        /// </summary>
        protected void BuildInitCalFactorForCalibrationAndSaveToCalFile(string model, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The loop reads DownlinkChannel and UplinkChannel after each step of ChannelIndex on
            // the shared parameters. The caller's index is saved here and put back after the loop.
            // An exception from a store skips that restore.
            int oldChIndex = be.ChannelIndex;
            be.ChannelIndex = 0;
            while (be.ChannelIndex < be.TotalChannels)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName,"RF_CAL",model + "," + be.Band.ToString() + ",Downlink," + be.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor),System.Diagnostics.TraceEventType.Information);
                // Factors are written with two decimals, so the -30.0 default is stored as -30.00,
                // the same shape the calibration step writes.
                rfCalTable.StoreCalFactor(model + "," + be.Band.ToString() + ",Downlink," + be.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor));

                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", model + "," + be.Band.ToString() + ",Uplink," + be.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(model + "," + be.Band.ToString() + ",Uplink," + be.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
                be.ChannelIndex++;
            }
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name); 
            be.ChannelIndex = oldChIndex;
        }
    }
}
