/*
 * Connects to the device on its assigned USB port through the composite interface, then records
 * that interface type on the device. TestRun fills the connect parameters, initialises the PnP
 * manager for the port, runs ConnectToDevice_TEST and turns its integer status into a step result.
 * Zero passes and any other value fails. An exception is logged with its stack trace and becomes
 * status -1, so the step fails rather than throws.
 */
using System;
using ZendaZa;
using MotoCfc;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public class CONNECT_TO_QCOM_DIAG_PORT_DEVICE_1 : RfTest
    {
        /// <summary>
        /// Built from the runtime type, so a subclass such as the device-2 step logs and names its
        /// test under its own full class name.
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
            ConnectToDeviceParameters parameters = new ConnectToDeviceParameters();
            try
            {
                parameters.DeviceAssignedUsbPortNumber = device.PortNumber;
                parameters.Coordination = ConnectionCoordinationType.Asynchronous;
                parameters.DelayBetweenAttempts = 100;
                parameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_COMPOSITE;
                parameters.KillServerIfOffline = true;
                parameters.overrideserial = false;
                parameters.ConnectRetries = 9;
                parameters.SerialPortBaudRate = 9600;
                parameters.SerialPortDataBitsPerByte = 8;
                parameters.SerialPortEncoding = PnPDeviceManagement.InterfaceDescriptorTypeHelper.TextEncoding.ASCII_ENCODING;
                parameters.SerialPortParity = System.IO.Ports.Parity.None;
                parameters.SerialPortStopBits = System.IO.Ports.StopBits.None;
                parameters.Timeout = 500;
                parameters.TimeoutAfterFailure = -1;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                parameters.StatusSpec = testSpec;
                parameters.TestName = TAG;
                // execute
                testcommandclass.InitializePNPManager(device.PortNumber, (PnPDeviceManagement.PnPDeviceManager.PublishPnPEvent)null);
                testStatus = Testapplication_NSFT.ConnectToDevice_TEST(parameters);
                // Runs whenever the connect call returns without throwing, whatever status it
                // returns. An exception skips it.
                SetDeviceEnum(device, parameters.InterfaceType);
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
