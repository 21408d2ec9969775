/*
 * Builds the LTE band 8 parameter set for a receiver sensitivity step by overriding
 * Lte_Set_Parameters from the band 4 mid-channel sensitivity class. It reads six channel numbers
 * through GetDefault, each with a literal fallback, and packs them into matching downlink and
 * uplink arrays ordered high, mid, low. It then fills a fresh QualcommLteNonsignalingParameters
 * object with band, power, waveform and flag settings. BLER is the only Measure flag set to Yes,
 * and the rest of the method attaches measurement processes and TestSpec limit pairs to the same
 * object.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class NonSigLteBc08RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        /// <summary>
        /// Assigns a new object to the parameters field below, so no value set on an earlier object
        /// carries over. The device argument is used only as the lookup source for GetDefault.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel comes from GetDefault with a device key and an integer fallback. When
            // every fallback is used, the uplink channel is the downlink channel plus 18000 at
            // each position, for example 3625 and 21625 for mid.
            int Lte_Band08_Low_Channel_Downlink = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int Lte_Band08_Low_Channel_Uplink = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);

            int Lte_Band08_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int Lte_Band08_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);

            int Lte_Band08_High_Channel_Downlink = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int Lte_Band08_High_Channel_Uplink = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);


            parameters = new QualcommLteNonsignalingParameters();

            // Band must be set before the downlink power lookup further down, because that lookup
            // builds its key from Band.ToString().
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = @"LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // The three slots run high, mid, low, and UplinkChannels uses the same order, so index
            // i in both arrays names one channel pair; reordering one array without the other
            // splits the pairs. Convert.ToUInt16 throws OverflowException if a configured channel
            // is below 0 or above 65535.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Band08_High_Channel_Downlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(Lte_Band08_Mid_Channel_Downlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(Lte_Band08_Low_Channel_Downlink);

            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];

            // The key is built from the enum name, so for LTE_BC8 it reads
            // LTE_LTE_BC8_DownlinkPowerForBerMeasurements. The fallback is passed as the string
            // -94.0 rather than a number, and the result fills the only slot of a one-element
            // array.
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0");

            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection here and TerminateConnection below are both No, so this set asks
            // for neither connection setup nor teardown.
            parameters.EstablishConnection = YesNoParameter.No;

            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only measurement switched on in this block; its related settings in this
            // method are BlerBlocksToMeasure of 700, set above, and the BlerSpec limits near the
            // end.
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
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Start indexes, bandwidths, expected powers, modulations and resource-block counts
            // each hold one element, while the channel arrays hold three pairs.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz;

            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Band08_High_Channel_Uplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(Lte_Band08_Mid_Channel_Uplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(Lte_Band08_Low_Channel_Uplink);

            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);

            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            //TX Power
            MeasureProcessing.MeasureProcessParameters temp = new MeasureProcessing.MeasureProcessParameters();
            temp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            temp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            temp.ProcessName = "TX_POWER";
            temp.ReadingsToMeetCriteria = 3;
            temp.Resolution = 0.1;
            temp.StabilityMaxDeltaAllowed = 0.4;
            temp.Timeout = 20;
            // The logging delegate is bound to Logger.LogMessage, so messages from this TX_POWER
            // process go to that method. Each process below builds its own delegate to the same
            // target.
            temp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = temp;

            TestSpec spec;
            spec = new TestSpec();
            // Every AddLimits call in this method passes the larger value first, for example 25
            // then 20 here, and -33 then -100 for the first ACLR spec.
            spec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = spec;

            //ACLR
            MeasureProcessing.MeasureProcessParameters aclrTemp = new MeasureProcessing.MeasureProcessParameters();
            aclrTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrTemp.ProcessName = "ACLR";
            aclrTemp.ReadingsToMeetCriteria = 1;
            aclrTemp.Resolution = 0.1;
            aclrTemp.StabilityMaxDeltaAllowed = 0;
            aclrTemp.Timeout = 20;
            aclrTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.AlcrMeasureProcess = aclrTemp;

            //Lower EUTRA 1
            TestSpec EUTRA1LowerSpec = new TestSpec();
            // All six ACLR specs share -100 as their lower value and differ only in the upper one:
            // -33 for both EUTRA 1 sides, -36 for both UTRA 1 sides and the upper UTRA 2, and -39
            // for the lower UTRA 2.
            EUTRA1LowerSpec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = EUTRA1LowerSpec;

            //Lower UTRA 1
            TestSpec UTRA1LowerSpec = new TestSpec();
            UTRA1LowerSpec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = UTRA1LowerSpec;

            //Lower UTRA 2
            TestSpec UTRA2LowerSpec = new TestSpec();
            UTRA2LowerSpec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = UTRA2LowerSpec;

            //Higher EUTRA 1
            TestSpec EUTRA1HigherSpec = new TestSpec();
            EUTRA1HigherSpec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = EUTRA1HigherSpec;

            //Higher UTRA 1
            TestSpec UTRA1HigherSpec = new TestSpec();
            UTRA1HigherSpec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = UTRA1HigherSpec;

            //Higher UTRA 2
            TestSpec UTRA2HigherSpec = new TestSpec();
            UTRA2HigherSpec.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = UTRA2HigherSpec;

            //EVM
            MeasureProcessing.MeasureProcessParameters evmTemp = new MeasureProcessing.MeasureProcessParameters();
            evmTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmTemp.ProcessName = "EVM";
            evmTemp.ReadingsToMeetCriteria = 2;
            evmTemp.Resolution = 0.1;
            evmTemp.StabilityMaxDeltaAllowed = 3;
            evmTemp.Timeout = 20;
            evmTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.EvmMeasureProcess = evmTemp;

            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;


            //BLER
            TestSpec blerSpec = new TestSpec();
            // EVM and BLER specs both use 0 as their lower value, with 12.5 and 5 as the upper.
            blerSpec.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = blerSpec;

            //RSSI
            MeasureProcessing.MeasureProcessParameters rssiTemp = new MeasureProcessing.MeasureProcessParameters();
            // HighLimit and LowLimit set a -110 to -10 window on the process, far wider than the
            // -73 to -67 pair given to RssiSpec below; the two are separate settings.
            rssiTemp.HighLimit = -10;
            rssiTemp.LowLimit = -110;
            rssiTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiTemp.ProcessName = "RSSI";
            rssiTemp.ReadingsToMeetCriteria = 3;
            rssiTemp.Resolution = 0.1;
            rssiTemp.StabilityMaxDeltaAllowed = 1;
            // RSSI uses a Timeout of 5, a quarter of the 20 given to each other process in this
            // method.
            rssiTemp.Timeout = 5;
            rssiTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.RssiMeasureProcess = rssiTemp;

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssiSpec;
        }
    }
}
