/*
 * Waits for the device's Android USB interface to appear on its assigned USB port, then records
 * that interface on the device. It logs every interface type the device reports and builds
 * WaitForDeviceArrivalParameters with 8 retries and a Timeout of 5. It then initializes the PnP
 * manager for the port and runs the arrival test. A result of 0 passes; anything else, or an
 * exception, fails.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class WAIT_FOR_ADB_DEVICE_ARRIVAL_1 : RfTest
    {
        #region Standard

        protected string TAG => GetType().FullName;   

        #endregion

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;
            // Assigned outside the try, so an exception here propagates out of TestRun.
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
                    // Reached even when the arrival result is non-zero; only an exception skips
                    // it.
                    base.SetDeviceEnum(device, parameters.InterfaceType);
                }
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                // Logged with its stack trace and mapped to -1, giving Failed.
                result = -1;
            }
            return result == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
