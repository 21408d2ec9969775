using System;
using System.Diagnostics;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.Parameters.Test;
using Moto;
using BriveDor;
using System.Reflection;
using testapplication;

namespace BriveDor
{
    [Serializable]
    public class QC_QIA_EXECUTE_5G_SELFCAL_XTT : RfTest
    {
        #region User Code - DO NOT EDIT ANYTHING BELOW THIS LINE.

        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = -1;

            try
            {
                Testapplication_NSFT ts = new Testapplication_NSFT();
                ts.SetCalTable(this.rfCalTable);
                ts.SetDevice(device);
                ts.SetRfTest(this);
                QualcommExecuteXttParameters myParameter = new QualcommExecuteXttParameters();
                myParameter.LogXmlResults = YesNoParameter.No;
                TestSpec mySpec = new TestSpec();
                mySpec.AddLimits(0.0, 0.0);
                myParameter.StatusSpec = mySpec;
                myParameter.TestName = this.TAG;

                result = ts.QualcommExecuteXtt_TEST(myParameter);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                result = -1;
            }
            finally
            {
                // Unload all the dynamically loaded dlls at the end of the very last task.
                if (GetDefault(device, this.TAG + "_UnloadSubsysCalDll_AfterTest", true))
                {
                    cleanupTasks["UNLOAD_SUBSYSRFCAL_NET_DLL"] = UNLOAD_SUBSYSRFCAL_NET_DLL;
                }
            }

            if (result == (int)TestAppErrorCode.NoError)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        private static void UNLOAD_SUBSYSRFCAL_NET_DLL(ICache cache)
        {
            string MY_NAME = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                QualcommUnloadSubSysRFCal_NETParameters myParameter = new QualcommUnloadSubSysRFCal_NETParameters();
                myParameter.NumberOfRunsBeforeUnloadDll = 1;
                TestSpec mySpec = new TestSpec();
                mySpec.AddLimits(0.0, 0.0);
                myParameter.StatusSpec = mySpec;
                myParameter.TestName = MY_NAME;

                Testapplication_NSFT.QualcommUnloadSubSysRFCal_NET_TEST(myParameter);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(MY_NAME, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
