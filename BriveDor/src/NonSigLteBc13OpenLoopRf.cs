/*
 * Configures and runs a non-signaling LTE band 13 FDD check on the mid channel pair at five
 * operating points, measuring received signal strength and transmit power at each. TestRun fills a
 * parameter object with five-entry arrays of downlink powers, expected uplink powers, bandwidths,
 * modulations and resource block settings. It attaches measurement processes and limits for each
 * point, then hands everything to a QualcommLteNonsignaling object, which does the work. No
 * connection setup or teardown is requested here, and uplink power control is off.
 */
using Log = Moto.Log;
namespace BriveDor
{
    using System;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;

    public class NonSigLteBc13OpenLoopRf : RfTest
    {
        /// <summary>
        /// Returns the runtime type's full name, so a subclass would report its own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Executes tests for open loop for 5 test powers.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cache">The cache.</param>
        /// <returns></returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Channels come from the device defaults under these keys, falling back to 5230
            // downlink and 23230 uplink. Convert.ToUInt16 below throws OverflowException for a
            // value outside 0 to 65535, before the try block is reached.
            int midChannelDownlink = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            int midChannelUplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
            // Index i of the downlink powers, expected uplink powers and the per-point uplink
            // arrays describes one test point. For example, index 0 pairs -70 downlink with 20.5
            // expected uplink, QPSK, 10 MHz and 50 resource blocks starting at 0. Changing the
            // point count means editing every five-entry array and both spec arrays together.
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
                DownlinkPowersForMeasurements = new double[] { -70, -57, -50, -38, -28 },
                EnableVfs = YesNoParameter.No,
                EstablishConnection = YesNoParameter.No,
                EvaluateAndLogResults = YesNoParameter.Yes,
                MeasureAclr = YesNoParameter.No,
                MeasureBler = YesNoParameter.No,
                MeasureEvm = YesNoParameter.No,
                MeasureFreqError = YesNoParameter.No,
                MeasureIqOriginOffset = YesNoParameter.No,
                MeasureRssi = YesNoParameter.Yes,
                MeasureSpectrumFlatness = YesNoParameter.No,
                MeasureThroughput = YesNoParameter.No,
                MeasureTxCurrent = YesNoParameter.No,
                MeasureTxPower = YesNoParameter.Yes,
                ReceiverPath = ReceiverPath.Main,
                SignalType = SignalType.LTE_FDD,
                SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_7,
                TerminateConnection = YesNoParameter.No,
                TransmitterPath = TransmitterPath.Tx0,
                TriggerCurrent = 400,
                UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0, 0, 0, 0 },
                UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz },
                UplinkChannels = new ushort[] { Convert.ToUInt16(midChannelUplink) },
                UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1,
                UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20) },
                UplinkModulations = new LteModulation[] { LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK },
                UplinkPowerControlState = OnOffState.Off,
                UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50) },
                VfsConfigFile = "",
                EnableCalibration = YesNoParameter.No,
                AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0")
            };

            // Both processes use 3 readings, 0.1 resolution and a timeout of 5. Transmit power
            // accepts -70 to 40 with a stability delta of 0.4, while RSSI accepts -110 to -10 with
            // a delta of 1.
            MeasureProcessing.MeasureProcessParameters txPwrMeasProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters rssiMeasProcess = new MeasureProcessing.MeasureProcessParameters();
            
            txPwrMeasProcess.HighLimit = 40;
            txPwrMeasProcess.LowLimit = -70;
            txPwrMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPwrMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPwrMeasProcess.ProcessName = "OPEN_LOOP_POWER";
            txPwrMeasProcess.ReadingsToMeetCriteria = 3;
            txPwrMeasProcess.Resolution = 0.1;
            txPwrMeasProcess.StabilityMaxDeltaAllowed = 0.4;
            txPwrMeasProcess.Timeout = 5;

            rssiMeasProcess.HighLimit = -10;
            rssiMeasProcess.LowLimit = -110;
            rssiMeasProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasProcess.ProcessName = "RSSI";
            rssiMeasProcess.ReadingsToMeetCriteria = 3;
            rssiMeasProcess.Resolution = 0.1;
            rssiMeasProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasProcess.Timeout = 5;

            lteParam.TxPowerMeasureProcess = txPwrMeasProcess;
            lteParam.RssiMeasureProcess = rssiMeasProcess;

            TestSpec spec1 = new TestSpec();
            TestSpec spec2 = new TestSpec();
            TestSpec spec3 = new TestSpec();
            TestSpec spec4 = new TestSpec();
            TestSpec spec5 = new TestSpec();

            // Each RSSI spec takes its limits from keys named after the downlink power at the same
            // index, so spec1 with LTE_RSSI_-70 checks the -70 point. The spec array order must
            // follow DownlinkPowersForMeasurements.
            spec1.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            spec2.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            spec3.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            spec4.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            spec5.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            lteParam.RssiSpec = new TestSpec[] { spec1, spec2, spec3, spec4, spec5 };

            TestSpec TXspec1 = new TestSpec();
            TestSpec TXspec2 = new TestSpec();
            TestSpec TXspec3 = new TestSpec();
            TestSpec TXspec4 = new TestSpec();
            TestSpec TXspec5 = new TestSpec();

            // Transmit power limits likewise follow UplinkExpectedPowers: TXspec1 reads the 20.5
            // dBm keys for index 0, and TXspec5 reads the -20 dBm keys for index 4.
            TXspec1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            TXspec2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            TXspec3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            TXspec4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            TXspec5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            lteParam.TxPowerSpec = new TestSpec[] { TXspec1, TXspec2, TXspec3, TXspec4, TXspec5 };

            (testSet as IRfSignalGenerator).IRfSignalGeneratorSetPrimaryRfPath("");
            // The RF path is set outside this try block. A failure there, including a
            // NullReferenceException if testSet does not implement IRfSignalGenerator, reaches the
            // caller unwrapped.
            try
            {
                // The setters hand over the calibration table, test set, model, log, device and
                // this step before Execute runs.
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
                // Callers get a plain Exception with only the message, without the original type
                // or stack trace.
                throw new Exception(e.Message);
            }
            // Passed is returned whenever Execute completes without throwing.
            return StepResult.Passed;
            
        }
    }
}
