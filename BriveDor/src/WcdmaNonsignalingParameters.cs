/*
 * Holds the configuration for a WCDMA nonsignaling test and derives per-step values from it.
 * Attributed properties carry each parameter's key, units, default, an optional "MEASURE_...=Yes"
 * dependency and help text, and the base class supplies ChannelIndex, DownlinkPowerIndex,
 * DownlinkPowersForMeasurements, DownlinkPowerForMeasurements, Band and MeasureTxPower. The spec
 * arrays hold one entry per channel and downlink-power pair: UpdateArraySizes resizes them from
 * the measure flags, ValidateArraySizes checks the same sizes, and LimitIndex picks the entry for
 * the current step. Further members derive the current channels, expected uplink power, the uplink
 * measurement bitmask, the inner loop power segment, editor visibility and measurement timeouts in
 * milliseconds.
 */
using RfDirection = ZendaZa.RfDirection;
using SignalType = ZendaZa.SignalType;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using MeasureProcessing;

namespace BriveDor
{
    /// <summary>
    /// Serializable WCDMA parameter set; the constructor taking SerializationInfo hands
    /// deserialization to the base class, and this class adds no state of its own to that path.
    /// </summary>
    [Serializable]
    public class WcdmaNonsignalingParameters : NonsignalingParameters
    {
        #region Public Parameters
        /// <summary>
        /// Indexed by ChannelIndex for the channel under test, with element i paired with
        /// UplinkChannels[i]. Its length is TotalChannels and, multiplied by the downlink power
        /// count, gives the size of every enabled spec array.
        /// </summary>
        [TestParameter("DOWNLINK_CHANNEL", "ARFCN", "", false, true, true, ">0", "", "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort[] DownlinkChannels { get; set; }

        /// <summary>
        /// Must have the same length as DownlinkChannels, which ValidateArraySizes enforces,
        /// because both arrays are read with the same ChannelIndex.
        /// </summary>
        [TestParameter("UPLINK_CHANNEL", "ARFCN", "", false, true, true, ">0", "", "Array of uplink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort[] UplinkChannels { get; set; }

        /// <summary>
        /// Besides its level setting, this value is the code channel level passed to the open loop
        /// uplink power calculation in ExpectedMobilePower when UplinkPowerControlState is Off.
        /// </summary>
        [TestParameter("CPICH_LEVEL", "dB", "-3.3", false, true, false, "", "", "CPICH (common pilot channel) level in dB relative to total downlink power.")]
        public double CpichLevel { get; set; }

        [TestParameter("SCH_LEVEL", "dB", "-5.3", false, true, false, "", "", "SCH (synchronization channel) level in dB relative to total downlink power.")]
        public double SchLevel { get; set; }

        [TestParameter("DPCH_LEVEL", "dB", "-10.3", false, true, false, "", "", "DPCH (dedicated physical channel) level in dB relative to total downlink power.")]
        public double DpchLevel { get; set; }

        [TestParameter("PICH_LEVEL", "dB", "-8.3", false, true, false, "", "", "PICH (paging indicator channel) level in dB relative to total downlink power.")]
        public double PichLevel { get; set; }

        [TestParameter("P-CCPCH_LEVEL", "dB", "-5.3", false, true, false, "", "", "P-CCPCH (primary common control physical channel) level in dB relative to total downlink power.")]
        public double PccpchLevel { get; set; }

        [TestParameter("S-CCPCH_LEVEL", "dB", "-5.3", false, true, false, "", "", "S-CCPCH (secondary common control physical channel) level in dB relative to total downlink power.")]
        public double SccpchLevel { get; set; }

        /// <summary>
        /// Stored as a byte, so values are limited to 0 through 255; the attribute default is 8.
        /// </summary>
        [TestParameter("BETA_C", "", "8", false, true, false, "", "", "BetaC value used to adjust uplink channel gains.")]
        public byte BetaC { get; set; }

        [TestParameter("BETA_D", "", "15", false, true, false, "", "", "BetaD value used to adjust uplink channel gains.")]
        public byte BetaD { get; set; }

        /// <summary>
        /// Read by IlpcSegment: Open selects among the open loop segments and ignores the step
        /// size, while Closed also needs PowerControlStepSize.
        /// </summary>
        [TestParameter("POWER_CONTROL_ALGORITHM", "", "", false, true, true, "", "", "Power control algorithm for the uplink.")]
        public WcdmaPowerControlAlgorithm PowerControlAlgorithm { get; set; }

        /// <summary>
        /// Only consulted by IlpcSegment when the algorithm is Closed; a value other than one or
        /// two decibels then matches no segment.
        /// </summary>
        [TestParameter("POWER_CONTROL_STEP_SIZE", "", "", false, true, true, "", "", "Power control step size for the uplink.")]
        public WcdmaPowerControlStepSize PowerControlStepSize { get; set; }

        [TestParameter("DPCH_CHANNEL_CODE", "", "9", false, true, false, "", "", "DPCH channelization code.")]
        public ushort DpchChannelCode { get; set; }

        [TestParameter("DPCH_TYPE", "", "RMC12_2kbps", false, true, false, "", "", "DPCH type.")]
        public WcdmaDpchType DpchType { get; set; }

        /// <summary>
        /// Each uplink measure flag below has three effects: it sets a bit in
        /// UplinkMeasurementFlags, decides whether its spec arrays get one entry per condition or
        /// just one, and shows or hides its related parameters in DisableParametersNotBeingUsed.
        /// </summary>
        [TestParameter("MEASURE_FREQ_ERROR", "", "", false, true, true, "", "", "Measure uplink frequency error.")]
        public YesNoParameter MeasureFreqError { get; set; }

        [TestParameter("MEASURE_EVM", "", "", false, true, true, "", "", "Measure uplink EVM.")]
        public YesNoParameter MeasureEvm { get; set; }

        [TestParameter("MEASURE_IQ_IMBALANCE", "", "", false, true, true, "", "", "Measure uplink I/Q imbalance.")]
        public YesNoParameter MeasureIqImbalance { get; set; }

        [TestParameter("MEASURE_IQ_ORIGIN_OFFSET", "", "", false, true, true, "", "", "Measure uplink I/Q origin offset.")]
        public YesNoParameter MeasureIqOriginOffset { get; set; }

        [TestParameter("MEASURE_PHASE_ERROR", "", "", false, true, true, "", "", "Measure uplink phase error.")]
        public YesNoParameter MeasurePhaseError { get; set; }

        [TestParameter("MEASURE_ACLR", "", "", false, true, true, "", "", "Measure uplink ACLR.")]
        public YesNoParameter MeasureAclr { get; set; }

        /// <summary>
        /// Together with MeasureRssi this decides IsDownlinkBeingMeasured and whether
        /// DownlinkRxQualityMeasurementTimeout includes a BER term.
        /// </summary>
        [TestParameter("MEASURE_BER", "", "", false, true, true, "", "", "Measure receiver bit error rate (BER).")]
        public YesNoParameter MeasureBer { get; set; }

        [TestParameter("MEASURE_RSSI", "", "", false, true, true, "", "", "Measure downlink receiver signal strength indicator (RSSI).")]
        public YesNoParameter MeasureRssi { get; set; }

        /// <summary>
        /// Counts toward IsUplinkBeingMeasured but has no bit in UplinkMeasurementFlags. When No,
        /// IlpcSegment returns its no-segment value and the ten ILPC spec arrays shrink to one
        /// entry.
        /// </summary>
        [TestParameter("MEASURE_INNER_LOOP_POWER", "", "", false, true, true, "", "", "Measure inner loop power.")]
        public YesNoParameter MeasureInnerLoopPower { get; set; }

        /// <summary>
        /// Compared with IlpcStopPower in IlpcSegment: equal values mean a flat segment, start
        /// below stop means stepping up, start above stop means stepping down.
        /// </summary>
        [TestParameter("ILPC_START_POWER", "dBm", "0", false, true, true, "", "MEASURE_INNER_LOOP_POWER=Yes", "Start power for inner loop power sweep.")]
        public double IlpcStartPower { get; set; }

        [TestParameter("ILPC_STOP_POWER", "dBm", "0", false, true, true, "", "MEASURE_INNER_LOOP_POWER=Yes", "Stop power for inner loop power sweep.")]
        public double IlpcStopPower { get; set; }

        /// <summary>
        /// Three-way setting; per its help text, DeterminedByTestingMode logs only in Proto mode.
        /// Hidden in the editor when inner loop power is not measured.
        /// </summary>
        [TestParameter("LOG_ILPC_SLOT_POWERS", "", "DeterminedByTestingMode", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "Used to log all slot power absolute and relative power measurements to CIM system so slot power data can be analyzed with histograms, etc.  If set to DeterminedByTestingMode, then will only log if running in Proto mode.")]
        public YesNoTestingMode LogIlpcSlotPowers { get; set; }

        [TestParameter("TX_POWER", "dBm", "", false, true, true, "", "", "Uplink power measure parameters.")]
        public MeasureProcessParameters TxPowerMeasureProcess { get; set; }

        /// <summary>
        /// Its Timeout and MaxReadingsAllowed drive UplinkTxCurrentMeasurementTimeout, which reads
        /// them with no measure flag check, so this object must be set.
        /// </summary>
        [TestParameter("TX_CURRENT", "mA", "", false, true, true, "", "", "Uplink current measure parameters.")]
        public MeasureProcessParameters TxCurrentMeasureProcess { get; set; }

        [TestParameter("FREQ_ERR", "Hz", "", false, true, true, "", "", "Uplink frequency error measure parameters.")]
        public MeasureProcessParameters FreqErrorMeasureProcess { get; set; }

        [TestParameter("EVM", "%", "", false, true, true, "", "", "Uplink EVM measure parameters.")]
        public MeasureProcessParameters EvmMeasureProcess { get; set; }

        [TestParameter("IQ_IMBALANCE", "dB", "", false, true, true, "", "", "Uplink I/Q imbalance measure parameters.")]
        public MeasureProcessParameters IqImbalanceMeasureProcess { get; set; }

        [TestParameter("IQ_ORIGIN_OFFSET", "dB", "", false, true, true, "", "", "Uplink I/Q origin offset measure parameters.")]
        public MeasureProcessParameters IqOriginOffsetMeasureProcess { get; set; }

        [TestParameter("PHASE_ERROR", "degrees", "", false, true, true, "", "", "Uplink phase error measure parameters.")]
        public MeasureProcessParameters PhaseErrorMeasureProcess { get; set; }

        /// <summary>
        /// Hidden or shown together with the four ACLR spec arrays according to MeasureAclr.
        /// </summary>
        [TestParameter("ACLR", "dBc", "", false, true, true, "", "", "Uplink ACLR measure parameters.")]
        public MeasureProcessParameters AlcrMeasureProcess { get; set; }

        /// <summary>
        /// Its Timeout and MaxReadingsAllowed set the RSSI term of
        /// DownlinkRxQualityMeasurementTimeout when MeasureRssi is Yes.
        /// </summary>
        [TestParameter("RSSI", "dBm", "", false, true, true, "", "", "Downlink RSSI measure parameters.")]
        public MeasureProcessParameters RssiMeasureProcess { get; set; }

        /// <summary>
        /// Returned as-is by ExpectedMobilePower only while UplinkPowerControlState is not Off; the
        /// editor hides it when the state is Off.
        /// </summary>
        [TestParameter("EXPECTED_UPLINK_POWER", "dBm", "", false, true, true, "", "", "Expected uplink power.  If UPLINK_POWER_CONTROL = Off, then this value is auto calculated based on the downlink power and code channel levels.")]
        public double ExpectedUplinkPower { get; set; }

        [TestParameter("UPLINK_POWER_CONTROL", "", "", false, true, true, "", "", "Power control bit pattern to control the uplink power.  This pattern is sent on the downlink.")]
        public PowerControlBitsPattern UplinkPowerControl { get; set; }

        /// <summary>
        /// For an enabled measurement each spec array holds DownlinkChannels.Length times
        /// DownlinkPowersForMeasurements.Length entries, read at LimitIndex; for a disabled one
        /// UpdateArraySizes leaves a single entry.
        /// </summary>
        [TestParameter("TX_POWER", "dBm", "", false, true, true, "", "", "Uplink channel power spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] TxPowerSpec { get; set; }

        /// <summary>
        /// UpdateArraySizes and ValidateArraySizes leave this array's length untouched, and
        /// DisableParametersNotBeingUsed does not toggle it.
        /// </summary>
        [TestParameter("TX_CURRENT", "mA", "", false, true, true, "", "", "Transmit current spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] TxCurrentSpec { get; set; }

        [TestParameter("FREQ_ERROR", "Hz", "", false, true, true, "", "", "Uplink frequency error spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] FreqErrorSpec { get; set; }

        /// <summary>
        /// Sized and validated in step with FreqErrorSpec, since both follow MeasureFreqError.
        /// </summary>
        [TestParameter("FREQ_ERROR_PPM", "ppm", "", false, true, true, "", "", "Uplink frequency error spec in ppm.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] FreqErrorPpmSpec { get; set; }

        [TestParameter("EVM", "%", "", false, true, true, "", "", "Uplink EVM spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmSpec { get; set; }

        [TestParameter("IQ_IMBALANCE", "dB", "", false, true, true, "", "", "Uplink I/Q imbalance spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] IqImbalanceSpec { get; set; }

        [TestParameter("IQ_ORIGIN_OFFSET", "dB", "", false, true, true, "", "", "Uplink I/Q origin offset spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] IqOriginOffsetSpec { get; set; }

        [TestParameter("PHASE_ERROR", "degrees", "", false, true, true, "", "", "Uplink phase error spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] PhaseErrorSpec { get; set; }

        /// <summary>
        /// All four ACLR offset arrays follow MeasureAclr together in sizing, validation and editor
        /// visibility.
        /// </summary>
        [TestParameter("ACLR_+5MHz", "dBc", "", false, true, true, "", "", "Uplink ALCR +5MHz spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] AclrPlus5MHzSpec { get; set; }

        [TestParameter("ACLR_+10MHz", "dBc", "", false, true, true, "", "", "Uplink ALCR +10MHz spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] AclrPlus10MHzSpec { get; set; }

        [TestParameter("ACLR_-5MHz", "dBc", "", false, true, true, "", "", "Uplink ALCR -5MHz spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] AclrMinus5MHzSpec { get; set; }

        [TestParameter("ACLR_-10MHz", "dBc", "", false, true, true, "", "", "Uplink ALCR -10MHz spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] AclrMinus10MHzSpec { get; set; }

        [TestParameter("RSSI", "dBm", "", false, true, true, "", "", "Downlink receiver signal strength indicator (RSSI) spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] RssiSpec { get; set; }

        [TestParameter("BER", "%", "", false, true, true, "", "", "Downlink receiver BER spec.", SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] BerSpec { get; set; }

        /// <summary>
        /// The ten ILPC arrays from here through Rel50ConsecutiveSlotPwrSpec are sized and
        /// validated together by MeasureInnerLoopPower and use the RF_No_Stat_Analysis group.
        /// </summary>
        [TestParameter("ILPC_WORST_ABS_10CON_SLOT_PWR", "dBm", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case absolute 10 consecutive slot power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstAbs10ConSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_10CON_SLOT_PWR", "dB", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative 10 consecutive slot power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRel10ConSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_10CON_SLOT_NUM", "Slot#", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative 10 consecutive slot number spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRel10ConSlotNumberSpec { get; set; }

        [TestParameter("ILPC_WORST_ABS_ADJ_SLOT_PWR", "dBm", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case absolute adjacent slot power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstAbsAdjacentSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_ADJ_SLOT_PWR", "dB", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative adjacent slot power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRelAdjacentSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_ADJ_SLOT_NUM", "Slot#", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative adjacent slot number spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRelAdjacentSlotNumberSpec { get; set; }

        [TestParameter("ILPC_WORST_ABS_TPC_GROUP_PWR", "dBm", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case absolute TPC group power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstAbsTpcGroupSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_TPC_GROUP_PWR", "dB", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative TPC group power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRelTpcGroupSlotPwrSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_TPC_GROUP_SLOT_NUM", "Slot#", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative TPC group slot number spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] WorstRelTpcGroupSlotNumberSpec { get; set; }

        [TestParameter("ILPC_WORST_REL_50CON_SLOT_PWR", "dB", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC worst case relative 50 consecutive slot power spec.", SpecGroup.RF_No_Stat_Analysis)]
        public TestSpec[] Rel50ConsecutiveSlotPwrSpec { get; set; }

        /// <summary>
        /// Unlike the ILPC arrays above, this one uses the RF_Stat_Analysis_High group and is not
        /// resized or validated by this class's array methods.
        /// </summary>
        [TestParameter("ILPC_STOP_PWR", "dBm", "", false, true, false, "", "MEASURE_INNER_LOOP_POWER=Yes", "ILPC stop power spec.  Used to evaluate and log min/max power.", SpecGroup.RF_Stat_Analysis_High)]
        public TestSpec[] IlpcStopPowerSpec { get; set; }

        /// <summary>
        /// Off makes ExpectedMobilePower compute the uplink power from the open loop equation and
        /// hides ExpectedUplinkPower in the editor; any other value uses ExpectedUplinkPower
        /// directly.
        /// </summary>
        [TestParameter("UPLINK_POWER_CONTROL_STATE", "", "", false, true, true, "", "", "Uplink power control state during the connection.  Set to Off for open loop power mode where uplink power control bits are ignored so uplink power level is set by open loop equation of downlink power and code channel levels.")]
        public OnOffState UplinkPowerControlState { get; set; }

        /// <summary>
        /// Also drives the BER part of DownlinkRxQualityMeasurementTimeout, which uses this count
        /// whatever Ber95PctConfidenceState is set to.
        /// </summary>
        [TestParameter("BER_BITS_TO_MEASURE", "Count", "10000", false, true, true, "", "", "Total bits to measure BER with if not using a confidence level.")]
        public Int32 BerBitsToMeasure { get; set; }

        /// <summary>
        /// Hidden along with BerBitsToMeasure and BerSpec when MeasureBer is No.
        /// </summary>
        [TestParameter("BER_95%_CONFIDENCE", "", "On", false, true, true, "", "", "Turn on/off BER 95% confidence level checking.  If off, will measure BER to over the number of bits specified by BER_BITS_TO_MEASURE.")]
        public OnOffState Ber95PctConfidenceState { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Parameterless constructor; adds no initialization beyond the base class and property
        /// defaults.
        /// </summary>
        public WcdmaNonsignalingParameters() { }

        /// <summary>
        /// Deserialization constructor; all restoring is done by the base class constructor.
        /// </summary>
        public WcdmaNonsignalingParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Current downlink channel being tested.
        /// </summary>
        public ushort DownlinkChannel
        {
            get
            {
                // An index past the end returns 65535 (ushort.MaxValue) instead of throwing. With
                // DownlinkChannels {100, 200}, ChannelIndex 1 gives 200 and ChannelIndex 2 gives
                // 65535.
                if (ChannelIndex < DownlinkChannels.Length)
                    return DownlinkChannels[ChannelIndex];
                else
                    return 65535;
            }
        }

        /// <summary>
        /// Current uplink channel being tested.
        /// </summary>
        public ushort UplinkChannel
        {
            get
            {
                // Checks UplinkChannels' own length, so if the two channel arrays differ in length
                // this getter still avoids an out-of-range index and returns 65535.
                if (ChannelIndex < UplinkChannels.Length)
                    return UplinkChannels[ChannelIndex];
                else
                    return 65535;
            }
        }

        /// <summary>
        /// Current uplink frequency being tested.
        /// </summary>
        public double UplinkFrequency
        {
            get
            {
                // Receives the conversion's error text; the getter does not look at it and returns
                // the converted value as is.
                string error;
                // Converts the current UplinkChannel, passing the CW signal type and the base Band
                // as strings together with RfDirection.Downlink.
                return Conversion.ChannelToFrequency(SignalType.CW.ToString(), Band.ToString(), UplinkChannel, RfDirection.Downlink, out error);
            }
        }

        /// <summary>
        /// Total channels being tested.
        /// </summary>
        public override int TotalChannels
        {
            // Counts downlink channels only; ValidateArraySizes requires the uplink array to match
            // this count.
            get { return DownlinkChannels.Length; }
        }

        /// <summary>
        /// Mobile power expected for the current channel being tested.
        /// </summary>
        public double ExpectedMobilePower
        {
            get
            {
                // Off means open loop, so the expected power comes from the current downlink power
                // and CPICH level instead of the configured ExpectedUplinkPower.
                if (UplinkPowerControlState == OnOffState.Off)
                {
                    // Adding 0.5 before Math.Floor rounds to the nearest whole dBm with halves
                    // going up: 12.5 gives 13, -20.5 gives -20, and -20.6 gives -21.
                    return Math.Floor(Conversion.CalculateWcdmaOpenLoopUplinkPower(DownlinkPowerForMeasurements, CpichLevel) + 0.5);
                }
                else
                {
                    return ExpectedUplinkPower;
                }
            }
        }

        /// <summary>
        /// Mobile power and quality flags, where high bit - bit 0 = tx power, bit 1 = freq error, 
        /// bit 2 = EVM, bit 3 = ACLR, bit 4 = I/Q imbalance, bit 5 = I/Q origin offset, 
        /// bit 6 = phase error.  
        /// </summary>
        public int UplinkMeasurementFlags
        {
            get
            {
                // Builds the mask by OR-ing one bit per enabled measurement, so the order of the
                // checks does not matter. Tx power, EVM and ACLR on gives 0x1 | 0x4 | 0x8 = 0xD
                // (13).
                int flags = 0;

                // MeasureTxPower comes from the base class; it sets bit 0.
                if (MeasureTxPower == YesNoParameter.Yes)
                    flags |= 0x1;

                if (MeasureFreqError == YesNoParameter.Yes)
                    flags |= 0x2;

                if (MeasureEvm == YesNoParameter.Yes)
                    flags |= 0x4;

                if (MeasureIqImbalance == YesNoParameter.Yes)
                    flags |= 0x10;

                if (MeasureIqOriginOffset == YesNoParameter.Yes)
                    flags |= 0x20;

                if (MeasurePhaseError == YesNoParameter.Yes)
                    flags |= 0x40;

                // ACLR takes bit 3 (0x8), between EVM and I/Q imbalance in bit order although it
                // is checked last.
                if (MeasureAclr == YesNoParameter.Yes)
                    flags |= 0x8;

                // Inner loop power, BER and RSSI have no bits here; an all-off uplink gives 0.
                return flags;
            }
        }

        /// <summary>
        /// Indicates if the uplink path is being measured.
        /// </summary>
        public override bool IsUplinkBeingMeasured
        {
            get
            {
                // True if any single uplink measurement is on, including inner loop power, which
                // UplinkMeasurementFlags leaves out.
                if (MeasureTxPower == YesNoParameter.Yes || 
                    MeasureFreqError == YesNoParameter.Yes || 
                    MeasureEvm == YesNoParameter.Yes ||
                    MeasureIqImbalance == YesNoParameter.Yes ||
                    MeasureIqOriginOffset == YesNoParameter.Yes ||
                    MeasurePhaseError == YesNoParameter.Yes ||
                    MeasureAclr == YesNoParameter.Yes ||
                    MeasureInnerLoopPower == YesNoParameter.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Indicates if the downlink path is being measured.
        /// </summary>
        public override bool IsDownlinkBeingMeasured
        {
            get
            {
                // Downlink counts as measured only for BER or RSSI.
                if (MeasureBer == YesNoParameter.Yes || MeasureRssi == YesNoParameter.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gives back the limit index based on the current channel and downlink power combination.
        /// </summary>
        public int LimitIndex
        {
            get
            {
                // Channel-major index into the spec arrays. With 3 channels and 2 powers,
                // ChannelIndex 1 and DownlinkPowerIndex 1 give 1 * 2 + 1 = 3, and indexes run 0 to
                // 5, matching the totalConditions size from UpdateArraySizes. Arrays for disabled
                // measurements hold one entry, so only index 0 lies within them.
                return (ChannelIndex * DownlinkPowersForMeasurements.Length) + DownlinkPowerIndex;
            }
        }

        /// <summary>
        /// Gives back the WCDMA inner loop power measurement segment based on 
        /// start power, stop power and power control algorithm.
        /// </summary>
        public WcdmaInnerLoopPowerSegment IlpcSegment
        {
            get
            {
                // Casting -1 to the enum gives a no-segment value. It is returned when inner loop
                // power is off, when a closed loop has equal start and stop, when the step size is
                // neither one nor two decibels, or when either power is NaN, since every
                // comparison then fails.
                WcdmaInnerLoopPowerSegment segment = (WcdmaInnerLoopPowerSegment)(-1);

                // The seven checks are independent ifs, but their conditions exclude each other,
                // so at most one assigns. For example start -10 dBm, stop 20 dBm, Closed and
                // TwoDecibels gives TpcType6; start 0, stop 0 and Open gives TpcType0.
                if (MeasureInnerLoopPower == YesNoParameter.Yes)
                {
                    // Must be open loop
                    if (IlpcStartPower == IlpcStopPower &&
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Open)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType0;
                    }

                    // Step up, open loop
                    if (IlpcStartPower < IlpcStopPower &&
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Open)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType1;
                    }

                    // Step down, open loop
                    if (IlpcStartPower > IlpcStopPower &&
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Open)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType2;
                    }

                    // Step down, closed loop, 1 dB step size
                    if (IlpcStartPower > IlpcStopPower && 
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Closed && 
                        PowerControlStepSize == WcdmaPowerControlStepSize.OneDecibel)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType3;
                    }

                    // Step up, closed loop, 1 dB step size
                    if (IlpcStartPower < IlpcStopPower &&
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Closed && 
                        PowerControlStepSize == WcdmaPowerControlStepSize.OneDecibel)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType4;
                    }

                    // Step down, closed loop, 2 dB step size
                    if (IlpcStartPower > IlpcStopPower && 
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Closed && 
                        PowerControlStepSize == WcdmaPowerControlStepSize.TwoDecibels)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType5;
                    }

                    // Step up, closed loop, 2 dB step size
                    if (IlpcStartPower < IlpcStopPower && 
                        PowerControlAlgorithm == WcdmaPowerControlAlgorithm.Closed && 
                        PowerControlStepSize == WcdmaPowerControlStepSize.TwoDecibels)
                    {
                        segment = WcdmaInnerLoopPowerSegment.TpcType6;
                    }
                }

                // Either the one matching segment or the -1 no-segment value.
                return segment;
            }
        }

        
        /// <summary>
        /// This method updates the internal array sizes of the parameters that 
        /// require array sizes to be different from the original sizes defined by the attributes.  
        /// </summary>
        public override void UpdateArraySizes()
        {
            // Base sizing runs first, then each spec array is set by property-name string, so
            // renaming a property needs the matching string changed here. TxCurrentSpec and
            // IlpcStopPowerSpec are not resized.
            base.UpdateArraySizes();

            // Example: 2 channels and 3 downlink powers give 6 conditions, one spec entry per pair
            // in LimitIndex order. ValidateArraySizes repeats this formula, so the two must stay
            // in step.
            int totalConditions = DownlinkChannels.Length * DownlinkPowersForMeasurements.Length;

            if (MeasureTxPower == YesNoParameter.Yes)
            {
                // Collapsing to one entry when a measurement is off keeps unused specs from
                // needing per-condition values.
                ModifyParameterArraySize("TxPowerSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("TxPowerSpec", 1);
            }

            if (MeasureFreqError == YesNoParameter.Yes)
            {
                // Hz and ppm frequency error specs are sized together because one flag drives
                // both.
                ModifyParameterArraySize("FreqErrorSpec", totalConditions);
                ModifyParameterArraySize("FreqErrorPpmSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("FreqErrorSpec", 1);
                ModifyParameterArraySize("FreqErrorPpmSpec", 1);
            }

            if (MeasureEvm == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("EvmSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("EvmSpec", 1);
            }

            if (MeasureIqImbalance == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("IqImbalanceSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("IqImbalanceSpec", 1);
            }

            if (MeasureIqOriginOffset == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("IqOriginOffsetSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("IqOriginOffsetSpec", 1);
            }

            if (MeasurePhaseError == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("PhaseErrorSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("PhaseErrorSpec", 1);
            }

            if (MeasureAclr == YesNoParameter.Yes)
            {
                // All four ACLR offset arrays get per-condition sizes together under the single
                // ACLR flag.
                ModifyParameterArraySize("AclrPlus5MHzSpec", totalConditions);
                ModifyParameterArraySize("AclrPlus10MHzSpec", totalConditions);
                ModifyParameterArraySize("AclrMinus5MHzSpec", totalConditions);
                ModifyParameterArraySize("AclrMinus10MHzSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("AclrPlus5MHzSpec", 1);
                ModifyParameterArraySize("AclrPlus10MHzSpec", 1);
                ModifyParameterArraySize("AclrMinus5MHzSpec", 1);
                ModifyParameterArraySize("AclrMinus10MHzSpec", 1);
            }

            if (MeasureRssi == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("RssiSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("RssiSpec", 1);
            }

            if (MeasureBer == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("BerSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("BerSpec", 1);
            }

            if (MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                // All ten ILPC arrays share MeasureInnerLoopPower, so they grow and shrink as one
                // group.
                ModifyParameterArraySize("WorstAbs10ConSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRel10ConSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRel10ConSlotNumberSpec", totalConditions);
                ModifyParameterArraySize("WorstAbsAdjacentSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRelAdjacentSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRelAdjacentSlotNumberSpec", totalConditions);
                ModifyParameterArraySize("WorstAbsTpcGroupSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRelTpcGroupSlotPwrSpec", totalConditions);
                ModifyParameterArraySize("WorstRelTpcGroupSlotNumberSpec", totalConditions);
                ModifyParameterArraySize("Rel50ConsecutiveSlotPwrSpec", totalConditions);
            }
            else
            {
                ModifyParameterArraySize("WorstAbs10ConSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRel10ConSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRel10ConSlotNumberSpec", 1);
                ModifyParameterArraySize("WorstAbsAdjacentSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelAdjacentSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelAdjacentSlotNumberSpec", 1);
                ModifyParameterArraySize("WorstAbsTpcGroupSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelTpcGroupSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelTpcGroupSlotNumberSpec", 1);
                ModifyParameterArraySize("Rel50ConsecutiveSlotPwrSpec", 1);
            }
        }

        /// <summary>
        /// This method checks if parameter array sizes are valid.
        /// </summary>
        /// <param name="errorMessage">Error message if validation failed.</param>
        /// <returns>True if validation successfully.</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Starts from the base result and message; each check below can only clear success,
            // never set it back to true.
            bool success = base.ValidateArraySizes(out errorMessage);

            // Same condition count as UpdateArraySizes, so arrays it sized pass these checks.
            int totalConditions = DownlinkChannels.Length * DownlinkPowersForMeasurements.Length;

            // A mismatch matters only when the measurement is on; a disabled measurement's array
            // may have any length. Length is read before the flag, so every spec array must be
            // non-null even when its measurement is off.
            if (TxPowerSpec.Length != totalConditions && MeasureTxPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (FreqErrorSpec.Length != totalConditions && MeasureFreqError == YesNoParameter.Yes)
            {
                success = false;
            }
            if (FreqErrorPpmSpec.Length != totalConditions && MeasureFreqError == YesNoParameter.Yes)
            {
                success = false;
            }
            if (EvmSpec.Length != totalConditions && MeasureEvm == YesNoParameter.Yes)
            {
                success = false;
            }
            if (IqImbalanceSpec.Length != totalConditions && MeasureIqImbalance == YesNoParameter.Yes)
            {
                success = false;
            }
            if (IqOriginOffsetSpec.Length != totalConditions && MeasureIqOriginOffset == YesNoParameter.Yes)
            {
                success = false;
            }
            if (PhaseErrorSpec.Length != totalConditions && MeasurePhaseError == YesNoParameter.Yes)
            {
                success = false;
            }
            if (AclrPlus5MHzSpec.Length != totalConditions && MeasureAclr == YesNoParameter.Yes)
            {
                success = false;
            }
            if (AclrPlus10MHzSpec.Length != totalConditions && MeasureAclr == YesNoParameter.Yes)
            {
                success = false;
            }
            if (AclrMinus5MHzSpec.Length != totalConditions && MeasureAclr == YesNoParameter.Yes)
            {
                success = false;
            }
            if (AclrMinus10MHzSpec.Length != totalConditions && MeasureAclr == YesNoParameter.Yes)
            {
                success = false;
            }
            if (RssiSpec.Length != totalConditions && MeasureRssi == YesNoParameter.Yes)
            {
                success = false;
            }
            if (BerSpec.Length != totalConditions && MeasureBer == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstAbs10ConSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRel10ConSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRel10ConSlotNumberSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstAbsAdjacentSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRelAdjacentSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRelAdjacentSlotNumberSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstAbsTpcGroupSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRelTpcGroupSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (WorstRelTpcGroupSlotNumberSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }
            if (Rel50ConsecutiveSlotPwrSpec.Length != totalConditions && MeasureInnerLoopPower == YesNoParameter.Yes)
            {
                success = false;
            }

            // The generic message is used only when the base left none, so a more specific base
            // message is kept.
            if (!success && String.IsNullOrEmpty(errorMessage))
            {
                errorMessage = "One or more parameter array sizes are invalid.";
            }

            // Make sure uplink channels size equals downlink channel size.
            if (UplinkChannels.Length != DownlinkChannels.Length)
            {
                // Runs after the generic message and overwrites whatever message is already set,
                // including one from the base, so a channel-count mismatch is the message reported
                // even when spec sizes also failed.
                success = false;
                errorMessage = "Total uplink channels does not match total downlink channels.";
            }
            
            // False if the base check, any enabled spec size or the channel count failed.
            return success;
        }

        /// <summary>
        /// This method disables the paramaters related to various properties that are turned off
        /// so they don't show in the Test Plan Editor.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // Base handling runs first. Each group below is switched both ways, so turning a
            // measurement back on shows its parameters again. Names come from lambdas passed to
            // Parameters.GetPropertyName, which reference the properties directly, so a rename is
            // caught at compile time.
            base.DisableParametersNotBeingUsed();

            // With power control Off the expected power is computed by ExpectedMobilePower, so the
            // typed-in value is hidden.
            if (UplinkPowerControlState == OnOffState.Off)
            {
                DisableParameter(Parameters.GetPropertyName(() => ExpectedUplinkPower));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => ExpectedUplinkPower));
            }
           
            // The ACLR group covers its measure-process settings and all four offset specs.
            if (MeasureAclr == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => AlcrMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => AclrMinus10MHzSpec));
                DisableParameter(Parameters.GetPropertyName(() => AclrMinus5MHzSpec));
                DisableParameter(Parameters.GetPropertyName(() => AclrPlus10MHzSpec));
                DisableParameter(Parameters.GetPropertyName(() => AclrPlus5MHzSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => AlcrMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => AclrMinus10MHzSpec));
                EnableParameter(Parameters.GetPropertyName(() => AclrMinus5MHzSpec));
                EnableParameter(Parameters.GetPropertyName(() => AclrPlus10MHzSpec));
                EnableParameter(Parameters.GetPropertyName(() => AclrPlus5MHzSpec));
            }

            // The BER confidence switch and bit count only matter when BER is measured, so they
            // are hidden with BerSpec.
            if (MeasureBer == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => Ber95PctConfidenceState));
                DisableParameter(Parameters.GetPropertyName(() => BerBitsToMeasure));
                DisableParameter(Parameters.GetPropertyName(() => BerSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => Ber95PctConfidenceState));
                EnableParameter(Parameters.GetPropertyName(() => BerBitsToMeasure));
                EnableParameter(Parameters.GetPropertyName(() => BerSpec));
            }

            if (MeasureEvm == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => EvmMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => EvmSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => EvmMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => EvmSpec));
            }

            if (MeasureFreqError == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => FreqErrorMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => FreqErrorSpec));
                DisableParameter(Parameters.GetPropertyName(() => FreqErrorPpmSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => FreqErrorMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => FreqErrorSpec));
                EnableParameter(Parameters.GetPropertyName(() => FreqErrorPpmSpec));
            }

            // Only the sweep inputs and the logging choice are toggled here; the ILPC spec arrays
            // are not listed in this method.
            if (MeasureInnerLoopPower == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => IlpcStartPower));
                DisableParameter(Parameters.GetPropertyName(() => IlpcStopPower));
                DisableParameter(Parameters.GetPropertyName(() => LogIlpcSlotPowers));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => IlpcStartPower));
                EnableParameter(Parameters.GetPropertyName(() => IlpcStopPower));
                EnableParameter(Parameters.GetPropertyName(() => LogIlpcSlotPowers));
            }

            if (MeasureIqImbalance == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => IqImbalanceMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => IqImbalanceSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => IqImbalanceMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => IqImbalanceSpec));
            }

            if (MeasureIqOriginOffset == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => IqOriginOffsetMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => IqOriginOffsetSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => IqOriginOffsetMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => IqOriginOffsetSpec));
            }

            if (MeasurePhaseError == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => PhaseErrorMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => PhaseErrorSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => PhaseErrorMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => PhaseErrorSpec));
            }


            if (MeasureRssi == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => RssiMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => RssiSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => RssiMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => RssiSpec));
            }

            // MeasureTxPower comes from the base class; the transmit current settings are not
            // toggled by it.
            if (MeasureTxPower == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => TxPowerMeasureProcess));
                DisableParameter(Parameters.GetPropertyName(() => TxPowerSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => TxPowerMeasureProcess));
                EnableParameter(Parameters.GetPropertyName(() => TxPowerSpec));
            }
        }

        /// <summary>
        /// Calculated downlink measurement timeout in mSec based on all downlink parameters.
        /// This is used to set the timeout so the test doesn't time out if it should be
        /// allowed to run longer.  
        /// </summary>
        public int DownlinkRxQualityMeasurementTimeout
        {
            get
            {
                // The initial -1 is overwritten on every path by the Max below.
                int retValue = -1;
                int rssiTimeout = 0;
                int berTimeout = 0;

                // Calculate RSSI timeout
                if (MeasureRssi == YesNoParameter.Yes)
                {
                    if (RssiMeasureProcess.Timeout > 0)
                    {
                        // Timeout is taken as seconds and turned into milliseconds plus a 5000 ms
                        // margin: Timeout 2.5 gives 2500 + 5000 = 7500. The int cast drops any
                        // fraction of a millisecond.
                        rssiTimeout = ((int)(RssiMeasureProcess.Timeout * 1000) + 5000);
                    }
                    else if (RssiMeasureProcess.MaxReadingsAllowed > 0)
                    {
                        // Without a timeout the reading count is used at 100 ms per reading plus
                        // the margin: 50 readings give 5000 + 5000 = 10000 ms.
                        rssiTimeout = ((int)(RssiMeasureProcess.MaxReadingsAllowed * 100) + 5000);
                    }
                    else
                    {
                        // Neither limit set gives a fixed 30000 ms.
                        rssiTimeout = 30000;
                    }
                }

                // Calculate BER timeout: 10 sec overhead plus 10 mSec per 150 bits,
                // but never less than 60 seconds.
                if (MeasureBer == YesNoParameter.Yes)
                {
                    // 10000 bits give ceil(66.67) = 67 blocks, 67 * 10 = 670 ms, plus 10000 =
                    // 10670 ms, which the floor below raises to 60000. The formula only exceeds
                    // 60000 above 750000 bits: 1500000 bits give 100000 + 10000 = 110000 ms.
                    berTimeout = ((int)Math.Ceiling((double)BerBitsToMeasure / 150) * 10) + 10000;
                    berTimeout = Math.Max(berTimeout, 60000);
                }

                // The larger of the two applies because one timeout covers both downlink
                // measurements.
                retValue = Math.Max(rssiTimeout, berTimeout);

                if (retValue == 0)
                {
                    // Zero happens only when neither RSSI nor BER is measured, since each enabled
                    // term is positive; that case falls back to 60000 ms.
                    retValue = 60000;
                }

                return retValue;
            }
        }

        /// <summary>
        /// Calculated transmit current measurement timeout in mSec.
        /// This is used to set the timeout so the test doesn't time out if it should be
        /// allowed to run longer.  
        /// </summary>
        public int UplinkTxCurrentMeasurementTimeout
        {
            get
            {
                int retValue = -1;

                // Calculate transmit current timeout
                if (TxCurrentMeasureProcess.Timeout > 0)
                {
                    // Same seconds-to-milliseconds rule as RSSI: Timeout 3 gives 3000 + 5000 =
                    // 8000 ms.
                    retValue = ((int)(TxCurrentMeasureProcess.Timeout * 1000) + 5000);
                }
                else if (TxCurrentMeasureProcess.MaxReadingsAllowed > 0)
                {
                    // 20 readings give 20 * 100 + 5000 = 7000 ms.
                    retValue = ((int)(TxCurrentMeasureProcess.MaxReadingsAllowed * 100) + 5000);
                }
                else
                {
                    // The fallback is 60000 ms here, against 30000 ms for RSSI.
                    retValue = 60000;
                }

                return retValue;
            }
        }

        /// <summary>
        /// BER measurement name.
        /// </summary>
        public string RxSensitivityErrorRateMeasurementName
        {
            // Fixed name, the same for every channel and power.
            get { return "BER"; }
        }

        /// <summary>
        /// BER threshold at sensitivity. Units in percentage.
        /// </summary>
        public double RxErrorRateAtSensitivityThreshold
        {
            // Fixed 0.1 percent, independent of channel, power and BerSpec.
            get { return 0.1; }
        }
        #endregion
    }
}
