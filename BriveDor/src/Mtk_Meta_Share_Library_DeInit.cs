/*
 * Wraps one call to MtkMetaShareLibraryDeinit_TEST as a test step. It sets the static unit track
 * id from the device serial number. It then creates a fresh Testapplication_NSFT tied to the cal
 * table, device and step, and passes a parameter object that carries only the test name and a
 * zero-to-zero status spec. A return code of 0 gives Passed. Any other code gives Failed, and so
 * does an exception, which is logged and mapped to -1.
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
    /// Shuts down the chipset's shared library. It is meant to run after the NSFT and radiated
    /// steps that use the library.
    /// </summary>
    public class Mtk_Meta_Share_Library_DeInit : RfTest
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

            // UnitTrackId is static, so each run overwrites it, and it keeps the serial of the
            // last device handled.
            Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);
            nsft.SetRfTest(this);
         
            MtkMetaShareLibraryDeinitParameters parameters = new MtkMetaShareLibraryDeinitParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;

            try
            {
                returnCode = nsft.MtkMetaShareLibraryDeinit_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                // -1 is nonzero, so the check below reports the exception as a failed step.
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
