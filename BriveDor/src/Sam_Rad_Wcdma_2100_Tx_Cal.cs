/*
 * Runs a radiated WCDMA band 1 transmit calibration for each configured uplink channel and
 * combines the results into one step result. TestRun turns calibration mode on unconditionally.
 * For each channel it fills the shared parameters field, takes the power limits from the model
 * details and executes a QuavilorRadiatedWCDMATx with the cache's power meter. It passes the power
 * reading to ProcessReadings, which derives a new uplink loss from the stored cal factor and the
 * midpoint of those limits and writes it to the cal table. The limit-check overload runs only when
 * the flag is false.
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
    public class Sam_Rad_Wcdma_2100_Tx_Cal : RfTest
    {
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected ICitUser citUser;
        /// <summary>
        /// Parameters of the channel in progress; ProcessReadings reads Band, Channel and
        /// MeasuredPower from here.
        /// </summary>
        protected QuavilorRadiatedWCDMATxParameters parameters;

        private string TAG
        {
            get
            {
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

            if (!testapplicationobj.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            // Set without consulting the cache, so each channel takes the calibration branch of
            // ProcessReadings.
            testapplicationobj.RunningCalibration = true;

            try
            {
                // If either model key cannot be read, two uplink and two downlink fallback
                // channels are used.
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 9612, 9888 }; // low and high TX frequency
                rxTestChannels = new int[] { 10562, 10838 }; // low and high RX frequency
            }

            // Only the uplink list drives the loop; a failure on one channel sets the overall
            // result, and the remaining channels are still measured.
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                StepResult tempMeasStatus = StepResult.Passed;
                
                try
                {
                    //Init Readings
                    MeasureProcessing.MeasureProcessParameters p;
                    p = new MeasureProcessing.MeasureProcessParameters
                    {
                        MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                        MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                        ProcessName = "TX_POWER",
                        ReadingsToMeetCriteria = 5,
                        Resolution = 0.1,
                        StabilityMaxDeltaAllowed = 0.5,
                        Timeout = 10,
                        LoggingHandler = Testapplication.Logger.LogMessage,
                        HighLimit = double.NaN,
                        LowLimit = double.NaN,
                    };

                    //run tx-cal
                    //init the Rf object, do all the necessary steps by calling a C# package
                    parameters = new QuavilorRadiatedWCDMATxParameters();
                    parameters.Signal = SignalType.WCDMA;
                    parameters.Band = RfBand.WCDMA_BC1;
                    // Channel and TxChannel both carry the uplink channel; ProcessReadings uses
                    // Channel for the cal table lookup and for the stored entry.
                    parameters.Channel = Convert.ToInt32(txTestChannels[i]);
                    parameters.TxChannel = Convert.ToInt32(txTestChannels[i]);
                    parameters.MeasureProcessTxPower = p;
                    parameters.DisableModule = YesNoParameter.Yes;

                    parameters.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));


                    string beforeLimitName = "Limit_WCDMA_MAX_POWER_Min";
                    string afterLimitName = "Limit_WCDMA_MAX_POWER_Max";

                    // Both the Min and Max keys must exist in the model details; otherwise the
                    // NotSupportedException fails this channel only.
                    if (!(device.ModelDetails.ContainsKey(beforeLimitName) && device.ModelDetails.ContainsKey(afterLimitName)))
                    {
                        throw new NotSupportedException(String.Format("Limits not found for {0} in model {1} details ({2} & {3})", "WCDMA_MAX_POWER", device.Model, beforeLimitName, afterLimitName));
                    }

                    // Double.Parse uses the current culture, and a non-numeric value throws and
                    // fails the channel.
                    double beforeLimitValue = Double.Parse(device.ModelDetails[beforeLimitName]);
                    double afterLimitValue = Double.Parse(device.ModelDetails[afterLimitName]);

                    TestSpec limit = new TestSpec();
                    // Max is passed first and Min second; the calibration target uses only the
                    // midpoint of the two, which is the same in either order.
                    limit.AddLimits(afterLimitValue, beforeLimitValue);
                    parameters.MeasuredPower = limit;

                    // The PnP manager is initialised for the device port before the measurement
                    // object is created and configured.
                    testcommandclass.InitializePNPManager(device.PortNumber, null);
                    QuavilorRadiatedWCDMATx txCal = new QuavilorRadiatedWCDMATx(parameters);
                    txCal.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    txCal.SetCalTable(rfCalTable);
                    txCal.SetModel(device.Model);
                    txCal.SetPortNumber(device.PortNumber);

                    if (parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                    {
                        txCal.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Samsung_CDC_ECM);
                    }
                    else
                    {
                        txCal.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Qualcomm_tethered_NDIS);
                    }

                    // The same power meter is also stored in the inherited powerMeter field before
                    // the measurement runs.
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    txCal.Execute();

                    // if cal, we will do cal, else just check limits
                    tempMeasStatus = ProcessReadings(txCal.powerReading, device, testapplicationobj.RunningCalibration);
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
                    // Any exception from limits, measurement or the cal table fails the step, but
                    // the loop continues with the next channel.
                    measStatus = StepResult.Failed; // Error
                }
            }

            return measStatus;
        }

        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // The reading is checked against the WCDMA_MAX_POWER limits for the current band and
            // channel, and it is logged whatever the result.
            StepResult txPowerStatus = CheckLimits(device, "WCDMA_MAX_POWER", parameters.Band.ToString(), parameters.Channel.ToString(), TxPower);
            Moto.Log.Debug(TAG, "WCDMA_MAX_POWER:" + TxPower);
            return txPowerStatus;
        }

        /// <summary>
        /// In calibration mode the result is Pass once the factor is stored.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isCalibration)
        {
            StepResult measStatus = StepResult.Failed;

            if (isCalibration)
            {
                // The target is the midpoint of the MeasuredPower limits; for example, limits 22
                // and 24 give 23.
                double calibrationTarget = ((parameters.MeasuredPower.HighLimit - parameters.MeasuredPower.LowLimit) / 2) + parameters.MeasuredPower.LowLimit;
                double calculatedLoss = -99.9;
                double factor = -99.9;
                List<String> results = new List<string>();

                // Looks up the uplink cal entry for the current channel; the factor is the second
                // comma-separated field of the first result, and an empty list throws to TestRun's
                // catch.
                results = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.WCDMA.ToString(), parameters.Band.ToString(),
                RfDirection.Uplink, parameters.Channel.ToString(), null);
                factor = Convert.ToDouble(results[0].Split(',')[1]);

                Moto.Log.Debug(TAG, "Calibrate-Original Wcdma CAL Factor = " + factor);
                Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // Factor 5, target 23 and reading 22 give 5 - (23 - 22) = 4, so a reading below
                // the target lowers the stored loss.
                calculatedLoss = factor - (calibrationTarget - TxPower);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + calibrationTarget);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calculatedLoss);
              
                // Stored as model,band,Uplink,channel,loss, with no limit check on the new loss.
                rfCalTable.StoreCalFactor(device.Model + "," +
                        parameters.Band + ",Uplink," + parameters.Channel + "," + calculatedLoss);
                // Pass is set only after the store returns, so a failing lookup, parse or store
                // throws to TestRun instead of returning a result.
                measStatus = StepResult.Passed;
            }
            else
            {
                measStatus = ProcessReadings(TxPower, device);
            }
            return measStatus;
        }
    }
}
