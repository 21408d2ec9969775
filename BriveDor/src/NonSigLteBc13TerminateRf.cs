/*
 * Runs the same band 13 mid-channel non-signaling setup as a single test point that requests
 * connection termination, with every measurement turned off. The step therefore only drives the
 * teardown through QualcommLteNonsignaling. Unlike the open-loop step, it enables calibration and
 * uplink power control and sets one -85 downlink power with a 24 expected uplink power. It
 * attaches no measurement processes, limits or additional wait time.
 */
using Log = Moto.Log;
namespace BriveDor
{
    using System;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;

    public class NonSigLteBc13TerminateRf : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Executes tests to terminate a connection with the basestation.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cache">The cache.</param>
        /// <returns></returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Same default keys and fallbacks as the open-loop step. A configured value outside 0
            // to 65535 makes Convert.ToUInt16 throw before the try block is reached.
            int midChannelDownlink = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            int midChannelUplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
            // Each per-point array holds exactly one entry, so index 0 of the power, modulation,
            // bandwidth and resource block settings stays aligned.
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
                DownlinkPowersForMeasurements = new double[] { -85 },
                EnableVfs = YesNoParameter.No,
                EstablishConnection = YesNoParameter.No,
                EvaluateAndLogResults = YesNoParameter.Yes,
                MeasureAclr = YesNoParameter.No,
                MeasureBler = YesNoParameter.No,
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
                TerminateConnection = YesNoParameter.Yes,
                TransmitterPath = TransmitterPath.Tx0,
                TriggerCurrent = 400,
                UplinkActiveResourceBlockStartIndexes = new int[] { 0 },
                UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz },
                UplinkChannels = new ushort[] { Convert.ToUInt16(midChannelUplink) },
                UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1,
                UplinkExpectedPowers = new double[] { Convert.ToDouble(24) },
                UplinkModulations = new LteModulation[] { LteModulation.QPSK },
                UplinkPowerControlState = OnOffState.On,
                UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) },
                VfsConfigFile = "",
                EnableCalibration = YesNoParameter.Yes,
            };
           
            (testSet as IRfSignalGenerator).IRfSignalGeneratorSetPrimaryRfPath("");
            // The RF path is set just before this try, so its failures are not wrapped by the
            // catch below.
            try
            {
                // The collaborators are supplied through the setters before Execute performs the
                // termination.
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
                // The rethrow keeps only the message, dropping the original exception type and
                // stack trace.
                throw new Exception(e.Message);
            }
            // Passed is returned whenever Execute completes without throwing.
            return StepResult.Passed;
        }
    }
}
