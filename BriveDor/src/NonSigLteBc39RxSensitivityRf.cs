/*
 * Fills in the parameter set for a band 39 (TDD) receive-sensitivity test by overriding the
 * parameter step of the band 38 receive-sensitivity test. The method reads the three channel pairs
 * and one measurement downlink level from device settings and puts them into a new parameter
 * object. Only the BLER switch is on. Transmit power, ACLR, EVM and RSSI still get measurement
 * processes and limits. Every field is written into the new instance, so nothing set earlier by
 * the base class's version of this method carries over.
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
    /// <summary>
    /// Band 39 (TDD) receive-sensitivity test that measures BLER at a low downlink level, using the
    /// band 38 test flow.
    /// </summary>
    public class NonSigLteBc39RxSensitivityRf : NonSigLteBc38RxSensitivityRf
    {
        /// <summary>
        /// Builds a new parameter set in which only BLER is measured; the transmit and RSSI specs
        /// below are set but stay unused while their switches are off.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel comes from its own device setting, with 38300, 38450 and 38600 used
            // when no entry exists. Downlink and uplink keys are separate but have the same
            // defaults, since TDD sends and receives on one channel.
            int Lte_Bc39_Low_Channel_Downlink = GetDefault(device, "Lte_Bc39_Low_Channel_Downlink", 38300);
            int Lte_Bc39_Low_Channel_Uplink = GetDefault(device, "Lte_Bc39_Low_Channel_Uplink", 38300);
            int Lte_Bc39_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink", 38450);
            int Lte_Bc39_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink", 38450);
            int Lte_Bc39_High_Channel_Downlink = GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            int Lte_Bc39_High_Channel_Uplink = GetDefault(device, "Lte_Bc39_High_Channel_Uplink", 38600);

            // A new object is created before any field is set, so any field left out below keeps
            // the type's default value instead of a band 38 value.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            // The secondary-cell band is NONE, so this channel setting goes with an unused
            // secondary carrier.
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkChannels = new ushort[3];
            // High, mid, low order, paired by index with UplinkChannels.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Bc39_High_Channel_Downlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Downlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Downlink);
            // The link is set up at -65 dBm, and BLER is then measured at the lower level read
            // below. With the default of -95 dBm, that is 30 dB below the connection level.
            parameters.DownlinkPowerForConnection = -65;
            // A one-entry array means BLER is taken at a single downlink level on each of the
            // three channels.
            parameters.DownlinkPowersForMeasurements = new double[1];

            // The setting key is built from the band enum name, so renaming
            // RfBand.LTE_BC39 changes which setting is read. The default is -95 dBm.
            double Lte_Bc39_DownlinkPowerForBerMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", -95);
            // With Band set to LTE_BC39 above, the key read is
            // "LTE_BC39_DownlinkPowerForBerMeasurements".
            parameters.DownlinkPowersForMeasurements[0] = Lte_Bc39_DownlinkPowerForBerMeasurements;

            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only measurement enabled. Each measurement uses 700 blocks, with 95%
            // confidence mode off.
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
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Each uplink array has a single entry, so all three channels share one allocation: 10
            // MHz, QPSK, 50 resource blocks starting at block 0.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            // The uplink order matches DownlinkChannels (high, mid, low), so each index holds one
            // channel's downlink and uplink pair.
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Bc39_High_Channel_Uplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Uplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Uplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // 23 dBm is the expected uplink power for the single allocation. TxPowerSpec further
            // down brackets it with a 20 to 25 dBm window.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // The uplink is still configured with power control and 23 dBm, because the device
            // transmits during the test even though transmit power is not evaluated.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

            parameters.EnableCalibration = YesNoParameter.No;

            // This transmit-power process needs 3 readings within 0.4 of each other and returns
            // their average, with a timeout of 20. It only takes effect if MeasureTxPower is
            // switched on.
            MeasureProcessParameters mp;
            mp = new MeasureProcessParameters();
            mp.MeasureCriteria = MeasureCriteria.Stable;
            mp.MeasureReturnType = MeasureReturnType.Average;
            mp.ProcessName = "TX_POWER";
            mp.ReadingsToMeetCriteria = 3;
            mp.Resolution = 0.1;
            mp.StabilityMaxDeltaAllowed = 0.4;
            mp.Timeout = 20;
            mp.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = mp;

            TestSpec spec;
            spec = new TestSpec();
            // AddLimits takes the upper limit first and the lower one second, so a pass here is 20
            // to 25.
            spec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = spec;

            MeasureProcessParameters aclrMeasureProcess;
            aclrMeasureProcess = new MeasureProcessParameters();
            // One reading with LastOne means the first ACLR reading is used as it is, so the
            // stability delta of 0 is never applied.
            aclrMeasureProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0;
            aclrMeasureProcess.Timeout = 20;
            aclrMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrMeasureProcess;

            TestSpec aclrLowerEutra1Spec;
            aclrLowerEutra1Spec = new TestSpec();
            // The -100 lower bound only rejects readings that make no sense. The real limit is the
            // upper bound: the adjacent E-UTRA channel must be at or below -33.
            aclrLowerEutra1Spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclrLowerEutra1Spec;

            TestSpec aclrLowerUtra1Spec;
            aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclrLowerUtra1Spec;

            TestSpec aclrLowerUtra2Spec;
            aclrLowerUtra2Spec = new TestSpec();
            // The lower second UTRA channel is held 3 dB tighter than the first, at -39 against
            // -36.
            aclrLowerUtra2Spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclrLowerUtra2Spec;


            TestSpec aclrUpperEutra1Spec;
            aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclrUpperEutra1Spec;

            TestSpec aclrUpperUtra1Spec;
            aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclrUpperUtra1Spec;

            TestSpec aclrUpperUtra2Spec;
            aclrUpperUtra2Spec = new TestSpec();
            // The upper second UTRA limit is -36 here, where the transmit-quality test uses -39.
            aclrUpperUtra2Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclrUpperUtra2Spec;


            MeasureProcessParameters evmMeasureProcess;
            evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            // EVM counts as stable after 2 readings that differ by no more than 3, and their
            // average is what the spec below checks.
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            TestSpec evmSpec;
            evmSpec = new TestSpec();
            // EVM passes from 0 to 12.5, upper limit first.
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;


            TestSpec blerSpec;
            blerSpec = new TestSpec();
            // BLER passes from 0 to 5.
            blerSpec.AddLimits(5, 0);
            // Each spec array has one entry, matching the single downlink level in
            // DownlinkPowersForMeasurements.
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = blerSpec;


            MeasureProcessParameters rssiMeasureProcess;
            rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            // RSSI readings must stay between -110 and -10 and within 1 of each other for 3
            // readings.
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5;
            // Every process in this method logs through the same application logger handler.
            rssiMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            TestSpec rssiSpec;
            rssiSpec = new TestSpec();
            // RSSI passes from -73 to -67.
            rssiSpec.AddLimits(-67, -73);
            // This range is fixed in code, whereas the open-loop test reads its RSSI limits from
            // device settings for each level.
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssiSpec;
        }
    }
}
