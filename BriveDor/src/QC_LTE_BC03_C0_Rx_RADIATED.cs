/*
 * Runs radiated LTE receive-level tests: for each downlink channel it configures a Qualcomm FTM RF
 * verify receive test, runs it against the signal generator from the cache, and then either checks
 * the measured level against limits or turns it into a stored downlink path-loss cal factor.
 * TestRun builds one parameters object per run and calls the virtual SetSpecialParameters first,
 * because that call fills rxTestChannels, which the channel loop depends on. For each channel, the
 * loop then sets the common fields and passes the reading to the virtual ProcessReadings. The
 * subclasses only override SetSpecialParameters to choose the band, the channel list key and
 * fallback, and the main or diversity receive chain.
 */
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;
using testapplication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace BriveDor
{
    /// <summary>
    /// Base receive test for band 3 on the main chain, and also the parent of the other band and
    /// chain variants here, which inherit TestRun and ProcessReadings unchanged.
    /// </summary>
    public class QC_LTE_BC03_RADIATED_RX_C0_QUALITY : RfTest
    {
        #region Member Variables
        // Parameters object
        private QualcommRadiatedRxFtmRfVerifyParameters parameters;
        /// <summary>
        /// Filled by SetSpecialParameters, either from model info or from a one-channel fallback,
        /// and read by TestRun's loop; TestRun assumes it is non-null once SetSpecialParameters
        /// returns.
        /// </summary>
        protected int[] rxTestChannels;

        /// <summary>
        /// Uses the runtime type, so a subclass such as the band 8 diversity test logs under its
        /// own full name, not the base class name.
        /// </summary>
        protected string TAG { get { return this.GetType().FullName; } }

        #endregion

        #region Child class overridden methods
        /// <summary>
        /// Returns Passed only if every channel passes; a channel whose ProcessReadings result is
        /// not Passed overwrites stepResult with that result, and any exception sets Failed. A
        /// later passing channel never restores Passed.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Starts as Passed so that an empty channel list yields Passed.
            StepResult stepResult = StepResult.Passed;
            Testapplication_NSFT testapplication = new Testapplication_NSFT();

            // Initializes the parameters variable (class member variable so it can be used
            // in the ProcessReadings function). All other test specific stuff is here in the
            // children classes since we just have to tweak parameter values.
            parameters = new QualcommRadiatedRxFtmRfVerifyParameters();

            // Set test parameters that are set specifically for this child parameters (ex. CDMA_1xRTT_BC0_RADIATED_ACCESS_POWER)
            SetSpecialParameters(parameters, device);

            // The single parameters object is reused and mutated on every pass, so each field the
            // test needs is reassigned here per channel rather than once.
            for (int i = 0; i < rxTestChannels.Length; i++)
            {
                StepResult step = default(StepResult);

                //////////////////////////////////////////////////
                // Set test parameters common for all tests (ex. 1xRTT_RADIATED_ACCESS_POWER)
                /////////////////////////////////////////////////

                /////////////////////////////////////////
                // Measurement Processing Parameters
                /////////////////////////////////////////

                // Number of pwr measurements taken to ensure signal is stable.
                MeasureProcessing.MeasureProcessParameters measureProcessRxSignal = new MeasureProcessing.MeasureProcessParameters();

                measureProcessRxSignal.HighLimit = double.NaN;
                measureProcessRxSignal.LowLimit = double.NaN;
                measureProcessRxSignal.MaxReadingsAllowed = 100;
                measureProcessRxSignal.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureProcessRxSignal.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureProcessRxSignal.ProcessName = "SIGNAL_LEVEL";
                measureProcessRxSignal.ReadingsToMeetCriteria = 5;
                measureProcessRxSignal.Resolution = 0.1;
                measureProcessRxSignal.StabilityMaxDeltaAllowed = 0.5;
                measureProcessRxSignal.Timeout = 5;
                measureProcessRxSignal.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                parameters.MeasureProcessRxSignal = measureProcessRxSignal;

                parameters.MeasuredSignalLevel = new TestSpec();
                // Given the extreme double values, so this spec places no real bound on the
                // reading; pass or fail is decided later in ProcessReadings against model-info
                // limits.
                parameters.MeasuredSignalLevel.AddLimits(double.MaxValue, double.MinValue);
                parameters.Channel = rxTestChannels[i];
               
                parameters.DelayAfterDutSetup = 50;
                parameters.DelayAfterRecommendedRadioAllocationCommand = 25;
               
                parameters.DisableModule = YesNoParameter.Yes;

                parameters.DiversityAntennaPath = QualcommCommands.FtmRfTestCommand.AntennaPathType.DefaultPath;

                parameters.FreqOffset = 0.5;

                parameters.MeasureRxPeakFrequency = YesNoParameter.No;
                parameters.MeasureRxSensitivity = YesNoParameter.No;
               
               
                parameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                parameters.OverrideRxLnaGainState = YesNoParameter.No;

                parameters.PrimaryAntennaPath = QualcommCommands.FtmRfTestCommand.AntennaPathType.DefaultPath;

                parameters.ReportRxLnaGainState = YesNoParameter.No;

                parameters.SignalBandwidth5G = QualcommCommands.FtmRfTestCommand.Nr5gBandwidthType._10MHz;
               
                
                parameters.WhenToReadRfFrontEndSwitchStates = WhenToDoAction.AtStartOfTest;


                // Read from model info per device, falling back to "HERCULES" when no entry is
                // present.
                parameters.FTM_RF_VERIFICATION_VERSION = GetDefaultString(device, "FTM_RF_VERIFICATION_VERSION", "HERCULES");


                try
                {
                    // Check pEsn in DUT
                    string pEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pEsn));

                    // Read pESN from the UE
                    string pEsnRead = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", pEsnRead));

                    //Allow test to run, if the read ESN is 00000000.
                    if (pEsnRead.Equals("00000000"))
                    {
                        pEsnRead = pEsn;
                    }


                    //Creates an instance of Rx test class
                    QualcommRadiatedRxFtmRfVerify rxTest = new QualcommRadiatedRxFtmRfVerify(parameters);
                    // The test set is read from the cache under "testSet" and must have been
                    // stored there before this test runs.
                    rxTest.SetSignalGenerator(cache.Read<ZendaZa.ITestSet>("testSet"));
                    rxTest.SetCalTable(rfCalTable);
                    rxTest.SetModel(device.Model);
                    rxTest.SetPortNumber(device.PortNumber);
                    rxTest.SetInterfaceType(deviceInterfaceType);
                    // Also stores the same cached test set in the inherited testSet field,
                    // separate from the instance handed to rxTest.
                    testSet = cache.Read<ZendaZa.ITestSet>("testSet");
                    rxTest.Execute();

                    // The calibration flag comes from the test application, so one test class
                    // serves both the verification and the path-loss calibration modes.
                    step = ProcessReadings(parameters, rxTest.SignalLevelReading, device, testapplication.IsRunningCalibration(cache));
                    if(step != StepResult.Passed)
                    {
                        stepResult = step; 
                    }

                }
                catch (Exception ex)
                {
                    // The failure is only logged at debug level with its stack trace, and the loop
                    // moves on to the next channel instead of aborting the run.
                    Moto.Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                    stepResult = StepResult.Failed;
                }
            }

            return stepResult;
        }

        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected virtual void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            // If the model info lookup for the band 3 channel list throws, the test falls back to
            // the single channel 1949 and logs an error; the other fields are set whichever path
            // is taken.
            try
            {
                GetDefault(device, "Lte_Bc03_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 1949 };
            }
            parameters.Signal = ZendaZa.SignalType.LTE_FDD;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            parameters.DutReceiverPath = QualcommCommands.RecommendedRadioAllocation.RfChainType.Main;
            string elementIdDownLinkLevel = "LTE_RxTest_DlLevel";
            // Kept as the value from model info or "-70"; ProcessReadings appends it to
            // "LTE_RSSI_", so the default gives the limit id "LTE_RSSI_-70".
            parameters.DownlinkLevel = this.GetDefault(device,elementIdDownLinkLevel, "-70");
        }

        /// <summary>
        /// Processes the test readings.  This method currently prints out values to the log and returns the 
        /// StepResult.Passed value.  This can and should be changed to met the needs of each test class.
        /// Some processing such as reseting after a measurement has been done has already been completed
        /// (ex. setting the step result and step names).
        /// </summary>
        protected virtual StepResult ProcessReadings(QualcommRadiatedRxFtmRfVerifyParameters parameters, double testValue, IDevice device, bool isRunningCalibration)
        {
            // In calibration mode, it derives and stores a path-loss cal factor; otherwise it
            // checks the reading against the limits for the configured downlink level. The result
            // starts as Failed and is overwritten in both branches.
            StepResult stepResult = StepResult.Failed;

            if (isRunningCalibration)
            {

                string elementIDForUSLandLSL = "LTE_RSSI_" + parameters.DownlinkLevel;
                double lsl = GetLSL(device, elementIDForUSLandLSL);
                double usl = GetUSL(device, elementIDForUSLandLSL);
                // Target is the midpoint of the limits: with LSL -80 and USL -60, target = (-60 -
                // -80)/2 + -80 = -70.
                double target = ((usl - lsl) / 2) + lsl;
                const double NOT_EXCEEDED = -99.9;
                double path_loss = NOT_EXCEEDED;
                double originalCalFactor = NOT_EXCEEDED;
                List<string> originalCalFactorlog = new List<string>();
                // Takes the first entry returned for this model, band, downlink, channel and
                // receive chain, splits it on commas, and parses the second field as the current
                // factor. An empty result, a missing field, or non-numeric text throws here.
                originalCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, ZendaZa.SignalType.LTE_FDD.ToString(), Convert.ToString(parameters.Band.ToString()), ZendaZa.RfDirection.Downlink, Convert.ToString(parameters.Channel.ToString()), Convert.ToString(parameters.DutReceiverPath.ToString()))[0].Split(',')[1]);


                Moto.Log.Debug(TAG, "Original Cal Factor = " + originalCalFactor);
                Moto.Log.Debug(TAG, "Test measurement value = " + testValue);

                // Shifts the old factor by how far the reading fell short of the target: with
                // factor 30, target -70 and reading -72, path_loss = 30 - (-70 - -72) = 28.
                path_loss = originalCalFactor - (target - testValue);

                Moto.Log.Debug(TAG, "Calibration Target = " + target);
                Moto.Log.Debug(TAG, "Calculated loss = " + path_loss);

                // Checks the new loss against the cal table's allowed factor range under a
                // per-band, per-direction and per-channel name; this branch's step result is set
                // to Passed once the factor is stored, not from this call.
                this.CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.Band.ToString(), ZendaZa.RfDirection.Downlink.ToString(), parameters.Channel.ToString()), path_loss, this.rfCalTable.MIN_ALLOWED_CAL_FACTOR, this.rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                // The stored record is comma-joined in this order: model, band, "Downlink",
                // channel, loss, and receive chain.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.Channel + "," + path_loss + "," + parameters.DutReceiverPath + "");
                stepResult = StepResult.Passed;
            }
            else
            {
                string elementIdUslLsl = "LTE_RSSI_" + parameters.DownlinkLevel;
                // The band and channel are passed with the limit id, so one "LTE_RSSI_<level>" id
                // covers every band and channel the loop visits.
                stepResult = this.CheckLimits(device, elementIdUslLsl, parameters.Band.ToString(), parameters.Channel.ToString(), testValue);
                Moto.Log.Debug(TAG, string.Format("Band {0},Channel {1},{2} test value {3} ", parameters.Band, parameters.Channel, elementIdUslLsl, testValue));
            }
            return stepResult;
        }

        #endregion
    }

    /// <summary>
    /// Band 3 test on the diversity chain; it differs from its parent only in DutReceiverPath,
    /// which also selects the cal factor that is read and stored.
    /// </summary>
    public class QC_LTE_BC03_RADIATED_RX_C1_QUALITY : QC_LTE_BC03_RADIATED_RX_C0_QUALITY
    {
        #region Child class overridden methods
        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                // Shares the band 3 channel key and the 1949 fallback with the main-chain test, so
                // both chains measure the same channels.
                GetDefault(device, "Lte_Bc03_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 1949 };
            }
            parameters.Signal = ZendaZa.SignalType.LTE_FDD;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            parameters.DutReceiverPath = QualcommCommands.RecommendedRadioAllocation.RfChainType.Diversity;
            string elementIdDownLinkLevel = "LTE_RxTest_DlLevel";
            parameters.DownlinkLevel = this.GetDefault(device, elementIdDownLinkLevel, "-70");
        }
        #endregion
    }

    /// <summary>
    /// Band 8 main-chain test that reuses band 3's run and processing with a different band and
    /// channel list.
    /// </summary>
    public class QC_LTE_BC08_RADIATED_RX_C0_QUALITY : QC_LTE_BC03_RADIATED_RX_C0_QUALITY
    {
        #region Child class overridden methods
        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "Lte_Bc08_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Fallback channel for band 8 when the model info entry is missing or unreadable.
                rxTestChannels = new int[] { 3625 };
            }
            parameters.Signal = ZendaZa.SignalType.LTE_FDD;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC8;
            parameters.DutReceiverPath = QualcommCommands.RecommendedRadioAllocation.RfChainType.Main;
            string elementIdDownLinkLevel = "LTE_RxTest_DlLevel";
            parameters.DownlinkLevel = this.GetDefault(device, elementIdDownLinkLevel, "-70");
        }
        #endregion
    }

    /// <summary>
    /// Band 8 diversity-chain test; it derives directly from the band 3 base, so it repeats the
    /// full band 8 setup instead of inheriting it from the band 8 main-chain class.
    /// </summary>
    public class QC_LTE_BC08_RADIATED_RX_C1_QUALITY : QC_LTE_BC03_RADIATED_RX_C0_QUALITY
    {
        #region Child class overridden methods
        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected override void SetSpecialParameters(QualcommRadiatedRxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "Lte_Bc08_Downlink_TestChannels", out rxTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                rxTestChannels = new int[] { 3625 };
            }
            parameters.Signal = ZendaZa.SignalType.LTE_FDD;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC8;
            parameters.DutReceiverPath = QualcommCommands.RecommendedRadioAllocation.RfChainType.Diversity;
            string elementIdDownLinkLevel = "LTE_RxTest_DlLevel";
            parameters.DownlinkLevel = this.GetDefault(device, elementIdDownLinkLevel, "-70");
        }
        #endregion
    }

}
