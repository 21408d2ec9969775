/*
 * Places a call through an AdbShellMakeCall step, measures supply current in repeated batches for
 * a configured time, and checks the five highest readings against CDM limits. The call is ended in
 * a finally block, so AdbShellEndCall runs whether the measurement passed, failed or threw. A
 * failure to end the call marks the step failed. An exception is caught only after the call has
 * been ended and marks the step failed as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BriveDor
{
    /// <summary>
    /// Measure Current and check results with LSL and USL
    /// </summary>
    public class AdbShellMeasurePhoneCallCurrent : RfTest
    {
        /// <summary>
        /// The short type name is also part of the config keys and the spec name, e.g.
        /// "Normal_AdbShellMeasurePhoneCallCurrent_Num_Of_Readings_For_Current_Measure".
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }
        private string EQUIP_NAME_FOR_LOGGING
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // 0 means pass, -1 means a limit or end-call failure, and -2 means an exception. Only
            // 0 ends as Passed.
            int result = 0;
            
            try
            {
                // option
                this.powerSupply = cache.Read<ZendaZa.IPowerSupply>("powerSupply");
                CurrentTestBase testBase = new CurrentTestBase(this.powerSupply, this.TAG);

                // variables initialization
                string suffix = cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal) == ZendaZa.UseCase.NVRECOVERY ? (cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? ZendaZa.UseCase.Normal.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal).ToString();

                // Make a call
                Torlalio.Log.Debug(TAG, "Start AdbShellMakeCall...");
                // The call step runs with the same device and cache as this step.
                AdbShellMakeCall adbShellMakeCall = new AdbShellMakeCall();
                
                try
                {
                    // Current is measured only after the call step passes.
                    if (adbShellMakeCall.Run(device, cache) == ZendaZa.StepResult.Passed)
                    {
                        Torlalio.Log.Debug(TAG, "AdbShellMakeCall pass.");

                        int powerSupplyChannel = GetDefault(device, suffix + "_PowerSupplyChannel_1_2", 1);
                        // The number of readings per batch and the measuring time in seconds are
                        // read from config, with defaults of 30 and 10.
                        int numOfReadings = GetDefault(device, suffix + "_" + this.TAG + "_Num_Of_Readings_For_Current_Measure", 30);
                        int measurementSecond = GetDefault(device, suffix + "_" + this.TAG + "_MeasurementTime_Second", 10);

                        // measure current
                        Torlalio.Log.Debug(TAG, "Start Measure Current.");

                        List<double> allCurrentReadingsInMA = new List<double>();
                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Reset();
                        stopWatch.Start();
                        // The time is only checked before each batch, so the last batch can run
                        // past the limit. With 10 seconds, batches start until one check sees
                        // 10000 ms or more. With 0 or fewer seconds no batch runs and no
                        // sub-results are recorded.
                        while (stopWatch.ElapsedMilliseconds < measurementSecond * 1000)
                        {
                            List<double> currentReadings = new List<double>();
                            // Each batch uses the high current range and no capacitance
                            // compensation. Batch results are appended in the order they were
                            // taken.
                            currentReadings = testBase.MeasureCurrent_ReadingCount(powerSupplyChannel, numOfReadings, CurrentMeasureRange.High, CapacitanceCompensation.None);
                            allCurrentReadingsInMA.AddRange(currentReadings);
                        }
                    
                        Torlalio.Log.Info(TAG, string.Format("Measurement is done."));

                        foreach (double currentReading in allCurrentReadingsInMA)
                        {
                            Torlalio.Log.Info(TAG, string.Format("Current reading is {0}.", currentReading));
                        }

                        // Sorting in descending order puts the five highest readings first for the
                        // limit check.
                        allCurrentReadingsInMA = allCurrentReadingsInMA.OrderByDescending(x => x).ToList();

                        // CDM Spec name
                        string cdmSpecName = suffix + "_" + this.TAG + "_mA";
                        // The limits are read only after the measurement. If they cannot be
                        // parsed, the exception is thrown while the call is still up, and the
                        // finally block still ends it.
                        double LSL = Convert.ToDouble(GetLSL(device, cdmSpecName));
                        double USL = Convert.ToDouble(GetUSL(device, cdmSpecName));

                        Torlalio.Log.Debug(TAG, "Check top max Current limit.");
                        // At most five readings are checked, fewer if fewer were taken, and both
                        // limits are inclusive.
                        for (int i = 0; i < allCurrentReadingsInMA.ToList().Take(5).Count(); i++)
                        {
                            Torlalio.Log.Info(TAG, string.Format("Top {0} Current reading is {1}.", i + 1, allCurrentReadingsInMA[i]));
                            if ((allCurrentReadingsInMA[i] < LSL) || (allCurrentReadingsInMA[i] > USL))
                            {
                                // marked as fail if any one measurement is out of range
                                result = -1;
                                base.RecordSubResult((i + 1).ToString(), USL, LSL, allCurrentReadingsInMA[i], string.Empty, ZendaZa.StepResult.Failed);
                            }
                            else
                            {
                                base.RecordSubResult((i + 1).ToString(), USL, LSL, allCurrentReadingsInMA[i], string.Empty, ZendaZa.StepResult.Passed);
                            }
                        }
                    }
                    else
                    {
                        string resultMsg = "Make call fail";
                        Torlalio.Log.Info(TAG, resultMsg);
                        // Throwing still runs AdbShellEndCall in the finally block before the catch block.
                        throw new Exception(resultMsg);
                    }
                }
                finally
                {
                    // End a call
                    Torlalio.Log.Debug(TAG, "Start AdbShellEndCall...");
                    // In a finally block, so the call is ended even when reading the supply or the
                    // limits throws.
                    AdbShellEndCall adbShellEndCall = new AdbShellEndCall();
                    // A failed end-call sets -1 even after all limits passed. If an exception is
                    // in flight, the outer catch runs after this block and replaces the code with
                    // -2.
                    if (adbShellEndCall.Run(device, cache) != ZendaZa.StepResult.Passed)
                    {
                        result = -1;
                    }
                }
            }
            catch (System.Exception ex)
            {
                #region handle exceptions 
                string msg = "Measure Current error.";
                this.ExceptionHandler(ex, out msg);
                // The -2 from the catch replaces any -1 already set, including one from the
                // end-call failure.
                result = -2;
                #endregion
            }

            // Only 0 maps to Passed. Every other code maps to Failed.
            if (result == 0)
                return ZendaZa.StepResult.Passed;
            else if (result == -1)
                return ZendaZa.StepResult.Failed;
            else
                return ZendaZa.StepResult.Failed;

        }
        
 
    }
}
