using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Sends the two TstDisp commands in this order and always passes.
    /// </summary>
    public class SmartNotificationTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Disable FACTORY_KILL_DISABLE request by CommAdb which  handling Smart notification
            tcmd.TstDisp("0C");

            // Set TEST_UID_SMART_NOTIFICATION flag
            tcmd.TstDisp("1601");
            return StepResult.Passed;
        }
    }
}
