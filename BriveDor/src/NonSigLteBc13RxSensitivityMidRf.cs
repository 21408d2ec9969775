/*
 * Runs a non-signalling receive-sensitivity check on the band 13 mid channel. It reads the channel
 * pair and the downlink level from per-model settings, fills one parameter object, and attaches
 * measurement processes and limit specs for transmit power, ACLR, EVM, BLER and RSSI. Everything
 * then goes to QualcommLteNonsignaling, whose Execute runs and logs the measurement. A failure is
 * logged with its stack trace and rethrown as a plain Exception; otherwise the step returns
 * Passed.
 */
using Log = Moto.Log;
namespace BriveDor
{
    using System;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;

    /// <summary>
    /// Receive sensitivity step on the band 13 mid channel. Only BLER is enabled, measured over 700
    /// blocks at one low downlink level.
    /// </summary>
    public class NonSigLteBc13RxSensitivityMidRf : RfTest
    {
        /// <summary>
        /// Resolved from the runtime type, so a subclass logs under its own full name. Used as the
        /// tag for the error log in the catch block.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Executes the test.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cache">The cache.</param>
        /// <returns></returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // A missing setting falls back to 5230. Convert.ToUInt16 below throws
            // OverflowException for a value outside 0..65535, and because that happens in the
            // initializer before the try, it escapes without being logged.
            int midChannelDownlink = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            // Read separately from the downlink value. A model that overrides only one of the pair
            // keeps the default for the other.
            int midChannelUplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
            // Single-entry arrays: one downlink level, one uplink setting.
            QualcommLteNonsignalingParameters lteParam = new QualcommLteNonsignalingParameters
            {
                Band = RfBand.LTE_BC13,
                Bler95PctConfidenceState = OnOffState.Off,
                BlerBlocksToMeasure = 700,
                CaSccBand = RfBand.NONE,
                CaSccDownlinkChannel = 65535,
                CellId = 0,
                DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP",
                DownlinkChannels = new ushort[] { Convert.ToUInt16(midChannelDownlink) },
                DownlinkPowerForConnection = -65,
                DownlinkPowersForMeasurements = new double[] { GetDefault(device, "LTE_" + RfBand.LTE_BC13.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") },
                EnableVfs = YesNoParameter.No,
                EstablishConnection = YesNoParameter.No,
                EvaluateAndLogResults = YesNoParameter.Yes,
                MeasureAclr = YesNoParameter.No,
                MeasureBler = YesNoParameter.Yes,
                MeasureEvm = YesNoParameter.No,
                MeasureFreqError = YesNoParameter.No,
                MeasureIqOriginOffset = YesNoParameter.No,
                MeasureRssi = YesNoParameter.No,
                MeasureSpectrumFlatness = YesNoParameter.No,
                MeasureThroughput = YesNoParameter.No,
                MeasureTxCurrent = YesNoParameter.No,
                MeasureTxPower = YesNoParameter.No,
                ReceiverPath = ReceiverPath.Main,
                SignalType = SignalType.LTE_FDD,
                SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_7,
                TerminateConnection = YesNoParameter.No,
                TransmitterPath = TransmitterPath.Tx0,
                TriggerCurrent = 400,
                UplinkActiveResourceBlockStartIndexes = new int[] { 0 },
                UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz },
                UplinkChannels = new ushort[] { Convert.ToUInt16(midChannelUplink) },
                UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1,
                UplinkExpectedPowers = new double[] { Convert.ToDouble(23) },
                UplinkModulations = new LteModulation[] { LteModulation.QPSK },
                UplinkPowerControlState = OnOffState.On,
                UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) },
                VfsConfigFile = "",
                EnableCalibration = YesNoParameter.No,
                AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0")
            };

            // Four measurement processes are built here. All of them are attached to lteParam, but
            // only the Measure flags set to Yes above select what runs.
            MeasureProcessing.MeasureProcessParameters txPwrMeasProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters alcrMeasProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters evmMeasProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters rssiMeasProcess = new MeasureProcessing.MeasureProcessParameters();

            // Stable, not StableInSpec, so no High/LowLimit is set on this process. The 20 s
            // timeout allows for the uplink settling under power control.
            txPwrMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            // The result is the average of 3 readings that lie within 0.4 of each other, rounded
            // to 0.1, within a 20 s timeout.
            txPwrMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPwrMeasProcess.ProcessName = "TX_POWER";
            txPwrMeasProcess.ReadingsToMeetCriteria = 3;
            txPwrMeasProcess.Resolution = 0.1;
            txPwrMeasProcess.StabilityMaxDeltaAllowed = 0.4;
            txPwrMeasProcess.Timeout = 20;
            // Sends process messages to the application logger. The open-loop step leaves this
            // handler unset.
            txPwrMeasProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            // Upper limit 25 and lower limit 20 bracket the expected uplink power of 23, leaving 3
            // below it and 2 above.
            TestSpec txPowerSpec = new TestSpec();
            // AddLimits takes the upper limit first, then the lower: 20..25 dBm here.
            txPowerSpec.AddLimits(25, 20);

            lteParam.TxPowerMeasureProcess = txPwrMeasProcess;
            // One spec, because there is one downlink level. Entry n of each spec array goes with
            // entry n of DownlinkPowersForMeasurements.
            lteParam.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // ReadingCount with one reading returns the last reading as is, so no stability delta
            // applies.
            alcrMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            alcrMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            alcrMeasProcess.ProcessName = "ACLR";
            alcrMeasProcess.ReadingsToMeetCriteria = 1;
            alcrMeasProcess.Resolution = 0.1;
            alcrMeasProcess.StabilityMaxDeltaAllowed = 0;
            alcrMeasProcess.Timeout = 20;
            // Its messages go to the same application logger as the other processes.
            alcrMeasProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            lteParam.AlcrMeasureProcess = alcrMeasProcess;

