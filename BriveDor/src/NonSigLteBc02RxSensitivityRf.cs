/*
 * Sets up a band 2 receive-sensitivity step by overriding Lte_Set_Parameters on a Bc04 mid
 * sensitivity step. It reads six channel numbers from the device through GetDefault and lists them
 * high, mid, low in both directions. It also asks the device for one downlink measurement power
 * keyed by the band name. BLER is the only measurement switched on, calibration is off, and no
 * connection is established or terminated. Processes and limits for transmit power, ACLR, EVM,
 * BLER and RSSI are attached to the same new parameters object before the method returns.
 */
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    /// <summary>
    /// Band 2 sensitivity setup that keeps the inherited run and replaces only the parameter setup.
    /// </summary>
    public class NonSigLteBc02RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Bc04_low_channel_dl;
            int Bc04_low_channel_ul;
            int Bc04_mid_channel_dl;
            int Bc04_mid_channel_ul;
            int Bc04_high_channel_dl;
            int Bc04_high_channel_ul;

            // These keys and literals match the band 2 terminate setup, so both steps read the
            // same device channel settings.
            Bc04_low_channel_dl = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            Bc04_low_channel_ul = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
            Bc04_mid_channel_dl = GetDefault(device, "Lte_Bc02_Mid_Channel_Downlink", 900);
            Bc04_mid_channel_ul = GetDefault(device, "Lte_Bc02_Mid_Channel_Uplink", 18900);
            Bc04_high_channel_dl = GetDefault(device, "Lte_Bc02_High_Channel_Downlink", 1150);
            Bc04_high_channel_ul = GetDefault(device, "Lte_Bc02_High_Channel_Uplink", 19150);

            /*Set all default parameters*/
            parameters = new QualcommLteNonsignalingParameters();


            parameters.Band = RfBand.LTE_BC2;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Both channel arrays run high, mid, low, so index i pairs them: (1150, 19150), (900,
            // 18900) and (650, 18650) with the literals. Convert.ToUInt16 throws on a device value
            // outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[3]{
                                                    Convert.ToUInt16(Bc04_high_channel_dl),
																										Convert.ToUInt16(Bc04_mid_channel_dl),
																										Convert.ToUInt16(Bc04_low_channel_dl)	};

            parameters.DownlinkPowerForConnection = -65.0;/*Controls only during connection*/
            // The key is built from parameters.Band, so Band must be assigned before this line.
            // For example, LTE_BC2 gives "LTE_LTE_BC2_DownlinkPowerForBerMeasurements". One
            // power is used for all three channels.
            parameters.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };/* Controls only during BER measurements */
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is measured over the 700 blocks set above, with the 95% confidence option Off,
            // and judged against the 0 to 5 limits near the end of the method.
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
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };

            parameters.UplinkChannels = new ushort[3]{
										Convert.ToUInt16(Bc04_high_channel_ul),
										Convert.ToUInt16(Bc04_mid_channel_ul),
										Convert.ToUInt16(Bc04_low_channel_ul)															
            };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            // Unlike the band 2 terminate and band 3 calibration setups, calibration is turned off
            // here.
            parameters.EnableCalibration = YesNoParameter.No;

            #region Tx Power Measure Setttings

            MeasureProcessing.MeasureProcessParameters txPowerMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            // Transmit power uses Stable with a 0.4 delta and a 20 timeout. The 25 to 20 window
            // set below surrounds the 23.0 expected power.
            txPowerMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureParams.ProcessName = "TX_POWER";
            txPowerMeasureParams.ReadingsToMeetCriteria = 3;
            txPowerMeasureParams.Resolution = 0.1;
            txPowerMeasureParams.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureParams.Timeout = 20;
            txPowerMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerMeasureParams;

            TestSpec txPowerSpec = new TestSpec();
            txPowerSpec.AddLimits(25.0, 20);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            #endregion

            #region Aclr Measure Setttings

            MeasureProcessing.MeasureProcessParameters aclrMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            // ReadingCount as the criterion, one reading to meet it and LastOne as the return type
            // set this process around a single reading rather than an average.
            aclrMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasureParams.ProcessName = "ACLR";
            aclrMeasureParams.ReadingsToMeetCriteria = 1;
            aclrMeasureParams.Resolution = 0.1;
            aclrMeasureParams.StabilityMaxDeltaAllowed = 0;
            aclrMeasureParams.Timeout = 20;
            aclrMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = aclrMeasureParams;

            // Each ACLR spec is its own one-element array with a floor of -100. The ceilings are
            // -33 for both EUTRA specs and -36 for both UTRA1 specs, then -39 for lower UTRA2 and
            // -36 for upper UTRA2.
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            aclrLowerEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { aclrLowerEutra1Spec };

            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { aclrLowerUtra1Spec };

            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39.0, -100.0);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { aclrLowerUtra2Spec };

            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { aclrUpperEutra1Spec };

            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { aclrUpperUtra1Spec };

            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { aclrUpperUtra2Spec };

            #endregion

            #region EVM Settings

            // Same EVM process and 0 to 12.5 window as in the band 3 calibration setup.
            MeasureProcessing.MeasureProcessParameters evmMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureParams.ProcessName = "EVM";
            evmMeasureParams.ReadingsToMeetCriteria = 2;
            evmMeasureParams.Resolution = 0.1;
            evmMeasureParams.StabilityMaxDeltaAllowed = 3;
            evmMeasureParams.Timeout = 20;
            evmMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = evmMeasureParams;

            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[] { evmSpec };

            #endregion

            #region Bler Settings

            // BLER gets only pass limits here, with no measurement process object attached.
            TestSpec blerSpec = new TestSpec();
            blerSpec.AddLimits(5.0, 0.0);
            parameters.BlerSpec = new TestSpec[] { blerSpec };

            #endregion

            #region RSSI Settings

            // Same RSSI process and -67 to -73 spec as the band 3 calibration setup.
            MeasureProcessing.MeasureProcessParameters rssiMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            rssiMeasureParams.HighLimit = -10;
            rssiMeasureParams.LowLimit = -110;
            rssiMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureParams.ProcessName = "RSSI";
            rssiMeasureParams.ReadingsToMeetCriteria = 3;
            rssiMeasureParams.Resolution = 0.1;
            rssiMeasureParams.StabilityMaxDeltaAllowed = 1;
            rssiMeasureParams.Timeout = 5;
            rssiMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.RssiMeasureProcess = rssiMeasureParams;

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67.0, -73.0);
            parameters.RssiSpec = new TestSpec[] { rssiSpec };

            #endregion
        }
    }
}
