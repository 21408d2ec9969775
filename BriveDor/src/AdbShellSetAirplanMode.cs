/*
 * Writes the global airplane_mode_on setting on the device, then reads it back until it matches.
 * airplanMode_On_Off selects 1 for On, compared without regard to case, and 0 for any other text.
 * The write is retried for up to 10000 ms while a reply line is exactly error or fail. The
 * read-back then polls for up to 30000 ms, and only a parsed value equal to the target gives
 * Passed.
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
	public class AdbShellSetAirplanMode : RfTest
    {
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// On or OFF
        /// </summary>
        public string airplanMode_On_Off = "On";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Aborted;
            string adb_SN = string.Empty;
            try
            {
                int airplanModeOnOff_index = -1;
                // Example: on or ON gives 1, while Off, false or an empty string give 0.
                if (airplanMode_On_Off.ToUpper().Equals("On".ToUpper()))
                {
                    airplanModeOnOff_index = 1;
                }
                else
                {
                    airplanModeOnOff_index = 0;
                }

                ADB_Test ADB_Test1 = new ADB_Test();
                ADB_Test1.adbCmd = "shell settings put global airplane_mode_on " + airplanModeOnOff_index; 
                ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_Test1.TestRun(device, cache);
                    List<string> adbResponseItems = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    // List.Contains compares whole lines, case-sensitively, so a retry happens
                    // only when a line is exactly error or fail. A line such as Error: x does not
                    // count.
                    if (!adbResponseItems.Contains("error") && !adbResponseItems.Contains("fail"))
                    {
                        break;
                    }
                    else
                        stepResult = StepResult.Aborted;
                }

                //query setting value
                ADB_Test1.adbCmd = "shell settings get global airplane_mode_on";
                // The read-back gets its own, longer window and a fresh Stopwatch, so the total
                // can reach 40000 ms plus the time of the last call.
                ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 30000;

                sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_Test1.TestRun(device, cache);

                    List<string> adbResponseItems = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    // Here each line is searched for the lowercase substrings error or fail,
                    // unlike the whole-line check used on the write.
                    if (adbResponseItems.Any(item => item.Contains("error") || item.Contains("fail")))
                    {
                        stepResult = StepResult.Aborted;
                        continue;
                    }
                    else
                    {
                        int responseIntergervalue = -1;
                        // An empty response makes adbResponseItems[0] throw, which fails the step.
                        // A value that does not parse is never accepted as a match.
                        bool responseParsed = int.TryParse(adbResponseItems[0], out responseIntergervalue);

                        // Example: with target 1, a reply of 1 passes. A reply of 0 keeps polling
                        // until the window closes, and the step then stays Aborted.
                        if (responseParsed && responseIntergervalue == airplanModeOnOff_index)
                        {
                            stepResult = StepResult.Passed;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace, TraceEventType.Error);
                stepResult = StepResult.Failed;
            }

            return stepResult;
        }
    }

}
