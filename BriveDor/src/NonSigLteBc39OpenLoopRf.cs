/*
 * Configures the LTE band 39 TDD non-signaling open-loop test by overriding the parameter setup
 * inherited from the band 38 open-loop class. Lte_Set_Parameters reads three downlink and uplink
 * channel pairs from per-device settings and fills a fresh parameters object with fixed radio
 * settings. Only RSSI and transmit power are measured. It then builds one entry per power level
 * from two five-value tables. Those tables supply the downlink powers and the expected uplink
 * powers. They also supply the names under which per-device spec limits are looked up, and those
 * specs are repeated for every channel.
 */
using System;
using Microsoft.CSharp;
using System.Xml.Serialization;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class NonSigLteBc39OpenLoopRf : NonSigLteBc38OpenLoopRf
    {
        /// <summary>
        /// Builds the whole parameters object in one pass; parameters.TotalChannels is read only
        /// after both channel arrays have been filled.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel falls back to the given default when the device has no setting of that
            // name. A value outside 0 to 65535 makes the Convert.ToUInt16 calls below throw
            // OverflowException.
            int Lte_Bc39_Low_Channel_Downlink = GetDefault(device, "Lte_Bc39_Low_Channel_Downlink", 38300);
            int Lte_Bc39_Low_Channel_Uplink = GetDefault(device, "Lte_Bc39_Low_Channel_Uplink", 38300);
            int Lte_Bc39_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink", 38450);
            int Lte_Bc39_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink", 38450);
            int Lte_Bc39_High_Channel_Downlink = GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            int Lte_Bc39_High_Channel_Uplink = GetDefault(device, "Lte_Bc39_High_Channel_Uplink", 38600);

            // A new object replaces whatever parameters held, so no setting from an earlier object
            // carries over and every field the test needs is set below.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Index 0 is the mid channel, then low, then high; the uplink array keeps the same
            // order, so entry k of both arrays forms one channel pair.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Downlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Downlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(Lte_Bc39_High_Channel_Downlink);
            parameters.DownlinkPowerForConnection = -65;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Of the measure flags, only RSSI and transmit power are Yes; ACLR, BLER, EVM,
            // frequency error, IQ origin offset, flatness, throughput and current all stay off.
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;

            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Uplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Uplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(Lte_Bc39_High_Channel_Uplink);

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;


            MeasureProcessParameters txPowerMeasureProcess;
            txPowerMeasureProcess = new MeasureProcessParameters();
            // Transmit power uses a -70 to 40 window and a stability delta of 0.4 over three
            // readings with a timeout of 5. The RSSI process below uses a -110 to -10 window and a
            // looser delta of 1.
            txPowerMeasureProcess.HighLimit = 40;
            txPowerMeasureProcess.LowLimit = -70;
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 5;

            MeasureProcessParameters rssiMeasureProcess;
            rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5;

            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            //Tx Power Multiple Levels
            int noPowerLevels = GetDefault(device, "Lte_Tdd_Number_Of_Downlink_Level_For_Rssi_Test", 4);
            int i;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[noPowerLevels];
            parameters.UplinkBandwidths = new LteBandwidth[noPowerLevels];
            parameters.UplinkModulations = new LteModulation[noPowerLevels];
            parameters.UplinkTotalActiveResourceBlocksArray = new int[noPowerLevels];

            // Every level gets the same uplink allocation: 12 resource blocks from block 0 at 10
            // MHz with QPSK. The levels therefore differ only in the powers set at the end.
            for (i = 0; i < noPowerLevels; i++)
            {
                parameters.UplinkActiveResourceBlockStartIndexes[i] = 0;
                parameters.UplinkBandwidths[i] = LteBandwidth.Bw10MHz;
                parameters.UplinkModulations[i] = LteModulation.QPSK;
                parameters.UplinkTotalActiveResourceBlocksArray[i] = Convert.ToInt32(12);
            }

            //Rssi Specs
            double[] specNormal = new double[] { -70, -57, -50, -38, -28 };
            TestSpec[] tspec = new TestSpec[noPowerLevels];

            for (i = 0; i < noPowerLevels; i++)
            {
                tspec[i] = new TestSpec();
                string name = "LTE_RSSI_" + specNormal[i].ToString();
                // The upper limit goes first, then the lower, both looked up for this device under
                // the built name.
                tspec[i].AddLimits(GetUSL(device, name), GetLSL(device, name));
            }

            // Specs are laid out channel by channel with one entry per level, so the array needs
            // TotalChannels times noPowerLevels slots.
            parameters.RssiSpec = new TestSpec[parameters.TotalChannels * noPowerLevels];

            for (i = 0; i < (parameters.TotalChannels * noPowerLevels); i++)
            {
                // The modulo maps each slot back to its level. With 4 levels, slot 5 is channel 1,
                // level 1 and takes tspec[1].
                parameters.RssiSpec[i] = tspec[i % noPowerLevels];
            }

            //Tx Power Specs
            double[] specNormal1 = new double[] { 20.5, 10, 5, -10, -20 };
            TestSpec[] tspec1 = new TestSpec[noPowerLevels];

            for (i = 0; i < noPowerLevels; i++)
            {
                tspec1[i] = new TestSpec();
                string name = "LTE_OPEN_LOOP_POWER_" + specNormal1[i].ToString() + "dBm";
                tspec1[i].AddLimits(GetUSL(device, name), GetLSL(device, name));
            }

            parameters.TxPowerSpec = new TestSpec[parameters.TotalChannels * noPowerLevels];

            for (i = 0; i < (parameters.TotalChannels * noPowerLevels); i++)
            {
                // This uses the same channel-by-channel layout and modulo mapping as the RSSI
                // specs above.
                parameters.TxPowerSpec[i] = tspec1[i % noPowerLevels];
            }

            parameters.DownlinkPowersForMeasurements = new double[noPowerLevels];
            parameters.UplinkExpectedPowers = new double[noPowerLevels];

            // Only the first noPowerLevels values of both tables are copied, so the powers driven
            // and expected line up index for index with the specs built above.
            for (i = 0; i < noPowerLevels; i++)
            {
                parameters.DownlinkPowersForMeasurements[i] = specNormal[i];
                parameters.UplinkExpectedPowers[i] = specNormal1[i];
            }
        }
    }
}
