/*
 * Calibrates WCDMA transmit power and RSSI in non-signaling mode for band 1, one uplink/downlink
 * channel pair at a time, with subclasses for bands 2, 8 and 5. TestRun calls the virtual
 * WCDMA_Delta_Parameters_Setting to get the channel arrays, the band and a calibration downlink
 * power. For each index-matched pair it then refills the shared parameters object with calibration
 * turned on and runs a new QualcommWcdmaNonsignalingCal. A throw on any pair marks the step
 * Failed, and the loop goes on to the next pair.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigWcdma_2100_Tx_Rx_Cal_ChByCh : RfTest
    {
        /// <summary>
        /// Replaced by WCDMA_Delta_Parameters_Setting at the start of each TestRun. After that, the
        /// loop rewrites every per-pair field on each pass but never touches Band or
        /// DownlinkPowersForMeasurements, which therefore hold the setup values for all pairs.
        /// </summary>
        protected QualcommWcdmaNonsignalingParameters parameters;

        /// <summary>
        /// Index-matched with downlinkChannels. The loop runs uplinkChannels.Length times and reads
        /// downlinkChannels at the same index, so the downlink array must be at least as long.
        /// </summary>
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;

        /// <summary>
        /// Uses the runtime type name, so each band subclass writes its own tag to the log.
        /// </summary>
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Passed is returned only if every pair's calibration run completes without throwing. The
        /// setup call has to precede the loop, since without it parameters and the channel arrays
        /// would not exist for this band.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;
            {
                WCDMA_Delta_Parameters_Setting(device);

                // With the band-1 fallbacks this makes three passes, 9750/10700, 9612/10562 and
                // 9888/10838, each downlink 950 above its uplink.
                for (int i = 0; i < uplinkChannels.Length; i++)
                {
                    // Single-element arrays limit each run to one pair. Convert.ToUInt16 throws
                    // OverflowException for values outside 0 to 65535, and because this is outside
                    // the try block, such a throw ends TestRun rather than being logged as a pair
                    // failure.
                    parameters.DownlinkChannels = new ushort[1];
                    parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[i]);
                    parameters.UplinkChannels = new ushort[1];
                    parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[i]);

                    // The connection, channel-level and power-control values match the quality
                    // test exactly. They are repeated on every pass so that the shared object
                    // starts each run from the same state.
                    parameters.Ber95PctConfidenceState = OnOffState.On;
                    parameters.BerBitsToMeasure = 10000;
                    parameters.BerCoordination = EventCoordination.Synchronous;
                    parameters.BetaC = 8;
                    parameters.BetaD = 15;
                    parameters.CpichLevel = -3.3;
                    parameters.DownlinkPowerForConnection = -65;
                    parameters.DpchChannelCode = 9;
                    parameters.DpchLevel = -10.3;
                    parameters.DpchType = WcdmaDpchType.P1A16Ksps;
                    parameters.EnableVfs = YesNoParameter.No;
                    parameters.EstablishConnection = YesNoParameter.Yes;
                    parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                    parameters.ExpectedUplinkPower = 24;
                    // Only RSSI and Tx power are measured here. ACLR, BER, EVM, frequency error,
                    // inner-loop power, IQ and phase error are all switched off.
                    parameters.MeasureAclr = YesNoParameter.No;
                    parameters.MeasureBer = YesNoParameter.No;
                    parameters.MeasureEvm = YesNoParameter.No;
                    parameters.MeasureFreqError = YesNoParameter.No;
                    parameters.MeasureInnerLoopPower = YesNoParameter.No;
                    parameters.MeasureIqImbalance = YesNoParameter.No;
                    parameters.MeasureIqOriginOffset = YesNoParameter.No;
                    parameters.MeasurePhaseError = YesNoParameter.No;
                    parameters.MeasureRssi = YesNoParameter.Yes;
                    parameters.MeasureTxPower = YesNoParameter.Yes;
                    parameters.PccpchLevel = -8.3;
                    parameters.PichLevel = -8.3;
                    parameters.PowerControlAlgorithm = WcdmaPowerControlAlgorithm.Open;
                    parameters.PowerControlStepSize = WcdmaPowerControlStepSize.OneDecibel;
                    parameters.ReceiverPath = ReceiverPath.Main;
                    parameters.SccpchLevel = -5.3;
                    parameters.SchLevel = -8.3;
                    parameters.TerminateConnection = YesNoParameter.Yes;
                    parameters.UplinkPowerControl = PowerControlBitsPattern.UpArrowsCommand;
                    parameters.UplinkPowerControlState = OnOffState.On;

                    // Turns calibration on in the parameters handed to the runner below.
                    parameters.EnableCalibration = YesNoParameter.Yes;
                    // Read on every pass under a key separate from the quality test's. The default
                    // text passed is "1", where the quality test passes "0".
                    parameters.AdditionalWaitTimeSec = GetDefault(device, "Wcdma_Cal_Test_Additional_Wait_Time_Sec", "1");

                    // Each spec gives the larger value first: Tx power 35.0/-55.0, BER
                    // 0.1/Double.MinValue and RSSI -10/-110.
                    TestSpec txSpec = new TestSpec();
                    txSpec.AddLimits(35.0, -55.0);
                    parameters.TxPowerSpec = new TestSpec[] { txSpec };

                    TestSpec berSpec = new TestSpec();
                    berSpec.AddLimits(0.1, Double.MinValue);
                    parameters.BerSpec = new TestSpec[] { berSpec };

                    // Only this variant sets an RSSI spec, to go with its enabled RSSI
                    // measurement.
                    TestSpec rssiSpec = new TestSpec();
                    rssiSpec.AddLimits(-10, -110);
                    parameters.RssiSpec = new TestSpec[] { rssiSpec };

                    // All five processes are rebuilt on each pass, so a pair never shares a
                    // process object with another pair or another measurement.
                    MeasureProcessing.MeasureProcessParameters MeasTxPower =
                        new MeasureProcessing.MeasureProcessParameters();

                    MeasureProcessing.MeasureProcessParameters MeasFreqError =
                        new MeasureProcessing.MeasureProcessParameters();

                    MeasureProcessing.MeasureProcessParameters MeasureEVM =
                        new MeasureProcessing.MeasureProcessParameters();

                    MeasureProcessing.MeasureProcessParameters MeasureACLR =
                        new MeasureProcessing.MeasureProcessParameters();

                    MeasureProcessing.MeasureProcessParameters MeasureRSSI =
                        new MeasureProcessing.MeasureProcessParameters();

                    // Each process asks for 3 readings with Timeout 10 and an averaged return.
                    // Only resolution and stability delta differ: 0.4 for Tx power, 100 for
                    // frequency error, 2 for EVM and 1 for ACLR and RSSI.
                    MeasTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    MeasTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    MeasTxPower.ProcessName = "TX_POWER";
                    MeasTxPower.ReadingsToMeetCriteria = 3;
                    MeasTxPower.Resolution = 0.1;
                    MeasTxPower.StabilityMaxDeltaAllowed = .4;
                    MeasTxPower.Timeout = 10;
                    MeasTxPower.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                    MeasFreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    MeasFreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    MeasFreqError.ProcessName = "FREQ_ERR";
                    MeasFreqError.ReadingsToMeetCriteria = 3;
                    MeasFreqError.Resolution = 1;
                    MeasFreqError.StabilityMaxDeltaAllowed = 100;
                    MeasFreqError.Timeout = 10;
                    MeasFreqError.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                    MeasureEVM.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    MeasureEVM.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    MeasureEVM.ProcessName = "EVM";
                    MeasureEVM.ReadingsToMeetCriteria = 3;
                    MeasureEVM.Resolution = 1;
                    MeasureEVM.StabilityMaxDeltaAllowed = 2;
                    MeasureEVM.Timeout = 10;
                    MeasureEVM.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                    MeasureACLR.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    MeasureACLR.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    MeasureACLR.ProcessName = "ACLR";
                    MeasureACLR.ReadingsToMeetCriteria = 3;
                    MeasureACLR.Resolution = 0.1;
                    MeasureACLR.StabilityMaxDeltaAllowed = 1;
                    MeasureACLR.Timeout = 10;
                    MeasureACLR.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                    // Stable here, whereas the quality test's RSSI process uses StableInSpec.
                    MeasureRSSI.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    MeasureRSSI.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    MeasureRSSI.ProcessName = "RSSI";
                    MeasureRSSI.ReadingsToMeetCriteria = 3;
                    MeasureRSSI.Resolution = 0.1;
                    MeasureRSSI.StabilityMaxDeltaAllowed = 1;
                    MeasureRSSI.Timeout = 10;
                    MeasureRSSI.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                    parameters.TxPowerMeasureProcess = MeasTxPower;
                    parameters.FreqErrorMeasureProcess = MeasFreqError;
                    parameters.EvmMeasureProcess = MeasureEVM;
                    parameters.AlcrMeasureProcess = MeasureACLR;
                    parameters.RssiMeasureProcess = MeasureRSSI;
                    
                    try
                    {
                        // Built per pair from the shared parameters and wired to the inherited cal
                        // table and test set, the device model, log, device and this test before
                        // Execute runs. Any exception on the way is caught below.
                        QualcommWcdmaNonsignalingCal wcdma2100Cal = new QualcommWcdmaNonsignalingCal(parameters);
                        wcdma2100Cal.SetCalTable(rfCalTable);
                        wcdma2100Cal.SetTestSet(testSet);
                        wcdma2100Cal.SetModel(device.Model);
                        wcdma2100Cal.SetLog(Moto.Log);
                        wcdma2100Cal.SetDevice(device);
                        wcdma2100Cal.SetRfTest(this);

                        wcdma2100Cal.Execute();
                    }
                    catch (Exception)
                    {
                        // The result can only move from Passed to Failed, so one failing pair
                        // fails the step. The log line names the failing pair, and the loop then
                        // moves on to the next index.
                        stepResult = StepResult.Failed;
                        Moto.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[i], downlinkChannels[i]));
                        continue;
                    }
                }
            }
            
            return stepResult;
        }

        /// <summary>
        /// Called once at the start of TestRun. Overrides keep the same shape: they read both
        /// channel lists, fall back to fixed lists on any exception, and then create parameters
        /// with the band and the calibration downlink power.
        /// </summary>
        protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            try
            {
                // If either read throws, both arrays are overwritten by the fallbacks, including
                // one that was read before the throw.
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // load default settings
                uplinkChannels = new int[] { 9750, 9612, 9888 };
                downlinkChannels = new int[] { 10700, 10562, 10838 };
            }

            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = RfBand.WCDMA_BC1;

            // The key is the band's string form plus _DownlinkPowerForCalibration, so each band
            // has its own entry. Every band here passes "-80" as the default text, unlike the
            // quality test's per-band defaults.
            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }

    /// <summary>
    /// Band 2 variant. Its fallback downlinks sit 400 above the uplinks, for example 9538/9938.
    /// </summary>
    public class NonSigWcdma_1900_Tx_Rx_Cal_ChByCh : NonSigWcdma_2100_Tx_Rx_Cal_ChByCh
    {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            try
            {
                GetDefault(device, "Wcdma_1900_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_1900_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // load default settings
                uplinkChannels = new int[] { 9538, 9271, 9400 };
                downlinkChannels = new int[] { 9938, 9671, 9800 };
            }

            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = RfBand.WCDMA_BC2;

            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }

    /// <summary>
    /// Band 8 variant, present only on the calibration side. Its fallback downlinks sit 225 above
    /// the uplinks, for example 2787/3012.
    /// </summary>
    public class NonSigWcdma_900_Tx_Rx_Cal_ChByCh : NonSigWcdma_2100_Tx_Rx_Cal_ChByCh
    {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            try
            {
                GetDefault(device, "Wcdma_900_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_900_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // load default settings
                uplinkChannels = new int[] { 2787, 2712, 2863 };
                downlinkChannels = new int[] { 3012, 2937, 3088 };
            }

            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = RfBand.WCDMA_BC8;

            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }

    /// <summary>
    /// Band 5 variant. Its fallback downlinks sit 225 above the uplinks, for example 4233/4458.
    /// </summary>
    public class NonSigWcdma_850_Tx_Rx_Cal_ChByCh : NonSigWcdma_2100_Tx_Rx_Cal_ChByCh
    {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            try
            {
                GetDefault(device, "Wcdma_850_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_850_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // load default settings
                uplinkChannels = new int[] { 4233, 4133, 4184 };
                downlinkChannels = new int[] { 4458, 4358, 4409 };
            }

            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = RfBand.WCDMA_BC5;

            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }
}
