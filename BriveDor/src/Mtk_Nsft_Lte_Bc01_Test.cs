/*
 * Runs one LTE NSFT check through MtkMetaShareLibInternal_LTE_NSFT_TEST, for band LTE_BC1 at a
 * fixed downlink frequency value of 21400. It uses a new Testapplication_NSFT bound to the cal
 * table, the device and this test. Pass or fail comes only from the return code: zero passes, and
 * anything else or an exception fails.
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
    public class Mtk_Nsft_Lte_Bc01_Test : RfTest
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
         
            MtkMetaShareLibInternal_LTE_NSFTParameters parameters = new MtkMetaShareLibInternal_LTE_NSFTParameters();
            parameters.TestName = TAG;

            // 設定 TestSpec 物件
            TestSpec testSpec = new TestSpec();
            testSpec.AddLimits(0.0, 0.0);
            parameters.StatusSpec = testSpec;

            parameters.Band = RfBand.LTE_BC1;
            // Band and downlink frequency are hard-coded rather than read from station defaults,
            // so testing another channel means editing these two values.
            parameters.DownlinkFrequency = 21400;

            try
            {
                returnCode = nsft.MtkMetaShareLibInternal_LTE_NSFT_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + System.Environment.NewLine + e.StackTrace);
                // The exception details go to the debug log, and -1 makes the check below fail the
                // step.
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
