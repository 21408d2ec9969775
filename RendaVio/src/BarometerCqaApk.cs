/*
 * Passes when a barometer reading falls within the ATMOSPHERIC_PRESSURE limits. CheckResult polls
 * GET_READING for up to ten seconds, and TestRun hands it to Moto.Thread.Wait with a further
 * ten-second span.
 */
using ZendaZa;
using Moto;
using System;
using System.Threading;

namespace RendaVio
{
    public class BarometerCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Sensor_Barometer"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            bool passes = Moto.Thread.Wait(TimeSpan.FromSeconds(10), () => CheckResult(device));
            return ToTestResult(passes);
        }

        private bool CheckResult(IDevice device)
        {
            var timeout = TimeSpan.FromSeconds(10);
            DateTime start = DateTime.Now;
            while (DateTime.Now.Subtract(start).TotalMilliseconds < timeout.TotalMilliseconds)
            {
                var reading = Tell("GET_READING");
                // A reading counts only when CheckLimits returns StepResult.Passed, and the first
                // passing reading returns true at once.
                bool passes = CheckLimits(device, "ATMOSPHERIC_PRESSURE", reading) == StepResult.Passed;
                if (passes)
                {
                    return passes;
                }
                // With a ten-second limit and a one-second pause, about ten readings are taken
                // before CheckResult returns false.
                Moto.Thread.Wait(TimeSpan.FromSeconds(1));
            }
            return false;
        }
    }
}
