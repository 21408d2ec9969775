/*
 * Builds the configuration for an LTE transmit-quality test on three channels at a single signal
 * level. It checks output power, ACLR on both sides of the carrier, EVM with spectrum-flatness
 * limits, and frequency error. The single override reads the same six channel keys as the
 * open-loop class and fills a new QualcommLteNonsignalingParameters object in the inherited
 * parameters field. Each enabled measurement gets its own MeasureProcessParameters and a one-entry
 * TestSpec array with fixed literal limits. Every process in this file passes
 * Testapplication.Logger.LogMessage as its logging handler.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Inherits everything from NonSigLteBc04TxQualityMidRf except the parameter setup.
    /// </summary>
    public class NonSigLteBc07TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        #region Protected Methods
        /// <summary>
        /// Replaces the inherited parameters object on every call, so each call yields the same
        /// fixed limits whatever ran before.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The keys and fallbacks are the same as in the open-loop class, so a device setting
            // moves both tests together.
            int downlink_low_ch = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            int uplink_low_ch = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            int downlink_mid_ch = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            int uplink_mid_ch = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            int downlink_high_ch = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            int uplink_high_ch = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);

            // Properties left unassigned keep the type's own defaults, not values from the base
            // class.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = (RfBand)21;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            // 65535 is the ushort maximum (RfBand.NONE for the band), used on both carrier-aggregation fields; the secondary
            // carrier is not set to any channel from this file.
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[3];
            // The order here is high, mid, low, the reverse of the open-loop class. The uplink
            // array uses the same order, so index k still pairs the downlink and uplink of one
            // channel.
            parameters.DownlinkChannels[0] = System.Convert.ToUInt16(downlink_high_ch);
            parameters.DownlinkChannels[1] = System.Convert.ToUInt16(downlink_mid_ch);
            parameters.DownlinkChannels[2] = System.Convert.ToUInt16(downlink_low_ch);
            parameters.DownlinkPowerForConnection = -65;
            // With a single level (-85), every per-level array in this method has length 1, and
            // each spec array holds one entry.
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // ACLR, EVM, frequency error and TX power are switched on, and each one gets a process
            // and limits below. RSSI is off, so no RSSI process or spec is set here.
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
            parameters.SignalType = (SignalType)7;
            parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = (LteBandwidth)10;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = System.Convert.ToUInt16(uplink_high_ch);
            parameters.UplinkChannels[1] = System.Convert.ToUInt16(uplink_mid_ch);
            parameters.UplinkChannels[2] = System.Convert.ToUInt16(uplink_low_ch);
            parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration)1;
            // The expected 23 lies inside the 20 to 25 power limits set later.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = (LteModulation)1;
            // Power control is On here, where the open-loop class sets it Off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // TX power process & spec
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters
            {
                MeasureCriteria = MeasureCriteria.Stable,
                MeasureReturnType = MeasureReturnType.Average,
                ProcessName = "TX_POWER",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.4,
                Timeout = 20,
                LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
            };

            // Uses Stable with no HighLimit or LowLimit, unlike the open-loop StableInSpec
            // processes. The timeout is 20 here against 5 there.
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

            TestSpec txPowerSpec = new TestSpec();
            // Upper limit 25 and lower limit 20, so the expected 23 passes with 2 to spare on the
            // low side and 3 on the high side.
            txPowerSpec.AddLimits(25, 20);

            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = txPowerSpec;

            // ACLR process & spec
            MeasureProcessParameters aclrMeasureProcess = new MeasureProcessParameters
            {
                MeasureCriteria = MeasureCriteria.ReadingCount,
                MeasureReturnType = MeasureReturnType.LastOne,
                ProcessName = "ACLR",
                ReadingsToMeetCriteria = 1,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.0,
                Timeout = 20,
                LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
            };

            // Counts a single reading and returns it with LastOne, so stability settings do not
            // shape this result the way they do for the averaged processes.
            parameters.AlcrMeasureProcess = aclrMeasureProcess;

            TestSpec aclrLowerEutra1Spec = new TestSpec();
            // All six ACLR specs share the -100 lower limit. The upper limits tighten from -33 for
            // the EUTRA pair, to -36 for UTRA1, to -39 for UTRA2, and the lower and upper sides
            // use identical values.
            aclrLowerEutra1Spec.AddLimits(-33, -100);

            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclrLowerEutra1Spec;

            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);

            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclrLowerUtra1Spec;

            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39, -100);

            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclrLowerUtra2Spec;

            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);

            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclrUpperEutra1Spec;

            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);

            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclrUpperUtra1Spec;

            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-39, -100);

            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclrUpperUtra2Spec;

            // EVM process & spec
            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters
            {
                MeasureCriteria = MeasureCriteria.Stable,
                MeasureReturnType = MeasureReturnType.Average,
                ProcessName = "EVM",
                ReadingsToMeetCriteria = 2,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 3.0,
                Timeout = 20,
                LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
            };

            // Needs only 2 readings, with a wide stability delta of 3.0.
            parameters.EvmMeasureProcess = evmMeasureProcess;

            TestSpec evmSpec = new TestSpec();
            // EVM must lie from 0 to 12.5.
            evmSpec.AddLimits(12.5, 0);

            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;

            // Flatness limits follow the same one-entry pattern. Ripple is capped at 4.0 for range
            // 1 and 8.0 for range 2, and the cross-range differences at 5.0 and 7.0. The four
            // subcarrier specs all use 0 to 599.
            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.0, 0);

            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec[0] = evmLteSpectrumFlatnessRange1RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.0, 0);

            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec[0] = evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);

            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);

            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.0, 0);

            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec[0] = evmLteSpectrumFlatnessRange2RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.0, 0);

            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec[0] = evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);

            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);

            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec;

            // Freq Error process & spec
            MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessParameters
            {
                MeasureCriteria = MeasureCriteria.Stable,
                MeasureReturnType = MeasureReturnType.Average,
                ProcessName = "FREQ_ERROR",
                ReadingsToMeetCriteria = 2,
                Resolution = 0.001,
                StabilityMaxDeltaAllowed = 0.05,
                Timeout = 20,
                LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
            };

            // Its resolution of 0.001 and stability delta of 0.05 are the finest in this method,
            // matching the narrow ±0.1 limits that follow.
            parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;

            TestSpec freqErrorSpec = new TestSpec();
            // The limits are symmetric, so a reading of -0.08 passes and 0.12 fails.
            freqErrorSpec.AddLimits(0.1, -0.1);

            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqErrorSpec;
        }
        #endregion
    }
}
