/*
 * Runs a radiated WCDMA band 1 receive calibration or receive check on each downlink test channel.
 * TestRun sets up a Testapplication_NSFT helper, returns Skipped when the helper says not to run,
 * and reads whether calibration is running. It then loads the channel lists, with a fallback. For
 * each downlink channel it builds the measurement parameters, drives SamsungRadiatedWCDMARx
 * against the cached test set, and passes the signal level reading to ProcessReadings. In
 * calibration mode that reading corrects the stored downlink cal factor in rfCalTable; otherwise
 * it is checked against limits. The parameters field carries band and channel from TestRun into
 * ProcessReadings.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// All three ProcessReadings overloads are virtual, so a derived step can replace them; TestRun
    /// itself calls the four-argument one.
    /// </summary>
    public class Sam_Rad_Wcdma_2100_Rx_Cal : RfTest
    {
        /// <summary>
        /// Uplink and downlink channel numbers, loaded from model info in TestRun or replaced by
        /// the built-in pairs; the per-channel loop walks rxTestChannels.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected ICitUser citUser;
        /// <summary>
        /// Rebuilt for every channel in TestRun; the ProcessReadings overloads read its Band and
        /// Channel to address the cal table, so they depend on TestRun having set it first.
        /// </summary>
        protected SamsungRadiatedWCDMARxParameters parameters;

        /// <summary>
        /// Built from the runtime type, so a derived step logs under its own name and is passed to
        /// IsTestShouldRun under that name too.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            // A fresh helper for each run; it is bound to the cal table, device and this test, and
            // its test-item result dictionary is cleared before it is queried.
            Testapplication_NSFT app = new Testapplication_NSFT();
            app.SetCalTable(this.rfCalTable);
            app.SetDevice(device);
            app.SetRfTest(this);
            app.ClearTestItem_TestResult_Dictionary();

            //In testapplication.dll, log file naming convention uses UnitTrackId to name log file.
            //Because current Nex test system does not support pass UnitTrackId , we use this work around
            //to use SerialNumber instead.
            Testapplication.UnitTrackId = device.SerialNumber;

            // The skip decision comes before the channel lookup and before anything touches the
            // instrument.
            if (!app.IsTestShouldRun(this.TAG, device, cache))
                return StepResult.Skipped;

            //Update a boolean flag.
            if (app.IsRunningCalibration(cache))
            {
                // This flag is later handed to ProcessReadings, where it chooses between writing a
                // new cal factor and a plain limit check.
                app.RunningCalibration = true;
            }
            else
            {
                app.RunningCalibration = false;
            }

            // Both lookups share one try, so if either key is missing both lists fall back to the
            // built-in pairs, even when the uplink list had already loaded.
            try
            {
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out this.txTestChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out this.rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");

                // Two-entry fallback lists, so the loop below runs twice whenever the model info
                // lookups fail.
                this.txTestChannels = new int[] {9612, 9888};
                this.rxTestChannels = new int[] {10562, 10838};
            }

            // Channels are processed one by one; result stays Passed only while every channel
            // passes, and otherwise holds the status of the latest channel that didn't.
            for (int i = 0; i < this.rxTestChannels.Length; i++)
            {
                StepResult subResult = StepResult.Passed;
                // The try wraps the whole channel, so a setup, instrument or cal table error marks
                // the step Failed and the loop carries on with the next channel.
                try
                {
                    //Let's use RSSI reading
                    MeasureProcessParameters rssiMeasureProcessParam = new MeasureProcessParameters();
                    rssiMeasureProcessParam.HighLimit = 0.0;
                    rssiMeasureProcessParam.LowLimit = 0.0;
                    // Settings for the signal-level reading: Stable criterion met by 3 readings
                    // within a 1.0 delta, at most 100 readings, averaged, at 0.1 resolution.
                    rssiMeasureProcessParam.MaxReadingsAllowed = 100;
                    rssiMeasureProcessParam.MeasureCriteria = MeasureCriteria.Stable;
                    rssiMeasureProcessParam.MeasureReturnType = MeasureReturnType.Average;
                    rssiMeasureProcessParam.ProcessName = "SIGNAL_LEVEL";                                  //Using SIGNAL_LEVEL instead TX_POWER
                    rssiMeasureProcessParam.ReadingsToMeetCriteria = 3;
                    rssiMeasureProcessParam.Resolution = 0.1;
                    rssiMeasureProcessParam.StabilityMaxDeltaAllowed = 1.0;
                    rssiMeasureProcessParam.Timeout = -1.0;
                    rssiMeasureProcessParam.LoggingHandler = Testapplication.Logger.LogMessage;

     
                    // Assigned to the field rather than a local because the ProcessReadings
                    // overloads read it after Execute.
                    this.parameters = new SamsungRadiatedWCDMARxParameters();
                    this.parameters.Band = RfBand.WCDMA_BC1;
                    // rxTestChannels already holds ints, so Convert.ToInt32 passes the value
                    // straight through.
                    this.parameters.Channel = Convert.ToInt32(this.rxTestChannels[i]);
                    this.parameters.MeasureProcessRxSignal = rssiMeasureProcessParam;
                    this.parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test; 
                    this.parameters.DisableModule = YesNoParameter.Yes;
                    // Model-info level with a fallback of -90; TestRun later passes it to
                    // ProcessReadings as the calibration target, so the cal factor is corrected
                    // toward this same level.
                    this.parameters.DownlinkLevel = GetDefault(device, "Sam_Wcdma_Rx_Cal_DL_Level", "-90");
                    // Enum.Parse is case-sensitive and throws on text that isn't a YesNoParameter
                    // name; the channel catch turns that into Failed.
                    this.parameters.UseMotoUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));

                     // Sets up the port-level pass-through for the device's port before the
                     // behavior is built; it is repeated for every channel.
                     testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);

                    // The behavior gets the shared test set stored in the cache under "testSet",
                    // plus the cal table, model and port it uses to reach the phone.
                    SamsungRadiatedWCDMARx behavior = new SamsungRadiatedWCDMARx(parameters);
                    behavior.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                    behavior.SetCalTable(this.rfCalTable);
                    behavior.SetModel(device.Model);
                    behavior.SetPortNumber(device.PortNumber);


                    // Picks the transport to the phone: the MOTO interface when the model-info
                    // flag is Yes, SDB otherwise.
                    if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                        behavior.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MOTO_INTERFACE);
                    else
                        behavior.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SDB_INTERFACE);

                    // Execute runs only in Test mode, the mode assigned to the parameters above;
                    // SignalLevelReading is read right after it.
                    if (this.parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    	behavior.Execute();


                    // Goes through the four-argument overload: in calibration mode the factor is
                    // stored without a limit check, and otherwise the reading takes the
                    // two-argument limit check.
                    subResult = ProcessReadings(behavior.SignalLevelReading, this.parameters.DownlinkLevel, device, app.RunningCalibration);


                    if (subResult != StepResult.Passed)
                    {
                        result = subResult;
                    }
                }
                catch (Exception e)
                {
                    // Message and stack trace go only to the debug log; the step result carries no
                    // detail beyond Failed.
                    Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                    result = StepResult.Failed;
                }
            }

            return result;
        }

        /// <summary>
        /// Plain limit check under a fixed condition key; any status other than Passed from
        /// CheckLimits, such as Skipped, comes back as Failed.
        /// </summary>
        protected virtual StepResult ProcessReadings(double rssi, IDevice device)
        {
            StepResult readingsStatus = StepResult.Passed;
            StepResult oveallStatus = StepResult.Passed;

            string testConditionMinKey = "xxxxxx";

            readingsStatus = CheckLimits(device, testConditionMinKey, rssi);

            if ((readingsStatus == StepResult.Passed) && (oveallStatus == StepResult.Passed))
            {
                oveallStatus = StepResult.Passed;
            }
            else
            {
                oveallStatus = StepResult.Failed;
            }

            return oveallStatus;
        }

        /// <summary>
        /// Calibration against limits: the target is halfway between the lower and upper spec
        /// limits for the condition key, the cal factor is shifted by how far the reading missed
        /// it, and the result must pass those limits before it is stored.
        /// </summary>
        protected virtual StepResult ProcessReadings(double rssi, IDevice device,bool isCalibration)
        {          
               StepResult readingsStatus = StepResult.Passed;
               if (isCalibration == true)
               {

                   string testConditionMinKey = "xxx" ;
                   string testConditionMaxKey = "xxx" ;

                   double limitMin = GetLSL(device, testConditionMinKey);
                   double limitMax = GetUSL(device, testConditionMaxKey);

                    // Example: LSL 10 and USL 14 give 10 + (14 - 10) / 2 = 12.
                    double target = limitMin + ( (limitMax - limitMin)/2 );

                   double calibratedResult = -99.9;
                   double originalWcdmaRx = -99.9;
                   List<string> calTableData;

                   //1.Cal Factor  (MODEL,BAND,DIRECTION,CHANNEL by CAL table, we need distingus uplink vs downlink)
                   calTableData = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model,
                                                                                                                                                 SignalType.WCDMA.ToString(),
                                                                                                                                                 parameters.Band.ToString(),
                                                                                                                                                 RfDirection.Downlink,
                                                                                                                                                 parameters.Channel.ToString());

                   // Uses the first matching cal table entry and takes its second comma-separated
                   // field as the current factor; an empty list or non-numeric field throws out to
                   // TestRun's catch, ending the channel as Failed.
                   originalWcdmaRx = Convert.ToDouble(calTableData[0].Split(',')[1]);

                   //2. Part 1/2 of Calibrated result
                   Log.Debug(TAG, "Original WCDMA CAL Factor = " + originalWcdmaRx);
                   Log.Debug(TAG, "Measurement = " + rssi);
                   // Example: factor 10, target 12, reading 11 gives 10 - (12 - 11) = 9; a reading
                   // below target lowers the factor by the shortfall, and one above raises it.
                   calibratedResult = originalWcdmaRx - (target - rssi);


                   //3. Part 2/2 of Calibrated result
                   Log.Debug(TAG, "Calibrate-Target = " + target);
                   Log.Debug(TAG, "Calibrate-Calculated loss = " + calibratedResult);

                   //Check limits
                   readingsStatus = CheckLimits(device, testConditionMinKey, calibratedResult);
                   // Storing only on Passed means a rejected value never reaches the cal table,
                   // and the returned status reports the rejection.
                   if (readingsStatus == StepResult.Passed)
                   {
                       // Record format is model, band, Downlink, channel and value joined by
                       // commas.
                       rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.Channel + "," + calibratedResult);
                   }
              }
              else
              {
                  // Outside calibration the reading takes the limit-only check.
                  readingsStatus =  ProcessReadings(rssi, device);
              }

              return readingsStatus;
        }

        //This RSSI based implementation is for calibration items that does NOT or CAN NOT have minimum/maximum power limits in test configuration XML.
        //
        //NOTE:     we should expect calibrated test will be re-run by reran infrastructure at original calibration target, 
        //                 we can call base implementation without knowing target power level info (such as parameters.DownlinkLevel)
        protected virtual StepResult ProcessReadings(double rssi, double calibrationTarget, IDevice device, bool isCalibration)
        {
            // The result starts at Fail; the calibration branch returns Pass once the factor is stored.
            StepResult readingsStatus = StepResult.Failed;
            // Here the target is the caller's value rather than a limit midpoint, and the new
            // factor is stored with no limit check at all.
            if (isCalibration == true)
            {
                double target = calibrationTarget;

                double calibratedResult = -99.9;
                double originalWcdmaRx = -99.9;
                List<string> calTableData;

                //1.Cal Factor  (MODEL,BAND,DIRECTION,CHANNEL by CAL table, we need distingus uplink vs downlink)
                calTableData = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model,
                                                                                                         SignalType.WCDMA.ToString(),
                                                                                                         parameters.Band.ToString(),
                                                                                                         RfDirection.Downlink,
                                                                                                         parameters.Channel.ToString());

                // Same lookup as the three-argument overload, using the first entry's second
                // field; a missing entry throws out to TestRun's catch.
                originalWcdmaRx = Convert.ToDouble(calTableData[0].Split(',')[1]);

                //2. Part 1/2 of Calibrated result
                Log.Debug(TAG, "Original WCDMA CAL Factor = " + originalWcdmaRx);
                Log.Debug(TAG, "Measurement = " + rssi);
                // Example: factor 10, target -90, reading -92 gives 10 - (-90 - (-92)) = 8.
                calibratedResult = originalWcdmaRx - (target - rssi);


                //3. Part 2/2 of Calibrated result
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calibratedResult);

                // Stored whatever the reading was, so in this branch only an exception can lead to
                // a result other than Passed.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.Channel + "," + calibratedResult);
                readingsStatus = StepResult.Passed;
            }
            else
            {
                // Outside calibration the reading is checked against limits instead.
                readingsStatus = ProcessReadings(rssi, device);
            }

            return readingsStatus;
        }

   }
}
