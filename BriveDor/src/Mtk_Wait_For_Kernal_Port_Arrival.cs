using Moto;
using ZendaZa;
using BriveDor;
using testapplication;
using System;
using PnPDeviceManagement;


namespace BriveDor
{
    /// <summary>
    /// Waits for the phone's DIAG interface to appear on its assigned USB port. It passes only when
    /// the wait returns 0.
    /// </summary>
    public class Mtk_Wait_For_Kernal_Port_Arrival : RfTest
    {
        /// <summary>
        /// Discription : TAG will be printed in all data logs generated for this test
        /// Default : TAG is equivalent to the namespace + name of this class.
        /// </summary>
        protected string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// This function is called by the scheduler when the test is executed
        /// </summary>
        /// <param name="device">Device to test</param>
        /// <param name="cache">System object cache</param>
        /// <returns>Status to notify the scheduler</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int SivaStatus = 0;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            Testapplication_NSFT nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            // Clears the nsft result dictionary at the start of this step.
            nsft.ClearTestItem_TestResult_Dictionary();
            if (nsft.IsRunningCalibration(cache))
            {
                nsft.RunningCalibration = true;
            }
            else
            {
                nsft.RunningCalibration = false;
            }

            #region parameter definition
            try
            {
                #region Tx Power Measurement Parameter Setup
                WaitForDeviceArrivalParameters parameters = new WaitForDeviceArrivalParameters();
                // Enum.Parse throws if the setting is not an exact YesNoParameter name. That
                // exception is caught below and the step Fails.
                parameters.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), this.GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                parameters.DeviceAssignedUsbPortNumber = device.PortNumber;
                parameters.Retries = 6;
                parameters.Timeout = 15;
                parameters.InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG;
                #endregion

                #region general limits for power monitor EPO
                TestSpec StatusSpec = new TestSpec();
                StatusSpec.AddLimits(0, 0);
                parameters.StatusSpec = StatusSpec;
                parameters.TestName = TAG; // log file name
                #endregion

                // Only a return of 0 counts as arrived. Any other code, or an exception (-1),
                // gives Fail.
                SivaStatus = Testapplication_NSFT.WaitForDeviceArrival_TEST(parameters);
            }


            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                SivaStatus = -1;

            }
            #endregion

            if (SivaStatus == 0) // Device arrived
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }
    }
}
