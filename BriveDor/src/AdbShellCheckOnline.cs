/*
 * Confirms that a device is listed by the devices command and records its serial as
 * Testapplication.UnitTrackId. Up to three rounds each poll for 30000 ms. After each failed round,
 * a message box asks the operator to enable and authorize USB debugging. The step passes once the
 * entry's state reads device, stays Aborted after three failed rounds, and becomes Failed on any
 * exception.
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
	public class AdbShellCheckOnline : RfTest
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
                ADB_Test1.adbCmd = "devices";
                ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 30000;

                // Each round starts a fresh Stopwatch, so the total wait can reach three 30000 ms
                // windows plus the time the message boxes stay open.
                for (int i = 0; i < 3; i++)
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Reset();
                    sw.Start();
                    while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                    {
                        ADB_Test1.TestRun(device, cache);
                        List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                        // One line or fewer means no device entry followed the header. continue
                        // re-runs the command while the round's time remains.
                        if (adbResponse.Count <= 1)
                        {
                            Log.Warning(TAG, "No adb devices found, retry...");

                            continue;
                        }
                        else
                        {
                            if (adbResponse.Count > 2)
                            {
                                Log.Warning(TAG, "More than one adb devices found. Will only get the 1st adb device.");
                            }
							// Only the second line is used, even when several devices are listed.
							// Its text before the tab is the serial; it is used only when the
							// state after the tab is device.
							string[] str_1=adbResponse[1].Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
							adb_SN = str_1[0].Trim();
							Log.Warning(TAG, "Final Device adb SN to be used:" + adb_SN);
							// Example: a line with serial ABC, a tab, then unauthorized gives
							// serial ABC but no pass. The serial is still logged, and polling
							// continues.
							if (adb_SN.Length > 0 && str_1.Length > 1 && str_1[1].Trim() == "device")
                            {
                                Testapplication.UnitTrackId = adb_SN;
                                stepResult = StepResult.Passed;
                                break;
                            }
                        }
                    }

                    if (stepResult == StepResult.Passed)
                    {
                        break;
                    }
                    else
                    {
                        // Shown after every failed round, the third included, and blocks until the
                        // operator presses OK.
                        Interaction.MsgBox("Please enable USB debug and authorize adb debug on device screen.", MsgBoxStyle.OkOnly, "Hint");
                        continue;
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
