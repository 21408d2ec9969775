/*
 * Runs the QPST BLAN disconnect test as a step and maps its integer result to pass or fail.
 * Whether the QPST client is closed afterwards comes from the device configuration, default false.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    public class QC_Disconnect_BLAN_Software_Download : RfTest
    {

        protected string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int ReturnVal = 0;

            try
            {
                QualcommQpstDisconnectBlanParameters tParams = new QualcommQpstDisconnectBlanParameters();
                tParams.CloseQpstClientOnExit = GetDefault(device, "Close_QPST_Client_True_False", false);
                TestSpec tStatusSpec = new TestSpec();
                // The status spec allows only 0, the value the result check below also treats as a
                // pass.
                tStatusSpec.AddLimits(0, 0);
                tParams.StatusSpec = tStatusSpec;
                tParams.TestName = TAG;
                ReturnVal = Testapplication_NSFT.QualcommQpstDisconnectBlan_TEST(tParams);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                // Any non-zero value fails the step, so an exception reports the same as a failed
                // test result.
                ReturnVal = -1;
            }

            if (ReturnVal == 0)
            { return StepResult.Passed; }
            else
            { return StepResult.Failed; }
        }
    }
}
