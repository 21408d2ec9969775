/*
 * Holds the TD-SCDMA non-signaling test setup as a set of attributed properties: channel lists,
 * per-measurement Yes/No switches, measure-process settings and spec arrays. Getters derived from
 * the base class's ChannelIndex, DownlinkPowerIndex and UplinkPowerIndex pick the channel,
 * expected power and spec slot for the current step. UpdateArraySizes resizes each spec array to
 * channels × downlink powers when its measurement is on, or to one element when it is off.
 * ValidateArraySizes then checks those sizes, and DisableParametersNotBeingUsed enables or
 * disables each group to match its switch. Timeout getters turn measure-process settings into
 * millisecond limits.
 */
using RfDirection = ZendaZa.RfDirection;
using SignalType = ZendaZa.SignalType;
namespace BriveDor
{
	using System;
	using System.Runtime.Serialization;

	using Pritatro.DraleBex.Conversions;
	using Pritatro.NexTestEquipment.TestSet; 

	/// <summary>
	/// TDSCDMA specific non-signaling parameters.
	/// </summary>
	[Serializable]
	public class TdscdmaNonsignalingParameters : NonsignalingParameters
	{
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TdscdmaNonsignalingParameters()
        {
        }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        public TdscdmaNonsignalingParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

		#region Downlink parameters
		/// <summary>
		/// The length of this array drives the whole test. It is TotalChannels, and it is the
		/// channel factor in every spec array size and in LimitIndex, so it must be set before any
		/// derived getter or resize runs.
		/// </summary>
		[TestParameter("DOWNLINK_CHANNEL", Units = "ARFCN",
			Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified " +
			"downlink levels and measurements.",
			ValidRangeList= ">0",
			RequiredInDataContainer = true)]
		public ushort[] DownlinkChannels { get; set; }

		/// <summary>
		/// Downlink channel currently being tested.
		/// </summary>
		public ushort DownlinkChannel
		{
			// Returns the channel at ChannelIndex. An index at or past the end gives
			// ushort.MaxValue (65535) instead of throwing; for example, with 3 channels and
			// ChannelIndex 3 the result is 65535.
			get
			{
				if (ChannelIndex < DownlinkChannels.Length)
					return DownlinkChannels[ChannelIndex];
				else
					return ushort.MaxValue;
			}
		}
		#endregion

		#region Uplink parameters
		/// <summary>
		/// Paired by position with DownlinkChannels. UpdateArraySizes resizes this array to the
		/// downlink count, and ValidateArraySizes rejects any other length, so the single
		/// ChannelIndex selects both channels of a pair.
		/// </summary>
		[TestParameter("UPLINK_CHANNEL", Units = "ARFCN",
			Description = "Array of uplink channels to perform testing on.  Each channel is tested at the same specified " +
			"downlink levels and measurements.",
			ValidRangeList = ">0",
			RequiredInDataContainer = true)]
		public ushort[] UplinkChannels { get; set; }

		/// <summary>
		/// Uplink channel currently being tested.
		/// </summary>
		public ushort UplinkChannel
		{
			// Same bounds rule as DownlinkChannel: an out-of-range ChannelIndex yields 65535
			// rather than an exception.
			get
			{
				if (ChannelIndex < UplinkChannels.Length)
					return UplinkChannels[ChannelIndex];
				else
					return ushort.MaxValue;
			}
		}

		/// <summary>
		/// Uplink frequency currently being tested.
		/// </summary>
		public double UplinkFrequency
		{
			// Converts the current uplink channel to a frequency, using the TD-SCDMA signal type
			// text, the Band text and the uplink direction. When ChannelIndex is past the end, the
			// 65535 sentinel from UplinkChannel goes into the conversion unchanged.
			get
			{
				// The conversion's error text lands only in this local. Callers get the returned
				// number alone.
				string errorMessage = null;
				return Conversion.ChannelToFrequency(SignalType.TD_SCDMA.ToString(), Band.ToString(), UplinkChannel,
					RfDirection.Uplink, out errorMessage);
			}
		}

		[TestParameter("POWER_CONTROL_STEP_SIZE",
			Description = "Power control step size for the uplink.",
			RequiredInDataContainer = true)]
		public TdscdmaPowerControlStepSize PowerControlStepSize { get; set; }

		/// <summary>
		/// The default is written as the text of a TdscdmaChannelType member name, not as a numeric
		/// value.
		/// </summary>
		[TestParameter("DPCH_TYPE", DefaultValue = "_12p2kbpsSingleCodedCh",
			Description = "DPCH type.",
			RequiredInDataContainer = false)]
		public TdscdmaChannelType DpchType { get; set; }

		/// <summary>
		/// The declared ranges here (2 to 6), for the uplink slot (1 to 5) and for the switch point
		/// (1 to 6) are attribute metadata only. No code in this class compares the timeslot values
		/// against them.
		/// </summary>
		[TestParameter("DOWNLINK_TIMESLOT", Units = "Slot#",
			Description = "Downlink timeslot assigned for this DUT for measuring receiver parameterics.",
			ValidRangeList = "2 to 6",
			RequiredInDataContainer = true)]
		public TdscdmaTimeslot DownlinkTimeslot { get; set; }

		[TestParameter("UPLINK_TIMESLOT", Units = "Slot#",
			Description = "Uplink timeslot to measure.",
			ValidRangeList = "1 to 5",
			RequiredInDataContainer = true)]
		public TdscdmaTimeslot UplinkTimeslot { get; set; }

