/*
 * Sends a configuration read command over the test command channel and fails at once if the
 * response status is not 00. It then sends a second command, whose response is ignored, and passes
 * only when the captured value byte is 74.
 */
using ZendaZa;

namespace RendaVio
{
    public class AccelerometerGyroscopePingTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // read config - verify good value
            string readResult = tcmd.Send("0063", "0103003900030500060002");
            // The response hex is parsed by character position: characters 4–5 hold the status
            // byte and characters 6–7 hold the value byte.
            if (readResult.Substring(4, 2) != "00")
            {
                return StepResult.Failed;
            }

            // expect value of 0x74
            string configSettingString = readResult.Substring(6, 2);
            tcmd.Send("0063", "0103003900030505010001");
            return ToTestResult(configSettingString == ("74"));
        }
    }
}
