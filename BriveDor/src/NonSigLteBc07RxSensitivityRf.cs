/*
 * Fills the inherited parameters field with a new configuration for an LTE band 7 FDD nonsignaling
 * step. The step has BLER as its only enabled measurement, runs over three downlink/uplink channel
 * pairs at one measurement power, and neither establishes nor terminates a connection. The
 * override first resolves channel numbers through GetDefault, then sets the band, flags and
 * arrays. It then attaches measurement processes and limit specs for TX power, ACLR, EVM, BLER and
 * RSSI. Because the whole object is replaced, nothing from a base or earlier configuration
 * survives the call.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// LTE B07 rx sensitivity
    /// </summary>
    public class NonSigLteBc07RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        /// <summary>
        /// sets parameters
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel number comes from GetDefault with a per-band key and an int literal.
            // The literals pair each downlink channel with an uplink channel exactly 18000 higher
            // (2800/20800, 3100/21100, 3400/21400). Configured values are not checked against that
            // pairing.
            int lowch_dl = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            int lowch_ul = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            int midch_dl = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            int midch_ul = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            int highch_dl = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            int highch_ul = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);
            // The object is replaced rather than edited, so any field the consumer needs must be
            // assigned below. Anything left unassigned keeps the new object's own default.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC7;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = UInt16.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The three downlink entries run high, mid, low and must stay index-aligned with
            // UplinkChannels below, since each index names one channel pair. Convert.ToUInt16
            // throws OverflowException if a configured channel is negative or above 65535.
            parameters.DownlinkChannels = new UInt16[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(highch_dl);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(midch_dl);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(lowch_dl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The key is built from the string form of Band, so Band must already be assigned
            // above or the lookup key changes. If RfBand is an enum, the key reads
            // LTE_LTE_BC7_DownlinkPowerForBerMeasurements. Unlike the int fallbacks for channels,
            // this fallback is passed as the string -94.0.
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "LTE_" + parameters.Band + "_DownlinkPowerForBerMeasurements", "-94.0");
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection and TerminateConnection are both No here. The mid terminate and
            // mid connect configurations in this namespace each set one of them to Yes.
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only Measure flag set to Yes in this configuration.
            parameters.MeasureBler = YesNoParameter.Yes;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // The uplink allocation has one entry per array: 50 active resource blocks from start
            // index 0 in a 10 MHz bandwidth, QPSK, with 23 as expected power. These arrays have
            // one element while the channel arrays have three.
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[3];
            // Uplink order mirrors the downlink order of high, mid, low so each index keeps its
            // pair. For example, index 0 holds 3400 downlink with 21400 uplink under the fallback
            // values.
            parameters.UplinkChannels[0] = Convert.ToUInt16(highch_ul);
            parameters.UplinkChannels[1] = Convert.ToUInt16(midch_ul);
            parameters.UplinkChannels[2] = Convert.ToUInt16(lowch_ul);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // The TX power process uses Stable criteria with 3 readings, a 0.4 maximum delta and
            // 0.1 resolution, and averages the result. Every process here logs through
            // Testapplication.Logger.LogMessage.
            MeasureProcessing.MeasureProcessParameters txPwrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            txPwrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPwrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPwrMeasureProcess.ProcessName = "TX_POWER";
            txPwrMeasureProcess.ReadingsToMeetCriteria = 3;
            txPwrMeasureProcess.Resolution = .1;
            txPwrMeasureProcess.StabilityMaxDeltaAllowed = .4;
            txPwrMeasureProcess.Timeout = 20;
            txPwrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPwrMeasureProcess;
            TestSpec metaData_UplinkPower = new TestSpec();
            // Every AddLimits call in this override passes the larger bound first, for example 25
            // then 20 for TX power and -67 then -73 for RSSI. Keep that order when adding or
            // changing limits.
            metaData_UplinkPower.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = metaData_UplinkPower;

            // ACLR uses ReadingCount with a single reading and returns LastOne, unlike the other
            // processes here, which average several readings.
            MeasureProcessing.MeasureProcessParameters alcrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            alcrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            alcrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            alcrMeasureProcess.ProcessName = "ACLR";
            alcrMeasureProcess.ReadingsToMeetCriteria = 1;
            alcrMeasureProcess.Resolution = .1; // tenths of db
            alcrMeasureProcess.StabilityMaxDeltaAllowed = 0; // tenths of db
            alcrMeasureProcess.Timeout = 20;
            alcrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = alcrMeasureProcess;
            // All six ACLR specs share -100 as their second bound. The first bounds are -33 for
            // both EUTRA1 sides, -36 for UTRA1 on both sides and for upper UTRA2, and -39 for
            // lower UTRA2.
            TestSpec metaData_Aclr_Lower_Eutra1 = new TestSpec();
            metaData_Aclr_Lower_Eutra1.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = metaData_Aclr_Lower_Eutra1;
            TestSpec metaData_Aclr_Lower_Utra1 = new TestSpec();
            metaData_Aclr_Lower_Utra1.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = metaData_Aclr_Lower_Utra1;
            TestSpec metaData_Aclr_Lower_Utra2 = new TestSpec();
            metaData_Aclr_Lower_Utra2.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = metaData_Aclr_Lower_Utra2;
            TestSpec metaData_Aclr_Upper_Eutra1 = new TestSpec();
            metaData_Aclr_Upper_Eutra1.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = metaData_Aclr_Upper_Eutra1;
            TestSpec metaData_Aclr_Upper_Utra1 = new TestSpec();
            metaData_Aclr_Upper_Utra1.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = metaData_Aclr_Upper_Utra1;
            TestSpec metaData_Aclr_Upper_Utra2 = new TestSpec();
            metaData_Aclr_Upper_Utra2.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = metaData_Aclr_Upper_Utra2;

            MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = .1; // tenths of dbm
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3; // .3 dbm
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;
            TestSpec metaData_Evm = new TestSpec();
            metaData_Evm.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = metaData_Evm;

            // The BLER spec spans 0 to 5 and belongs to the one measurement whose flag is Yes.
            TestSpec metaData_Bler = new TestSpec();
            metaData_Bler.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = metaData_Bler;
            
            // RSSI is the only process in this override with HighLimit and LowLimit set, which
            // accompany its StableInSpec criteria. Its -110 to -10 window is much wider than the
            // -73 to -67 RssiSpec below.
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = .1; // tenths of dbm
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1; // 1 tenths of dbm
            rssiMeasureProcess.Timeout = 5;
            rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasureProcess;
            TestSpec metaData_Rssi = new TestSpec();
            metaData_Rssi.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = metaData_Rssi;
        }
    }
}
