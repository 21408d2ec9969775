/*
 * Grants seven runtime permissions to the app package through adb shell pm grant and then passes.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class GrantPermissionsAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The trimmed output of each command is discarded, so the step returns Passed whatever
            // pm prints. Only an exception thrown by SendCommand stops the sequence, and nothing
            // here depends on the order of the grants.
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.READ_EXTERNAL_STORAGE").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.WRITE_EXTERNAL_STORAGE").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.RECORD_AUDIO").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.ACCESS_FINE_LOCATION").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.READ_PHONE_STATE").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.BODY_SENSORS").Trim();
            Moto.Adb.SendCommand("shell pm grant com.pritatro.rendavio android.permission.CAMERA").Trim();
            return StepResult.Passed;
        }
    }
}
