/*
 * Measures the radiated NR received signal level on one receiver chain per class, on band n41 or
 * n78. Each reading is either checked against RSSI limits or, during calibration, turned into a
 * stored downlink path-loss factor for that chain. TestRun first calls the virtual
 * SetSpecialParameters, which sets rxTestChannels, the band, the chain and the downlink level. For
 * each channel it then rebuilds the parameters, runs QualcommRadiatedRxFtmRfVerify with the cached
 * test set as signal generator and passes SignalLevelReading to ProcessReadings. All eight classes
 * share this flow: the C1 to C3 and n78 classes derive from the n41 C0 class and override only
 * SetSpecialParameters.
 */
using ZendaZa;
using System;
using System.Collections.Generic;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using System.IO.Ports;
using PnPDeviceManagement;
using testapplication;
using QualcommCommands;
using static QualcommCommands.RecommendedRadioAllocation;
using System.Linq;

namespace BriveDor
{

    public class QC_NS_N41_RADIATED_RX_C0_QUALITY : RfTest
    {
        /// <summary>
        /// Recreated at the start of each TestRun and rewritten for each channel before that
        /// channel's verify run.
        /// </summary>
        private QualcommRadiatedRxFtmRfVerifyParameters parameters;
        /// <summary>
        /// Filled by SetSpecialParameters. If it is empty, no channel is measured and the step
        /// returns Passed.
        /// </summary>
        protected int[] rxTestChannels;

        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays Passed unless a channel returns another result or throws. A failed channel is
            // not reset by later channels that pass.
            StepResult result = StepResult.Passed;
            Testapplication_NSFT testapp = new Testapplication_NSFT();
            parameters = new QualcommRadiatedRxFtmRfVerifyParameters();

            SetSpecialParameters(parameters, device);

            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                StepResult tmpResult = default(StepResult);

                MeasureProcessing.MeasureProcessParameters temp;
                temp = default(MeasureProcessing.MeasureProcessParameters);
                // NaN limits leave the measurement process without bounds of its own, so the
                // verdict is decided in ProcessReadings.
                temp.HighLimit  = double.NaN;
                temp.LowLimit = double.NaN;
                // Unlike the TX step, this process also sets MaxReadingsAllowed, here to 100.
                temp.MaxReadingsAllowed = 100;
                temp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                temp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                temp.ProcessName = "SIGNAL_LEVEL";
                temp.ReadingsToMeetCriteria = 5;
                temp.Resolution = 0.1;
                temp.StabilityMaxDeltaAllowed = 0.5;
                temp.Timeout = 5;

                temp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                parameters.MeasureProcessRxSignal = temp;

                TestSpec tempSpec = new TestSpec();
                // Spans the whole double range, upper limit first, so this spec rejects no
                // reading. The real RSSI limits are applied in ProcessReadings.
                tempSpec.AddLimits(double.MaxValue, double.MinValue);
                parameters.MeasuredSignalLevel = tempSpec;
                parameters.Channel = rxTestChannels[i];
                parameters.DelayAfterDutSetup = 500;
                parameters.DelayAfterRecommendedRadioAllocationCommand = 200;
                parameters.DisableModule = YesNoParameter.Yes;
                parameters.DiversityAntennaPath = (FtmRfTestCommand.AntennaPathType)(-999);
                parameters.FreqOffset = 0.5;
                parameters.MeasureRxPeakFrequency =  YesNoParameter.No;
                parameters.MeasureRxSensitivity = YesNoParameter.No;
                parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                parameters.OverrideRxLnaGainState = YesNoParameter.No;
                parameters.PrimaryAntennaPath = (FtmRfTestCommand.AntennaPathType)(-999);
                parameters.ReportRxLnaGainState = YesNoParameter.No;
                // Fixed at 100 MHz bandwidth and 30 kHz subcarrier spacing for both bands and
                // every chain.
                parameters.SignalBandwidth5G = FtmRfTestCommand.Nr5gBandwidthType._100MHz;
                parameters.WhenToReadRfFrontEndSwitchStates = WhenToDoAction.Never;
                parameters.SignalSubCarrierSpace = FtmRfTestCommand.Nr5gSubCarrierSpace._30kHz;
                // Setting version to HERCULES by default
                parameters.FTM_RF_VERIFICATION_VERSION = GetDefaultString(device, "FTM_RF_VERIFICATION_VERSION", "HERCULES");
                
