/*
 * Issues the kill-server command through an ADB_Test helper, allowing 30000 ms, and reports Passed
 * once a reply is accepted. Exceptions are logged with their stack trace and fail the step.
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
	public class ADB_Shell_KillServer : RfTest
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
				string adbCmd = "kill-server";
				ADB_Test ADB_Test1 = new ADB_Test();
				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 30000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
				sw.Start();

				// Left empty, so the first TestRun ends the loop as Passed whatever the output is.
				// A non-empty value would make the loop retry until the trimmed first reply line
				// matches, leaving Aborted once the window runs out.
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
