/*
 * Reads the operator-entered power meter serial number from the cache, strips a leading "MY"
 * prefix and stores the meter object in the cache under "powerMeter". An empty serial makes the
 * step show setup instructions and report Retried. Otherwise it records the meter type and reports
 * Passed. Any exception is logged and also yields Retried.
 */
using ZendaZa;
using BriveDor;
using Moto;
using System;

namespace BriveDor
{
    public class PowerMeterInitRf : RfTest
    {
        protected ICitUser citUser;
        /// <summary>
        /// Uses the runtime type name, so a subclass logs under its own name.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Failed;

            try
            {
                IPowerMeter powerMeter = DeterminePowerMeter();

                // Before we can use the PowerMeter, the test needs to assign a power meter
                // serial number to the PowerMeterInterface object.  Here we retrieve the
                // power meter serial number that the operator entered in the settings.
                string PowerMeterSerialNumber = cache.Read("RfPowerMeterV3500SerialNumber", string.Empty);
                // The prefix test ignores case, so "my 123 " becomes "123"; values without the
                // prefix are not trimmed.
                if (PowerMeterSerialNumber.ToUpper().StartsWith("MY"))
                {
                    PowerMeterSerialNumber = PowerMeterSerialNumber.Substring(2).Trim();
                }
                powerMeter.PowerMeterSerialNumber = PowerMeterSerialNumber;


                Log.Debug(TAG, "Power Meter Serial Number: " + powerMeter.PowerMeterSerialNumber);

                // Stored before the empty check, so on Retried the cache still holds the meter
                // with an empty serial.
                cache.Store("powerMeter", powerMeter);

                // A setting of just "MY" is empty after stripping and also lands here.
                if (powerMeter.PowerMeterSerialNumber == "")
                {
                    // Stop testing and give instructions
                    citUser = cache.Read("citUser", (ICitUser)null);
                    string vMessage = "1.Select Options Menu.";

                    vMessage += "\n2.Select Use Case tab.";
                    vMessage += "\n3.Type Power Meter serial number on 'Power Meter Serial Number' box";
                    vMessage += "\n";
                    citUser.Ok(vMessage, "Power Meter Setup");

                    vMessage = "1.Select Options Menu.";
                    citUser.Info(vMessage, "Power Meter Setup");
                    result = StepResult.Retried;
                }
                else
                {
                    result = StepResult.Passed;
                    // The meter type is only cached once a serial number is present.
                    cache.Store("PowerMeterType", PowerMeterType.AGILENT_V3500);
                }
            }
            catch (Exception Ex)
            {
                Log.Debug(TAG, "Exception found while executing PowerMeterInitRf" + Environment.NewLine);
                Log.Debug(TAG, "Exception.InnerException: " + Ex.InnerException + Environment.NewLine);
                Log.Debug(TAG, "Exception.Message: " + Ex.Message + Environment.NewLine);
                Log.Debug(TAG, "Exception.Source: " + Ex.Source + Environment.NewLine);
                Log.Debug(TAG, "Exception.StackTrace: " + Ex.StackTrace + Environment.NewLine);
                // An exception gives the same Retried result as a missing serial number.
                result = StepResult.Retried;
            }
            return result;
        }

        private IPowerMeter DeterminePowerMeter()
        {
            return Moto.PowerMeterV3500;
        }
    }
}
