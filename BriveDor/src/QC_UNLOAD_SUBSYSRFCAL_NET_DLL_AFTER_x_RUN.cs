/*
 * Runs the Qualcomm RF calibration DLL unload test as a step, passing how many runs to allow
 * before the unload. A result of 0 is a pass; any other value, or an exception, is a fail.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    public class QC_UNLOAD_SUBSYSRFCAL_NET_DLL_AFTER_x_RUN : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int aProductResult = 0;

            try
            {
                QualcommUnloadSubSysRFCal_NETParameters tParams = new QualcommUnloadSubSysRFCal_NETParameters();
                // The run count comes from the device configuration and defaults to 1.
                tParams.NumberOfRunsBeforeUnloadDll = this.GetDefault(device, "NumberOfRunsBeforeUnloadDll", 1);
                
                TestSpec tStatusSpec = new TestSpec();
                // The status spec allows only 0, the same value the pass check below requires.
                tStatusSpec.AddLimits(0, 0);
                tParams.StatusSpec = tStatusSpec;
                tParams.TestName = TAG;

                aProductResult = Testapplication_NSFT.QualcommUnloadSubSysRFCal_NET_TEST(tParams);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                aProductResult = -1;
            }
            if (aProductResult == 0)
            { return StepResult.Passed; }
            else
            { return StepResult.Failed; }
        }
    }
}
