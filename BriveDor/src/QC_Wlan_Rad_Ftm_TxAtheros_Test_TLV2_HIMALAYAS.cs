/*
 * Radiated WLAN transmit-power test steps for the 2.4 GHz and 5 GHz bands, one class each,
 * following the same flow. TestRun reads a comma-separated channel list from the device defaults.
 * For each channel it builds a fresh parameter set, hands it to a
 * QualcommWlanRadiatedTxAtherosV2_2 measurement wired to the cached power meter and the RF cal
 * table, and executes it, retrying as configured. Each power reading goes to ProcessReadings. In
 * calibration, that method derives a new uplink cal factor from the stored one and saves it if it
 * is within limits; otherwise it checks the measured power against limits. ProcessReadings reads
 * the channel's settings from the wlanTxTestParameters field, which TestRun must set for the
 * current channel first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using testapplication;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using Moto;
using MeasureProcessing;
using QualcommCommands;


namespace BriveDor
{
    /// <summary>
    /// The 2.4 GHz variant: channel 6 by default, CCK mode at the 54M rate, and three calibration
    /// runs per channel by default.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_Test_TLV2_HIMALAYAS : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        #region " User defined property"
        protected ICitUser citUser;
        /// <summary>
        /// Replaced for each channel in TestRun and read by ProcessReadings for the target power,
        /// band and channel.
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosV2_2Parameters wlanTxTestParameters;
        protected ZendaZa.SignalType technology = SignalType.WLAN;

        protected Pritatro.NexTestEquipment.TestSet.RfBand wlanBand = RfBand.WLAN_80211_2_4G;

        #endregion

        #region " Test Run"
        /// <summary>
        /// Runs every channel even after a failure. The step passes only if every channel passes;
        /// otherwise it holds the result of the most recent channel that did not pass, and an
        /// exception counts as Failed.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            
            Testapplication_NSFT nsft = new Testapplication_NSFT();
            String[] channelArr = null;

            // The key is the band name plus _TestChannels, e.g. WLAN_80211_2_4G_TestChannels; a
            // value of 1,6,11 gives three channels. An empty value gives one empty entry, whose
            // conversion throws and fails that channel.
            channelArr = this.GetDefaultString(device, wlanBand.ToString() + "_TestChannels", "6").Trim().Split(new char[] { ',' });

            for (int i = 0; i < channelArr.Length; i++)
            {
                // Starts as Failed, so a channel whose retry count is zero, and which therefore
                // never runs, counts as failed.
                StepResult ChannelResult = StepResult.Failed;
                try
                {
                    #region


                    // Stable-reading settings: five readings, at most 0.5 apart, at 0.1
                    // resolution, averaged, with a timeout of 10. The limits stay NaN here; pass
                    // or fail comes from CheckLimits in ProcessReadings.
                    MeasureProcessParameters powerMeasurementParameters = new MeasureProcessParameters();
                    powerMeasurementParameters.MeasureCriteria = MeasureCriteria.Stable;
                    powerMeasurementParameters.MeasureReturnType = MeasureReturnType.Average;
                    powerMeasurementParameters.ProcessName = "TX_POWER";
                    powerMeasurementParameters.ReadingsToMeetCriteria = 5;
                    powerMeasurementParameters.Resolution = 0.1;
                    powerMeasurementParameters.StabilityMaxDeltaAllowed = 0.5;
                    powerMeasurementParameters.Timeout = 10;
                    powerMeasurementParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                    powerMeasurementParameters.HighLimit = Double.NaN;
                    powerMeasurementParameters.LowLimit = Double.NaN;

                    // A new object per channel, so no setting carries over from the previous
                    // channel. It is stored in the field rather than a local because
                    // ProcessReadings reads it.
                    wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2_2Parameters();
                    wlanTxTestParameters.MeasureProcessTxPower = powerMeasurementParameters;
                    wlanTxTestParameters.WlanBand = wlanBand;
                    // Convert.ToInt32 throws on a non-numeric entry, and the catch below turns
                    // that into a failed channel.
                    wlanTxTestParameters.WlanChannel = System.Convert.ToInt32(channelArr[i]);

                    wlanTxTestParameters.DelayAfterTXOn = 0;
                    wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    wlanTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                    wlanTxTestParameters.MeasureEvm = YesNoParameter.No;
                    wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;
                    wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                    wlanTxTestParameters.OutputPower = 15;
                    wlanTxTestParameters.PacketSize = 1500;
                    wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType._802_11_Complaint;
                    wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;
                    // The command route comes from the device defaults and is true when unset.
                    wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);

                    wlanTxTestParameters.Standard = Pritatro.NexTestEquipment.TestSet.WlanStandardType.WLAN_80211_G;
                    wlanTxTestParameters.DataRate = Pritatro.NexTestEquipment.TestSet.WlanDataRateType._54M;
                    wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.CCK;

                    // Built only after every parameter is set, because its constructor copies the
                    // command-router choice into its commands.
                    QualcommWlanRadiatedTxAtherosV2_2 wlanRadRfTest = new QualcommWlanRadiatedTxAtherosV2_2(wlanTxTestParameters);
                    wlanRadRfTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));


                    wlanRadRfTest.SetCalTable(rfCalTable);
                    wlanRadRfTest.SetModel(device.Model);
                    wlanRadRfTest.SetPortNumber(device.PortNumber);
                    wlanRadRfTest.SetInterfaceType(RfTest.deviceInterfaceType);
                    // Also stores the cached meter in the inherited powerMeter field; the
                    // measurement already received its own reference above.
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    // In calibration every run executes and is processed, with no early exit, and
                    // only the last run's result counts. Each passing run stores a new factor
                    // through ProcessReadings.
                    if (nsft.RunningCalibration)
                    {
                        int retryTimesCalibration = GetDefault(device, "RetryTimes_On_Wlan_Cal", 3);

                        for (int retryCal = 0; retryCal < retryTimesCalibration; retryCal++)
                        {
                            wlanRadRfTest.Execute();
                            ChannelResult = ProcessReadings(wlanRadRfTest.powerReading, device, nsft.IsRunningCalibration(cache));
                            // Pauses 2 s after every calibration run, including the last.
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                    else
                    {
                        // Outside calibration the measurement is repeated only while it fails, up
                        // to this count, which defaults to 2.
                        int retryTimesFail = GetDefault(device, "RetryTimes_On_Wlan_Fail", 2);
                        for (int retryCal = 0; retryCal < retryTimesFail; retryCal++)
                        {
                            wlanRadRfTest.Execute();
                            ChannelResult = ProcessReadings(wlanRadRfTest.powerReading, device, nsft.IsRunningCalibration(cache));
                            if (ChannelResult == StepResult.Passed)
                                break;

                            // Reached only after a failed attempt, including the final one.
                            System.Threading.Thread.Sleep(2000);
                        }
                    }

                    // A passing channel never clears an earlier channel's failure.
                    if (ChannelResult != StepResult.Passed)
                    {
                        result = ChannelResult;
                    }

                    #endregion


                }
                catch (Exception err)
                {
                    // An exception in setup, the measurement or ProcessReadings fails the step at
                    // debug-level logging only, and the loop moves on to the next channel.
                    Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + err.Message + Environment.NewLine + err.StackTrace);
                    result = StepResult.Failed;

                }


            }

            return result;
        }
        #endregion

        #region" ProcessReadings"
        /// <summary>
        /// Returns pass or fail for one reading. In calibration it checks and saves a derived cal
        /// factor; otherwise it checks the power itself.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult returnResult = StepResult.Passed;

            if (isRunningCalibration)
            {
                double desiredPower = wlanTxTestParameters.OutputPower;
                double newCalFactor = -99.9;
                // Replaced by the second comma-separated field of the first entry that the cal
                // table returns for this model, WLAN, band, uplink and channel. An empty result or
                // an entry without a comma throws, which TestRun counts as a failed channel.
                double oldCalFactor = -99.9;

                List<string> calfactorList = new List<string>();

                // Calibrate target power
                //
                // (MeasuredPowerInCAL - DesiredOutputPower) + CALtableLoss, calculated new CALtable loss.

                //get old cal factor
                oldCalFactor = System.Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString())[0].Split(new char[] { ',' })[1]);
                Moto.Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + oldCalFactor);
                Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                // Shifts the stored factor by how far the measurement fell short of the target.
                // Example: stored 30.0, target 15 and measured 14.2 give 30.0 - (15 - 14.2) =
                // 29.2; a measurement of 15.5 gives 30.5.
                newCalFactor = oldCalFactor - (desiredPower - TxPower);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + desiredPower);
                // Limits are keyed by the parameters' Band and Channel properties, while the table
                // lookup and the stored record use WlanBand and WlanChannel.
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + newCalFactor);

                // The new factor is stored only when it passes its limits.
                returnResult = CheckLimits(device, "WLAN_2.4GHZ_Cal", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), newCalFactor);
                // The record is model, band, Uplink, channel and factor, separated by commas.
                if (returnResult == StepResult.Passed)
                    rfCalTable.StoreCalFactor(device.Model + "," +
                                  wlanTxTestParameters.WlanBand + ",Uplink," +
                                  wlanTxTestParameters.WlanChannel + "," +
                                  newCalFactor);

            }
            else
            {
                // Outside calibration the measured power itself is checked against the WLAN_2.4GHZ
                // limits.
                returnResult = CheckLimits(device, "WLAN_2.4GHZ", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), TxPower);

                Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return returnResult;
        }
        #endregion
    }

    /// <summary>
    /// The 5 GHz variant: channel 149 by default, OFDM mode at VHT_MCS0, and two calibration runs
    /// per channel by default. Otherwise it follows the 2.4 GHz class step for step.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_Test_TLV2_HIMALAYAS : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        #region " User defined property"
        protected ICitUser citUser;
        protected QualcommWlanRadiatedTxAtherosV2_2Parameters wlanTxTestParameters;
        protected ZendaZa.SignalType technology = SignalType.WLAN;

        protected Pritatro.NexTestEquipment.TestSet.RfBand wlanBand = RfBand.WLAN_80211_5G;

        #endregion

        #region " Test Run"
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            Testapplication_NSFT nsft = new Testapplication_NSFT();
            String[] channelArr = null;

            // The default list is the single channel 149, and the key is
            // WLAN_80211_5G_TestChannels.
            channelArr = this.GetDefaultString(device, wlanBand.ToString() + "_TestChannels", "149").Trim().Split(new char[] { ',' });

            for (int i = 0; i < channelArr.Length; i++)
            {
                // Stays Failed until a run passes, so a retry count of zero leaves the channel
                // failed.
                StepResult channelResult = StepResult.Failed;
                try
                {
                    MeasureProcessParameters txPowerSettings = new MeasureProcessParameters();
                    txPowerSettings.MeasureCriteria = MeasureCriteria.Stable;
                    txPowerSettings.MeasureReturnType = MeasureReturnType.Average;
                    txPowerSettings.ProcessName = "TX_POWER";
                    txPowerSettings.ReadingsToMeetCriteria = 5;
                    txPowerSettings.Resolution = 0.1;
                    txPowerSettings.StabilityMaxDeltaAllowed = 0.5;
                    txPowerSettings.Timeout = 10;
                    txPowerSettings.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                    txPowerSettings.HighLimit = Double.NaN;
                    txPowerSettings.LowLimit = Double.NaN;

                    wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2_2Parameters();
                    wlanTxTestParameters.MeasureProcessTxPower = txPowerSettings;
                    wlanTxTestParameters.WlanBand = wlanBand;
                    wlanTxTestParameters.WlanChannel = System.Convert.ToInt32(channelArr[i]);

                    wlanTxTestParameters.DelayAfterTXOn = 0;
                    wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    wlanTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                    wlanTxTestParameters.MeasureEvm = YesNoParameter.No;
                    wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;
                    wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                    wlanTxTestParameters.OutputPower = 15;
                    wlanTxTestParameters.PacketSize = 1500;
                    wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType._802_11_Complaint;
                    wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;
                    wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);

                    wlanTxTestParameters.Standard = Pritatro.NexTestEquipment.TestSet.WlanStandardType.WLAN_80211_G;
                    // OFDM at VHT_MCS0 here, where the 2.4 GHz class uses CCK at 54M; the other
                    // settings match.
                    wlanTxTestParameters.DataRate = Pritatro.NexTestEquipment.TestSet.WlanDataRateType.VHT_MCS0;
                    wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.OFDM;

                    QualcommWlanRadiatedTxAtherosV2_2 radiatedTest = new QualcommWlanRadiatedTxAtherosV2_2(wlanTxTestParameters);
                    radiatedTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    radiatedTest.SetCalTable(rfCalTable);
                    radiatedTest.SetModel(device.Model);
                    radiatedTest.SetPortNumber(device.PortNumber);
                    radiatedTest.SetInterfaceType(RfTest.deviceInterfaceType);
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    if (nsft.RunningCalibration)
                    {
                        // Defaults to 2 here, against 3 in the 2.4 GHz class, under the same key.
                        int calibrationRuns = GetDefault(device, "RetryTimes_On_Wlan_Cal", 2);

                        for (int run = 0; run < calibrationRuns; run++)
                        {
                            radiatedTest.Execute();
                            channelResult = ProcessReadings(radiatedTest.powerReading, device, nsft.IsRunningCalibration(cache));
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                    else
                    {
                        int attempts = GetDefault(device, "RetryTimes_On_Wlan_Fail", 2);
                        for (int attempt = 0; attempt < attempts; attempt++)
                        {
                            radiatedTest.Execute();
                            channelResult = ProcessReadings(radiatedTest.powerReading, device, nsft.IsRunningCalibration(cache));
                            if (channelResult == StepResult.Passed)
                                break;

                            System.Threading.Thread.Sleep(2000);
                        }
                    }

                    // The step result keeps the most recent channel result that did not pass.
                    if (channelResult != StepResult.Passed)
                    {
                        result = channelResult;
                    }
                }
                catch (Exception err)
                {
                    // The step fails, and the next channel still runs.
                    Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + err.Message + Environment.NewLine + err.StackTrace);
                    result = StepResult.Failed;
                }
            }

            return result;
        }
        #endregion

        #region" ProcessReadings"
        /// <summary>
        /// Same calculation as the 2.4 GHz class, using the WLAN_5GHZ_Cal and WLAN_5GHZ limit
        /// names.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult returnResult = StepResult.Passed;

            if (isRunningCalibration)
            {
                double targetPower = wlanTxTestParameters.OutputPower;
                double calculatedLoss = -99.9;
                // Replaced by the second comma-separated field of the first cal table entry for
                // this model, WLAN, band, uplink and channel. A missing entry or field throws,
                // which TestRun counts as a failed channel.
                double storedLoss = -99.9;

                List<string> calfactorList = new List<string>();

                // Calibrate target power
                //
                // (MeasuredPowerInCAL - DesiredOutputPower) + CALtableLoss, calculated new CALtable loss.

                //get old cal factor
                storedLoss = System.Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString())[0].Split(new char[] { ',' })[1]);
                Moto.Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + storedLoss);
                Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                // Example: stored 28.0, target 15 and measured 16.0 give 28.0 - (15 - 16.0) =
                // 29.0.
                calculatedLoss = storedLoss - (targetPower - TxPower);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + targetPower);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calculatedLoss);

                // The factor is stored only when it is within limits.
                returnResult = CheckLimits(device, "WLAN_5GHZ_Cal", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), calculatedLoss);
                if (returnResult == StepResult.Passed)
                    rfCalTable.StoreCalFactor(device.Model + "," +
                                  wlanTxTestParameters.WlanBand + ",Uplink," +
                                  wlanTxTestParameters.WlanChannel + "," +
                                  calculatedLoss);
            }
            else
            {
                // Checks the measured power itself against the WLAN_5GHZ limits.
                returnResult = CheckLimits(device, "WLAN_5GHZ", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), TxPower);

                Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return returnResult;
        }
        #endregion
    }
}
