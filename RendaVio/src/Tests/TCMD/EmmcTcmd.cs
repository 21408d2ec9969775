/*
 * Runs a storage self-test command and passes only when the first two hex characters of the reply
 * are 01 and the next two are 00.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
    public class EmmcTcmd : TcmdTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string respStr = tcmd.TstMsd("00030005");
            // The reply needs at least 12 characters; a shorter one makes Substring throw
            // ArgumentOutOfRangeException.
            string stat = respStr.Substring(0, 2);
            string block = respStr.Substring(stat.Length, 2);
            string caller = respStr.Substring(stat.Length + block.Length, 8);

            return ToTestResult(stat == "01" && block == "00");
        }
    }
}
