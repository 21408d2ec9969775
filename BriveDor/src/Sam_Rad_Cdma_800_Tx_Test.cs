/*
 * Runs a non-signalling CDMA transmit test on each configured channel through a
 * Testapplication_NSFT instance kept in the nsft field, retrying each channel up to a configured
 * count. TestRun creates nsft and sets its calibration flag before calling SetSpecialParameters,
 * which needs that flag to choose the BER level it writes. ReloadTestParameters runs only after
 * the channel and level values are written. Calibration runs enable only loop power and maximum
 * power, while normal runs enable all nine flags the loop sets. UpdateTestBandsInfoInParamFile
 * keeps a comma-separated band list and its count in lte_final_param.txt.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BriveDor
{
    public class Sam_Rad_Cdma_800_Tx_Test : RfTest
    {
        /// <summary>
        /// Created by each SetSpecialParameters call; the channel loop overwrites its flags,
        /// channel and status spec before every channel.
        /// </summary>
        protected SamsungNonsignalingCdmaTxParameters parameters;

        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        protected string TAG { get { return this.GetType().FullName; } }
        /// <summary>
        /// Shared with SetSpecialParameters and subclasses; replaced with a new instance at the
        /// start of each TestRun.
        /// </summary>
        protected Testapplication_NSFT nsft;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult final_results = StepResult.Passed;

            testapplication.Testapplication.UnitTrackId = device.SerialNumber;
            nsft = new Testapplication_NSFT();
            nsft.SetCalTable(this.rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);
            nsft.ClearTestItem_TestResult_Dictionary();            

            if (!nsft.IsTestShouldRun(this.TAG, device, cache)) return StepResult.Skipped;
            // Must be set before SetSpecialParameters, which reads nsft.RunningCalibration to pick
            // the BER level key.
            if (nsft.IsRunningCalibration(cache))
                nsft.RunningCalibration = true;
            else nsft.RunningCalibration = false;

            SetSpecialParameters(device, cache);
            // Comes after SetSpecialParameters, so the channels and BER level are already written
            // when parameters are reloaded for this test name.
            nsft.ReloadTestParameters(this.TAG, SMTM_SHARP_DEMO.RAT.CDMA, SMTM_SHARP_DEMO.Pattern.NONSIG);
            // Default 2 attempts per channel; 0 or less runs no attempt and leaves the step
            // Passed.
            int retry = GetDefault(device, "Samsung_Cdma_Retry_Times", 2);
            for (int i = 0; i < this.txTestChannels.Length; i++)
            {
               Log.Debug(TAG, "Start test for channel:" + this.txTestChannels[i].ToString());
                int exception = 0;
                // Calibration keeps only loop power and maximum power. b_maxpowercurrent is set by
                // neither branch.
                if (nsft.RunningCalibration)
                {
                    parameters.b_evm = false;
                    parameters.b_FreqErr = false;
                    parameters.b_looppower = true;
                    parameters.b_maxpower = true;
                    parameters.b_minpower = false;
                    parameters.b_rho = false;
                    parameters.b_Splatter = false;
                    parameters.b_SpuriousEmmision = false;
                    parameters.b_TimingErr = false;
                }
                else
                {
                    parameters.b_evm = true;
                    parameters.b_FreqErr = true;
                    parameters.b_looppower = true;
                    parameters.b_maxpower = true;
                    parameters.b_minpower = true;
                    parameters.b_rho = true;
                    parameters.b_Splatter = true;
                    parameters.b_SpuriousEmmision = true;
                    parameters.b_TimingErr = true;
                }
                // Only TxChannel is set for the transmit test; the ushort cast keeps the low 16
                // bits of the channel number.
                parameters.TxChannel = (ushort)txTestChannels[i];

                //please use object initializer to initialize test spec, otherwise parameter will not be configurables in technician run.
                TestSpec statusSpec = new TestSpec()
                {
                    Measurements = { }
                };
                statusSpec.AddLimits(0, 0);
                parameters.StatusSpec = statusSpec;
                parameters.TestName = TAG; //TAG is TestCaseName
                // As in the receiver test, only a channel whose last attempt also fails fails the
                // step.
                for (int j = 0; j < retry; j++)
                {
                    try
                    {
                        //Execute actual test
                        exception = nsft.SamsungNonsignalingCdmaTx_TEST(parameters);
                    }

                    catch (Exception ex)
                    {
                        Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                        // Setting -1 sends a thrown exception through the same retry check as a
                        // non-zero return.
                        exception = -1;
                    }
                    // Example with retry 3: codes 5, 5, 0 pass on the third attempt, while 5, 5, 5
                    // set Failed at j 2.
                    if (exception == 0)
                        break;
                    if (j == retry - 1)
                        final_results = StepResult.Failed;
                } //end for: CDMA system lock retry loop 
            } //end for: channel loop 
            // Failed if at least one channel failed all its attempts; every channel is still
            // tried.
            return final_results;
        }

        /// <summary>
        /// Adds this parameter object's band suffix to CDMA_COMMON/Test_Band in lte_final_param.txt
        /// and increments Num_Test_Band. It does nothing when the band is already listed.
        /// </summary>
        protected void UpdateTestBandsInfoInParamFile(SamsungNonsignalingCdmaTxParameters parameters)
        {
            // Takes the text after the first underscore of the enum name: CELLULAR_BC0 gives BC0.
            // A name without an underscore throws IndexOutOfRangeException.
            string bandname = parameters.Band.ToString().Split('_')[1].Trim();
            StringBuilder tmp = new StringBuilder(255);
            // Reads the current list into a 255-character buffer, with an empty string as the
            // default.
            Testapplication_NSFT.GetPrivateProfileString("CDMA_COMMON", "Test_Band", "", tmp, tmp.Capacity, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            // Compares whole comma-separated entries, so BC0 is not matched inside BC01.
            if (!tmp.ToString().Split(',').Contains(bandname))
            {
                // Example: BC1 becomes BC1,BC0, and an empty list becomes ,BC0.
                string testBands = tmp.ToString() + "," + bandname;
                Testapplication_NSFT.WritePrivateProfileString("CDMA_COMMON", "Test_Band", testBands, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
                tmp = new StringBuilder(255);
                Testapplication_NSFT.GetPrivateProfileString("CDMA_COMMON", "Num_Test_Band", "", tmp, tmp.Capacity, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
                // Example: 1 becomes 2. An empty or non-numeric count makes Convert.ToInt32 throw
                // FormatException after Test_Band has already been rewritten.
                int bandCount = Convert.ToInt32(tmp.ToString()) + 1;
                Testapplication_NSFT.WritePrivateProfileString("CDMA_COMMON", "Num_Test_Band", bandCount.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }

        //Setting special parameters for this test here
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            //uplink/downlink setting
            
            try
            {
                // On any exception the catch below falls back to channels 25, 358 and 722.
                GetDefault(device, "CDMA_800_TestChannels", out this.txTestChannels);
                // rxTestChannels becomes the same array object, not a copy.
                this.rxTestChannels = this.txTestChannels;
            }
            catch (Exception)
            {
                Log.Error(this.TAG, "Test Channel may not set in Model Info File, build default test channels...");
                this.txTestChannels = new int[] { 25, 358, 722 };
                this.rxTestChannels = this.txTestChannels;
            }

            parameters = new SamsungNonsignalingCdmaTxParameters();
            parameters.Band = RfBand.CELLULAR_BC0; 

            //WriteParam test channel
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND0_TEST_PARAM", "TestChannel_" + i, txTestChannels[i].ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }

            // Relies on TestRun having assigned nsft first; with nsft null this throws
            // NullReferenceException.
            if (nsft.RunningCalibration)
            {               
                // Calibration uses Sm_Cdma_RxCal_DL_Level with -80.0 as the default, and normal
                // runs use CDMA_800_DownlinkPowerForBerMeasurements with -100.0. Both write
                // BER_Level under CDMA_BAND0_TEST_PARAM.
                double pwr = GetDefault(device, "Sm_Cdma_RxCal_DL_Level", "-80.0");
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND0_TEST_PARAM", "BER_Level", pwr.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
            else
            {
                double pwr = GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0");
                Testapplication_NSFT.WritePrivateProfileString("CDMA_BAND0_TEST_PARAM", "BER_Level", pwr.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "cdma_final_param.txt"));
            }
        } //end method SetSpecialParameters
    } //end class
}
