/*
 * Defines WCDMA non-signaling RF test steps for five bands, in three families: open-loop Tx power
 * and RSSI tests that sweep several downlink levels against limits read per device, calibration
 * steps that use one downlink power and fixed wide limits, and disconnect steps that request
 * connection termination with every measurement off. Within each family the band-specific classes
 * change only WCDMA_Delta_Parameters_Setting, which creates a fresh
 * QualcommWcdmaNonsignalingParameters object, sets the band and loads the channel pair lists or
 * fixed channels. TestRun calls that method first and then writes radio settings, limits and
 * measurement-process settings into the same shared object. For each channel pair it builds a
 * nonsignaling engine, gives it the cal table, test set, model, log, device and the test itself,
 * and calls Execute. An exception from the engine is the only failure signal: the open-loop test
 * retries a pair, the calibration test moves on, and the disconnect step rethrows.
 */
using MotoCfc;
using System;
using System.Data.OleDb;
using System.IO;
using System.Web;
using Microsoft.VisualBasic;
using ZendaZa;
using Calc;
using Pritatro.NexTestEquipment.TestSet;
using System.Threading;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Open-loop transmit power and RSSI test for band 1 that the other open-loop band classes
    /// reuse, each overriding only WCDMA_Delta_Parameters_Setting. The parameters field is shared
    /// state: the setup method creates it, WCDMA_Limit_Setting fills its limits, and every channel
    /// iteration of TestRun rewrites its radio settings.
    /// </summary>
    public class NonSigWcdma_2100_TxOpenLoop_RSSI_Test : RfTest
    {
        /// <summary>
        /// Uses the runtime type, so a band subclass logs under its own full name, for example
        /// BriveDor.NonSigWcdma_850_TxOpenLoop_RSSI_Test, without redeclaring this property.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Replaced by each call to WCDMA_Delta_Parameters_Setting, so anything written to it
        /// before that call is lost.
        /// </summary>
        protected QualcommWcdmaNonsignalingParameters parameters;
        /// <summary>
        /// Paired by index with downlinkChannels: entry j of both arrays forms one test point.
        /// downlinkChannels must have at least as many entries as this array, or TestRun throws
        /// IndexOutOfRangeException outside its try block.
        /// </summary>
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;
        /// <summary>
        /// Runs the engine once per channel pair, with retries, and returns Passed unless some pair
        /// reaches the overall-failure branch. Once the result is Failed, it never returns to
        /// Passed.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            // Order matters here. This call builds the new parameters object and loads the channel
            // arrays, and WCDMA_Limit_Setting then writes into that object. Swapping the two calls
            // would discard the limits.
            WCDMA_Delta_Parameters_Setting(device);

            // The downlink level and spec arrays are set once here and reused unchanged for every
            // channel pair. The loop below rewrites only the channels, the radio settings and the
            // measurement processes.
            WCDMA_Limit_Setting(device);
            // Counts consecutive failed attempts. A successful Execute resets it to zero.
            int retry = 0;
            for (int j = 0; j < uplinkChannels.Length; j++)
            {
                // Each pass sends exactly one channel pair. Convert.ToUInt16 throws
                // OverflowException for a value below 0 or above 65535, and that exception leaves
                // TestRun because it happens before the try.
                parameters.DownlinkChannels = new ushort[1];
                parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[j]);
                parameters.UplinkChannels = new ushort[1];
                parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[j]);
                parameters.Ber95PctConfidenceState = BriveDor.OnOffState.On;
                // The BER fields are filled in, but MeasureBer is set to No below.
                parameters.BerBitsToMeasure = 10000;
                parameters.BerCoordination = BriveDor.EventCoordination.Synchronous;
                parameters.BetaC = 8;
                parameters.BetaD = 15;
                parameters.CpichLevel = -3.3;
                // The connection power stays at -65 on every pass, while the measurement levels
                // come from DownlinkPowersForMeasurements as set by WCDMA_Limit_Setting.
                parameters.DownlinkPowerForConnection = -65;
                parameters.DpchChannelCode = 9;
                parameters.DpchLevel = -10.3;
                parameters.DpchType = Pritatro.NexTestEquipment.TestSet.WcdmaDpchType.P1A16Ksps;
                parameters.EnableVfs = YesNoParameter.No;
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = 24;
                parameters.MeasureAclr = YesNoParameter.No;
                parameters.MeasureBer = YesNoParameter.No;
                parameters.MeasureEvm = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.No;
                parameters.MeasureInnerLoopPower = YesNoParameter.No;
                parameters.MeasureIqImbalance = YesNoParameter.No;
                parameters.MeasureIqOriginOffset = YesNoParameter.No;
                parameters.MeasurePhaseError = YesNoParameter.No;
                // MeasureRssi and MeasureTxPower are the only Measure switches set to Yes here.
                // They match the RssiSpec and TxPowerSpec arrays filled earlier.
                parameters.MeasureRssi = YesNoParameter.Yes;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.PccpchLevel = -8.3;
                parameters.PichLevel = -8.3;
                // The open algorithm is used with UplinkPowerControlState Off and the Alternating
                // bit pattern. The calibration class instead sets the state On with the AllZeros
                // pattern.
                parameters.PowerControlAlgorithm = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlAlgorithm.Open;
                parameters.PowerControlStepSize = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlStepSize.OneDecibel;
                parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
                parameters.SccpchLevel = -5.3;
                parameters.SchLevel = -8.3;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.Alternating;
                parameters.UplinkPowerControlState = BriveDor.OnOffState.Off;
                // The wait time is read from the device defaults under a key of its own, with "0"
                // passed as the default argument. The calibration class uses a different key with
                // "1".
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Wcdma_Test_Additional_Wait_Time_Sec", "0");
                // Fresh measurement-process objects are built on every pass and attached below,
                // replacing those of the previous pass. All five use the Stable criterion and
                // return an Average. Their remaining fields set how many readings must agree,
                // within what delta, at what resolution and under what timeout.
                MeasureProcessing.MeasureProcessParameters txPowerProcess = new MeasureProcessing.MeasureProcessParameters();
				MeasureProcessing.MeasureProcessParameters fereqErrorProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters evmProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters alcrProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters rssiProcess = new MeasureProcessing.MeasureProcessParameters();

				// The Tx power process differs from the other four here. It needs 2 readings
				// instead of 3, is the only one that sets MaxReadingsAllowed (to 10), and has a
				// Timeout of -1.0 where the others use 10.0.
				txPowerProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            txPowerProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            txPowerProcess.ProcessName = "TX_POWER";
	            txPowerProcess.ReadingsToMeetCriteria = 2;
	            txPowerProcess.Resolution = 0.1;
	            txPowerProcess.StabilityMaxDeltaAllowed = 0.4;
	            txPowerProcess.Timeout =-1.0;
	            txPowerProcess.MaxReadingsAllowed = 10;
	            txPowerProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            // The frequency error, EVM and ACLR processes are still configured and attached,
	            // even though their Measure switches above are No.
	            fereqErrorProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            fereqErrorProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            fereqErrorProcess.ProcessName = "FREQ_ERR";
	            fereqErrorProcess.ReadingsToMeetCriteria = 3;
	            fereqErrorProcess.Resolution = 1.0;
	            fereqErrorProcess.StabilityMaxDeltaAllowed = 100.0;
	            fereqErrorProcess.Timeout = 10.0;
	            fereqErrorProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            evmProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            evmProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            evmProcess.ProcessName = "EVM";
	            evmProcess.ReadingsToMeetCriteria = 3;
	            evmProcess.Resolution = 1.0;
	            evmProcess.StabilityMaxDeltaAllowed = 2.0;
	            evmProcess.Timeout = 10.0;
	            evmProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            alcrProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            alcrProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            alcrProcess.ProcessName = "ACLR";
	            alcrProcess.ReadingsToMeetCriteria = 3;
	            alcrProcess.Resolution = 0.1;
	            alcrProcess.StabilityMaxDeltaAllowed = 1.0;
	            alcrProcess.Timeout = 10.0;
	            alcrProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            // The RSSI process needs 3 readings within a delta of 1.0, at a resolution of 0.1.
	            rssiProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            rssiProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            rssiProcess.ProcessName = "RSSI";
	            rssiProcess.ReadingsToMeetCriteria = 3;
	            rssiProcess.Resolution = 0.1;
	            rssiProcess.StabilityMaxDeltaAllowed = 1.0;
	            rssiProcess.Timeout = 10.0;
	            rssiProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

				// The engine built below receives all five processes through the parameters
				// object.
				parameters.TxPowerMeasureProcess = txPowerProcess;
				parameters.FreqErrorMeasureProcess= fereqErrorProcess;
				parameters.EvmMeasureProcess = evmProcess;
				parameters.AlcrMeasureProcess = alcrProcess;
				parameters.RssiMeasureProcess = rssiProcess;

                try
                {
                    // A new engine is built on every attempt from the same parameters object. All
                    // setters run before Execute, and this code treats an exception from any of
                    // these calls as a failed attempt.
                    QualcommWcdmaNonsignaling WcdmaNs = new QualcommWcdmaNonsignaling(parameters);
                    WcdmaNs.SetCalTable(rfCalTable);
                    WcdmaNs.SetTestSet(testSet);
                    WcdmaNs.SetModel(device.Model);
                    WcdmaNs.SetLog(Moto.Log);
                    WcdmaNs.SetDevice(device);
                    WcdmaNs.SetRfTest(this);
                    WcdmaNs.Execute();
                    // A success clears the counter, so a later pair starts its retries from zero.
                    retry = 0;
                }
                catch (Exception)
                {
                    // Trace starting from retry 0: the first three failures each log, increment
                    // retry and step j back, so the loop's j++ repeats the same pair. The next
                    // failure, with retry at 3, takes this branch: it marks the step Failed, logs,
                    // and lets the loop advance without changing retry.
                    if (retry > 2)
                    {
                        result = StepResult.Failed;
                        Moto.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[j], downlinkChannels[j]));
                    }
                    else
                    {
                        Moto.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} test result fail. Retry test.", uplinkChannels[j], downlinkChannels[j]));
                        retry++;
                        // Undoes the loop's j++ so that the same index is tried again on the next
                        // pass.
                        j -= 1;
                    }
                }
            }
            // Passed only if no channel pair reached the overall-failure branch.
            return result;
        }

        /// <summary>
        /// Builds the RSSI and open-loop Tx power limits for the first N downlink levels and writes
        /// them into parameters together with the levels. Index i of DownlinkPowersForMeasurements,
        /// RssiSpec and TxPowerSpec describes the same measurement point. It requires parameters to
        /// exist, so it must run after WCDMA_Delta_Parameters_Setting.
        /// </summary>
        private void WCDMA_Limit_Setting(IDevice device)
        {
            // N defaults to 5, which uses levels -90 through -50 and leaves -40 out. A configured
            // value above 6, the length of both tables, throws IndexOutOfRangeException. A value
            // of 0 leaves all three arrays empty.
            int downLinkLevelCount = GetDefault(device, "Wcdma_Number_Of_Downlink_Level_For_Rssi_Test", 5);
            // Kept in the same order as downLinkPower below. At each index the two values sum to
            // -79: for example -90 with 11, and -50 with -29.
            double[] downLinkLevel = { -90,-80,-70,-60,-50,-40 };
            TestSpec[] rssiSpec = new TestSpec[downLinkLevelCount];
            for (int i = 0; i < downLinkLevelCount; i++)
            {
                rssiSpec[i] = new TestSpec();
                // The key holds the level as printed by ToString, so index 0 gives WCDMA_RSSI_-90.
                // A limits entry must use that exact spelling for GetLSL and GetUSL to find it.
                string key_name = @"WCDMA_RSSI_"+(downLinkLevel[i]).ToString();
                double rssiLSL = GetLSL(device, key_name);
                double rssiUSL = GetUSL(device, key_name);
                // In every AddLimits call in this file, the upper limit comes first and the lower
                // limit second.
                rssiSpec[i].AddLimits(rssiUSL, rssiLSL);
            }

            // Each entry is the Tx power key suffix for the level at the same index in
            // downLinkLevel.
            double[] downLinkPower = { 11,1,-9,-19,-29,-39 };
            TestSpec[] txPowerSpec = new TestSpec[downLinkLevelCount];
            for (int i = 0; i < downLinkLevelCount; i++)
            {
                txPowerSpec[i] = new TestSpec();
                // Index 0 gives WCDMA_OPEN_LOOP_POWER_11dBm, and index 4 gives
                // WCDMA_OPEN_LOOP_POWER_-29dBm.
                string key_name = @"WCDMA_OPEN_LOOP_POWER_" + (downLinkPower[i]).ToString() + @"dBm";
                double rssiLSL = GetLSL(device, key_name);
                double rssiUSL = GetUSL(device, key_name);
                txPowerSpec[i].AddLimits(rssiUSL, rssiLSL);
            }
            // These arrays are sized to N so that they line up by index with the two spec arrays.
            parameters.DownlinkPowersForMeasurements = new double[downLinkLevelCount];
            parameters.RssiSpec = new TestSpec[downLinkLevelCount];
            parameters.TxPowerSpec = new TestSpec[downLinkLevelCount];
            for (int i = 0; i < downLinkLevelCount; i++)
            {
                // The level values, not the Tx power key values, become the downlink powers for
                // measurement.
                parameters.DownlinkPowersForMeasurements[i] = downLinkLevel[i];
                parameters.RssiSpec[i] = rssiSpec[i];
                parameters.TxPowerSpec[i] = txPowerSpec[i];
            }
        }

        /// <summary>
        /// Creates a fresh parameters object, sets band WCDMA_BC1 and loads the channel lists for
        /// that band. Each band subclass overrides this whole method with its own keys, built-in
        /// lists and band.
        /// </summary>
        protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device)
        {

            try
            {
                // If either lookup throws, both arrays are replaced by the built-in lists below,
                // even when the uplink lookup had already succeeded.
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                /// Use default test channel            
                uplinkChannels = new int[3] { 9750, 9612, 9888 };
                // The built-in lists keep three pairs aligned by index. In each pair the downlink
                // entry is 950 above the uplink entry, for example 9750 with 10700.
                downlinkChannels = new int[3] { 10700, 10562, 10838 };
            }
            // Built after the channels are loaded, so nothing from an earlier run survives in
            // parameters.
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1;
        }
    }

    /// <summary>
    /// Band WCDMA_BC2 open-loop test. It reuses TestRun and the limit setup unchanged and swaps in
    /// its own channel keys and built-in channels.
    /// </summary>
    public class NonSigWcdma_1900_TxOpenLoop_RSSI_Test : NonSigWcdma_2100_TxOpenLoop_RSSI_Test
    {
        /// <summary>
        /// Same fallback rule as the base: a throw from either lookup replaces both lists. In each
        /// built-in pair here, the downlink entry is 400 above the uplink entry.
        /// </summary>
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 9538, 9271, 9400 };
                downlinkChannels = new int[3] { 9938, 9671, 9800 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC2;
        }

    }

    /// <summary>
    /// Band WCDMA_BC4 open-loop test. Only the channel keys, the built-in channels and the band
    /// differ from the base.
    /// </summary>
    public class NonSigWcdma_1700_TxOpenLoop_RSSI_Test : NonSigWcdma_2100_TxOpenLoop_RSSI_Test
    {
        /// <summary>
        /// In each built-in pair here, the downlink entry is 225 above the uplink entry, for
        /// example 1312 with 1537.
        /// </summary>
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {

            try
            {
                GetDefault(device, "Wcdma_1700_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_1700_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                /// Use default test channel            
                uplinkChannels = new int[3] { 1312, 1412, 1513 };
                downlinkChannels = new int[3] { 1537, 1637, 1738 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC4;
        }

    }

    /// <summary>
    /// Band WCDMA_BC8 open-loop test. It differs from the base only in channel setup and band.
    /// </summary>
    public class NonSigWcdma_900_TxOpenLoop_RSSI_Test : NonSigWcdma_2100_TxOpenLoop_RSSI_Test
    {
        /// <summary>
        /// In each built-in pair here, the downlink entry is 225 above the uplink entry, for
        /// example 2787 with 3012.
        /// </summary>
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 2787, 2712, 2863 };
                downlinkChannels = new int[3] { 3012, 2937, 3088 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC8;
        }
    }

    /// <summary>
    /// Band WCDMA_BC5 open-loop test. It differs from the base only in channel setup and band.
    /// </summary>
    public class NonSigWcdma_850_TxOpenLoop_RSSI_Test : NonSigWcdma_2100_TxOpenLoop_RSSI_Test
    {

        /// <summary>
        /// In each built-in pair here, the downlink entry is 225 above the uplink entry, for
        /// example 4233 with 4458.
        /// </summary>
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 4233, 4133, 4184 };
                downlinkChannels = new int[3] { 4458, 4358, 4409 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC5;
        }
    }


    /// <summary>
    /// Calibration counterpart of the open-loop test. It uses the same per-pair loop, but runs
    /// QualcommWcdmaNonsignalingCal with fixed wide limits, a single downlink power and no retries.
    /// Band subclasses again override only WCDMA_Delta_Parameters_Setting.
    /// </summary>
    public class NonSigWcdma_2100_Tx_Rx_Cal : RfTest
    {
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected QualcommWcdmaNonsignalingParameters parameters;
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;
        /// <summary>
        /// Each pair gets one attempt. A failure marks the step Failed and is logged, and the loop
        /// continues with the next pair.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            // Creates parameters and sets the single calibration downlink power, which the loop
            // below leaves in place.
            WCDMA_Delta_Parameters_Setting(device);
            for (int j = 0; j < uplinkChannels.Length; j++)
            {
                parameters.DownlinkChannels = new ushort[1];
                parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[j]);
                parameters.UplinkChannels = new ushort[1];
                parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[j]);
                parameters.Ber95PctConfidenceState = BriveDor.OnOffState.On;
                parameters.BerBitsToMeasure = 10000;
                parameters.BerCoordination = BriveDor.EventCoordination.Synchronous;
                parameters.BetaC = 8;
                parameters.BetaD = 15;
                parameters.CpichLevel = -3.3;
                parameters.DownlinkPowerForConnection = -65;
                parameters.DpchChannelCode = 9;
                parameters.DpchLevel = -10.3;
                parameters.DpchType = Pritatro.NexTestEquipment.TestSet.WcdmaDpchType.P1A16Ksps;
                parameters.EnableVfs = YesNoParameter.No;
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = 24;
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
                parameters.PowerControlAlgorithm = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlAlgorithm.Open;
                parameters.PowerControlStepSize = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlStepSize.OneDecibel;
                parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
                parameters.SccpchLevel = -5.3;
                parameters.SchLevel = -8.3;
                parameters.TerminateConnection = YesNoParameter.No;
                // The AllZeros pattern is combined with UplinkPowerControlState On. The open-loop
                // test uses Alternating with the state Off.
                parameters.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllZeros;
                parameters.UplinkPowerControlState = BriveDor.OnOffState.On;
                /// Enable calibration
                parameters.EnableCalibration = YesNoParameter.Yes;
                // The default wait here is "1" under a separate key, against "0" in the open-loop
                // test.
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Wcdma_Cal_Test_Additional_Wait_Time_Sec", "1");
                // The limits are rebuilt on every pass as one-element arrays, matching the single
                // entry of DownlinkPowersForMeasurements. Here, too, the upper limit comes first.
                TestSpec txPowerSpec = new TestSpec();
                txPowerSpec.AddLimits(35, -55);
                parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };

                TestSpec berSpec = new TestSpec();
                // A lower limit of double.MinValue leaves only the 0.1 upper limit to constrain
                // BER, although MeasureBer is No above.
                berSpec.AddLimits(0.1, double.MinValue);
                parameters.BerSpec = new TestSpec[1] { berSpec };

                TestSpec rssiSpec = new TestSpec();
                rssiSpec.AddLimits(-10, -110);
                parameters.RssiSpec = new TestSpec[1] { rssiSpec };

                MeasureProcessing.MeasureProcessParameters txPowerProcess = new MeasureProcessing.MeasureProcessParameters();
				MeasureProcessing.MeasureProcessParameters fereqErrorProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters evmProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters alcrProcess = new MeasureProcessing.MeasureProcessParameters();
	            MeasureProcessing.MeasureProcessParameters rssiProcess = new MeasureProcessing.MeasureProcessParameters();

				txPowerProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            txPowerProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            txPowerProcess.ProcessName = "TX_POWER";
	            // Unlike in the open-loop test, Tx power here needs 3 readings, uses the 10.0
	            // timeout of the other processes and leaves MaxReadingsAllowed unset.
	            txPowerProcess.ReadingsToMeetCriteria = 3;
	            txPowerProcess.Resolution = 0.1;
	            txPowerProcess.StabilityMaxDeltaAllowed = 0.4;
	            txPowerProcess.Timeout = 10.0;
	            txPowerProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            fereqErrorProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            fereqErrorProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            fereqErrorProcess.ProcessName = "FREQ_ERR";
	            fereqErrorProcess.ReadingsToMeetCriteria = 3;
	            fereqErrorProcess.Resolution = 1.0;
	            fereqErrorProcess.StabilityMaxDeltaAllowed = 100.0;
	            fereqErrorProcess.Timeout = 10.0;
	            fereqErrorProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            evmProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            evmProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            evmProcess.ProcessName = "EVM";
	            evmProcess.ReadingsToMeetCriteria = 3;
	            evmProcess.Resolution = 1.0;
	            evmProcess.StabilityMaxDeltaAllowed = 2.0;
	            evmProcess.Timeout = 10.0;
	            evmProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            alcrProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            alcrProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            alcrProcess.ProcessName = "ACLR";
	            alcrProcess.ReadingsToMeetCriteria = 3;
	            alcrProcess.Resolution = 0.1;
	            alcrProcess.StabilityMaxDeltaAllowed = 1.0;
	            alcrProcess.Timeout = 10.0;
	            alcrProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

	            rssiProcess.MeasureCriteria =  MeasureProcessing.MeasureCriteria.Stable;
	            rssiProcess.MeasureReturnType =  MeasureProcessing.MeasureReturnType.Average;
	            rssiProcess.ProcessName = "RSSI";
	            rssiProcess.ReadingsToMeetCriteria = 3;
	            rssiProcess.Resolution = 0.1;
	            rssiProcess.StabilityMaxDeltaAllowed = 1.0;
	            rssiProcess.Timeout = 10.0;
	            rssiProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

				parameters.TxPowerMeasureProcess = txPowerProcess;
				parameters.FreqErrorMeasureProcess= fereqErrorProcess;
				parameters.EvmMeasureProcess = evmProcess;
				parameters.AlcrMeasureProcess = alcrProcess;
				parameters.RssiMeasureProcess = rssiProcess;

                try
                {
                    // The calibration engine type is used here, with the same setter order
                    // followed by Execute as in the open-loop test.
                    QualcommWcdmaNonsignalingCal WcdmaNs = new QualcommWcdmaNonsignalingCal(parameters);
                    WcdmaNs.SetCalTable(rfCalTable);
                    WcdmaNs.SetTestSet(testSet);
                    WcdmaNs.SetModel(device.Model);
                    WcdmaNs.SetLog(Moto.Log);
                    WcdmaNs.SetDevice(device);
                    WcdmaNs.SetRfTest(this);
                    WcdmaNs.Execute();
                }
                catch (Exception)
                {
                    result = StepResult.Failed;
                    Moto.Log.Error(TAG, string.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[j], downlinkChannels[j]));
                }
            }
            return result;
        }

        /// <summary>
        /// Performs the same channel lookup and fallback as the open-loop base, then adds one
        /// calibration downlink power.
        /// </summary>
        protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device)
        {

            try
            {
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                /// Use default test channel            
                uplinkChannels = new int[3] { 9750, 9612, 9888 };
                downlinkChannels = new int[3] { 10700, 10562, 10838 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1;

            //for Cal, only support one power level
            double downLinkPowerLevel = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            // The key is built from the enum name of Band, so band 1 reads
            // WCDMA_BC1_DownlinkPowerForCalibration, with "-80" as the default argument. Band must
            // therefore be set before the lookup. The one-element array matches the single-element
            // specs built in TestRun.
            double[] downLinkPower = new double[1] { downLinkPowerLevel };
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }
    }

    /// <summary>
    /// Band WCDMA_BC2 calibration. It uses the 1900 channel keys and built-in channels, and its
    /// power key becomes WCDMA_BC2_DownlinkPowerForCalibration.
    /// </summary>
    public class NonSigWcdma_1900_Tx_Rx_Cal : NonSigWcdma_2100_Tx_Rx_Cal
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 9538, 9271, 9400 };
                downlinkChannels = new int[3] { 9938, 9671, 9800 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC2;

            //for Cal, only support one power level
            double downLinkPowerLevel = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            double[] downLinkPower = new double[1] { downLinkPowerLevel };
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }
    }

    /// <summary>
    /// Band WCDMA_BC4 calibration. It uses the 1700 channel keys and built-in channels, and its
    /// power key becomes WCDMA_BC4_DownlinkPowerForCalibration.
    /// </summary>
    public class NonSigWcdma_1700_Tx_Rx_Cal : NonSigWcdma_2100_Tx_Rx_Cal
    {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {

            try
            {
                GetDefault(device, "Wcdma_1700_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_1700_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                /// Use default test channel            
                uplinkChannels = new int[3] { 1312, 1412, 1513 };
                downlinkChannels = new int[3] { 1537, 1637, 1738 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC4;

            //for Cal, only support one power level
            double downLinkPowerLevel = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            double[] downLinkPower = new double[1] { downLinkPowerLevel };
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }
    }

    /// <summary>
    /// Band WCDMA_BC8 calibration. It uses the 900 channel keys and built-in channels, and its
    /// power key becomes WCDMA_BC8_DownlinkPowerForCalibration.
    /// </summary>
    public class NonSigWcdma_900_Tx_Rx_Cal : NonSigWcdma_2100_Tx_Rx_Cal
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 2787, 2712, 2863};
                downlinkChannels = new int[3] { 3012, 2937,3088 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC8;

            //for Cal, only support one power level
            double downLinkPowerLevel = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            double[] downLinkPower = new double[1] { downLinkPowerLevel };
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }
    }

    /// <summary>
    /// Band WCDMA_BC5 calibration. It uses the 850 channel keys and built-in channels, and its
    /// power key becomes WCDMA_BC5_DownlinkPowerForCalibration.
    /// </summary>
    public class NonSigWcdma_850_Tx_Rx_Cal : NonSigWcdma_2100_Tx_Rx_Cal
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
                /// Use default test channel            
                uplinkChannels = new int[3] { 4233, 4133, 4184 };
                downlinkChannels = new int[3] { 4458, 4358, 4409 };
            }
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC5;

            //for Cal, only support one power level
            double downLinkPowerLevel = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForCalibration", "-80");
            double[] downLinkPower = new double[1] { downLinkPowerLevel };
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }
    }

    /// <summary>
    /// Disconnect step. TestRun sets TerminateConnection to Yes, switches every measurement off and
    /// runs the nonsignaling engine once, returning Passed when no exception occurs.
    /// </summary>
    public class NonSigWcdma2100DisConnectRf : NonSigWcdma2100ConnectRf_Mid
    {
        private string TAG        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// WCDMA_Delta_Parameters_Setting must run first because the overrides in this file replace
        /// parameters. The fixed settings below are then written onto the new object.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            WCDMA_Delta_Parameters_Setting(device);
            parameters.BetaC = 8;
            parameters.BetaD = 15;
            parameters.DpchChannelCode = 9;
            parameters.ExpectedUplinkPower = 24;
            parameters.UplinkPowerControlState = BriveDor.OnOffState.On;
            parameters.DownlinkPowerForConnection = -65;
            parameters.DpchLevel = -10.3;
            parameters.CpichLevel = -3.3;
            parameters.SccpchLevel = -5.3;
            parameters.PowerControlAlgorithm = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlAlgorithm.Open;
            parameters.PowerControlStepSize = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlStepSize.OneDecibel;
            parameters.DpchType = Pritatro.NexTestEquipment.TestSet.WcdmaDpchType.P1A16Ksps;
            parameters.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllZeros;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBer = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureInnerLoopPower = YesNoParameter.No;
            parameters.MeasureIqImbalance = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasurePhaseError = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.PccpchLevel = -8.3;
            parameters.PichLevel = -8.3;
            parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
            parameters.SchLevel = -8.3;
            // This is the only YesNoParameter set to Yes in this method, since every Measure
            // switch and EstablishConnection are No.
            parameters.TerminateConnection = YesNoParameter.Yes;
            try
            {
                QualcommWcdmaNonsignaling WcdmaNs = new QualcommWcdmaNonsignaling(parameters);
                WcdmaNs.SetCalTable(rfCalTable);
                WcdmaNs.SetTestSet(testSet);
                WcdmaNs.SetModel(device.Model);
                WcdmaNs.SetLog(Moto.Log);
                WcdmaNs.SetDevice(device);
                WcdmaNs.SetRfTest(this);
                WcdmaNs.Execute();
            }
            catch (Exception ex)
            {
                // A failure is rethrown as a new Exception that carries only the original message,
                // so the caller sees a plain Exception rather than the original exception type.
                throw new Exception(ex.Message);
            }
            return StepResult.Passed;
        }
    }
    /// <summary>
    /// Has no members of its own, so it runs TestRun and WCDMA_Delta_Parameters_Setting exactly as
    /// inherited.
    /// </summary>
    public class NonSigWcdma1900DisConnectRf : NonSigWcdma2100DisConnectRf
    {

    }
    /// <summary>
    /// Band WCDMA_BC4 disconnect step. It uses one fixed pair, uplink 1513 and downlink 1738, with
    /// no lookup in the device defaults.
    /// </summary>
    public class NonSigWcdma1700DisConnectRf : NonSigWcdma2100DisConnectRf
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Creates parameters anew and fills in the band, the single channel pair and a one-element
        /// downlink power. TestRun needs this object to exist before it writes its fixed settings.
        /// </summary>
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC4;
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(1738);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(1513);
            //use this parameter to store target power
            double[] downLinkPower = new double[1] { -65 };
            // TestRun also sets DownlinkPowerForConnection to the same -65.
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }

    }

    /// <summary>
    /// Band WCDMA_BC5 disconnect step with the fixed pair uplink 4184 and downlink 4409. Otherwise
    /// it matches the band 4 step.
    /// </summary>
    public class NonSigWcdma850DisConnectRf : NonSigWcdma2100DisConnectRf
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            // A new object is created here, so no value from an earlier step carries over.
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC5;
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(4409);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(4184);
            //use this parameter to store target power
            double[] downLinkPower = new double[1] { -65 };
            // Same -65 value as the band 4 step, stored in the one-element array that TestRun
            // leaves untouched.
            parameters.DownlinkPowersForMeasurements = downLinkPower;
        }

    }

 
}
