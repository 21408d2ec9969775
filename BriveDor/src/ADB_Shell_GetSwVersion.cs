/*
 * Reads a build string from the device through an ADB_Test command and stores the trimmed first
 * reply line as SoftwareVersion device data. The command comes from GetDefaultString under a key
 * made of a use-case prefix and the class's full name. If no value is found there, it falls back
 * to getprop ro.build.fingerprint. The query repeats until a non-empty reply arrives or 10000 ms
 * elapse, leaving Aborted on timeout.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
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
	public class ADB_Shell_GetSwVersion : RfTest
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
				ADB_Test ADB_Test1 = new ADB_Test();
				// The prefix is UserSelectedRecipeType when FinalUseCase is Other and that entry
				// is non-empty. It is None when that entry is empty, and FinalUseCase's name
				// otherwise. Example: Other with no recipe type gives
				// None_BriveDor.ADB_Shell_GetSwVersion_AdbCmd.
				string strUsecase = (cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.Other) ? (!(cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty) ? cache.Read<string>("UserSelectedRecipeType", string.Empty) : UseCase.None.ToString()) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();
				string adbCmd = GetDefaultString(device, strUsecase + "_" + TAG + "_AdbCmd","shell getprop ro.build.fingerprint");

				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
                sw.Start();

                while(sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
                {
                    ADB_Test1.TestRun(device, cache);
                    // Splitting on each CR and LF character and dropping empty pieces turns a, CR,
                    // LF, b into the list a, b. Only output with no visible line keeps the loop
                    // going.
                    List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

                    if (adbResponse.Count > 0)
                    {
                        string fingerPrint = adbResponse[0].Trim();
                        {
                            device.AddData(DeviceDataType.SoftwareVersion, fingerPrint);
                            Testapplication.Logger.LogMessage(TAG, TAG, "Phone fingerprint is " + fingerPrint, TraceEventType.Information);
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
