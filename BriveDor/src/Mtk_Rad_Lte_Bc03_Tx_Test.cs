/*
 * Runs a radiated LTE band 3 transmit-power test on an MTK device for each configured channel. On
 * a normal run it checks the measured power against model limits; in calibration mode it instead
 * works out and stores a new uplink path-loss factor. TestRun uses a Testapplication_NSFT only to
 * learn whether calibration is running. For each channel it then assembles measurement and test
 * parameters, runs MtkRadiatedLteTxV2 against the cached power meter and hands its powerReading to
 * ProcessReadings. The four-argument ProcessReadings chooses between calibration and the
 * three-argument limit check, and every channel's result folds into one StepResult.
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
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Test step for the LTE band 3 uplink; rfCalTable, powerMeter, GetDefaultString and
    /// CheckLimits come from RfTest, not from this class.
    /// </summary>
    public class Mtk_Rad_Lte_Bc03_Tx_Test : RfTest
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
            // Starts as Passed and is overwritten only by a channel that does not pass, so the
            // step passes only if every channel passes; with several failures the last one's
            // result is kept.
            StepResult res = StepResult.Passed;

            // Set before any measurement so the static UnitTrackId holds this device's serial
            // number while the test application runs.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            Testapplication_NSFT nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // The calibration decision is read from the cache once and copied into
            // RunningCalibration, which every channel iteration below passes to ProcessReadings.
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
            // The channel list comes from the device's default string, falling back to
            // "19200,19949", and is split on commas, so the default yields two iterations; an
            // empty or non-numeric entry makes Convert.ToInt32 throw for that channel only.
            channelValues = GetDefaultString(device, "Lte_Bc03_Tx_TestChannels", "19200,19949").Trim().Split(',');


            // Each channel gets freshly built parameter and test objects; an exception in one
            // iteration is caught inside the loop, marks the step Failed and the loop carries on
            // with the next channel.
            for (int i = 0; i < channelValues.Length; i++)
            {

            StepResult sr = StepResult.Passed;
                try
                {
                    #region Tx Power Measurement Parameter Setup
                    MeasureProcessParameters MeasureProcessTxPower = new MeasureProcessParameters();

                    // Configures a stable, averaged TX_POWER measurement; pass or fail is decided
                    // afterwards by ProcessReadings against the model limits, not by this measure
                    // process.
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

                    MtkRadiatedLteTxV2Parameters parameters = new MtkRadiatedLteTxV2Parameters(); // allocate new object to avoid reload of dll
                    parameters.TestName = TAG; // log file name

                    #region general limits for power monitor EPO
                    TestSpec StatusSpec = new TestSpec();
                    StatusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = StatusSpec;
                    #endregion

                    parameters.MeasureProcessTxPower = MeasureProcessTxPower;

                    #region model limits

                    // get model limits
                    string keyPrefix = "LTE_TX_POWER";
                    // The keys become "Limit_LTE_TX_POWER_Min" and "Limit_LTE_TX_POWER_Max" in
                    // device.ModelDetails; if either is missing, the NotSupportedException below
                    // is caught by the loop and fails this channel.
                    string testIndex = String.Format("Limit_{0}_Min", keyPrefix);
                    string testIndex1 = String.Format("Limit_{0}_Max", keyPrefix);

                    if (!device.ModelDetails.ContainsKey(testIndex) || !device.ModelDetails.ContainsKey(testIndex1))
                        throw new NotSupportedException(String.Format("Limits not found for {0} in model {1} details ({2} & {3})", keyPrefix, device.Model, testIndex, testIndex1));

                    // double.Parse uses the current culture, so the model values must be written
                    // in that culture's number format; a non-numeric value throws and fails the
                    // channel.
                    double limitLow = double.Parse(device.ModelDetails[testIndex]);
                    double limitHigh = double.Parse(device.ModelDetails[testIndex1]);

                    TestSpec spec = new TestSpec();
                    // The high limit is passed first; calibration later reads
                    // MeasuredPower.HighLimit and LowLimit back from this spec to compute its
                    // target power.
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
                    parameters.MtkSelectedBand = RfBand.LTE_BC3;
                    // Only the channel changes between iterations; every other setting below is
                    // the same for all channels.
                    parameters.MtkSelectedChannel = Convert.ToInt32(channelValues[i]);
                    parameters.MtkPcl = 22;
                    parameters.MtkLteTechnology = SignalType.LTE_FDD;
                    parameters.MtkTimeOut = 5000;
                    parameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                    parameters.UplinkFreqOffset = 0.09;
                    parameters.RfPath = MtkRadiatedLteTxV2Parameters.RxPath.Main;

                    #endregion

                    MtkRadiatedLteTxV2 Lte900_TxTest = new MtkRadiatedLteTxV2(parameters);
                    // The power meter comes from the shared cache under the key "powerMeter", and
                    // the same lookup also fills the inherited powerMeter field.
                    Lte900_TxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    Lte900_TxTest.SetCalTable(rfCalTable);
                    Lte900_TxTest.SetModel(device.Model);
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    Lte900_TxTest.Execute();

                    // powerReading is read only after Execute returns, and the calibration flag
                    // decides how ProcessReadings treats it.
                    sr = ProcessReadings(Lte900_TxTest.powerReading, device, nsft.RunningCalibration, parameters);
                    if (sr != StepResult.Passed)
                    {
                        res = sr;
                    }

                }                

                catch (Exception e)
                {
                    // The exception's message and stack trace go to the error log, and res becomes
                    // Failed even if later channels pass.
                    Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    res = StepResult.Failed;
                }
                #endregion test run
            }

            return res;
        }
        #region readings processing
        /// <summary>
        /// Normal path: checks the power against the "LTE_TX_POWER" limits for this band and
        /// channel, passed as the band name and channel number in string form, then logs the
        /// reading.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,
           MtkRadiatedLteTxV2Parameters parameters)
        {
            StepResult sr = CheckLimits(device, "LTE_TX_POWER", parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), TxPower);
            Log.Debug(TAG, "Test Tx Power " + TxPower);
            
            return sr;
        }

        /// <summary>
        /// Outside calibration this defers to the three-argument overload; in calibration it turns
        /// the measured power into a new uplink cal factor instead of judging the device.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,bool isCalibration,
           MtkRadiatedLteTxV2Parameters parameters)
        {
            StepResult ret = StepResult.Unknown;
            if (isCalibration)
            {

                // The target is the midpoint of the model limits; for example, limits 20 and 24
                // give (24 - 20) / 2 + 20 = 22.
                double targetPower = (parameters.MeasuredPower.HighLimit - parameters.MeasuredPower.LowLimit) / 2 + parameters.MeasuredPower.LowLimit;
                double calFactorToStore = -99.9;
                double previousCalFactor = -99.9;
                
                // Run Existing Cal Factor 
                List<string>  existingCalFactors = new List<string>();
                // Takes the first entry returned for this model, LTE_FDD, band and uplink channel
                // and parses its second comma-separated field as the current factor; an exception
                // here is caught in TestRun and fails the channel.
                previousCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.LTE_FDD.ToString(), parameters.MtkSelectedBand.ToString(), RfDirection.Uplink, parameters.MtkSelectedChannel.ToString())[0].Split(',')[1]);
                Log.Debug(TAG, "Calibrate-Original CAL Factor = " + previousCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // The old factor is shifted by how far the measurement missed the target: with
                // factor 30, target 22 and measured 21, 30 - (22 - 21) = 29.
                calFactorToStore = previousCalFactor - (targetPower - TxPower);
                Log.Debug(TAG, "Calibrate-Target = " + targetPower);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactorToStore);

                // An out-of-range factor is not stored and the range check result is returned.
                StepResult calCheck = CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.MtkSelectedBand.ToString(), RfDirection.Uplink.ToString(), parameters.MtkSelectedChannel.ToString()), calFactorToStore, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                if (calCheck != StepResult.Passed)
                {
                    return calCheck;
                }
                // The stored record is comma-separated: model, band name, "Uplink", channel and
                // factor, for example ending in ",LTE_BC3,Uplink,19200,29".
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.MtkSelectedBand + ",Uplink," + parameters.MtkSelectedChannel + "," + calFactorToStore);

                
                // A calibration run that stores a factor reports Passed, whatever the measured
                // power was.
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
