/*
 * Reads the first IMEI by parsing the quoted text in the output of a service call command. It
 * checks the result with Moto.Convert.IsSerialNumberValid and stores it under five device data
 * fields. Each pass rebuilds the value from scratch and logs an empty or invalid result. Passes
 * repeat until a valid value is stored or 10000 ms elapse, and a timeout leaves the step Aborted.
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
	public class ADB_Shell_GetIMEI1_via_ServiceCallCmd : RfTest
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
				string adbCmd = "shell service call iphonesubinfo 1";
				ADB_Test ADB_Test1 = new ADB_Test();
				ADB_Test1.adbCmd = adbCmd;
				ADB_Test1.adbWaitResponseTimeOutMilliSeconds = 10000;

				Stopwatch sw = new Stopwatch();
				sw.Reset();
				sw.Start();

				while (sw.ElapsedMilliseconds <= ADB_Test1.adbWaitResponseTimeOutMilliSeconds)
				{
					ADB_Test1.TestRun(device, cache);
					List<string> adbResponse = ADB_Test1.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();


					string IMEI = String.Empty;
					if (adbResponse.Count > 0)
					{

						foreach (var line in adbResponse)
						{
							
							// Each line holding a quote adds the text between its first and second
							// quote, with dots removed, and the pieces are joined in line order.
							// Example: a line ending '12.34' adds 1234.
							if (line.Contains("'"))
							{
								IMEI += line.Split('\'')[1].Replace(".", "");
							}
						}

						IMEI = IMEI.Trim();
					}

					if (!string.IsNullOrEmpty(IMEI))
					{
						if (Moto.Convert.IsSerialNumberValid(IMEI))
						{
							string IMEI2 = IMEI.Trim();
							device.AddData(DeviceDataType.Imei, IMEI2);
							device.AddData(DeviceDataType.ModelSerialNumber, IMEI2);
							device.AddData(DeviceDataType.IdentificationNumber1, IMEI2);
							device.AddData(DeviceDataType.SerialNumber, IMEI2);
							// Substring(0, 14) throws if the validated value has fewer than 14
							// characters, and the catch then fails the step.
							device.AddData(DeviceDataType.Sn2, IMEI2.Substring(0, 14));
							Log.Info(TAG, "Phone imei is " + IMEI2);
							stepResult = StepResult.Passed;
							break;
						}
						else
						{
							Log.Info(TAG, "Phone imei is invalid:" + IMEI);
							
						}
					}
					else
					{
						Log.Info(TAG, "Phone imei is empty:" + IMEI);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
				stepResult = StepResult.Failed;
			}

			return stepResult;
		}
	}
}
