/*
 * Passes when the AdbConnected check reports true within a 30-second wait, and fails once that
 * time runs out.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class AdbConnect : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            bool passed = Moto.Thread.Wait(TimeSpan.FromSeconds(30), AdbConnected);
            return ToTestResult(passed);
        }
    }
}
