/*
 * Runs non-signaling WCDMA band 1 transmitter measurements on a device, one pass per
 * uplink/downlink channel pair, through a Testapplication_NSFT instance. TestRun prepares that
 * instance and returns Skipped when the instance says the test should not run. Otherwise it calls
 * the overridable SetSpecialParameters, which loads the channel lists and writes settings under
 * HSPA_BAND1_TEST_PARAM in hspa_final_param.txt. It then reloads test parameters and measures each
 * channel with up to three attempts, and the step fails if any channel fails all three. The Power
 * subclass overrides SetSpecialParameters with a body identical to the base one.
 */
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using Moto;
using ZendaZa;
using System;

using testapplication;

namespace BriveDor
{
    public class Sam_Rad_Wcdma_2100_Tx_Base_Test : RfTest
    {
        /// <summary>
        /// Created by SetSpecialParameters and reused for every channel and attempt; TestRun only
        /// changes the measurement flags, channels, status spec and test name per pass.
        /// </summary>
        protected SamsungNonsignalingWcdmaTxParameters parameters;
        /// <summary>
        /// Uplink channels, indexed in step with rxTestChannels; TestRun reads rxTestChannels[i]
        /// for each index of this array, so the downlink list needs at least as many entries.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;

        /// <summary>
        /// Replaced with a new instance at the start of each TestRun, before SetSpecialParameters
        /// runs.
        /// </summary>
        protected Testapplication_NSFT nsft;
        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        // Do test
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // retStep becomes Failed once any channel fails and is never set back; retStepTemp
            // holds the outcome of the latest attempt on the current channel.
            ZendaZa.StepResult retStep = ZendaZa.StepResult.Passed;
            ZendaZa.StepResult retStepTemp = ZendaZa.StepResult.Passed;

            Testapplication.UnitTrackId = device.SerialNumber;

            nsft = new Testapplication_NSFT();

            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);

            nsft.SetRfTest(this);

            nsft.ClearTestItem_TestResult_Dictionary();

            // Skipped is returned before SetSpecialParameters, so nothing is read from device
            // defaults or written to the parameter file for a skipped test.
            if (!nsft.IsTestShouldRun(TAG, device, cache))
            {
                return ZendaZa.StepResult.Skipped;
            }

            // In calibration mode the loop below reduces the measurements to maximum power only.
            if (nsft.IsRunningCalibration(cache))
                nsft.RunningCalibration = true;
            else
                nsft.RunningCalibration = false;

            // Must precede the loop: it creates parameters and both channel arrays, which are
            // otherwise still null on the first run.
            SetSpecialParameters(device, cache);

            nsft.ReloadTestParameters(TAG, SMTM_SHARP_DEMO.RAT.HSPA, SMTM_SHARP_DEMO.Pattern.NONSIG);

            for (int i = 0; i < txTestChannels.Length; i++)
            {

                if (nsft.RunningCalibration)
                {
                    parameters.b_ACLR = false;
                    parameters.b_EVM = false;
                    parameters.b_FreqErr = false;
                    parameters.b_ILPC = false;
                    parameters.b_maxpower = true;
                    parameters.b_minpower = false;
                    parameters.b_OBW = false;
                    parameters.b_PCDE = false;
                    parameters.b_powerloop = false;
                    parameters.b_SEM = false;
                }
                else
                {
                    parameters.b_ACLR = true;
                    parameters.b_EVM = true;
                    parameters.b_FreqErr = true;
                    parameters.b_ILPC = true;
                    parameters.b_maxpower = true;
                    parameters.b_OBW = true;
                    parameters.b_PCDE = true;

                    // Power-loop measurement runs only on the middle entry when there are exactly
                    // three channels; with the defaults that is uplink 9750. Minimum power stays
                    // off in both branches.
                    if (txTestChannels.Length == 3 && i == 1) //middle channel
                    {
                        parameters.b_powerloop = true;
                        parameters.b_minpower = false;
                    }
                    else
                    {
                        parameters.b_powerloop = false;
                        parameters.b_minpower = false;
                    }

                    parameters.b_SEM = true;
                }
                // Up to three attempts per channel: the first attempt returning 0 breaks out, so a
                // channel fails only when all three return nonzero or throw.
                for (int j = 0; j < 3; j++)
                {
                    Log.Debug(TAG, "Start test for channel:" + txTestChannels[i].ToString());


                    Int32 ret = 0;

                    parameters.TxChannel = txTestChannels[i];
                    parameters.RxChannel = rxTestChannels[i];
                    // Channel takes the downlink channel narrowed to UInt16; default values such
                    // as 10562 fit in that range.
                    parameters.Channel = (UInt16)parameters.RxChannel;

                    //status response
                    TestSpec spec = new TestSpec();
                    // A fresh spec each attempt, with limits 0 to 0, so only a zero status passes.
                    spec.AddLimits(0, 0);
                    parameters.StatusSpec = spec;

                    parameters.TestName = TAG;

                    try
                    {
                        ret = nsft.SamsungNonsignalingWcdmaTx_TEST(parameters);

                    }
                    catch (Exception ex)
                    {
                        // An exception counts as a failed attempt rather than ending the step, so
                        // the retry loop goes on.
                        Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                        ret = -1;

                    }

                    if (ret != 0)//fail
                    {
                        retStepTemp = StepResult.Failed;
                    }
                    else
                    {
                        retStepTemp = StepResult.Passed;
                        break;
                    }

                }

                // A failing channel marks the step Failed, but the outer loop still measures all
                // remaining channels.
                if (retStepTemp != ZendaZa.StepResult.Passed)
                {
                    retStep = StepResult.Failed;
                }
            }

