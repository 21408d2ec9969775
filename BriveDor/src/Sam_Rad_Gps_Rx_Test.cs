/*
 * Runs a radiated GPS receive test once per configured channel. For each channel, TestRun builds
 * two stable-average measurement settings (signal level and frequency offset) and a fresh GPS
 * generator parameter set in the shared parameters field. It then wires a SamsungRadiatedGpsGen to
 * the cached test set, cal table, model and port, executes it, and passes its CN0 and
 * frequency-offset readings to ProcessReadings. In calibration mode, ProcessReadings computes a
 * new cal factor from the readings and stores it if it is within limits; otherwise it checks both
 * readings against limits. The calibration path reads Band and Channel from parameters, so TestRun
 * must set that field first.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Test step whose result is Passed only when every channel's readings pass and no channel
    /// throws.
    /// </summary>
    public class Sam_Rad_Gps_Rx_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        /// <summary>
        /// Replaced for every channel inside the TestRun loop; the calibration overload of
        /// ProcessReadings reads its Band and Channel, so it reflects whichever channel is being
        /// processed.
        /// </summary>
        protected SamsungRadiatedGpsGenParameters parameters;

        /// <summary>
        /// Built from the runtime type, so a derived class logs and is run-checked under its own
        /// full name rather than this class's name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }


        /// <summary>
        /// Returns Skipped before touching any channel when the controller says the test should not
        /// run; otherwise it starts from Passed and only ever downgrades.
        /// </summary>
        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            StepResult testresult = StepResult.Passed;
            Testapplication_NSFT NSFT_Controller = new Testapplication_NSFT();
            NSFT_Controller.SetCalTable(rfCalTable);
            NSFT_Controller.SetDevice(device);
            NSFT_Controller.SetRfTest(this);
            NSFT_Controller.ClearTestItem_TestResult_Dictionary();
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            string[] Ch_List = null;

            if (!NSFT_Controller.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }
            
            // The flag is stored on the controller and later passed to ProcessReadings, where it
            // chooses between calibrating and limit checking.
            if (NSFT_Controller.IsRunningCalibration(cache))
            {
                NSFT_Controller.RunningCalibration = true;
            }
            else
            {
                NSFT_Controller.RunningCalibration = false;
            }

            // Channels come from a comma-separated default, falling back to "1"; for example "1,5"
            // gives two passes with channels 1 and 5. An empty entry such as in "1,,5" fails
            // Convert.ToInt32 inside the try, so that channel alone is marked Failed.
            Ch_List = GetDefaultString(device, "Gps_L_Band_TestChannels", "1").Trim().Split(',');


            for (int i = 0; i < Ch_List.Length; i++)
            {
                // Stays Skipped if an exception stops the channel before readings are processed.
                StepResult tempresult = StepResult.Skipped;

                try
                {

                    // Each process accepts the average of readings once 3 of them agree within
                    // 1.0, allowing at most 100 readings; both use identical settings apart from
                    // the process name.
                    MeasureProcessing.MeasureProcessParameters Rx_LevelParams = new MeasureProcessing.MeasureProcessParameters();
                    Rx_LevelParams.HighLimit = 0.0d;
                    Rx_LevelParams.LowLimit = 0.0d;
                    Rx_LevelParams.MaxReadingsAllowed = 100;
                    Rx_LevelParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    Rx_LevelParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    Rx_LevelParams.ProcessName = "SIGNAL_LEVEL";
                    Rx_LevelParams.ReadingsToMeetCriteria = 3;
                    Rx_LevelParams.Resolution = 0.1;
                    Rx_LevelParams.StabilityMaxDeltaAllowed = 1.0d;
                    Rx_LevelParams.Timeout = -1.0d;
                    Rx_LevelParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                    MeasureProcessing.MeasureProcessParameters Rx_FreqParams = new MeasureProcessing.MeasureProcessParameters();
                    Rx_FreqParams.HighLimit = 0.0d;
                    Rx_FreqParams.LowLimit = 0.0d;
                    Rx_FreqParams.MaxReadingsAllowed = 100;
                    Rx_FreqParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    Rx_FreqParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    Rx_FreqParams.ProcessName = "RX_FREQUENCY_OFFSET";
                    Rx_FreqParams.ReadingsToMeetCriteria = 3;
                    Rx_FreqParams.Resolution = 0.1;
                    Rx_FreqParams.StabilityMaxDeltaAllowed = 1.0d;
                    Rx_FreqParams.Timeout = -1.0d;
                    Rx_FreqParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                    parameters = new SamsungRadiatedGpsGenParameters();
                    // The round trip through Int16 yields RfBand.GPS again.
                    parameters.Band = (RfBand)(Convert.ToInt16(RfBand.GPS));
                    parameters.Channel = Convert.ToInt32(Ch_List[i]);
                    parameters.MeasureProcessRxSignal = Rx_LevelParams;
                    parameters.MeasureProcessRxFreq = Rx_FreqParams;
                    parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                    parameters.DownlinkFreqOffset = 0.20;
                    parameters.DisableModule = YesNoParameter.Yes;                    
                    parameters.DownlinkLevel = -115;
                    parameters.EnableModule = YesNoParameter.Yes;

                    // Enum.Parse is case-sensitive here, so the default string must exactly match
                    // a YesNoParameter name; any other text throws and fails this channel through
                    // the catch below.
                    parameters.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter),
                        GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));

                    // The PnP manager is initialised for the device port before the generator is
                    // created and given that same port.
                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);

                    SamsungRadiatedGpsGen RfConnectionRxTest = new SamsungRadiatedGpsGen(parameters);
                    // The signal generator is the ITestSet stored in the cache under the key
                    // "testSet".
                    RfConnectionRxTest.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                    RfConnectionRxTest.SetCalTable(rfCalTable);
                    RfConnectionRxTest.SetModel(device.Model);
                    RfConnectionRxTest.SetPortNumber(device.PortNumber);
                    // Yes selects the Pritatro USB descriptor, and anything else selects no
                    // interface descriptor.
                    if (parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                    {
                        RfConnectionRxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_MTCUSB_DESCRIPTOR);
                    }
                    else
                    {
                        RfConnectionRxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_NONE);
                    }


                    GetDefault(device, "GPS_Cal_Initial_Level", "-30");


                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    {
                        RfConnectionRxTest.Execute();
                    }
                    else
                    {
                        throw new System.Exception("Only support GPS Test Operating Mode.");

                    }




                    RfConnectionRxTest.Execute();

                    // The four-argument overload is chosen here, so the calibration flag decides
                    // whether a cal factor is written.
                    tempresult = ProcessReadings(RfConnectionRxTest.CN0Value, RfConnectionRxTest.freqOffset,
                    device, NSFT_Controller.RunningCalibration);

                    // A later passing channel never restores Passed after an earlier channel
                    // failed.
                    if (tempresult != StepResult.Passed)
                    {
                        testresult = tempresult;
                    }
                }
                catch (Exception ee)
                {
                    Moto.Log.Debug(TAG, " Exception found " + ee.Message + Environment.NewLine + ee.StackTrace);
                    testresult = StepResult.Failed;
                }
            }


            return testresult;

        }

        /// <summary>
        /// Passes only when both limit checks pass; for example, a CN0 that passes with a frequency
        /// offset that fails gives Failed.
        /// </summary>
        protected virtual StepResult ProcessReadings(double CN0value, double FreqOffset, ZendaZa.IDevice device)
        {
            StepResult testresult1 = StepResult.Skipped;
            StepResult testresult2 = StepResult.Skipped;

            StepResult testresult = StepResult.Skipped;

            testresult1 = CheckLimits(device, "GPS_CN0", CN0value);

            testresult2 = CheckLimits(device, "GPS_FREQ_OFFSET", FreqOffset);

            if (testresult1 == StepResult.Passed && testresult2 == StepResult.Passed)
            {
                testresult = StepResult.Passed;
            }
            else
            {
                testresult = StepResult.Failed;
            }

            return testresult;
        }

        /// <summary>
        /// Calibration computes and stores a new cal factor from CN0 only and ignores FreqOffset;
        /// otherwise it delegates to the three-argument limit check.
        /// </summary>
        protected virtual StepResult ProcessReadings(double CN0value, double FreqOffset, ZendaZa.IDevice device, bool isCalibration)
        {
            StepResult testresult = StepResult.Failed;

            if (isCalibration == true)
            {

                double LSL = GetLSL(device, "GPS_CN0");
                double USL = GetUSL(device, "GPS_CN0");
                // The target is the midpoint of the CN0 limits; for example, LSL 30 and USL 40
                // give a target of 35.
                double target = LSL + ((USL - LSL) / 2.0);

                double Calculated_Cal_Value = -99.9;
                double Current_Cal_Factor = -99.9;

                List<string> data = new List<string>();

                // If no cal row matches the model, GPS, band, downlink and channel, data[0] throws
                // and TestRun's catch fails the channel.
                data = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.GPS.ToString(), parameters.Band.ToString(),
                    RfDirection.Downlink, parameters.Channel.ToString(), null);

                string[] tempData = data[0].Split(',');

                Current_Cal_Factor = Convert.ToDouble(tempData[1]); //data[0] is the first row of data, we only need one row so [1] is for index = 1

                Moto.Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + Current_Cal_Factor);
                Moto.Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0value);

                // The factor moves by the CN0 shortfall; for example, current 10, target 35 and
                // measured 33 give 10 - (35 - 33) = 8.
                Calculated_Cal_Value = Current_Cal_Factor - (target - CN0value);

                Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + Calculated_Cal_Value);

                // The value is written only when it passes the GPS_Cal limits, as a row of model,
                // band, Downlink, channel and value.
                testresult = CheckLimits(device, "GPS_Cal", Calculated_Cal_Value);

                if (testresult == StepResult.Passed)
                {
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.Channel + "," + Calculated_Cal_Value);
                }

            }
            else
            {
                testresult = ProcessReadings(CN0value, FreqOffset, device);
            }
            return testresult;
        }
    }
}
