/*
 * Measures GPS CN0 and frequency offset without initialising the device, retrying up to a count
 * read from the model file until ProcessReadings returns Passed. TestRun builds the measure
 * processes and GPS parameters and wires a QualcommRadiatedGpsGen8 to the cached test set, cal
 * table and device. On each attempt it calls ExecuteNoInitDevice, then asks Testapplication_NSFT
 * whether calibration is running. That flag picks the branch in ProcessReadings: calibration
 * derives and stores a new downlink cal factor from CN0 alone, while a normal run checks both
 * GPS_CN0 and GPS_FREQ_OFFSET. The parameters field carries Band and Channel from TestRun to the
 * calibration branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// GPS CN0 and frequency offset step that runs without initialising the device and retries
    /// until both limits pass.
    /// </summary>
    public class QC_Rad_Gps_CN0_Test_No_Init : RfTest
    {
        /// <summary>
        /// Runtime type name, so the Cal_No_Init subclass logs under its own name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }
        protected ICitUser citUser;
        /// <summary>
        /// Filled in TestRun and read in the calibration branch for the band and channel used by
        /// both the lookup and the stored line.
        /// </summary>
        protected QualcommRadiatedGpsGen8Parameters parameters;

        #region QC_Rad_Gps_CellularTest

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays Error if every attempt throws, because exceptions in the loop do not change
            // the result.
            StepResult result = StepResult.Failed;
            // Created once per run; only its calibration check is used, and that check runs again
            // with the step's cache on every attempt.
            Testapplication_NSFT ts = new Testapplication_NSFT();

            try
            {
                #region Process Parameters

                // Three readings that meet the Stable criteria, at most 1.0 apart at a 0.1
                // resolution, are averaged into the CN0 value. The frequency offset process below
                // is configured the same way.
                MeasureProcessing.MeasureProcessParameters MeasureProcessRxSignal = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessRxSignal.HighLimit = .00D;
                MeasureProcessRxSignal.LowLimit = .00D;
                MeasureProcessRxSignal.MaxReadingsAllowed = 100;
                MeasureProcessRxSignal.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                MeasureProcessRxSignal.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                MeasureProcessRxSignal.ProcessName = "SIGNAL_LEVEL";
                MeasureProcessRxSignal.ReadingsToMeetCriteria = 3;
                MeasureProcessRxSignal.Resolution = 0.1;
                MeasureProcessRxSignal.StabilityMaxDeltaAllowed = 1.0;
                // Passed to the measure processor with a -1 timeout; MaxReadingsAllowed is set to
                // 100 alongside it.
                MeasureProcessRxSignal.Timeout = -1;
                MeasureProcessRxSignal.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                MeasureProcessing.MeasureProcessParameters MeasureProcessRxFreq = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessRxFreq.HighLimit = .00D;
                MeasureProcessRxFreq.LowLimit = .00D;
                MeasureProcessRxFreq.MaxReadingsAllowed = 100;
                MeasureProcessRxFreq.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                MeasureProcessRxFreq.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                MeasureProcessRxFreq.ProcessName = "RX_FREQUENCY_OFFSET";
                MeasureProcessRxFreq.ReadingsToMeetCriteria = 3;
                MeasureProcessRxFreq.Resolution = 0.1;
                MeasureProcessRxFreq.StabilityMaxDeltaAllowed = 1.0;
                MeasureProcessRxFreq.Timeout = -1;
                MeasureProcessRxFreq.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                #endregion

                parameters = new QualcommRadiatedGpsGen8Parameters();
                parameters.Band = RfBand.GPS;
                parameters.Channel = 1;
                parameters.MeasureProcessRxSignal = MeasureProcessRxSignal;
                parameters.MeasureProcessRxFreq = MeasureProcessRxFreq;
                // Selects the ExecuteNoInitDevice branch in the retry loop, so no attempt calls
                // InitDevice.
                parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test_No_InitDevice;
                parameters.DownlinkFreqOffset = 0.1;
                parameters.DisableModule = YesNoParameter.Yes;
                parameters.DownlinkLevel = -115;
                parameters.ReadPgaGain = YesNoParameter.No;
                parameters.SampleCnt1k = 32;
                parameters.Integrations = 10;

                // The same instance serves every attempt, and the CN0Value and freqOffset it holds
                // after each run go to ProcessReadings.
                QualcommRadiatedGpsGen8 GpsQm8 = new QualcommRadiatedGpsGen8(parameters);

                GpsQm8.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                GpsQm8.SetCalTable(rfCalTable);
                GpsQm8.SetModel(device.Model);
                GpsQm8.SetPortNumber(device.PortNumber);
                GpsQm8.SetInterfaceType(deviceInterfaceType);

                testSet = cache.Read<ITestSet>("testSet");

                // get initial level value from model file with default value -30
                GetDefault(device, "GPS_Cal_Initial_Level", "-30");

                // The retry count comes from the model file under a key named after the concrete
                // class, so each subclass can set its own count.
                int retryTimes = GetDefault(device, this.GetType().Name + "_Retry_Times", 3);

                // A count of zero or less skips the loop, and the step returns Failed.
                for (int i = 0; i < retryTimes; i++)
                {
                    try
                    {
                        #region Execute Test Cases
                        if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.InitDevice)
                        {
                            GpsQm8.InitDevice();
                        }
                        else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                        {
                            GpsQm8.Execute();
                        }
                        else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test_No_InitDevice)
                        {
                            GpsQm8.ExecuteNoInitDevice();
                        }
                        else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.DisableModule)
                        {
                            GpsQm8.DisableModule();
                        }
                        #endregion
                        // The calibration branch of ProcessReadings runs when the calibration
                        // check returns true, otherwise both GPS limits are checked.
                        result = ProcessReadings(GpsQm8.CN0Value, GpsQm8.freqOffset, device, ts.IsRunningCalibration(cache));

                        if (result == StepResult.Passed)
                        {
                            break;
                        }
                        // Waits 500 ms before the next attempt; an exception skips this wait.
                        Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        // An exception ends only this attempt; the loop carries on with the next
                        // one.
                        Moto.Log.Debug(TAG, " Exception found during GPS test " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers setup outside the retry loop, such as the cache reads and GetDefault
                // calls; exceptions from attempts are caught inside the loop and never reach here.
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                result = StepResult.Failed;
            }

            return result;
        }

        // used in normal Test step and Cal step, process readings will be the same power level will be different
        protected virtual StepResult ProcessReadings(double CN0value, double FreqOffset, IDevice device, bool isRunningCalibration)
        {
            StepResult result = StepResult.Passed;

            // Frequency offset is not checked in this branch, so the attempt's result depends only
            // on the GPS_Cal limits applied to the new factor.
            if (isRunningCalibration)
            {
                double LSL = GetLSL(device, "GPS_CN0");
                double USL = GetUSL(device, "GPS_CN0");
                // Midpoint of the CN0 limits; for LSL 30 and USL 40 the target is 35.
                double target = (LSL + (USL - LSL) / 2);

                double CalFactor = -99.9;
                double newGpsCalFactor = -99.9;
                List<string> calFactorList = new List<string>();

                calFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.GPS.ToString(), parameters.Band.ToString(), ZendaZa.RfDirection.Downlink, parameters.Channel.ToString());
                // Reads field 1 of the first entry as the current factor. An empty list or an
                // entry without a comma throws, which ends the attempt through the loop's catch.
                newGpsCalFactor = Convert.ToDouble(calFactorList[0].Split(new char[] { ',' })[1]);
                Moto.Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + newGpsCalFactor);
                Moto.Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0value);
                // A CN0 above target raises the factor: with a factor of -25.5, a target of 35 and
                // a CN0 of 37, CalFactor is -25.5 - (35 - 37) = -23.5.
                CalFactor = newGpsCalFactor - (target - CN0value);
                Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
                Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + CalFactor);

                // The limit result is kept, but the new factor is written below whether or not it
                // passed.
                result = CheckLimits(device, "GPS_Cal", CalFactor);

                // Written as model, band, Downlink, channel and factor separated by commas, so the
                // example above ends in ",GPS,Downlink,1,-23.5".
                rfCalTable.StoreCalFactor(
                    device.Model + "," +
                    parameters.Band + ",Downlink," +
                    parameters.Channel + "," +
                    CalFactor);
            }
            else
            {
                StepResult result1 = StepResult.Passed;
                StepResult result2 = StepResult.Passed;
                // Both checks run before they are combined; Passed needs both, and any other
                // result from either gives Failed and another attempt.
                result1 = CheckLimits(device, "GPS_CN0", CN0value);
                result2 = CheckLimits(device, "GPS_FREQ_OFFSET", FreqOffset);

                if (result1 == StepResult.Passed && result2 == StepResult.Passed)
                {
                    result = StepResult.Passed;
                }
                else
                {
                    // The retry loop tries again on anything but Passed; after the last attempt
                    // this becomes the step result.
                    result = StepResult.Failed;
                }
            }
            return result;
        }

        #endregion
    }
}
