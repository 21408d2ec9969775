/*
 * Checks that the barometer on a serial port reports the expected pressure unit. When it does not,
 * the step sets that unit and reads it again, until the unit matches or the retries run out. The
 * port number comes from the device configuration, or from a device-manager lookup when the
 * configured value is 0. The serial-number and unit reads run under a named mutex. Any exception
 * fails the step, and every failure shows a warning dialog about reconnecting the barometer.
 */
using System;
using System.Linq;
using ZendaZa;
using Microsoft.VisualBasic;
using System.Diagnostics;

namespace BriveDor
{
    public class BaroMeter_CheckUnit : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The mutex is named, so every process that opens "OperateComPort" shares it
            // system-wide; it is created without an owner.
            System.Threading.Mutex Mutex = new System.Threading.Mutex(false, "OperateComPort"); 
            // Starts as Failed, and only a matching unit read sets Passed, so a retry count of
            // zero or an exhausted loop both fail.
            int ReturnVal = (int)StepResult.Failed;

            try
            {
                int Druck8100ComPort = GetDefault(device, "Druck8100_ComPort", 0);

                if (Druck8100ComPort == 0)
                {
                    Druck8100ComPort = Druck8100BarometerControl.GetDruck8100ComPortFromDeviceManager();
                }

                // A lookup that returns 0 or a negative number ends up here; the exception is
                // caught below and fails the step.
                if (Druck8100ComPort <= 0)
                {
                    string InvalidComPortMsg = "Druck8100 Com Port invalid:" + Druck8100ComPort;
                    Torlalio.Log.Error(TAG, InvalidComPortMsg);
                    throw new Exception(InvalidComPortMsg);
                }
                // The key is built from the class name, giving "Retry_On_BaroMeter_CheckUnit".
                // With the default of 3, try 1 might read kPa and set Pa, then try 2 reads Pa and
                // passes. If the unit is set on the last try, no further read follows, so the step
                // fails.
                int RetryOnTag = GetDefault(device, "Retry_On_" + TAG, 3);
                for (int i = 0; i < RetryOnTag; i++)
                {
                    Druck8100BarometerControl Druck8100BarometerInst = new Druck8100BarometerControl(Druck8100ComPort, new Pritatro.NexTestEquipment.LoggingHandler(Testapplication_NSFT.LoggingHandler));
                    // The mutex is held only around the serial-number and unit reads; it is
                    // released even when they throw.
                    Mutex.WaitOne();
                    string index;
                    try
                    {
                        Torlalio.Log.Info(System.Reflection.MethodInfo.GetCurrentMethod().Name, "Barometer SN:" + Druck8100BarometerInst.GetSerialNumber());
                        index = Druck8100BarometerInst.ReadUnit(Druck8100ComPort);
                    }
                    finally
                    {
                        Mutex.ReleaseMutex();
                    }
                    string ExpectedUnit = GetDefaultString(device, "Expected_Presure_Unit", "Pa");

                    if (!index.Equals(ExpectedUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        Torlalio.Log.Info(System.Reflection.MethodInfo.GetCurrentMethod().Name, string.Format("Unit  is {0}. Need to set new unit {1} to test equipment.", index,ExpectedUnit));
                        // Enum.Parse throws if the configured unit is not a member name, and the
                        // catch turns that into a failed step.
                        Druck8100BarometerInst.SetUnit((Druck8100BarometerControl.PressureUnits)Enum.Parse(typeof(Druck8100BarometerControl.PressureUnits), ExpectedUnit));
                    }
                    else
                    {
                        Torlalio.Log.Info(System.Reflection.MethodInfo.GetCurrentMethod().Name, "Unit returned from test equipment is " + index);
                        ReturnVal = (int)StepResult.Passed;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                ReturnVal = (int)StepResult.Failed;
            }

            if (ReturnVal == (int)StepResult.Passed)
                return StepResult.Passed;
            else
            {
                Interaction.MsgBox("You may need to disconnect and reconnect Barometer to make the new unit work.", MsgBoxStyle.OkOnly, "Warning");
                return StepResult.Failed;
            }
        }
    }
}