            // Three specs per side of the carrier: one EUTRA adjacent channel and two UTRA
            // channels.
            TestSpec testSpec_LowerEutra1 = new TestSpec();
            TestSpec testSpec_LowerUtra1 = new TestSpec();
            TestSpec testSpec_LowerUtra2 = new TestSpec();
            TestSpec testSpec_UpperEutra1 = new TestSpec();
            TestSpec testSpec_UpperUtra1 = new TestSpec();
            TestSpec testSpec_UpperUtra2 = new TestSpec();

            // Upper limit first. -100 serves as a floor far below any expected leakage.
            testSpec_LowerEutra1.AddLimits(-33, -100);
            // Worked example: a reading of -35 passes LowerEutra1, whose upper limit is -33, but
            // fails LowerUtra1, whose upper limit is -36.
            testSpec_LowerUtra1.AddLimits(-36, -100);
            testSpec_LowerUtra2.AddLimits(-39, -100);
            testSpec_UpperEutra1.AddLimits(-33, -100);
            testSpec_UpperUtra1.AddLimits(-36, -100);
            testSpec_UpperUtra2.AddLimits(-36, -100);

            // Lower Spec[0] for ALCR measurement:
            lteParam.AclrLowerEutra1Spec = new TestSpec[] { testSpec_LowerEutra1 };
            // Each single-element array lines up with the single downlink level, as with the
            // transmit-power spec.
            lteParam.AclrLowerUtra1Spec = new TestSpec[] { testSpec_LowerUtra1 };
            lteParam.AclrLowerUtra2Spec = new TestSpec[] { testSpec_LowerUtra2 };

            // Upper Spec[1] for ALCR measurement:
            lteParam.AclrUpperEutra1Spec = new TestSpec[] { testSpec_UpperEutra1 };
            lteParam.AclrUpperUtra1Spec = new TestSpec[] { testSpec_UpperUtra1 };
            lteParam.AclrUpperUtra2Spec = new TestSpec[] { testSpec_UpperUtra2 };

            // EVM settles on 2 readings within 3.0 of each other and returns their average, with a
            // looser spread than the power processes.
            evmMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasProcess.ProcessName = "EVM";
            evmMeasProcess.ReadingsToMeetCriteria = 2;
            evmMeasProcess.Resolution = 0.1;
            evmMeasProcess.StabilityMaxDeltaAllowed = 3.0;
            evmMeasProcess.Timeout = 20;
            evmMeasProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            // Attached so the executor has a process available, although no measurement flag for
            // EVM is set in this step.
            lteParam.EvmMeasureProcess = evmMeasProcess;

            TestSpec testSpecEvm = new TestSpec();
            // EVM in percent, from 0 to 12.5.
            testSpecEvm.AddLimits(12.5, 0);

            // EvmSpec holds one entry, paired with the single downlink level.
            lteParam.EvmSpec = new TestSpec[] { testSpecEvm };

            lteParam.TxPowerSpec[0] = testSpecEvm;

            TestSpec testSpecBler = new TestSpec();
            // BLER error rate must fall between 0 and 5.
            testSpecBler.AddLimits(5, 0);

            // BlerSpec entry 0 pairs with the single level read into
            // DownlinkPowersForMeasurements, whose default is -94.0.
            lteParam.BlerSpec = new TestSpec[] { testSpecBler };

            // Same RSSI process settings as the open-loop step.
            rssiMeasProcess.HighLimit = -10;
            rssiMeasProcess.LowLimit = -110;
            rssiMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasProcess.ProcessName = "RSSI";
            rssiMeasProcess.ReadingsToMeetCriteria = 3;
            rssiMeasProcess.Resolution = 0.1;
            rssiMeasProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasProcess.Timeout = 5;
            // Unlike the open-loop step's RSSI process, this one also sends its messages to the
            // application logger.
            rssiMeasProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            lteParam.RssiMeasureProcess = rssiMeasProcess;


            // The window is 3 either side of -70: upper limit -67, lower limit -73.
            TestSpec testSpecRssi = new TestSpec();
            // -73..-67.
            testSpecRssi.AddLimits(-67, -73);

            // One RSSI spec, matching the one downlink level.
            lteParam.RssiSpec = new TestSpec[] { testSpecRssi };
            (testSet as IRfSignalGenerator).IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                // The setters pass in the cal table, tester, device model, log, device and this
                // step. All of them run before Execute, so a failure in any of them also reaches
                // the catch and gets logged.
                var testObject = new QualcommLteNonsignaling(lteParam);
                testObject.SetCalTable(rfCalTable);
                testObject.SetTestSet(testSet);
                testObject.SetModel(device.Model);
                testObject.SetLog(Moto.Log);
                testObject.SetDevice(device);
                testObject.SetRfTest(this);
                testObject.Execute();
            }
            catch (Exception e)
            {
                // The stack trace is logged here because the rethrown exception carries only the
                // message.
                Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                // The new exception keeps only the message, has no InnerException and loses the
                // original type. Callers can therefore tell failures apart only by the message
                // text.
                throw new Exception(e.Message);
            }
            // Reached only when Execute did not throw.
            return StepResult.Passed;

        }
    }
}
