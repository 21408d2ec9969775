/*
 * Sends the root command through an ADB_Test helper, allowing 10000 ms, and reports Passed once a
 * reply is accepted. Exceptions are logged and fail the step.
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
	public class ADB_Shell_Root : RfTest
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
				string adbCmd = "root";
				ADB_Test ADB_Test1 = new ADB_Test();
				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
				sw.Start();

				// Because this is empty, the reply text is not inspected and the first TestRun
				// passes the step. A non-empty value would require the trimmed first line to equal
				// it, with Aborted left after the window closes.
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