		[TestParameter("DUPLEX_SWITCH_POINT_TIMESLOT", Units = "Slot#",
			Description = "This defines the timelsot where it switches from uplink to downlink within a subframe.",
			ValidRangeList = "1 to 6",
			RequiredInDataContainer = true)]
		public TdscdmaTimeslot DuplexSwitchPointTimeslot { get; set; }

		/// <summary>
		/// Enabled and disabled together with the Tx current measure process and spec. It is only
		/// enabled when MeasureTxCurrent is Yes; see DisableParametersNotBeingUsed.
		/// </summary>
		[TestParameter("TRIGGER_CURRENT", Units = "mA",
			DefaultValue = "200",
			Description = "Trigger current for Tx current measurements since pulse current measurements are executed.",
			RequiredInDataContainer = false)]
		public double TriggerCurrent { get; set; }

		/// <summary>
		/// Pulse current trigger level currently in use.
		/// </summary>
		public double ActivePulseCurrentTriggerLevel = double.NaN;

		/// <summary>
		/// Each uplink Yes/No switch is used in four places: UplinkMeasurementFlags,
		/// IsUplinkBeingMeasured, the spec sizing in UpdateArraySizes and ValidateArraySizes, and
		/// enabling in DisableParametersNotBeingUsed. A new switch needs an entry in each.
		/// </summary>
		[TestParameter("MEASURE_FREQ_ERROR",
			Description = "Measure uplink frequency error.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureFreqError { get; set; }

		[TestParameter("MEASURE_EVM",
			Description = "Measure uplink EVM.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureEvm { get; set; }

		[TestParameter("MEASURE_IQ_IMBALANCE",
			Description = "Measure uplink I/Q imbalance.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureIqImbalance { get; set; }

		[TestParameter("MEASURE_IQ_ORIGIN_OFFSET",
			Description = "Measure uplink I/Q origin offset.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureIqOriginOffset { get; set; }

		[TestParameter("MEASURE_PHASE_ERROR",
			Description = "Measure uplink phase error.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasurePhaseError { get; set; }

		[TestParameter("MEASURE_CODE_DOMAIN_POWER",
			Description = "Measure uplink code domain power.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureCodeDomainPower { get; set; }

		[TestParameter("MEASURE_ACLR",
			Description = "Measure uplink ACLR.",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureAclr { get; set; }
		#endregion

		#region Downlink parameters
		/// <summary>
		/// These two switches alone decide IsDownlinkBeingMeasured. They also select which terms
		/// enter DownlinkRxQualityMeasurementTimeout.
		/// </summary>
		[TestParameter("MEASURE_BER",
			Description = "Measure receiver bit error rate (BER).",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureBer { get; set; }

		[TestParameter("MEASURE_RSSI",
			Description = "Measure downlink receiver signal strength indicator (RSSI).",
			RequiredInDataContainer = true)]
		public YesNoParameter MeasureRssi { get; set; }
		#endregion

        #region Open/closed loop power control parameters
        /// <summary>
        /// Counts toward IsUplinkBeingMeasured but has no bit in UplinkMeasurementFlags. It also
        /// gates the seven CLPC spec arrays and the start, stop and segment parameters.
        /// </summary>
        [TestParameter("MEASURE_CLOSED_LOOP_POWER",
            Description = "Measure closed loop power.",
            RequiredInDataContainer = true)]
        public YesNoParameter MeasureClosedLoopPower { get; set; }

        /// <summary>
        /// Sets bit 256 in UplinkMeasurementFlags and gates the four power-vs-time spec arrays.
        /// </summary>
        [TestParameter("MEASURE_POWER_VS_TIME",
            Description = "Measure power vs time to analyze timemask.",
            RequiredInDataContainer = true)]
        public YesNoParameter MeasurePowerVsTime { get; set; }

        /// <summary>
        /// Start and stop both default to 0 dBm, so enabling closed loop power without editing them
        /// gives a sweep whose start equals its stop.
        /// </summary>
        [TestParameter("CLPC_START_POWER", Units = "dBm", DefaultValue = "0",
            Description = "Start power for closed loop power sweep.",
            RequiredInDataContainer = true)]
        public double ClpcStartPower { get; set; }

        [TestParameter("CLPC_STOP_POWER", Units = "dBm", DefaultValue = "0",
            Description = "Stop power for closed loop power sweep.",
            RequiredInDataContainer = true)]
        public double ClpcStopPower { get; set; }

        [TestParameter("CLPC_POWER_SEGMENT",
            Description = "Closed loop power segment to measure.",
            RequiredInDataContainer = true)]
        public TdscdmaClosedLoopPowerSegment ClpcPowerSegment { get; set; }
        #endregion

        #region Uplink power measure processes
		/// <summary>
		/// Measure-process settings, one object per measurement. Those for RSSI and Tx current also
		/// supply Timeout and MaxReadingsAllowed to the timeout getters near the end of the class.
		/// </summary>
		[TestParameter("TX_POWER", Units = "dBm",
			Description = "Uplink power measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcess { get; set; }

		[TestParameter("TX_CURRENT", Units = "mA",
			Description = "Uplink current measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters TxCurrentMeasureProcess { get; set; }

		[TestParameter("FREQ_ERR", Units = "Hz",
			Description = "Uplink frequency error measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters FreqErrorMeasureProcess { get; set; }

		[TestParameter("EVM", Units = "%",
			Description = "Uplink EVM measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters EvmMeasureProcess { get; set; }

		[TestParameter("IQ_IMBALANCE", Units = "dB",
			Description = "Uplink I/Q imbalance measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters IqImbalanceMeasureProcess { get; set; }

		[TestParameter("IQ_ORIGIN_OFFSET", Units = "dB",
			Description = "Uplink I/Q origin offset measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters IqOriginOffsetMeasureProcess { get; set; }

		[TestParameter("PHASE_ERROR", Units = "degrees",
			Description = "Uplink phase error measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters PhaseErrorMeasureProcess { get; set; }

		[TestParameter("CODE_DOMAIN_POWER", Units = "dB",
			Description = "Uplink code domain power measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters CodeDomainPowerMeasureProcess { get; set; }

		/// <summary>
		/// This name is used as it stands everywhere, including in DisableParametersNotBeingUsed,
		/// where it is toggled with the four ACLR spec arrays.
		/// </summary>
		[TestParameter("ACLR", Units = "dBc",
			Description = "Uplink ACLR measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters AlcrMeasureProcess { get; set; }
		#endregion

		#region Downlink power measure processes
		/// <summary>
		/// Its Timeout and MaxReadingsAllowed set the RSSI part of
		/// DownlinkRxQualityMeasurementTimeout.
		/// </summary>
		[TestParameter("RSSI", Units = "dBm",
			Description = "Downlink RSSI measure parameters.",
			RequiredInDataContainer = true)]
		public MeasureProcessing.MeasureProcessParameters RssiMeasureProcess { get; set; }
		#endregion

		#region Uplink parameters
        /// <summary>
        /// One entry per downlink power, not per uplink power. UpdateArraySizes resizes it to
        /// DownlinkPowersForMeasurements.Length, while ExpectedUplinkMobilePower reads it through
        /// UplinkPowerIndex.
        /// </summary>
        [TestParameter("EXPECTED_UPLINK_POWER", Units = "dBm",
            Description = "If UPLINK_POWER_CONTROL_STATE = Off, then this value is used to directly set in phone to go to this "
            + "power; otherwise, if UPLINK_POWER_CONTROL_STATE = On, then this is just used to set expected power in test "
            + "equipment.",
            RequiredInDataContainer = true)]
        public double[] ExpectedUplinkPowers { get; set; }

        /// <summary>
        /// Expected uplink power for the uplink power currently being tested.
        /// </summary>
        public double ExpectedUplinkMobilePower
        {
            // An index at or past the end returns double.MinValue rather than throwing. A caller
            // that sees that value has stepped beyond the configured powers.
            get
            {
                if (UplinkPowerIndex < ExpectedUplinkPowers.Length)
                    return ExpectedUplinkPowers[UplinkPowerIndex];
                else
                    return double.MinValue;
            }
        }

        [TestParameter("UPLINK_POWER_CONTROL_STATE",
			Description = "Set to On to enable uplink power control during the connection.  Set to Off to ignore "
			+ "uplink power control bits to be in open loop mode where phone is directly set to EXPECTED_UPLINK_POWER value.",
			RequiredInDataContainer = true)]
		public OnOffState UplinkPowerControlState { get; set; }

		[TestParameter("UPLINK_POWER_CONTROL",
			Description = "Power control bit pattern to control the uplink power.  This pattern is sent on the downlink.",
			RequiredInDataContainer = true)]
		public PowerControlBitsPattern UplinkPowerControl { get; set; }

		/// <summary>
		/// Spec arrays hold one TestSpec per (channel, downlink power) pair, addressed by
		/// LimitIndex, when their measurement is on, and one element when it is off. For example, 2
		/// channels × 3 powers gives 6 entries.
		/// </summary>
		[TestParameter("TX_POWER", Units = "dBm", 
			Description = "Uplink channel power spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] TxPowerSpec { get; set; }

		[TestParameter("TX_CURRENT", Units = "mA",
			Description = "Transmit current spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] TxCurrentSpec { get; set; }

		[TestParameter("FREQ_ERROR", Units = "Hz",
			Description = "Uplink frequency error spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] FreqErrorSpec { get; set; }

		/// <summary>
		/// Sized, validated and enabled in step with FreqErrorSpec; both follow MeasureFreqError.
		/// </summary>
		[TestParameter("FREQ_ERROR_PPM", Units = "ppm",
			Description = "Uplink frequency error spec in ppm.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] FreqErrorPpmSpec { get; set; }

		[TestParameter("EVM", Units = "%",
			Description = "Uplink EVM spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] EvmSpec { get; set; }

		[TestParameter("IQ_IMBALANCE", Units = "dB",
			Description = "Uplink I/Q imbalance spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] IqImbalanceSpec { get; set; }

		[TestParameter("IQ_ORIGIN_OFFSET", Units = "dB",
			Description = "Uplink I/Q origin offset spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] IqOriginOffsetSpec { get; set; }

		[TestParameter("PHASE_ERROR", Units = "degrees",
			Description = "Uplink phase error spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] PhaseErrorSpec { get; set; }

		[TestParameter("CODE_DOMAIN_POWER", Units = "dB",
			Description = "Uplink code domain power spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] CodeDomainPowerSpec { get; set; }

		/// <summary>
		/// All four ACLR offset specs share the MeasureAclr switch and are always resized,
		/// validated and toggled together.
		/// </summary>
		[TestParameter("ACLR_+1.6MHz", Units = "dBc",
			Description = "Uplink ALCR +1.6MHz spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] AclrPlus1p6MHzSpec { get; set; }

		[TestParameter("ACLR_+3.2MHz", Units = "dBc",
			Description = "Uplink ALCR +3.2MHz spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] AclrPlus3p2MHzSpec { get; set; }

		[TestParameter("ACLR_-1.6MHz", Units = "dBc",
			Description = "Uplink ALCR -1.6MHz spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] AclrMinus1p6MHzSpec { get; set; }

		[TestParameter("ACLR_-3.2MHz", Units = "dBc",
			Description = "Uplink ALCR -3.2MHz spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] AclrMinus3p2MHzSpec { get; set; }
		#endregion

		#region Downlink parameters
		[TestParameter("RSSI", Units = "dBm",
			Description = "Downlink receiver signal strength indicator (RSSI) spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis, RequiredInDataContainer = true)]
		public TestSpec[] RssiSpec { get; set; }

		[TestParameter("BER", Units = "%",
			Description = "Downlink receiver BER spec.",
			SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = true)]
		public TestSpec[] BerSpec { get; set; }

		/// <summary>
		/// Also sets the BER part of the downlink timeout: the bit count is divided into 1728-bit
		/// units, rounded up.
		/// </summary>
		[TestParameter("BER_BITS_TO_MEASURE", Units = "Count",
			DefaultValue = "10000",
			Description = "Total bits to measure BER with if not using a confidence level.",
			RequiredInDataContainer = true)]
		public int BerBitsToMeasure { get; set; }

		[TestParameter("BER_95%_CONFIDENCE", DefaultValue = "On",
			Description = "Turn on/off BER 95% confidence level checking.  "
			+ "If off, will measure BER to over the number of bits specified by BER_BITS_TO_MEASURE.",
			RequiredInDataContainer = true)]
		public OnOffState Ber95PctConfidenceState { get; set; }
		#endregion

        /// <summary>
        /// Not required in the data container. These seven CLPC specs are resized and toggled by
        /// MeasureClosedLoopPower, but ValidateArraySizes does not check their lengths.
        /// </summary>
        [TestParameter("CLPC_WORST_ABS_10CON_SLOT_PWR", Units = "dBm",
            Description = "CLPC worst case absolute 10 consecutive slot power spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstAbs10ConSlotPwrSpec { get; set; }

        [TestParameter("CLPC_WORST_REL_10CON_SLOT_PWR", Units = "dB",
            Description = "CLPC worst case relative 10 consecutive slot power spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstRel10ConSlotPwrSpec { get; set; }

        [TestParameter("CLPC_WORST_REL_10CON_SLOT_NUM", Units = "Slot#",
            Description = "CLPC worst case relative 10 consecutive slot number spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstRel10ConSlotNumberSpec { get; set; }

        [TestParameter("CLPC_WORST_ABS_ADJ_SLOT_PWR", Units = "dBm",
            Description = "CLPC worst case absolute adjacent slot power spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstAbsAdjacentSlotPwrSpec { get; set; }

        [TestParameter("CLPC_WORST_REL_ADJ_SLOT_PWR", Units = "dB",
            Description = "CLPC worst case relative adjacent slot power spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstRelAdjacentSlotPwrSpec { get; set; }

        [TestParameter("CLPC_WORST_REL_ADJ_SLOT_NUM", Units = "Slot#",
            Description = "CLPC worst case relative adjacent slot number spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] WorstRelAdjacentSlotNumberSpec { get; set; }

        [TestParameter("CLPC_STOP_PWR", Units = "dBm",
            Description = "CLPC stop power spec.  Used to evaluate and log min/max power.",
            SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = false)]
        public TestSpec[] ClpcStopPowerSpec { get; set; }

        #region Power vs time specs
        /// <summary>
        /// Of the four power-vs-time specs, ValidateArraySizes checks only this status array's
        /// length. All four are resized and toggled by MeasurePowerVsTime.
        /// </summary>
        [TestParameter("POWER_VS_TIME_STATUS", Units = "P/F",
            Description = "Power vs time status spec.",
            SpecGroup = SpecGroup.RF_No_Stat_Analysis, RequiredInDataContainer = false)]
        public TestSpec[] PowerVsTimeStatusSpec { get; set; }

        [TestParameter("PVT_LEADING_TX_OFF_REGION_MAX_CHIP_PWR", Units = "dBm",
            Description = "Spec for power vs time max chip power (worst case) in leading transmit off region.",
            SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = false)]
        public TestSpec[] PowerVsTimeMaxChipPowerInLeadingTransmitOffRegionSpec { get; set; }

        [TestParameter("PVT_LEADING_RAMP_REGION_MAX_CHIP_PWR", Units = "dBm",
            Description = "Spec for power vs time max chip power (worst case) in leading ramp region.",
            SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = false)]
        public TestSpec[] PowerVsTimeMaxChipPowerInLeadingRampingRegionSpec { get; set; }

        [TestParameter("PVT_TRAILING_TX_OFF_REGION_MAX_CHIP_PWR", Units = "dBm",
            Description = "Spec for power vs time max chip power (worst case) in trailing transmit off region.",
            SpecGroup = SpecGroup.RF_Stat_Analysis_High, RequiredInDataContainer = false)]
        public TestSpec[] PowerVsTimeMaxChipPowerInTrailingTransmitOffRegionSpec { get; set; }
        #endregion

        /// <summary>
        /// Calculate the current limit index by looking at
        /// the channel and power level indexes.  This will
        /// be used to get the correct limit for the current test.
        /// </summary>
        public int LimitIndex
        {
            // Row-major index into the spec arrays, with channel as the row and downlink power as
            // the column. With 4 powers, ChannelIndex 1 and DownlinkPowerIndex 2 give 1 × 4 + 2 =
            // 6, and the last slot of 3 channels is 2 × 4 + 3 = 11, matching the 12 entries
            // UpdateArraySizes allots.
            get
            {
                return ChannelIndex * DownlinkPowersForMeasurements.Length + DownlinkPowerIndex;
            }
        }

		#region Measurement overrides
		public override int TotalChannels
		{
			// The test loop's channel count comes from the downlink list only. The uplink list
			// follows it because the two lengths are forced equal.
			get { return DownlinkChannels.Length; }
		}

		/// <summary>
		/// Bit flags of the enabled uplink measurements.
		/// </summary>
		public int UplinkMeasurementFlags
		{
			get
			{
				// Builds a bit mask from nine switches. Tx power, EVM and ACLR on with the rest
				// off gives 1 | 4 | 8 = 13.
				int flags = 0;
				if (MeasureTxPower == YesNoParameter.Yes)
					flags |= 1;
				if (MeasureFreqError == YesNoParameter.Yes)
					flags |= 2;
				if (MeasureEvm == YesNoParameter.Yes)
					flags |= 4;
				if (MeasureIqImbalance == YesNoParameter.Yes)
					flags |= 16;
				if (MeasureIqOriginOffset == YesNoParameter.Yes)
					flags |= 32;
				if (MeasurePhaseError == YesNoParameter.Yes)
					flags |= 64;
				if (MeasureCodeDomainPower == YesNoParameter.Yes)
					flags |= 128;
				if (MeasurePowerVsTime == YesNoParameter.Yes)
					flags |= 256;
				// ACLR owns bit 8 even though it is tested last. Bits 1 through 256 are each used
				// once, so the mask fits in nine bits.
				if (MeasureAclr == YesNoParameter.Yes)
					flags |= 8;
				return flags;
			}
		}

		public override bool IsUplinkBeingMeasured
		{
			get
			{
				// True when any of eleven uplink switches is Yes. This set is wider than the flag
				// mask: Tx current and closed loop power count here but have no bit there.
				if (MeasureTxPower == YesNoParameter.Yes || MeasureTxCurrent == YesNoParameter.Yes
					|| MeasureFreqError == YesNoParameter.Yes || MeasureEvm == YesNoParameter.Yes
					|| MeasureAclr == YesNoParameter.Yes || MeasureClosedLoopPower == YesNoParameter.Yes
					|| MeasureIqImbalance == YesNoParameter.Yes || MeasureIqOriginOffset == YesNoParameter.Yes
					|| MeasurePhaseError == YesNoParameter.Yes || MeasureCodeDomainPower == YesNoParameter.Yes
					|| MeasurePowerVsTime == YesNoParameter.Yes)
					return true;
				else
					return false;
			}
		}

		public override bool IsDownlinkBeingMeasured
		{
			get
			{
				// Only BER and RSSI make the downlink count as measured.
				if (MeasureBer == YesNoParameter.Yes || MeasureRssi == YesNoParameter.Yes)
					return true;
				else
					return false;
			}
		}
		#endregion

		#region UpdateArraySizes overrides (to resize test spec arrays)
		/// <summary>
		/// Update specification array sizes.
		/// </summary>
		public override void UpdateArraySizes()
		{
			// The base resize runs first because DownlinkPowersForMeasurements, used below, is its
			// concern and must already hold its final length.
			base.UpdateArraySizes();

			// Total spec sizes = #channels * #power levels to test
			int totalLimits = DownlinkChannels.Length * DownlinkPowersForMeasurements.Length;
			// Keeps the uplink list the same length as the downlink list, so the 1:1 pairing
			// checked in ValidateArraySizes holds after every resize.
			ModifyParameterArraySize("UplinkChannels", DownlinkChannels.Length);
            // Gives one expected uplink power per downlink power level.
            ModifyParameterArraySize("ExpectedUplinkPowers", DownlinkPowersForMeasurements.Length);

			// Uplink parameters
			if (MeasureTxPower == YesNoParameter.Yes)
				ModifyParameterArraySize("TxPowerSpec", totalLimits);
			else 
				ModifyParameterArraySize("TxPowerSpec", 1);

			// Every spec array follows the same rule: full size when its switch is Yes, one
			// element otherwise. The literal names passed here must match the property names
			// exactly.
			if (MeasureTxCurrent == YesNoParameter.Yes)
				ModifyParameterArraySize("TxCurrentSpec", totalLimits);
			else
				ModifyParameterArraySize("TxCurrentSpec", 1);

			// The Hz and ppm frequency error specs share one switch, so they change size together.
			if (MeasureFreqError == YesNoParameter.Yes)
			{
				ModifyParameterArraySize("FreqErrorSpec", totalLimits);
				ModifyParameterArraySize("FreqErrorPpmSpec", totalLimits);
			}
			else
			{
				ModifyParameterArraySize("FreqErrorSpec", 1);
				ModifyParameterArraySize("FreqErrorPpmSpec", 1);
			}

			if (MeasureEvm == YesNoParameter.Yes)
				ModifyParameterArraySize("EvmSpec", totalLimits);
			else
				ModifyParameterArraySize("EvmSpec", 1);

			if (MeasureIqOriginOffset == YesNoParameter.Yes)
				ModifyParameterArraySize("IqOriginOffsetSpec", totalLimits);
			else
				ModifyParameterArraySize("IqOriginOffsetSpec", 1);

			if (MeasureIqImbalance == YesNoParameter.Yes)
				ModifyParameterArraySize("IqImbalanceSpec", totalLimits);
			else
				ModifyParameterArraySize("IqImbalanceSpec", 1);

			if (MeasurePhaseError == YesNoParameter.Yes)
				ModifyParameterArraySize("PhaseErrorSpec", totalLimits);
			else
				ModifyParameterArraySize("PhaseErrorSpec", 1);

			if (MeasureCodeDomainPower == YesNoParameter.Yes)
				ModifyParameterArraySize("CodeDomainPowerSpec", totalLimits);
			else
				ModifyParameterArraySize("CodeDomainPowerSpec", 1);

			// All four ACLR offsets are resized as one group under MeasureAclr.
			if (MeasureAclr == YesNoParameter.Yes)
			{
				ModifyParameterArraySize("AclrPlus1p6MHzSpec", totalLimits);
				ModifyParameterArraySize("AclrPlus3p2MHzSpec", totalLimits);
				ModifyParameterArraySize("AclrMinus1p6MHzSpec", totalLimits);
				ModifyParameterArraySize("AclrMinus3p2MHzSpec", totalLimits);
			}
			else
			{
				ModifyParameterArraySize("AclrPlus1p6MHzSpec", 1);
				ModifyParameterArraySize("AclrPlus3p2MHzSpec", 1);
				ModifyParameterArraySize("AclrMinus1p6MHzSpec", 1);
				ModifyParameterArraySize("AclrMinus3p2MHzSpec", 1);
			}

			// Downlink parameters
			if (MeasureRssi == YesNoParameter.Yes)
				ModifyParameterArraySize("RssiSpec", totalLimits);
			else
				ModifyParameterArraySize("RssiSpec", 1);

			if (MeasureBer == YesNoParameter.Yes)
				ModifyParameterArraySize("BerSpec", totalLimits);
			else
				ModifyParameterArraySize("BerSpec", 1);

            // The power-vs-time arrays other than the status spec are named through
            // Parameters.GetPropertyName with a lambda, not through string literals.
            if (MeasurePowerVsTime == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("PowerVsTimeStatusSpec", totalLimits);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingTransmitOffRegionSpec), totalLimits);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingRampingRegionSpec), totalLimits);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInTrailingTransmitOffRegionSpec), totalLimits);
            }
            else
            {
                ModifyParameterArraySize("PowerVsTimeStatusSpec", 1);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingTransmitOffRegionSpec), 1);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingRampingRegionSpec), 1);
                ModifyParameterArraySize(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInTrailingTransmitOffRegionSpec), 1);
            }

            // All seven CLPC spec arrays share the closed loop power switch.
            if (MeasureClosedLoopPower == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("WorstAbs10ConSlotPwrSpec", totalLimits);
                ModifyParameterArraySize("WorstRel10ConSlotPwrSpec", totalLimits);
                ModifyParameterArraySize("WorstRel10ConSlotNumberSpec", totalLimits);
                ModifyParameterArraySize("WorstAbsAdjacentSlotPwrSpec", totalLimits);
                ModifyParameterArraySize("WorstRelAdjacentSlotPwrSpec", totalLimits);
                ModifyParameterArraySize("WorstRelAdjacentSlotNumberSpec", totalLimits);
                ModifyParameterArraySize("ClpcStopPowerSpec", totalLimits);
            }
            else
            {
                ModifyParameterArraySize("WorstAbs10ConSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRel10ConSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRel10ConSlotNumberSpec", 1);
                ModifyParameterArraySize("WorstAbsAdjacentSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelAdjacentSlotPwrSpec", 1);
                ModifyParameterArraySize("WorstRelAdjacentSlotNumberSpec", 1);
                ModifyParameterArraySize("ClpcStopPowerSpec", 1);
            }
        }

		/// <summary>
		/// Validate all of the parameter array sizes are correct which
		/// allows them to be accessed using the ChannelIndex and
		/// DownlinkPowerIndex indexes.
		/// </summary>
		public override bool ValidateArraySizes(out string errorMessage)
		{
			// Starts from the base result and message. Later checks can only clear valid; they
			// never set it back to true.
			bool valid = base.ValidateArraySizes(out errorMessage);

			// Total spec sizes = #channels * #power levels to test
			int totalLimits = DownlinkChannels.Length * DownlinkPowersForMeasurements.Length;

			// Uplink parameters
			if (TxPowerSpec.Length != totalLimits && MeasureTxPower == YesNoParameter.Yes)
				valid = false;
			// A length mismatch fails only when that measurement is on. A disabled spec may keep
			// any length, such as the single element UpdateArraySizes gives it.
			if (TxCurrentSpec.Length != totalLimits && MeasureTxCurrent == YesNoParameter.Yes)
				valid = false;
			if (FreqErrorSpec.Length != totalLimits && MeasureFreqError == YesNoParameter.Yes)
				valid = false;
			if (FreqErrorPpmSpec.Length != totalLimits && MeasureFreqError == YesNoParameter.Yes)
				valid = false;
			if (EvmSpec.Length != totalLimits && MeasureEvm == YesNoParameter.Yes)
				valid = false;
			if (IqImbalanceSpec.Length != totalLimits && MeasureIqImbalance == YesNoParameter.Yes)
				valid = false;
			if (IqOriginOffsetSpec.Length != totalLimits && MeasureIqOriginOffset == YesNoParameter.Yes)
				valid = false;
			if (PhaseErrorSpec.Length != totalLimits && MeasurePhaseError == YesNoParameter.Yes)
				valid = false;
			if (CodeDomainPowerSpec.Length != totalLimits && MeasureCodeDomainPower == YesNoParameter.Yes)
				valid = false;
            if (PowerVsTimeStatusSpec.Length != totalLimits && MeasurePowerVsTime == YesNoParameter.Yes)
                valid = false;
			if (AclrPlus1p6MHzSpec.Length != totalLimits && MeasureAclr == YesNoParameter.Yes)
				valid = false;
			if (AclrPlus3p2MHzSpec.Length != totalLimits && MeasureAclr == YesNoParameter.Yes)
				valid = false;
			if (AclrMinus1p6MHzSpec.Length != totalLimits && MeasureAclr == YesNoParameter.Yes)
				valid = false;
			if (AclrMinus3p2MHzSpec.Length != totalLimits && MeasureAclr == YesNoParameter.Yes)
				valid = false;

			// Downlink parameters
			if (RssiSpec.Length != totalLimits && MeasureRssi == YesNoParameter.Yes)
				valid = false;
			if (BerSpec.Length != totalLimits && MeasureBer == YesNoParameter.Yes)
				valid = false;

			// The generic text is filled in only when the base left no message, so a more specific
			// base message is kept.
			if (!valid && string.IsNullOrEmpty(errorMessage))
				errorMessage = "One or more parameter array sizes are invalid.";

			// Since downlink and uplink channels are different,
			// we need to enforce a simple 1:1 pairing.  That way I dont have
			// to keep track of two separate indexes.
			if (UplinkChannels.Length != DownlinkChannels.Length)
			{
				// This check runs last and overwrites any earlier message, so a channel count
				// mismatch is the message reported even when spec sizes also failed.
				valid = false;
				errorMessage = "Total uplink channels does not match total downlink channels.";
			}

			// False if the base check, any enabled spec size or the channel pairing failed.
			return valid;
		}
		#endregion

		#region Dynamic User Configuration overrides
		protected override void DisableParametersNotBeingUsed()
		{
			// The base class toggles its own parameters first. Each block below then sets enable
			// state explicitly in both branches, so switching a measurement back to Yes restores
			// the parameters that No disabled.
			base.DisableParametersNotBeingUsed();

			if (MeasureAclr == YesNoParameter.No)
			{
				DisableParameter(Parameters.GetPropertyName(() => AlcrMeasureProcess));
				DisableParameter(Parameters.GetPropertyName(() => AclrMinus3p2MHzSpec));
				DisableParameter(Parameters.GetPropertyName(() => AclrMinus1p6MHzSpec));
				DisableParameter(Parameters.GetPropertyName(() => AclrPlus3p2MHzSpec));
				DisableParameter(Parameters.GetPropertyName(() => AclrPlus1p6MHzSpec));
			}
			else
			{
				EnableParameter(Parameters.GetPropertyName(() => AlcrMeasureProcess));
				EnableParameter(Parameters.GetPropertyName(() => AclrMinus3p2MHzSpec));
				EnableParameter(Parameters.GetPropertyName(() => AclrMinus1p6MHzSpec));
				EnableParameter(Parameters.GetPropertyName(() => AclrPlus3p2MHzSpec));
				EnableParameter(Parameters.GetPropertyName(() => AclrPlus1p6MHzSpec));
			}

			// Turning BER off also hides its confidence switch and bit count, because both only
			// shape the BER measurement.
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

			if (MeasureCodeDomainPower == YesNoParameter.No)
			{
				DisableParameter(Parameters.GetPropertyName(() => CodeDomainPowerMeasureProcess));
				DisableParameter(Parameters.GetPropertyName(() => CodeDomainPowerSpec));
			}
			else
			{
				EnableParameter(Parameters.GetPropertyName(() => CodeDomainPowerMeasureProcess));
				EnableParameter(Parameters.GetPropertyName(() => CodeDomainPowerSpec));
			}

            if (MeasurePowerVsTime == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => PowerVsTimeStatusSpec));
                DisableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingTransmitOffRegionSpec));
                DisableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingRampingRegionSpec));
                DisableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInTrailingTransmitOffRegionSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => PowerVsTimeStatusSpec));
                EnableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingTransmitOffRegionSpec));
                EnableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInLeadingRampingRegionSpec));
                EnableParameter(Parameters.GetPropertyName(() => PowerVsTimeMaxChipPowerInTrailingTransmitOffRegionSpec));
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

			// Tx current off hides the trigger current along with the current measure process and
			// spec.
			if (MeasureTxCurrent == YesNoParameter.No)
			{
                DisableParameter(Parameters.GetPropertyName(() => TriggerCurrent));
				DisableParameter(Parameters.GetPropertyName(() => TxCurrentMeasureProcess));
				DisableParameter(Parameters.GetPropertyName(() => TxCurrentSpec));
			}
			else
			{
                EnableParameter(Parameters.GetPropertyName(() => TriggerCurrent));
				EnableParameter(Parameters.GetPropertyName(() => TxCurrentMeasureProcess));
				EnableParameter(Parameters.GetPropertyName(() => TxCurrentSpec));
			}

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

            // Closed loop power controls ten parameters: the start power, stop power and segment,
            // plus all seven CLPC spec arrays.
            if (MeasureClosedLoopPower == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => ClpcStartPower));
                DisableParameter(Parameters.GetPropertyName(() => ClpcStopPower));
                DisableParameter(Parameters.GetPropertyName(() => ClpcPowerSegment));
                DisableParameter(Parameters.GetPropertyName(() => WorstAbs10ConSlotPwrSpec));
                DisableParameter(Parameters.GetPropertyName(() => WorstRel10ConSlotPwrSpec));
                DisableParameter(Parameters.GetPropertyName(() => WorstRel10ConSlotNumberSpec));
                DisableParameter(Parameters.GetPropertyName(() => WorstAbsAdjacentSlotPwrSpec));
                DisableParameter(Parameters.GetPropertyName(() => WorstRelAdjacentSlotPwrSpec));
                DisableParameter(Parameters.GetPropertyName(() => WorstRelAdjacentSlotNumberSpec));
                DisableParameter(Parameters.GetPropertyName(() => ClpcStopPowerSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => ClpcStartPower));
                EnableParameter(Parameters.GetPropertyName(() => ClpcStopPower));
                EnableParameter(Parameters.GetPropertyName(() => ClpcPowerSegment));
                EnableParameter(Parameters.GetPropertyName(() => WorstAbs10ConSlotPwrSpec));
                EnableParameter(Parameters.GetPropertyName(() => WorstRel10ConSlotPwrSpec));
                EnableParameter(Parameters.GetPropertyName(() => WorstRel10ConSlotNumberSpec));
                EnableParameter(Parameters.GetPropertyName(() => WorstAbsAdjacentSlotPwrSpec));
                EnableParameter(Parameters.GetPropertyName(() => WorstRelAdjacentSlotPwrSpec));
                EnableParameter(Parameters.GetPropertyName(() => WorstRelAdjacentSlotNumberSpec));
                EnableParameter(Parameters.GetPropertyName(() => ClpcStopPowerSpec));
            }
		}
		#endregion

		#region Method timeout overrides
		/// <summary>
		/// Get the RX BER and/or RSSI bit error rate measurement timeout 
		/// based on the enabled measurements and measurement process settings.
		/// </summary>
		public override int DownlinkRxQualityMeasurementTimeout
		{
			get
			{
				// RSSI starts at -1 and BER at 0, so a disabled measurement never wins the
				// Math.Max below.
				int rssiTimeout = -1;
				int berTimeout = 0;
				int defaultTimeout = 0;
				if (MeasureRssi == YesNoParameter.Yes)
				{
					if (RssiMeasureProcess.Timeout > 0)
					{
						// The process timeout is taken as seconds, converted to milliseconds, with
						// 5000 ms added; for example, a Timeout of 2.5 gives 7500.
						rssiTimeout = (int)(RssiMeasureProcess.Timeout * 1000) + 5000;
					}
					else if (RssiMeasureProcess.MaxReadingsAllowed > 0)
					{
						// Without a timeout, each allowed reading adds 100 ms on top of 5000; for
						// example, 20 readings give 7000.
						rssiTimeout = RssiMeasureProcess.MaxReadingsAllowed * 100 + 5000;
					}
					else
					{
						// With neither a timeout nor a reading limit set, RSSI gets a flat 30000
						// ms.
						rssiTimeout = 30000;
					}
				}
				if (MeasureBer == YesNoParameter.Yes)
				{
					// For example, 10000 bits: 10000 / 1728 ≈ 5.79, rounded up to 6, times 10 is
					// 60, plus 10000 gives 10060 ms.
					berTimeout = ((int)Math.Ceiling((BerBitsToMeasure / 1728.0)) * 10) + 10000;
					// The 60000 ms floor dominates unless the count exceeds 8,640,000 bits, where
					// the rounded-up quotient first goes past 5000.
					berTimeout = Math.Max(berTimeout, 60 * 1000);
				}

				// With both measurements on, the longer one wins. With only RSSI on, its value
				// stands against BER's 0.
				defaultTimeout = Math.Max(rssiTimeout, berTimeout);
				// Both off gives Math.Max(-1, 0) = 0, which is replaced by a 60000 ms default.
				if (defaultTimeout == 0)
					defaultTimeout = 60000;

				return defaultTimeout;
			}
		}

		/// <summary>
		/// Get the uplink transmit current measurement timeout.
		/// </summary>
		public override int UplinkTxCurrentMeasurementTimeout
		{
			get
			{
				int currentTimeout = -1;
				// Same derivation as the RSSI timeout, but it is not gated on MeasureTxCurrent,
				// and its last-resort value is 60000 rather than 30000.
				if (TxCurrentMeasureProcess.Timeout > 0)
				{
					currentTimeout = (int)(TxCurrentMeasureProcess.Timeout * 1000) + 5000;
				}
				else if (TxCurrentMeasureProcess.MaxReadingsAllowed > 0)
				{
					currentTimeout = TxCurrentMeasureProcess.MaxReadingsAllowed * 100 + 5000;
				}
				else
				{
					currentTimeout = 60000;
				}

				return currentTimeout;
			}
		}
		#endregion

		public override string RxSensitivityErrorRateMeasurementName
		{
			// Fixed name of the error-rate measurement used for receiver sensitivity in this
			// class.
			get { return "BER"; }
		}

		public override double RxErrorRateAtSensitivityThreshold
		{
			// Fixed threshold value returned for the sensitivity error rate; no parameter changes
			// it.
			get { return 0.1; }
		}
	}
}
