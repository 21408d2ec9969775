/*
 * Sends one test command, opcode 0097 with data 0001, to the device's USB port over the Android
 * interface. It maps the integer returned by Testapplication_NSFT.sendTestCommand_TEST to a step
 * result: zero gives Passed and any other value Aborted. An exception is logged at debug level and
 * gives Failed. The unit tracking id is set to the device serial number before the command is
 * built.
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
	public class Enable_Adb_Tcmd : RfTest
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
				sendTestCommandParameters.Command = "0097";
				sendTestCommandParameters.CommandNameType = TestCommandNameVariableType.OpCode;
				sendTestCommandParameters.SendData = "0001";
				sendTestCommandParameters.Timeout = 31;
				// Both limits of the status spec are 0. The step itself decides only by whether
				// the returned value equals 0.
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
