/*
 * Runs a non-signaling LTE receive test over a list of channels for one band, with a base class
 * for band 1 and subclasses for bands 3, 4, 5, 13 and 38 that only replace the channel setup.
 * TestRun builds a Testapplication_NSFT helper and wires it to this test, the device and the
 * calibration table. It returns Skipped if the helper says the test should not run. Otherwise it
 * calls the overridable SetSpecialParameters, which loads the channel arrays, creates the shared
 * parameters object and writes per-channel frequencies into lte_final_param.txt. It then loops
 * over the receive channels, running one measurement per channel and folding each return code into
 * the step result.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using System;
using Calc;
using System.IO;
using Microsoft.VisualBasic;
using Conversion = Pritatro.DraleBex.Conversions.Conversion;
using Log = Moto.Log;

namespace BriveDor
 {
    /// <summary>
    /// Band 1 variant and base for the other bands; subclasses inherit TestRun unchanged and differ
    /// only in SetSpecialParameters, so any change to the measurement loop here applies to every
    /// band.
    /// </summary>
    public class Sam_Rad_Lte_Bc01_Rx_Test : RfTest
    {
        /// <summary>
        /// One parameters object is reused for every channel in a run; SetSpecialParameters
        /// replaces it with a new instance on each TestRun, and the loop overwrites its flags and
        /// channel fields on every iteration so nothing from the previous channel carries over.
        /// </summary>
        protected SamsungNonsignalingLteRxParameters parameters;
        /// <summary>
        /// Uplink channel numbers, paired by index with rxTestChannels; TestRun reads
        /// txTestChannels[i] for each receive index, outside the try block, so this array needs at
        /// least as many entries as rxTestChannels.
        /// </summary>
        protected int[] txTestChannels;
        /// <summary>
        /// Downlink channel numbers; their count sets how many channels TestRun measures.
        /// </summary>
        protected int[] rxTestChannels;

        /// <summary>
        /// Full runtime type name, so a subclass such as the band 3 test reports its own name; it
        /// serves as the log tag, as the test name given to the helper and as the key passed to
        /// IsTestShouldRun.
        /// </summary>
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Returns Skipped when the helper declines the test. Otherwise it returns Passed unless at
        /// least one channel returns a nonzero code or throws, in which case it returns Failed. An
        /// empty receive channel list yields Passed without any measurement, and a failing channel
        /// does not stop the loop, so later channels still run.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            // Sets a static property from the device serial number, so it holds the serial of the
            // last device tested and is shared by every test instance.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            // A new helper is created on each run and is given the calibration table, the device
            // and this test before any query is made on it; ClearTestItem_TestResult_Dictionary
            // empties its result store before any channel is measured.
            Testapplication_NSFT _NSFT_test = new Testapplication_NSFT();
            _NSFT_test.SetCalTable(this.rfCalTable);
            _NSFT_test.SetDevice(device);
            _NSFT_test.SetRfTest(this);
            _NSFT_test.ClearTestItem_TestResult_Dictionary();

            if (!_NSFT_test.IsTestShouldRun(TAG, device, cache))
            {
                return StepResult.Skipped;
            }

            // The helper's RunningCalibration flag is set from the cache and later decides both
            // which measurements are enabled and whether each channel is measured twice.
            if (_NSFT_test.IsRunningCalibration(cache))
            {
                _NSFT_test.RunningCalibration = true;
            }
            else
            {
                _NSFT_test.RunningCalibration = false;
            }
          
            // Must run before the loop, because it fills txTestChannels and rxTestChannels and
            // creates parameters, which the loop dereferences.
            SetSpecialParameters(device, cache);

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                Log.Debug(TAG, "Start test for channel:" + rxTestChannels[i].ToString());
                int m_result = 0;
                // In calibration mode only b_looprssi stays enabled; every other flag, including
                // all numbered variants, is cleared.
                if (_NSFT_test.RunningCalibration)
                {
                    parameters.b_CINR = false;
                    parameters.b_CINR2 = false;
                    parameters.b_CINR3 = false;
                    parameters.b_CINR4 = false;
                    parameters.b_CINR5 = false;
                    parameters.b_CINR6 = false;
                    parameters.b_Fer = false;
                    parameters.b_Fer2 = false;
                    parameters.b_Fer3 = false;
                    parameters.b_Fer4 = false;
                    parameters.b_Fer5 = false;
                    parameters.b_Fer6 = false;
                    parameters.b_looprssi = true;
                    parameters.b_RSRP = false;
                    parameters.b_RSRP2 = false;
                    parameters.b_RSRP3 = false;
                    parameters.b_RSRP4 = false;
                    parameters.b_RSRP5 = false;
                    parameters.b_RSRP6 = false;
                    parameters.b_RSRQ = false;
                    parameters.b_RSRQ2 = false;
                    parameters.b_RSSI = false;
                    parameters.b_RSSI2 = false;
                }
                else
                {
                    // In normal mode b_CINR, b_Fer, b_looprssi, b_RSRP, b_RSRQ and b_RSSI are
                    // enabled, and their numbered variants such as b_CINR2 to b_CINR6 are
                    // disabled.
                    parameters.b_CINR = true;
                    parameters.b_CINR2 = false;
                    parameters.b_CINR3 = false;
                    parameters.b_CINR4 = false;
                    parameters.b_CINR5 = false;
                    parameters.b_CINR6 = false;
                    parameters.b_Fer = true;
                    parameters.b_Fer2 = false;
                    parameters.b_Fer3 = false;
                    parameters.b_Fer4 = false;
                    parameters.b_Fer5 = false;
                    parameters.b_Fer6 = false;
                    parameters.b_looprssi = true;
                    parameters.b_RSRP = true;
                    parameters.b_RSRP2 = false;
                    parameters.b_RSRP3 = false;
                    parameters.b_RSRP4 = false;
                    parameters.b_RSRP5 = false;
                    parameters.b_RSRP6 = false;
                    parameters.b_RSRQ = true;
                    parameters.b_RSRQ2 = false;
                    parameters.b_RSSI = true;
                    parameters.b_RSSI2 = false;
                }
                // Both channels come from the same index i, so the i-th receive channel is always
                // measured together with the i-th transmit channel.
                parameters.RxChannel = rxTestChannels[i];
                parameters.TxChannel = txTestChannels[i];
                string tmp_strAssignedPCS = string.Empty;
                // RxFrequence is derived from the paired uplink channel, converted with the
                // LTE_FDD table and RfDirection.Uplink, then scaled by 1000 and truncated to int;
                // for example, a converted value of 1920.5 becomes 1920500.
                parameters.RxFrequence = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), parameters.TxChannel, RfDirection.Uplink, out tmp_strAssignedPCS));
                TestSpec mySpec_temp = new TestSpec();
                // A fresh spec with both limits set to 0 is built for each channel and attached as
                // StatusSpec before the measurement call.
                mySpec_temp.AddLimits(0, 0);
                parameters.StatusSpec = mySpec_temp;
                parameters.TestName = TAG;

                try
                {
                    // A return of 0 counts as a pass for this channel; any other value marks the
                    // step Failed.
                    m_result = _NSFT_test.SamsungNonsignalingLteRx_TEST(parameters);
                    if (_NSFT_test.RunningCalibration)
                    {
                        // In calibration mode the measurement runs a second time with the same
                        // parameters, and only the second return code is kept.
                        m_result = _NSFT_test.SamsungNonsignalingLteRx_TEST(parameters);
                    }
                }
                catch(Exception ex)
                {
                    // An exception from either call is logged with its stack trace and turned into
                    // code -1, so the channel fails without ending the loop.
                    Log.Debug(TAG," Exception found " + ex.Message + Environment.NewLine +ex.StackTrace);
                    m_result = -1;
                }

                // result only moves from Passed to Failed, never back, so a later passing channel
                // cannot clear an earlier failure.
                if (m_result != 0)
                {
                    result = StepResult.Failed;
                }
            }


            return result;
        }

        /// <summary>
        /// Loads the band's channel lists, creates a new parameters object for the band and writes
        /// each channel's frequency into the LTE_BAND1_TEST_PARAM section of lte_final_param.txt;
        /// subclasses override it with their own keys, defaults, band and section.
        /// </summary>
        protected virtual void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                // If either lookup throws, the catch replaces both arrays, so an uplink list read
                // successfully is discarded when the downlink lookup fails.
                GetDefault(device, "Lte_Bc01_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc01_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Fallback channels, two per direction, paired by index for TestRun.
                txTestChannels = new int[] { 18050, 18550 };
                rxTestChannels = new int[] { 50, 550 };
            }
            // Band must be set before the frequency loops below, because they pass parameters.Band
            // to the conversion.
            parameters = new SamsungNonsignalingLteRxParameters();
            parameters.Band = RfBand.LTE_BC1;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                // Keys are TXFreq0 followed by the index, giving TXFreq00 and TXFreq01 for two
                // channels; an eleventh channel would write TXFreq010. Each value is the uplink
                // frequency scaled by 1000 and truncated, in the same way TestRun derives its
                // frequency.
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND1_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                // Receive entries convert each downlink channel with RfDirection.Downlink and are
                // stored under RXFreq00, RXFreq01 and so on.
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND1_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }
    /// <summary>
    /// Band 3 variant, using the same run loop with the Lte_Bc03 channel keys, band LTE_BC3 and the
    /// LTE_BAND3_TEST_PARAM section.
    /// </summary>
    public class Sam_Rad_Lte_Bc03_Rx_Test : Sam_Rad_Lte_Bc01_Rx_Test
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
                // Fallback channel pairs, used when either configured list cannot be read.
                txTestChannels = new int[] { 19200, 19949 };
                rxTestChannels = new int[] { 1200, 1949 };
            }
            parameters = new SamsungNonsignalingLteRxParameters();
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
    /// Band 4 variant, using the Lte_Bc04 channel keys, band LTE_BC4 and the LTE_BAND4_TEST_PARAM
    /// section, with the inherited run loop.
    /// </summary>
    public class Sam_Rad_Lte_Bc04_Rx_Test : Sam_Rad_Lte_Bc01_Rx_Test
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
            parameters = new SamsungNonsignalingLteRxParameters();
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
    /// Band 5 variant, using the Lte_Bc05 channel keys, band LTE_BC5 and the LTE_BAND5_TEST_PARAM
    /// section, with the inherited run loop.
    /// </summary>
    public class Sam_Rad_Lte_Bc05_Rx_Test : Sam_Rad_Lte_Bc01_Rx_Test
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
            parameters = new SamsungNonsignalingLteRxParameters();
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
    /// <summary>
    /// Band 13 variant; its fallback lists hold a single channel pair, so only one channel is
    /// measured when the defaults apply.
    /// </summary>
    public class Sam_Rad_Lte_Bc13_Rx_Test : Sam_Rad_Lte_Bc01_Rx_Test
    {
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc13_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc13_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Only index 0 is written when these defaults apply, giving TXFreq00 and RXFreq00.
                txTestChannels = new int[] { 23230 };
                rxTestChannels = new int[] { 5230 };
            }
            parameters = new SamsungNonsignalingLteRxParameters();
            parameters.Band = RfBand.LTE_BC13;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND13_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_FDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND13_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }
    /// <summary>
    /// Band 38 variant; it converts channels with the LTE_TDD table when writing the parameter
    /// file, and its fallback uplink and downlink lists hold the same channel numbers.
    /// </summary>
    public class Sam_Rad_Lte_Bc38_Rx_Test : Sam_Rad_Lte_Bc01_Rx_Test
    {
        protected override void SetSpecialParameters(IDevice device, ICache cache)
        {
            try
            {
                GetDefault(device, "Lte_Bc38_Uplink_TestChannels", out txTestChannels);
                GetDefault(device, "Lte_Bc38_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 37750, 38249 };
                rxTestChannels = new int[] { 37750, 38249 };
            }
            parameters = new SamsungNonsignalingLteRxParameters();
            parameters.Band = RfBand.LTE_BC38;
            for (int i = 0; i < txTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                // This conversion uses SignalType.LTE_TDD, while the other bands in this file use
                // LTE_FDD.
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_TDD).ToString(), parameters.Band.ToString(), txTestChannels[i], RfDirection.Uplink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND38_TEST_PARAM", "TXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                string tmp_Unit = string.Empty;
                int freq = (int)(1000 * Conversion.ChannelToFrequency((SignalType.LTE_TDD).ToString(), parameters.Band.ToString(), rxTestChannels[i], RfDirection.Downlink, out tmp_Unit));
                Testapplication_NSFT.WritePrivateProfileString("LTE_BAND38_TEST_PARAM", "RXFreq0" + i, freq.ToString(), Path.Combine(Testapplication_NSFT.ParamFilepath, "lte_final_param.txt"));
            }
        }
    }
 }
