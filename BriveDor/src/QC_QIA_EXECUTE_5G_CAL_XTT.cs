using System;
using System.Diagnostics;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.Parameters.Test;
using Moto;
using BriveDor;
using testapplication;

namespace BriveDor
{
    [Serializable]
    public class QC_QIA_EXECUTE_5G_CAL_XTT : RfTest
    {
        #region User Code - DO NOT EDIT ANYTHING BELOW THIS LINE.

        protected string TAG
    {
        get { return this.GetType().FullName; }
    }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;

            try
            {
                Testapplication_NSFT ts = new Testapplication_NSFT();
                ts.SetCalTable(this.rfCalTable);
                ts.SetDevice(device);
                ts.SetRfTest(this);
                QualcommExecuteXttParameters myParameter = new QualcommExecuteXttParameters();
                myParameter.LogXmlResults = YesNoParameter.Yes;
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


            if (result == (int)TestAppErrorCode.NoError)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        #endregion
    }
}
