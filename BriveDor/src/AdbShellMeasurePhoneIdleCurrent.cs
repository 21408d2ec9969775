/*
 * Puts the phone into airplane mode, runs a display step, forces idle, and then measures current
 * in timed batches and checks the five highest readings against CDM limits. Afterwards it unforces
 * idle and turns airplane mode off. Only a failure to turn airplane mode off affects the result. A
 * finally block repeats both restore steps whatever happened, and their outcomes there are not
 * checked.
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
    public class AdbShellMeasurePhoneIdleCurrent : RfTest
    {
        /// <summary>
        /// The short type name also builds the config keys and the spec name
        /// "&lt;suffix&gt;_AdbShellMeasurePhoneIdleCurrent_mA".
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

        /// <summary>
        /// Result codes: 0 is PASS, -1 is FAIL (force idle, a limit or the final airplane-mode restore failed),
        /// and anything else, here -2 from an exception, is ERROR.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int result = 0;
            
            try
            {
                // option
                this.powerSupply = cache.Read<ZendaZa.IPowerSupply>("powerSupply");
                CurrentTestBase testBase = new CurrentTestBase(this.powerSupply, this.TAG);

                // variables initialization
                string suffix = cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal) == ZendaZa.UseCase.NVRECOVERY ? (cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? ZendaZa.UseCase.Normal.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<ZendaZa.UseCase>("FinalUseCase", ZendaZa.UseCase.Normal).ToString();

                // set airplane mode on
                Torlalio.Log.Debug(TAG, "Start AdbShellSetAirplanMode...");
                // Airplane mode is turned on first. The outcome of this step is not checked.
                AdbShellSetAirplanMode adbShellSetAirplanMode = new AdbShellSetAirplanMode();
                adbShellSetAirplanMode.airplanMode_On_Off = "On";
                adbShellSetAirplanMode.Run(device, cache);

                // setting display on
                Torlalio.Log.Debug(TAG, "Start AdbShellSetDisplayOnOff...");
                AdbShellSetDisplayOnOff adbShellSetDisplayOnOff = new AdbShellSetDisplayOnOff();
                // The display step runs without any of its fields being set here, and its outcome
                // is not checked.
                adbShellSetDisplayOnOff.Run(device, cache);
                
                // for deep sleep
                Torlalio.Log.Debug(TAG, "Start AdbShellForceIdle...");
                AdbShellForceIdle adbShellForceIdle = new AdbShellForceIdle();
                // When forcing idle fails, no current is measured and no sub-results are recorded,
                // and result is set to -1, so the step fails.
                if (adbShellForceIdle.Run(device, cache) == ZendaZa.StepResult.Passed)
                {
                    int powerSupplyChannel = GetDefault(device, suffix + "_PowerSupplyChannel_1_2", 1);
                    // The number of readings per batch and the measuring time in seconds default
                    // to 30 and 10. With suffix "Normal" the first key is
                    // "Normal_AdbShellMeasurePhoneIdleCurrent_Num_Of_Readings_For_Current_Measure".
                    int numOfReadings = GetDefault(device, suffix + "_" + this.TAG + "_Num_Of_Readings_For_Current_Measure", 30);
                    int measurementSecond = GetDefault(device, suffix + "_" + this.TAG + "_MeasurementTime_Second", 10);
                        
                    // measure current
                    Torlalio.Log.Debug(TAG, "Start Measure Current...");

                    List<double> allCurrentReadingsInMA = new List<double>();
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Reset();
                    stopWatch.Start();
                    // Batches start while less than measurementSecond × 1000 ms have passed, so
                    // the last batch may end after that time. With 0 or fewer seconds, no readings
                    // are taken.
                    while (stopWatch.ElapsedMilliseconds < measurementSecond * 1000)
                    {
                        List<double> currentReadings = new List<double>();
                        // Each batch uses the Mid current range, unlike the call test's High
                        // range, and no capacitance compensation.
                        currentReadings = testBase.MeasureCurrent_ReadingCount(powerSupplyChannel, numOfReadings, CurrentMeasureRange.Mid, CapacitanceCompensation.None);
                        allCurrentReadingsInMA.AddRange(currentReadings);
                    }
                    
                    Torlalio.Log.Info(TAG, string.Format("Measurement is done."));

                    foreach (double currentReading in allCurrentReadingsInMA)
                    {
                        Torlalio.Log.Info(TAG, string.Format("Current reading is {0}.", currentReading));
                    }

                    // Sorting in descending order puts the highest readings at the front for the
                    // top-five check.
                    allCurrentReadingsInMA = allCurrentReadingsInMA.OrderByDescending(x => x).ToList();
                    
                    // CDM Spec name
                    string cdmSpecName = suffix + "_" + this.TAG + "_mA";
                    double LSL = Convert.ToDouble(GetLSL(device, cdmSpecName));
                    double USL = Convert.ToDouble(GetUSL(device, cdmSpecName));

                    Torlalio.Log.Debug(TAG, "Check top max Current limit.");
                    // Only the five highest readings, or fewer if fewer were taken, are checked
                    // against the inclusive LSL and USL.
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
                    string resultMsg = "AdbShellForceIdle fail";
                    Torlalio.Log.Info(TAG, resultMsg);
                    result = -1;
                }

                Torlalio.Log.Debug(TAG, "Start AdbShellUnforceIdle...");
                // This first unforce runs on the normal path. Its outcome does not affect the
                // result.
                AdbShellUnforceIdle adbShellUnforceIdle = new AdbShellUnforceIdle();
                //// do not care result
                adbShellUnforceIdle.Run(device, cache);
                
                // set airplane mode off
                Torlalio.Log.Debug(TAG, "Start AdbShellSetAirplanMode...");
                adbShellSetAirplanMode.airplanMode_On_Off = "Off";
                // Turning airplane mode off is the only restore step whose outcome is checked. A
                // failure here gives -1 even when every limit passed.
                if (adbShellSetAirplanMode.Run(device, cache) != ZendaZa.StepResult.Passed)
                {
                    result = -1;
                }
            }
            catch (System.Exception ex)
            {
                #region handle exceptions 
                string msg = "Measure Current error.";
                this.ExceptionHandler(ex, out msg);
                // An exception gives -2 and replaces any -1 already set.
                result = -2;
                #endregion
            }
            finally
            {
                //// make sure the system is return to normal mode
                Torlalio.Log.Debug(TAG, "Start AdbShellUnforceIdle...");
                // Runs after both the normal and the exception path, so on the normal path idle is
                // unforced and airplane mode turned off a second time. A new step object is needed
                // because the one from the try block is out of scope here.
                AdbShellUnforceIdle adbShellUnforceIdle = new AdbShellUnforceIdle();
                adbShellUnforceIdle.Run(device, cache);

                Torlalio.Log.Debug(TAG, "Start AdbShellSetAirplanMode...");
                AdbShellSetAirplanMode adbShellSetAirplanMode = new AdbShellSetAirplanMode();
                adbShellSetAirplanMode.airplanMode_On_Off = "Off";
                adbShellSetAirplanMode.Run(device, cache);
            }
            
            // Only 0 maps to Passed. Both -1 and -2 map to Failed.
            if (result == 0)
                return ZendaZa.StepResult.Passed;
            else if (result == -1)
                return ZendaZa.StepResult.Failed;
            else
                return ZendaZa.StepResult.Failed;

        }
        
 
    }
}
