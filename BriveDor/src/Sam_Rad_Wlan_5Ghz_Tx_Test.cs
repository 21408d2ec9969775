/*
 * Measures radiated WLAN 5 GHz transmit power per channel and either checks it against limits or,
 * in calibration mode, writes a corrected uplink cal factor, but only when that factor passes its
 * own limits. TestRun returns Skipped when the helper says not to run, then reads the calibration
 * flag. It loops over the configured channels, defaulting to 36, and reads the "WLAN_5GHZ" min and
 * max limits from model details. On each channel it runs SamsungRadiatedWlanTx with the cached
 * power meter and passes powerReading to ProcessReadings. The wlanTxTestParameters field links the
 * two stages.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using MeasureProcessing;
using testapplication ;

namespace BriveDor
{
    public class Sam_Rad_Wlan_5Ghz_Tx_Test : RfTest
    {
        protected ICitUser citUser;
        /// <summary>
        /// Set by TestRun on each channel and read by ProcessReadings for limits, band and channel,
        /// so ProcessReadings relies on TestRun having filled it.
        /// </summary>
        protected SamsungRadiatedWlanTxParameters wlanTxTestParameters;

        /// <summary>
        /// Select the WLAN rows in the cal table and the model-info channel key; protected, so a
        /// derived step can change them.
        /// </summary>
        protected SignalType technology = SignalType.WLAN;
        protected RfBand wlanBand = RfBand.WLAN_80211_5G;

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

            Testapplication_NSFT app = new Testapplication_NSFT();
            app.SetCalTable(this.rfCalTable);
            app.SetDevice(device);
            app.SetRfTest(this);
            app.ClearTestItem_TestResult_Dictionary();

            //In testapplication.dll, log file naming convention uses UnitTrackId to name log file.
            //Because current Nex test system does not support pass UnitTrackId , we use this work around
            //to use SerialNumber instead.
            Testapplication.UnitTrackId = device.SerialNumber;

            // Skipped steps return before the calibration flag is read or anything is measured.
            if (!app.IsTestShouldRun(this.TAG, device, cache))
                return StepResult.Skipped;

            //Update a boolean flag.
            if (app.IsRunningCalibration(cache))
            {
                app.RunningCalibration = true;
            }
            else
            {
                app.RunningCalibration = false;
            }

            string[] testChannels = null;
            // A single channel 36 is used when the model info has no "_TestChannels" list; each
            // comma entry is parsed per channel below, and a bad entry fails only that channel.
            testChannels = GetDefaultString(device, wlanBand.ToString() + "_TestChannels", "36").Trim().Split(',');

            // A failing channel sets result but doesn't stop the loop, so later channels are still
            // measured.
            for (int i = 0; i < testChannels.Length; i++)
            {
                StepResult subResult = StepResult.Passed;
                try
                {
                    MeasureProcessParameters txPowerMeasureProcessParam = new MeasureProcessParameters();
                    txPowerMeasureProcessParam.MeasureCriteria = MeasureCriteria.Stable;
                    txPowerMeasureProcessParam.MeasureReturnType = MeasureReturnType.Average;
                    txPowerMeasureProcessParam.ProcessName = "TX_POWER";
                    txPowerMeasureProcessParam.ReadingsToMeetCriteria = 5;
                    txPowerMeasureProcessParam.Resolution = 0.1;
                    txPowerMeasureProcessParam.StabilityMaxDeltaAllowed = 0.5;
                    txPowerMeasureProcessParam.Timeout = 10.0;
                    txPowerMeasureProcessParam.LoggingHandler = Testapplication.Logger.LogMessage;
                 
                    double max = double.NaN;
                    double min = double.NaN;

                    String idenifier = "WLAN_5GHZ";
                    String minLimKey = String.Format("Limit_{0}_Min", idenifier);
                    String maxLimKey = String.Format("Limit_{0}_Max", idenifier);
                    // Missing limit keys throw NotSupportedException; because the keys are the
                    // same for every channel, each channel then ends as Failed.
                    if ((!device.ModelDetails.ContainsKey(minLimKey)) || (!device.ModelDetails.ContainsKey(maxLimKey)))
                    {
                        throw new NotSupportedException(String.Format("Limits not found for {0} in model {1} details ({2} & {3})", idenifier, device.Model, minLimKey, maxLimKey));
                    }
                    // Culture-dependent parse; non-numeric text throws into the channel catch.
                    min = Double.Parse(device.ModelDetails[minLimKey]);
                    max = Double.Parse(device.ModelDetails[maxLimKey]);

                    // The measurement process gets no limits of its own; pass or fail comes from
                    // CheckLimits in ProcessReadings.
                    txPowerMeasureProcessParam.HighLimit = double.NaN;
                    txPowerMeasureProcessParam.LowLimit = double.NaN;


                    TestSpec testLimit = new TestSpec();
                    // Max then min; the resulting TestSpec is MeasuredPower, whose midpoint
                    // becomes the calibration target.
                    testLimit.AddLimits( max, min);

                    this.wlanTxTestParameters = new SamsungRadiatedWlanTxParameters();
                    this.wlanTxTestParameters.MeasureProcessTxPower = txPowerMeasureProcessParam;
                    this.wlanTxTestParameters.MeasuredPower = testLimit;
                    this.wlanTxTestParameters.WlanBand = this.wlanBand;
                    this.wlanTxTestParameters.WlanChannel = Convert.ToInt32(testChannels[i]);
                    this.wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    this.wlanTxTestParameters.EnableModule = YesNoParameter.Yes;
                    this.wlanTxTestParameters.UseMotoUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                    // Delay between write and read, 2000 unless the model info overrides it.
                    this.wlanTxTestParameters.DelayBetweenWriteAndRead = GetDefault(device, "Delay_Before_Read", 2000);

                    // Readies the port-level pass-through for the device's port before the
                    // behavior is constructed, once per channel.
                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);
                   
                    // Behavior gets the power meter cached as "powerMeter", the cal table and the
                    // model.
                    SamsungRadiatedWlanTx behavior = new SamsungRadiatedWlanTx(this.wlanTxTestParameters);
                    behavior.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    behavior.SetCalTable(this.rfCalTable);
                    behavior.SetModel(device.Model);

                    // Transport choice from the same Yes/No model-info flag: MOTO interface or
                    // SDB.
                    if (wlanTxTestParameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                        behavior.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MOTO_INTERFACE);
                    else
                        behavior.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SDB_INTERFACE);


                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");

                    // The reading is taken from powerReading straight after Execute.
                    behavior.Execute();
                    subResult = ProcessReadings(behavior.powerReading, device,app.RunningCalibration);

                    if (subResult != StepResult.Passed)
                    {
                        result = subResult;
                    }

                }
                catch (Exception e)
                {
                    // Logged at debug level only; the step result is just Failed.
                    Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                    result = StepResult.Failed;
                }
            }

            return result;
        }
       
        /// <summary>
        /// Plain check: the power is tested under "WLAN_5GHZ" with the parameters' Band and Channel
        /// strings, logged, and the CheckLimits status is returned as is.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult ret = CheckLimits(device, "WLAN_5GHZ", wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), TxPower);

            Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return ret;
        }

        /// <summary>
        /// Calibration uses the midpoint of MeasuredPower's limits as target; for example, limits
        /// 10 and 18 give (18 - 10) / 2 + 10 = 14. The stored factor is shifted by target minus
        /// measured power, so a reading 2 dB low lowers it by 2.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device,bool isCalibration)
        {
            StepResult ret = StepResult.Passed;

            if (isCalibration == true)
            {
                //Calculate target average
                double target = ((wlanTxTestParameters.MeasuredPower.HighLimit - wlanTxTestParameters.MeasuredPower.LowLimit) / 2) + wlanTxTestParameters.MeasuredPower.LowLimit;

                double calibratedResult = -99.9;
                double originalWlanRx = -99.9;
                List<string> calTableData;

                //1.Cal Factor  (MODEL,BAND,DIRECTION,CHANNEL by CAL table, we need distingus uplink vs downlink)
                calTableData = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model,
                                                                                                         technology.ToString(),
                                                                                                         wlanTxTestParameters.WlanBand.ToString(),
                                                                                                         RfDirection.Uplink,
                                                                                                         wlanTxTestParameters.WlanChannel.ToString());
                // First cal table entry for model, WLAN, band, Uplink and channel; its second
                // comma field is the current factor. An empty result throws and the channel fails.
                originalWlanRx = Convert.ToDouble(calTableData[0].Split(',')[1]);

                //2. Part 1/2 of Calibrated result
                Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + originalWlanRx);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // Example: factor 4, target 14, measured 15 gives 4 - (14 - 15) = 5.
                calibratedResult = originalWlanRx - (target - TxPower);

                //3. Part 2/2 of Calibrated result
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calibratedResult);

                //Check limits
                ret = CheckLimits(device, "WLAN_5GHZ_Cal", wlanTxTestParameters.WlanBand.ToString(), wlanTxTestParameters.WlanChannel.ToString(), calibratedResult);
                // A factor outside the "WLAN_5GHZ_Cal" limits isn't written, and the failing
                // status is returned instead.
                if (ret == StepResult.Passed)
                {
                    // Record format: model, band, Uplink, channel, value, joined by commas.
                    rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + calibratedResult);
                }

            }
            else
            {
                // Non-calibration runs only check limits.
                ret = ProcessReadings(TxPower,device);
            }

            return ret;
        }
       
   }
}
