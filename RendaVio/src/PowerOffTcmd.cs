using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Powers the phone off; the "unsuspend" cleanup task is cleared, as the phone is off.
    /// </summary>
    public class PowerOffTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            tcmd.PwrOff(string.Empty);
            cleanupTasks["unsuspend"] = null;
            return StepResult.Passed;
        }
    }
}
