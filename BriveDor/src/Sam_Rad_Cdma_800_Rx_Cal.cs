/*
 * Runs a radiated CDMA receive calibration on the cellular band for each configured channel and
 * combines the per-channel results into one step result. TestRun sets up a Testapplication_NSFT
 * helper and decides whether calibration mode is on. It then reads the channel list and, for each
 * channel, fills the shared parameters field, executes a SamsungRadiatedCdmaRx against the test
 * set from the cache and passes its signal-level reading to a ProcessReadings overload. Those
 * overloads read Band and Channel from the shared field, so they depend on TestRun having set it
 * for the current channel. In calibration mode a new downlink loss is derived from the stored cal
 * factor and written back to the cal table; otherwise the reading is checked against limits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class Sam_Rad_Cdma_800_Rx_Cal : RfTest
    {
        /// <summary>
        /// Filled by TestRun from model defaults or from a fixed fallback; the measurement loop
        /// iterates over rxTestChannels only.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected ICitUser citUser;
        /// <summary>
        /// Parameters of the channel being measured; ProcessReadings reads Band and Channel from
        /// here, so this must be set before those overloads run.
        /// </summary>
        protected SamsungRadiatedCdmaRxParameters parameters;

        private string TAG
        {
            get
            {
                // GetType returns the runtime type, so a subclass instance logs and checks
                // IsTestShouldRun under its own full name.
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult measStatus = StepResult.Passed; //return value for the test
            Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
            testapplicationobj.SetCalTable(rfCalTable);
            testapplicationobj.SetDevice(device);
            testapplicationobj.SetRfTest(this);
            testapplicationobj.ClearTestItem_TestResult_Dictionary();
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            // A skipped step returns before any channel is read or any instrument is touched.
            if (!testapplicationobj.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            // This flag decides, for every channel below, whether ProcessReadings calibrates or
            // only checks limits.
            if (testapplicationobj.IsRunningCalibration(cache) == true)
            {
                testapplicationobj.RunningCalibration = true;
            }
            else
            {
                testapplicationobj.RunningCalibration = false;
            }
            

            
            try
            {
                // Both arrays are read from the same model key; if either read throws, the catch
                // gives both the same three fallback channels.
                GetDefault(device, "CDMA_800_TestChannels", out txTestChannels);
                GetDefault(device, "CDMA_800_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 25, 358, 722 }; // low, mid and high TX frequency
                // Both fields refer to the same array instance after this assignment.
                rxTestChannels = txTestChannels; // low, mid and high RX frequency
            }

            // Each channel is handled independently: a failure on one channel sets the overall
            // result, but the loop still measures the remaining channels.
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                StepResult tempMeasStatus = StepResult.Passed;
                try
                {
                    //Init Readings
                    MeasureProcessing.MeasureProcessParameters p;
                    p = new MeasureProcessParameters
                    {
                        HighLimit = 0,
                        LowLimit = 0,
                        MaxReadingsAllowed = 100,
                        MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                        MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                        ProcessName = "SIGNAL_LEVEL",
                        ReadingsToMeetCriteria = 3,
                        Resolution = 0.1,
                        StabilityMaxDeltaAllowed = 1,
                        Timeout = -1,
                        LoggingHandler = Testapplication.Logger.LogMessage
                    };

                    //run rx-cal
                    //init the Rf object, do all the necessary steps by calling a C# package
                    parameters = new SamsungRadiatedCdmaRxParameters();

                    parameters.Band = RfBand.CELLULAR_BC0;
                    parameters.Channel = Convert.ToInt32(rxTestChannels[i]);
                    parameters.MeasureProcessRxSignal = p;
                    parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                    parameters.DisableModule = YesNoParameter.Yes;
                    // Falls back to -90 when the model defines no value; this level is later
                    // passed to ProcessReadings as the calibration target.
                    parameters.DownlinkLevel = GetDefault(device, "Sam_Cdma_Rx_Cal_DL_Level", "-90");

                    // Enum.Parse is case-sensitive by default, so a configured value that is not
                    // exactly a YesNoParameter name throws and fails this channel.
                    parameters.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));

                    // The PnP manager is initialised for the device port before the measurement
                    // object is created and configured.
                    testcommandclass.InitializePNPManager(device.PortNumber, null);
                    
                    SamsungRadiatedCdmaRx rxCal = new SamsungRadiatedCdmaRx(parameters);
                    rxCal.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                    rxCal.SetCalTable(rfCalTable);
                    rxCal.SetModel(device.Model);
                    rxCal.SetPortNumber(device.PortNumber);

                    // The same configuration flag selects the interface: Yes picks Samsung CDC
                    // ECM, and anything else picks Qualcomm tethered NDIS.
                    if (parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                    {
                        rxCal.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Samsung_CDC_ECM);
                    }
                    else
                    {
                        rxCal.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Qualcomm_tethered_NDIS);
                    }

                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    {
                        rxCal.Execute();
                    }

                    // if cal, we will do cal, else just check limit
                    tempMeasStatus = ProcessReadings(rxCal.SignalLevelReading, parameters.DownlinkLevel, device, testapplicationobj.RunningCalibration);
                    // Only a non-passing channel changes the overall result; a later passing
                    // channel never resets it to Passed.
                    if (tempMeasStatus != StepResult.Passed)
                    {
                        measStatus = tempMeasStatus;
                    }

                }
                catch (Exception exc)
                {
                    Moto.Log.Debug(TAG, " Exception found " + exc.Message + Environment.NewLine + exc.StackTrace);
                    // Any exception from configuration, measurement or the cal table fails the
                    // step, but the loop continues with the next channel.
                    measStatus = StepResult.Failed; // Error
                }
            }

            return measStatus;
        }

        
        //Will be used in prod tests
        protected virtual StepResult ProcessReadings(double rssi, IDevice device)
        {
            // Limit-only path: the RSSI goes through CheckLimits, and any non-pass outcome is
            // reported as Failed.
            StepResult rssiStatus = StepResult.Passed;
            StepResult tempStatus = StepResult.Passed;

            //Check Rssi meas limits
            tempStatus = CheckLimits(device, "xxxxxx", rssi);
            if (tempStatus != StepResult.Passed)
            {
                rssiStatus = StepResult.Failed;
            }

            return rssiStatus;
        }

        //Will be used in calibration tests
        protected virtual StepResult ProcessReadings(double rssi, IDevice device, bool isCalibration)
        {
            // This overload starts as Failed; in calibration mode it stays Failed unless the new
            // loss passes its limit check, and otherwise it delegates to the limit-only overload.
            StepResult measStatus = StepResult.Failed;

            if (isCalibration)
            {
                //check rssi calibration limits
                double lowerLimit = GetLSL(device, "xxx");
                double upperLimit = GetUSL(device, "xxx");
                // The target is the midpoint of the model's LSL and USL; for example, limits -95
                // and -85 give -90.
                double calibrationTarget = lowerLimit + ((upperLimit - lowerLimit) / 2);
                double calculatedLoss = -99.9;
                double factor = -99.9;
                List<String> results = new List<string>();

                // The current factor is the second comma-separated field of the first matching
                // downlink entry; an empty result list throws, and TestRun counts the channel as
                // failed.
                results = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.CDMA.ToString(), parameters.Band.ToString(),
                RfDirection.Downlink, parameters.Channel.ToString(), null);
                factor = Convert.ToDouble(results[0].Split(',')[1]);

                Moto.Log.Debug(TAG, "Original CDMA CAL Factor = " + factor);
                Moto.Log.Debug(TAG, "Measurement = " + rssi);
                // New loss is the old factor minus the gap between target and reading: factor 30,
                // target -90 and reading -92 give 30 - (-90 + 92) = 28.
                calculatedLoss = factor - (calibrationTarget - rssi);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + calibrationTarget);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calculatedLoss);
              
                // The new loss is stored only if it passes its own limit check; when it fails,
                // nothing is written and the channel fails.
                measStatus = CheckLimits(device, "xxx", calculatedLoss);
                if (measStatus == StepResult.Passed)
                {
                    rfCalTable.StoreCalFactor(device.Model + "," +
                        parameters.Band + ",Downlink," + parameters.Channel + "," + calculatedLoss);
                }
            }
            else
            {
                measStatus = ProcessReadings(rssi, device);
            }
            return measStatus;
        }
        /// <summary>
        /// Variant that takes the target from the caller; unlike the overload above, it stores the
        /// new loss without checking it against limits.
        /// </summary>
        protected virtual StepResult ProcessReadings(double rssi,  double calibrationTarget, IDevice device, bool isCalibration)
        {
            StepResult measStatus = StepResult.Failed;

            // In calibration mode the result is Pass once the factor is stored; a failed read or
            // store throws to the caller.
            if (isCalibration)
            {
                // Pass is preset, so the calibration branch reports Failed only by throwing from
                // the lookup, the parse or the store.
                measStatus = StepResult.Passed;
                double calibrationTargetLocal = calibrationTarget;
                double calculatedLoss = -99.9;
                double factor = -99.9;
                List<String> results = new List<string>();

                results = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.CDMA.ToString(), parameters.Band.ToString(),
                RfDirection.Downlink, parameters.Channel.ToString(), null);
                factor = Convert.ToDouble(results[0].Split(',')[1]);

                Moto.Log.Debug(TAG, "Original CDMA CAL Factor = " + factor);
                Moto.Log.Debug(TAG, "Measurement = " + rssi);
                // Same formula as the overload above: with the default target of -90, factor 30
                // and reading -92 give 28.
                calculatedLoss = factor - (calibrationTargetLocal - rssi);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + calibrationTargetLocal);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calculatedLoss);
              
                // Stored as model,band,Downlink,channel,loss, with Band and Channel taken from the
                // shared parameters field.
                rfCalTable.StoreCalFactor(device.Model + "," +
                        parameters.Band + ",Downlink," + parameters.Channel + "," + calculatedLoss);

            }
            else
            {
                // Outside calibration, the target is ignored and only the limit check runs.
                measStatus = ProcessReadings(rssi, device);
            }
            return measStatus;
        }

    }
}
