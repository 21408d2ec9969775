/*
 * Test step that reads the phone's track ID through the QMSLReadTrackid helper and records it on
 * the device as TrackId. It gives the helper a progress callback and new data containers, then
 * runs Execute on the device's port. It fails on any nonzero return or exception.
 */
using System;
using System.Linq;
using ZendaZa;
using testcommandsharp;

namespace BriveDor
{
	public class QmslReadTrackId : RfTest
	{
		private string TAG
		{
			get
			{
				return GetType().FullName;
			}
		}
		/// <summary>
		/// Read trackId from phone whit QMSL test ,save this data as
		/// DeviceDataType.TrackId
		/// </summary>
		/// <param name="device">Device interface</param>
		/// <param name="cache">Cache object</param>
		/// <returns></returns>
		protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
		{
			try
			{
				var _readtrackid = new QMSLReadTrackid();
				_readtrackid.UpdateTestProgress = CfcDisplayTestMessage;
				_readtrackid.CurrentPhoneIdentifiers = new PhoneIdentifiers();
				_readtrackid.CurrentPhoneUnitData = new NexTestCfcDataToolkit();
				_readtrackid.CurrentOrderData = new NexTestCfcDataToolkit();
				ParametricDataStruct _TestData = new ParametricDataStruct();
				if (_readtrackid.Execute(TAG, device.PortNumber, new testcommandclass(), ref _TestData) != 0)
				{
					testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Read trackId from phone error", System.Diagnostics.TraceEventType.Error);
					return StepResult.Failed;
				}
				// The track ID is taken from TestTextValue of the struct that Execute filled by
				// ref, not from the helper's identifiers, and is stored without a check for empty.
				string trackId = _TestData.TestTextValue;
				device.AddData(DeviceDataType.TrackId, trackId);
				testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone trackId is " + trackId, System.Diagnostics.TraceEventType.Information);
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
