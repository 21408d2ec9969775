/*
 * Runs a non-signalling WCDMA receive test over paired uplink and downlink channel lists through a
 * Testapplication_NSFT instance, giving each channel up to three attempts. TestRun prepares the
 * test application, returns Skipped when it says the test should not run, records whether
 * calibration is active and then calls SetSpecialParameters. Subclasses override that method to
 * set the band, channel lists and parameter-file section. Each attempt refills the shared
 * parameters object and passes it to the receive test. A channel that fails all three attempts
 * makes the step Failed, while the remaining channels still run.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;

namespace BriveDor
{
    public class Sam_Rad_Wcdma_2100_Rx_Test : RfTest
    {
        /// <summary>
        /// Created by SetSpecialParameters; TestRun overwrites its flags and channels before every
        /// attempt.
        /// </summary>
        protected SamsungNonsignalingWcdmaRxParameters parameters;

        /// <summary>
        /// Two independent arrays here; index i pairs uplink entry i with downlink entry i.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected string TAG { get { return this.GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult final_results = StepResult.Passed;
            // Result of the latest attempt on the current channel. Every attempt sets it, so no
            // value carries over from the previous channel.
            StepResult run_results = StepResult.Passed;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            Testapplication_NSFT testapplication_nsft = new Testapplication_NSFT();
            testapplication_nsft.SetCalTable(this.rfCalTable);
            testapplication_nsft.SetDevice(device);
            testapplication_nsft.SetRfTest(this);
            testapplication_nsft.ClearTestItem_TestResult_Dictionary();

            if (!testapplication_nsft.IsTestShouldRun(this.TAG, device, cache))
            {
                return StepResult.Skipped;
            }
            if (testapplication_nsft.IsRunningCalibration(cache))
                testapplication_nsft.RunningCalibration = true;
            else testapplication_nsft.RunningCalibration = false;

            //Set parameters default value
            this.SetSpecialParameters(device, cache);

            // The downlink list sets the channel count. txTestChannels[i] is read outside the try,
            // so a shorter uplink list throws IndexOutOfRangeException out of TestRun.
            for (int i = 0; i < this.rxTestChannels.Length; i++)
            {
                // The attempt count is fixed at three here, unlike the CDMA tests, which read it
                // from a setting.
                for (int retry = 0; retry < 3; retry++)
                {
                    Log.Debug(TAG, "Start test for channel:" + rxTestChannels[i].ToString());
                    int exception = 0;
                    if (testapplication_nsft.RunningCalibration)
                    {
                        parameters.b_BER = true;
                        parameters.b_RSCP1 = false;
                        parameters.b_RSSI1 = false;
                        parameters.b_RSSI2 = false;
                        parameters.b_rssiloop = false;
                    }
                    else
                    {
                        parameters.b_BER = true;
                        // Normal runs add RSCP and RSSI measurements only on the middle channel of
                        // a three-channel list. With 10562, 10700, 10838 only 10700 gets them;
                        // lists of any other length never do.
                        if (rxTestChannels.Length == 3 && i == 1)
                        {
                            parameters.b_RSCP1 = true;
                            parameters.b_RSSI1 = true;
                            parameters.b_RSSI2 = true;
                            parameters.b_rssiloop = true;
                        }
                        else
                        {
                            parameters.b_RSCP1 = false;
                            parameters.b_RSSI1 = false;
                            parameters.b_RSSI2 = false;
                            parameters.b_rssiloop = false;
                        }
                    }
                    parameters.TxChannel = (ushort)txTestChannels[i];
                    // Channel and RxChannel both carry the downlink number, one as ushort and one
                    // as int.
                    parameters.Channel = (ushort)rxTestChannels[i];
                    parameters.RxChannel = (int)rxTestChannels[i];

                    //please use object initializer to initialize test spec, otherwise parameter will not be configurables in technician run.
                    TestSpec statusSpec = new TestSpec()
                    {
                        Measurements = { }
                    };
                    statusSpec.AddLimits(0, 0);
                    parameters.StatusSpec = statusSpec;
                    parameters.TestName = TAG;
                    try
                    {
                        //Execute actual test
                        exception = testapplication_nsft.SamsungNonsignalingWcdmaRx_TEST(parameters);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                        // Setting -1 sends a thrown exception through the same failure path as a
                        // non-zero return code.
                        exception = -1;
                    }
                    if (exception != 0)
                        run_results = StepResult.Failed;
                    else
                    {
                        run_results = StepResult.Passed;
                        break; //test one time is enough
                    }
                }//end in retry
                // Reaching here with Failed means all three attempts returned non-zero or threw.
                if (run_results != StepResult.Passed)
                    final_results = StepResult.Failed;
            }  //end for
            // Passed when every channel passed within three attempts, and also when the downlink
            // list is empty.
            return final_results;
        }

        //Setting special parameters for this test here
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out this.txTestChannels);
                // If either read throws, the catch replaces both lists, including one that was
                // already read.
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out this.rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 9612, 9750, 9888 };
                // The default uplink and downlink lists have equal length, as the paired indexing
                // in TestRun needs.
                this.rxTestChannels = new int[] { 10562, 10700, 10838 };
            }

            // A new object per call, so nothing set on a previous run's parameters remains.
            parameters = new SamsungNonsignalingWcdmaRxParameters();
            parameters.Band = RfBand.WCDMA_BC1;

            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Writes TxCh_0 upward and then RxCh_0 upward under HSPA_BAND1_TEST_PARAM. The two
                // loops run separately, so each list is written by its own length.
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "TxCh_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "hspa_final_param.txt"));
            }
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "RxCh_" + i, rxTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "hspa_final_param.txt"));
            }
        }//end method SetSpecialParameters
    }
}
