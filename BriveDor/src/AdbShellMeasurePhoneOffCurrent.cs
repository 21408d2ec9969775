/*
 * Turns the phone off through a nested ADB-shell power-off step, waits, then samples supply
 * current in repeated batches for a configured time and checks the five highest readings against
 * limits. Configuration keys and the limit prefix are built from a use-case string taken from the
 * cache plus the runtime class name, so a subclass reads its own keys. The power supply comes from
 * the cache and is handed to CurrentTestBase, which takes the actual readings. Any exception,
 * including a failed power-off, is logged and turns the step into Failed.
 */
using ZendaZa;
using Pritatro.Parameters;
using Pritatro.Parameters.Test;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace BriveDor
{
    //---------------------------------------------------------------//
    // PLEASE NOTE THAT THIS FILE SHOULD NOT BE EDITED DIRECTLY EXCEPT 
    // BY THE OBRAREL CONFIGURATION GROUP DEVELOPERS.
    // ALL STANDARD STEPS SHOULD BE SUBCLASSED.
    //---------------------------------------------------------------//

    /// <summary>
    /// This class should be subclassed to implement test tool specific steps for ObraRel.
    /// </summary>
    public class AdbShellMeasurePhoneOffCurrent : RfTest
    {
        public AdbShellMeasurePhoneOffCurrent()
        {
        }

        /// <summary>
        /// Runtime type name, so a subclass gets its own keys; e.g. with use case None the delay
        /// key is
        /// None_AdbShellMeasurePhoneOffCurrent_Delay_Before_Measure_Phone_Off_Current_Second.
        /// </summary>
        private String TAG { get { return this.GetType().Name; } }
        private String EQUIP_NAME_FOR_LOGGING { get { return this.GetType().FullName; } }

        /// <summary>
        /// Method where the test should be implemented.  This method overrides the abstract test run method in
        /// TestEquipmentStep and is called in the base class' Run method.
        /// </summary>
        /// <param name="device">access to DUT information and configuration for test execution</param>
        /// <param name="cache">access to transient DUT data</param>
        /// <returns></returns>

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // 0 means passed, -1 a reading outside limits, -2 an exception; both nonzero values
            // end as StepResult.Failed.
            int iTestStatusCode = 0;

            try
            {
                powerSupply = cache.Read<IPowerSupply>("powerSupply");
                CurrentTestBase s_currentTestBase = new CurrentTestBase(powerSupply, TAG);

                // For Calibration the use case is the user-selected recipe type, or None when that
                // is empty; for any other final use case it is that use case's name.
                String strUseCase = cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.Calibration ?
                     (cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? UseCase.None.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();

                Moto.Log.Debug(TAG, "Start AdbShellPowerOff...");
                AdbShellPowerOff s_adbShellPowerOff = new AdbShellPowerOff();

                // Runs with the same device and cache; only a Passed result goes on to measuring.
                StepResult s_retAdbShellPowerOff = s_adbShellPowerOff.Run(device, cache);
                // The wait, in whole seconds (default 1), runs before the power-off result is
                // checked, so it happens even when power-off failed.
                Thread.Sleep(GetDefault(device, strUseCase + "_" + TAG + "_Delay_Before_Measure_Phone_Off_Current_Second", 1) * 1000);
              

                if (s_retAdbShellPowerOff == StepResult.Passed)
                {
                    // 1 selects the battery supply in CurrentTestBase; any other value selects the
                    // accessory supply.
                    int powerSupplyChannel = GetDefault(device, strUseCase + "_PowerSupplyChannel_1_2", 1);
                    int numOfReadings = GetDefault(device, strUseCase + "_" + TAG + "_Num_Of_Readings_For_Current_Measure", 30);
                    int measurementTime = GetDefault(device, strUseCase + "_" + TAG + "_MeasurementTime_Second", 10);


                    Moto.Log.Debug(TAG, "Start Measure Current...");


                    List<double> currentValues = new List<double>();
                    System.Diagnostics.Stopwatch s_stop_watch = new System.Diagnostics.Stopwatch();
                    s_stop_watch.Reset();
                    s_stop_watch.Start();






                    // Time is checked before each batch, so the last batch can run past
                    // measurementTime; with defaults, batches of 30 readings are taken until 10 s
                    // have passed, and a time of 0 or less gives no readings at all.
                    while (s_stop_watch.ElapsedMilliseconds < measurementTime * 1000)
                    {


                        List<double> tempCurrentMeasurements = new List<double> { };

                        tempCurrentMeasurements = s_currentTestBase.MeasureCurrent_ReadingCount(powerSupplyChannel,
                                                            numOfReadings,
                                                            CurrentMeasureRange.Low,
                                                            CapacitanceCompensation.Low
                                                      );

 
                        currentValues.AddRange(tempCurrentMeasurements);
                    }

                    Moto.Log.Info(TAG, String.Format("Measurement is done."));
                    foreach (var current in currentValues)
                        Moto.Log.Info(TAG, String.Format("Current reading is {0}.", current));



                    // Sorted highest first so the first five entries are the largest readings.
                    currentValues = currentValues.OrderByDescending(x => x).ToList();


                    String testPrefix = strUseCase + "_" + TAG + "_mA";
                    Double lsl = Convert.ToDouble(GetLSL(device, testPrefix));
                    Double usl = Convert.ToDouble(GetUSL(device, testPrefix));
               


                    Moto.Log.Debug(TAG, "Check top max Current limit.");
                    // Checks at most five readings; with three readings only three are checked,
                    // and with none no sub-result is recorded and the step passes.
                    for (int i = 0; i < currentValues.ToList().Take(5).ToList().Count(); i++)
                    {
                        Moto.Log.Info(TAG, String.Format("Top {0} Current reading is {1}.", i + 1, currentValues[i]));
                            if (currentValues[i] < lsl || currentValues[i] > usl)
                            {
                                iTestStatusCode = -1;
                                // Sub-results are named by rank 1 to 5; the loop keeps going after
                                // a failure so each top reading is recorded.
                                RecordSubResult((i + 1).ToString(), usl, lsl, currentValues[i], String.Empty, StepResult.Failed);

                               
                         }
                            else
                            {
                                RecordSubResult((i + 1).ToString(), usl, lsl, currentValues[i], String.Empty, StepResult.Passed);

                            }
         

                    }



                }
                else
                {
                    String strEx = "AdbShellPowerOff fail";
                    Moto.Log.Info(TAG, strEx);
                    throw new Exception(strEx);
                }



            }
            catch (Exception exp)
            {
                String errorMessage = "Measure Current error.";
                // The handler's out value replaces the initial message; the exception is not
                // rethrown, so the step returns Failed instead of ending the run.
                this.ExceptionHandler(exp, out errorMessage);
                iTestStatusCode = -2;
            }

            //deciding the test status.
            if (iTestStatusCode == 0)
                return StepResult.Passed;
            else if (iTestStatusCode == -1)
                return StepResult.Failed;
            else
                return StepResult.Failed;
        }
    }
}
