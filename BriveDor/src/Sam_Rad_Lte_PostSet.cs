/*
 * Runs the Samsung RF post-set step for the non-signalling LTE pattern and maps its integer return
 * code to a step result. A return of 0 passes, while any other value or any exception fails. A
 * negative IsTestShouldRun decision returns Skipped before the call is made.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;

namespace BriveDor
{
    public class Sam_Rad_Lte_PostSet : RfTest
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
            // Either the post-set call's return value or -1 from the catch replaces this initial 0
            // before it is mapped.
            int intRet = 0; //return value for the test

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
            testapplicationobj.ClearTestItem_TestResult_Dictionary();

            // Calibration mode is set before the skip check; unlike the pre-set step, this helper
            // is not given the cal table, device or test.
            if (testapplicationobj.IsRunningCalibration(cache) == true)
            {
                testapplicationobj.RunningCalibration = true;
            }
            else
            {
                testapplicationobj.RunningCalibration = false;
            }

            if (!testapplicationobj.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            try
            {
                //init the Rf object, do all the necessary steps by calling a C# package
                SamsungRfPostSetParameters parameters = new SamsungRfPostSetParameters()
                {

                    rfPattern = SMTM_SHARP_DEMO.Pattern.NONSIG,
                    Signal = SMTM_SHARP_DEMO.RAT.LTE,
                };

                TestSpec limit = new TestSpec();
                // Both status limits are set to zero for the post-set call.
                limit.AddLimits(0, 0);
                parameters.StatusSpec = limit;

                parameters.TestName = TAG;

                // Only an exact 0 from this static call counts as a pass below.
                intRet = Testapplication_NSFT.SamsungRfPostSet_TEST(parameters);
            }
            catch (Exception exc)
            {
                Moto.Log.Debug(TAG, " Exception found " + exc.Message + Environment.NewLine + exc.StackTrace);
                intRet = -1; // Error
            }

            // Any non-zero code, including the -1 from the catch, becomes Failed.
            return intRet == 0 ? StepResult.Passed : StepResult.Failed;
        }

    }
}
