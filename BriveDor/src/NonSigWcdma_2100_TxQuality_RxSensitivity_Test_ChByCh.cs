/*
 * Runs a WCDMA non-signaling transmit-quality and receive-sensitivity test for band 1, one
 * uplink/downlink channel pair at a time, with subclasses for bands 2 and 5. TestRun first calls
 * the virtual WCDMA_Delta_Parameters_Setting, which fills the two channel arrays and creates the
 * shared parameters object with its band and downlink measurement power. It then walks the pairs,
 * refills that same object for each one and hands it to a new QualcommWcdmaNonsignaling run.
 * Subclasses override only the setup method, so the loop and the measurement settings are shared
 * by every band.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigWcdma_2100_TxQuality_RxSensitivity_Test_ChByCh : RfTest
    {
        /// <summary>
        /// Created anew by WCDMA_Delta_Parameters_Setting at the start of each TestRun and then
        /// reused for every pair. Band and DownlinkPowersForMeasurements are set only in that
        /// method, so they carry into every pass of the loop.
        /// </summary>
        protected QualcommWcdmaNonsignalingParameters parameters;

        /// <summary>
        /// Matched with downlinkChannels by index: entry i of each array forms one pass. The loop
        /// length comes from this array alone, so downlinkChannels needs at least as many entries.
        /// </summary>
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;

        /// <summary>
        /// Built from the runtime type, so a derived band class logs under its own full name.
        /// </summary>
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Returns Passed unless some pair's run throws. The setup call must come first because the
        /// loop reads the parameters object and the channel arrays that it creates.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;
            {
                WCDMA_Delta_Parameters_Setting(device);

                // With the band-1 fallback channels this makes three passes: 9750/10700,
                // 9612/10562 and 9888/10838. Each downlink is 950 above its uplink.
                for (int i = 0; i < uplinkChannels.Length; i++)
                {
                    // Each pass drives a single pair. Convert.ToUInt16 throws OverflowException
                    // for a channel outside 0 to 65535, and since this runs before the try block,
                    // such a throw leaves TestRun instead of counting as a per-pair failure.
                    parameters.DownlinkChannels = new ushort[1];
                    parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[i]);
                    parameters.UplinkChannels = new ushort[1];
                    parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[i]);

                    // These settings are the same for every pair but are reassigned on each pass,
                    // so no value from an earlier pass carries over in the shared object.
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
                    parameters.MeasureAclr = YesNoParameter.Yes;
                    parameters.MeasureBer = YesNoParameter.Yes;
                    parameters.MeasureEvm = YesNoParameter.Yes;
                    parameters.MeasureFreqError = YesNoParameter.Yes;
                    parameters.MeasureInnerLoopPower = YesNoParameter.No;
                    parameters.MeasureIqImbalance = YesNoParameter.No;
                    parameters.MeasureIqOriginOffset = YesNoParameter.No;
                    parameters.MeasurePhaseError = YesNoParameter.No;
                    parameters.MeasureRssi = YesNoParameter.No;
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
                    // Read again on each pass under this key; "0" is the default text passed to
                    // GetDefault.
                    parameters.AdditionalWaitTimeSec = GetDefault(device, "Wcdma_Test_Additional_Wait_Time_Sec", "0");

                    TestSpec txSpec = new TestSpec();
                    // Both specs give the larger value first. The BER spec's second value is
                    // Double.MinValue, the most negative double, so no real reading can fall below
                    // it.
                    txSpec.AddLimits(35.0, -55.0);
                    parameters.TxPowerSpec = new TestSpec[] { txSpec };

                    TestSpec berSpec = new TestSpec();
                    berSpec.AddLimits(0.1, Double.MinValue);
                    parameters.BerSpec = new TestSpec[] { berSpec };

                    // Five new process objects are built on each pass, so no settings are shared
                    // between measurements or between pairs.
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

                    // The processes differ only in name, resolution and stability delta. The delta
                    // is 0.4 for Tx power, 100 for frequency error, 2 for EVM and 1 for ACLR and
                    // RSSI.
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

                    // RSSI alone uses StableInSpec here; the calibration variant uses Stable for
                    // the same process.
                    MeasureRSSI.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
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
                        // A new runner for each pair, given the inherited cal table and test set,
                        // plus the model, log, device and this test, before Execute. A throw from
                        // construction, setup or Execute all lands in the catch below.
                        QualcommWcdmaNonsignaling wcdma2100Test = new QualcommWcdmaNonsignaling(parameters);
                        
                        wcdma2100Test.SetCalTable(rfCalTable);
                        wcdma2100Test.SetTestSet(testSet);
                        wcdma2100Test.SetModel(device.Model);
                        wcdma2100Test.SetLog(Moto.Log);
                        wcdma2100Test.SetDevice(device);
                        wcdma2100Test.SetRfTest(this);

                        wcdma2100Test.Execute();
                    }
                    catch (Exception)
                    {
                        // Nothing resets the result to Passed, so one failing pair fails the whole
                        // step. The log line names the pair that failed.
                        stepResult = StepResult.Failed;
                        Moto.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[i], downlinkChannels[i]));   
                        continue;
                    }
                }
            }

            return stepResult;    
        }

        /// <summary>
        /// Called once per TestRun. Each override has to fill both channel arrays with
        /// index-matched entries and create parameters with its own band and downlink measurement
        /// power.
        /// </summary>
        protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            try
            {
                // If either lookup throws, both arrays get the fallbacks below, even one that was
                // already read.
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels",  out downlinkChannels);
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

            // The key is the band's string form plus _DownlinkPowerForMeasurements, so each band
            // reads its own entry. The default text is -106.7 here and -104.7 in both subclasses.
            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-106.7");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }

    /// <summary>
    /// Band 2 variant. Its fallback downlinks sit 400 above the uplinks, for example 9538/9938.
    /// </summary>
    public class NonSigWcdma_1900_TxQuality_RxSensitivity_Test_ChByCh : NonSigWcdma_2100_TxQuality_RxSensitivity_Test_ChByCh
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

            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-104.7");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }

    /// <summary>
    /// Band 5 variant. Its fallback downlinks sit 225 above the uplinks, for example 4233/4458.
    /// </summary>
    public class NonSigWcdma_850_TxQuality_RxSensitivity_Test_ChByCh : NonSigWcdma_2100_TxQuality_RxSensitivity_Test_ChByCh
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

            double downlinkPowersForMeasurement = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-104.7");
            parameters.DownlinkPowersForMeasurements = new double[] { downlinkPowersForMeasurement };
        }
    }
}
