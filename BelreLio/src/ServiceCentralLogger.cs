/*
 * Sends one Service Central entry per test run, at the final step, with a device's identifiers
 * from before and after testing. Open takes a snapshot of the device's data. LogData picks up the
 * scanned work order. On the last step, LogResult reads MEID and IMEI from both the snapshot and
 * the live data and sends them with the work order to Web.ServiceCentral. Errors from that call
 * are logged and not rethrown.
 */
using ZendaZa;
using System;
using Moto;
using System.Collections.Generic;

namespace BelreLio {
  public class ServiceCentralLogger: IResultLogger, IDisposable {

    string TAG { get { return GetType().FullName; } }

    public string Name { get { return "ServiceCentral"; } }

    public void Open(UseCase useCase, IDevice device, string ignored) {

      Moto.Log.Info(TAG, "Service Central log opened for " + device.PortNumber);
      this.device = device;
      // A copy is taken so that changes to device.Data during testing leave the originals intact;
      // the before-and-after comparison in LogResult depends on it.
      this.originalData = new SortedList<DeviceDataType, string>(device.Data);
      this.useCase = useCase;

    }

    public void LogResult(StepInfo step, StepResult result, int stepNumber, int totalSteps) {

      // Only the call where stepNumber equals totalSteps does anything; at step 7 of 7 it
      // proceeds, and steps 1 to 6 return with no effect.
      if (stepNumber == totalSteps) {
        // Do not want to log intermediate results in the middle of the product testing.
        if (workOrder.Trim() == string.Empty) {
          // Without a work order, logging for service central is pointless.
          return;
        }

        string strResult = result.ToString();

        // An identifier missing from either list is sent as an empty string instead of being left
        // out.
        string oldMEID = string.Empty;
        if (originalData.ContainsKey(DeviceDataType.Meid)) {
          oldMEID = originalData[DeviceDataType.Meid];
        }
        string newMEID = string.Empty;
        if (device.Data.ContainsKey(DeviceDataType.Meid)) {
          newMEID = device.Data[DeviceDataType.Meid];
        }

        string oldIMEI = string.Empty;
        if (originalData.ContainsKey(DeviceDataType.Imei)) {
          oldIMEI = originalData[DeviceDataType.Imei];
        }
        string newIMEI = string.Empty;
        if (device.Data.ContainsKey(DeviceDataType.Imei)) {
          newIMEI = device.Data[DeviceDataType.Imei];
        }

        // Attempt the Service Central logging
        try {
          // Both time arguments come from DateTime.Now at this call, and the result is sent both
          // as the value and as its string form.
          Web.ServiceCentral(workOrder, device.SerialNumber, oldMEID, newMEID, oldIMEI, newIMEI, DateTime.Now, DateTime.Now, result, strResult);
        } catch (Exception e) {
          // Because the exception is caught here, a Service Central failure does not stop the test
          // flow: the message goes to Error and the full trace to Verbose.
          Moto.Log.Error(TAG, "Error logging Service Central details " + e.Message);
          Moto.Log.Verbose(TAG, e.ToString());
        }

      }

    }

    public void LogData(string dataName, string dataValue) {
      // Any other data name is ignored, and a later ScannedWorkOrder value replaces the earlier
      // one.
      if (dataName == "ScannedWorkOrder") {
        this.workOrder = dataValue;
      }
    }

    UseCase useCase = UseCase.None;
    /// <summary>
    /// This stays empty until LogData supplies a work order, and while it is empty LogResult sends
    /// nothing.
    /// </summary>
    string workOrder = string.Empty;
    SortedList<DeviceDataType, string> originalData = new SortedList<DeviceDataType, string>();
    IDevice device;

    public bool IsOpen { get { return true; } }

    public void Close() {

    }

    public void Dispose() {

    }

  }

}
