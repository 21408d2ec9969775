/*
 * Waits for the Android USB interface to arrive on the device's assigned port, with 8 retries and
 * a Timeout of 5, then passes that interface type to SetDeviceEnum. Before the arrival test it
 * logs all interface types the device reports and initializes the PnP manager for the port. Only a
 * result of 0 passes the step. Any exception is logged and counts as a failure.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class WAIT_FOR_ADB_DEVICE_ARRIVAL_2 : RfTest
    {
        #region Standard

        protected string TAG => GetType().FullName;  

        #endregion

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;
            // Set before the try, so an exception here is not turned into a Failed result.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            try
            {
                PrintDeviceAllInterfaceType(device);
                WaitForDeviceArrivalParameters parameters = new WaitForDeviceArrivalParameters();
                {
                    parameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ANDROID_USB_INTERFACE;
                    parameters.Retries = 8;
                    parameters.Timeout = 5;
                    TestSpec STATUS = new TestSpec();
                    STATUS.AddLimits(0, 0);  //status spec pass fail, do not change.
                    parameters.StatusSpec = STATUS;
                    parameters.TestName = TAG;
                    parameters.DeviceAssignedUsbPortNumber = device.PortNumber;
                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);
                    result = BriveDor.Testapplication_NSFT.WaitForDeviceArrival_TEST(parameters);
                    // Called whatever the arrival result is, as long as nothing threw.
                    base.SetDeviceEnum(device, parameters.InterfaceType);
                }
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                // -1 makes the final check return Failed.
                result = -1;
            }
            return result == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
