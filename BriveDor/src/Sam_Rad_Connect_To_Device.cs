/*
 * Opens the link to the device under test. It reads one device setting that chooses between a USB
 * network-port link and a USB serial link. It then fills a connect parameter object with fixed
 * retry and timing values plus the chosen interface's details, initializes the PnP manager for the
 * device's port and calls the helper's static connect entry point. Finally it records the
 * interface type on the device and maps the result code to Passed or Failed.
 */
using System;
using Moto;
using ZendaZa;
using testcommandsharp;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class Sam_Rad_Connect_To_Device : RfTest
    {
        protected string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// This function will generate required parameters which will be sent to BriveDor.DLL by reading RF specification XML file.
        /// Use these parameters to call BriveDor.DLL's API to perform tests and save results.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int ret = (int)Enums.DoneResult.DONE_SUCCESS;

            #region Common Code
            // UnitTrackId is set through the type, so it is shared state that each step overwrites
            // with this device's serial number.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT NSFT = new Testapplication_NSFT();
            // Hands the calibration table, the device and this step to the helper instance. Unlike
            // the pre-set and post-set steps, this step makes no skip check, so it always runs.
            NSFT.SetCalTable(rfCalTable);
            NSFT.SetDevice(device);
            NSFT.SetRfTest(this);
            NSFT.ClearTestItem_TestResult_Dictionary();
            #endregion Common Code

            try
            {
                ConnectToDeviceParameters dfdParams = new ConnectToDeviceParameters();
                // The setting defaults to "Yes". Enum.Parse is case-sensitive and throws on a
                // value that is not a member name; that exception is caught below and reported as
                // Failed.
                dfdParams.UseMotoUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                dfdParams.DeviceAssignedUsbPortNumber = device.PortNumber;
                // Retries, pacing and timeouts are fixed values here and are not read from the
                // device settings.
                dfdParams.ConnectRetries = 3;
                dfdParams.Coordination = ConnectionCoordinationType.Asynchronous;
                dfdParams.DelayBetweenAttempts = 100;
                dfdParams.Timeout = 5000;
                dfdParams.TimeoutAfterFailure = 1000;
                dfdParams.KillServerIfOffline = true;
                dfdParams.overrideserial = false;

                // "No" selects the USB serial interface with 8 data bits, no parity and one stop
                // bit at 115200 baud. "Yes" selects the USBIF_SYS interface with a socket number.
                if (dfdParams.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
                {
                    dfdParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_SERIAL;
                    dfdParams.SerialComPort = -1;
                    dfdParams.SerialPortBaudRate = 115200;
                    dfdParams.SerialPortDataBitsPerByte = 8;
                    dfdParams.SerialPortParity = System.IO.Ports.Parity.None;
                    dfdParams.SerialPortEncoding = PnPDeviceManagement.InterfaceDescriptorTypeHelper.TextEncoding.NONE;
                    dfdParams.SerialPortStopBits = System.IO.Ports.StopBits.One;
                }
                else
                {
                    dfdParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_USBIF_SYS;
                    dfdParams.SocketNumber = 11000;
                }

                TestSpec status = new TestSpec();
                status.AddLimits(0, 0);
                dfdParams.StatusSpec = status;
                dfdParams.TestName = TAG;
                // The PnP manager is initialized for the device's port before the connect call,
                // which is given the same port number.
                testcommandclass.InitializePNPManager(device.PortNumber, null);
                ret = Testapplication_NSFT.ConnectToDevice_TEST(dfdParams);
                // This runs whenever the connect call returns, whatever code it returns; only an
                // exception skips it.
                SetDeviceEnum(device, dfdParams.InterfaceType);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                ret = (int)Enums.DoneResult.DONE_EXCEPTION;
            }

            // Only DONE_SUCCESS passes; any other code, including DONE_EXCEPTION, becomes Failed.
            if (ret == (int)Enums.DoneResult.DONE_SUCCESS)
                return StepResult.Passed;

            return StepResult.Failed;
        }
    }
}
