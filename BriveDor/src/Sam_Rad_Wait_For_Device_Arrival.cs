/*
 * Waits for the device under test to appear on the chosen interface. It prepares the helper with
 * the calibration table, the device and this step, then returns Skipped when the helper's check
 * says the step should not run. Otherwise it picks the interface from the USB network-port setting
 * and calls the helper's static wait entry point with a fixed retry count and timeout, mapping the
 * result to Passed or Failed.
 */
using System;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class Sam_Rad_Wait_For_Device_Arrival : RfTest
    {
        protected string TAG { get { return GetType().FullName; } }


        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int ret = (int)Enums.DoneResult.DONE_SUCCESS;

            #region Common Code

            // UnitTrackId is set on the type, so this overwrites the value shared by all steps.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT NSFT = new Testapplication_NSFT();
            NSFT.SetCalTable(rfCalTable);
            NSFT.SetDevice(device);
            NSFT.SetRfTest(this);
            NSFT.ClearTestItem_TestResult_Dictionary();
            if (NSFT.IsRunningCalibration(cache))
                NSFT.RunningCalibration = true;
            else
                NSFT.RunningCalibration = false;

            // Unlike the connect and disconnect steps, this step can be skipped. The check runs
            // outside the try, so an exception here is not turned into Failed.
            if (!NSFT.IsTestShouldRun(TAG, device, cache))
                return StepResult.Skipped;
            #endregion Common Code

            try
            {
                WaitForDeviceArrivalParameters wfdaParams = new WaitForDeviceArrivalParameters();
                // The setting defaults to "Yes". Enum.Parse throws on a value that is not an exact
                // member name, and the catch reports that as Failed.
                wfdaParams.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                wfdaParams.DeviceAssignedUsbPortNumber = device.PortNumber;
                // These are fixed values, not device settings. The timeout value of 15 differs
                // from the 5000 used by the connect step, so the two are not interchangeable
                // without checking the parameter type.
                wfdaParams.Retries = 6;
                wfdaParams.Timeout = 15;

                // Yes gives USBIF_SYS and No gives USB serial, the same mapping the connect and
                // disconnect steps use.
                if (wfdaParams.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                {
                    wfdaParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_USBIF_SYS;
                }
                else
                {
                    wfdaParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_SERIAL;
                }

                TestSpec status = new TestSpec();
                status.AddLimits(0, 0);
                wfdaParams.StatusSpec = status;
                wfdaParams.TestName = TAG;
                ret = Testapplication_NSFT.WaitForDeviceArrival_TEST(wfdaParams);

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
