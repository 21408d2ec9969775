/*
 * For each configured 5 GHz WLAN channel, builds a radiated TX measurement with fixed tone
 * settings, attaches the cached power meter, the cal table and the device model, port and
 * interface, executes it and judges the measured power. When calibration is running,
 * ProcessReadings turns the power into a new path loss, checks it and stores it in the cal table;
 * otherwise it checks the power itself against the band limit. Channels are measured in order, and
 * a failure or exception on one channel fails the whole step without stopping the remaining
 * channels.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;
using System;
using System.Threading;

namespace BriveDor
{
    /// <summary>
    /// Class for wlan calibration reading at 5GHz band under CAT.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_Test_TLV2 : RfTest
    {
        /// <summary>
        /// ICitUser instance
        /// </summary>
        protected ICitUser citUser;

        /// <summary>
        /// QualcommWlanRadiatedTxAtherosV2Parameters instance
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosV2Parameters wlanTxTestParameters;

        /// <summary>
        /// Current device's technology
        /// </summary>
        protected SignalType technology = SignalType.WLAN;

        /// <summary>
        /// Current test wlan test band
        /// </summary>
        protected RfBand wlanBand = RfBand.WLAN_80211_5G;

        /// <summary>
        /// Get log tag.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Whether external equipment is perfomed test.
        /// </summary>
        /// <param name="device">IDevice instance</param>
        /// <param name="cache">ICache instance</param>
        /// <returns>Test result</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult res = StepResult.Passed;
            // A fresh Testapplication_NSFT object is used only to ask whether calibration is
            // running.
            Testapplication_NSFT test = new Testapplication_NSFT();

            string[] testChannels = null;

            // The default key is the band name plus "_TestChannels"; the comma list defaults to
            // channel 149, and an entry that is not an integer throws in Convert.ToInt32 and fails
            // only that channel.
            testChannels = GetDefaultString(device, this.wlanBand + "_TestChannels", "149").Trim().Split(',');

            for (int i = 0; i < testChannels.Length; i++)
            {
                StepResult measureRes = StepResult.Failed;
                try
                {


                    MeasureProcessing.MeasureProcessParameters measureProcessParameters;

                    measureProcessParameters = new MeasureProcessing.MeasureProcessParameters();

                    // The power measurement is accepted once 5 readings at 0.1 resolution stay
                    // within 0.5 of each other, returning their average, with a Timeout of 10.
                    measureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    measureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    measureProcessParameters.ProcessName = "TX_POWER";
                    measureProcessParameters.ReadingsToMeetCriteria = 5;
                    measureProcessParameters.Resolution = 0.1;
                    measureProcessParameters.StabilityMaxDeltaAllowed = 0.5;
                    measureProcessParameters.Timeout = 10;

                    measureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                    // Limits here are NaN; the pass or fail verdict of this step comes from
                    // ProcessReadings.
                    measureProcessParameters.HighLimit = double.NaN;
                    measureProcessParameters.LowLimit = double.NaN;

                    wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2Parameters();
                    wlanTxTestParameters.MeasureProcessTxPower = measureProcessParameters;

                    wlanTxTestParameters.WlanBand = this.wlanBand;
                    wlanTxTestParameters.WlanChannel = Convert.ToInt32(testChannels[i]);

                    // DisableModule is Yes only for the last channel in the list; with a single
                    // channel, that channel is also the last.
                    if (i == (testChannels.Length - 1))
                    {
                        wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    }
                    else
                    {
                        wlanTxTestParameters.DisableModule = YesNoParameter.No;
                    }

                    wlanTxTestParameters.MeasureEvm = YesNoParameter.No;
                    wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;
                    wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                    wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;

                    // OutputPower of 15 also serves as the expected power when calibrating.
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                    wlanTxTestParameters.OutputPower = 15;
                    wlanTxTestParameters.PacketSize = 1500;
                    wlanTxTestParameters.TxMode = WlanTlvTxCommand.TxModeType.Tone;
                    wlanTxTestParameters.Path = WlanTlvTxCommand.TxPathType.Oltm_on_2_of_4;
                    wlanTxTestParameters.Standard = WlanStandardType.Off;
                    wlanTxTestParameters.DataRate = WlanDataRateType.Off;
                    wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.OFDM;

                    wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);

                    QualcommWlanRadiatedTxAtherosV2 wlanRadiatedTxMeasurement = new QualcommWlanRadiatedTxAtherosV2(wlanTxTestParameters);

                    Torlalio.Log.Info(TAG, "Set power meter.");
                    wlanRadiatedTxMeasurement.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));

                    Torlalio.Log.Info(TAG, "Set cal. table.");
                    wlanRadiatedTxMeasurement.SetCalTable(rfCalTable);

                    Torlalio.Log.Info(TAG, "Set device model.");
                    wlanRadiatedTxMeasurement.SetModel(device.Model);

                    Torlalio.Log.Info(TAG, "Set device port.");
                    wlanRadiatedTxMeasurement.SetPortNumber(device.PortNumber);

                    Torlalio.Log.Info(TAG, "Set interface type.");
                    wlanRadiatedTxMeasurement.SetInterfaceType(RfTest.deviceInterfaceType);


                    // The power meter is read again into the inherited powerMeter field, besides
                    // being handed to the measurement above.
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    // In calibration every retry is executed with a 2 second pause and the result
                    // of the last pass is kept; outside calibration the loop stops at the first
                    // pass. Both retry counts default to 2, and a count of zero leaves measureRes
                    // Failed.
                    if (test.RunningCalibration)
                    {
                        for (int retries = GetDefault(device, "RetryTimes_On_Wlan_Cal", 2), retryTimes = 0; retryTimes < retries; ++retryTimes)
                        {
                            wlanRadiatedTxMeasurement.Execute();
                            measureRes = this.ProcessReadings(wlanRadiatedTxMeasurement.powerReading, device, test.IsRunningCalibration(cache));
                            Thread.Sleep(2000);
                        }
                    }
                    else
                    {
                        for (int retries = GetDefault(device, "RetryTimes_On_Wlan_Fail", 2), retryTimes = 0; retryTimes < retries; ++retryTimes)
                        {
                            wlanRadiatedTxMeasurement.Execute();
                            measureRes = this.ProcessReadings(wlanRadiatedTxMeasurement.powerReading, device, test.IsRunningCalibration(cache));
                            if (measureRes == StepResult.Passed)
                            {
                                break;
                            }
                            Thread.Sleep(2000);
                        }
                    }

                    // A failing channel sets the step result, but the loop continues with the next
                    // channel and a later pass does not clear it.
                    if (measureRes != StepResult.Passed)
                    {
                        res = measureRes;
                    }
                }
                catch (Exception ex)
                {
                    // An exception on one channel is logged at debug level and fails the step; the
                    // remaining channels still run.
                    Torlalio.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message + Environment.NewLine + ex.StackTrace);
                    res = StepResult.Failed;
                }
            }

            return res;
        }

        /// <summary>
        /// Process the measured TX power, either as calibration or as limit check.
        /// </summary>
        /// <param name="TxPower">Measured TX power</param>
        /// <param name="device">Current test device</param>
        /// <param name="isRunningCalibration">Whether calibration is running</param>
        /// <returns>Test result</returns>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult res = StepResult.Passed;

            if (isRunningCalibration)
            {
                // Calibration compares the measured power with the requested OutputPower, 15.
                double expectedWirelessPower = wlanTxTestParameters.OutputPower;

                double targetLoss = -99.9;
                double value = -99.9;

                // Takes the first cal factor returned for this model, technology, band, uplink and
                // channel and converts its second comma-separated field; an empty result or
                // missing field throws and is caught in TestRun.
                value = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(),
                                                                              wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink,
                                                                              wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(',')[1]);

                Torlalio.Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + value);

                Torlalio.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                //calculate loss
                targetLoss = value - (expectedWirelessPower - TxPower);

                // The loss computed above shifts the stored factor by the shortfall from target:
                // with a stored 30.0, target 15 and measured 14, the loss is 30.0 - (15 - 14) =
                // 29.0.
                Torlalio.Log.Debug(TAG, "Calibrate-Target = " + expectedWirelessPower);

                Torlalio.Log.Debug(TAG, "Calibrate-Calculated loss = " + targetLoss);

                // Check limit
                res = CheckLimits(device, "WLAN_5GHZ_Cal", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), targetLoss);

                // The new factor is stored as model, band, Uplink, channel and loss joined by
                // commas, after the limit check and whatever its result.
                rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink,"
                                                                            + wlanTxTestParameters.WlanChannel + "," + targetLoss);
            }
            else
            {
                // Check limit
                res = CheckLimits(device, "WLAN_5GHZ", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), TxPower);

                // Outside calibration the measured power is checked directly against the WLAN_5GHZ
                // limit and nothing is written to the cal table.
                Torlalio.Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return res;
        }
    }
}
