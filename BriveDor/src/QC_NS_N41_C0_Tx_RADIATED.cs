/*
 * Runs radiated NR sub-6 GHz transmit-power tests: for each uplink channel it configures a
 * Qualcomm FTM RF verify transmit test, measures through the power meter from the cache, and then
 * either checks the power against limits or stores an uplink path-loss cal factor. TestRun calls
 * the virtual SetSpecialParameters first to fill txTestChannels and the band-specific fields, then
 * sets the common waveform and measurement fields per channel. Each channel gets a bounded number
 * of attempts, with a one-second pause after every attempt that does not pass. The n78 subclass
 * only changes the band, the channel key and the fallback channel.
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
    /// Base transmit test for band n41, and the parent of the n78 variant, which inherits TestRun
    /// and ProcessReadings.
    /// </summary>
    public class QC_NS_N41_RADIATED_TX_QUALITY : RfTest
    {
        #region Member Variables
        // Parameters object
        private QualcommRadiatedTxFtmRfVerifyParameters parameters;
        /// <summary>
        /// Set only by SetSpecialParameters and read by TestRun's channel loop, which needs it
        /// non-null.
        /// </summary>
        protected int[] txTestChannels;

        protected string TAG { get { return this.GetType().FullName; } }

        #endregion

        #region Child class overridden methods
        /// <summary>
        /// Returns Passed unless a channel ends its attempts without passing; that channel's last
        /// result, or Failed on an exception outside the retry loop, then replaces stepResult, and
        /// later passing channels leave it as is.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;
            Testapplication_NSFT testapplication = new Testapplication_NSFT();

            // Initializes the parameters variable (class member variable so it can be used
            // in the ProcessReadings function). All other test specific stuff is here in the
            // children classes since we just have to tweak parameter values.
            parameters = new QualcommRadiatedTxFtmRfVerifyParameters();

            // Set test parameters that are set specifically for this child parameters (ex. CDMA_1xRTT_BC0_RADIATED_ACCESS_POWER)
            SetSpecialParameters(parameters, device);

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                // Starts as Failed so that a channel whose every attempt throws, or one that gets
                // zero attempts, counts as failed.
                StepResult step = StepResult.Failed;

                //////////////////////////////////////////////////
                // Set test parameters common for all tests (ex. 1xRTT_RADIATED_ACCESS_POWER)
                /////////////////////////////////////////////////
                /////////////////////////////////////////
                // Measurement Processing Parameters
                /////////////////////////////////////////
                MeasureProcessing.MeasureProcessParameters measureProcessTxPower = new MeasureProcessing.MeasureProcessParameters();
                measureProcessTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureProcessTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureProcessTxPower.ProcessName = "TX_POWER";
                measureProcessTxPower.ReadingsToMeetCriteria = 5;
                measureProcessTxPower.Resolution = 0.1;
                measureProcessTxPower.StabilityMaxDeltaAllowed = 0.5;
                measureProcessTxPower.Timeout = 5;
                measureProcessTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                measureProcessTxPower.HighLimit = double.NaN;
                measureProcessTxPower.LowLimit = double.NaN;
                // A new process object per channel keeps the measurement settings from being
                // shared between channels.
                parameters.MeasureProcessTxPower = measureProcessTxPower;



                parameters.ActiveResourceBlockStartIndex = 0;

                parameters.AntennaPath = QualcommCommands.FtmRfTestCommand.AntennaPathType.DefaultPath;

                parameters.Channel = txTestChannels[i];


                parameters.DisableModule = YesNoParameter.Yes;

                parameters.MeasFirstOffCurrent = YesNoParameter.No;
                parameters.MeasModuleDrain = YesNoParameter.No;
                parameters.MeasTxOffCurrent = YesNoParameter.No;
                parameters.MeasTxOnDeltaCurrent = YesNoParameter.No;

                parameters.Nr5gSignalWaveform = QualcommCommands.FtmRfTestCommand.NR5GTxWaveformType.DftsOfdm;
                // 50 resource blocks starting at index 0 with a 40 MHz DFT-s-OFDM waveform at 30
                // kHz subcarrier spacing are fixed for every band this class runs.
                parameters.NumberOfActiveResourceBlocks = 50;
                parameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;


                parameters.SignalBandwidth5G = QualcommCommands.FtmRfTestCommand.Nr5gBandwidthType._40MHz;
                parameters.SignalSubCarrierSpace = QualcommCommands.FtmRfTestCommand.Nr5gSubCarrierSpace._30kHz;

                parameters.FTM_RF_VERIFICATION_VERSION = GetDefaultString(device, "FTM_RF_VERIFICATION_VERSION", "HERCULES");

                // The spec is built from the USL of "NR5GFR1_TX_POWER", which is read from model
                // info once per channel.
                TestSpec top = new TestSpec();
                top.AddLimits(GetUSL(device, "NR5GFR1_TX_POWER"), GetUSL(device, "NR5GFR1_TX_POWER"));
                parameters.MeasuredPower = top;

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


                    //Creates an instance of Tx test class
                    QualcommRadiatedTxFtmRfVerify txTest = new QualcommRadiatedTxFtmRfVerify(parameters);
                    // The power meter must be stored in the cache under "powerMeter" before this
                    // runs; it is read a second time into the inherited powerMeter field.
                    txTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                    txTest.SetCalTable(rfCalTable);
                    txTest.SetModel(device.Model);
                    txTest.SetPortNumber(device.PortNumber);
                    txTest.SetInterfaceType(deviceInterfaceType);
                    powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                    // The attempt count comes from model info under "<runtime class
                    // name>_RetryTimesForFail", for example
                    // "QC_NS_N78_RADIATED_TX_QUALITY_RetryTimesForFail", and defaults to 2; zero
                    // or less means no attempt is made and the channel fails.
                    int numRetryForFail = GetDefault(device,GetType().Name+ "_RetryTimesForFail", 2);//if retry needed for band class, this KPI should be set into model info.
                    for (int i2 = 0; i2 < numRetryForFail; i2++)           
                    {
                        // An exception in one attempt is logged and does not end the loop, and
                        // step keeps the result of the previous attempt (Failed at first).
                        try
                        {
                            txTest.Execute();
                            step = ProcessReadings(parameters, txTest.powerReading, device, testapplication.IsRunningCalibration(cache));
                        }
                        catch (Exception e)
                        {
                            Moto.Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                        }
                        if (step == StepResult.Passed)
                        {
                            break;
                        }
                        else
                        {
                            // The pause also follows the last failing attempt, so a channel that
                            // fails twice with the default count costs about two extra seconds.
                            Thread.Sleep(1000);
                        }
                    }
                    if (step != StepResult.Passed)
                    {
                        stepResult = step;
                    }

                }
                catch (Exception ex)
                {
                    // Covers failures before the retry loop, such as reading the cache or building
                    // the test; these fail the run and move on to the next channel.
                    Moto.Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                    stepResult = StepResult.Failed;
                }
            }

            return stepResult;
        }

        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected virtual void SetSpecialParameters(QualcommRadiatedTxFtmRfVerifyParameters parameters, IDevice device)
        {
            // If the n41 channel list cannot be read from model info, the test runs only channel
            // 508770; the signal type, band and expected power are set either way.
            try
            {
                GetDefault(device, "NR5GFR1_n41_Uplink_TestChannels", out txTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 508770 };
            }
            parameters.Signal = ZendaZa.SignalType.Nr5g_A;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.NR_N41;
            string elementIdExpectedPower = "NR5GFR1_TxTest_ExpectedPower";
            // Expected power is taken from model info or "23", and is shared by the n41 and n78
            // tests through the same key.
            parameters.ExpectedTxPower = this.GetDefault(device, elementIdExpectedPower, "23");
        }

        /// <summary>
        /// Processes the test readings.  This method currently prints out values to the log and returns the 
        /// StepResult.Passed value.  This can and should be changed to met the needs of each test class.
        /// Some processing such as reseting after a measurement has been done has already been completed
        /// (ex. setting the step result and step names).
        /// </summary>
        protected virtual StepResult ProcessReadings(QualcommRadiatedTxFtmRfVerifyParameters parameters, double testValue, IDevice device, bool isRunningCalibration)
        {
            // In calibration mode, it turns the power reading into a stored uplink cal factor;
            // otherwise it checks the reading against the "NR5GFR1_TX_POWER" limits for this band
            // and channel.
            StepResult readingsResult = StepResult.Failed;

            if (isRunningCalibration)
            {
                string elementIDForUSLandLSL = "NR5GFR1_TX_POWER";
                double usl = GetUSL(device, elementIDForUSLandLSL);
                double lsl = GetLSL(device, elementIDForUSLandLSL);
                // Target is the limit midpoint: with USL 25 and LSL 21, target = (25 - 21)/2 + 21
                // = 23.
                double target = ((usl -lsl) / 2) + lsl;
                const double NOT_EXCEEDED = -99.9;
                double path_loss = NOT_EXCEEDED;
                double originalCalFactor = NOT_EXCEEDED;
                List<string> originalCalFactorlog = new List<string>();
                // Looks up the factor using the signal type, band and channel and the cal table's
                // default transmit path, then parses the second comma-separated field of the first
                // entry; a missing entry or field throws.
                originalCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, parameters.Signal.ToString(), Convert.ToString(parameters.Band.ToString()), ZendaZa.RfDirection.Uplink, Convert.ToString(parameters.Channel.ToString()), rfCalTable.DefaultDutTxPath)[0].Split(',')[1]);


                Moto.Log.Debug(TAG, "Original Cal Factor = " + originalCalFactor);
                Moto.Log.Debug(TAG, "TX measurement = " + testValue);

                // With an old factor of 10, target 23 and a measured 21.5, path_loss = 10 - (23 -
                // 21.5) = 8.5; a reading below target lowers the factor.
                path_loss = originalCalFactor - (target - testValue);

                Moto.Log.Debug(TAG, "Calibration Target = " + target);
                Moto.Log.Debug(TAG, "Calculated loss = " + path_loss);

                // The range check uses the cal table's allowed factor limits, while the branch
                // result is set to Passed after the factor is stored.
                this.CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.Band.ToString(), ZendaZa.RfDirection.Uplink.ToString(), parameters.Channel.ToString()), path_loss, this.rfCalTable.MIN_ALLOWED_CAL_FACTOR, this.rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                // Stored as model, band, "Uplink", channel, loss and the default transmit path,
                // matching the keys used for the lookup above.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Uplink," + parameters.Channel + "," + path_loss + "," + rfCalTable.DefaultDutTxPath + "");
                readingsResult = StepResult.Passed;

            }
            else
            {
                string elementIdUslLsl = "NR5GFR1_TX_POWER";
                // Passing the band and channel lets the single limit id apply across both NR bands
                // and every channel.
                readingsResult = this.CheckLimits(device, elementIdUslLsl, parameters.Band.ToString(), parameters.Channel.ToString(), testValue);
                Moto.Log.Debug(TAG, string.Format("Band {0},Channel {1},{2} test value {3} ", parameters.Band, parameters.Channel, elementIdUslLsl, testValue));

            }
            return readingsResult;
        }

        #endregion
    }

    /// <summary>
    /// Band n78 variant that inherits the run loop, retries and processing, and overrides only the
    /// band-specific setup.
    /// </summary>
    public class QC_NS_N78_RADIATED_TX_QUALITY : QC_NS_N41_RADIATED_TX_QUALITY
    {
        #region Child class overridden methods
        /// <summary>
        /// Sets test parameters that are specific to a child class.
        /// </summary>
        protected override void SetSpecialParameters(QualcommRadiatedTxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "NR5GFR1_n78_Uplink_TestChannels", out txTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // Fallback channel used when the n78 uplink channel list is missing or unreadable
                // in model info.
                txTestChannels = new int[] { 633390 };
            }
            parameters.Signal = ZendaZa.SignalType.Nr5g_A;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.NR_N78;
            string elementIdExpectedPower = "NR5GFR1_TxTest_ExpectedPower";
            parameters.ExpectedTxPower = this.GetDefault(device, elementIdExpectedPower, "23");
        }
        #endregion
    }

}
