/*
 * Configures the BC38 receive-sensitivity step by filling the inherited parameters object with a
 * TDD, 10 MHz, 50-block uplink setup on three downlink/uplink channel pairs, with BLER as the only
 * measurement switched on. It overrides Lte_Set_Parameters of the Bc04 high receive-sensitivity
 * class and replaces the parameters object outright instead of adjusting it. Channel numbers and
 * the BLER downlink power are fetched through GetDefault before the arrays that hold them are
 * built. The rest of the method attaches measurement-process settings and limit specs for TX
 * power, ACLR, EVM, BLER and RSSI to that same object.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using MeasureProcessing;

namespace BriveDor
{
    public partial class NonSigLteBc38RxSensitivityRf : NonSigLteBc04RxSensitivityHighRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is fetched by a key made of band, position and direction, with the
            // literal as the fallback. Downlink and uplink fallbacks match pairwise (37800, 38000,
            // 38200) because an LTE TDD carrier uses one channel number for both directions.
            int lteBc38LowChannelDownlink = GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            int lteBc38LowChannelUplink = GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            int lteBc38MidChannelDownlink = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int lteBc38MidChannelUplink = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            int lteBc38HighChannelDownlink = GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            int lteBc38HighChannelUplink = GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            //
            // Parameters Test Name RxSensitivity
            //

            parameters = new QualcommLteNonsignalingParameters();
            // A fresh parameters object is assigned just above, so nothing set earlier carries
            // over into this step; every field it relies on has to be set in this method.
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Channels are listed high, mid, low, and the uplink array below uses the same order,
            // so index i names the same position in both arrays. Convert.ToUInt16 throws
            // OverflowException if a configured channel is negative or above 65535.
            parameters.DownlinkChannels = new UInt16[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(lteBc38HighChannelDownlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(lteBc38MidChannelDownlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(lteBc38LowChannelDownlink);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The key is built from the enum member name, so for LTE_BC38 it reads
            // LTE_BC38_DownlinkPowerForBerMeasurements, with -95 as the fallback. This is the
            // single entry of the one-element measurement power array.
            double bc38DlPowerForBerMeasurements = GetDefault(device, parameters.Band.ToString() +"_DownlinkPowerForBerMeasurements", -95);
            parameters.DownlinkPowersForMeasurements[0] = bc38DlPowerForBerMeasurements;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only Measure flag set to Yes in this step; it uses the 700 blocks set
            // above and the BlerSpec limits further down.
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
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(lteBc38HighChannelUplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(lteBc38MidChannelUplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(lteBc38LowChannelUplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            //
            // Measurements: TX_POWER
            //
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters();
            // The TX power process asks for three readings under the Stable criterion with a 0.4
            // delta allowance and a timeout of 20, and it logs through the application logger. Its
            // Measure flag is No in this step, but the settings are still attached to the
            // parameters object.
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20;
            txPowerMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

            // create the TestSpec and add some limits
            TestSpec txPowerSpec = new TestSpec();
            // In every AddLimits call in this method the larger bound comes first. Here 25.0 and
            // 20.0 bracket the 23 set as the expected uplink power.
            txPowerSpec.AddLimits(25.0, 20.0); 
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = txPowerSpec;

            //
            // Measurements: ACLR
            //
            MeasureProcessParameters alcrMeasureProcess = new MeasureProcessParameters();
            // ACLR is set up for a single reading returned as LastOne, so it uses a different
            // criterion from the Stable, averaged TX power process above.
            alcrMeasureProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            alcrMeasureProcess.MeasureReturnType = MeasureReturnType.LastOne;
            alcrMeasureProcess.ProcessName = "ACLR";
            alcrMeasureProcess.ReadingsToMeetCriteria = 1;
            alcrMeasureProcess.Resolution = 0.1;
            alcrMeasureProcess.StabilityMaxDeltaAllowed = 0;
            alcrMeasureProcess.Timeout = 20;
            alcrMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = alcrMeasureProcess;

            // create the TestSpec and add some limits
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            // Each ACLR side gets its own one-element spec, all with -100 as the lower bound. The
            // E-UTRA and first UTRA limits are -33 and -36 on both sides. The second UTRA limit is
            // -39 on the lower side and -36 on the upper side.
            aclrLowerEutra1Spec.AddLimits(-33.00, -100.00);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclrLowerEutra1Spec;

            // create the TestSpec and add some limits
            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36.00, -100.00);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclrLowerUtra1Spec;

            // create the TestSpec and add some limits
            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39.00, -100.00);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclrLowerUtra2Spec;

            // create the TestSpec and add some limits
            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33.00, -100.00);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclrUpperEutra1Spec;

            // create the TestSpec and add some limits
            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36.00, -100.00);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclrUpperUtra1Spec;

            // create the TestSpec and add some limits
            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-36.00, -100.00);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclrUpperUtra2Spec;

            //
            // Measurements: EVM
            //
            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            // create the TestSpec and add some limits
            TestSpec evmSpec = new TestSpec();
            // The EVM limits run from 0 to 12.5, and the process above needs two readings within a
            // delta of 3.
            evmSpec.AddLimits(12.5,0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;

            //
            // Measurements: BLER
            //  create the TestSpec and add some limits
            TestSpec blerSpec = new TestSpec();
            // The BLER limits run from 0 to 5 and apply to the one measurement this step enables.
            blerSpec.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = blerSpec;
            //
            // Measurements: RSSI
            //
            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters();
            // This -110 to -10 window belongs to the RSSI measurement process. It is much wider
            // than the -73 to -67 limits set in RssiSpec below.
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5;
            rssiMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            // create the TestSpec and add some limits
            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67,-73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssiSpec;
        }
    }
}
