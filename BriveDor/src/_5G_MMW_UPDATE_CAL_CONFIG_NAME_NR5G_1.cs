/*
 * Sets the XTT parameter "Calibration Configuration Name" of test NR5G_UTIL_SetCalConfig to the
 * string "NR5G". The step passes when the update call returns 0.
 */
using Log = Moto.Log;
using System;
using ZendaZa;
using System.Runtime;

namespace BriveDor
{   
    public class _5G_MMW_UPDATE_CAL_CONFIG_NAME_NR5G_1 : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int retVal = 0;
            try
            {
                QualcommUpdateXttParameterParameters parameters = new QualcommUpdateXttParameterParameters();
                // A plain string value with no limits attached.
                parameters.QcParameterContainsLimits = false;
                parameters.QcParameterName = "Calibration Configuration Name";
                parameters.QcParameterType = Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface.XttParameterTypes.String;
                parameters.QcParameterValue = "NR5G";
                parameters.QcTestName = "NR5G_UTIL_SetCalConfig";
                var statusSpec = new TestSpec();
                // Status limits of 0 to 0 accept only a zero status from the update.
                statusSpec.AddLimits(0, 0);
                parameters.StatusSpec = statusSpec;
                parameters.TestName = TAG;

                retVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(parameters);
            }
            catch (Exception ex)
            {
                // Any exception fails the step, and there is no retry.
                Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                retVal = -1;
            }
            if (retVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        
    }
    
}
