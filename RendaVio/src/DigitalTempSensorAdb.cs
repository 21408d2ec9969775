/*
 * Reads an I2C sensor temperature over ADB, converts the integer to degrees (45500 becomes 45.5)
 * and checks it against the DIGITAL_TEMPERATURE limits.
 */
using ZendaZa;

namespace RendaVio
{
    public class DigitalTempSensorAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The temperature is reported as degree Celsius multipled by 1000. 
            var value = (double)int.Parse(Moto.Adb.SendCommand("shell cat /sys/class/i2c-adapter/i2c-8/8-0048/temp1_input").Trim()) / 1000;

            return CheckLimits(device, "DIGITAL_TEMPERATURE", value);
        }
    }
}
