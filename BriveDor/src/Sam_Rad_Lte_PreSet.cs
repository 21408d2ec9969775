/*
 * Runs the Samsung RF pre-set step for the non-signalling LTE pattern and maps its integer return
 * code to a step result. The helper receives the cal table, device and this test before the
 * calibration flag and skip check are evaluated. A return of 0 passes, while any other value or an
 * exception fails.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;

namespace BriveDor
{
    public class Sam_Rad_Lte_PreSet : RfTest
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
            // Either the pre-set call's return value or -1 from the catch replaces this initial 0
            // before it is mapped.
            int intRet = 0; //return value for the test

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
            // The helper is wired to this test's cal table, device and RfTest before it is asked
            // about calibration or skipping.
            testapplicationobj.SetCalTable(rfCalTable);
            testapplicationobj.SetDevice(device);
            testapplicationobj.SetRfTest(this);
            testapplicationobj.ClearTestItem_TestResult_Dictionary();

            if (testapplicationobj.IsRunningCalibration(cache) == true)
            {
                testapplicationobj.RunningCalibration = true;
            }
            else
            {
                testapplicationobj.RunningCalibration = false;
            }

            // A skipped step returns before the pre-set parameters are built.
            if (!testapplicationobj.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            try
            {
                //init the Rf object, do all the necessary steps by calling a C# package
                SamsungRfPreSetParameters parameters = new SamsungRfPreSetParameters()
                {

                    rfPattern = SMTM_SHARP_DEMO.Pattern.NONSIG,
                    Signal = SMTM_SHARP_DEMO.RAT.LTE,
                };

                TestSpec limit = new TestSpec();
                // Both status limits are set to zero for the pre-set call.
                limit.AddLimits(0, 0);
                parameters.StatusSpec = limit;

                parameters.TestName = TAG;

                // Only an exact 0 from this static call counts as a pass below.
                intRet = Testapplication_NSFT.SamsungRfPreSet_TEST(parameters);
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
