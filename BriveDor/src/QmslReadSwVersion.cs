/*
 * Two test steps that read the phone's software version and store it on the device as Fingerprint.
 * ReadSwVersionAdb drives the ReadSwVersionADB helper and QmslReadSwVersion drives
 * QMSLReadSWVersion. Both set up their helper the same way and treat a nonzero Execute return as
 * failure. Both take the value from the TestTextValue field of the ParametricDataStruct passed by
 * ref, not from the helper object.
 */
using System;
using System.Linq;
using ZendaZa;
using testcommandsharp;

namespace BriveDor
{
	public class ReadSwVersionAdb : RfTest
	{

		private string TAG
		{
			get
			{
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Read swVersion from phone,save this data as
		/// DeviceDataType.Fingerprint
		/// </summary>
		/// <param name="device">Device interface</param>
		/// <param name="cache">Cache object</param>
		/// <returns></returns>
		protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
		{
			try
			{
				// ReadSwVersionADB differs from this class's name in letter case, and C# names are
				// case sensitive, so this creates the separate helper type and not this step.
				var _readSwVersion = new ReadSwVersionADB();
				_readSwVersion.UpdateTestProgress = CfcDisplayTestMessage;
				_readSwVersion.CurrentPhoneIdentifiers = new PhoneIdentifiers();
				_readSwVersion.CurrentPhoneUnitData = new NexTestCfcDataToolkit();
				_readSwVersion.CurrentOrderData = new NexTestCfcDataToolkit();
				ParametricDataStruct _TestData = new ParametricDataStruct();
				if (_readSwVersion.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read swVersion from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				// The result comes back through the ref struct that Execute filled. It is stored
				// and logged as read, with no check for null or empty.
				string fingerPrint = _TestData.TestTextValue;
				device.AddData(DeviceDataType.Fingerprint, fingerPrint);
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone fingerprint is " + fingerPrint, System.Diagnostics.TraceEventType.Information);
				return StepResult.Passed;
			}
			catch (Exception ex)
			{
				// Exceptions from setup, Execute or AddData all end here and yield Failed.
				Moto.Log.Error(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
				return StepResult.Failed;
			}
		}
	}

	public class QmslReadSwVersion : RfTest
	{

		private string TAG
		{
			get
			{
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Read swVersion from phone,save this data as
		/// DeviceDataType.Fingerprint
		/// </summary>
		/// <param name="device">Device interface</param>
		/// <param name="cache">Cache object</param>
		/// <returns></returns>
		protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
		{
			try
			{
				// Same flow as the ADB step; only the helper type differs.
				var _readSwVersion = new QMSLReadSWVersion();
				_readSwVersion.UpdateTestProgress = CfcDisplayTestMessage;
				_readSwVersion.CurrentPhoneIdentifiers = new PhoneIdentifiers();
				_readSwVersion.CurrentPhoneUnitData = new NexTestCfcDataToolkit();
				_readSwVersion.CurrentOrderData = new NexTestCfcDataToolkit();
				ParametricDataStruct _TestData = new ParametricDataStruct();
				if (_readSwVersion.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read swVersion from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				// The value read over QMSL goes to the same Fingerprint slot as the ADB variant,
				// so a sequence using both would add it twice.
				string fingerPrint = _TestData.TestTextValue;
				device.AddData(DeviceDataType.Fingerprint, fingerPrint);
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone fingerprint is " + fingerPrint, System.Diagnostics.TraceEventType.Information);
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
