/*
 * Builds the parameter set for a Bc40 transmit quality run on three downlink/uplink channel pairs,
 * read from per-device settings with fixed defaults. The override writes a new parameter object
 * into this.parameters, turns on transmit power, ACLR, EVM and frequency error, and gives each of
 * those a measurement process and pass limits. EstablishConnection and TerminateConnection are
 * both No, so the link must already be open from a connect step and is left open afterwards.
 * Calibration is switched off, unlike in the Bc40 calibration test, which sets the same three
 * channel pairs.
 */
using System;
using testapplication;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    /// <summary>
    /// Transmit quality on Bc40 over three channel pairs: power, ACLR, EVM and frequency error,
    /// reusing the Bc38 test with its own limits.
    /// </summary>
    public class NonSigLteBc40TxQualityRf : NonSigLteBc38TxQualityRf
    {

        /// <summary>
        /// Every call replaces this.parameters with a new object and then only assigns values, with
        /// no branches, so the result depends only on the six channel settings read from the
        /// device.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {

            // Defaults are 38700, 39150 and 39600 for low, mid and high; each value is later
            // passed to Convert.ToUInt16, so a setting outside 0 to 65535 throws
            // OverflowException.
            int Low_DL_Channel = GetDefault(device, "Lte_Bc40_Low_Channel_Downlink", 38700);
            int Low_UL_Channel = GetDefault(device, "Lte_Bc40_Low_Channel_Uplink", 38700);
            int Mid_DL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink", 39150);
            int Mid_UL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink", 39150);
            int High_DL_Channel = GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);
            int High_UL_Channel = GetDefault(device, "Lte_Bc40_High_Channel_Uplink", 39600);
            // The object is created after the reads, and every assignment below goes to this new
            // instance.
            this.parameters = new QualcommLteNonsignalingParameters();

            // LTE_BC40 is the same band value used by the Bc40 connect and calibration tests, so
            // the three stay in step.
            parameters.Band = RfBand.LTE_BC40;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            // No secondary carrier band is set, and its downlink channel is given 65535, the
            // largest ushort value.
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            // The waveform file name says 10 MHz and 50 RB, which matches the uplink bandwidth and
            // the 50 active resource blocks set below.
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";            
            // The order here is high, mid, low, unlike the mid-first calibration; the uplink list
            // must keep the same order so the pairs line up.
            parameters.DownlinkChannels = new ushort[]
            {
                Convert.ToUInt16(High_DL_Channel),
                Convert.ToUInt16(Mid_DL_Channel),
                Convert.ToUInt16(Low_DL_Channel),
            };
            // -65 is the connection level, and -85 is the only measurement level; unlike
            // calibration, no per-device override of -85 is read here.
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[]
            {
                -85,
            };
            parameters.EnableVfs = YesNoParameter.No;
            // With both flags No, this step neither opens nor closes the link, so it must run
            // between the connect and terminate steps.
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Only ACLR, EVM, frequency error and transmit power are Yes; each of these four gets
            // a process and a spec further down.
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
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // The uplink arrays for start index, bandwidth, expected power, modulation and block
            // count hold one entry each: block 0, 10 MHz, 23, QPSK and 50 blocks.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
            {
                0,
            };
            parameters.UplinkBandwidths = new LteBandwidth[]
            {
                LteBandwidth.Bw10MHz,
             };
            // With all defaults, index 0 pairs 39600 with 39600, index 1 pairs 39150 with 39150,
            // and index 2 pairs 38700 with 38700.
            parameters.UplinkChannels = new ushort[]
            {
                Convert.ToUInt16(High_UL_Channel),
                Convert.ToUInt16(Mid_UL_Channel),
                Convert.ToUInt16(Low_UL_Channel),
            };
            // TDD uplink/downlink configuration 1 with special subframe configuration 4 matches
            // the LTE_TDD signal type and the other Bc40 steps.
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The expected 23 sits inside the 20 to 25 pass window set for transmit power below.
            parameters.UplinkExpectedPowers = new double[]
            {
                Convert.ToDouble(23),
            };
            parameters.UplinkModulations = new LteModulation[]
            {
                LteModulation.QPSK,
            };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[]
            {
                Convert.ToInt32(50),
            };
            parameters.VfsConfigFile = "";
            // Calibration is off so that the calibration already done is what gets measured.
            parameters.EnableCalibration = YesNoParameter.No;
            {
                // Stable only, with no in-spec condition, so readings outside the limits still
                // settle and are judged afterwards against 20 to 25.
                MeasureProcessing.MeasureProcessParameters tx_power = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "TX_POWER",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.4,
                    Timeout = 20,                    
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                // The process decides when readings count and what value comes back; the spec
                // assigned next judges that value.
                this.parameters.TxPowerMeasureProcess = tx_power;

                // Example: readings 22.1, 22.3 and 22.4 lie within 0.4 of each other, so they
                // settle with an average of about 22.27, which passes 20 to 25.
                TestSpec txp_spec = new TestSpec();
                // This window is narrower than the 15 to 26 used during calibration.
                txp_spec.AddLimits(25, 20);
                parameters.TxPowerSpec = new TestSpec[1];
                parameters.TxPowerSpec[0] = txp_spec;

                // ACLR takes the last single reading with no stability check, so one reading
                // decides the result.
                MeasureProcessing.MeasureProcessParameters alrc = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne,
                    ProcessName = "ACLR",
                    ReadingsToMeetCriteria = 1,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.0,
                    Timeout = 20,                    
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                // The property name AlcrMeasureProcess is spelled that way on the parameter class.
                this.parameters.AlcrMeasureProcess = alrc;

                // There are six specs, one for each side (lower, upper) and each adjacent channel
                // class (E-UTRA, UTRA1, UTRA2).
                TestSpec aclr_low_lte_spec = new TestSpec();
                TestSpec aclr_low_utra1_spec = new TestSpec();
                TestSpec aclr_low_utra2_spec = new TestSpec();
                TestSpec aclr_up_lte_spec = new TestSpec();
                TestSpec aclr_up_utra1_spec = new TestSpec();
                TestSpec aclr_up_utra2_spec = new TestSpec();


                // Each ACLR limit is an upper bound, with -100 used as a floor so there is
                // effectively no lower limit; the E-UTRA, UTRA1 and UTRA2 bounds tighten by 3 dB
                // at each step, from -33 to -36 to -39.
                aclr_low_lte_spec.AddLimits(-33, -100);
                // Example: a reading of -35 passes the E-UTRA bound of -33 but fails the UTRA1
                // bound of -36.
                aclr_low_utra1_spec.AddLimits(-36, -100);
                aclr_low_utra2_spec.AddLimits(-39, -100);
                aclr_up_lte_spec.AddLimits(-33, -100);
                aclr_up_utra1_spec.AddLimits(-36, -100);
                aclr_up_utra2_spec.AddLimits(-39, -100);


                parameters.AclrLowerEutra1Spec = new TestSpec[1];
                // The aclr_low_lte spec goes into the Eutra1 slot; lower and upper sides use the
                // same values.
                parameters.AclrLowerEutra1Spec[0] = aclr_low_lte_spec;

                parameters.AclrLowerUtra1Spec = new TestSpec[1];
                parameters.AclrLowerUtra1Spec[0] = aclr_low_utra1_spec;

                parameters.AclrLowerUtra2Spec = new TestSpec[1];
                parameters.AclrLowerUtra2Spec[0] = aclr_low_utra2_spec;

                // The upper-side specs repeat the lower-side values, so an asymmetric limit needs
                // both the upper and the lower assignment changed.
                parameters.AclrUpperEutra1Spec = new TestSpec[1];
                parameters.AclrUpperEutra1Spec[0] = aclr_up_lte_spec;

                parameters.AclrUpperUtra1Spec = new TestSpec[1];
                parameters.AclrUpperUtra1Spec[0] = aclr_up_utra1_spec;

                parameters.AclrUpperUtra2Spec = new TestSpec[1];
                parameters.AclrUpperUtra2Spec[0] = aclr_up_utra2_spec;

                // Two EVM readings within 3.0 of each other are enough; the average must not
                // exceed 12.5.
                MeasureProcessing.MeasureProcessParameters evm = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "EVM",
                    ReadingsToMeetCriteria = 2,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 3.0,
                    Timeout = 20,
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                // Example: EVM readings 5.0 and 7.5 differ by 2.5 and average 6.25, which passes;
                // readings 4.0 and 8.0 differ by 4.0 and are not stable.
                TestSpec evm_spec = new TestSpec();
                evm_spec.AddLimits(12.5, 0.0);

                this.parameters.EvmMeasureProcess = evm;
                this.parameters.EvmSpec = new TestSpec[1];
                this.parameters.EvmSpec[0] = evm_spec;

                // Flatness limits are filled in even though MeasureSpectrumFlatness is No; they
                // take effect only if that flag is turned on.
                TestSpec lte_flat_R1_ripple = new TestSpec();
                    // Four specs are made for each of the two ranges: ripple, cross-range
                    // difference, and the indexes of the maximum-power and minimum-power
                    // subcarriers.
                    TestSpec lte_flat_R1_diff = new TestSpec();
                    TestSpec lte_flat_R1_max_idx = new TestSpec();
                    TestSpec lte_flat_R1_min_idx = new TestSpec();
                    TestSpec lte_flat_R2_ripple = new TestSpec();
                    TestSpec lte_flat_R2_diff = new TestSpec();
                    TestSpec lte_flat_R2_max_idx = new TestSpec();
                    TestSpec lte_flat_R2_min_idx = new TestSpec();

                    // Range 1 allows ripple up to 4.0 and a difference up to 5.0, both with a
                    // floor of 0.
                    lte_flat_R1_ripple.AddLimits(4.0, 0.0);
                    lte_flat_R1_diff.AddLimits(5.0, 0.0);
                    // The subcarrier index limits of 0 to 599 cover 600 subcarriers, which matches
                    // 50 resource blocks of 12 (10 MHz).
                    lte_flat_R1_max_idx.AddLimits(599, 0);
                    lte_flat_R1_min_idx.AddLimits(599, 0);
                    
                    // Range 2 allows more ripple, 8 against 4, and a difference of 7 against 5.
                    lte_flat_R2_ripple.AddLimits(8, 0.0);
                    lte_flat_R2_diff.AddLimits(7, 0.0);
                    lte_flat_R2_max_idx.AddLimits(599, 0);
                    lte_flat_R2_min_idx.AddLimits(599, 0);

                    // Each flatness slot gets a one-element array; the Range1MaxRange2MinDiff slot
                    // takes the range 1 difference spec, and the Range2MaxRange1MinDiff slot takes
                    // the range 2 difference spec.
                    parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange1RippleSpec[0] = lte_flat_R1_ripple;

                    parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec[0] = lte_flat_R1_diff;

                    parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec[0] = lte_flat_R1_max_idx;

                    parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec[0] = lte_flat_R1_min_idx;

                    parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange2RippleSpec[0] = lte_flat_R2_ripple;

                    parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec[0] = lte_flat_R2_diff;

                    parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec[0] = lte_flat_R2_max_idx;

                    parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1];
                    parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec[0] =lte_flat_R2_min_idx ;

                    
                    
                    // This takes 2 readings, while calibration takes 3; both use the same ±0.1
                    // limit.
                    MeasureProcessing.MeasureProcessParameters freq_error = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "FREQ_ERROR",
                    ReadingsToMeetCriteria = 2,
                    Resolution = 0.001,
                    StabilityMaxDeltaAllowed = 0.05,
                    Timeout = 20,
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                // Example: readings 0.02 and 0.06 differ by 0.04, within 0.05, and average 0.04,
                // which is inside ±0.1; resolution is 0.001, a hundredth of the limit.
                TestSpec freq_spec = new TestSpec();
                freq_spec.AddLimits(0.1, -0.1);

                this.parameters.FreqErrorMeasureProcess = freq_error;
                this.parameters.FreqErrorSpec = new TestSpec[1];
                this.parameters.FreqErrorSpec[0] = freq_spec;

            }

            
        }




    }
}
