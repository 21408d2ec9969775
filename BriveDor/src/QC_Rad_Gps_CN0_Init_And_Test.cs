/*
 * Measures GPS CN0 and frequency offset from a radiated signal, retrying up to a count read from
 * the model file until ProcessReadings returns Passed. TestRun builds two measure processes and
 * puts them, with fixed GPS settings, into the parameters field. It hands that field to a
 * QualcommRadiatedGpsGen8 wired to the cached test set, cal table and device, then loops Execute
 * and ProcessReadings. The parameters field must be filled before ProcessReadings runs, because
 * overrides such as the calibration step read its Band and Channel. An exception inside an attempt
 * is logged and the loop goes on; an exception during setup ends the step as Failed.
 */
using System;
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
    /// GPS CN0 and frequency offset step that initialises the device on each attempt (Test mode)
    /// and retries until both limits pass.
    /// </summary>
    public class QC_Rad_Gps_CN0_Init_And_Test : RfTest
    {
        /// <summary>
        /// Uses the runtime type, so log lines from a subclass carry the subclass name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }
        protected ICitUser bd;
        /// <summary>
        /// Filled on each TestRun and read by ProcessReadings overrides; it holds no values before
        /// TestRun has run.
        /// </summary>
        protected QualcommRadiatedGpsGen8Parameters parameters;

        #region QC_Rad_Gps_CellularTest

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Returned unchanged when the retry count is zero or less, or when every attempt
            // throws before ProcessReadings sets a result.
            StepResult result = StepResult.Failed;

            try
            {
                #region Process Parameters

                // Needs 3 readings that meet the Stable criteria, with a stability delta of at
                // most 1.0 and a resolution of 0.1, and returns their average. The frequency
                // offset process below uses the same settings.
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
                // Test mode makes every attempt call Execute; the other branches below are not
                // reached with this setting.
                parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                parameters.DownlinkFreqOffset = 0.1;
                parameters.DisableModule = YesNoParameter.Yes;
                parameters.DownlinkLevel = -115;
                parameters.ReadPgaGain = YesNoParameter.No;
                parameters.SampleCnt1k = 32;
                parameters.Integrations = 10;

                // One instance serves every attempt; its CN0Value and freqOffset are read after
                // each run and passed to ProcessReadings.
                QualcommRadiatedGpsGen8 GpsQm8 = new QualcommRadiatedGpsGen8(parameters);

                // The signal generator and the step's testSet field both come from the same
                // "testSet" cache entry.
                GpsQm8.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                GpsQm8.SetCalTable(rfCalTable);
                GpsQm8.SetModel(device.Model);
                GpsQm8.SetPortNumber(device.PortNumber);
                GpsQm8.SetInterfaceType(RfTest.deviceInterfaceType);
                testSet = cache.Read<ITestSet>("testSet");

                // get initial level value from model file with default value -30
                GetDefault(device, "GPS_Cal_Initial_Level", "-30");

                // Subclasses get their own model key, for example
                // "QC_Rad_Gps_CN0_Init_And_Cal_Retry_Times".
                int retryTimes = GetDefault(device, this.GetType().Name + "_Retry_Times", 3);

                // With the default of 3 and every attempt failing limits, Execute runs three times
                // and a 500 ms wait follows each attempt, the last one included. Fail, fail, pass
                // stops after the third run with Passed and two waits.
                for(int i = 0 ; i < retryTimes; i++)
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
                        // Virtual, so the calibration subclass replaces the limit check with
                        // writing the cal factor.
                        result = ProcessReadings(GpsQm8.CN0Value, GpsQm8.freqOffset, device);

                        if (result == StepResult.Passed)
                        {
                            break;
                        }
                        // Waits 500 ms between attempts; it is skipped after a pass or an
                        // exception.
                        Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        // An exception leaves result at the previous attempt's value, or at Failed
                        // on the first attempt, so the step passes only through a later
                        // ProcessReadings that returns Passed.
                        Moto.Log.Debug(TAG, " Exception found during GPS test " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from setup outside the retry loop, such as the cache reads or
                // GetDefault calls; the step then returns Failed.
                Moto.Log.Debug(TAG, " Exception found during Gps test " + ex.Message);
                result = StepResult.Failed;
            }

            return result;
        }

        /// <summary>
        /// Both readings are checked every time so each limit is reported, even when the first one
        /// fails.
        /// </summary>
        protected virtual StepResult ProcessReadings(double CN0value, double FreqOffset, IDevice device)
        {
            StepResult result = StepResult.Passed;

            StepResult result1 = StepResult.Passed;
            result1 = CheckLimits(device, "GPS_CN0", CN0value);
            StepResult result2 = StepResult.Passed;
            result2 = CheckLimits(device, "GPS_FREQ_OFFSET", FreqOffset);

            // Any result other than Passed from either check fails the attempt; for example a CN0
            // inside its limits with an offset outside them gives Failed, and the loop retries.
            if (result1 == StepResult.Passed && result2 == StepResult.Passed)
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
