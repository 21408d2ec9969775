/*
 * Measures the downlink received level over the air on band LTE_BC3 for each channel in the
 * station's list. In calibration runs, each reading is turned into a new path-loss factor. TestRun
 * asks nsft whether calibration is running. For each channel it runs MtkRadiatedLteRxV2 at a
 * downlink level of -70 on the main antenna path, using the "testSet" instrument from the cache,
 * and hands the reading to ProcessReadings. The calibration overload aims at the middle of the
 * test item's limits and stores the resulting loss. The other overload checks the reading against
 * those limits. A failing channel fails the step without stopping the rest.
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
    public class Mtk_Rad_Lte_Bc03_Rx_Test : RfTest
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
            if (nsft.IsRunningCalibration(cache) == true)
            {
                nsft.RunningCalibration = true;
            }
            else
            {
                nsft.RunningCalibration = false;
            }

            string[] channelList = null;
      

             // Defaults to channels 1200 and 1949 when the station gives none. Each token must
             // parse as an int, or that channel fails through the catch below.
             channelList = GetDefaultString(device, "Lte_Bc03_Rx_TestChannels", "1200,1949").Trim().Split(',');
            

            for (int i = 0; i < channelList.Length; i++)
            {
                // The overall result only moves away from Passed and is never reset, so the step
                // passes only if every channel passes.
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

                    MtkRadiatedLteRxV2Parameters parameters = new MtkRadiatedLteRxV2Parameters();
                    parameters.TestName = TAG;

                    // 設定 TestSpec 物件
                    TestSpec testSpec = new TestSpec();
                    testSpec.AddLimits(0.0, 0.0);
                    parameters.StatusSpec = testSpec;
            
                    parameters.MeasureProcessRxSignal = measProcessParamsRxSignal;
                    parameters.DisableModule = YesNoParameter.Yes;

                    parameters.DisplayWarnings = YesNoParameter.Yes;
                    parameters.DownlinkFreqOffset = 0.15;

                    // The level is also part of the test item name "LTE_RSSI_" + level, used for
                    // the limit lookup and the calibration target. Changing it needs limits
                    // defined under the new name.
                    parameters.DownlinkLevel = -70;
                    parameters.MtkSelectedBand = RfBand.LTE_BC3;
                    parameters.MtkAntenna = 1;  //main
                    // Only the channel changes per iteration. Band, technology, antenna, path and
                    // level are the same for every channel.
                    parameters.MtkSelectedChannel = Convert.ToInt32(channelList[i]);
                    parameters.MtkLteTechnology = SignalType.LTE_FDD;
                    parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                    parameters.TestTimeout = 10000;
                    parameters.RfPath = MtkRadiatedLteRxV2Parameters.RxPath.Main;
                  
                    MtkRadiatedLteRxV2 test = new MtkRadiatedLteRxV2(parameters);
                    test.SetSignalGenerator(cache.Read<ITestSet>("testSet"));

                    test.SetCalTable(this.rfCalTable);
                    test.SetModel(device.Model);
                    test.SetPortNumber(device.PortNumber);

                    // OperatingMode was set to Test just above, so Execute always runs. It runs
                    // once, even in calibration.
                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    {                        
                        test.Execute();
                    }

                    stepResult = ProcessReadings(test.SignalLevelReading, device, 
                                                                            nsft.RunningCalibration, parameters); 

                    if (stepResult != StepResult.Passed)
                    {
                        result = stepResult;
                    }                        
               }
               catch (Exception e)
               {
                   // The exception is logged at Error level. The step fails, but later channels
                   // still run.
                   Moto.Log.Error(TAG, e.Message + System.Environment.NewLine + e.StackTrace);
                   result = StepResult.Failed;
               }
            }
            return (result);
        }

        #region Private Method
        /// <summary>
        /// In calibration, the target is the midpoint of the item's LSL and USL, and loss =
        /// original − (target − reading). For example, limits of -75 and -65 give a target of -70.
        /// With an original factor of 10 and a reading of -72, the loss is 10 − (−70 + 72) = 8.
        /// </summary>
        private StepResult ProcessReadings(double rxLevelTestValue, IDevice device,
                                           bool isCalibration, MtkRadiatedLteRxV2Parameters parameters)
        {
            StepResult result = StepResult.Failed;
            if(isCalibration)
            {
                string testItem = "LTE_RSSI_" + parameters.DownlinkLevel ;
                double minCalFactor = GetLSL(device, testItem);
                double maxCalFactor = GetUSL(device, testItem);
                double target = minCalFactor + ((maxCalFactor - minCalFactor) / 2);
                double calLoss = -99.9;
                double originalDouble = -99.9;
                List<string> originalFactor;
                List<string> calFactorList = new List<string>();

                // Getting the calibration factor and build up the loss
                originalFactor = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    device.Model, SignalType.LTE_FDD.ToString(),
                    parameters.Band.ToString(), RfDirection.Downlink,
                    parameters.Channel.ToString(), null);

                // Only the first returned entry is used, and its second comma field is parsed as
                // the factor. An empty list or a missing field throws, which TestRun catches as a
                // channel failure.
                originalDouble = System.Convert.ToDouble(originalFactor[0].Split(',')[1]);
                Moto.Log.Debug(TAG, "Calibrate-Original CAL Factor = " + originalDouble);
                Moto.Log.Debug(TAG, "Test measurement value = " + rxLevelTestValue);
                calLoss = originalDouble - (target - rxLevelTestValue);
                
                Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calLoss);            

                // This CheckLimits result is not kept. In calibration the method returns Passed
                // once StoreCalFactor returns, and fails only through an exception.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}",
                                                                        parameters.MtkSelectedBand.ToString(),                                                                        
                                                                        RfDirection.Downlink.ToString(),                                                                        
                                                                        parameters.MtkSelectedChannel.ToString()),
                                   calLoss, rfCalTable.MIN_ALLOWED_CAL_FACTOR,
                                   rfCalTable.MAX_ALLOWED_CAL_FACTOR);

                // The loss is stored as one comma-separated entry of model, band, "Downlink",
                // channel and loss.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink" + "," + parameters.Channel + "," + calLoss);
                result = StepResult.Passed;               
            }
            else
            {
                result = ProcessReadings(rxLevelTestValue, device, parameters);
            }
            return result;
        }

        /// <summary>
        /// In production, pass or fail is just CheckLimits on the reading under the same
        /// "LTE_RSSI_" item name.
        /// </summary>
        private StepResult ProcessReadings(double rxLevelTestValue, IDevice device, 
                                           MtkRadiatedLteRxV2Parameters parameters)
        {
            StepResult result = StepResult.Passed;
            // With DownlinkLevel at -70, the item name becomes "LTE_RSSI_-70".
            string testItem = "LTE_RSSI_" + parameters.DownlinkLevel;
            if(CheckLimits(device, testItem, rxLevelTestValue) == StepResult.Passed)
            {
                result = StepResult.Passed;
            }
            else
            {
                result = StepResult.Failed;
            }
            return result;
        }
        #endregion
    }
}
