/*
 * Measures a GPS CN0 reading over the air for each channel in the station's channel list. In
 * calibration runs, each reading is turned into a new downlink path-loss factor. TestRun asks nsft
 * whether calibration is running. For each channel it builds the measure-process and
 * MtkRadiatedGpsGenV2 parameters, runs the generator test against the "testSet" instrument read
 * from the cache, and hands the reading to ProcessReadings. The calibration overload derives a
 * loss and stores it in rfCalTable, temporarily widening the table's minimum. The other overload
 * checks the reading against the GPS_CN0 limits. One failing channel fails the step but does not
 * stop later channels.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using testapplication;

namespace BriveDor
{
    public class Mtk_Rad_Gps_Rx_Test : RfTest
    {
        protected String TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            Testapplication.UnitTrackId = device.SerialNumber;

            Testapplication_NSFT nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // The calibration flag chooses the default downlink level and adds a second Execute.
            // It also selects which ProcessReadings branch runs.
            if (nsft.IsRunningCalibration(cache) == true)
            {
                nsft.RunningCalibration = true;
            }
            else
            {
                nsft.RunningCalibration = false;
            }

            string[] channelList = null;

            // Channels come from the station default as a comma list, or "1" when unset. A token
            // that Convert.ToInt32 cannot parse throws inside the loop and fails only that
            // channel.
            channelList = GetDefaultString(device, "Gps_L_Band_TestChannels", "1").Trim().Split(',');
       

            for (int i = 0; i < channelList.Length; i++)
            {
                // Each channel gets its own stepResult. The overall result only moves from Passed
                // to a failing value and is never reset, so the step passes only if every channel
                // passes without an exception.
                StepResult stepResult = StepResult.Passed;            
                try
                {
                    MeasureProcessParameters measProcessParamsRxSignal = new MeasureProcessParameters();

                    measProcessParamsRxSignal.HighLimit = 65;  //不用
                    measProcessParamsRxSignal.LowLimit = 55;  //不用
                    measProcessParamsRxSignal.MaxReadingsAllowed = 30;
                    measProcessParamsRxSignal.MeasureCriteria = MeasureCriteria.Stable;
                    measProcessParamsRxSignal.MeasureReturnType = MeasureReturnType.Average;
                    measProcessParamsRxSignal.ProcessName = "SIGNAL_LEVEL";
                    measProcessParamsRxSignal.ReadingsToMeetCriteria = 3;
                    measProcessParamsRxSignal.Resolution = 0.1;
                    measProcessParamsRxSignal.StabilityMaxDeltaAllowed = 1;
                    measProcessParamsRxSignal.Timeout = -1;
                    measProcessParamsRxSignal.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

                    MeasureProcessParameters measProcessParamsGSM = new MeasureProcessParameters();

                    measProcessParamsGSM.HighLimit = 0;
                    measProcessParamsGSM.LowLimit = 0;
                    measProcessParamsGSM.MaxReadingsAllowed = 100;
                    measProcessParamsGSM.MeasureCriteria = MeasureCriteria.Stable;
                    measProcessParamsGSM.MeasureReturnType = MeasureReturnType.Average;
                    measProcessParamsGSM.ProcessName = "RX_FREQUENCY_OFFSET";
                    measProcessParamsGSM.ReadingsToMeetCriteria = 3;
                    measProcessParamsGSM.Resolution = 0.1;
                    measProcessParamsGSM.StabilityMaxDeltaAllowed = 1;
                    measProcessParamsGSM.Timeout = -1;
                    measProcessParamsGSM.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
                
                    MtkRadiatedGpsGenV2Parameters parameters = new MtkRadiatedGpsGenV2Parameters();
                    parameters.TestName = TAG;

                    // 設定 TestSpec 物件
                    TestSpec testSpec = new TestSpec();
                    testSpec.AddLimits(0.0, 0.0);
                    parameters.StatusSpec = testSpec;
            
                    parameters.MeasureProcessRxSignal = measProcessParamsRxSignal;
                    parameters.DisableModule = YesNoParameter.Yes;
                    parameters.DisplayWarnings = YesNoParameter.Yes;

                    #region Reading DL Level from Test Station
                    if (nsft.RunningCalibration)
                    {
                        // With no "Gps_Test_Dl_Level" value at the station, calibration defaults
                        // to -92.0 and production to -110.0. A station value overrides both.
                        parameters.DownlinkLevel = System.Convert.ToDouble(GetDefault(device, "Gps_Test_Dl_Level", "-92.0"));
                    }
                    else
                    {
                        parameters.DownlinkLevel = System.Convert.ToDouble(GetDefault(device, "Gps_Test_Dl_Level", "-110.0"));
                    }
                    #endregion

                    parameters.MtkDownlinkFreq = 1575f; //downlink freq    
                    parameters.MtkDownlinkFreqOffset = 0.2;
                    parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                    parameters.TestTimeout = 20000;

                    parameters.Band = RfBand.GPS;  //For CN0 calu
                    // Band and Channel feed the cal-table lookup and the path-loss test name in
                    // ProcessReadings, so they must match the channel being measured.
                    parameters.Channel = Convert.ToInt32(channelList[i]); //For CN0 calu
                                    
                    // The PnP manager is initialised for the device port on every channel, before
                    // the test object is created.
                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);

                    MtkRadiatedGpsGenV2 test = new MtkRadiatedGpsGenV2(parameters);
                        test.SetSignalGenerator(cache.Read<ITestSet>("testSet"));

                        test.SetCalTable(this.rfCalTable);
                        test.SetModel(device.Model);
                        test.SetPortNumber(device.PortNumber);

                        // OperatingMode was set to Test just above, so this first Execute always
                        // runs.
                        if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                        {
                            test.Execute();
                        }

                        // 在Production時，若有進入校正模式就重測
                        if (nsft.RunningCalibration == true)
                        {
                            Moto.Log.Debug(TAG, "Running Calibration, test again");
                            // After a 2000 ms pause the test runs again. The SignalLevelReading
                            // passed on below comes from this second run.
                            System.Threading.Thread.Sleep(2000);
                            test.Execute();
                        }
                        // The signal-level reading is used as the CN0 value in both the
                        // calibration and the limit-check paths.
                        stepResult = ProcessReadings(test.SignalLevelReading, device, 
                                                                                nsft.RunningCalibration, parameters); //CN0

                        if (stepResult != StepResult.Passed)
                        {
                            result = stepResult;
                        }                        
                }
                catch (Exception e)
                {
                    Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                    // An exception fails the whole step, but the loop still goes on to the next
                    // channel.
                    result = StepResult.Failed;
                }
            }
            return (result);
        }

        #region ProcessReadings
        /// <summary>
        /// In calibration, reads the current downlink factor for this model, band and channel and
        /// computes loss = original − (78 − CN0). For example, an original factor of 20 and a
        /// reading of 70 give 20 − (78 − 70) = 12. A reading above 78 raises the factor. Outside
        /// calibration, the two-argument overload decides.
        /// </summary>
        private StepResult ProcessReadings(double CN0value, IDevice device,
                                           bool isCalibration, MtkRadiatedGpsGenV2Parameters parameters)
        {
            StepResult result = StepResult.Failed;
            if (isCalibration)
            {
                double Target = 78;
                double calLoss = -99.9;
                double originalDouble = -99.9;
                List<string> originalFactor;
                List<string> calFactorList = new List<string>();

                // Getting the calibration factor and build up the loss
                originalFactor = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    device.Model, SignalType.GPS.ToString(),
                    parameters.Band.ToString(), RfDirection.Downlink,
                    parameters.Channel.ToString(), null);

                // Only the first returned entry is used, and its second comma field is parsed as
                // the factor. An empty list or a missing field throws, which TestRun catches as a
                // channel failure.
                originalDouble = System.Convert.ToDouble(originalFactor[0].Split(',')[1]);
                Moto.Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + originalDouble);
                Moto.Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0value);
                calLoss = originalDouble - (Target - CN0value);
                
                Moto.Log.Debug(TAG, "Calibrate-Target = " + Target);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calLoss);            
                double minCalFactor = rfCalTable.MIN_ALLOWED_CAL_FACTOR;
                try
                {
                    // The minimum is lowered by 30 so the limit check and the store accept lower
                    // losses. The original value is put back on both the normal and the exception
                    // path.
                    rfCalTable.MIN_ALLOWED_CAL_FACTOR = minCalFactor - 30;
                    // The step result for this channel is the outcome of this limit check, run
                    // against the widened minimum and the table's maximum.
                    result = CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", 
                                                                            parameters.Band.ToString(),
                                                                            RfDirection.Downlink.ToString(),                                                                           
                                                                            parameters.Channel.ToString()),
                                   calLoss, rfCalTable.MIN_ALLOWED_CAL_FACTOR,
                                   rfCalTable.MAX_ALLOWED_CAL_FACTOR);

                    // The stored entry is model, band, "Downlink", channel, loss. A loss out of the
                    // range makes the store throw, so it is not written and the step fails.
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink" + "," + parameters.Channel + "," + calLoss);
                    rfCalTable.MIN_ALLOWED_CAL_FACTOR = minCalFactor;
                }
                catch (Exception)
                {
                    Moto.Log.Debug(TAG, string.Format("Pathloos may exceed the Min/Max allowed range {0}:{1}"
                                                       
                                                        ,rfCalTable.MIN_ALLOWED_CAL_FACTOR
                                                        ,rfCalTable.MAX_ALLOWED_CAL_FACTOR)
                                  );
                    // The minimum is restored here too, because an exception from the check or the
                    // store skips the restore above.
                    rfCalTable.MIN_ALLOWED_CAL_FACTOR = minCalFactor;
                }
            }
            else
            {
                result = ProcessReadings(CN0value, device);
            }
            return result;
        }

        /// <summary>
        /// result is never changed from Passed, so the outcome equals the CheckLimits result for
        /// the GPS_CN0 item.
        /// </summary>
        private StepResult ProcessReadings(double cN0value, IDevice device)
        {
            StepResult result = StepResult.Passed;
            StepResult innerResult = StepResult.Failed;

            if (CheckLimits(device, "GPS_CN0", cN0value) == StepResult.Passed 
                && result == StepResult.Passed)
            {
                innerResult = StepResult.Passed;
            }
            else
            {
                innerResult = StepResult.Failed;
            }

            return innerResult;
        }
        #endregion
    }
}
