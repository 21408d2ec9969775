/*
 * Sends one fixed RF config file name and the parameter folder name "PARAM" to
 * MtkMetaRfCfgPrepare_TEST. The call goes through a new Testapplication_NSFT bound to the cal
 * table, the device and this test, after the device serial is recorded as the unit track id. The
 * parameters also carry the test name, a status spec with both limits at 0.0, zero retry counts
 * and the step cache. A zero return passes the step; anything else, or an exception, fails it.
 */
using System;
using System.Windows.Forms;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using testapplication;
namespace BriveDor
{
    public class Mtk_Meta_Rf_Cfg_Files_Prepare : RfTest
    {
        protected Testapplication_NSFT nsft;
        protected String TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            int returnCode;

            Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);
            nsft.SetRfTest(this);
        
            MtkMetaRfCfgPrepareParameters parameters = new MtkMetaRfCfgPrepareParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;
               
            parameters.Mtk_Cfg_File = new string[] { "MTK_RF_CFG_FILE.cfg" };
            parameters.Mtk_Param_Path = "PARAM";
            parameters.NsftRetryCnt = 0;
            parameters.CalRetryCnt = 0;
            parameters.Cache = cache;

            try
            {             
                returnCode = nsft.MtkMetaRfCfgPrepare_TEST(parameters);                                
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " +  e.Message + System.Environment.NewLine + e.StackTrace);
                // The exception text and stack trace go only to the debug log. The -1 makes the
                // check below fail the step.
                returnCode = -1;
            }

            if (returnCode != 0)
            {
                 result = StepResult.Failed;
            }

            return result;
        }
    }
}
