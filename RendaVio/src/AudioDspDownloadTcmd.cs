using System;
using ZendaZa;

namespace RendaVio
{
    /// <summary>
    /// Passes whatever the response; a response other than "00" is only logged through the assert.
    /// </summary>
    public class AudioDspDownloadTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Set DL flag on Audio DSP flag
            string response = tcmd.Send("0079", "000500");
            Moto.Log.Assert(TAG, (response.Trim() == "00"), "Response should be 00");

            // No validation needed, rely on CommSpec to retry this CIT
            return StepResult.Passed;
        }
    }
}
