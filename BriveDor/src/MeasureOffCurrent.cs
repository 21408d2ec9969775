using System;
using System.Diagnostics;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.Parameters.Test;
using Moto;
using BriveDor;
using System.Threading;
using testapplication;

namespace BriveDor
{
    [Serializable]
    public class MeasureOffCurrent : RfTest
    {

        #region User Code - DO NOT EDIT ANYTHING BELOW THIS LINE.

        private string TAG
        {
            get { return this.GetType().Name; }
        }
        private string EQUIP_NAME_FOR_LOGGING
        {
            get { return this.GetType().FullName; }
        }


        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            powerSupply = cache.Read<IPowerSupply>("powerSupply");

            int status = 0;
            try
            {
                double initialOffsetCurrent = 0;
                if (Convert.ToBoolean(GetDefaultString(device, "Measure_Initial_Current", "false")))
                {
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Config PS on to measure initial offset current when no PCB is connected.", TraceEventType.Information);
                    Pritatro.Parameters.Test.ConfigurePowerSupplyParameters parameters_onOff = new Pritatro.Parameters.Test.ConfigurePowerSupplyParameters()
                    {
                        TestName = this.TAG,
                        CurrentLimit = 1.5,
                        CurrentLimitType = CurrentLimitType.Limit,
                        OutputResponseMode = OutputResponseMode.Normal,
                        OutputState = OutputState.On,
                        PowerSupplyType = PowerSupplyType.Battery,
                        Voltage = Convert.ToDouble(GetDefault(device, "PS_Voltage_For_Off_Current_Test", "4.2"))
                    };

                    TestSpec spec_onOff = new TestSpec();
                    spec_onOff.AddLimits(0.0, 0.0);
                    parameters_onOff.StatusSpec = spec_onOff;

                    ConfigPowerSupply_BatteryOnOff test_onOff = new ConfigPowerSupply_BatteryOnOff(parameters_onOff);
                    test_onOff.Run(device, cache);
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Measure PS on initial offset current when no PCB is connected.", TraceEventType.Information);
                    #region Measure CURRENT for initial offset
                    MeasureProcessing.MeasureProcessParameters currentProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                    currentProcessParameters.ProcessName = "CURRENT";
                    currentProcessParameters.LowLimit = -9999.0;
                    currentProcessParameters.HighLimit = 9999.0;
                    currentProcessParameters.MaxReadingsAllowed = 999999999;
                    currentProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    currentProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    currentProcessParameters.ReadingsToMeetCriteria = 3;
                    currentProcessParameters.Resolution = 0.001;
                    currentProcessParameters.StabilityMaxDeltaAllowed = 0.02;
                    currentProcessParameters.Timeout = 10;

                    Pritatro.Parameters.Test.MeasureCurrentParameters testCurrentParameters = new Pritatro.Parameters.Test.MeasureCurrentParameters();

                    testCurrentParameters.CurrentMeasureProcess = currentProcessParameters;

                    testCurrentParameters.TestName = this.TAG;
                    testCurrentParameters.CurrentMeasureRange = CurrentMeasureRange.Low;
                    testCurrentParameters.LoadCapacitanceCompensation = CapacitanceCompensation.Low;
                    testCurrentParameters.PowerSupplyType = PowerSupplyType.Battery;

                    double lowerSpecCurrent = Double.MaxValue;
                    double upperSpecCurrent = Double.MinValue;

                    lowerSpecCurrent = Convert.ToDouble(GetDefault(device, "PS_Off_Initial_Min_Allowed_Offset_Current_uA", "-100000.00"));
                    upperSpecCurrent = Convert.ToDouble(GetDefault(device, "PS_Off_Initial_Max_Allowed_Offset_Current_uA", "200000.00"));

                    TestSpec objSpec = new TestSpec();

                    objSpec.AddLimits(upperSpecCurrent, lowerSpecCurrent);

                    testCurrentParameters.CurrentSpec = objSpec;

                    initialOffsetCurrent = MeasureCurrent_TEST(testCurrentParameters, false);
                    #endregion

                }
                else
                {
                    initialOffsetCurrent = Convert.ToDouble(GetDefault(device, "PS_Initial_Offset_Current_Without_Dummy_Battery_uA", "0.0"));
                }


                testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Set PS On...", TraceEventType.Information);
                #region Set Power On
                Pritatro.Parameters.Test.ConfigurePowerSupplyParameters parameters = new Pritatro.Parameters.Test.ConfigurePowerSupplyParameters()
                {
                    TestName = this.TAG,
                    CurrentLimit = 1.5,
                    CurrentLimitType = CurrentLimitType.Limit,
                    OutputResponseMode = OutputResponseMode.Normal,
                    OutputState = OutputState.On,
                    PowerSupplyType = PowerSupplyType.Battery,
                    Voltage = Convert.ToDouble(GetDefault(device, "PS_Voltage_For_Off_Current_Test", "4.2"))
                };

                TestSpec mySpec = new TestSpec();
                mySpec.AddLimits(0.0, 0.0);
                parameters.StatusSpec = mySpec;

                ConfigPowerSupply_BatteryOnOff test = new ConfigPowerSupply_BatteryOnOff(parameters);
                test.Run(device, cache);
                #endregion

                if (Convert.ToBoolean(GetDefaultString(device, "Off_Current_Test_AskUserToConnectPCB", "false")))
                {
                    if (MessageBox.Show("Please Connect Dummy Battery to PCB, then click \"OK\" to continue.", "Connect Dummy Battery", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        throw new Exception("User abort process.");
                    }
                }

                Thread.Sleep(GetDefault(device, "Delay_After_PS_On_For_Off_Current_Test", 2000));
                testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Measure PCBA off current when PS On...", TraceEventType.Information);
                int loopCount = GetDefault(device, "Loop_Count_For_Current_Test", 5);
                int delayMs = GetDefault(device, "Delay_mS_Between_Readings_For_Off_Current_Test", 500);
                for (int loop = 0; loop < loopCount; loop++)
                {
                    #region Measure CURRENT
                    MeasureProcessing.MeasureProcessParameters currentProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                    currentProcessParameters.ProcessName = "CURRENT";
                    currentProcessParameters.LowLimit = -9999.0;
                    currentProcessParameters.HighLimit = 9999.0;
                    currentProcessParameters.MaxReadingsAllowed = 999999999;
                    currentProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    currentProcessParameters.MeasureReturnType = (MeasureProcessing.MeasureReturnType)Enum.Parse(typeof(MeasureProcessing.MeasureReturnType), GetDefaultString(device, "MeasureReturnType", "Max"));
                    Moto.Log.Info(TAG, "MeasureReturnType:" + currentProcessParameters.MeasureReturnType.ToString());
                    currentProcessParameters.ReadingsToMeetCriteria = 3;
                    currentProcessParameters.Resolution = 0.001;
                    currentProcessParameters.StabilityMaxDeltaAllowed = 0.02;
                    currentProcessParameters.Timeout = 10;

                    Pritatro.Parameters.Test.MeasureCurrentParameters testCurrentParameters = new Pritatro.Parameters.Test.MeasureCurrentParameters();

                    testCurrentParameters.CurrentMeasureProcess = currentProcessParameters;

                    testCurrentParameters.TestName = this.TAG;
                    testCurrentParameters.CurrentMeasureRange = CurrentMeasureRange.Low;
                    testCurrentParameters.LoadCapacitanceCompensation = CapacitanceCompensation.Low;
                    testCurrentParameters.PowerSupplyType = PowerSupplyType.Battery;

                    double lowerSpecCurrent = Double.MaxValue;
                    double upperSpecCurrent = Double.MinValue;

                    lowerSpecCurrent = Convert.ToDouble(GetLSL(device, "PCB_Off_Current_uA"));
                    upperSpecCurrent = Convert.ToDouble(GetUSL(device, "PCB_Off_Current_uA"));

                    TestSpec objSpec = new TestSpec();

                    objSpec.AddLimits(upperSpecCurrent, lowerSpecCurrent);

                    testCurrentParameters.CurrentSpec = objSpec;

                    double current = MeasureCurrent_TEST(testCurrentParameters, false);
                    Moto.Log.Info(TAG, string.Format("Current {0} reading is {1}.", loop + 1, current));
                    current = current - initialOffsetCurrent;
                    Moto.Log.Info(TAG, "After remove inititial offset:" + current);

                    if (current < objSpec.LowLimit || current > objSpec.HighLimit)
                    {
                        RecordSubResult((loop + 1).ToString(),
                  objSpec.HighLimit, objSpec.LowLimit, current, string.Empty,
                  StepResult.Failed);
                        status = -1;
                    }
                    else
                    {
                        RecordSubResult((loop + 1).ToString(),
                            objSpec.HighLimit, objSpec.LowLimit, current, string.Empty,
                            StepResult.Passed);
                    }

                    #endregion
                    Thread.Sleep(delayMs);
                }
            }
            catch (Exception ex)
            {
                string summarymsg = "Measure Current error.";
                ExceptionHandler(ex, out summarymsg);
                status = -2;
            }
            finally
            {
                if (Convert.ToBoolean(GetDefaultString(device, "TurnOffPSAfterTest", "false")))
                {
                    powerSupply.SetOutputState(OutputState.Off.ToString());
                }
            }

            if (status == (int)Testapplication_NSFT.GlobalErrorCodes.NoError)
                return StepResult.Passed;
            else if (status == -1)
                return StepResult.Failed;
            else
                return StepResult.Failed;
        }

