/*
 * Runs a non-signaling LTE transmit test over a list of uplink channels for one band, with a base
 * class for band 1 and subclasses for bands 3, 4 and 5 that only replace the channel setup.
 * TestRun wires a Testapplication_NSFT helper to this test, the device and the calibration table,
 * and returns Skipped when the helper declines the test. It then calls SetSpecialParameters to
 * load the channels, create the parameters object and write frequencies into lte_final_param.txt.
 * ReloadTestParameters follows, and each transmit channel is measured once, with any nonzero code
 * or exception failing the step. UpdateTestBandsInfoInParamFile keeps a band list and a band count
 * in the LTE_COMMON section.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using System;
using System.Linq;
using System.Text;
using Calc;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic;
using testapplication;
using System.Runtime.InteropServices;
using BriveDor;
using SMTM_SHARP_DEMO;
using Conversion = Pritatro.DraleBex.Conversions.Conversion;
using Log = Moto.Log;



namespace BriveDor
 {
    /// <summary>
    /// Band 1 transmit variant and base class; subclasses override only SetSpecialParameters, so
    /// TestRun and UpdateTestBandsInfoInParamFile are shared by every band.
    /// </summary>
    public class Sam_Rad_Lte_Bc01_Tx_Test : RfTest
    {
        /// <summary>
        /// Shared across channels within a run and replaced on each run by SetSpecialParameters;
        /// TestRun resets its flags and channel fields on every iteration.
        /// </summary>
        protected SamsungNonsignalingLteTxParameters parameters;
        protected int[] txTestChannels;
        /// <summary>
        /// Filled and written to the parameter file as RXFreq entries, but the TestRun loop
        /// iterates only over txTestChannels.
        /// </summary>
        protected int[] rxTestChannels;

        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Same outcome rules as the receive test: Skipped if the test is declined, Failed if any
        /// channel returns nonzero or throws, and otherwise Passed, including when there are no
        /// transmit channels.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            Testapplication_NSFT _NSFT_test = new Testapplication_NSFT();
            _NSFT_test.SetCalTable(this.rfCalTable);
            _NSFT_test.SetDevice(device);
            _NSFT_test.SetRfTest(this);
            _NSFT_test.ClearTestItem_TestResult_Dictionary();
            // Sets the static unit tracking id from the device serial number before the run check.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            if (!_NSFT_test.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            if (_NSFT_test.IsRunningCalibration(cache))
            {
                _NSFT_test.RunningCalibration = true;
            }
            else
            {
                _NSFT_test.RunningCalibration = false;
            }

            // Must precede both ReloadTestParameters and the loop, because it creates parameters
            // and fills the channel arrays.
            SetSpecialParameters(device, cache);
            // Runs after SetSpecialParameters, so the reload happens once this band's TXFreq and
            // RXFreq entries have been written.
            _NSFT_test.ReloadTestParameters(TAG, RAT.LTE, Pattern.NONSIG);
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                Log.Debug(TAG,"Start test for channel:"+txTestChannels[i].ToString());
                int m_result = 0;
                // In calibration mode only b_maxpower stays enabled; in normal mode every
                // measurement flag is enabled.
                if (_NSFT_test.RunningCalibration)
                {
                    parameters.b_ACLR = false;
                    parameters.b_EVM = false;
                    parameters.b_FreqErr = false;
                    parameters.b_IQ = false;
                    parameters.b_loopPower = false;
                    parameters.b_MagErr = false;
                    parameters.b_maxpower = true;
                    parameters.b_PhaseErr = false;
                    parameters.b_SEM = false;
                    parameters.b_SpectrumFlatness = false;
                    parameters.b_SpecturmEmission = false;
                }
                else
                {
                    parameters.b_ACLR = true;
                    parameters.b_EVM = true;
                    parameters.b_FreqErr = true;
                    parameters.b_IQ = true;
                    parameters.b_loopPower = true;
                    parameters.b_MagErr = true;
                    parameters.b_maxpower = true;
                    parameters.b_PhaseErr = true;
                    parameters.b_SEM = true;
                    parameters.b_SpectrumFlatness = true;
                    parameters.b_SpecturmEmission = true;
                }
                parameters.TxChannel = txTestChannels[i];
                string tmp_strAssignedPCS = string.Empty;
                // TxFrequence comes from the uplink channel in the LTE_FDD table, multiplied by
                // 1000 and truncated to int; a converted value of 1747.5 becomes 1747500.
                parameters.TxFrequence = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), parameters.TxChannel, RfDirection.Uplink, out tmp_strAssignedPCS));
                TestSpec mySpec_temp = new TestSpec();
                mySpec_temp.AddLimits(0, 0);
                parameters.StatusSpec = mySpec_temp;
                parameters.TestName = TAG;

                try
                {
                    // Called once per channel in both modes, unlike the receive test, which
                    // repeats the call during calibration.
                    m_result = _NSFT_test.SamsungNonsignalingLteTx_TEST(parameters);
                }
                catch(Exception ex)
                {
                    // An exception becomes code -1, so the channel fails and the loop moves on to
                    // the next channel.
                    Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                    m_result = -1;
                }

                // Failed is sticky: later passing channels do not restore Passed.
                if (m_result != 0)
                {
                    result = StepResult.Failed;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the band's short name to the comma-separated Cal_Band list in LTE_COMMON and
        /// increments Num_Cal_Band; it does nothing when the name is already listed. Both keys are
        /// read through 255-character buffers.
        /// </summary>
        protected void UpdateTestBandsInfoInParamFile(SamsungNonsignalingLteTxParameters parameters)
        {
            // Takes the token after the first underscore of the band name, so LTE_BC4 gives BC4; a
            // name without an underscore throws IndexOutOfRangeException.
            string _band = parameters.Band.ToString().Split('_')[1].Trim();
            StringBuilder teststr = new StringBuilder(255);
            Testapplication_NSFT.GetPrivateProfileString("LTE_COMMON", "Cal_Band", "", teststr, teststr.Capacity, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            // Matching is exact per comma-separated item, so BC1 is not found inside BC13.
            if (!teststr.ToString().Split(',').Contains(_band))
            {
                // With an empty Cal_Band the new value starts with a comma: an empty list plus BC1
                // gives ,BC1.
                string newband = teststr.ToString() + "," + _band;

                Testapplication_NSFT.WritePrivateProfileString("LTE_COMMON", "Cal_Band", newband, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));


                teststr = new StringBuilder(255);
                Testapplication_NSFT.GetPrivateProfileString("LTE_COMMON", "Num_Cal_Band", "", teststr, teststr.Capacity, Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));



                // Num_Cal_Band is parsed and incremented, so 2 becomes 3; an empty or non-numeric
                // value makes Convert.ToInt32 throw after Cal_Band has already been written.
                int BandNum = Convert.ToInt32(teststr.ToString()) + 1;
                Testapplication_NSFT.WritePrivateProfileString("LTE_COMMON", "Num_Cal_Band", BandNum.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
        /// <summary>
        /// Loads the band 1 channel lists, creates the transmit parameters object with band LTE_BC1
        /// and writes TXFreq and RXFreq entries into LTE_BAND1_TEST_PARAM, the same section and
        /// keys that the band 1 receive test writes.
        /// </summary>
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc01_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc01_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Fallback used when either lookup throws; both arrays are replaced together.
                txTestChannels = new int[] { 18050, 18550 };
                rxTestChannels = new int[] { 50, 550 };
            }
            parameters = new SamsungNonsignalingLteTxParameters();
            parameters.Band = RfBand.LTE_BC1;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                // Transmit entries are converted in the uplink direction and receive entries below
                // in the downlink direction, each scaled by 1000 and truncated.
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND1_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND1_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }
    /// <summary>
    /// Band 3 transmit variant, using the Lte_Bc03 keys, band LTE_BC3 and the LTE_BAND3_TEST_PARAM
    /// section.
    /// </summary>
    public class Sam_Rad_Lte_Bc03_Tx_Test : Sam_Rad_Lte_Bc01_Tx_Test
    {

        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc03_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc03_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 19200, 19949 };
                rxTestChannels = new int[] { 1200, 1949 };
            }
            parameters = new SamsungNonsignalingLteTxParameters();
            parameters.Band = RfBand.LTE_BC3;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND3_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND3_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }

    /// <summary>
    /// Band 4 transmit variant, using the Lte_Bc04 keys, band LTE_BC4 and the LTE_BAND4_TEST_PARAM
    /// section.
    /// </summary>
    public class Sam_Rad_Lte_Bc04_Tx_Test : Sam_Rad_Lte_Bc01_Tx_Test
    {

        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc04_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc04_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 19950, 20399 };
                rxTestChannels = new int[] { 1950, 2399 };
            }
            parameters = new SamsungNonsignalingLteTxParameters();
            parameters.Band = RfBand.LTE_BC4;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND4_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND4_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }

    /// <summary>
    /// Band 5 transmit variant, using the Lte_Bc05 keys, band LTE_BC5 and the LTE_BAND5_TEST_PARAM
    /// section.
    /// </summary>
    public class Sam_Rad_Lte_Bc05_Tx_Test : Sam_Rad_Lte_Bc01_Tx_Test
    {

        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc05_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc05_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 20400, 20649 };
                rxTestChannels = new int[] { 2400, 2649 };
            }
            parameters = new SamsungNonsignalingLteTxParameters();
            parameters.Band = RfBand.LTE_BC5;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND5_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND5_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }
 }