            return retStep;
        }

        /// <summary>
        /// Loads the channel lists from device defaults, builds a fresh parameter set for
        /// WCDMA_BC1, and writes channels, open-loop power count and BER level into
        /// hspa_final_param.txt through WritePrivateProfileString.
        /// </summary>
        protected virtual void SetSpecialParameters(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            try
            {
                // If either read throws, both arrays are replaced by the defaults below,
                // discarding a list the first call may already have read.
                this.GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out txTestChannels);
                this.GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Three default pairs; each downlink channel is 950 above its uplink partner, for
                // example 9612 with 10562 and 9888 with 10838.
                txTestChannels = new int[] { 9612, 9750, 9888 };
                rxTestChannels = new int[] { 10562, 10700, 10838 };

            }

            // A new parameter object per run, so flags and channels from an earlier run don't
            // carry over.
            parameters = new SamsungNonsignalingWcdmaTxParameters();

            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1;

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Keys are numbered from zero, so three channels write TxCh_0 to TxCh_2, and the
                // loop below writes RxCh_0 to RxCh_2.
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "TxCh_" + i, txTestChannels[i].ToString(),
                            System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));
            }
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "RxCh_" + i, rxTestChannels[i].ToString(),
                            System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));
            }

            string OPCount = String.Empty;
            // Falls back to "5" when the device has no value; the result is cast to int and turned
            // back into text for the file.
            OPCount = (int)this.GetDefault(device, "Sm_Wcdma_OpenLoopPower_Count", "5") + "";

            Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "OpenLoopPowerCount", OPCount,
                        System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));

            double BER = double.NaN;
            // Concatenating the enum uses its member name, so the key looked up is
            // WCDMA_BC1_DownlinkPowerForMeasurements, with "-106.7" as fallback; the value is
            // written as BER_Level.
            BER = (double)this.GetDefault(device, Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1 + "_DownlinkPowerForMeasurements", "-106.7");

            Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "BER_Level", BER + "",
                        System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));

        }
    }

    /// <summary>
    /// Overrides only SetSpecialParameters and repeats the base steps without calling the base
    /// method, so a change to either copy doesn't reach the other.
    /// </summary>
    public class Sam_Rad_Wcdma_2100_Tx_Power_Test : Sam_Rad_Wcdma_2100_Tx_Base_Test
    {
        /// <summary>
        /// Everything else, including the channel loop, flag choice and three-attempt retry, comes
        /// from the inherited TestRun.
        /// </summary>
        protected override void SetSpecialParameters(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {

            try
            {
                this.GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out txTestChannels);
                this.GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 9612, 9750, 9888 };
                rxTestChannels = new int[] { 10562, 10700, 10838 };

            }

            parameters = new SamsungNonsignalingWcdmaTxParameters();

            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1;

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "TxCh_" + i, txTestChannels[i].ToString(),
                            System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));
            }
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "RxCh_" + i, rxTestChannels[i].ToString(),
                            System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));
            }

            string OPCount = String.Empty;
            OPCount = (int)this.GetDefault(device, "Sm_Wcdma_OpenLoopPower_Count", "5") + "";

            Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "OpenLoopPowerCount", OPCount,
                        System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));

            double BER = double.NaN;
            BER = (double)this.GetDefault(device, Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1 + "_DownlinkPowerForMeasurements", "-106.7");


            Testapplication_NSFT.WritePrivateProfileString("HSPA_BAND1_TEST_PARAM", "BER_Level", BER + "",
                        System.IO.Path.Combine(Testapplication_NSFT.ParamFilepath, @"hspa_final_param.txt"));
        }

    }
}
