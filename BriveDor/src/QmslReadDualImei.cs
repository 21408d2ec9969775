/*
 * Two test steps that read the phone's two IMEIs and attach them to the device record.
 * ReadDualImeiADB runs one ADB helper and takes both values from its PhoneIdentifiers.
 * QmslReadDualImei runs one QMSL read object twice, switching imeiIndex from 0 to 1 between runs
 * and reading IMEI after each run. Both steps wire the helper's progress callback to
 * CfcDisplayTestMessage and give it new identifier and data containers. Both treat any nonzero
 * Execute return as failure, and turn exceptions into a logged Failed result.
 */
using System;
using System.Linq;
using ZendaZa;
using testcommandsharp;

namespace BriveDor
{
	public class ReadDualImeiADB : RfTest
	{
		private string TAG
		{
			get
			{
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Read both imeis from phone with ADB test ,save them as
		/// DeviceDataType.Imei and DeviceDataType.Imei2
		/// </summary>
		/// <param name="device">Device interface</param>
		/// <param name="cache">Cache object</param>
		/// <returns></returns>
		protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
		{
			try
			{
				// The fully qualified name is needed because this class has the same name as the
				// helper it wraps; an unqualified ReadDualImeiADB would resolve to this step
				// itself.
				var _adbImeidual = new CfcNexTest.Tests.ReadDualImeiADB();
				_adbImeidual.UpdateTestProgress = CfcDisplayTestMessage;
				// Execute fills this object, and both IMEIs are read from it afterwards.
				_adbImeidual.CurrentPhoneIdentifiers = new PhoneIdentifiers();
				_adbImeidual.CurrentPhoneUnitData = new NexTestCfcDataToolkit();
				_adbImeidual.CurrentOrderData = new NexTestCfcDataToolkit();
				ParametricDataStruct _TestData = new ParametricDataStruct();
				
				// Any nonzero return fails the step before anything is stored on the device.
				if (_adbImeidual.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read imei from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				// Both values are stored and logged exactly as read, with no check for null or
				// empty.
				string imei1 = _adbImeidual.CurrentPhoneIdentifiers.PhoneImei;
				string imei2 = _adbImeidual.CurrentPhoneIdentifiers.PhoneContextIMEI2;
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei1 is " + imei1, System.Diagnostics.TraceEventType.Information);
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei2 is " + imei2, System.Diagnostics.TraceEventType.Information);
				device.AddData(DeviceDataType.Imei, imei1);
				device.AddData(DeviceDataType.Imei2, imei2);
				return StepResult.Passed;
			}
			catch (Exception ex)
			{
				// Any exception, including one from the helper or from AddData, is logged with its
				// stack trace and reported as Failed instead of propagating.
				Moto.Log.Error(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
				return StepResult.Failed;
			}
		}
	}

	public class QmslReadDualImei : RfTest
	{
		private string TAG
		{
			get
			{
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Read both imeis from phone whit QMSL test ,save them as
		/// DeviceDataType.Imei and DeviceDataType.Imei2
		/// </summary>
		/// <param name="device">Device interface</param>
		/// <param name="cache">Cache object</param>
		/// <returns></returns>
		protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
		{
			try
			{
				var _qmslimeiread = new QMSLReadIMEI();
				_qmslimeiread.UpdateTestProgress = CfcDisplayTestMessage;
				_qmslimeiread.CurrentPhoneIdentifiers = new PhoneIdentifiers();
				_qmslimeiread.CurrentPhoneUnitData = new NexTestCfcDataToolkit();
				_qmslimeiread.CurrentOrderData = new NexTestCfcDataToolkit();
				ParametricDataStruct _TestData = new ParametricDataStruct();

				// imeiIndex selects which IMEI the next Execute reads: 0 for the first here, 1 for
				// the second below. The same object and _TestData are reused for both reads.
				_qmslimeiread.imeiIndex = 0;
				if (_qmslimeiread.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read imei from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				string imei1 = _qmslimeiread.IMEI;
				device.AddData(DeviceDataType.Imei, imei1); // Put the toplevel for eqserver.
				device.AddData(DeviceDataType.COLLECTION_IMEI, imei1); // for SFIS imei collection
				device.AddData(DeviceDataType.ASSIGNEDID, imei1); // for SFIS QBS/getreservedimei
				device.AddData(DeviceDataType.ORIGINAL_IMEI, imei1);
				// Keeps the first 14 characters, so 123456789012347 is stored as 12345678901234.
				// An IMEI shorter than 14 characters makes Substring throw, and the catch turns
				// that into Failed.
				device.AddData(DeviceDataType.TESTIMEI, imei1.Substring(0,14));//for tag
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei is " + imei1, System.Diagnostics.TraceEventType.Information);

				_qmslimeiread.imeiIndex = 1;
				// If this second read fails, the first IMEI and its copies stay on the device even
				// though the step returns Failed.
				if (_qmslimeiread.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read imei2 from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				string imei2 = _qmslimeiread.IMEI;
				device.AddData(DeviceDataType.Imei2, imei2);
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei2 is " + imei2, System.Diagnostics.TraceEventType.Information);
				return StepResult.Passed;
			}
			catch (Exception ex)
			{
				Moto.Log.Error(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
				return StepResult.Failed;
			}
		}
	}
}
