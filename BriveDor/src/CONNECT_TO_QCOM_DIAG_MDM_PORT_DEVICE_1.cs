/*
 * Opens a connection to the device's Qualcomm diagnostic interface on its assigned USB port and
 * records that interface on the device. TestRun builds ConnectToDeviceParameters with retry,
 * timing and serial-port settings, then initializes the PnP manager for the port. It calls the
 * connect test and passes the interface type to SetDeviceEnum. A return of 0 passes the step; any
 * other value, or any exception, fails it.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class CONNECT_TO_QCOM_DIAG_MDM_PORT_DEVICE_1 : RfTest
    {
        #region Standard

        /// <summary>
        /// Full type name, used both as the log tag and as the TestName given to the connect call.
        /// </summary>
        protected string TAG => GetType().FullName;

        #endregion

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;
            try
            {
                
                ConnectToDeviceParameters parameters = new ConnectToDeviceParameters();
                {
                    parameters.DeviceAssignedUsbPortNumber = device.PortNumber;
                    parameters.Coordination = ConnectionCoordinationType.Asynchronous;
                    parameters.DelayBetweenAttempts = 100; //milliseconds
                    parameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QDSS_DIAG_INTERFACE;
                    parameters.KillServerIfOffline = true;
                    parameters.overrideserial = false;
                    // The retry count works together with the 100 ms DelayBetweenAttempts above
                    // and the 500 ms Timeout below as the timing settings handed to the connect
                    // call.
                    parameters.ConnectRetries = 9;
                    // The serial framing set here is 9600 baud, 8 data bits, no parity and ASCII
                    // text encoding.
                    parameters.SerialPortBaudRate = 9600; //eg. 9600
                    parameters.SerialPortDataBitsPerByte = 8; //none 7 8
                    parameters.SerialPortEncoding = PnPDeviceManagement.InterfaceDescriptorTypeHelper.TextEncoding.ASCII_ENCODING; // ascii utf8
                    parameters.SerialPortParity = System.IO.Ports.Parity.None;  //None Odd Even
                    parameters.SerialPortStopBits = System.IO.Ports.StopBits.None;
                    parameters.Timeout = 500; //milliseconds
                    parameters.TimeoutAfterFailure = -1;  //disable = -1;  default=recheck=0;

                    TestSpec STATUS = new TestSpec();
                    STATUS.AddLimits(0, 0);  //status spec pass fail, do not change.
                    parameters.StatusSpec = STATUS;
                    parameters.TestName = TAG;

                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);
                    result = BriveDor.Testapplication_NSFT.ConnectToDevice_TEST(parameters);
                    // Runs whenever the connect call returns, whatever its result; it is skipped
                    // only when that call throws.
                    base.SetDeviceEnum(device, parameters.InterfaceType);
                }
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG," Exception found " + ex.Message + Environment.NewLine + ex.StackTrace );
                // Logged with its stack trace and mapped to -1, so the step reports Failed instead
                // of propagating the exception.
                result = -1;
            }
            // Exactly 0 passes; every other value fails.
            return result == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
