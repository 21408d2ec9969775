using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Suspends the phone for testing and adds the "unsuspend" cleanup task, which restarts it after
    /// the recipe (steps that leave the phone off or in fastboot clear that task).
    /// </summary>
    public class SuspendTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            tcmd.Suspend("00");
            cleanupTasks["unsuspend"] = Unsuspend;
            return StepResult.Passed;
        }

        private static void Unsuspend(ICache cache)
        {
            ITestCommand tcmd = cache.Read<ITestCommand>("tcmd", null);
            if (tcmd != null)
            {
                tcmd.Restart(string.Empty);
            }
        }
    }
}
