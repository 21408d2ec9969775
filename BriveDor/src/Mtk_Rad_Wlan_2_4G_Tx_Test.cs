/*
 * Runs a radiated 2.4 GHz WLAN transmit-power test on an MTK device for each configured channel.
 * On a normal run it checks the power against the model's "WLAN_2.4GHZ" limits; in calibration
 * mode it stores a new uplink path-loss factor instead. TestRun keeps a Testapplication_NSFT in a
 * field only for the calibration flag. For each channel it initialises the PnP manager for the
 * device's port, runs MtkRadiatedWlanTxV2 with the cached power meter and passes its powerReading
 * to ProcessReadings. One band value drives both the channel-list key and the band under test.
 */
using Moto;
using ZendaZa;
using BriveDor;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using testcommandsharp;
using MeasureProcessing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using PnPDeviceManagement;

namespace BriveDor
{
    /// <summary>
    /// Test step for the 2.4 GHz WLAN uplink; the cal table, power meter field and limit helpers
    /// come from RfTest.
    /// </summary>
    public class Mtk_Rad_Wlan_2_4G_Tx_Test : RfTest
    {
        /// <summary>
        /// Created anew at the start of each TestRun; only its RunningCalibration flag is used
        /// after setup.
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
            // This single band value builds the channel-list key below and is also set as
            // MtkSelectedBand, so changing it changes both.
            RfBand selectedBand = RfBand.WLAN_80211_2_4G;
            // Starts as Passed and takes the result of any channel that does not pass; the last
            // failure is what gets returned.
            StepResult res = StepResult.Passed;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // The calibration mode is fixed for the whole run and applied to every channel.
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
            // The key becomes the band name plus "_TestChannels" (for example
            // "WLAN_80211_2_4G_TestChannels"), and the default "6" gives a single iteration on
            // channel 6.
            channelValues = GetDefaultString(device, selectedBand + "_TestChannels", "6").Trim().Split(',');