                // An exception anywhere below, including inside ProcessReadings, fails the step,
                // but the loop still measures the remaining channels.
                try
                {
                    // Converting to pESN
                    string pESN = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pESN)); // Logging computed pESN

                    // Reading pESN from Unit
                    string readpESN = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));  // Logging read pESN 

                    // If pESN is from MPM file use it, otherwise use computed one
                    if (readpESN.Equals("00000000"))
                    {
                        readpESN = pESN;
                    }
                    
                    QualcommRadiatedRxFtmRfVerify rxTest = new QualcommRadiatedRxFtmRfVerify(parameters);
                   
                    // Reads the test set from the cache under "testSet", which must be present
                    // before Execute. The same cache entry is also assigned to the inherited
                    // testSet field.
                    rxTest.SetSignalGenerator(cache.Read<ZendaZa.ITestSet>("testSet"));

                    rxTest.SetCalTable(rfCalTable);

                    rxTest.SetModel(device.Model);
                    rxTest.SetPortNumber(device.PortNumber);
                    rxTest.SetInterfaceType(deviceInterfaceType);
                    testSet = cache.Read<ZendaZa.ITestSet>("testSet");

                    rxTest.Execute();

                    // Calibration mode is read from the cache for every channel. The value judged
                    // is SignalLevelReading left by Execute.
                    tmpResult = ProcessReadings(parameters, rxTest.SignalLevelReading, device, testapp.IsRunningCalibration(cache));
                    if (tmpResult != StepResult.Passed)
                    {
                        result = tmpResult;
                    }
                }
                catch (Exception e)
                {
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    result = StepResult.Failed;
                }

            }

            return result;
        }

        /// <summary>
        /// Base setup for n41 on the main receiver chain. Each subclass repeats it with another
        /// band, channel key or chain, so a change here does not reach the overrides.
        /// </summary>
        protected virtual void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                // If the channel list can't be read from the device defaults, an error is logged
                // and the single channel 508770 is used.
                GetDefault(device, "NR5GFR1_n41_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 508770 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N41;
            parameters.DutReceiverPath = RfChainType.Main;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            // The downlink level defaults to "-60" and later becomes part of the RSSI spec name.
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }

        /// <summary>
        /// In test mode, returns the CheckLimits verdict. In calibration mode, it derives and
        /// stores a new downlink cal factor for this chain and returns Passed.
        /// </summary>
        protected virtual StepResult ProcessReadings(QualcommRadiatedRxFtmRfVerifyParameters parameters, double testValue, IDevice device, bool isRunningCalibration)
        {
            StepResult tmpResult = default(StepResult);

            if (isRunningCalibration)
            {
                // With the default level the spec name is NR5GFR1_RSSI_-60, so each downlink level
                // needs its own limit entry.
                string specLimitSuffix = "NR5GFR1_RSSI_" + parameters.DownlinkLevel;
                double lim_Lo, lim_Hi;

                lim_Lo = GetLSL(device, specLimitSuffix);
                lim_Hi = GetUSL(device, specLimitSuffix);
                // The target is the midpoint of the limits. LSL -62 and USL -58 give -60.
                double calTarget = (((lim_Hi - lim_Lo) / 2) + lim_Lo);

                double pathloss = -99.9;
                double origCalValue = -99.9;

                List<string> tempList = new List<string>();
                // The lookup is also filtered by receiver chain, so Main, Diversity and the
                // indexed chains each keep their own factor. The first entry's second
                // comma-separated field is the current factor, and a non-numeric field throws
                // FormatException.
                string temp = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, parameters.Signal.ToString(),
                    parameters.Band.ToString(), RfDirection.Downlink, parameters.Channel.ToString(), parameters.DutReceiverPath.ToString())[0];

                origCalValue = Convert.ToDouble(temp.Split(',')[1]);

                Moto.Log.Debug(TAG, "Original Cal Factor = " + origCalValue);
                Moto.Log.Debug(TAG, "Test measurement value = " + testValue);

                // Moves the old factor by the miss. An old factor of 20, a target of -60 and a
                // reading of -61 give 20 - (-60 - -61) = 19.
                pathloss = origCalValue - (calTarget - testValue);

                Moto.Log.Debug(TAG, "Calibration Target = " + calTarget);
                Moto.Log.Debug(TAG, "Calculated loss = " + pathloss);

                // The new factor is checked against the cal table's allowed range, under a name
                // built from band, Downlink and channel.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.Band.ToString(), RfDirection.Downlink.ToString(), parameters.Channel.ToString()), pathloss, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);

                // The record order is model, band, Downlink, channel, new pathloss and chain,
                // matching the chain used in the lookup above.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.Channel + "," + pathloss + "," + parameters.DutReceiverPath);

                tmpResult = StepResult.Passed;
            }
            else
            {
                // Uses the same spec name as calibration and checks it for this band and channel.
                string specLimitSuffix = "NR5GFR1_RSSI_" + parameters.DownlinkLevel;

                tmpResult = CheckLimits(device, specLimitSuffix, parameters.Band.ToString(), parameters.Channel.ToString(), testValue);

                Moto.Log.Debug(TAG, string.Format("Band {0},Channel {1},{2} test value {3} ", parameters.Band, parameters.Channel,
                    specLimitSuffix, testValue));
            }

            return tmpResult;
        }
    }

    /// <summary>
    /// n41 on the diversity chain. The channel key, fallback channel and downlink level match the
    /// base; only DutReceiverPath differs.
    /// </summary>
    public class QC_NS_N41_RADIATED_RX_C1_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n41_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 508770 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N41;
            parameters.DutReceiverPath = RfChainType.Diversity;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n41 on chain index 2, otherwise set up like the base.
    /// </summary>
    public class QC_NS_N41_RADIATED_RX_C2_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n41_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 508770 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N41;
            parameters.DutReceiverPath = RfChainType.ChainIndex2;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n41 on chain index 3, otherwise set up like the base.
    /// </summary>
    public class QC_NS_N41_RADIATED_RX_C3_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n41_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 508770 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N41;
            parameters.DutReceiverPath = RfChainType.ChainIndex3;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n78 on the main chain. It reads the n78 channel key and falls back to channel 633390.
    /// </summary>
    public class QC_NS_N78_RADIATED_RX_C0_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n78_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 633390 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N78;
            parameters.DutReceiverPath = RfChainType.Main;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n78 on the diversity chain, with the same n78 key and fallback channel.
    /// </summary>
    public class QC_NS_N78_RADIATED_RX_C1_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n78_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 633390 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N78;
            parameters.DutReceiverPath = RfChainType.Diversity;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n78 on chain index 2, with the same n78 key and fallback channel.
    /// </summary>
    public class QC_NS_N78_RADIATED_RX_C2_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n78_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 633390 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N78;
            parameters.DutReceiverPath = RfChainType.ChainIndex2;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

    /// <summary>
    /// n78 on chain index 3, with the same n78 key and fallback channel.
    /// </summary>
    public class QC_NS_N78_RADIATED_RX_C3_QUALITY : QC_NS_N41_RADIATED_RX_C0_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n78_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 633390 };
            }

            parameters.Signal = SignalType.Nr5g_A;
            parameters.Band = RfBand.NR_N78;
            parameters.DutReceiverPath = RfChainType.ChainIndex3;

            string specLimitSuffix = "NR5GFR1_RxTest_DlLevel";
            parameters.DownlinkLevel = GetDefault(device, specLimitSuffix, "-60"); ;
        }
    }

}
