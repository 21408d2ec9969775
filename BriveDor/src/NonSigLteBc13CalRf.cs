/*
 * Runs band 13 calibration without a live network. TestRun reads the mid downlink and uplink
 * channels from device settings and builds one local parameter set with calibration enabled and Tx
 * power, RSSI, frequency error and EVM measurement on. It then hands that set to a calibrating
 * runner. The runner is given the cal table, instrument, model, log, device and this step through
 * its setters, then Execute is called twice on the same instance, with the signal generator set to
 * its primary path before each pass. An exception from either pass comes back as a plain
 * Exception; otherwise the step returns Passed.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Band 13 calibration step. It builds one parameter set and runs the calibrating runner twice
    /// with it.
    /// </summary>
    public class NonSigLteBc13CalRf : RfTest
    {
        /// <summary>
        /// Returns the full name of the runtime type, so a subclass gets its own name rather than
        /// this class's.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// The parameters are built locally in this method, with no separate set-up method, so a
        /// subclass cannot change one value without overriding all of TestRun.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
             
            // Same channel settings as the band 13 connect step, so a device override changes both
            // steps alike.
            int channelm = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            // Convert.ToUInt16 further down throws OverflowException for a setting below 0 or
            // above 65535. That conversion runs before the try block, so such an exception leaves
            // TestRun as it is and is not rewrapped.
            int channelmuplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
                  
            // A fresh local object on each run, so no value from an earlier run leaks in. The
            // runner gets this one instance and uses it for both passes.
            QualcommLteNonsignalingParameters parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC13;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // This value is assigned again further down. Changing only this line has no effect,
            // because the later assignment wins.
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // ACLR and spectrum flatness are off, so no ACLR or flatness specs are set here. RSSI
            // is on, which is why an RSSI process and spec are built below.
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // These four values are replaced further down before anything runs. The values that
            // take effect are -70, 22, 50 resource blocks and power control on.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(1);            
            parameters.VfsConfigFile = "";
            // Calibration is on here and Off in the transmit-quality step. The connect step does
            // not set it at all.
            parameters.EnableCalibration = YesNoParameter.Yes;
            // The default here is "1.5", unlike the transmit-quality step's "0". That gives the
            // calibration runner extra settle time unless device settings say otherwise.
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.5");

            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(22);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;
            
            // The channel arrays are only created here, after the overrides. With the defaults,
            // downlink 5230 pairs with uplink 23230, which is 18000 higher.
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(channelm);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(channelmuplink);
                                      
            // Parameters for Tx Power
            MeasureProcessing.MeasureProcessParameters txPowerParameters = new MeasureProcessing.MeasureProcessParameters();
            // With StableInSpec, readings must also stay between -70 and 40. Otherwise the process
            // keeps reading until its 5 timeout runs out.
            txPowerParameters.HighLimit = 40;
            txPowerParameters.LowLimit = -70;
            txPowerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            // This process name differs from "TX_POWER" in the transmit-quality step, so its
            // results are logged under a separate name.
            txPowerParameters.ProcessName = "OPEN_LOOP_POWER";
            txPowerParameters.ReadingsToMeetCriteria = 3;
            txPowerParameters.Resolution = 0.1;
            // A spread of 0.3 is tighter than the 0.4 allowed for TX_POWER in the transmit-quality
            // step. The 5 timeout is a quarter of that step's 20.
            txPowerParameters.StabilityMaxDeltaAllowed = 0.3;
            txPowerParameters.Timeout = 5;
            txPowerParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            
            // Parameters for Rssi
            MeasureProcessing.MeasureProcessParameters rssiParameters = new MeasureProcessing.MeasureProcessParameters();
            // The -110 to -10 bounds only decide which readings StableInSpec accepts. Pass or fail
            // comes from the narrower RssiSpec below.
            rssiParameters.HighLimit = -10;
            rssiParameters.LowLimit = -110;
            rssiParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParameters.ProcessName = "RSSI";
            rssiParameters.ReadingsToMeetCriteria = 3;
            rssiParameters.Resolution = 0.1;
            // Three readings that spread by up to 1 count as stable and are averaged.
            rssiParameters.StabilityMaxDeltaAllowed = 1;
            rssiParameters.Timeout = 5;
            rssiParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Both processes are attached only after both are built. Frequency error and EVM are
            // attached right after each one is built.
            parameters.TxPowerMeasureProcess = txPowerParameters;
            parameters.RssiMeasureProcess = rssiParameters;

            TestSpec RssiSpec = new TestSpec();
            // RSSI must be within 3 of -70, the downlink measurement power set above, so -73 to
            // -67.
            RssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] {RssiSpec};
                      
            TestSpec txPowerSpec = new TestSpec();
            // The calibration power window of 15 to 26 is wider than the transmit-quality step's
            // 20 to 25.
            txPowerSpec.AddLimits(26.0, 15.0);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // Parameters for Frequency Error
            MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
            freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorParameters.ProcessName = "FREQ_ERROR";
            // Frequency error needs 3 stable readings here, against 2 in the transmit-quality
            // step. The 0.05 delta and the -0.1 to 0.1 window are the same.
            freqErrorParameters.ReadingsToMeetCriteria = 3;
            freqErrorParameters.Resolution = 0.001;
            freqErrorParameters.StabilityMaxDeltaAllowed = 0.05;
            freqErrorParameters.Timeout = 20;
            freqErrorParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = freqErrorParameters;
           
            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpec };

            // Parameters for EVM
            MeasureProcessing.MeasureProcessParameters evmParameters = new MeasureProcessing.MeasureProcessParameters();
            // EVM settings and the 0 to 12.5 window match the transmit-quality step exactly.
            evmParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmParameters.ProcessName = "EVM";
            evmParameters.ReadingsToMeetCriteria = 2;
            evmParameters.Resolution = 0.1;
            evmParameters.StabilityMaxDeltaAllowed = 3;
            evmParameters.Timeout = 20;
            evmParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmParameters;
            
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[] { evmSpec };
            
            //Set TestSet to Main
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");
            // Only building the runner, its setters and the two passes sit inside the try.
            // Everything above is outside it.
            try
            {
                                             
                 // A single runner instance is used for both passes, so any state it keeps from
                 // the first pass is present in the second.
                 QualcommLteNonsignalingCal myRf = new QualcommLteNonsignalingCal(parameters);
                 // The six setters run once, before the first pass, and are not repeated. The
                 // second pass relies on the values set here.
                 myRf.SetCalTable(rfCalTable);
                 myRf.SetTestSet(testSet);
                 myRf.SetModel(device.Model);
                 myRf.SetLog(Moto.Log);
                 myRf.SetDevice(device);
                 myRf.SetRfTest(this);

                 // The RF_CAL lines mark where each pass starts, so the two passes can be told
                 // apart in the log.
                 Moto.Log.Debug("RF_CAL", "************************");
                 Moto.Log.Debug("RF_CAL", "************************");
                 Moto.Log.Debug("RF_CAL", "Starting First Iteration");
                 Moto.Log.Debug("RF_CAL", "************************");
                 // If the first pass throws, the second never runs, and the failure is rewrapped
                 // with only its message.
                 myRf.Execute();

                 //Set TestSet to Main
                 testSet.IRfSignalGeneratorSetPrimaryRfPath("");

                 Moto.Log.Debug("RF_CAL", "************************");
                 Moto.Log.Debug("RF_CAL", "************************");
                 Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                 Moto.Log.Debug("RF_CAL", "************************");
                 // The second pass uses unchanged parameters, and its results are not compared
                 // with the first pass in this method. Passed is returned only if this pass also
                 // finishes without an exception.
                 myRf.Execute();

            }
            catch (Exception ex)
            {
                // No inner exception is attached, so a caller that catches a specific exception
                // type from the runner never sees that type here.
                throw new Exception(ex.Message);
            }
                      
            // Passed is the only result this method returns. Any other outcome leaves as an
            // exception.
            return ZendaZa.StepResult.Passed;
        }
    }
}
