/*
 * Builds the transmit-quality test setup for LTE band 26 in non-signaling mode, replacing the
 * parent's band 4 setup. Lte_Set_Parameters resolves three downlink/uplink channel pairs from the
 * device and fills a fresh parameters object at one downlink level and one uplink level. TX power,
 * ACLR, EVM and frequency error are switched on. Each of these gets a measurement process that
 * logs through the application logger, plus single-entry limit arrays with fixed values rather
 * than values looked up from the device.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;
using testapplication;

namespace BriveDor
{
    public class NonSigLteBc26TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        #region setup parameters
        /// <summary>
        /// Overrides the parent and does not call it, so the object built here is the whole
        /// configuration. Every spec array has one entry, which matches the single power level, not
        /// the three channels.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // These channel names and fallbacks are the same as in the open-loop band 26 setup.
            // Each uplink fallback is its downlink fallback plus 18000, for example 8740 and
            // 26740.
            int lowLchannel = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            int lowUchannel = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);

            int midLchannel = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int midUchannel = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);

            int highLchannel = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int highUchannel= GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);

            parameters = new QualcommLteNonsignalingParameters();

            #region General parameter
            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are ordered high, mid, low here, the reverse of the open-loop setup. The
            // uplink array below keeps the same order, so the pairs stay matched. A value outside
            // the ushort range makes Convert.ToUInt16 throw.
            parameters.DownlinkChannels = new ushort[3] { Convert.ToUInt16(highLchannel), Convert.ToUInt16(midLchannel), Convert.ToUInt16(lowLchannel) };
            parameters.DownlinkPowerForConnection = -65.00;
            // One downlink level and one uplink entry each for bandwidth, start index, expected
            // power, modulation and resource blocks. Together these define a single test point at
            // 23 dBm with 50 resource blocks.
            parameters.DownlinkPowersForMeasurements = new double[1] { -85.00 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            // The subframe and TDD settings are kept as in the base configuration; they go unused
            // on this FDD band.
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.00;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[1] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[3] { Convert.ToUInt16(highUchannel), Convert.ToUInt16(midUchannel), Convert.ToUInt16(lowUchannel) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[1] { LteModulation.QPSK };
            // Uplink power control is on here, whereas the open-loop setup turns it off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = String.Empty;
            parameters.EnableCalibration = YesNoParameter.No;
            #endregion
            #region TXP measurement parameters
            // TX power uses the Stable criterion with no HighLimit or LowLimit window. It averages
            // three readings that are within 0.4 of each other and allows up to 20 where the
            // open-loop setup allows 5.
            MeasureProcessing.MeasureProcessParameters txPowerMeasureParam = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "TX_POWER",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.4,
                Timeout = 20,
                LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
            };
            parameters.TxPowerMeasureProcess = txPowerMeasureParam;

            // A fixed window with an upper limit of 25 and a lower limit of 20 dBm sits around the
            // expected 23 dBm.
            TestSpec txPowerSpec0 = new TestSpec();
            txPowerSpec0.AddLimits(25.00, 20.00);
            parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec0 };
            #endregion
            #region ACLR measurement parameters
            // ACLR takes a single reading and returns it as-is, so a stability delta of 0 places
            // no constraint between readings. The process is stored in the property named
            // AlcrMeasureProcess.
            MeasureProcessing.MeasureProcessParameters alcrMeasureParam = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne,
                ProcessName = "ACLR",
                ReadingsToMeetCriteria = 1,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.00,
                Timeout = 20,
                LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
            };
            parameters.AlcrMeasureProcess = alcrMeasureParam;

            // The lower limit of -100 acts only as a floor. Each lower and upper pair is
            // symmetric: E-UTRA adjacent at -33, the first UTRA at -36 and the second UTRA at -39.
            // A change to one side should normally be matched on the other.
            TestSpec aclrLowerEutra1Spec0 = new TestSpec();
            aclrLowerEutra1Spec0.AddLimits(-33.00, -100.00);
            parameters.AclrLowerEutra1Spec = new TestSpec[1] { aclrLowerEutra1Spec0 }; ;

            TestSpec aclrLowerUtra1Spec0 = new TestSpec();
            aclrLowerUtra1Spec0.AddLimits(-36.00, -100.00);
            parameters.AclrLowerUtra1Spec = new TestSpec[1] { aclrLowerUtra1Spec0 };

            TestSpec aclrLowerUtra2Spec0 = new TestSpec();
            aclrLowerUtra2Spec0.AddLimits(-39.00, -100.00);
            parameters.AclrLowerUtra2Spec = new TestSpec[1] { aclrLowerUtra2Spec0 };

            TestSpec aclrUpperEutra1Spec0 = new TestSpec();
            aclrUpperEutra1Spec0.AddLimits(-33.00, -100.00);
            parameters.AclrUpperEutra1Spec = new TestSpec[1] { aclrUpperEutra1Spec0 };

            TestSpec aclrUpperUtra1Spec0 = new TestSpec();
            aclrUpperUtra1Spec0.AddLimits(-36.00, -100.00);
            parameters.AclrUpperUtra1Spec = new TestSpec[1] { aclrUpperUtra1Spec0 };

            TestSpec aclrUpperUtra2Spec0 = new TestSpec();
            aclrUpperUtra2Spec0.AddLimits(-39.00, -100.00);
            parameters.AclrUpperUtra2Spec = new TestSpec[1] { aclrUpperUtra2Spec0 };
            #endregion
            #region EVM measurement parameters
            // EVM averages two readings within 3.0 of each other, a looser spread than TX power.
            MeasureProcessing.MeasureProcessParameters evmProcessParam = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "EVM",
                ReadingsToMeetCriteria = 2,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 3.00,
                Timeout = 20,
                LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
            };
            parameters.EvmMeasureProcess = evmProcessParam;

            // An upper limit of 12.5 and a lower limit of 0 apply to the single EVM result.
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.50, 0.00);
            parameters.EvmSpec = new TestSpec[1] { evmSpec };

            // The spectrum flatness specs are attached to the EVM group while
            // MeasureSpectrumFlatness is No. Ripple limits are 4 and 8, and the cross-range
            // difference limits are 5 and 7. The max and min power subcarrier specs use an upper
            // limit of 599 with 0 as the lower limit.
            TestSpec evmSpectrumFlatnessRange1RippleSpec = new TestSpec();
            evmSpectrumFlatnessRange1RippleSpec.AddLimits(4.00, 0.00);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1] { evmSpectrumFlatnessRange1RippleSpec };

            TestSpec evmSpectrumFlatnessRange1MaxRange2MinSpec = new TestSpec();
            evmSpectrumFlatnessRange1MaxRange2MinSpec.AddLimits(5.00, 0.00);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1] { evmSpectrumFlatnessRange1MaxRange2MinSpec };

            TestSpec evmSpectrumFlatnessRange1MaxPwrSubCarrierSpec = new TestSpec();
            evmSpectrumFlatnessRange1MaxPwrSubCarrierSpec.AddLimits(599, 0.00);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1] { evmSpectrumFlatnessRange1MaxPwrSubCarrierSpec };

            TestSpec evmSpectrumFlatnessRange1MinPwrSubCarrierSpec = new TestSpec();
            evmSpectrumFlatnessRange1MinPwrSubCarrierSpec.AddLimits(599, 0.00);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1] { evmSpectrumFlatnessRange1MinPwrSubCarrierSpec };

            TestSpec evmSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmSpectrumFlatnessRange2RippleSpec.AddLimits(8.00, 0.00);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1] { evmSpectrumFlatnessRange2RippleSpec };

            TestSpec evmSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.00, 0.00);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1] { evmSpectrumFlatnessRange2MaxRange1MinDiffSpec };

            TestSpec evmSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0.00);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1] { evmSpectrumFlatnessRange2MaxPwrSubcarrierSpec };

            TestSpec evmSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0.00);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1] { evmSpectrumFlatnessRange2MinPwrSubcarrierSpec };

            #endregion
            #region Freqency error measurement parameters
            // Frequency error uses a resolution of 0.001 and a stability delta of 0.05, both much
            // finer than the other processes. This matches its narrow pass window below.
            MeasureProcessing.MeasureProcessParameters freqErrorMeasureParam = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "FREQ_ERROR",
                ReadingsToMeetCriteria = 2,
                Resolution = 0.001,
                StabilityMaxDeltaAllowed = 0.05,
                Timeout = 20,
                LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
            };
            parameters.FreqErrorMeasureProcess = freqErrorMeasureParam;

            // The limits are symmetric around zero, at 0.1 above and 0.1 below.
            TestSpec freqErrorSpec0 = new TestSpec();
            freqErrorSpec0.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1] { freqErrorSpec0 };
            #endregion
        }
        #endregion
    }
}
