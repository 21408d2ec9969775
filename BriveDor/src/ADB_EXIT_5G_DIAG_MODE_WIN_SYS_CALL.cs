/*
 * Sends the shell command that sets sys.usb.config to usbnet,adb through an ADB_Test helper, with
 * a 30000 ms window, and reports Passed once a reply is accepted. An exception is logged with its
 * stack trace and turns the step Failed.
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
	public class ADB_EXIT_5G_DIAG_MODE_WIN_SYS_CALL : RfTest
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

			try
			{
				string adbCmd = "shell setprop sys.usb.config usbnet,adb";
				ADB_Test ADB_Test1 = new ADB_Test();
				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 30000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
				sw.Start();

				// Because this is empty, the first-line comparison is skipped and the first
				// TestRun ends the loop as Passed. A non-empty value would make the loop retry
				// until the trimmed first reply line equals it, and leave Aborted if the window
				// runs out.
				string adbResponseMsgToBeVerified = "";
				while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
				{
					ADB_Test1.TestRun(device, cache);
					List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

					if (adbResponseMsgToBeVerified.Length > 0)
					{
						if (adbResponse.Count > 0)
						{
							if (adbResponse[0].Trim() == adbResponseMsgToBeVerified)
							{
								stepResult = StepResult.Passed;
								break;
							}
						}
					}
					else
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
