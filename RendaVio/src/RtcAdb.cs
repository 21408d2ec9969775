/*
 * Checks that the real-time clock advances. It reads since_epoch, waits 2 seconds, reads it again,
 * and passes only if the second value is strictly larger.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class RtcAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var value1 = readTime();

            Moto.Thread.Wait(TimeSpan.FromSeconds(2));

            var value2 = readTime();

            return ToTestResult(value2 > value1);
        }

        private long readTime()
        {
            // The output must parse as a long; anything else throws.
            return long.Parse(Moto.Adb.SendCommand("shell cat /sys/class/rtc/rtc0/since_epoch").Trim());
        }
    }
}
