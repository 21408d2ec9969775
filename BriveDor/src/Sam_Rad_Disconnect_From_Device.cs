/*
 * Closes the link to the device under test. It reads the same USB network-port setting used when
 * connecting and picks the matching interface type: Yes gives USBIF_SYS and No gives USB serial.
 * It then sends a disconnect parameter object with a fixed retry count to the helper's static
 * disconnect entry point and maps the result code to Passed or Failed.
 */
using System;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class Sam_Rad_Disconnect_From_Device : RfTest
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
            // UnitTrackId is set on the type, so this step overwrites the value shared by all
            // steps with the current serial number.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT NSFT = new Testapplication_NSFT();
            // The calibration table, device and this step are handed to the helper. There is no
            // skip check, so a disconnect is always attempted.
            NSFT.SetCalTable(rfCalTable);
            NSFT.SetDevice(device);
            NSFT.SetRfTest(this);
            NSFT.ClearTestItem_TestResult_Dictionary();
            #endregion Common Code

            try
            {
                DisconnectFromDeviceParameters dfdParams = new DisconnectFromDeviceParameters();
                dfdParams.DeviceAssignedUsbPortNumber = device.PortNumber;
                dfdParams.Retries = 3;
                // The setting defaults to "Yes". A value that is not an exact member name makes
                // Enum.Parse throw, which the catch turns into Failed.
                dfdParams.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                // The interface must match the one chosen when connecting, since both steps derive
                // it from the same setting with the same default.
                if (dfdParams.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                {
                    dfdParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_USBIF_SYS;
                }
                else
                {
                    dfdParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_SERIAL;
                }

                TestSpec status = new TestSpec();
                status.AddLimits(0, 0);
                dfdParams.StatusSpec = status;
                dfdParams.TestName = TAG;
                ret = Testapplication_NSFT.DisconnectFromDevice_TEST(dfdParams);

            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                ret = (int)Enums.DoneResult.DONE_EXCEPTION;
            }

            // Only DONE_SUCCESS passes; any other code, including DONE_EXCEPTION, is Failed.
            if (ret == (int)Enums.DoneResult.DONE_SUCCESS)
                return StepResult.Passed;

            return StepResult.Failed;
        }
    }
}
