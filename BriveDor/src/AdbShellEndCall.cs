/*
 * Sends the end-call key event through an ADB_Test runner and re-sends it for up to 10 seconds
 * until a reply has no error text. A timeout leaves the result Aborted, and an exception from the
 * runner gives Failed.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

using System.Windows.Forms;
using Microsoft;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using ZendaZa;
using Moto;
using PnPDeviceManagement;
using testapplication;


using BriveDor;

namespace BriveDor
{
	/// <summary>
	/// Sends key event 6 to end the active call.
	/// </summary>
	public class AdbShellEndCall : RfTest
    {
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Aborted;
            string adb_SN = string.Empty;
            try
            {

                ADB_Test ADB_Test1 = new ADB_Test();
                ADB_Test1.adbCmd = "shell input keyevent 6";
                ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Each pass sends the key event again with no delay, so replies that keep
                // reporting errors cause repeated sends until the window closes.
                while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_Test1.TestRun(device, cache);
                    // Blank lines are dropped, so empty output gives an empty list and passes. The
                    // later check is case-sensitive, so a line reading only "Error" does not block
                    // success.
                    List<string> adbResponseMsgToBeVerified_0 = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    // Any line that contains error or fail blocks success. The first reply
                    // that has neither passes at once.
                    if (!adbResponseMsgToBeVerified_0.Any(line => line.Contains("error") || line.Contains("fail")))
                    {
                        stepResult = StepResult.Passed;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace, TraceEventType.Error);
                // Only exceptions reach Failed; running out of time returns Aborted.
                stepResult = StepResult.Failed;
            }

            return stepResult;
        }
    }
}
