/*
 * Loads the model's RF default parameter file through the static SamsungRfParamManager_TEST call
 * and maps its return code to a step result, with 0 meaning Passed. The file name comes from the
 * use-case data in the step cache. A missing name, like any other exception, fails the step, and
 * there is no skip check.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;

namespace BriveDor
{
    public class Sam_Rad_Rf_Param_Manager : RfTest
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
                SamsungRfParamManagerParameters parameters = new SamsungRfParamManagerParameters();

                TestSpec limit = new TestSpec();
                limit.AddLimits(0, 0);
                parameters.StatusSpec = limit;

                // The file name is read from the UseCaseData stored under useCaseData in the
                // cache.
                string modelDefaultFilename = cache.Read<UseCaseData>("useCaseData").ModelRfDefaultFilename;
                if (String.IsNullOrEmpty(modelDefaultFilename))
                {
                    // The thrown exception is caught below, so a model without a configured file
                    // fails the step instead of aborting the run.
                    throw new Exception("RF default file is not configured for model:" + device.Model);
                }

                parameters.TestName = TAG;
                // No prompt to override the default is shown, and the parameters are loaded under
                // the name PARAM.
                parameters.promptToOverrideDefault = false;
                parameters.RfDefaultFileName = modelDefaultFilename;
                parameters.ParamName = "PARAM";

                parameters.TestName = TAG;

                // The track id is set only after the file name has been validated.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;

                Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
                testapplicationobj.ClearTestItem_TestResult_Dictionary();

                intRet = Testapplication_NSFT.SamsungRfParamManager_TEST(parameters);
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
