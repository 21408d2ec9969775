/*
 * Runs the WCDMA pre-set step of the non-signalling RF sequence as a single test step. It prepares
 * a fresh helper instance and returns Skipped when the helper says the step should not run.
 * Otherwise it sends a pre-set parameter object with the HSPA signal type to the helper's static
 * pre-set entry point and maps the integer result to Passed or Failed.
 */
using System;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class Sam_Rad_Wcdma_PreSet : RfTest
    {
        /// <summary>
        /// The full type name is the log tag, the skip-check key and the test name passed in the
        /// parameters.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// This function will generate required parameters which will be sent to BriveDor.DLL by reading RF specification XML file.
        /// Use these parameters to call BriveDor.DLL's API to perform tests and save results.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int ret = (int)Enums.DoneResult.DONE_SUCCESS;

            #region Common Code
            // UnitTrackId is set on the type, so this step overwrites the value shared by every
            // step.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT NSFT = new Testapplication_NSFT();
            NSFT.ClearTestItem_TestResult_Dictionary();
            if (NSFT.IsRunningCalibration(cache))
                NSFT.RunningCalibration = true;
            else
                NSFT.RunningCalibration = false;

            // Everything up to here runs outside the try, so an exception from the setup or this
            // check is not turned into Failed.
            if (!NSFT.IsTestShouldRun(TAG, device, cache))
                return StepResult.Skipped;
            #endregion Common Code

            try
            {
                SamsungRfPreSetParameters srfpsParams = new SamsungRfPreSetParameters();
                srfpsParams.rfPattern = SMTM_SHARP_DEMO.Pattern.NONSIG;
                srfpsParams.Signal = SMTM_SHARP_DEMO.RAT.HSPA;
                TestSpec status = new TestSpec();
                status.AddLimits(0, 0);
                srfpsParams.StatusSpec = status;
                srfpsParams.TestName = TAG;
                ret = Testapplication_NSFT.SamsungRfPreSet_TEST(srfpsParams);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                ret = (int)Enums.DoneResult.DONE_EXCEPTION;
            }

            // Only DONE_SUCCESS passes; any other code, including DONE_EXCEPTION from the catch,
            // becomes Failed.
            if (ret == (int)Enums.DoneResult.DONE_SUCCESS)
                return StepResult.Passed;

            return StepResult.Failed;


        }
    }
}
