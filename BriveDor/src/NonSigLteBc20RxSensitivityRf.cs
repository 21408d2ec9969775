/*
 * Builds the settings for a band 20 non-signaling receive-sensitivity step by overriding
 * Lte_Set_Parameters from the band 4 mid-channel sensitivity class. The override reads six channel
 * numbers and one downlink power through GetDefault, then replaces the inherited parameters object
 * and fills each field with a literal or with those values. It also attaches measurement processes
 * and limit specs for TX power, ACLR, EVM, BLER and RSSI. Among the Measure flags only BLER is
 * Yes. Opening and closing the link is left to steps that set EstablishConnection or
 * TerminateConnection to Yes, such as the ConnectRf and TerminateRf classes.
 */
using System;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class NonSigLteBc20RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is looked up by a band 20 key with an int literal beside it. In every
            // default pair the uplink value is the downlink value plus 18000 (6250 and 24250, 6300
            // and 24300, 6350 and 24350).
            int lowChannelDownlink = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);
            int lowChannelUplink = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int midChannelDownlink = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int midChannelUplink = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int highChannelDownlink = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int highChannelUplink = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            // Assigning a fresh object to the inherited parameters field means nothing set by the
            // base class or by an earlier call survives. Any field not assigned below keeps the
            // value the new object starts with.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE; 
            parameters.CaSccDownlinkChannel = 65535; 
            parameters.CellId = 0;
            // The ARB file name refers to 10 MHz and 50 RB, the same values given further down for
            // the uplink bandwidth and resource block count.
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP"; 
            // Channels are listed high, mid, low, and UplinkChannels uses the same order, so index
            // i of both arrays names one downlink and uplink pair. Convert.ToUInt16 throws
            // OverflowException if a configured value is below 0 or above 65535.
            parameters.DownlinkChannels = new ushort[3] { 
                System.Convert.ToUInt16(highChannelDownlink),
                System.Convert.ToUInt16(midChannelDownlink),
                System.Convert.ToUInt16(lowChannelDownlink)};
            parameters.DownlinkPowerForConnection = -65;
            // The key is built from the band's enum name, giving
            // LTE_LTE_BC20_DownlinkPowerForBerMeasurements, and the string -94.0 is passed with
            // it. The single result is the only measurement power, so BLER is taken at one
            // downlink level.
            parameters.DownlinkPowersForMeasurements = new double[1] { GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            parameters.EnableVfs = YesNoParameter.No;  
            // EstablishConnection and TerminateConnection are both No, so this step neither asks
            // to open nor to close the link.
            parameters.EstablishConnection = YesNoParameter.No; 
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No; 
            // BLER is the only Measure flag set to Yes. It is counted over 700 blocks with the 95
            // percent confidence option off and checked against BlerSpec below.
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
            // Each uplink array holds one entry: a 50-block allocation starting at block 0 in a 10
            // MHz channel, QPSK, expected power 23, with power control on.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1] {0};
            parameters.UplinkBandwidths = new LteBandwidth[1] {LteBandwidth.Bw10MHz}; 
            parameters.UplinkChannels = new ushort[3] { 
                System.Convert.ToUInt16(highChannelUplink),
                System.Convert.ToUInt16(midChannelUplink),
                System.Convert.ToUInt16(lowChannelUplink)};
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { System.Convert.ToDouble(23)};
            parameters.UplinkModulations = new LteModulation[1] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            //Measurement processing
            MeasureProcessing.MeasureProcessParameters psWrapperTXpower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperRSSI = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperAclrMeasure = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters psWrapperEvmMeasure = new MeasureProcessing.MeasureProcessParameters();

            //Measurement processing parameters
            psWrapperTXpower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            psWrapperTXpower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperTXpower.ProcessName = "TX_POWER";
            psWrapperTXpower.ReadingsToMeetCriteria = 3;
            psWrapperTXpower.Resolution = 0.1;
            psWrapperTXpower.StabilityMaxDeltaAllowed = 0.4;
            psWrapperTXpower.Timeout = 20;
            psWrapperTXpower.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = psWrapperTXpower;

            TestSpec pwrlim = new TestSpec();
            // Every AddLimits call in this method passes the larger bound first: 25 and 20 for TX
            // power, -33, -36 or -39 over -100 for ACLR, 12.5 and 0 for EVM, 5 and 0 for BLER, and
            // -67 and -73 for RSSI.
            pwrlim.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = pwrlim;

            // ACLR uses a reading count instead of the Stable criterion used for TX power and EVM.
            // One reading is taken and returned as LastOne.
            psWrapperAclrMeasure.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            psWrapperAclrMeasure.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            psWrapperAclrMeasure.ProcessName = "ACLR";
            psWrapperAclrMeasure.ReadingsToMeetCriteria = 1;
            psWrapperAclrMeasure.Resolution = 0.1;
            psWrapperAclrMeasure.StabilityMaxDeltaAllowed = 0;
            psWrapperAclrMeasure.Timeout = 20;
            psWrapperAclrMeasure.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = psWrapperAclrMeasure;

            // The six ACLR specs cover lower and upper E-UTRA1, UTRA1 and UTRA2. The lower sides
            // are -33, -36 and -39 and the upper sides -33, -36 and -36, each with -100 as the
            // other bound.
            TestSpec aclr1 = new TestSpec();
            aclr1.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclr1;

            TestSpec aclr2 = new TestSpec();
            aclr2.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclr2;

            TestSpec aclr3 = new TestSpec();
            aclr3.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclr3;

            TestSpec aclr4 = new TestSpec();
            aclr4.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclr4;

            TestSpec aclr5 = new TestSpec();
            aclr5.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclr5;

            TestSpec aclr6 = new TestSpec();
            aclr6.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclr6;

            // EVM needs 2 readings with a maximum delta of 3, against 3 readings within 0.4 for TX
            // power and 3 within 1 for RSSI.
            psWrapperEvmMeasure.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            psWrapperEvmMeasure.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperEvmMeasure.ProcessName = "EVM";
            psWrapperEvmMeasure.ReadingsToMeetCriteria = 2;
            psWrapperEvmMeasure.Resolution = 0.1;
            psWrapperEvmMeasure.StabilityMaxDeltaAllowed = 3;
            psWrapperEvmMeasure.Timeout = 20;
            psWrapperEvmMeasure.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = psWrapperEvmMeasure;

            TestSpec evmlim = new TestSpec();
            evmlim.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmlim;

            TestSpec bler = new TestSpec();
            bler.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = bler;

            // RSSI has two ranges: the process window of -110 to -10 used with StableInSpec, and
            // the narrower spec of -67 to -73 set below. Its Timeout of 5 is the shortest here,
            // against 20 for the other processes.
            psWrapperRSSI.HighLimit = -10;
            psWrapperRSSI.LowLimit = -110;
            psWrapperRSSI.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            psWrapperRSSI.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            psWrapperRSSI.ProcessName = "RSSI";
            psWrapperRSSI.ReadingsToMeetCriteria = 3;
            psWrapperRSSI.Resolution = 0.1;
            psWrapperRSSI.StabilityMaxDeltaAllowed = 1;
            psWrapperRSSI.Timeout = 5;
            psWrapperRSSI.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.RssiMeasureProcess = psWrapperRSSI;

            TestSpec rssi = new TestSpec();
            rssi.AddLimits(-67, -73); 
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssi;

        }
    }
}
