/*
 * Sends opcode 0D07 with data 00 to the device over the Android interface up to three times,
 * rebuilding the parameters and spec on each attempt. It pauses 1000 ms after each nonzero return.
 * The first zero return stops the retries and gives Passed, while three nonzero returns give
 * Aborted. An exception is logged at debug level and gives Failed.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Threading;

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
	public class Save_To_Hob_Tcmd : RfTest
	{
		protected ICitUser citUser = null;
		private string TAG
		{
			get { return GetType().FullName; }
		}

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			StepResult stepResult = StepResult.Passed;
			int resultToBeReturned = -1;

			try
			{
				for (int i = 0; i < 3; i++)
				{
					Testapplication.UnitTrackId = device.SerialNumber;
					// Each attempt gets new parameter and spec objects, and each spec receives one
					// AddLimits(0, 0) call.
					sendTestCommandParameters sendTestCommandParameters = new sendTestCommandParameters();
					TestSpec testSpec = new TestSpec();
					sendTestCommandParameters.Command = "0D07";
					sendTestCommandParameters.CommandNameType = TestCommandNameVariableType.OpCode;
					sendTestCommandParameters.SendData = "00";
					sendTestCommandParameters.Timeout = 31;
					testSpec.AddLimits(0, 0);
					sendTestCommandParameters.OverallStatusSpec = testSpec;
					sendTestCommandParameters.TestName = TAG;
					sendTestCommandParameters.UsbPortNumber = device.PortNumber;
					sendTestCommandParameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_ANDROID;

					resultToBeReturned = Testapplication_NSFT.sendTestCommand_TEST(sendTestCommandParameters);
					if (resultToBeReturned == 0)
					{
						break;
					}
					// The pause also follows the third failed attempt, so a full failure costs
					// three calls plus 3000 ms.
					Thread.Sleep(1000);
				}
				if (resultToBeReturned == 0)
				{
					stepResult = StepResult.Passed;
				}
				else
				{
					stepResult = StepResult.Aborted;
				}
			}
			catch (Exception ex)
			{
				Log.Debug(TAG, " Exception found during test:" + ex.Message + Environment.NewLine + ex.StackTrace);
				stepResult = StepResult.Failed;
			}

			return stepResult;
		}
	}
}
