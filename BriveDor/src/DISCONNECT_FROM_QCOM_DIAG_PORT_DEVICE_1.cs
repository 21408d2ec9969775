/*
 * Disconnects from the device on its assigned USB port using the composite interface type. TestRun
 * fills the disconnect parameters, runs DisconnectFromDevice_TEST and passes only on a zero
 * status. An exception is logged with its stack trace and forced to -1, which fails the step.
 */
using System;
using ZendaZa;
using MotoCfc;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public class DISCONNECT_FROM_QCOM_DIAG_PORT_DEVICE_1 : RfTest
    {
        /// <summary>
        /// Taken from the runtime type, so the device-2 subclass reports its own class name.
        /// </summary>
        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int testStatus = 0;
            DisconnectFromDeviceParameters parameters = new DisconnectFromDeviceParameters();
            try
            {
                parameters.DeviceAssignedUsbPortNumber = device.PortNumber;
                parameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_COMPOSITE;
                parameters.Retries = 2;
                parameters.SocketNumber = 11000;
                TestSpec testSpec = new TestSpec();
                // Both limits are 0, the one status value TestRun treats as a pass.
                testSpec.AddLimits(0, 0);
                parameters.StatusSpec = testSpec;
                parameters.TestName = TAG;
                // execute
                testStatus = Testapplication_NSFT.DisconnectFromDevice_TEST(parameters);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                testStatus = -1;
            }
            if (testStatus == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }
    }
}
