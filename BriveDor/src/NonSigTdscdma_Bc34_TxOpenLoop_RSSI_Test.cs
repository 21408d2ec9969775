using System;
using System.Linq;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Diagnostics;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Open-loop TX power and RSSI test, run per channel across several downlink and uplink level
    /// pairs whose limits are read from configuration. A failing channel is retried before it
    /// counts as failed.
    /// </summary>
    public class NonSigTdscdma_Bc34_TxOpenLoop_RSSI_Test : RfTest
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
            ZendaZa.StepResult testResult = ZendaZa.StepResult.Passed;
            // Consecutive failures on the current channel. It is reset after a success and after a
            // channel is finally failed, so every channel starts at zero.
            int retryTestCount = 0;

            //Mot_TD_SCDMA#31  Adding Band 34 specific TX measurement settings ( Scope -> tdscdma.4.24.21.21).
            Tdscdma_Delta_Parameters_Setting(device);
            //XML Key contains test parameters of limits, number of downlink power levels, downlink powers, uplink powers.
            Tdscdma_Limit_Setting(device);

            for (int i = 0; i < uplinkChannels.Length; i++)
            {
                //-----------------------------------------------
                // Setup measurement parameters.
                //-----------------------------------------------
                parameters.DownlinkChannels = new ushort[1];
                // Convert.ToUInt16 throws outside the range 0 to 65535. This is outside the try
                // block, so no retry happens for that.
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
                // Unlike the quality and calibration tests, phone report logging is on here.
                parameters.DutReportLogging = OnOffState.On;
                parameters.EnableVfs = YesNoParameter.No;
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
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
                // AllDown, together with power control off, keeps the phone in open loop at the
                // expected uplink powers set in Tdscdma_Limit_Setting.
                parameters.UplinkPowerControl = PowerControlBitsPattern.AllDown;
                parameters.UplinkPowerControlState = OnOffState.Off;
                parameters.UplinkTimeslot = TdscdmaTimeslot.Ts2;

                //-------------------------------------------------------------
                // Setup measurement processing.
                //-------------------------------------------------------------
                // For "TX Power" measurements.
                // Measurement processing should return the results as soon as this criteria is met.
                MeasureProcessing.MeasureProcessParameters txPowerMeasProcParms = new MeasureProcessing.MeasureProcessParameters();
                // Timeouts in this test are 10 s, shorter than the 30 s used in the quality test.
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
                txPowerMeasProcParms.Timeout = 10;  // Units are seconds.
                //
                // NOTE - If any of the measurements specified in a script necessitate extreme time out values, then the
                // NonSig_Transmit_Receive_TestParameters class' ExtendedMeasurementTimeoutValue should be changed
                // accordingly instead.  By setting that property, the set of basic quick calibration tests (Init_Cal, Tx #1,...)
                // will all use the new stated measurement timeouts.
                //

                txPowerMeasProcParms.MaxReadingsAllowed = 0;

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
                freqErrMeasProcParms.Timeout = 10;  // units are in seconds.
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
                alcrMeasProcParms.Resolution = 0.1;

                // If two measurement readings vary by more than this max amount, the measurements are considered unstable
                // and will be retried (assuming ReadingsToMeetCriteria is greater than 2.
                alcrMeasProcParms.StabilityMaxDeltaAllowed = 1;

                // How long the measurement processing is allowed to continue before timing out.
                alcrMeasProcParms.Timeout = 10; // units are in seconds.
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
                // RSSI must be both stable and inside RssiSpec for the level before processing
                // finishes; otherwise it runs until the timeout.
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
                parameters.FreqErrorMeasureProcess = freqErrMeasProcParms;
                parameters.EvmMeasureProcess = evmMeasProcParms;
                parameters.AlcrMeasureProcess = alcrMeasProcParms;
                parameters.RssiMeasureProcess = rssiMeasProcParms;


                // Execute must throw for a channel to fail; any exception, of any kind, triggers
                // the retry.
                try
                {
                    QualcommTdscdmaNonsignaling tdscdmaRssiTxPower = new QualcommTdscdmaNonsignaling(parameters);

                    tdscdmaRssiTxPower.SetCalTable(this.rfCalTable);
                    tdscdmaRssiTxPower.SetTestSet(this.testSet);
                    tdscdmaRssiTxPower.SetModel(device.Model);
                    tdscdmaRssiTxPower.SetLog(Torlalio.Log);
                    tdscdmaRssiTxPower.SetDevice(device);
                    tdscdmaRssiTxPower.SetRfTest(this);


                    tdscdmaRssiTxPower.Execute();
                    // A success clears the count, so retries are never shared between channels.
                    retryTestCount = 0;

                }
                catch (Exception)
                {
                    // The count is checked before it is incremented, so a channel runs up to 4
                    // times: counts 0, 1 and 2 retry, and at 3 it fails.
                    if (retryTestCount > 2)
                    {
                        testResult = ZendaZa.StepResult.Failed;
                        Torlalio.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[i], downlinkChannels[i]));
                        // Reset before moving to the next channel, so the next channel gets its
                        // own full set of retries.
                        retryTestCount = 0;
                    }
                    else
                    {
                        Torlalio.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} test result fail. Retry test.", uplinkChannels[i], downlinkChannels[i]));
                        retryTestCount++;
                        // Undoes the loop's i++ so the same channel index runs again. Retries only
                        // pause on failure; they do not add any delay.
                        i--;
                    }
                }

            }


            return testResult;
        }

        #region ReadTestParamsXmlData
        /// <summary>
        /// Read test parameters of Rssi and Tx limits from the XML key.
        /// </summary>
        private void Tdscdma_Limit_Setting(ZendaZa.IDevice device)
        {
            // Must be between 0 and 6. Above 6, indexing downlinkLevels or uplinkLevels throws
            // IndexOutOfRangeException; this happens outside any try block, so the run ends.
            int numOfDownlinkLevel = GetDefault(device, "Tdscdma_Number_Of_Downlink_Level_For_Rssi_Test", 5);

            //6 Rssi downlink levels -90 dBm, -80 dBm, -70 dBm, -60 dBm, -50 dBm, -40 dBm.
            //Key: TDSCDMA_RSSI_-90; Value:USL=-42.75351,LSL=-47.24649.  each downlink test parameter for 1 downlink
            double[] downlinkLevels = new double[] { -90, -80, -70, -60, -50, -40 };
            TestSpec[] rssiLimits = new TestSpec[numOfDownlinkLevel];
            for (int i = 0; i < numOfDownlinkLevel; i++)
            {
                rssiLimits[i] = new TestSpec();
                // double.ToString gives, for example, "TDSCDMA_RSSI_-90". The key text follows the
                // current culture's number format, although whole numbers are unaffected.
                string rssiKey = "TDSCDMA_RSSI_" + downlinkLevels[i].ToString();
                // AddLimits takes the upper limit first and the lower limit second, matching the
                // USL and LSL order.
                rssiLimits[i].AddLimits(GetUSL(device, rssiKey), GetLSL(device, rssiKey));
            }


            //6 uplink levels 20 dBm, 10 dBm, 0 dBm, -10 dBm, -20 dBm, -30 dBm. each DownlinkPowersForMeasurements parameter for 1 uplink.
            double[] uplinkLevels = new double[] { 20, 10, 0, -10, -20, -30 };
            // Sized by the downlink level count, so TX power steps are always the same number as
            // RSSI steps.
            TestSpec[] txPowerLimits = new TestSpec[numOfDownlinkLevel];
            for (int i = 0; i < numOfDownlinkLevel; i++)
            {
                txPowerLimits[i] = new TestSpec();
                // For example "TDSCDMA_OPEN_LOOP_POWER_20dBm"; the key for 0 reads
                // "TDSCDMA_OPEN_LOOP_POWER_0dBm".
                string txpowerKey = "TDSCDMA_OPEN_LOOP_POWER_" + uplinkLevels[i].ToString() + "dBm";
                txPowerLimits[i].AddLimits(GetUSL(device, txpowerKey), GetLSL(device, txpowerKey));
            }

            //Initialize the TdSCDMA test parameters for writing them in.
            parameters.DownlinkPowersForMeasurements = new double[numOfDownlinkLevel];
            parameters.ExpectedUplinkPowers = new double[numOfDownlinkLevel];
            parameters.RssiSpec = new TestSpec[numOfDownlinkLevel];
            parameters.TxPowerSpec = new TestSpec[numOfDownlinkLevel];

            //Read the XML key to write them in.
            for (int i = 0; i < numOfDownlinkLevel; i++)
            {
                parameters.DownlinkPowersForMeasurements[i] = downlinkLevels[i];
                parameters.ExpectedUplinkPowers[i] = uplinkLevels[i];
                parameters.RssiSpec[i] = rssiLimits[i];
                parameters.TxPowerSpec[i] = txPowerLimits[i];
            }
        }
        #endregion ReadTestParamsXmlData

        /// <summary>
        /// Sets only the channels, band and a new parameters object. The power levels come from
        /// Tdscdma_Limit_Setting, which must run afterward, since this method replaces parameters.
        /// </summary>
        protected virtual void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            uplinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#29 defines frequency in uplink channels
            downlinkChannels = new int[] { 10054, 10088, 10121 };//Mot_TD_SCDMA#30 defines frequency in downlink channels

            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC34;
        }

    }
}
