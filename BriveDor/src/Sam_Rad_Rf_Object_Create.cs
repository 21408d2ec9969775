/*
 * Creates the Samsung RF object through the static SamsungRfObjectCreate_TEST call and turns its
 * return code into a step result, with 0 meaning Passed. It has no skip check, so it never returns
 * Skipped, and every exception is logged and reported as Failed.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;

namespace BriveDor
{
    public class Sam_Rad_Rf_Object_Create : RfTest
    {
        protected ICitUser citUser;

        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int intRet = 0; //return value for the test

            try
            {
                //init the Rf object, do all the necessary steps by calling a C# package
                SamsungRfObjectCreateParameters parameters = new SamsungRfObjectCreateParameters();

                TestSpec limit = new TestSpec();
                limit.AddLimits(0, 0);
                parameters.StatusSpec = limit;

                parameters.TestName = TAG;

                // Enum.Parse is case-sensitive, so a configured value that is not exactly a
                // YesNoParameter name throws and fails the step.
                parameters.UseMotoUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));

                Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
                // The helper instance is used only to clear the result dictionary; the create call
                // is static and does not receive it.
                testapplicationobj.ClearTestItem_TestResult_Dictionary();

                intRet = Testapplication_NSFT.SamsungRfObjectCreate_TEST(parameters) ; 

            }
            catch (Exception exc)
            {
                Moto.Log.Debug(TAG, " Exception found " + exc.Message + Environment.NewLine + exc.StackTrace);
                intRet = -1; // Error
            }

            // Any non-zero code, including the -1 set in the catch, becomes Failed.
            return intRet == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }
}
