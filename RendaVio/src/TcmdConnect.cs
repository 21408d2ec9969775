using System;
using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Opens the device's test command link and stores it in the cache under "tcmd", where the Tcmd
    /// steps read it. Fails if the device does not answer within 30 seconds.
    /// </summary>
    public class TcmdConnect : CitTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            ITestCommand tcmd = device.TestCommand();
            if (!Moto.Thread.Wait(TimeSpan.FromSeconds(30), tcmd.CheckConnection))
            {
                Moto.Log.Error(TAG, "Test command link to device " + device.SerialNumber + " not answering");
                return StepResult.Failed;
            }
            cache.Store<ITestCommand>("tcmd", tcmd);
            return StepResult.Passed;
        }
    }
}
