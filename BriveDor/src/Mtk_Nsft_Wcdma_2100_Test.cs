/*
 * Runs the WCDMA non-signalling test MtkMetaShareLibInternal_WCDMA_NSFT_TEST for one device as a
 * test step. It records the device serial number in the static unit track id and builds a new
 * Testapplication_NSFT bound to the cal table, device and step. It then sends parameters holding
 * the test name, a zero-limit status spec, band WCDMA_BC1 and a fixed downlink channel. A return
 * code of 0 passes the step. A nonzero code, or an exception logged and mapped to -1, fails it.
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
    /// Runs the WCDMA non-signalling check on Band 1 at one fixed downlink channel.
    /// </summary>
    public class Mtk_Nsft_Wcdma_2100_Test : RfTest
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
         
            MtkMetaShareLibInternal_WCDMA_NSFTParameters parameters = new MtkMetaShareLibInternal_WCDMA_NSFTParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;

            parameters.Band = RfBand.WCDMA_BC1;
            // The channel is a fixed integer with no station setting to override it, so changing
            // the tested channel means editing this value.
            parameters.DownlinkChannel = 10700;

            try
            {
                returnCode = nsft.MtkMetaShareLibInternal_WCDMA_NSFT_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                returnCode = -1;
            }

            if (returnCode != 0)
            {
                // Only the return code decides the result; this step checks no measured values
                // itself.
                result = StepResult.Failed;
            }

            return result;
        }
    }
}
