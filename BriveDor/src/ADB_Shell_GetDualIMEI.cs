/*
 * Reads two IMEI values from the device through one ADB_Test helper and stores them as device
 * data. Both commands come from GetDefaultString, under keys built from a use-case prefix read
 * from the cache and this class's full name, with getprop commands as fallbacks. The trimmed first
 * line of the first reply fills five data fields. The second query then fills
 * IdentificationNumber2. A first read that never gets a reply leaves the step Aborted, and any
 * exception is logged and gives Failed.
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
	public class ADB_Shell_GetDualIMEI : RfTest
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
				// When FinalUseCase is Other, the prefix is UserSelectedRecipeType, or None if
				// that entry is empty; otherwise it is FinalUseCase's own name. Example:
				// FinalUseCase Other with an empty recipe type gives the key
				// None_BriveDor.ADB_Shell_GetDualIMEI_AdbCmd_Imei1.
				string strUsecase = (cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.Other) ? (!(cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty)? cache.Read<string>("UserSelectedRecipeType", string.Empty) : UseCase.None.ToString()) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();
				string adbCmd = GetDefaultString(device, strUsecase + "_" + TAG + "_AdbCmd_Imei1", "shell getprop gsm.imei1");

				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
				sw.Start();
				while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
				{
					ADB_Test1.TestRun(device, cache);
					List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

					if (adbResponse.Count > 0)
					{
						string IMEI = adbResponse[0].Trim();
						{
							device.AddData(DeviceDataType.Imei, IMEI);
							device.AddData(DeviceDataType.ModelSerialNumber, IMEI);
							device.AddData(DeviceDataType.IdentificationNumber1, IMEI);
							device.AddData(DeviceDataType.SerialNumber, IMEI);
							// Sn2 keeps the first 14 characters. A reply shorter than 14
							// characters makes Substring throw, and the catch then fails the step.
							device.AddData(DeviceDataType.Sn2, IMEI.Substring(0, 14));
							Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei is " + IMEI, TraceEventType.Information);
							stepResult = StepResult.Passed;
							break;
						}
					}
				}

				adbCmd = GetDefaultString(device, strUsecase + "_" + TAG + "_AdbCmd_Imei2", "shell getprop gsm.imei2");
				#region ABD IMEI2

				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 30000;

				sw.Reset();
				sw.Start();
				// Runs only when the first IMEI was stored. If this read gets no reply within
				// 30000 ms, the step still returns the Passed set by the first read.
				while (stepResult == StepResult.Passed && sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
				{
					ADB_Test1.TestRun(device, cache);
					List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();

					if (adbResponse.Count > 0)
					{
						string IMEI2 = adbResponse[0].Trim();
						{
							device.AddData(DeviceDataType.IdentificationNumber2, IMEI2);
							Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei2 is " + IMEI2, TraceEventType.Information);
							stepResult = StepResult.Passed;
							break;
						}
					}
				}
				#endregion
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
