/*
 * Checks that an attached Android device has finished booting by sending "shell getprop
 * dev.bootcomplete" over its Android USB interface and expecting the exact reply "1". TestRun
 * stamps the device serial as the unit track id and fills a DutDataTransportParameters object. It
 * then initializes the PnP manager for the device's USB port and runs the transport test. The
 * test's integer result alone decides the step outcome.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class ADB_WAIT_BOOT_COMPLETE : RfTest
    {
        #region Standard

        /// <summary>
        /// Full runtime type name; it tags every log line and becomes the TestName handed to the
        /// test call, so each step reports under its own class name.
        /// </summary>
        protected string TAG => GetType().FullName;

        #endregion

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;
            // Set before the try block, so an exception thrown here leaves TestRun instead of
            // becoming a Failed result.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            try
            {
                // The braces that follow are only a statement block, not an object initializer;
                // each setting is an ordinary assignment.
                DutDataTransportParameters parameters = new DutDataTransportParameters();
                {
                    parameters.AddFilesToLogPackage = YesNoParameter.No;
                    parameters.AppendTrackIdDateTimeToSendData = YesNoParameter.No;
                    parameters.DataFormat = testcommandsharp.DataFormatType.ASCII;
                    parameters.DelayBetweenWriteAndRead = 0; //milliseconds
                    parameters.ExpectedResponses = new[] { "1" }; 
                    parameters.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ANDROID_USB_INTERFACE;
                    parameters.LoopDelay = 100; //milliseconds
                    parameters.LoopTimeout = 10000; //milliseconds
                    parameters.LoopUntilExpectedResponse = YesNoParameter.Yes;
                    parameters.ReceiveStopByte = 0;
                    parameters.ResponseValidationCriterias = new[] { ValidationCriteria.ExactMatch };
                    parameters.SendDataStreams = new[] { "shell getprop dev.bootcomplete" };
                    parameters.SendStopByte = 0;
                    parameters.Timeout = 5000; //milliseconds

                    TestSpec STATUS = new TestSpec();
                    STATUS.AddLimits(0, 0);  //status spec pass fail, do not change.
                    parameters.StatusSpec = STATUS;
                    parameters.TestName = TAG;
                    // The PnP manager is set up for this device's port before the transport test
                    // is called, so that call runs against the port just configured.
                    testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);
                    result = BriveDor.Testapplication_NSFT.DutDataTransport_TEST(parameters);
                }
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                // Any exception is logged with its stack trace and turned into -1, so the step
                // reports Failed rather than throwing.
                result = -1;
            }
            // Only a result of exactly 0 passes; -1 from the catch or any other non-zero code
            // fails.
            return result == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
