/*
 * Runs MtkMetaShareLibraryInit_TEST as one test step, with a parameter object that holds only the
 * test name and a status spec limited to 0. The step sets the static unit track id to the device
 * serial number. It then configures a new Testapplication_NSFT with the cal table, device and this
 * step before making the call. The step passes only when the call returns 0. A nonzero code fails
 * it, and so does a thrown exception, which is logged and replaced by -1.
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
    /// <summary>
    /// Starts the chipset's shared library before any step that calls the MTK meta tests.
    /// </summary>
    public class Mtk_Meta_Share_Library_Init : RfTest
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
            // This static value is shared, so it is set before the helper is built and the test is
            // called.
            Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);
            nsft.SetRfTest(this);
             
            MtkMetaShareLibraryInitParameters parameters = new MtkMetaShareLibraryInitParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;
         
            try
            {
                returnCode = nsft.MtkMetaShareLibraryInit_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                returnCode = -1;
            }

            if (returnCode != 0)
            {
                // The result starts as Passed and changes only here, so a return code of 0 is the
                // single way to pass.
                result = StepResult.Failed;
            }

            return result;
        }
    }
}
