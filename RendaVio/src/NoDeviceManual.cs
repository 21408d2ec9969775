/*
 * Performs no device interaction and always returns Passed.
 */
using ZendaZa;

namespace RendaVio
{
    public class NoDeviceManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            return StepResult.Passed;
        }

    }
}
