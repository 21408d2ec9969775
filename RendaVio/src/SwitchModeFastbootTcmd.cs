/*
 * Sends command 000D with payload 01, then sets the unsuspend cleanup entry to null, and passes.
 */
using ZendaZa;

namespace RendaVio
{
    public class SwitchModeFastbootTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            tcmd.Send("000D", "01");
            cleanupTasks["unsuspend"] = null;
            return StepResult.Passed;
        }
    }
}
