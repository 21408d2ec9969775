/*
 * Calls MtkMeta_WCDMA_UBin_Setup_TEST once, with InitOrDeinit set to No and a 5000 ms timeout. The
 * call goes through a new Testapplication_NSFT bound to the cal table, the device and this test,
 * after the device serial is recorded as the unit track id. A zero return passes the step; a
 * nonzero return or an exception fails it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using testapplication;
namespace BriveDor
{
    public class Mtk_Meta_Wcdma_UBin_Setup_DeInit : RfTest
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
            
            MtkMeta_WCDMA_UBin_SetupParameters parameters = new MtkMeta_WCDMA_UBin_SetupParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;
          
            // InitOrDeinit and Timeout are the only options set here. Every other parameter
            // property keeps the value its constructor gives it.
            parameters.InitOrDeinit = YesNoParameter.No;
            parameters.Timeout = 5000; // Default 5000 ms      

            try
            {
                returnCode = nsft.MtkMeta_WCDMA_UBin_Setup_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                // -1 marks the exception, so the nonzero check below fails the step.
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
