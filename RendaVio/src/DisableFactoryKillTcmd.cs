using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Always passes, because the response is ignored.
    /// </summary>
    public class DisableFactoryKillTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            tcmd.Send("0C25", "01008001");
            return StepResult.Passed;
        }
    }
}
