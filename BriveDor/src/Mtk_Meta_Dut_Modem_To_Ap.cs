/*
 * Runs a single step through a new Testapplication_NSFT. The device serial becomes the unit track
 * id, and the nsft object is bound to the cal table, the device and this test. A parameter object
 * holding the test name and a status spec is then passed to MtkMetaDutModemToAP_TEST. A zero
 * return passes the step; any other return, or an exception, fails it.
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
    public class Mtk_Meta_Dut_Modem_To_Ap : RfTest
    {
        protected Testapplication_NSFT nsft;
        protected String TAG
        {
            get
            {
                // The full type name serves as both the log tag and the parameter test name.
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
         
            MtkMetaDutModemToAPParameters parameters = new MtkMetaDutModemToAPParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;           

            try
            {
                returnCode = nsft.MtkMetaDutModemToAP_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                // -1 stands for a thrown exception, so the nonzero check below fails the step.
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
