/*
 * Measures the signal level an MTK device reports on WCDMA band 8 channels while a test set sends
 * a downlink at -70. On a normal run it checks that level against model limits; in calibration
 * mode it instead works out and stores a downlink path-loss factor. TestRun uses a
 * Testapplication_NSFT only to learn whether calibration is running. For each configured channel
 * it builds MtkRadiatedWCDMARxV2 around the cached "testSet" signal generator and feeds its
 * SignalLevelReading to ProcessReadings. Limits are looked up under a key built from the downlink
 * level, so that level and the limit names in the model data must match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;
using BriveDor;
using System.Windows.Forms;
using System.Diagnostics;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using testcommandsharp;
using MeasureProcessing;
using System.Management;
using System.Diagnostics;
using PnPDeviceManagement;

namespace BriveDor
{
    /// <summary>
    /// Measures the WCDMA Rx signal level on MTK platforms.
    /// </summary>

    public class Mtk_Rad_Wcdma_900_Rx_Test : RfTest
    {
        /// <summary>
        /// Discription : TAG will be printed in all data logs generated for this test
        /// Default : TAG is equivalent to the namespace + name of this class.
        /// </summary>
        protected string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// This function is called by the scheduler when the test is executed
        /// </summary>
        /// <param name="device">Device to test</param>
        /// <param name="cache">System object cache</param>
        /// <returns>Status to notify the scheduler</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Starts as Passed and is overwritten only by a channel that does not pass, so one
            // failing channel fails the step, and the last failure's result is the one returned.
            StepResult res = StepResult.Passed;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            Testapplication_NSFT nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // The calibration flag is decided once here and applies to every channel in the loop.
            if (nsft.IsRunningCalibration(cache))
            {
                nsft.RunningCalibration = true;
            }
            else
            {
                nsft.RunningCalibration = false;
            }


            #region parameter definition

            string[] channelValues = null;
            // The default "2937,3088" gives two channels; entries are split on commas only, and a
            // bad entry fails just that channel through the catch below.
            channelValues = GetDefaultString(device, "Wcdma_900_Rx_TestChannels", "2937,3088").Trim().Split(',');

            // Every channel gets its own measure process, parameters and test object, and an
            // exception in one iteration does not stop the next.
            for (int i = 0; i < channelValues.Length; i++)
            {
                StepResult sr = StepResult.Passed;
                try
                {
                    #region Tx Power Measurement Parameter Setup
                    MeasureProcessParameters MeasureProcessRxSignal = new MeasureProcessParameters();
                    // Unlike the Tx tests, this measure process carries its own limits (55 to 65)
                    // and a cap of 30 readings; the model-limit check still happens afterwards in
                    // ProcessReadings.
                    MeasureProcessRxSignal.HighLimit = 65.0;
                    MeasureProcessRxSignal.LowLimit = 55.0;
                    MeasureProcessRxSignal.MaxReadingsAllowed = 30;
                    MeasureProcessRxSignal.MeasureCriteria = MeasureCriteria.Stable;
                    MeasureProcessRxSignal.MeasureReturnType = MeasureReturnType.Average;
                    MeasureProcessRxSignal.ProcessName = "SIGNAL_LEVEL";
                    MeasureProcessRxSignal.ReadingsToMeetCriteria = 3;
                    MeasureProcessRxSignal.Resolution = 0.1;
                    MeasureProcessRxSignal.StabilityMaxDeltaAllowed = 1.0; // separate from limits
                    MeasureProcessRxSignal.Timeout = -1; // seconds
                    MeasureProcessRxSignal.LoggingHandler = Testapplication.Logger.LogMessage;
                    #endregion

                    MtkRadiatedWCDMARxV2Parameters parameters = new MtkRadiatedWCDMARxV2Parameters(); // allocate new object to avoid reload of dll
                    parameters.TestName = TAG; // log file name

                    #region general limits for power monitor EPO
                    TestSpec StatusSpec = new TestSpec();
                    StatusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = StatusSpec;
                    #endregion

                    parameters.MeasureProcessRxSignal = MeasureProcessRxSignal;

                    #region radiatedTx parameters
                    parameters.DisableModule = YesNoParameter.Yes;;
                    parameters.DisplayWarnings = YesNoParameter.Yes;
                    parameters.DownlinkFreqOffset = 0.5;
                    // The downlink level also names the limits: ProcessReadings builds
                    // "WCDMA_RSSI_" + DownlinkLevel, which for -70.0 gives "WCDMA_RSSI_-70", so
                    // changing this level changes which model limits are used.
                    parameters.DownlinkLevel = -70.0;
                    parameters.MtkSelectedBand = RfBand.WCDMA_BC8;
                    parameters.MtkAntenna = 0;
                    // Only the channel changes between iterations; all other receive settings are
                    // fixed.
                    parameters.MtkSelectedChannel = Convert.ToInt32(channelValues[i]);
                    parameters.MTKRSSIHwAGC = 0;
                    parameters.MtkRxGain = 35;
                    parameters.MtkWcdmaTechnology = SignalType.WCDMA;
                    parameters.MtkTempIndex = 3;
                    parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                    parameters.TestTimeout = 10000;
                    parameters.RfPath = MtkRadiatedWCDMARxV2Parameters.RxPath.Main;
                    #endregion

                    MtkRadiatedWCDMARxV2 Gsm850_RxTest = new MtkRadiatedWCDMARxV2(parameters);
                    // The signal generator is the test set read from the shared cache under the
                    // key "testSet".
                    Gsm850_RxTest.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                    Gsm850_RxTest.SetCalTable(rfCalTable);
                    Gsm850_RxTest.SetModel(device.Model);
                    Gsm850_RxTest.SetPortNumber(device.PortNumber);
                    Gsm850_RxTest.Execute();

                    // The signal level goes into the ProcessReadings parameter named TxPower; any
                    // result other than Passed replaces res.
                    sr = ProcessReadings(Gsm850_RxTest.SignalLevelReading, device, nsft.RunningCalibration, parameters);
                    if (sr != StepResult.Passed)
                    {
                        res = sr;
                    }
                }
                catch (Exception e)
                {
                    // The message and stack trace are logged as an error, and the step is marked
                    // Failed while the loop continues.
                    Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    res = StepResult.Failed;
                }
            }
            #endregion

            return res;
        }

        #region readings processing
        /// <summary>
        /// Checks the reading against the limits keyed "WCDMA_RSSI_" plus the downlink level, for
        /// this band and channel, then logs it.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,
           MtkRadiatedWCDMARxV2Parameters parameters)
        {
            string testIndex = "WCDMA_RSSI_" + parameters.DownlinkLevel;

            StepResult sr = CheckLimits(device, testIndex, parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), TxPower);
            Log.Debug(TAG, "Test Tx Power " + TxPower);

            return sr;
        }

        /// <summary>
        /// Outside calibration this defers to the three-argument overload; in calibration it
        /// computes and stores a downlink cal factor instead.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isCalibration,
           MtkRadiatedWCDMARxV2Parameters parameters)
        {
            StepResult ret = StepResult.Unknown;

            if (isCalibration)
            {
                // get model Limits
                string testIndex = "WCDMA_RSSI_" + parameters.DownlinkLevel;
                // GetLSL and GetUSL supply the limits for the same key the normal check uses, and
                // the target is their midpoint: 50 and 70 give 50 + (70 - 50) / 2 = 60.
                double LowLimit = this.GetLSL(device, testIndex);
                double HighLimit = this.GetUSL(device, testIndex);
                double targetPower = LowLimit + ((HighLimit - LowLimit) / 2);
                double calFactorToStore = -99.9;
                double previousCalFactor = -99.9;
                
                // Run Existing Cal Factor 
                List<string>  existingCalFactors = new List<string>();
                // Takes the first entry for this model, WCDMA, band and downlink channel and
                // parses its second comma-separated field; an exception here is caught in TestRun
                // and fails the channel.
                previousCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.WCDMA.ToString(), parameters.MtkSelectedBand.ToString(), RfDirection.Downlink, parameters.MtkSelectedChannel.ToString())[0].Split(',')[1]);
                Log.Debug(TAG, "Calibrate-Original CAL Factor = " + previousCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // With factor 40, target 60 and measured level 58, the new factor is 40 - (60 -
                // 58) = 38.
                calFactorToStore = previousCalFactor - (targetPower - TxPower);
                Log.Debug(TAG, "Calibrate-Target = " + targetPower);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactorToStore);

                // The range-check key looks like "Pathloss_For_WCDMA_BC8_Downlink_2937", and the
                // bounds are the cal table's allowed factor range.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.MtkSelectedBand.ToString(), RfDirection.Downlink.ToString(), parameters.MtkSelectedChannel.ToString()), calFactorToStore, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                // The record is model, band, direction, channel and factor joined by commas, with
                // the direction written as the enum name "Downlink".
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.MtkSelectedBand + "," + RfDirection.Downlink.ToString() + "," + parameters.MtkSelectedChannel + "," + calFactorToStore);
                // A calibration pass is reported as Passed once the factor has been handed to the
                // cal table.
                ret = StepResult.Passed;
            }
            else
            {
                ret = ProcessReadings(TxPower, device, parameters);
            }
            return ret;
        }
        #endregion
    }
}