        #region Measurement Methods

        /// <summary>
        /// Method to measure Current with the desired settings set through parameters.
        /// </summary>
        /// <param name="parameters">Measure Current Parameters object.  It should contain the relevant
        /// Measurement Process, specifications, Power Supply Type and Measurement Ranges to be used
        /// during this test.</param>
        /// <returns>Returns the current measurement in uA, or the evaluation status when evaluateResult is set.
        /// Without evaluateResult a failed measurement throws.
        /// </returns>
        private double MeasureCurrent_TEST(Pritatro.Parameters.Test.MeasureCurrentParameters parameters, bool evaluateResult)
        {
            int result = (int)Testapplication_NSFT.GlobalErrorCodes.NoError;
            int readingsCount = 0;
            Stopwatch sw = new Stopwatch();
            double measurement = double.MinValue;
            string errorMessage = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                if (parameters.PowerSupplyType == PowerSupplyType.Battery)
                {
                    powerSupply.PowerSupplyChannel = 1;
                }
                else if (parameters.PowerSupplyType == PowerSupplyType.Accessory)
                {
                    powerSupply.PowerSupplyChannel = 2;
                }

                powerSupply.SetCurrentMeasureRange(parameters.CurrentMeasureRange.ToString());
                if (parameters.LoadCapacitanceCompensation != CapacitanceCompensation.None)
                {
                    powerSupply.SetLoadCapacitanceCompensation(parameters.LoadCapacitanceCompensation.ToString());
                }

                MeasureProcessing.MeasureProcess currentMeasureProcess = new MeasureProcessing.MeasureProcess(parameters.CurrentMeasureProcess);

                do
                {
                    try
                    {
                        measurement = powerSupply.MeasureCurrent();
                        currentMeasureProcess.ProcessNextReading(measurement);
                    }
                    catch (PowerSupplyException pe)
                    {
                        if ((pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected) ||
                            (pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToUnderRangeDetected))
                        {
                            if (readingsCount == 0)
                            {
                                sw.Start();
                                currentMeasureProcess.ProcessNextReading(-99999999.0);
                            }

                            if (((parameters.CurrentMeasureProcess.Timeout > 0) && ((sw.ElapsedMilliseconds) < (parameters.CurrentMeasureProcess.Timeout * 1000))) ||
                                ((parameters.CurrentMeasureProcess.MaxReadingsAllowed > 0) && (parameters.CurrentMeasureProcess.Timeout < 0) && (parameters.CurrentMeasureProcess.MaxReadingsAllowed <= (readingsCount + 1))))
                            {
                                readingsCount++;
                                testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "The power supply threw an exception for the current measurement it took being out of the specified range that it was set to.  The routine will continue to complete the measurement process and will attempt to re-measure to see if measurement comes within range", TraceEventType.Information);

                                if (readingsCount == 1)
                                {
                                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Since this is the first out of range measurement, a dummy value of -99999999.0 was sent to Measure Process so that the timer will start.", TraceEventType.Information);
                                }
                            }
                            else
                            {
                                if (pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected)
                                {
                                    powerSupply.SetCurrentMeasureRange(CurrentMeasureRange.High.ToString());
                                    measurement = (powerSupply.MeasureCurrent()) * 1000;
                                    EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, measurement, out result, null, null, null);
                                }
                                throw pe;
                            }
                        }
                        else
                        {
                            throw pe;
                        }
                    }
                }
                while (!currentMeasureProcess.MeasurementDone);

