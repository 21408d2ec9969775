using System;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Diagnostics;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Runs one non-signalling pass per channel pair on the band chosen by
    /// Tdscdma_Delta_Parameters_Setting, measuring TX power, frequency error, EVM, ACLR and BER.
    /// Subclasses change only the band, channels and BER downlink power by overriding that method.
    /// </summary>
    public class NonSigTdscdma_Bc34_TxQuality_RxSensitivity_Test : RfTest
    {
        /// <summary>
        /// Created afresh by Tdscdma_Delta_Parameters_Setting on every run, then mutated in place
        /// for each channel, so settings from one channel carry into the next unless reassigned.
        /// </summary>
        protected QualcommTdscdmaNonsignalingParameters parameters;
        /// <summary>
        /// Paired by index with downlinkChannels; both arrays must have the same length, or the
        /// loop reads past the end of downlinkChannels.
        /// </summary>
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;

        /// <summary>
        /// Runtime type name, so log lines from a subclass carry the subclass name rather than this
        /// class.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// run the test
        /// </summary>
        /// <param name="device">interface to device</param>
        /// <param name="cache">persistent data for the device for this test run</param>
        /// <returns>Status of test run</returns>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Starts as Pass and only ever moves to Fail; one failing channel fails the whole
            // step, but the remaining channels still run.
            ZendaZa.StepResult testResult = ZendaZa.StepResult.Passed;

            //Mot_TD_SCDMA#31  Adding Band 34 specific TX measurement settings ( Scope -> tdscdma.4.24.21.21).
            Tdscdma_Delta_Parameters_Setting(device);

            // Tdscdma_Delta_Parameters_Setting must run before this loop, because it creates
            // parameters and both channel arrays; without it, parameters and the arrays are null
            // here.
            for (int i = 0; i < uplinkChannels.Length; i++)
            {
                //-----------------------------------------------
                // Setup measurement parameters.
                //-----------------------------------------------
                parameters.DownlinkChannels = new ushort[1];
                // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535. That
                // happens here, outside the try block, so it ends the whole run rather than
                // failing a single channel.
                parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[i]);

                parameters.UplinkChannels = new ushort[1];
                parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[i]);

                // Everything from here down is reassigned on every iteration, so each channel
                // starts from the same fixed settings; only the channel numbers change.
                parameters.Ber95PctConfidenceState = OnOffState.On;
                parameters.BerBitsToMeasure = 10000;
                parameters.BerCoordination = EventCoordination.Synchronous;
                parameters.ClpcPowerSegment = TdscdmaClosedLoopPowerSegment.SpecifiedLimit;
                parameters.ClpcStartPower = 0;
                parameters.ClpcStopPower = 0;
                parameters.DoRxSensitivityLevelSearch = YesNoParameter.No;
                parameters.DownlinkPowerForConnection = -65;
                parameters.DownlinkTimeslot = TdscdmaTimeslot.Ts4;
                parameters.DpchType = TdscdmaChannelType.Normal;
                parameters.DuplexSwitchPointTimeslot = TdscdmaTimeslot.Ts2;
                parameters.DutReportLogging = OnOffState.Off;
                parameters.EnableVfs = YesNoParameter.No;
                // No call is set up or torn down; the test set and phone are driven in
                // non-signalling mode for each channel.
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                //Consistent with Mot_TD_SCDMA#53  Default setting of initial uplink powers.
                parameters.ExpectedUplinkPowers = new double[] { 24 };
                // Only TX power, frequency error, EVM, ACLR and BER are enabled; RSSI processing
                // parameters are still built below but are not selected here.
                parameters.MeasureAclr = YesNoParameter.Yes;
                parameters.MeasureBer = YesNoParameter.Yes;
                parameters.MeasureClosedLoopPower = YesNoParameter.No;
                parameters.MeasureCodeDomainPower = YesNoParameter.No;
                parameters.MeasureEvm = YesNoParameter.Yes;
                parameters.MeasureFreqError = YesNoParameter.Yes;
                parameters.MeasureIqImbalance = YesNoParameter.No;
                parameters.MeasureIqOriginOffset = YesNoParameter.No;
                parameters.MeasurePhaseError = YesNoParameter.No;
                parameters.MeasurePowerVsTime = YesNoParameter.No;
                parameters.MeasureRssi = YesNoParameter.No;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.PowerControlStepSize = TdscdmaPowerControlStepSize.OneDb;
                parameters.ReceiverPath = ReceiverPath.Main;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = PowerControlBitsPattern.AllUp;
                parameters.UplinkPowerControlState = OnOffState.Off;
                parameters.UplinkTimeslot = TdscdmaTimeslot.Ts2;

                //-------------------------------------------------------------
                // Setup limits that will be used when measurements are made.
                //-------------------------------------------------------------
                // For "TX Power" measurements.
                TestSpec txPowerLimits = new TestSpec();
                // Upper limit 35 and lower limit -55, in the order AddLimits takes them, so almost
                // any TX power passes; this check gates little more than a working transmitter.
                txPowerLimits.AddLimits(35, -55);
                parameters.TxPowerSpec = new TestSpec[1];
                parameters.TxPowerSpec[0] = txPowerLimits;

                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters txPowerMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                // Stable returns once ReadingsToMeetCriteria consecutive readings agree within
                // StabilityMaxDeltaAllowed. For example, 23.1, 23.3, 23.4 agree within 0.4 and the
                // average of 23.3 is returned.
                txPowerMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                txPowerMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                txPowerMeasProcParms.ProcessName = "TX_POWER";

                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                txPowerMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reads in dB, while
                // another one reads in Hz, the result needs to be processed in the resolution that the test is specifying.
                txPowerMeasProcParms.Resolution = 0.1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                txPowerMeasProcParms.StabilityMaxDeltaAllowed = 0.4;

                // How long the measurement processing is allowed to continue before timing out.
                txPowerMeasProcParms.Timeout = 30;  // Units are seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                // Set up the method that will be used to log messages when debugging measurement processing.
                txPowerMeasProcParms.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // For "Freq Err" measurements
                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters freqErrMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                freqErrMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                freqErrMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                freqErrMeasProcParms.ProcessName = "FREQ_ERR";

                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                freqErrMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reading in dB, while
                // another one reads in Hz, the result needs to be processed in the resolution that the test is specifying.
                freqErrMeasProcParms.Resolution = 1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                freqErrMeasProcParms.StabilityMaxDeltaAllowed = 100;

                // How long the measurement processing is allowed to continue before timing out.
                freqErrMeasProcParms.Timeout = 30;  // units are in seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                // Set up the method that will be used to log messages when debugging measurement processing.
                freqErrMeasProcParms.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // For "EVM" measurements
                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters evmMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                evmMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                evmMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                evmMeasProcParms.ProcessName = "EVM";


                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                evmMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reading in dB, while
                // another one reads in Hz, the result needs to be processed in the resolution that the test is specifying.
                evmMeasProcParms.Resolution = 1;


                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                evmMeasProcParms.StabilityMaxDeltaAllowed = 2;

                // How long the measurement processing is allowed to continue before timing out.
                evmMeasProcParms.Timeout = 10; // units are in seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                // Set up the method that will be used to log messages when debugging measurement processing.
                evmMeasProcParms.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // For "ACLR" measurements.
                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters alcrMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                // The field name is spelled Alcr and must stay matched to
                // parameters.AlcrMeasureProcess.
                alcrMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                alcrMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                alcrMeasProcParms.ProcessName = "ACLR";

                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                alcrMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reading in dB, while
                // another one reads in Hz, the result needs to be processed in the resolution that the test is specifying.
                alcrMeasProcParms.Resolution = 0.1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                alcrMeasProcParms.StabilityMaxDeltaAllowed = 1;

                // How long the measurement processing is allowed to continue before timing out.
                alcrMeasProcParms.Timeout = 30; // units are in seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                // Set up the method that will be used to log messages when debugging measurement processing.
                alcrMeasProcParms.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                // For "RSSI" measurements
                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters rssiMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                // StableInSpec also requires each reading to fall inside the spec limits. RSSI is
                // off in this test, so this setting has no effect here.
                rssiMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                rssiMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                rssiMeasProcParms.ProcessName = "RSSI";

                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                rssiMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reading in dB, while
                // another one reads in Hz, the result needs to be processed in the resolution that the test is specifying.
                rssiMeasProcParms.Resolution = 0.1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                rssiMeasProcParms.StabilityMaxDeltaAllowed = 1;

                // How long the measurement processing is allowed to continue before timing out.
                rssiMeasProcParms.Timeout = 10;  // units are in seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                // Set up the method that will be used to log messages when debugging measurement processing.
                rssiMeasProcParms.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                //-------------------------------------------------------------
                // Record all parameters just defined to be used by the test.
                //-------------------------------------------------------------
                parameters.TxPowerMeasureProcess = txPowerMeasProcParms;
                // All five processing blocks must be assigned before the measurement object is
                // constructed below, which receives parameters as a whole.
                parameters.FreqErrorMeasureProcess = freqErrMeasProcParms;
                parameters.EvmMeasureProcess = evmMeasProcParms;
                parameters.AlcrMeasureProcess = alcrMeasProcParms;
                parameters.RssiMeasureProcess = rssiMeasProcParms;

                // For "BER" measurements
                TestSpec berLimits = new TestSpec();
                // Upper limit 0.1 with Double.MinValue as the lower limit, so only the upper bound
                // can fail.
                berLimits.AddLimits(0.1, Double.MinValue);
                parameters.BerSpec = new TestSpec[1];
                parameters.BerSpec[0] = berLimits;
                try
                {
                    // A new measurement object is built for each channel from the shared,
                    // just-updated parameters.
                    QualcommTdscdmaNonsignaling tdscdmaTxQualityBer = new QualcommTdscdmaNonsignaling(parameters);

                    // The calibration table, test set, model, log, device and owning test are all
                    // injected before Execute; the order here is kept as it stands.
                    tdscdmaTxQualityBer.SetCalTable(this.rfCalTable);
                    tdscdmaTxQualityBer.SetTestSet(this.testSet);
                    tdscdmaTxQualityBer.SetModel(device.Model);
                    tdscdmaTxQualityBer.SetLog(Torlalio.Log);
                    tdscdmaTxQualityBer.SetDevice(device);
                    tdscdmaTxQualityBer.SetRfTest(this);

                    tdscdmaTxQualityBer.Execute();

                }
                catch (Exception)
                {
                    // The exception is swallowed and its details are not logged; only the channel
                    // pair is recorded, and the loop moves on to the next channel.
                    testResult = ZendaZa.StepResult.Failed;
                    Torlalio.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[i], downlinkChannels[i]));
                }
            }
            
            return testResult;
        }

        /// <summary>
        /// Override point for each band. It must set uplinkChannels, downlinkChannels and a new
        /// parameters object, including Band and DownlinkPowersForMeasurements, because TestRun
        /// sets neither.
        /// </summary>
        protected virtual void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            // Uplink and downlink use the same channel numbers, as TD-SCDMA is time-division
            // duplexed.
            uplinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#29 defines frequency in uplink channels
            downlinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#30 defines frequency in downlink channels

            // Replacing parameters here discards everything left over from any earlier run of this
            // test object.
            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC34;

            //Mot_TD_SCDMA#41 & TD_SCDMA#42 defines downlink powers for BER&FER. -108 is the common figures of Band 39 and Band40.
            double downlinkPowerForBer = GetDefault(device, parameters.Band + "_DownlinkPowerForBerMeasurements", -108);
            double[] downlinkPowers = new double[1];
            downlinkPowers[0] = downlinkPowerForBer;
            // A single downlink level, so BER is measured at one power only.
            parameters.DownlinkPowersForMeasurements = downlinkPowers;
        }

    }
}
