/*
 * Starts a phone call on the device by sending a CALL intent with a number the operator types in.
 * The number is held in a static field, so the operator is asked only while it is empty, and later
 * runs in the same process reuse it. The step passes as soon as a reply has no line mentioning
 * error or fail. An invalid number fails the step before any command is sent.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Text.RegularExpressions;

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
	public class AdbShellMakeCall : RfTest
    {
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Shared by all instances. It is reset to empty after a rejected input so the prompt
        /// returns on the next run.
        /// </summary>
        private static string phoneNumber = "";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Aborted;
            string adb_SN = string.Empty;
            try
            {
                if (String.IsNullOrEmpty(phoneNumber))
                {
                    phoneNumber = Interaction.InputBox("Please input the phone number you are going to dial:", "Make Call");
                    // Accepts an optional leading plus followed by one or more digits, stars or
                    // hashes. Example: +123*4# passes, while 12-34 or an empty box fails.
                    if (String.IsNullOrEmpty(phoneNumber) || !Regex.IsMatch(phoneNumber, @"^\+?[0-9*#]+$"))
                    {
                        Log.Error(TAG, "Input phone number:" + phoneNumber + " is incorrect.");
                        phoneNumber = "";
                        return StepResult.Failed;
                    }
                    Log.Info(TAG, "Phone number to be called:"+ phoneNumber);
                    ((SortedList<string, object>)cache.Table).Add("PhoneNumberToBeCalled", phoneNumber);
                }


                ADB_Test ADB_Test1 = new ADB_Test();
                ADB_Test1.adbCmd = "shell am start -a android.intent.action.CALL tel:" + phoneNumber;
                ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Each pass resends the same intent, so a reply flagged with error or fail repeats
                // the attempt until 10000 ms elapse, leaving Aborted.
                while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_Test1.TestRun(device, cache);
                    List<string> adbResponseMsgToBeVerified_0 = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    // Any output line that includes the word error or fail, in any case,
                    // means the call was not started.
                    if (!adbResponseMsgToBeVerified_0.Any(line => line.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0 || line.IndexOf("fail", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        stepResult = StepResult.Passed;
                        break;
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
