using System;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Diagnostics;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Runs calibration per channel by using the calibration variant of the measurement object,
    /// with EnableCalibration on and TX power plus RSSI selected.
    /// </summary>
    public class NonSigTdscdma_Bc34_Tx_Rx_Cal : RfTest
    {
        protected QualcommTdscdmaNonsignalingParameters parameters;
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;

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
            // Any failing channel makes the whole step fail; the remaining channels still run.
            ZendaZa.StepResult testResult = ZendaZa.StepResult.Passed;

            Tdscdma_Delta_Parameters_Setting(device);

            for (int i = 0; i < uplinkChannels.Length; i++)
            {
                //-----------------------------------------------
                // Setup measurement parameters.
                //-----------------------------------------------
                parameters.DownlinkChannels = new ushort[1];
                parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[i]);

                parameters.UplinkChannels = new ushort[1];
                parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[i]);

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
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                //Consistent with Mot_TD_SCDMA#53  Default setting of initial uplink powers.
                parameters.ExpectedUplinkPowers = new double[] { 24 };
                parameters.MeasureAclr = YesNoParameter.No;
                parameters.MeasureBer = YesNoParameter.No;
                parameters.MeasureClosedLoopPower = YesNoParameter.No;
                parameters.MeasureCodeDomainPower = YesNoParameter.No;
                parameters.MeasureEvm = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.No;
                parameters.MeasureIqImbalance = YesNoParameter.No;
                parameters.MeasureIqOriginOffset = YesNoParameter.No;
                parameters.MeasurePhaseError = YesNoParameter.No;
                parameters.MeasurePowerVsTime = YesNoParameter.No;
                parameters.MeasureRssi = YesNoParameter.Yes;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.PowerControlStepSize = TdscdmaPowerControlStepSize.OneDb;
                parameters.ReceiverPath = ReceiverPath.Main;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = PowerControlBitsPattern.AllUp;
                parameters.UplinkPowerControlState = OnOffState.Off;
                parameters.UplinkTimeslot = TdscdmaTimeslot.Ts2;
                // EnableCalibration is the flag that separates this from the plain measurement
                // tests, with everything else set up the same way.
                parameters.EnableCalibration = YesNoParameter.Yes;

                //-------------------------------------------------------------
                // Setup limits that will be used when measurements are made.
                //-------------------------------------------------------------
                // For "TX Power" measurements.
                TestSpec txPowerLimits = new TestSpec();
                txPowerLimits.AddLimits(35, -55);
                parameters.TxPowerSpec = new TestSpec[1];
                parameters.TxPowerSpec[0] = txPowerLimits;

                // For "BER" measurements
                TestSpec berLimits = new TestSpec();
                // Only the upper limit can fail. BER is not measured in this test, so this spec is
                // not evaluated.
                berLimits.AddLimits(0.1, Double.MinValue);
                parameters.BerSpec = new TestSpec[1];
                parameters.BerSpec[0] = berLimits;

                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters txPowerMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                txPowerMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                // Measurement processing should return as its return value the average of the multiple readings taken.
                txPowerMeasProcParms.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                // Process name is used when logging messages are sent to the log file.  Use a short, descriptive name to indicate
                // the measurement whose results are being processed here.
                txPowerMeasProcParms.ProcessName = "TX_POWER";

                // How many consecutive readings must meet the above criteria before the measurement processing is finished.
                txPowerMeasProcParms.ReadingsToMeetCriteria = 3;

                // All measurements always end in the same resolution.  So if a particular measurement reading in dB, while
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
                alcrMeasProcParms.Resolution = 1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                alcrMeasProcParms.StabilityMaxDeltaAllowed = 2;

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
                // Plain Stable rather than StableInSpec, so calibration RSSI readings finish on
                // stability alone without being checked against limits.
                rssiMeasProcParms.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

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
                parameters.FreqErrorMeasureProcess = freqErrMeasProcParms;
                parameters.EvmMeasureProcess = evmMeasProcParms;
                parameters.AlcrMeasureProcess = alcrMeasProcParms;
                parameters.RssiMeasureProcess = rssiMeasProcParms;


                try
                {
                    // The calibration class takes the same parameters type as the measurement
                    // tests.
                    QualcommTdscdmaNonsignalingCal tdscdmaTxRxCalibration = new QualcommTdscdmaNonsignalingCal(parameters);

                    tdscdmaTxRxCalibration.SetCalTable(this.rfCalTable);
                    tdscdmaTxRxCalibration.SetTestSet(this.testSet);
                    tdscdmaTxRxCalibration.SetModel(device.Model);
                    tdscdmaTxRxCalibration.SetLog(Torlalio.Log);
                    tdscdmaTxRxCalibration.SetDevice(device);
                    tdscdmaTxRxCalibration.SetRfTest(this);

                    tdscdmaTxRxCalibration.Execute();

                }
                catch (Exception e)
                {
                    testResult = ZendaZa.StepResult.Failed;
                    // Unlike the other tests, the message and stack trace are logged with the
                    // channel pair.
                    string errorInfo =e.Message+"\r\n"+e.StackTrace;
                    Torlalio.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail with error {2}.", uplinkChannels[i], downlinkChannels[i],errorInfo));
                }
            }
            return testResult;
        }

        protected virtual void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            uplinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#29 defines frequency in uplink channels
            downlinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#30 defines frequency in downlink channels

            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC34;

            // The configuration key differs from the quality test's
            // "_DownlinkPowerForBerMeasurements", and the default is -80 instead of -108.
            double downlinkPowerForBer = GetDefault(device, parameters.Band + "_DownlinkPowerForMeasurements", -80);
            double[] downlinkPowers = new double[1];
            downlinkPowers[0] = downlinkPowerForBer;
            parameters.DownlinkPowersForMeasurements = downlinkPowers;
        }

    }
}
