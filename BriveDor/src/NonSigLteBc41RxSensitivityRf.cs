/*
 * Builds the parameter set for an LTE band 41 TDD receiver-sensitivity step by overriding
 * Lte_Set_Parameters of the BC38 parent. Channel numbers and the receive level come through
 * GetDefault, using device keys and fallbacks. A new QualcommLteNonsignalingParameters replaces
 * the shared field. Only BLER is switched on for measurement, at one downlink level, with
 * calibration off. Measurement processes and pass limits for TX power, ACLR, EVM, BLER and RSSI
 * are also attached in the MeasureProcessing region.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using IDevice = ZendaZa.IDevice;
using MeasureCriteria = MeasureProcessing.MeasureCriteria;
using MeasureProcessParameters = MeasureProcessing.MeasureProcessParameters;
using MeasureReturnType = MeasureProcessing.MeasureReturnType;
using MeasLoggingHandler = MeasureProcessing.MeasLoggingHandler;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; other members come from NonSigLteBc38RxSensitivityRf.
    /// </summary>
    public class NonSigLteBc41RxSensitivityRf : NonSigLteBc38RxSensitivityRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region LTE BC41
            // The uplink and downlink defaults are the same number for low, mid and high (40290,
            // 40620, 41190), since a TDD channel carries both directions. Each direction still has
            // its own device key, so an override can make them differ.
            int bc41LowDl = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int bc41LowUl = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int bc41MidDl = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int bc41MidUl = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int bc41MaxDl = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int bc41MaxUl = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);
            #endregion

            parameters = new QualcommLteNonsignalingParameters();
            // Band is set before the receive-level lookup below, which builds its key from this
            // value. Moving that lookup above this line would build the key from whatever Band the
            // new object starts with.
            parameters.Band = RfBand.LTE_BC41;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            // CellId is 1 here, whereas the BC01 calibration and BC41 terminate steps use 0.
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkChannels = new ushort[3];
            // The order is high, mid, low at indexes 0 to 2, unlike the mid, low, high order in
            // the BC01 step. The uplink array below repeats this order, so each index pairs the
            // same channel. All three defaults fit a ushort; a device value outside 0 to 65535
            // makes Convert.ToUInt16 throw.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(bc41MaxDl);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(bc41MidDl);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(bc41LowDl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The key is built from the band enum's name, so renaming
            // RfBand.LTE_BC41 silently changes which override is read. The default
            // is -95.
            double rxPowLevel = GetDefault(device, parameters.Band + "_DownlinkPowerForBerMeasurements", -95);
            parameters.DownlinkPowersForMeasurements[0] = rxPowLevel;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only Measure flag set to Yes in this step.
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
            // The TDD special-subframe config 4 and uplink-downlink config 1 set below go with
            // this LTE_TDD signal type.
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(bc41MaxUl);
            parameters.UplinkChannels[1] = Convert.ToUInt16(bc41MidUl);
            parameters.UplinkChannels[2] = Convert.ToUInt16(bc41LowUl);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // Power control is On with an expected uplink power of 23, which lies inside the 20 to
            // 25 TxPowerSpec below.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // Calibration is No here, in contrast to the BC01 calibration and BC41 terminate
            // steps.
            parameters.EnableCalibration = YesNoParameter.No;

            #region MeasureProcessing parameters

            // TX power uses Stable with three readings, StabilityMaxDeltaAllowed 0.4 and a 20
            // timeout. No HighLimit or LowLimit is set.
            MeasureProcessParameters txPowerProcess = default(MeasureProcessParameters);
            txPowerProcess.MeasureCriteria = MeasureCriteria.Stable;
            txPowerProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerProcess.ProcessName = "TX_POWER";
            txPowerProcess.ReadingsToMeetCriteria = 3;
            txPowerProcess.Resolution = 0.1;
            txPowerProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerProcess.Timeout = 20;
            txPowerProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerProcess;

            TestSpec txPowerSpec = new TestSpec();
            // The first AddLimits argument is the upper value, so TX power passes from 20 to 25.
            txPowerSpec.AddLimits(25, 20);
            parameters.TxPowerSpec = new[] { txPowerSpec };

            //Measure parameters
            MeasureProcessParameters aclrProcess = default(MeasureProcessParameters);
            // ACLR is set for a single reading with ReadingCount, LastOne and
            // StabilityMaxDeltaAllowed 0. It is stored in AlcrMeasureProcess, which is the
            // property name the parameters type exposes.
            aclrProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            aclrProcess.MeasureReturnType = MeasureReturnType.LastOne;
            aclrProcess.ProcessName = "ACLR";
            aclrProcess.ReadingsToMeetCriteria = 1;
            aclrProcess.Resolution = 0.1;
            aclrProcess.StabilityMaxDeltaAllowed = 0;
            aclrProcess.Timeout = 20;
            aclrProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = aclrProcess;

            TestSpec aclrLowerEutra1spec = new TestSpec();
            // Every ACLR spec has a floor of -100. The ceilings are -33 for EUTRA1 on both sides
            // and -36 or -39 for the UTRA entries.
            aclrLowerEutra1spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new[] { aclrLowerEutra1spec };
            TestSpec aclrLowerUtra1spec = new TestSpec();
            aclrLowerUtra1spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new[] { aclrLowerUtra1spec };
            TestSpec aclrLowerUtra2spec = new TestSpec();
            aclrLowerUtra2spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new[] { aclrLowerUtra2spec };
            TestSpec aclrUpperEutra1spec = new TestSpec();
            aclrUpperEutra1spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new[] { aclrUpperEutra1spec };
            TestSpec aclrUpperUtra1spec = new TestSpec();
            aclrUpperUtra1spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new[] { aclrUpperUtra1spec };
            TestSpec aclrUpperUtra2spec = new TestSpec();
            aclrUpperUtra2spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new[] { aclrUpperUtra2spec };

            // The EVM process and its 0 to 12.5 spec repeat those in the BC01 calibration step.
            MeasureProcessParameters evmProcess = default(MeasureProcessParameters);
            evmProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmProcess.MeasureReturnType = MeasureReturnType.Average;
            evmProcess.ProcessName = "EVM";
            evmProcess.ReadingsToMeetCriteria = 2;
            evmProcess.Resolution = 0.1;
            evmProcess.StabilityMaxDeltaAllowed = 3;
            evmProcess.Timeout = 20;
            evmProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = evmProcess;

            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new[] { evmSpec };

            TestSpec blerSpec = new TestSpec();
            // BLER passes from 0 to 5, with BlerBlocksToMeasure at 700 above.
            blerSpec.AddLimits(5, 0);
            parameters.BlerSpec = new[] { blerSpec };

            // The RSSI process and its -73 to -67 spec repeat the BC01 settings, although the
            // measurement level here defaults to -95 rather than -70.
            MeasureProcessParameters rssiProcess = default(MeasureProcessParameters);
            rssiProcess.HighLimit = -10;
            rssiProcess.LowLimit = -110;
            rssiProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiProcess.ProcessName = "RSSI";
            rssiProcess.ReadingsToMeetCriteria = 3;
            rssiProcess.Resolution = 0.1;
            rssiProcess.StabilityMaxDeltaAllowed = 1;
            rssiProcess.Timeout = 5;
            rssiProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.RssiMeasureProcess = rssiProcess;

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new[] { rssiSpec };
            #endregion
        }

    }
}
