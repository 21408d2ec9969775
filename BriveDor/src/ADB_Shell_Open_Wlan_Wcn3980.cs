/*
 * Runs three shell commands in order through one ADB_Test helper, each given up to 3000 ms. The
 * first brings wlan0 up, the second writes 5 to the wlan module's con_mode parameter, and the
 * third starts ftmdaemon. The step starts as Passed, and only an exception changes it, to Failed,
 * after logging.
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
	public class ADB_Shell_Open_Wlan_Wcn3980 : RfTest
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
			StepResult stepResult = StepResult.Passed;

			try
			{
				ADB_Test ADB_Test1 = new ADB_Test();
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 3000;
				string[] adbCmds = { "shell ifconfig wlan0 up", "shell \"echo 5 > /sys/module/wlan/parameters/con_mode\"", "shell ftmdaemon" };
				// Expected replies line up with adbCmds by index. An empty entry accepts the first
				// completed call. A non-empty one would retry that command until the trimmed first
				// line matches, then move to the next command even after a timeout.
				string[] adbResponseMsgsToBeVerifieds = { "", "", "" };
				for (int i = 0; i < adbCmds.Length; i++)
				{
					ADB_Test1.adbCmd = adbCmds[i];

					Stopwatch sw = new Stopwatch();
					sw.Reset();
					sw.Start();

					while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
					{
						ADB_Test1.TestRun(device, cache);
						List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

						if (adbResponseMsgsToBeVerifieds[i].Length > 0)
						{
							if (adbResponse.Count > 0)
							{
								if (adbResponse[0].Trim() == adbResponseMsgsToBeVerifieds[i])
								{
									break;
								}
							}
						}
						else
						{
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