            // Every channel is tested independently; an exception inside the body fails the step
            // without stopping later channels.
            for (int i = 0; i < channelValues.Length; i++)
            {
                StepResult sr = StepResult.Passed;
                try
                {
                    #region Tx Power Measurement Parameter Setup  
                    MeasureProcessParameters MeasureProcessTxPower = new MeasureProcessParameters();

                    // Requests a stable, averaged TX_POWER reading; the pass or fail decision is
                    // made later against the model limits.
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

                    MtkRadiatedWlanTxV2Parameters parameters = new MtkRadiatedWlanTxV2Parameters(); // allocate new object to avoid reload of dll
                    parameters.TestName = TAG; // log file name
                    #region general limits for power monitor EPO
                    TestSpec StatusSpec = new TestSpec();
                    StatusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = StatusSpec;
                #endregion

                    parameters.MeasureProcessTxPower = MeasureProcessTxPower;

                #region model limits

                    // get model limits
                    string keyPrefix = "WLAN_2.4GHZ";
                    // Looks up "Limit_WLAN_2.4GHZ_Min" and "Limit_WLAN_2.4GHZ_Max"; a missing key
                    // throws NotSupportedException and fails the channel.
                    string testIndex = String.Format("Limit_{0}_Min", keyPrefix);
                    string testIndex1 = String.Format("Limit_{0}_Max", keyPrefix);

                    if (!device.ModelDetails.ContainsKey(testIndex) || !device.ModelDetails.ContainsKey(testIndex1))
                        throw new NotSupportedException(String.Format("Limits not found for {0} in model {1} details ({2} & {3})", keyPrefix, device.Model, testIndex, testIndex1));

                    // double.Parse uses the current culture, so a malformed model value throws and
                    // fails the channel.
                    double limitLow = double.Parse(device.ModelDetails[testIndex]);
                    double limitHigh = double.Parse(device.ModelDetails[testIndex1]);

                    TestSpec spec = new TestSpec();
                    // The high limit is passed first; calibration later reads the target midpoint
                    // from MeasuredPower's HighLimit and LowLimit.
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
                    parameters.MtkSelectedBand = selectedBand;
                    parameters.MtkAntenna = 0;
                    // Only the channel varies between iterations; antenna, offset, power level,
                    // rate and timeout are fixed.
                    parameters.MtkSelectedChannel = Convert.ToInt32(channelValues[i]);
                    parameters.MtkWlanOffset = 0;
                    parameters.MtkPcl = 18;
                    parameters.MtkWlanRate = 507;
                    parameters.MtkTimeOut = 10000;
                    parameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
          
                    // The PnP manager is initialised with the device's port on every iteration,
                    // before the WLAN test object is built.
                    testcommandclass.InitializePNPManager(device.PortNumber);
                #endregion

                    MtkRadiatedWlanTxV2 Gsm850_TxTest = new MtkRadiatedWlanTxV2(parameters);
                    // The power meter is read from the cache under "powerMeter" and also assigned
                    // to the inherited powerMeter field.
                    Gsm850_TxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    Gsm850_TxTest.SetCalTable(rfCalTable);
                    Gsm850_TxTest.SetModel(device.Model);
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    Gsm850_TxTest.Execute();
                
                    // powerReading is read after Execute returns; a non-Passed result replaces
                    // res.
                    sr = ProcessReadings(Gsm850_TxTest.powerReading, device, nsft.RunningCalibration, parameters);
                    if (sr != StepResult.Passed)
                    {
                        res = sr;
                    }
                }                
                catch (Exception e)
                {
                    // Here the exception goes to the debug log, not the error log, with its stack
                    // trace, and the step becomes Failed.
                    Log.Debug(TAG," Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                    res = StepResult.Failed;
                }
            }
            #endregion test run
            return res;
        }
        #region readings processing
        /// <summary>
        /// Normal path: checks the power against the "WLAN_2.4GHZ" limits for this band and
        /// channel, then logs the reading.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,
           MtkRadiatedWlanTxV2Parameters parameters)
        {
            StepResult sr = CheckLimits(device, "WLAN_2.4GHZ", parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), TxPower);
            Log.Debug(TAG,"WLAN test TX Power " + TxPower);
            return sr;
        }

        /// <summary>
        /// Outside calibration this defers to the three-argument overload; in calibration it
        /// derives and stores an uplink cal factor.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,bool isCalibration,
           MtkRadiatedWlanTxV2Parameters parameters)
        {
            StepResult ret = StepResult.Unknown;

            if (isCalibration)
            {

                // The target is the limits' midpoint; for example, limits 14 and 20 give (20 - 14)
                // / 2 + 14 = 17.
                double targetPower = (parameters.MeasuredPower.HighLimit - parameters.MeasuredPower.LowLimit) / 2 + parameters.MeasuredPower.LowLimit;
                double calFactorToStore = -99.9;
                double previousCalFactor = -99.9;
                
                // Run Existing PL  
                List<string>  existingCalFactors = new List<string>();
                // Parses the second comma-separated field of the first entry for this model, WLAN,
                // band and uplink channel; if this throws, TestRun's catch fails the channel.
                previousCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.WLAN.ToString(), parameters.MtkSelectedBand.ToString(), RfDirection.Uplink, parameters.MtkSelectedChannel.ToString())[0].Split(',')[1]);
                Log.Debug(TAG, "Calibrate-Original CAL Factor = " + previousCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // With old factor 35, target 17 and measured 15, the new factor is 35 - (17 - 15)
                // = 33.
                calFactorToStore = previousCalFactor - (targetPower - TxPower);
                Log.Debug(TAG, "Calibrate-Target = " + targetPower);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactorToStore);

                // The range-check key looks like "Pathloss_For_WLAN_80211_2_4G_Uplink_6", checked
                // against the cal table's allowed factor bounds.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.MtkSelectedBand.ToString(), RfDirection.Uplink.ToString(), parameters.MtkSelectedChannel.ToString()), calFactorToStore, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                // The record stored is model, band name, "Uplink", channel and factor, joined by
                // commas.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.MtkSelectedBand + ",Uplink," + parameters.MtkSelectedChannel + "," + calFactorToStore);

                // The calibration branch reports Passed after storing the factor.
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
