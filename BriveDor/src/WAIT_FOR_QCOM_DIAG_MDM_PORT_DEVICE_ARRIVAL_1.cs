/*
 * Waits for the device's Qualcomm diagnostic interface to appear on its assigned USB port, with 8
 * retries and a Timeout of 15. Parameters are set through an object initializer and then completed
 * with status spec, test name and port. The PnP manager is then initialized and the arrival test
 * runs. Unlike the ADB arrival steps, no SetDeviceEnum call follows.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class WAIT_FOR_QCOM_DIAG_MDM_PORT_DEVICE_ARRIVAL_1 : RfTest
    {
        #region Standard

        protected string TAG => GetType().FullName;   

        #endregion

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;
            // Set before the try, so an exception here leaves TestRun directly.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            try
            {
                PrintDeviceAllInterfaceType(device);
                WaitForDeviceArrivalParameters parameters = new WaitForDeviceArrivalParameters()
                {
                   
                    InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QDSS_DIAG_INTERFACE,
                    Retries = 8,
                    Timeout = 15
                };
                TestSpec STATUS = new TestSpec();
                STATUS.AddLimits(0, 0);  //status spec pass fail, do not change.
                parameters.StatusSpec = STATUS;
                parameters.TestName = TAG;
                parameters.DeviceAssignedUsbPortNumber = device.PortNumber;

                testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);
                result = BriveDor.Testapplication_NSFT.WaitForDeviceArrival_TEST(parameters);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                result = -1;
            }
            // 0 passes; any other value, or a caught exception mapped to -1, fails.
            return result == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
