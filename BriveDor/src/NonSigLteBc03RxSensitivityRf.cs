using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Receive sensitivity test for Bc03, inheriting the test flow of the Bc04 class and replacing
    /// only the parameter set built below.
    /// </summary>
    public class NonSigLteBc03RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        

        /// <summary>
        /// Rebuilds this.parameters from scratch on every call, so nothing set earlier on the
        /// object survives; each field needed must be set here.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is looked up per device under its own key, with the number after it
            // used when the key is absent; the six lookups share the "Lte_Bc03_" prefix so one
            // station setting moves all tests that use that band.
            var low_channel_downlink = GetDefault(device,"Lte_Bc03_Low_Channel_Downlink",1250);
            var low_channel_uplink = GetDefault(device,"Lte_Bc03_Low_Channel_Uplink",19250);
            var mid_channel_downlink = GetDefault(device,"Lte_Bc03_Mid_Channel_Downlink",1575);
            var mid_channel_uplink = GetDefault(device,"Lte_Bc03_Mid_Channel_Uplink",19575);
            var high_channel_downlink = GetDefault(device,"Lte_Bc03_High_Channel_Downlink",1900);
            var high_channel_uplink = GetDefault(device,"Lte_Bc03_High_Channel_Uplink",19900);
            this.parameters = new QualcommLteNonsignalingParameters();
            // The band enum is Lte_17 although the keys and class name say Bc03; the key at line
            // 34 is built from this value, so changing it changes which setting is read.
            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            // BLER is judged over 700 blocks with the 95 percent confidence mode off, so the 5.0
            // limit at line 120 applies to a fixed sample size.
            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            // 65535 is the largest ushort value; with CaSccBand NotApplicable no secondary carrier
            // channel is meant to be used.
            this.parameters.CaSccDownlinkChannel = 65535;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels run high, mid, low; the uplink list at line 56 follows the same order so
            // each index pairs a downlink with its matching uplink channel.
            this.parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(high_channel_downlink), Convert.ToUInt16(mid_channel_downlink), Convert.ToUInt16(low_channel_downlink) };
            this.parameters.DownlinkPowerForConnection = -65;
            // Key reads "LTE_Lte_17_DownlinkPowerForBerMeasurements" with the current band,
            // falling back to "-94.0"; only one power level is tested on all three channels.
            this.parameters.DownlinkPowersForMeasurements = new double[] { this.GetDefault(device, "LTE_" + this.parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            this.parameters.EnableVfs = YesNoParameter.No;
            // No connection is set up or torn down here, so a separate connect test must have run
            // first and a terminate test must follow.
            this.parameters.EstablishConnection = YesNoParameter.No;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            this.parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only measurement switched on; the TX power, ACLR, EVM and RSSI settings
            // below are filled in but not evaluated while their Measure flags stay No.
            this.parameters.MeasureBler = YesNoParameter.Yes;
            this.parameters.MeasureEvm = YesNoParameter.No;
            this.parameters.MeasureFreqError = YesNoParameter.No;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.No;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SignalType = SignalType.LTE_FDD;
            // The TDD subframe and uplink/downlink configurations go unused while SignalType is
            // LteFdd, but they are still given values.
            this.parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            this.parameters.TerminateConnection = YesNoParameter.No;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            // The uplink arrays hold one entry each, so one 10 MHz QPSK allocation of 50 resource
            // blocks from block 0 applies to every channel pair.
            this.parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            this.parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(high_channel_uplink), Convert.ToUInt16(mid_channel_uplink), Convert.ToUInt16(low_channel_uplink) };
            this.parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            this.parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            this.parameters.VfsConfigFile = "";
            this.parameters.EnableCalibration = YesNoParameter.No;

            MeasureProcessing.MeasureProcessParameters measureProcessParameters1 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters1.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureProcessParameters1.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters1.ProcessName = "TX_POWER";
            // TX power is taken as the average once 3 readings fall within 0.4 apart, giving up
            // after 20.
            measureProcessParameters1.ReadingsToMeetCriteria = 3;
            measureProcessParameters1.Resolution = 0.1;
            measureProcessParameters1.StabilityMaxDeltaAllowed = 0.4;
            measureProcessParameters1.Timeout = 20.0;
            measureProcessParameters1.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.TxPowerMeasureProcess = measureProcessParameters1;
            TestSpec testSpec1 = new TestSpec();
            // AddLimits takes the high limit first: TX power passes between 20.0 and 25.0.
            testSpec1.AddLimits(25.0, 20.0);
            this.parameters.TxPowerSpec = new TestSpec[1] { testSpec1 };
            MeasureProcessing.MeasureProcessParameters measureProcessParameters2 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters2.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            measureProcessParameters2.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            measureProcessParameters2.ProcessName = "ACLR";
            measureProcessParameters2.ReadingsToMeetCriteria = 1;
            measureProcessParameters2.Resolution = 0.1;
            measureProcessParameters2.StabilityMaxDeltaAllowed = 0.0;
            measureProcessParameters2.Timeout = 20.0;
            measureProcessParameters2.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.AlcrMeasureProcess = measureProcessParameters2;
            TestSpec testSpec2 = new TestSpec();
            // Each ACLR limit has -100.0 as its floor, so in effect only the upper bound rejects a
            // result.
            testSpec2.AddLimits(-33.0, -100.0);
            this.parameters.AclrLowerEutra1Spec = new TestSpec[1] { testSpec2 };
            TestSpec testSpec3 = new TestSpec();
            testSpec3.AddLimits(-36.0, -100.0);
            this.parameters.AclrLowerUtra1Spec = new TestSpec[1] { testSpec3 };
            TestSpec testSpec4 = new TestSpec();
            testSpec4.AddLimits(-39.0, -100.0);
            this.parameters.AclrLowerUtra2Spec = new TestSpec[1] { testSpec4 };
            TestSpec testSpec5 = new TestSpec();
            testSpec5.AddLimits(-33.0, -100.0);
            this.parameters.AclrUpperEutra1Spec = new TestSpec[1] { testSpec5 };
            TestSpec testSpec6 = new TestSpec();
            testSpec6.AddLimits(-36.0, -100.0);
            this.parameters.AclrUpperUtra1Spec = new TestSpec[1] { testSpec6 };
            TestSpec testSpec7 = new TestSpec();
            testSpec7.AddLimits(-36.0, -100.0);
            this.parameters.AclrUpperUtra2Spec = new TestSpec[1] { testSpec7 };
            MeasureProcessing.MeasureProcessParameters measureProcessParameters3 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters3.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureProcessParameters3.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters3.ProcessName = "EVM";
            measureProcessParameters3.ReadingsToMeetCriteria = 2;
            measureProcessParameters3.Resolution = 0.1;
            measureProcessParameters3.StabilityMaxDeltaAllowed = 3.0;
            measureProcessParameters3.Timeout = 20.0;
            measureProcessParameters3.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.EvmMeasureProcess = measureProcessParameters3;
            TestSpec testSpec8 = new TestSpec();
            testSpec8.AddLimits(12.5, 0.0);
            this.parameters.EvmSpec = new TestSpec[1] { testSpec8 };
            TestSpec testSpec9 = new TestSpec();
            testSpec9.AddLimits(5.0, 0.0);
            // BLER passes between 0.0 and 5.0.
            this.parameters.BlerSpec = new TestSpec[1] { testSpec9 };
            MeasureProcessing.MeasureProcessParameters measureProcessParameters5 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters5.HighLimit = -10.0;
            measureProcessParameters5.LowLimit = -110.0;
            // StableInSpec also requires the readings to lie between LowLimit -110.0 and HighLimit
            // -10.0 before they count.
            measureProcessParameters5.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measureProcessParameters5.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters5.ProcessName = "RSSI";
            measureProcessParameters5.ReadingsToMeetCriteria = 3;
            measureProcessParameters5.Resolution = 0.1;
            measureProcessParameters5.StabilityMaxDeltaAllowed = 1.0;
            measureProcessParameters5.Timeout = 5.0;
            measureProcessParameters5.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.RssiMeasureProcess = measureProcessParameters5;
            TestSpec testSpec21 = new TestSpec();
            // The RSSI pass window of -73.0 to -67.0 lies much tighter than the -110.0 to -10.0
            // acceptance range above.
            testSpec21.AddLimits(-67.0, -73.0);
            this.parameters.RssiSpec = new TestSpec[1] { testSpec21 };



        }
    }
}
