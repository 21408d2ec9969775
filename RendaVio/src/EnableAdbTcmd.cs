/*
 * Sends test command 0097 with payload 0001, discards the response, and always returns Passed.
 */
using ZendaZa;

namespace RendaVio
{
    public class EnableAdbTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // "USB Debugging Test Command"
            tcmd.Send("0097", "0001");
            return StepResult.Passed;
        }
    }
}
