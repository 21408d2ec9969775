/*
 * Reads the panel code from the device. When it equals panelCode, the test instructs the user,
 * starts calibration with two commands and polls until the device reports completion. Any other
 * panel gets a not-required message and passes. Subclasses change only manufacturer and panelCode.
 */
using System;
using System.Threading;
using ZendaZa;

namespace RendaVio
{
    public class TouchScreenCalibrationTcmd : TcmdTest
    {
        string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// Used only in the log and output text for the non-matching case.
        /// </summary>
        protected virtual string manufacturer
        {
            get { return "BOE"; }
        }

        protected virtual string panelCode
        {
            get { return "626F65"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            if (tcmd.Send("0037", "1803") != panelCode)
            {
                //only need to calibrate devices with the matching panel code
                string prompt = Moto.Locale.Xlate("Touchscreen calibration not required.");
                citUser.Ok(prompt, PromptTitle);
                Moto.Log.Info(TAG, string.Format("Non-{0} device processed", manufacturer));
                OutputData(string.Format("{0} Status", manufacturer), string.Format("Non-{0}", manufacturer));
                return StepResult.Passed;
            }

            string message2 = Moto.Locale.Xlate("Set 'DISPLAY SLEEP TIME' to '10mins' and 'SLEEP LOCK' to 'NONE'");
            citUser.Ok(message2, PromptTitle);
            string message3 = Moto.Locale.Xlate("Note: DO NOT touch the screen during calibration");
            citUser.Ok(message3, PromptTitle);

            string message4 = Moto.Locale.Xlate("Performing calibration...");
            citUser.Info(message4, PromptTitle);

            tcmd.Send("0063", "030100200002FF01");
            tcmd.Send("0063", "0301002000022E01");
            // A fixed 5-second pause comes before polling, so the whole wait after the commands
            // lasts up to about 20 seconds.
            Moto.Thread.Wait(TimeSpan.FromSeconds(5));

            bool finished = Moto.Thread.Wait(TimeSpan.FromSeconds(15), CheckFinished);
            return ToTestResult(finished);
        }

        /// <summary>
        /// Polled by Moto.Thread.Wait. It decodes the status response from hex and returns true
        /// when byte 2 is zero; for example, "AABB00" gives done[2] equal to 0.
        /// </summary>
        private bool CheckFinished()
        {
            string finishedResult = tcmd.Send("0063", "0303002000012E0001");
            byte[] done = Moto.Convert.HexToBytes(finishedResult);
            return (done[2] == 0);
        }
    }
}
