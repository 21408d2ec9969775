/*
 * Configures the bench power supply as one test step. TestRun takes the shared supply from the
 * cache, creating and resetting it on first use. ConfigurePowerSupply_TEST then selects the
 * channel and applies voltage, current limit, limit type, response mode and output state from a
 * parameter object. EvalAndLogResults checks the resulting code against the status spec and
 * records a pass or fail sub-result, which TestRun turns into a StepResult. The parameterless
 * constructor gives the battery channel at 3.8 V with output off, while the other constructor lets
 * callers such as MeasureOffCurrent pass their own settings.
 */
using System;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.Parameters.Test;
using Moto;
using BriveDor;
using testapplication;

namespace BriveDor
{
    [Serializable]
    public class ConfigPowerSupply_BatteryOnOff : BriveDor.RfTest
    {
        protected ZendaZa.ICitUser citUser;
        private string TAG
        {
            // FullName includes the namespace, so log headers and sub-results are named
            // BriveDor.ConfigPowerSupply_BatteryOnOff.
            get { return this.GetType().FullName; }
        }
        private string EQUIP_NAME_FOR_LOGGING
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Holds the defaults set below unless the second constructor replaces the whole object.
        /// </summary>
        private Pritatro.Parameters.Test.ConfigurePowerSupplyParameters parameters = new Pritatro.Parameters.Test.ConfigurePowerSupplyParameters();
        public ConfigPowerSupply_BatteryOnOff()
        {
            parameters.TestName = TAG;
            parameters.CurrentLimit = 1.5;
            parameters.CurrentLimitType = CurrentLimitType.Limit;
            parameters.OutputResponseMode = OutputResponseMode.Normal;
            parameters.OutputState = OutputState.Off;
            parameters.PowerSupplyType = PowerSupplyType.Battery;
            parameters.Voltage = 3.8;
            TestSpec mySpec = new TestSpec();
            // A 0 to 0 spec means only a status code of exactly 0 passes in EvaluateResults.
            mySpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = mySpec;
        }

        public ConfigPowerSupply_BatteryOnOff(Pritatro.Parameters.Test.ConfigurePowerSupplyParameters parameters)
        {
            // The caller's object is used as is, so it must already carry TestName and StatusSpec;
            // EvalAndLogResults reads the spec's limits.
            this.parameters = parameters;
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The "powerSupply" cache entry is shared between steps, so the first step that runs
            // creates the instrument and later steps reuse it; MeasureOffCurrent reads it without
            // a null check.
            powerSupply = cache.Read<IPowerSupply>("powerSupply", null);
            if (powerSupply == null)
            {
                // Nothing else sets the supply up: the first configuration takes the Agilent supply
                // at the configured address and resets it, as InitDigitalMultiMeter does for the DMM.
                powerSupply = Moto.PowerSupplyAgilent;
                powerSupply.psAddress = cache.Read<string>("PowerSupplyAddress", string.Empty);
                // The cached interface name must match a TestSetControlInterfaceType member, or
                // Enum.Parse throws before Reset, nothing is stored in the cache, and the next run
                // tries again.
                powerSupply.psControlInterfaceType = (TestSetControlInterfaceType)Enum.Parse(typeof(TestSetControlInterfaceType),
                    cache.Read<string>("PowerSupplyControlInterface", TestSetControlInterfaceType.GPIB.ToString()));
                powerSupply.Reset();
                cache.Store<IPowerSupply>("powerSupply", powerSupply);
            }
            int status = 1;
            try
            {
                status = ConfigurePowerSupply_TEST(parameters);
            }
            catch (Exception ex)
            {
                string summarymsg = "Config Power Supply error.";
                ExceptionHandler(ex, out summarymsg);

                // The exception is rethrown after ExceptionHandler has logged it, so a
                // configuration failure ends the step with an exception rather than
                // StepResult.Failed.
                throw ex;
            }
            if (status == (int)Testapplication_NSFT.GlobalErrorCodes.NoError)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }



        /// <summary>
        /// Method to conifgure Power Supply with the desired settings set through parameters.
        /// </summary>
        /// <param name="parameters">Configure Power Supply Parameter object.  It should contain the relevant
        /// Power Supply Settings such as Voltage, Current Limit and Output State.</param>
        /// <returns>Returns 0 when routine completes successfully.  Returns the error code of the exception handler when
        /// routine completes with an error.
        /// </returns>
        private int ConfigurePowerSupply_TEST(Pritatro.Parameters.Test.ConfigurePowerSupplyParameters parameters)
        {
            int result = 0;
            string errorMessage = string.Empty;
            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // Battery selects channel 1 and Accessory selects channel 2; any other type keeps
                // whatever channel an earlier step left selected.
                if (parameters.PowerSupplyType == PowerSupplyType.Battery)
                {
                    powerSupply.PowerSupplyChannel = 1;
                }
                else if (parameters.PowerSupplyType == PowerSupplyType.Accessory)
                {
                    powerSupply.PowerSupplyChannel = 2;
                }

                // The output state is applied last, after voltage and limits are in place.
                powerSupply.SetVoltage(parameters.Voltage);
                powerSupply.SetCurrentLimit(parameters.CurrentLimit);
                powerSupply.SetCurrentLimitType(parameters.CurrentLimitType.ToString());
                powerSupply.SetOutputResponseMode(parameters.OutputResponseMode.ToString());
                powerSupply.SetOutputState(parameters.OutputState.ToString());

            }
            catch (Exception ex)
            {
                result = ExceptionHandler(ex, out errorMessage);
                throw ex;
            }

            // If nothing threw, result is still 0, so the 0 to 0 spec records a pass, and the out
            // argument overwrites result with the check's status.
            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, errorMessage, null);
            testapplication.Testapplication.Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;
        }
        public int EvalAndLogResults(string testName, TestSpec spec, double result, out int status,
                string szTestTime, string message1, string message2)
        {
            int globalErrorCode = (int)Testapplication_NSFT.GlobalErrorCodes.NoError;

            // Infinite or NaN values are replaced by fixed negative numbers before recording, for
            // example +∞ becomes -9039598; the out status is set again below by the limit check.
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

            // status is 0 when the value lies within the spec and 1 otherwise; it is the real
            // outcome, because both branches below return NoError.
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


    }
}
