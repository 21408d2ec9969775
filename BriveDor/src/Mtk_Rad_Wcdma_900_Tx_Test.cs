/*
 * Runs a radiated WCDMA band 8 maximum transmit-power test on an MTK device for each configured
 * channel. On a normal run it checks the power against the model's "WCP_MAX_POWER" limits; in
 * calibration mode it stores a new uplink path-loss factor instead. TestRun keeps a
 * Testapplication_NSFT in a field but uses it only for the calibration flag. For each channel it
 * builds MtkRadiatedWCDMATxV2 with the cached power meter and passes its powerReading to
 * ProcessReadings. The model limits serve both as the pass range and as the source of the
 * calibration target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;
using BriveDor;
using Pritatro.NexTestEquipment;
using System.Windows.Forms;
using System.Diagnostics;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using testcommandsharp;
using MeasureProcessing;
using PnPDeviceManagement;

namespace BriveDor
{
    /// <summary>
    /// Test step for the WCDMA band 8 uplink; the cal table, power meter field and limit helpers
    /// come from RfTest.
    /// </summary>
    public class Mtk_Rad_Wcdma_900_Tx_Test : RfTest
    {
        /// <summary>
        /// Replaced with a new instance at the start of every TestRun; after setup only its
        /// RunningCalibration flag is read.
        /// </summary>
        protected Testapplication_NSFT nsft;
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
            // Starts as Passed, and any channel that does not pass overwrites it, so a later
            // passing channel never clears an earlier failure.
            StepResult res = StepResult.Passed;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // The calibration decision is taken once per run, and every channel uses the same
            // mode.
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
            // The default "2712,2863" yields two channels; a blank or non-numeric entry makes
            // Convert.ToInt32 throw and fails only that channel.
            channelValues = GetDefaultString(device, "Wcdma_900_Tx_TestChannels", "2712,2863").Trim().Split(',');


            // Each iteration builds its own objects, and the catch at the end of the body keeps
            // one channel's exception from stopping the rest.
            for (int i = 0; i < channelValues.Length; i++)
            {
                StepResult sr = StepResult.Passed;
                try
                {
                    #region Tx Power Measurement Parameter Setup
                    MeasureProcessParameters MeasureProcessTxPower = new MeasureProcessParameters();

                    // Asks for a stable, averaged TX_POWER reading; judging it against limits is
                    // left to ProcessReadings.
                    MeasureProcessTxPower.MeasureCriteria = MeasureCriteria.Stable;
                    MeasureProcessTxPower.MeasureReturnType = MeasureReturnType.Average;
                    MeasureProcessTxPower.ProcessName = "TX_POWER"; ;
                    MeasureProcessTxPower.ReadingsToMeetCriteria = 5;
                    MeasureProcessTxPower.Resolution = 0.1;
                    MeasureProcessTxPower.StabilityMaxDeltaAllowed = 0.5; // separate from limits
                    MeasureProcessTxPower.Timeout = 10; // seconds
                    MeasureProcessTxPower.LoggingHandler = Testapplication.Logger.LogMessage;
                    MeasureProcessTxPower.HighLimit = double.NaN; // no limits, just test to meet criteria
                    MeasureProcessTxPower.LowLimit = double.NaN;
                    #endregion

                    MtkRadiatedWCDMATxV2Parameters parameters = new MtkRadiatedWCDMATxV2Parameters(); // allocate new object to avoid reload of dll
                    parameters.TestName = TAG; // log file name

                    #region general limits for power monitor EPO
                    TestSpec StatusSpec = new TestSpec();
                    StatusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = StatusSpec;
                    #endregion

                    parameters.MeasureProcessTxPower = MeasureProcessTxPower;

                    #region model limits

                    // get model limits
                    string keyPrefix = "WCP_MAX_POWER";
                    // Looks up "Limit_WCP_MAX_POWER_Min" and "Limit_WCP_MAX_POWER_Max" in the
                    // model details; a missing key throws NotSupportedException, which the loop's
                    // catch turns into Failed.
                    string testIndex = String.Format("Limit_{0}_Min", keyPrefix);
                    string testIndex1 = String.Format("Limit_{0}_Max", keyPrefix);

                    if (!device.ModelDetails.ContainsKey(testIndex) || !device.ModelDetails.ContainsKey(testIndex1))
                        throw new NotSupportedException(String.Format("Limits not found for {0} in model {1} details ({2} & {3})", keyPrefix, device.Model, testIndex, testIndex1));

                    // double.Parse reads the values in the current culture's number format, so a
                    // malformed value throws and fails the channel.
                    double limitLow = double.Parse(device.ModelDetails[testIndex]);
                    double limitHigh = double.Parse(device.ModelDetails[testIndex1]);

                    TestSpec spec = new TestSpec();
                    // The high limit is passed first; the calibration branch reads
                    // MeasuredPower.HighLimit and LowLimit back from this spec.
                    spec.AddLimits(limitHigh, limitLow);
                    parameters.MeasuredPower = spec;
                    #endregion

                    #region radiatedTx parameters
                    parameters.DisableModule = YesNoParameter.Yes;;
                    parameters.DisplayWarnings = YesNoParameter.Yes;
                    parameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;
                    parameters.MeasFirstOffCurrent = YesNoParameter.No;
                    parameters.MeasModuleDrain = YesNoParameter.No;
                    parameters.MeasTxOffCurrent = YesNoParameter.No;
                    parameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                    parameters.MtkSelectedBand = RfBand.WCDMA_BC8;
                    // The channel is the only per-iteration setting; the DAC and index values
                    // below are fixed.
                    parameters.MtkSelectedChannel = Convert.ToInt32(channelValues[i]);
                    parameters.MtkDac = 0;
                    parameters.Mtkidx = 23;
                    parameters.MtkTimeOut = 2000;
                    parameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                    parameters.RfPath = MtkRadiatedWCDMATxV2Parameters.RxPath.Main;

                    #endregion
                    MtkRadiatedWCDMATxV2 Gsm850_TxTest = new MtkRadiatedWCDMATxV2(parameters);
                    // The power meter is the cached "powerMeter" object, which is also stored in
                    // the inherited powerMeter field.
                    Gsm850_TxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    Gsm850_TxTest.SetCalTable(rfCalTable);
                    Gsm850_TxTest.SetModel(device.Model);
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    Gsm850_TxTest.Execute();

                    // powerReading is taken after Execute returns, and the calibration flag from
                    // nsft selects the processing path.
                    sr = ProcessReadings(Gsm850_TxTest.powerReading, device, nsft.RunningCalibration, parameters);
                    if (sr != StepResult.Passed)
                    {
                        res = sr;
                    }
                }                

                catch (Exception e)
                {
                    // Errors are logged with their stack trace, and the step is forced to Failed.
                    Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    res = StepResult.Failed;
                }
            }
            #endregion test run

            return res;
        }


        #region readings processing
        /// <summary>
        /// Normal path: compares the power with the "WCP_MAX_POWER" limits for this band and
        /// channel, then logs it.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,
           MtkRadiatedWCDMATxV2Parameters parameters)
        {
            StepResult sr = CheckLimits(device, "WCP_MAX_POWER", parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), TxPower);
            Log.Debug(TAG, "Test Tx Power " + TxPower);
            
            return sr;
        }

        /// <summary>
        /// Chooses between storing a calibration factor and the three-argument limit check, based
        /// on isCalibration.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,bool isCalibration,
           MtkRadiatedWCDMATxV2Parameters parameters)
        {
            StepResult ret = StepResult.Unknown;

            if (isCalibration)
            {

                // The target is the midpoint of the model limits; for example, limits 22 and 25
                // give (25 - 22) / 2 + 22 = 23.5.
                double targetPower = (parameters.MeasuredPower.HighLimit - parameters.MeasuredPower.LowLimit) / 2 + parameters.MeasuredPower.LowLimit;
                double calFactorToStore = -99.9;
                double previousCalFactor = -99.9;
                
                // Run Existing Cal Factor 
                List<string>  existingCalFactors = new List<string>();
                // Reads the first entry for this model, WCDMA, band and uplink channel, and parses
                // its second comma-separated field as the old factor; any exception here fails the
                // channel through TestRun's catch.
                previousCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.WCDMA.ToString(), parameters.MtkSelectedBand.ToString(), RfDirection.Uplink, parameters.MtkSelectedChannel.ToString())[0].Split(',')[1]);
                Log.Debug(TAG, "Calibrate-Original CAL Factor = " + previousCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // With old factor 30, target 23.5 and measured 24, the new factor is 30 - (23.5 -
                // 24) = 30.5, raised because the reading came out above target.
                calFactorToStore = previousCalFactor - (targetPower - TxPower);
                Log.Debug(TAG, "Calibrate-Target = " + targetPower);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactorToStore);

                // The range-check key looks like "Pathloss_For_WCDMA_BC8_Uplink_2712" and uses the
                // cal table's allowed minimum and maximum.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.MtkSelectedBand.ToString(), RfDirection.Uplink.ToString(), parameters.MtkSelectedChannel.ToString()), calFactorToStore, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                // Stored as "model,band,Uplink,channel,factor", with the band written by its enum
                // name.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.MtkSelectedBand + ",Uplink," + parameters.MtkSelectedChannel + "," + calFactorToStore);

                
                // The calibration branch reports Passed once the factor has been stored.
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
