/*
 * Wraps a power supply to take DC current readings driven by a MeasureProcess that decides when
 * enough readings have been taken. Two public entry points fill in process settings, either a
 * fixed reading count or stability within spec, both with limits spanning every double so no
 * reading is rejected, then hand off to one private routine. That routine selects the supply
 * channel, sets range and capacitance compensation, reads until the process reports done, and
 * returns every raw reading it took. The supply is held in a static property, so each new instance
 * replaces the supply used by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using MeasureProcessing;
using Pritatro.Parameters.Test;
using System.Diagnostics;
using Pritatro.Parameters;

namespace BriveDor
{
    public class CurrentTestBase
    {
        /// <summary> Current Tag to capture the name of the class derived </summary>
        private string TAG { get; set; }

        /// <summary>
        /// access to the test equipment
        /// </summary>
        private static IPowerSupply powerSupply { get; set; }

        /// <summary>
        /// Overwrites the static supply shared by all instances; testTag labels every log entry
        /// from this instance.
        /// </summary>
        public CurrentTestBase(IPowerSupply PowerSupply, String testTag)
        {
            powerSupply = PowerSupply;
            TAG = testTag;
        }


        /// <summary>
        /// Measures dc current for a fixed number of readings.
        /// </summary>
        /// <returns>The current readings taken</returns>
        public List<double> MeasureCurrent_ReadingCount(int PowerSupplyChannel,  int NumOfReadings, CurrentMeasureRange measureRange,
                                      CapacitanceCompensation capCompensation)
        {

            Moto.Log.Debug(TAG, "Measure Current...");
            MeasureProcessParameters measureCriteria = new MeasureProcessParameters();
            measureCriteria.ProcessName = "CURRENT";
            // Limits span the whole double range so every reading counts toward the criteria and
            // none is treated as out of spec.
            measureCriteria.LowLimit = Double.MinValue;
            measureCriteria.HighLimit = Double.MaxValue ;
            measureCriteria.MaxReadingsAllowed = 999999999;
            measureCriteria.MeasureCriteria = MeasureCriteria.ReadingCount;
            Moto.Log.Info(TAG, "MeasureCriteria:" + measureCriteria.MeasureCriteria.ToString());
            // The process is done after NumOfReadings readings; AdbShellMeasurePhoneOffCurrent
            // passes 30 by default.
            measureCriteria.ReadingsToMeetCriteria = NumOfReadings;
            // This configures the process only; the caller still receives the full list of
            // readings, not a maximum.
            measureCriteria.MeasureReturnType = MeasureReturnType.Max;
            Moto.Log.Info(TAG, "MeasureReturnType:" + measureCriteria.MeasureReturnType.ToString());
            measureCriteria.Resolution = 1.0;
            measureCriteria.StabilityMaxDeltaAllowed = 5.0;
            // Seconds; MeasureCurrent_TEST multiplies it by 1000 once an out-of-range reading
            // starts its stopwatch.
            measureCriteria.Timeout = 30;

            MeasureCurrentParameters parameters = new MeasureCurrentParameters();
            parameters.CurrentMeasureProcess = measureCriteria;
            parameters.TestName = TAG;
            parameters.CurrentMeasureRange = measureRange;
            parameters.LoadCapacitanceCompensation = capCompensation;
            // Channel 1 maps to Battery and every other number to Accessory, which
            // MeasureCurrent_TEST turns back into supply channel 1 or 2.
            if (PowerSupplyChannel == 1)
            {
                parameters.PowerSupplyType = PowerSupplyType.Battery;
            }
            else
            {
                parameters.PowerSupplyType = PowerSupplyType.Accessory;
            }
      
            TestSpec m_currentLimit = new TestSpec();
            // Upper limit first, as in MeasureCurrent_StableInSpec, so the spec covers every
            // double.
            m_currentLimit.AddLimits(Double.MaxValue, Double.MinValue);
            parameters.CurrentSpec = m_currentLimit;

            List<Double> retCurrentValueList = new List<double>();
            return MeasureCurrent_TEST(parameters);
        }

        /// <summary>
        /// Measures dc current until the readings are stable.
        /// </summary>
        /// <returns>The current readings taken</returns>
        public List<double> MeasureCurrent_StableInSpec(int PowerSupplyChannel, 
                                       CurrentMeasureRange measureRange,
                                      CapacitanceCompensation capCompensation)
        {

             MeasureProcessParameters measureCriteria = new MeasureProcessParameters();
            measureCriteria.ProcessName = "CURRENT";
            measureCriteria.LowLimit = Double.MinValue;
            measureCriteria.HighLimit = Double.MaxValue;
            measureCriteria.MaxReadingsAllowed = 999999999;
            measureCriteria.MeasureCriteria = MeasureCriteria.StableInSpec;
             Moto.Log.Info(TAG, "MeasureCriteria:" + measureCriteria.MeasureCriteria.ToString());
            measureCriteria.MeasureReturnType = MeasureReturnType.Max;
            Moto.Log.Info(TAG, "MeasureReturnType:" + measureCriteria.MeasureReturnType.ToString());
            // Three readings are needed to meet the stability criterion, within a 60-second
            // timeout.
            measureCriteria.ReadingsToMeetCriteria = 3;
            measureCriteria.Resolution = 1.0;
            measureCriteria.StabilityMaxDeltaAllowed = 5.0;
            measureCriteria.Timeout = 60;


            MeasureCurrentParameters parameters = new MeasureCurrentParameters();
            parameters.CurrentMeasureProcess = measureCriteria;
            parameters.TestName = TAG;
            parameters.CurrentMeasureRange = measureRange;
            parameters.LoadCapacitanceCompensation = capCompensation;
            if (PowerSupplyChannel == 1)
            {
                parameters.PowerSupplyType = PowerSupplyType.Battery;
            }
            else
            {
                parameters.PowerSupplyType = PowerSupplyType.Accessory;
            }

            Double lsl = Double.MinValue;
            Double usl = Double.MaxValue;
            TestSpec m_currentLimit = new TestSpec();
            m_currentLimit.AddLimits(usl, lsl);
            parameters.CurrentSpec = m_currentLimit;

            List<Double> retCurrentValueList = new List<double>();
            return MeasureCurrent_TEST(parameters);
        }



        /// <summary>
        /// Measures dc current using settings from user.
        /// </summary>
        /// <param name="parameters">current measurement settings</param>
        /// <returns>The current readings taken</returns>
        private List<Double> MeasureCurrent_TEST(MeasureCurrentParameters parameters)
        {
            // Collects every reading as taken, including one extra high-range reading when an
            // over-range error ends the loop.
            List<Double> currentValueList = new List<double>();

            Int32 resultCode = 0;
            Int32 totalReadingsCount = 0;
            Stopwatch measureWatch = new Stopwatch();
            Double currentMeasurement = Double.MinValue;
            String errorMessage = string.Empty;
            // The header is written before the try, so an error here reaches the caller; errors
            // inside the try are only logged.
            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, TAG, parameters.TestName);
            try
            {
                // Initial power supply channels

                if (parameters.PowerSupplyType == PowerSupplyType.Battery)
                {
                    // Battery maps to channel 1 and Accessory to channel 2; any other type keeps
                    // whatever channel the supply already has.
                    powerSupply.PowerSupplyChannel = 1;
                }
                else if (parameters.PowerSupplyType == PowerSupplyType.Accessory)
                {
                    powerSupply.PowerSupplyChannel = 2;
                }
                powerSupply.SetCurrentMeasureRange(parameters.CurrentMeasureRange.ToString());


                // Undefined leaves the supply's compensation setting untouched.
                if (parameters.LoadCapacitanceCompensation != CapacitanceCompensation.Undefined)
                    powerSupply.SetLoadCapacitanceCompensation(parameters.LoadCapacitanceCompensation.ToString());
                // Set up MeasureProcess
                MeasureProcess measureProcess = new MeasureProcess(parameters.CurrentMeasureProcess);

                // Make measurements within specified process
                do
                {

                        try
                        {
                        currentMeasurement = powerSupply.MeasureCurrent();
                        currentValueList.Add(currentMeasurement);
                        // The reading is stored before it is fed to the process, so the list keeps
                        // it even if processing throws.
                        measureProcess.ProcessNextReading(currentMeasurement);
                         }
                    catch (PowerSupplyException ex)
                    {
                        // Only over-range and under-range errors are retried; any other supply
                        // error goes to the outer catch and ends measuring.
                        if (ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected ||
                            ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToUnderRangeDetected )
                        {
                            //Notes:
                            //  1.  For cases where all the readings are out of range, ReadingTimeout(which is user defined) will still not be met.  The following code takes care of that.
                            //       The logic is as follows:
                            //          a.   If the readings are out of range it will send a -9.9999999e+07 value to Measure Process (which will be out of range and the process will ignore the value sent)
                            //           with the exception of the first such reading in which -9.9999999e+07 value will be sent to Measure Process in order to start the ReadingTimeout timer.
                            if (totalReadingsCount == 0)
                            {
                                measureWatch.Start();
                                measureProcess.ProcessNextReading(-9.9999999e+07);
                            }
                            // && binds tighter than ||: retry while Timeout is positive and fewer
                            // than Timeout seconds have passed since the first out-of-range error,
                            // or when Timeout is negative and MaxReadingsAllowed is no more than
                            // the retry count plus one; both callers pass positive timeouts, so
                            // e.g. with Timeout 30 out-of-range errors are retried for 30000 ms.
                            if (parameters.CurrentMeasureProcess.Timeout > 0.0 && measureWatch.ElapsedMilliseconds < parameters.CurrentMeasureProcess.Timeout * 1000 ||
                                         (parameters.CurrentMeasureProcess.MaxReadingsAllowed > 0 && parameters.CurrentMeasureProcess.Timeout < 0.0 && parameters.CurrentMeasureProcess.MaxReadingsAllowed <= (totalReadingsCount + 1)))
                            {
                                // Counts only retried out-of-range errors; once it is above 0 the
                                // stopwatch start and dummy reading are not repeated.
                                totalReadingsCount++;
                                testapplication.Testapplication.Logger.LogMessage(TAG, "", "The power supply threw an exception for the current measurement it took being out of the specified range that it was set to.  The routine will continue to complete the measurement process and will attempt to re-measure to see if measurement comes within range", TraceEventType.Information);
                                if (totalReadingsCount == 0)
                                {
                                    testapplication.Testapplication.Logger.LogMessage(TAG, "", "Since this is the first out of range measurement, a dummy value of -99999999.0 was sent to Measure Process so that the timer will start.", TraceEventType.Information);
                                }

                            }
                            else
                            {   
                                if (ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected)
                                {
                                    // On an over-range error past the retry window, one reading is
                                    // taken on the High range and kept before the error is
                                    // rethrown; the supply stays on High afterwards, and
                                    // under-range gets no extra reading.
                                    powerSupply.SetCurrentMeasureRange(CurrentMeasureRange.High.ToString());
                                    currentMeasurement = powerSupply.MeasureCurrent();
                                    currentValueList.Add(currentMeasurement);
                                }



                                // Caught by the outer catch, so the method still returns the
                                // readings gathered so far.
                                throw ex;
                            }

                        }
                        else
                            throw ex;
                    }

                } while (!measureProcess.MeasurementDone);


                // Instability is only logged; the readings are returned as usual.
                if (measureProcess.ReadingsUnstable)
                {
                    testapplication.Testapplication.Logger.LogMessage(TAG, "", "Current measurement is unstable", TraceEventType.Error);
                }


            }



            catch (Exception ex)
            {
                // resultCode becomes -1 and only feeds the footer log; callers never see it.
                resultCode = ExceptionHandler(ex, out errorMessage);
            }

            // Compensation goes back to High after a Low measurement whether or not measuring
            // failed; an error here only logs a warning.
            if (parameters.LoadCapacitanceCompensation == CapacitanceCompensation.Low)
            {
                try
                {
                    powerSupply.SetLoadCapacitanceCompensation(CapacitanceCompensation.High.ToString());
                }
                catch (Exception ex)
                {
                    testapplication.Testapplication.Logger.LogMessage(TAG, "", "Warning - Following error occurred when setting power supply load capacitance compensation back to high after measurement was done: " + ex.Message, TraceEventType.Warning);
                }
            }
            testapplication.Testapplication.Logger.LogFooter(TAG, parameters.TestName, resultCode.ToString());
            return currentValueList;
        }

        /// <summary>
        /// Logs message and stack trace and always returns -1.
        /// </summary>
        private int ExceptionHandler(Exception ex, out string errorMessage)
        {
            errorMessage = string.Empty;
            errorMessage = ex.Message + Environment.NewLine + ex.StackTrace;
            Moto.Log.Error(TAG, errorMessage);
            return -1;
        }

    }
}
