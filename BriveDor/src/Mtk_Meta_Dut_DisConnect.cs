/*
 * A test step that disconnects from the device over MTK META. It first reads whether to power the
 * device off from a per-device default, falling back to "No". A non-zero return or any exception
 * during the disconnect marks the step Failed.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class Mtk_Meta_Dut_DisConnect : RfTest
    {
        protected Testapplication_NSFT nsft;

        protected string TAG
        {
            get { return (GetType().FullName); }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult retValue = StepResult.Passed;
            int retString = 0;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);        

            MtkMetaDutDisconectParameters param = new MtkMetaDutDisconectParameters();
            param.TestName = TAG;

            TestSpec tSpec = new TestSpec();
            tSpec.AddLimits(0, 0);
            param.StatusSpec = tSpec;
            

            // Enum.Parse runs outside the try, so a default string that is not a YesNoParameter
            // name throws out of TestRun instead of failing the step.
            param.disconWithPowerOff = 
                    (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Mtk_DisConnect_Dut_And_PowerOff_Yes_No", "No"));
                                        
            try
            {
                retString = nsft.MtkMetaDutDisconect_TEST(param);
            }
            catch (Exception e)
            {
                // Exceptions from the disconnect are logged at debug level and turned into -1, so
                // they end as StepResult.Failed.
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
