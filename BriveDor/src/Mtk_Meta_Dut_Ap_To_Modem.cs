/*
 * A test step that builds a Testapplication_NSFT helper, wires in the cal table, the device and
 * this step, then runs the AP-to-modem mode command with a status spec limited to 0..0. A non-zero
 * return or any exception marks the step Failed. Exceptions are only logged at debug level, not
 * rethrown.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class Mtk_Meta_Dut_Ap_To_Modem : RfTest
    {
        protected Testapplication_NSFT nsft;

        /// <summary>
        /// The tag is the runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        protected string TAG
        {
            get { return (GetType().FullName); }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult retValue = StepResult.Passed;
            int retString = 0;
            // The unit track id is set to the device serial before the helper is created.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);        

            MtkMetaDutAPToModemModeParameters param = new MtkMetaDutAPToModemModeParameters();
            param.TestName = TAG;

            TestSpec tSpec = new TestSpec();
            tSpec.AddLimits(0, 0);
            param.StatusSpec = tSpec;


            try
            {
                retString = nsft.MtkMetaDutAPToModemMode_TEST(param);
            }
            catch (Exception e)
            {
                // Any exception is turned into the same -1 result as a non-zero return, so both
                // failures end as StepResult.Failed.
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                retString = -1;
            }

            if (retString != 0)
            {
                retValue = StepResult.Failed;
            }

            return retValue;
        }
    }
}
