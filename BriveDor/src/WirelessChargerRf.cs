/*
 * Checks a device's charging path and fuel gauge. It selects the first switch module, disables
 * factory kill, floats USB_ID through relay 1, and reads current, voltage and temperature from a
 * fuel-gauge batch command. It then averages eight battery ADC readings with the supply off. Next
 * it applies 5 and 2 to the supply, waits seven seconds, and reads the supply current and eight
 * more ADC readings. All seven values are checked against their own limits, and the step passes
 * only when every check passes. Whether or not it succeeds, the finally block re-engages USB_ID,
 * re-enables factory kill and turns the supply off.
 */
using System;
using System.Threading;
using ZendaZa;
using Moto;
using Calc;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class WirelessChargerRf : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }
        /// <summary>
        /// Serial number of the switch module chosen by InintJworksSwitchModule, used by every
        /// relay call. It stays empty if the switch lookup threw.
        /// </summary>
        private String SelectedModuleSerialNumber = "";
        /// <summary>
        /// Module count read at start. Zero makes InintJworksSwitchModule throw.
        /// </summary>
        private byte NumberOfModules;
        private byte MaxNumberOfRelays;
        private Array SerialNumbers;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            StepResult lwResult = StepResult.Passed;
            StepResult chResult = StepResult.Passed;
            StepResult deltaResult = StepResult.Passed;
            StepResult csResult = StepResult.Passed;
            StepResult currentResult = StepResult.Passed;
            StepResult temperatureResult = StepResult.Passed;
            int totalADC = 0;
            int measureADC = 0;
            // int.MinValue marks averages that are not yet computed. An exception before they are
            // set jumps to the catch, so they are never limit-checked in that state.
            int lwChargingAvgADC = int.MinValue;
            int chChargingAvgADC = int.MinValue;
            int deltaAvgADC = int.MinValue;
            uint batteryCurrent = 0;
            uint batteryVoltage = 0;
            uint batteryTemperature = 0;
            double fgCurrent = -9999.99;
            double fgVoltage = -9999.99;
            double fgTemperature = -9999.99;
            double chargingCurrentPS;
            try
            {
                
                this.InintJworksSwitchModule();

                // Factory kill is disabled here and re-enabled in finally, bracketing every relay
                // and supply change.
                blan.FactoryKillDisable(); 
                Thread.Sleep(1000);

                //float USB_ID
                Log.Debug(TAG, "WirelessChargerRf->TestRun->Float USB_ID");
                // Relay 1 on floats USB_ID, and the finally block switches it back off to engage
                // USB_ID.
                jwRelay.gControl.RelayState(this.SelectedModuleSerialNumber, 1, true);
                Thread.Sleep(1000);

                // The supply stays off for the fuel-gauge reading and the not-charging ADC
                // baseline.
                powerSupply.SetOutputOff();
                Log.Debug(TAG, "WirelessChargerRf->TestRun->SetPowerSupplyOFF");

                testcommandsharp.BatchFuelGauge batch = new testcommandsharp.BatchFuelGauge();
                Log.Debug(TAG, "WirelessChargerRf->FuelGauge->Setup and Execute ");
                // The batch is configured first, Build runs before Execute, and the battery fields
                // are read only after Execute.
                batch.Action = testcommandsharp.Batch.BatchAction.NewAndMerge;
                batch.LogAction = testcommandsharp.Batch.BatchLogAction.CommandLog;
                batch.ResultParse = testcommandsharp.BatchFuelGauge.ParseMethod.CurrentVolatgeTemperature;
                batch.RepeatCount = 1;
                batch.FileName = "Fuel_Gauge.bat";

                ((testcommandsharp.testcommandclass)batch).Build();
                ((testcommandsharp.testcommandclass)batch).Execute();

                batteryCurrent = batch.BatteryCurrent;
                batteryVoltage = batch.BatteryVoltage;
                batteryTemperature = batch.BatteryTemperature;
                uint interruptBefore = batch.InterutptBefore;
                uint interruptAfter = batch.InteruptAfter;


                // Voltage arrives in thousandths (3850 becomes 3.85) and temperature in tenths
                // (253 becomes 25.3).
                fgVoltage = batteryVoltage / 1000.0;
                fgTemperature = batteryTemperature / 10.0;

                //Current will be specifial
                if (batteryCurrent > (0x10000/2)) {
                    fgCurrent = batteryCurrent - 65536.0;
                }
                else
                {
                    fgCurrent = batteryCurrent;
                }

                Log.Debug(TAG, "WirelessChargerRf->FuelGauge->Voltage " + fgVoltage);
                Log.Debug(TAG, "WirelessChargerRf->FuelGauge->Current " + fgCurrent);
                Log.Debug(TAG, "WirelessChargerRf->FuelGauge->Temperature " + fgTemperature);

                //Get ADC not charging
                totalADC = 0;
                // Eight readings are summed with the supply off. Any read failure throws out to
                // the Aborted path.
                for (int i = 0; i < 8; i++)
                {
                    measureADC = MeasBatteryAdc();
                    totalADC = totalADC + measureADC;
                    Log.Debug(TAG, "WirelessChargerRf->TestRun->MeasADC " + measureADC);
                }

                // Integer division truncates toward zero: a total of 803 gives 100, and -13 gives
                // -1.
                lwChargingAvgADC = totalADC / 8;
                Log.Debug(TAG, "WirelessChargerRf->TestRun->ADCTotal " + totalADC);
                Log.Debug(TAG, "WirelessChargerRf->TestRun->WirelessChargeNotChargingADC::AVG " + lwChargingAvgADC);

                //setup powersupply voltage and current
                powerSupply.SetVoltage(5);
                powerSupply.SetCurrent(2);

                //power supply on
                powerSupply.SetOutputOn();
                Log.Debug(TAG, "WirelessChargerRf->TestRun->SetPowerSupplyOn");

                // Charging measurements start only seven seconds after the supply is switched on.
                Thread.Sleep(7000);

                // ReadCurrent is multiplied by 1000, so a reading of 0.45 is checked as 450.
                chargingCurrentPS = powerSupply.ReadCurrent() * 1000;
                Log.Debug(TAG, "WirelessChargerRf->TestRun->chargingCurrentPS " + chargingCurrentPS);

                //Get ADC is chaging
                totalADC = 0;
                for (int i = 0; i < 8; i++)
                {
                    measureADC = MeasBatteryAdc();
                    totalADC = totalADC + measureADC;
                    Log.Debug(TAG, "WirelessChargerRf->TestRun->MeasADC " + measureADC);
                }

                chChargingAvgADC = totalADC / 8;
                Log.Debug(TAG, "WirelessChargerRf->TestRun->ADCTotal " + totalADC);
                Log.Debug(TAG, "WirelessChargerRf->TestRun->WirelessChargeIsChargingADC::AVG " + chChargingAvgADC);

                // The delta is the charging average minus the not-charging average, so 100 then
                // 340 gives 240.
                deltaAvgADC = chChargingAvgADC - lwChargingAvgADC;
                Log.Debug(TAG, "WirelessChargerRf->TestRun->WirelessChargeDelta " + deltaAvgADC);

                //power supply off
                powerSupply.SetOutputOff();

                //Limits Check
                StepResult fuelGaugeVoltageStep = CheckLimits(device, "FUEL_GAUGE_VOLTAGE", fgVoltage);
                // All seven checks run before the combined verdict, so every limit is evaluated
                // even after one fails.
                currentResult = CheckLimits(device, "FUEL_GAUGE_CURRENT", fgCurrent);
                temperatureResult = CheckLimits(device, "FUEL_GAUGE_TEMPERATURE", fgTemperature);
                lwResult = CheckLimits(device, "WC_ADC_NOT_CHARGING", lwChargingAvgADC);
                chResult = CheckLimits(device, "WC_ADC_IS_CHARGING", chChargingAvgADC);
                deltaResult = CheckLimits(device, "WC_ADC_DELTA", deltaAvgADC);
                csResult = CheckLimits(device, "WC_CURRENT_PS_IS_CHARGING", chargingCurrentPS);


                if (fuelGaugeVoltageStep == StepResult.Passed &&
                    currentResult == StepResult.Passed &&
                    temperatureResult == StepResult.Passed &&
                    lwResult == StepResult.Passed &&
                    chResult == StepResult.Passed &&
                    deltaResult == StepResult.Passed &&
                    csResult == StepResult.Passed
                    )
                {
                    result = StepResult.Passed;
                }
                else
                {
                    result = StepResult.Failed;
                }
                
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, " Exception found during WirelessChargerRf " + ex.Message);
                // Any exception, including ADC failures rethrown by MeasBatteryAdc, ends as
                // Aborted rather than Failed.
                result = StepResult.Aborted;
            }
            finally
            {
                //Engage USB_ID and power off
                Log.Debug(TAG, "WirelessChargerRf->TestRun->Engage USB_ID");
                // This runs even after an exception. If the switch lookup threw,
                // SelectedModuleSerialNumber is still empty here.
                jwRelay.gControl.RelayState(this.SelectedModuleSerialNumber, 1, false);
                Thread.Sleep(1000);

                blan.FactoryKillEnable();
                // Turning the supply off again here covers exceptions thrown while it was on.
                powerSupply.SetOutputOff();
            }
            
            return result;
        }

        /// <summary>
        /// Uses only the first module (index 0) when any are present, and starts it with relay 1
        /// off. With no modules it throws SWITCH_NOT FOUND, which TestRun turns into Aborted.
        /// </summary>
        private void InintJworksSwitchModule()
        {
            //setup sbc module
            NumberOfModules = jwInfo.Common.ModuleInfo.NumberOfModules();

            if (NumberOfModules > 0)
            {
                this.SelectedModuleSerialNumber = jwInfo.Common.ModuleInfo.SerialNumber(0);
                jwRelay.gControl.RelayState(this.SelectedModuleSerialNumber, 1, false);
            }
            else
            {
                throw new Exception("SWITCH_NOT FOUND");
            }
        }

        protected virtual int MeasBatteryAdc()
        {
            // int.MinValue is only a placeholder, because every path either assigns a parsed value
            // or throws.
            int receivedInteger = int.MinValue;
            string receivedString = null;
            try
            {
                receivedString = blan.AdcReadBattery();
                Log.Debug(TAG, "ADC Battery: " + receivedString);
                if (receivedString != "")
                {
                    // The response is parsed as base-16 into a signed 16-bit value, so "FFF6"
                    // gives -10 and "0190" gives 400. Text that is not valid hex or is too long
                    // throws and is rewrapped below.
                    Int16 resultado = Convert.ToInt16(receivedString, 16);
                    if (resultado > 32767)
                    {
                        receivedInteger = resultado - 65536;
                    }
                    else
                    {
                        receivedInteger = resultado;
                    }
                }
                else
                {
                    throw new Exception("AdcReadBattery response incomplete"); 
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, " Exception found during WirelessChargerRf->MeasBattery " + ex.Message);
                // The failure is logged and rethrown with the original message appended, so
                // TestRun's catch aborts the step.
                throw new Exception("Exception found during WirelessChargerRf->MeasBattery " + ex.Message); 
            }
            return receivedInteger;
        }
    } // class WirelessChargerRf
} // namespace
