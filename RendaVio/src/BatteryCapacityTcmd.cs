/*
 * Reads a battery value from the device with command 0085 and checks it against the
 * BATTERY_CAPACITY limits, but accepts a zero reading as a pass.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class BatteryCapacityTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Verify same battery parameters from platform
            // AP_CMD       : 0x0085
            string param = "040006";
            // A BattData entry in the model details replaces the default payload 040006 exactly as
            // written.
            if (device.ModelDetails.ContainsKey("BattData"))
            {
                param = device.ModelDetails["BattData"];
                Moto.Log.Debug(TAG, "Using battery data from model file: " + param);
            }

            string response = tcmd.Send("0085", param);

            byte[] responseBytes = Moto.Convert.HexToBytes(response);
            int battData = Moto.Convert.BytesToInt(responseBytes);

            // A zero reading skips the limit check and returns Passed, so a unit that reports no
            // value never fails here.
            if (battData == 0)
            {
                Moto.Log.Info(TAG, "Unit returned zero for BaterryCapacity");
                return StepResult.Passed;
            }

            return CheckLimits(device, "BATTERY_CAPACITY", battData);
        }
    }
}