                measurement = currentMeasureProcess.FinalMeasurement * 1000;
                Moto.Log.Info(TAG, "Final current in uA:" + measurement);
                if (currentMeasureProcess.ReadingsUnstable)
                {
                    measurement = (powerSupply.MeasureCurrent()) * 1000;
                    EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, measurement, out result, null, null, null);
                    throw new TestApplicationException(TestAppErrorCode.CurrentMeasurementIsUnstable, "Current measurement is unstable", System.Diagnostics.TraceEventType.Error);
                }

                if (evaluateResult) EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, (currentMeasureProcess.FinalMeasurement) * 1000, out result, null, null, null);
            }
            catch (Exception ex)
            {
                result = ExceptionHandler(ex, out errorMessage);
            }

            if (parameters.LoadCapacitanceCompensation == CapacitanceCompensation.Low)  //Load capacitance compensation should be set back to HIGH otherwise adverse affects occur.
            {
                try
                {
                    powerSupply.SetLoadCapacitanceCompensation(CapacitanceCompensation.High.ToString());
                }
                catch (Exception ex)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Warning - Following error occurred when setting power supply load capacitance compensation back to high after measurement was done: " + ex.Message, TraceEventType.Warning);
                }
            }
            testapplication.Testapplication.Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());
            if (evaluateResult)
                return result;
            else if (result != (int)Testapplication_NSFT.GlobalErrorCodes.NoError)
                throw new Exception(errorMessage);
            else
                return measurement;
        }



        private int MeasureCurrent_TEST(Pritatro.Parameters.Test.MeasureCurrentParameters parameters)
        {
            int result = (int)Testapplication_NSFT.GlobalErrorCodes.NoError;
            int readingsCount = 0;
            Stopwatch sw = new Stopwatch();
            double measurement = double.MinValue;
            string errorMessage = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                if (parameters.PowerSupplyType == PowerSupplyType.Battery)
                {
                    powerSupply.PowerSupplyChannel = 1;
                }
                else if (parameters.PowerSupplyType == PowerSupplyType.Accessory)
                {
                    powerSupply.PowerSupplyChannel = 2;
                }

                powerSupply.SetCurrentMeasureRange(parameters.CurrentMeasureRange.ToString());
                if (parameters.LoadCapacitanceCompensation != CapacitanceCompensation.None)
                {
                    powerSupply.SetLoadCapacitanceCompensation(parameters.LoadCapacitanceCompensation.ToString());
                }

                MeasureProcessing.MeasureProcess currentMeasureProcess = new MeasureProcessing.MeasureProcess(parameters.CurrentMeasureProcess);

                do
                {
                    try
                    {
                        measurement = powerSupply.MeasureCurrent();
                        currentMeasureProcess.ProcessNextReading(measurement);
                    }
                    catch (PowerSupplyException pe)
                    {
                        if ((pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected) ||
                            (pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToUnderRangeDetected))
                        {
                            if (readingsCount == 0)
                            {
                                sw.Start();
                                currentMeasureProcess.ProcessNextReading(-99999999.0);
                            }

                            if (((parameters.CurrentMeasureProcess.Timeout > 0) && ((sw.ElapsedMilliseconds) < (parameters.CurrentMeasureProcess.Timeout * 1000))) ||
                                ((parameters.CurrentMeasureProcess.MaxReadingsAllowed > 0) && (parameters.CurrentMeasureProcess.Timeout < 0) && (parameters.CurrentMeasureProcess.MaxReadingsAllowed <= (readingsCount + 1))))
                            {
                                readingsCount++;
                                testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "The power supply threw an exception for the current measurement it took being out of the specified range that it was set to.  The routine will continue to complete the measurement process and will attempt to re-measure to see if measurement comes within range", TraceEventType.Information);

                                if (readingsCount == 1)
                                {
                                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Since this is the first out of range measurement, a dummy value of -99999999.0 was sent to Measure Process so that the timer will start.", TraceEventType.Information);
                                }
                            }
                            else
                            {
                                if (pe.ErrorCode == PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected)
                                {
                                    powerSupply.SetCurrentMeasureRange(CurrentMeasureRange.High.ToString());
                                    measurement = (powerSupply.MeasureCurrent()) * 1000;
                                    EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, measurement, out result, null, null, null);
                                }
                                throw pe;
                            }
                        }
                        else
                        {
                            throw pe;
                        }
                    }
                }
                while (!currentMeasureProcess.MeasurementDone);

                measurement = currentMeasureProcess.FinalMeasurement * 1000;
                Moto.Log.Info(TAG, "Final current in uA:" + measurement);
                if (currentMeasureProcess.ReadingsUnstable)
                {
                    measurement = (powerSupply.MeasureCurrent()) * 1000;
                    EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, measurement, out result, null, null, null);
                    throw new TestApplicationException(TestAppErrorCode.CurrentMeasurementIsUnstable, "Current measurement is unstable", System.Diagnostics.TraceEventType.Error);
                }
                EvalAndLogResults(parameters.TestName, parameters.CurrentSpec, (currentMeasureProcess.FinalMeasurement) * 1000, out result, null, null, null);
            }
            catch (Exception ex)
            {
                result = ExceptionHandler(ex, out errorMessage);
            }

            if (parameters.LoadCapacitanceCompensation == CapacitanceCompensation.Low)  //Load capacitance compensation should be set back to HIGH otherwise adverse affects occur.
            {
                try
                {
                    powerSupply.SetLoadCapacitanceCompensation(CapacitanceCompensation.High.ToString());
                }
                catch (Exception ex)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.EQUIP_NAME_FOR_LOGGING, "", "Warning - Following error occurred when setting power supply load capacitance compensation back to high after measurement was done: " + ex.Message, TraceEventType.Warning);
                }
            }
            testapplication.Testapplication.Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;
        }

        #endregion


        #region Eval and Log Results


        public int EvalAndLogResults(string testName, TestSpec spec, double result, out int status,
                string szTestTime, string message1, string message2)
        {
            int globalErrorCode = (int)Testapplication_NSFT.GlobalErrorCodes.NoError;

            if ((Double.IsPositiveInfinity(result)) || (Double.IsNegativeInfinity(result)))
            {
                result = -9039598.0;
                status = -9039598;
                if (string.IsNullOrEmpty(message1))
                    message1 = "Attempting to log an infinite (invalid) result.";
            }
            if (Double.IsNaN(result))
            {
                result = -9039485.0;
                status = -9039485;
                if (string.IsNullOrEmpty(message1))
                    message1 = "Result is not a number (NaN).";
            }

            if (EvaluateResults(spec, result))
                status = (int)Testapplication_NSFT.GlobalErrorCodes.NoError;
            else
                status = 1;

            if (status == (int)Testapplication_NSFT.GlobalErrorCodes.NoError)
            {
                this.RecordSubResult(this.TAG, spec.HighLimit, spec.LowLimit, result, string.Empty, StepResult.Passed);
                return globalErrorCode;
            }

            this.RecordSubResult(this.TAG, spec.HighLimit, spec.LowLimit, result, string.Empty, StepResult.Failed);
            return globalErrorCode;

        }

        private bool EvaluateResults(TestSpec spec, double result)
        {
            if ((Double.IsPositiveInfinity(result)) || (Double.IsNegativeInfinity(result)))
            {
                return false;
            }
            else if (Double.IsNaN(result))
            {
                return false;
            }
            else if ((result >= spec.LowLimit) && (result <= spec.HighLimit))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        #endregion
        #endregion
    }
}
