/*
 * Sends one test command, opcode 0109 with data 03, to the device's USB port over the Android
 * interface and turns the returned integer into a step result. Zero gives Passed and any other
 * value Aborted. An exception is logged at debug level and gives Failed. The unit tracking id is
 * set to the device serial number before sending.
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
	public class Enable_TTY_Mode_Tcmd : RfTest
	{
		protected ICitUser citUser = null;
		private string TAG
		{
			get { return GetType().FullName; }
		}

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			StepResult stepResult = StepResult.Passed;
			sendTestCommandParameters sendTestCommandParameters = new sendTestCommandParameters();
			TestSpec testSpec = new TestSpec();
			int resultToBeReturned = -1;
			try
			{
				Testapplication.UnitTrackId = device.SerialNumber;
				sendTestCommandParameters.Command = "0109";
				sendTestCommandParameters.CommandNameType = TestCommandNameVariableType.OpCode;
				// The data 03 is the only request field that differs from the 0109 request with
				// data 02 sent by Enable_Diag_Mode_Tcmd.
				sendTestCommandParameters.SendData = "03";
				sendTestCommandParameters.Timeout = 31;
				testSpec.AddLimits(0, 0);
				sendTestCommandParameters.OverallStatusSpec = testSpec;
				sendTestCommandParameters.TestName = TAG;
				sendTestCommandParameters.UsbPortNumber = device.PortNumber;
				sendTestCommandParameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_ANDROID;

				resultToBeReturned = Testapplication_NSFT.sendTestCommand_TEST(sendTestCommandParameters);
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
