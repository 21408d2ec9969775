/*
 * Powers a phone from a cached power supply, takes a series of current readings and checks the
 * five highest against CDM limits, recording one sub-result per checked reading. TestRun builds
 * the config key prefix from the cached use case, reads the channel and limits, and takes its
 * readings from a CurrentTestBase bound to the same supply. MeasureCurrent_TEST drives the supply
 * directly: it sets channel, range and load capacitance compensation, then feeds readings to a
 * MeasureProcess until that reports done. That loop tolerates over- and under-range errors for a
 * time window and finally restores compensation to High when it was set to Low.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using MeasureProcessing;
using System.Diagnostics;
using testapplication;
using Pritatro.Parameters.Test;

namespace BriveDor
{
    /// <summary>
    /// Measure the phone boot up current and check results with LSL and USL
    /// </summary>
    public class AdbShellMeasurePhoneBootCurrent_StableInSpec : RfTest
    {
        /// <summary>
        /// Short runtime type name, e.g. "AdbShellMeasurePhoneBootCurrent_StableInSpec". Besides
        /// tagging log lines it is part of the CDM spec name, so a subclass or a renamed class
        /// looks up different limits.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }
        /// <summary>
        /// Full type name with namespace, e.g.
        /// "BriveDor.AdbShellMeasurePhoneBootCurrent_StableInSpec". It is used as the equipment
        /// name in the header, messages and footer that MeasureCurrent_TEST logs.
        /// </summary>
        private string EQUIP_NAME_FOR_LOGGING
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Result codes are 0 for pass, -1 when any checked reading is outside the limits, and
            // -2 when an exception was caught. Both nonzero codes end as Failed.
            int result = 0;

            try
            {
                // option
                this.powerSupply = cache.Read<ZendaZa.IPowerSupply>("powerSupply");
                // The supply read from the cache is kept in the powerSupply field before the
                // helper is built. The helper and MeasureCurrent_TEST therefore drive the same
                // instrument.
                CurrentTestBase testBase = new CurrentTestBase(this.powerSupply,this.TAG);
                
                //// measure current
                Torlalio.Log.Debug(TAG, "Measure Power Up stable Current...");
                //// variables initialization
                string suffix = cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal) == ZendaZa.UseCase.NVRECOVERY ? (cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? ZendaZa.UseCase.Normal.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal).ToString();

                // The suffix is the FinalUseCase name, except under NVRECOVERY, where the
                // UserSelectedRecipeType string is used instead, or "Normal" when that string is
                // empty. With suffix "Normal" this reads the key "Normal_PowerSupplyChannel_1_2",
                // defaulting to channel 1.
                int powerSupplyChannel = GetDefault(device, suffix + "_PowerSupplyChannel_1_2", 1);
                double offset = Convert.ToDouble(GetDefault(device, "PS_Initial_Offset_Current_Without_Dummy_Battery_uA", "0.0"));;

                //// CDM Spec name
                string cdmSpecName = suffix + "_" + this.TAG + "_mA";
                double LSL = Convert.ToDouble(GetLSL(device, cdmSpecName));
                double USL = Convert.ToDouble(GetUSL(device, cdmSpecName));

                Torlalio.Log.Debug(TAG, "Start Measure Current...");
                List<double> currentReadings = new List<double>();
                // Uses the low current range and low capacitance compensation. The number of
                // readings returned is decided by the helper.
                currentReadings.AddRange(testBase.MeasureCurrent_StableInSpec(powerSupplyChannel, CurrentMeasureRange.Low, CapacitanceCompensation.Low));
                Torlalio.Log.Info(TAG, string.Format("Measurement is done."));
                foreach (double currentReading in currentReadings)
                {
                    Torlalio.Log.Info(TAG, string.Format("Current reading is {0}.", currentReading));
                }
                
                // Sorting in descending order puts the highest readings at indices 0 to 4 for the
                // check below.
                currentReadings = currentReadings.OrderByDescending(x => x).ToList();

                Torlalio.Log.Debug(TAG, "Check top max Current limit.");
                // The bound is the smaller of 5 and the number of readings: 8 readings give 5
                // checks, 3 readings give 3. Only these highest readings are compared with both
                // limits. The sub-result names "1" to "5" are their ranks.
                for (int i = 0; i < currentReadings.ToList().Take(5).Count(); i++)
                {
                    Torlalio.Log.Info(TAG, string.Format("Top {0} Current reading is {1}.", i + 1, currentReadings[i]));
                    // Both limits are inclusive, so a reading equal to LSL or USL passes. The loop
                    // does not stop at a failure, so every checked reading gets its own
                    // sub-result.
                    if ((currentReadings[i] < LSL) || (currentReadings[i] > USL))
                    {
                        // marked as fail if any one measurement is out of range
                        result = -1;
                        // RecordSubResult takes the upper limit before the lower one.
                        base.RecordSubResult((i + 1).ToString(),USL,LSL,currentReadings[i],string.Empty,ZendaZa.StepResult.Failed);
                    }
                    else
                    {
                        base.RecordSubResult((i + 1).ToString(), USL, LSL, currentReadings[i],string.Empty,ZendaZa.StepResult.Passed);
                    }
                }
            }
            catch (System.Exception ex)
            {
                #region handle exceptions 
                string msg = "Measure Current error.";
                this.ExceptionHandler(ex, out msg);
                // An exception anywhere in the try block gives -2, whether it comes from the
                // cache, the config, the limits or the measurement. Sub-results recorded before
                // the exception remain.
                result = -2;
                #endregion
            }

            // Only 0 maps to Passed. Both -1 and -2 map to Failed.
            if (result == 0)
                return ZendaZa.StepResult.Passed;
            else if (result == -1)
                return ZendaZa.StepResult.Failed;
            else
                return ZendaZa.StepResult.Failed;
        }

        /// <summary>
        /// Returns every raw reading taken, including any taken after an error. The error outcome
        /// only reaches the footer log and never the returned list.
        /// </summary>
        private List<double> MeasureCurrent_TEST(MeasureCurrentParameters parameters)
        {
            //put list of readings here
            List<double> readingsTaken = new List<double>();

            int result = 0;
            int nOutOfRangeReadingCount = 0;
            Stopwatch timeoutMeasustementStopwatch = new Stopwatch();
            double reading = double.MinValue;
            string message = string.Empty;

            // The header is logged before any supply call. The footer below is always reached
            // because every exception in the measurement is caught.
            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, this.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                //set the power supply channel
                if (parameters.PowerSupplyType == PowerSupplyType.Battery)
                {
                    // Battery selects channel 1 and Accessory selects channel 2. Any other supply
                    // type leaves the supply's channel unchanged.
                    this.powerSupply.PowerSupplyChannel = 1;
                }
                else if (parameters.PowerSupplyType == PowerSupplyType.Accessory)
                {
                    this.powerSupply.PowerSupplyChannel = 2;
                }
                //set current measure range
                this.powerSupply.SetCurrentMeasureRange(parameters.CurrentMeasureRange.ToString());

                // Compensation is only set when it is not None. It is restored afterwards only
                // when it was Low.
                if (parameters.LoadCapacitanceCompensation != CapacitanceCompensation.None)
                {
                    this.powerSupply.SetLoadCapacitanceCompensation(parameters.LoadCapacitanceCompensation.ToString());
                }

                // The MeasureProcess built from these parameters decides when the loop ends and
                // whether the readings count as unstable.
                MeasureProcess measureProcess = new MeasureProcess(parameters.CurrentMeasureProcess);

                do
                {
                    try
                    {
                        // Each successful reading is added to the list before it is passed to the
                        // process. The list therefore holds every reading that was taken.
                        reading = this.powerSupply.MeasureCurrent();
                        readingsTaken.Add(reading);
                        measureProcess.ProcessNextReading(reading);
                    }
                    catch (PowerSupplyException ex)
                    {
                        //power supply exceptions fall into two scenarios
                        //#1. The current is out of range and the power supply detects that there is something wrong
                        //#2. A true exception happened for some other reason
                        if (ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected ||
                            ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToUnderRangeDetected)
                        {
                            //if this is the first out-of-range situation start the timeout counter
                            if (nOutOfRangeReadingCount == 0)
                            {
                                // The stopwatch starts only at the first out-of-range error and is
                                // never reset. The retry window is therefore measured from that
                                // first error.
                                timeoutMeasustementStopwatch.Start();

                                //Send a dummy current measurement to the measure process so that the timer starts
                                measureProcess.ProcessNextReading(-99999999.0);
                            }

                            // Timeout is compared in seconds against milliseconds. With Timeout 5,
                            // retries continue while less than 5000 ms have passed since the first
                            // out-of-range error, and each retry increments the counter.
                            if ((parameters.CurrentMeasureProcess.Timeout > 0 && timeoutMeasustementStopwatch.ElapsedMilliseconds < parameters.CurrentMeasureProcess.Timeout * 1000) ||
                                (parameters.CurrentMeasureProcess.MaxReadingsAllowed > 0 && parameters.CurrentMeasureProcess.Timeout < 0 && parameters.CurrentMeasureProcess.MaxReadingsAllowed <= nOutOfRangeReadingCount + 1))
                            {
                                nOutOfRangeReadingCount++;
                                testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, string.Empty, "The power supply threw an exception for the current measurement it took being out of the specified range that it was set to.  The routine will continue to complete the measurement process and will attempt to re-measure to see if measurement comes within range", TraceEventType.Information);
                                if (nOutOfRangeReadingCount == 1)
                                {
                                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, string.Empty, "Since this is the first out of range measurement, a dummy value of -99999999.0 was sent to Measure Process so that the timer will start.", TraceEventType.Information);
                                }
                            }
                            else
                            {
                                //if the out of range was due to an over range condition, re-take the reading at high
                                if (ex.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected)
                                {
                                    // Once the window is exhausted, an over-range error switches
                                    // the supply to the High range and adds one more reading to
                                    // the list. Then, as for under-range, the exception is
                                    // rethrown to the outer catch, which ends the loop.
                                    this.powerSupply.SetCurrentMeasureRange(CurrentMeasureRange.High.ToString());
                                    reading = this.powerSupply.MeasureCurrent();
                                    readingsTaken.Add(reading);
                                }

                                throw ex;
                            }
                        }
                        else
                        {
                            //this is a true exception for some other reason
                            throw ex;
                        }
                    }
                } while (!measureProcess.MeasurementDone); //while not done

                // Instability is only logged. It changes neither the returned list nor the result.
                if (measureProcess.ReadingsUnstable)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, string.Empty, "Current measurement is unstable", TraceEventType.Error);
                }
            }
            catch (System.Exception ex)
            {
                // The code from ExceptionHandler is only used in the footer log.
                result = ExceptionHandler(ex, out message);
            }

            //make sure capacitance set back to high
            if (parameters.LoadCapacitanceCompensation == CapacitanceCompensation.Low)
            {
                // This restore runs after success and after an error alike. If it fails, only a
                // warning is logged, so the readings are still returned.
                try
                {
                    this.powerSupply.SetLoadCapacitanceCompensation(CapacitanceCompensation.High.ToString());
                }
                catch (System.Exception ex)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, string.Empty, "Warning - Following error occurred when setting power supply load capacitance compensation back to high after measurement was done: " + ex.Message, TraceEventType.Warning);
                }
            }

            testapplication.Testapplication.Logger.LogFooter(this.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());
            
            return readingsTaken;
        }
    }
}
