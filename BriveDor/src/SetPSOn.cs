/*
 * Switches the power supply output on at a configured voltage. The step takes the supply from the
 * cache and the channel and voltage from use-case-prefixed config keys, then fills power-supply
 * parameters that a ConfigPowerSupply_BatteryOnOff step applies.
 */
using ZendaZa;
using Pritatro.Parameters.Test;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BriveDor
{
    public class SetPSOn : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The supply is read outside the try block, so an exception here leaves TestRun
            // instead of becoming -2.
            this.powerSupply = cache.Read<IPowerSupply>("powerSupply");

            int result = 0;

            try
            {
                // The suffix is the FinalUseCase name, or under NVRECOVERY the
                // UserSelectedRecipeType string, falling back to "Normal" when that string is
                // empty.
                string suffix = cache.Read<UseCase>("FinalUseCase", UseCase.Normal) == UseCase.NVRECOVERY ? (cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? UseCase.Normal.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<UseCase>("FinalUseCase", UseCase.Normal).ToString();

                Torlalio.Log.Debug(TAG, "Set PS On...");
                ConfigurePowerSupplyParameters parameters = new ConfigurePowerSupplyParameters();
                parameters.TestName = TAG;
                // The current limit and its type are fixed here and are not read from config.
                parameters.CurrentLimit = 1.5;//Information coming if power supply in saturation mode for given current is selected
                parameters.CurrentLimitType = CurrentLimitType.Limit;
                parameters.OutputResponseMode = OutputResponseMode.Normal;
                parameters.OutputState = OutputState.On;

                // Channel 1 selects Battery. Any other configured value, e.g. 2, selects
                // Accessory.
                if (GetDefault(device, suffix + "_PowerSupplyChannel_1_2", 1) == 1)
                {
                    parameters.PowerSupplyType = PowerSupplyType.Battery;
                }
                else
                {
                    parameters.PowerSupplyType = PowerSupplyType.Accessory;
                }
                
                string VALUE_SET_PS_ON_TO_NORMAL_VOLTAGE_OLD = suffix + "_PS_On_Voltage";
                parameters.Voltage = Convert.ToDouble(GetDefault(device, VALUE_SET_PS_ON_TO_NORMAL_VOLTAGE_OLD, "5.0"));
                Torlalio.Log.Debug(TAG,VALUE_SET_PS_ON_TO_NORMAL_VOLTAGE_OLD+" is "+parameters.Voltage);
                
                // status spec
                TestSpec status = new TestSpec();
                // The status spec has 0.0 as both its lower and its upper limit.
                status.AddLimits(0.0, 0.0);
                parameters.StatusSpec = status;

                ConfigPowerSupply_BatteryOnOff configPowerOn = new ConfigPowerSupply_BatteryOnOff(parameters);
                // The outcome of Run is not inspected. Only an exception makes this step fail.
                configPowerOn.Run(device, cache);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                result = -2;
            }

            // ending
            if (result == 0)
                return StepResult.Passed;
            else if (result == -1)
                return StepResult.Failed;
            else
                return StepResult.Failed;
        }



    }
}
