/*
 * Holds the settings of an LTE non-signaling test, each property tagged with a TestParameter
 * attribute that gives its name, units, default and valid range. Channel lists and per-power
 * uplink settings are read one entry at a time through getters that index with the inherited
 * ChannelIndex and UplinkPowerIndex, returning a marker value once the index runs past the end.
 * Spec arrays hold one limit per channel and downlink power pair. UpdateArraySizes resizes them to
 * that product, or to 1 when their measurement is off, and ValidateArraySizes checks the same
 * sizes, so the two must change together. DisableParametersNotBeingUsed enables or disables
 * dependent parameters from SIGNAL_TYPE, the MEASURE_ flags and the SCC band, while
 * UplinkMeasurementFlags and LimitIndex turn the same settings into a measurement bit mask and a
 * flat spec index.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using SignalType = ZendaZa.SignalType;
using System.Windows.Forms;

// Added by Systems to allow NUT program to run using compiled code


[assembly: CLSCompliant(false)]
namespace BriveDor
{
    #region LteNonsignalingParameters

    /// <summary>
    /// Non-signaling parameters for LTE.
    /// </summary>
    [Serializable]
    public class LteNonsignalingParameters : NonsignalingParameters
    {
        // Signal

        [TestParameter(Name = "SIGNAL_TYPE", Units = "", DefaultValue = "LTE_FDD", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Signal type LTE_FDD or LTE_TDD.")]
        public SignalType SignalType { get; set; }

        /// <summary>
        /// Any value other than NONE enables CaSccDownlinkChannel in DisableParametersNotBeingUsed,
        /// and NONE disables it, so the SCC channel is only editable once an SCC band is picked.
        /// </summary>
        [TestParameter(Name = "CARRIER_AGGREGATION_SCC_BAND", Units = "", DefaultValue = "NONE", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "LTE carrier aggregation (CA) secondary component carrier (SCC) band.  Set to NONE if no LTE CA SCC is present.")]
        public RfBand CaSccBand { get; set; }

        /// <summary>
        /// Not required in the data container and has no default; as a ushort it holds 0 to 65535,
        /// and it is enabled only while CaSccBand is not NONE.
        /// </summary>
        [TestParameter(Name = "CARRIER_AGGREGATION_SCC_DOWNLINK_CHANNEL", Units = "EARFCN", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "LTE carrier aggregation (CA) secondary component carrier (SCC) downlink channel.")]
        public ushort CaSccDownlinkChannel { get; set; }

        /// <summary>
        /// Master channel list: its length is TotalChannels, the channel factor in every spec array
        /// size, and the length UpdateArraySizes gives UplinkChannels. DownlinkChannel reads the
        /// entry at ChannelIndex.
        /// </summary>
        [TestParameter(Name = "DOWNLINK_CHANNEL", Units = "EARFCN", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested with the same specified array of downlink levels, modulations, bandwidths, etc. and active measurements.")]
        public ushort[] DownlinkChannels { get; set; }

        /// <summary>
        /// Paired entry by entry with DownlinkChannels: UpdateArraySizes resizes it to the downlink
        /// length, and ValidateArraySizes fails with its own message when the two differ.
        /// UplinkChannel reads the entry at ChannelIndex.
        /// </summary>
        [TestParameter(Name = "UPLINK_CHANNEL", Units = "EARFCN", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0", DependentParameters = "", Description = "Array of uplink channels to perform testing on.  Each channel is tested with the same specified array of downlink levels, modulations, bandwidths, etc. and active measurements.")]
        public ushort[] UplinkChannels { get; set; }

        /// <summary>
        /// Its length is the bound every per-power getter checks, including the bandwidth,
        /// modulation and resource block ones, so it must stay equal in length to those arrays;
        /// UpdateArraySizes sizes all five to DownlinkPowersForMeasurements.Length.
        /// </summary>
        [TestParameter(Name = "UPLINK_EXPECTED_POWER", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Array of expected uplink powers to configure for the DUT and the instrument to measure at.  Array is repeated for each channel.")]
        public double[] UplinkExpectedPowers { get; set; }

        /// <summary>
        /// Read through UplinkBandwidth at UplinkPowerIndex; one entry per downlink power for
        /// measurements, with the same entries reused for every channel.
        /// </summary>
        [TestParameter(Name = "UPLINK_BANDWIDTH", Units = "MHz", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Array of bandwidths to configure for the DUT and the instrument to measure at.  Array is repeated for each channel.")]
        public LteBandwidth[] UplinkBandwidths { get; set; }

        /// <summary>
        /// Read through UplinkModulation at UplinkPowerIndex, with the same per-power sizing as
        /// UplinkExpectedPowers.
        /// </summary>
        [TestParameter(Name = "UPLINK_MODULATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Array of modulations to configure for the DUT and the instrument to measure at.  Array is repeated for each channel.")]
        public LteModulation[] UplinkModulations { get; set; }

        /// <summary>
        /// Per-power count read by UplinkTotalActiveResourceBlocks; it is paired with the start
        /// index at the same UplinkPowerIndex, so entry k of both arrays describes one resource
        /// block allocation.
        /// </summary>
        [TestParameter(Name = "UPLINK_TOTAL_ACTIVE_RESOURCE_BLOCKS", Units = "Count", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Array of total number of active resource blocks in the uplink signal to configure for the DUT and the instrument to measure at.  Array is repeated for each channel.")]
        public int[] UplinkTotalActiveResourceBlocksArray { get; set; }

        /// <summary>
        /// The 0 to 100 range comes from the attribute, not from the getter;
        /// UplinkActiveResourceBlockStartIndex returns -1 only when the index runs past
        /// UplinkExpectedPowers.
        /// </summary>
        [TestParameter(Name = "UPLINK_ACTIVE_RESOURCE_BLOCK_START_INDEX", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "0 - 100", DependentParameters = "", Description = "Array of active resource block start indexes in the uplink signal to configure for the DUT and the instrument to measure at.  Array is repeated for each channel.")]
        public int[] UplinkActiveResourceBlockStartIndexes { get; set; }

        [TestParameter(Name = "TRANSMITTER_PATH", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "DUT transmitter path used for uplink measurements.")]
        public TransmitterPath TransmitterPath { get; set; }

        /// <summary>
        /// Default is 1000 blocks; it is enabled together with Bler95PctConfidenceState and
        /// BlerSpec only while MeasureBler is Yes.
        /// </summary>
        [TestParameter(Name = "BLER_BLOCKS_TO_MEASURE", Units = "Count", DefaultValue = "1000", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Total blocks to measure BLER with if not using a confidence level.")]
        public int BlerBlocksToMeasure { get; set; }

        /// <summary>
        /// Default is On. When it is Off, BlerBlocksToMeasure sets the block count, which is why
        /// both are enabled and disabled as a pair.
        /// </summary>
        [TestParameter(Name = "BLER_95%_CONFIDENCE", Units = "", DefaultValue = "On", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Turn on/off BLER 95% confidence level checking.  If off, will measure BLER to over the number of blocks specified by BLER_BLOCKS_TO_MEASURE.")]
        public OnOffState Bler95PctConfidenceState { get; set; }

        /// <summary>
        /// Required string with a fixed default; no logic in this class reads it or toggles its
        /// enabled state.
        /// </summary>
        [TestParameter(Name = "DOWNLINK_ARB_FILE", Units = "", DefaultValue = "LTE_downlink_BW10MHz_QC_BLER-SR15.36-RTS92-BFO0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Downlink ARB file for RF signal generator if not using real time generator.")]
        public string DownlinkARBFile { get; set; }

        /// <summary>
        /// Enabled only when MeasureTxCurrent is Yes and SIGNAL_TYPE is LTE_TDD; with LTE_FDD, or
        /// with current measurement off, it stays disabled even though it holds a default of 400
        /// mA.
        /// </summary>
        [TestParameter(Name = "TRIGGER_CURRENT", Units = "mA", DefaultValue = "400", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Trigger current for Tx current measurement when signal type is LTE-TDD because pulse current measurement is performed for TDD signal types.")]
        public double TriggerCurrent { get; set; }

        // Measure processing params

        [TestParameter(Name = "MEASURE_TX_CURRENT", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure transmit current.")]
        public YesNoParameter MeasureTxCurrent { get; set; }

        /// <summary>
        /// Yes adds the FREQ_ERR bit to UplinkMeasurementFlags, counts toward
        /// IsUplinkBeingMeasured, sizes FreqErrorSpec to the full limit count and enables
        /// FreqErrorMeasureProcess and FreqErrorSpec.
        /// </summary>
        [TestParameter(Name = "MEASURE_FREQ_ERROR", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure uplink frequency error.")]
        public YesNoParameter MeasureFreqError { get; set; }

        /// <summary>
        /// Yes sets the IQ_OFFSET bit and enables IqOriginOffsetMeasureProcess with its spec; No
        /// shrinks IqOriginOffsetSpec to a single entry.
        /// </summary>
        [TestParameter(Name = "MEASURE_IQ_ORIGIN_OFFSET", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure uplink I/Q origin offset.")]
        public YesNoParameter MeasureIqOriginOffset { get; set; }

        /// <summary>
        /// Maps to the MODULATION bit in UplinkMeasurementFlags; spectrum flatness has a separate
        /// flag and bit.
        /// </summary>
        [TestParameter(Name = "MEASURE_EVM", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure uplink EVM.")]
        public YesNoParameter MeasureEvm { get; set; }

        /// <summary>
        /// Has no MeasureProcessParameters of its own. Yes enables and sizes all eight EVM_SF spec
        /// arrays at once and sets the SPECTRAL_FLATNESS bit.
        /// </summary>
        [TestParameter(Name = "MEASURE_SPECTRUM_FLATNESS", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure uplink spectrum flatness.")]
        public YesNoParameter MeasureSpectrumFlatness { get; set; }

        /// <summary>
        /// Controls AlcrMeasureProcess and all six ACLR spec arrays as one group, plus the
        /// ADJACENT_CHANNEL_LEAKAGE_POWER bit.
        /// </summary>
        [TestParameter(Name = "MEASURE_ACLR", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure uplink ACLR.")]
        public YesNoParameter MeasureAclr { get; set; }

        // Downlink measure params

        [TestParameter(Name = "MEASURE_RSSI", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure downlink receiver signal strength indicator (RSSI).")]
        public YesNoParameter MeasureRssi { get; set; }

        /// <summary>
        /// A downlink measurement: it counts toward IsDownlinkBeingMeasured but adds no bit to
        /// UplinkMeasurementFlags.
        /// </summary>
        [TestParameter(Name = "MEASURE_BLER", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure receiver block error rate (BLER).")]
        public YesNoParameter MeasureBler { get; set; }

        /// <summary>
        /// Unlike RSSI and BLER it is not part of IsDownlinkBeingMeasured; it only sizes, validates
        /// and enables ThroughputSpec.
        /// </summary>
        [TestParameter(Name = "MEASURE_THROUGHPUT", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Measure downlink throughput.")]
        public YesNoParameter MeasureThroughput { get; set; }

        // Uplink Measures

        [TestParameter(Name = "TX_POWER", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink power measure parameters.")]
        public MeasureProcessParameters TxPowerMeasureProcess { get; set; }

        /// <summary>
        /// Shares the Name TX_CURRENT with TxCurrentSpec; the spec property carries a SpecGroup and
        /// this one does not. Enabled only while MeasureTxCurrent is Yes.
        /// </summary>
        [TestParameter(Name = "TX_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink current measure parameters.")]
        public MeasureProcessParameters TxCurrentMeasureProcess { get; set; }

        /// <summary>
        /// Named FREQ_ERR, while the matching spec uses FREQ_ERROR; MeasureFreqError toggles both.
        /// </summary>
        [TestParameter(Name = "FREQ_ERR", Units = "ppm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink frequency error measure parameters.")]
        public MeasureProcessParameters FreqErrorMeasureProcess { get; set; }

        /// <summary>
        /// Toggled together with IqOriginOffsetSpec by MeasureIqOriginOffset.
        /// </summary>
        [TestParameter(Name = "IQ_ORIGIN_OFFSET", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink I/Q origin offset measure parameters.")]
        public MeasureProcessParameters IqOriginOffsetMeasureProcess { get; set; }

        /// <summary>
        /// Toggled with EvmSpec by MeasureEvm; the spectrum flatness specs follow
        /// MeasureSpectrumFlatness instead.
        /// </summary>
        [TestParameter(Name = "EVM", Units = "%", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink EVM measure parameters.")]
        public MeasureProcessParameters EvmMeasureProcess { get; set; }

        /// <summary>
        /// Enabled and disabled together with the six ACLR spec arrays by MeasureAclr.
        /// </summary>
        [TestParameter(Name = "ACLR", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ACLR measure parameters.")]
        public MeasureProcessParameters AlcrMeasureProcess { get; set; }

        // Downlink measures

        [TestParameter(Name = "RSSI", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Downlink RSSI measure parameters.")]
        public MeasureProcessParameters RssiMeasureProcess { get; set; }

        // Specs

        [TestParameter(Name = "TX_POWER", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink channel power spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] TxPowerSpec { get; set; }

        /// <summary>
        /// Holds DownlinkChannels.Length × DownlinkPowersForMeasurements.Length limits while
        /// MeasureTxCurrent is Yes, which is exactly the range LimitIndex covers, and one entry
        /// otherwise.
        /// </summary>
        [TestParameter(Name = "TX_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Transmit current spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] TxCurrentSpec { get; set; }

        /// <summary>
        /// Held to the same limit count as the other specs; ValidateArraySizes checks its length
        /// only while MeasureFreqError is Yes.
        /// </summary>
        [TestParameter(Name = "FREQ_ERROR", Units = "ppm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink frequency error spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] FreqErrorSpec { get; set; }

        /// <summary>
        /// One limit per channel and downlink power pair while MeasureIqOriginOffset is Yes, and a
        /// single entry when it is No.
        /// </summary>
        [TestParameter(Name = "IQ_ORIGIN_OFFSET", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink I/Q origin offset spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] IqOriginOffsetSpec { get; set; }

        /// <summary>
        /// One limit per channel and downlink power pair while MeasureEvm is Yes.
        /// </summary>
        [TestParameter(Name = "EVM", Units = "%", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink EVM spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmSpec { get; set; }

        /// <summary>
        /// First of eight EVM_SF specs that MeasureSpectrumFlatness sizes, validates and enables as
        /// one block; with 2 channels and 3 powers each holds 6 limits.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R1_RIPPLE", Units = "dBpp", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "EVM spectrum flatness range 1 subcarrier power ripple spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange1RippleSpec { get; set; }

        /// <summary>
        /// Same sizing and toggling as the range 1 ripple spec.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R2_RIPPLE", Units = "dBpp", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "EVM spectrum flatness range 2 subcarrier power ripple spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange2RippleSpec { get; set; }

        /// <summary>
        /// Part of the EVM_SF block; it shares the block's single enable flag and limit count.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R1MAX_R2MIN_DIFF", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "EVM spectrum flatness difference between range 1 max power and range 2 min power spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec { get; set; }

        /// <summary>
        /// Mirror of the range 1 max / range 2 min difference spec, with the same size rule.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R2MAX_R1MIN_DIFF", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "EVM spectrum flatness difference between range 2 max power and range 1 min power spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec { get; set; }

        /// <summary>
        /// Its units are a subcarrier index rather than a power, yet it is sized exactly like the
        /// ripple and difference specs.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R1MAX_SUBCARRIER", Units = "Subcarrier Index", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "EVM spectrum flatness range 1 max power subcarrier index spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec { get; set; }

        /// <summary>
        /// Subcarrier index spec sized and toggled with the rest of the EVM_SF block.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R1MIN_SUBCARRIER", Units = "Subcarrier Index", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "EVM spectrum flatness range 1 min power subcarrier index spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec { get; set; }

        /// <summary>
        /// Subcarrier index spec for range 2 maximum power, in the same EVM_SF block.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R2MAX_SUBCARRIER", Units = "Subcarrier Index", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "EVM spectrum flatness range 2 max power subcarrier index spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec { get; set; }

        /// <summary>
        /// Last of the eight EVM_SF specs, included in every block-wide resize, check and toggle.
        /// </summary>
        [TestParameter(Name = "EVM_SF_R2MIN_SUBCARRIER", Units = "Subcarrier Index", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "EVM spectrum flatness range 2 min power subcarrier index spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec { get; set; }


        /// <summary>
        /// First of six ACLR specs (UTRA 1 and 2 on each side, EUTRA 1 on each side), all sharing
        /// the MeasureAclr sizing.
        /// </summary>
        [TestParameter(Name = "ACLR_UPPER_UTRA_1", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR upper UTRA 1 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrUpperUtra1Spec { get; set; }

        /// <summary>
        /// Same size rule as the other ACLR specs: full limit count while MeasureAclr is Yes,
        /// otherwise one entry.
        /// </summary>
        [TestParameter(Name = "ACLR_UPPER_UTRA_2", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR upper UTRA 2 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrUpperUtra2Spec { get; set; }

        /// <summary>
        /// Lower-side counterpart of AclrUpperUtra1Spec, with the same size rule.
        /// </summary>
        [TestParameter(Name = "ACLR_LOWER_UTRA_1", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR lower UTRA 1 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrLowerUtra1Spec { get; set; }

        [TestParameter(Name = "ACLR_LOWER_UTRA_2", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR lower UTRA 2 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrLowerUtra2Spec { get; set; }

        /// <summary>
        /// Only one EUTRA offset per side is specified, unlike the two UTRA offsets.
        /// </summary>
        [TestParameter(Name = "ACLR_UPPER_EUTRA_1", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR upper EUTRA 1 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrUpperEutra1Spec { get; set; }

        [TestParameter(Name = "ACLR_LOWER_EUTRA_1", Units = "dBc", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Uplink ALCR lower EUTRA 1 spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] AclrLowerEutra1Spec { get; set; }

        /// <summary>
        /// Sized by MeasureRssi and toggled with RssiMeasureProcess.
        /// </summary>
        [TestParameter(Name = "RSSI", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Downlink receiver signal strength indicator (RSSI) spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] RssiSpec { get; set; }

        /// <summary>
        /// Sized by MeasureBler; the BLER block count and confidence parameters are toggled with
        /// it.
        /// </summary>
        [TestParameter(Name = "BLER", Units = "%", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Downlink receiver BLER spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] BlerSpec { get; set; }

        /// <summary>
        /// Only this spec depends on MeasureThroughput; there is no throughput measure-process
        /// parameter.
        /// </summary>
        [TestParameter(Name = "THROUGHPUT", Units = "bps", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Downlink receiver throughput spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec [] ThroughputSpec { get; set; }

        /// <summary>
        /// Default is AllUp; the overrides in this class never enable or disable it, whatever
        /// UplinkPowerControlState holds.
        /// </summary>
        [TestParameter(Name = "UPLINK_POWER_CONTROL", Units = "", DefaultValue = "AllUp", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power control bit pattern to control the uplink power.  This pattern is sent on the downlink.")]
        public PowerControlBitsPattern UplinkPowerControl { get; set; }

        [TestParameter(Name = "UPLINK_POWER_CONTROL_STATE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Set to On to enable uplink power control during the connection.  Set to Off to ignore uplink power control bits to be in open loop mode.")]
        public OnOffState UplinkPowerControlState { get; set; }

        /// <summary>
        /// Besides its DependentParameters entry, DisableParametersNotBeingUsed disables it for
        /// LTE_FDD and enables it for LTE_TDD.
        /// </summary>
        [TestParameter(Name = "UPLINK_DOWNLINK_CONFIG", Units = "", DefaultValue = "Config1", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "SIGNAL_TYPE=LTE_TDD", Description = "LTE TDD uplink/downlink configuration number that indicate what sub-frames are used for uplink or downlink.")]
        public LteTddUplinkDownlinkConfiguration UplinkDownlinkConfiguration { get; set; }

        /// <summary>
        /// Paired with UplinkDownlinkConfiguration, and both follow SIGNAL_TYPE in the same way.
        /// </summary>
        [TestParameter(Name = "SPECIAL_SUBFRAME_CONFIG", Units = "", DefaultValue = "Config4", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "SIGNAL_TYPE=LTE_TDD", Description = "LTE TDD special subframe configuration number which describe the lengths of DwPTS/GP/UpPTS.")]
        public LteTddSpecialSubframeConfiguration SpecialSubframeConfiguration { get; set; }

        /// <summary>
        /// Default is 0 and it is not required in the data container.
        /// </summary>
        [TestParameter(Name = "CELL_ID", Units = "", DefaultValue = "0", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", 
            Description = "LTE cell ID.  Usually needed for test set to make modulation measurements.")]
        public int CellId { get; set; }

        /// <summary>
        /// Stored as sbyte, so only -128 to 127 fit; the default is 30.
        /// </summary>
        [TestParameter(Name = "Pe_MAX", Units = "", DefaultValue = "30", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Pe_max is the Pmax transmitted by the base station (eNodeB) to the DUT that indicates the max power limit in dBm.  " +
                        "This value is compared to the DUT Pmax value (Pc_max) and the minimum value is used as the final limiting max power value.  " +
                        "If the product supports setting Pe_max, then this value will be sent the DUT to simulate Pe_max being sent by the eNodeB.  " +
                        "Or this could be used to select the proper ARB to use with Pe_max in the ARB if the DUT does not support setting Pe_max for simulation testing.")]
        public sbyte PeMax { get; set; }

        /// <summary>
        /// The attribute limits it to &gt;= 0; the default of 0 adds no wait.
        /// </summary>
        [TestParameter(Name = "ADDITIONAL_WAIT_TIME_SECONDS", Units = "Seconds", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = ">=0", DependentParameters = "", Description = "Command timeout.")]
        public double AdditionalWaitTimeSec { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LteNonsignalingParameters() : base() { }

        /// <summary>
        /// Deserialization contructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public LteNonsignalingParameters(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #region Conversion

        /// <summary>
        /// Gets the downlink channel for the current index.  Returns ushort.MaxValue if no such index exists.
        /// </summary>
        public ushort DownlinkChannel
        {
            get
            {
                // ChannelIndex comes from the base class. Past the end the getter returns
                // ushort.MaxValue (65535) instead of throwing, so callers must treat 65535 as no
                // channel; with DownlinkChannels {100, 200} and ChannelIndex 2 the result is
                // 65535.
                if (ChannelIndex < DownlinkChannels.Length)
                    return DownlinkChannels[ChannelIndex];
                else
                    return ushort.MaxValue;
            }
        }

        /// <summary>
        /// Gets the uplink channel for the current index.  Returns ushort.MaxValue if no such index exists.
        /// </summary>
        public ushort UplinkChannel
        {
            get
            {
                // Same bound rule as DownlinkChannel, but against UplinkChannels, which
                // UpdateArraySizes keeps at the length of DownlinkChannels.
                if (ChannelIndex < UplinkChannels.Length)
                    return UplinkChannels[ChannelIndex];
                else
                    return ushort.MaxValue;
            }
        }

        /// <summary>
        /// Gets the total number of channels.  This is the total number of uplink channels or downlink channels (must be the same).
        /// </summary>
        public override int TotalChannels
        {
            // Only the downlink list is counted; the uplink list must have the same length, which
            // ValidateArraySizes enforces.
            get { return DownlinkChannels.Length; }
        }

        /// <summary>
        /// Gets uplink expected power for the current index.  Returns double.MinValue if no such index exists.
        /// </summary>
        public double UplinkExpectedPower
        {
            get
            {
                // UplinkPowerIndex walks the per-power arrays; past the end, double.MinValue marks
                // the absence of an entry.
                if (UplinkPowerIndex < UplinkExpectedPowers.Length)
                    return UplinkExpectedPowers[UplinkPowerIndex];
                else
                    return double.MinValue;
            }
        }

        /// <summary>
        /// Gets uplink bandwidth for the current index.  Returns an invalid bandwidth (-1) if no such index exists.
        /// </summary>
        public LteBandwidth UplinkBandwidth
        {
            get
            {
                // The bound is UplinkExpectedPowers.Length, not UplinkBandwidths.Length, so this
                // relies on UpdateArraySizes and ValidateArraySizes keeping the two arrays the
                // same length; past the end a -1 enum value is returned.
                if (UplinkPowerIndex < UplinkExpectedPowers.Length)
                    return UplinkBandwidths[UplinkPowerIndex];
                else
                    return (LteBandwidth)(-1);
            }
        }

        /// <summary>
        /// Gets uplink modulation for the current index.  Returns an invalid modulation (-1) if no such index exists.
        /// </summary>
        public LteModulation UplinkModulation
        {
            get
            {
                // Bounded by UplinkExpectedPowers in the same way as the bandwidth getter; -1 cast
                // to LteModulation marks an absent entry.
                if (UplinkPowerIndex < UplinkExpectedPowers.Length)
                    return UplinkModulations[UplinkPowerIndex];
                else
                    return (LteModulation)(-1);
            }
        }

        /// <summary>
        /// Gets uplink total active resource blocks for the current index.  Returns -1 if no such index exists.
        /// </summary>
        public int UplinkTotalActiveResourceBlocks
        {
            get
            {
                // Returns -1 past the end; the bound is UplinkExpectedPowers.Length, so the
                // resource block array must match it in length.
                if (UplinkPowerIndex < UplinkExpectedPowers.Length)
                    return UplinkTotalActiveResourceBlocksArray[UplinkPowerIndex];
                else
                    return -1;
            }
        }

        /// <summary>
        /// Gets uplink active resource block start index for the current index.  Returns -1 if no such index exists.
        /// </summary>
        public int UplinkActiveResourceBlockStartIndex
        {
            get
            {
                // Same bound and -1 marker as the total count; the start index and total count are
                // read at the same UplinkPowerIndex.
                if (UplinkPowerIndex < UplinkExpectedPowers.Length)
                    return UplinkActiveResourceBlockStartIndexes[UplinkPowerIndex];
                else
                    return -1;
            }
        }

        /// <summary>
        /// Gets uplink measurement flags, which contains bits set for the active measurements.
        /// </summary>
        public int UplinkMeasurementFlags
        {
            get
            {
                // Starts at zero and ORs in one LteMeasurementControlFlags bit for each uplink
                // measurement set to Yes; with only MeasureFreqError and MeasureEvm on, the result
                // is FREQ_ERR | MODULATION. MeasureTxCurrent and the downlink measurements add no
                // bit.
                int flags = 0;

                // Add the active items
                if (MeasureTxPower == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.CHANNEL_POWER;

                if (MeasureFreqError == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.FREQ_ERR;

                if (MeasureIqOriginOffset == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.IQ_OFFSET;

                if (MeasureEvm == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.MODULATION;

                // Spectrum flatness gets its own bit apart from MODULATION, so it can be requested
                // while MeasureEvm is No.
                if (MeasureSpectrumFlatness == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.SPECTRAL_FLATNESS;

                if (MeasureAclr == YesNoParameter.Yes)
                    flags |= (int)LteMeasurementControlFlags.ADJACENT_CHANNEL_LEAKAGE_POWER;

                // Zero means none of the six uplink measurements above is set to Yes.
                return flags;
            }
        }

        /// <summary>
        /// Flag to indicate if uplink (LTE UE Tx) is being measured where High test limit settings may exist.
        /// </summary>
        public override bool IsUplinkBeingMeasured
        {
            // Covers the six flag-bit measurements plus MeasureTxCurrent, so a current-only test
            // still counts as uplink even though UplinkMeasurementFlags would be 0.
            get
            {
                // Must match the outputs in LteNonsignalingProcessor.FetchMeasurements() that have an OR clause for third arg (isHighLimitMeasurement flag)
                return ((MeasureTxPower == YesNoParameter.Yes ||
                        MeasureTxCurrent == YesNoParameter.Yes ||
                        MeasureFreqError == YesNoParameter.Yes ||
                        MeasureIqOriginOffset == YesNoParameter.Yes ||
                        MeasureEvm == YesNoParameter.Yes ||
                        MeasureSpectrumFlatness == YesNoParameter.Yes ||
                        MeasureAclr == YesNoParameter.Yes));
            }
        }

        /// <summary>
        /// Flag to indicate if downlink (LTE UE Rx) is being measured where High test limit settings may exist.
        /// </summary>
        public override bool IsDownlinkBeingMeasured
        {
            // Only RSSI and BLER count; MeasureThroughput set to Yes on its own leaves this false.
            get
            {
                // Must match the outputs in LteNonsignalingProcessor.FetchMeasurements() that have an OR clause for third arg (isHighLimitMeasurement flag)
                return ((MeasureRssi == YesNoParameter.Yes ||
                        MeasureBler == YesNoParameter.Yes));
            }
        }

        /// <summary>
        /// Gets limit index for current channel index.
        /// </summary>
        public int LimitIndex
        {
            get
            {
                // Writes a log entry on every read, naming the three values that form the result.
                Moto.Log.Critical(MethodBase.GetCurrentMethod().Name, $"ChannelIndex {ChannelIndex},DownlinkPowersForMeasurements.Length {DownlinkPowersForMeasurements.Length},DownlinkPowerIndex{DownlinkPowerIndex}");
                // Row-major flat index: the channel selects a block of
                // DownlinkPowersForMeasurements.Length limits and DownlinkPowerIndex picks within
                // it. With 3 powers, channel 2 and power 1 give 2*3+1 = 7. With both indexes in
                // range the largest value is channels × powers − 1, the last slot of a full-size
                // spec array.
                return (ChannelIndex * DownlinkPowersForMeasurements.Length) + DownlinkPowerIndex;
            }
        }

        /// <summary>
        /// Updates the array sizes for the given parameters based on the current values of total channels and downlink power for measurements array size.
        /// </summary>
        public override void UpdateArraySizes()
        {
            // Update the base array sizes first
            base.UpdateArraySizes();

            // Get the correct total arrary size for measurement specs
            int totalLimits = (DownlinkChannels.Length * DownlinkPowersForMeasurements.Length);

            // totalLimits is channel count × downlink power count, taken after the base resize,
            // e.g. 2 channels × 3 powers = 6. A spec whose measurement is Yes gets that size; with
            // the measurement off it is cut to 1, which ValidateArraySizes accepts because it
            // checks sizes only for enabled measurements.
            if (this.MeasureTxPower == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.TxPowerSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.TxPowerSpec), 1);

            // Tx current specs use the same totalLimits even though current has no bit in
            // UplinkMeasurementFlags.
            if (this.MeasureTxCurrent == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.TxCurrentSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.TxCurrentSpec), 1);

            if (this.MeasureFreqError == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.FreqErrorSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.FreqErrorSpec), 1);

            if (this.MeasureEvm == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmSpec), 1);

            if (this.MeasureIqOriginOffset == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.IqOriginOffsetSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.IqOriginOffsetSpec), 1);

            // All eight spectrum flatness specs change size together, so none is left at a
            // different length while the flag is on.
            if (this.MeasureSpectrumFlatness == YesNoParameter.Yes)
            {
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1RippleSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2RippleSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec), totalLimits);
            }
            else
            {
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1RippleSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2RippleSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec), 1);
            }

            // The six ACLR specs share one size under MeasureAclr.
            if (this.MeasureAclr == YesNoParameter.Yes)
            {
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperUtra1Spec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperUtra2Spec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerUtra1Spec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerUtra2Spec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperEutra1Spec), totalLimits);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerEutra1Spec), totalLimits);
            }
            else
            {
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperUtra1Spec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperUtra2Spec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerUtra1Spec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerUtra2Spec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrUpperEutra1Spec), 1);
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.AclrLowerEutra1Spec), 1);
            }

            // Downlink specs use the same channel × power product as the uplink specs.
            if (this.MeasureRssi == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.RssiSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.RssiSpec), 1);

            if (this.MeasureBler == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.BlerSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.BlerSpec), 1);

            // Throughput spec follows the same rule: full count when on, one entry when off.
            if (this.MeasureThroughput == YesNoParameter.Yes)
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.ThroughputSpec), totalLimits);
            else
                this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.ThroughputSpec), 1);

            // Parameters that define the uplink conditions
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkChannels), this.DownlinkChannels.Length);
            // Per-power uplink settings get one entry per downlink power for measurements, not one
            // per channel, so the same list repeats for every channel; UplinkChannels above
            // follows the downlink channel count instead.
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkActiveResourceBlockStartIndexes), this.DownlinkPowersForMeasurements.Length);
            // UplinkExpectedPowers is the bound the per-power getters check, so it is sized to the
            // same length as the four arrays around it.
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkExpectedPowers), this.DownlinkPowersForMeasurements.Length);
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkModulations), this.DownlinkPowersForMeasurements.Length);
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkBandwidths), this.DownlinkPowersForMeasurements.Length);
            this.ModifyParameterArraySize(Parameters.GetPropertyName(() => this.UplinkTotalActiveResourceBlocksArray), this.DownlinkPowersForMeasurements.Length);
        }

        /// <summary>
        /// Returns false when any array disagrees with the sizes UpdateArraySizes would set. It
        /// starts from the base result, so a failure in the base check also makes it false.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // errorMessage may already hold text from the base check; the spec checks below never
            // write it.
            bool result = base.ValidateArraySizes(out errorMessage);
            // Same product as in UpdateArraySizes; with 2 channels and 3 powers, a spec for an
            // enabled measurement must hold exactly 6 entries.
            int totalLimits = (DownlinkChannels.Length * DownlinkPowersForMeasurements.Length);

            // Each check fails only when its measurement is Yes, so a one-entry spec for a
            // disabled measurement passes.
            if( (TxPowerSpec.Length != totalLimits) && (this.MeasureTxPower == YesNoParameter.Yes))
                result = false;
            if( (TxCurrentSpec.Length != totalLimits) && (this.MeasureTxCurrent == YesNoParameter.Yes))
                result = false;
            if( (this.FreqErrorSpec.Length != totalLimits) && (this.MeasureFreqError == YesNoParameter.Yes))
                result = false;
            if( (this.EvmSpec.Length != totalLimits) && (this.MeasureEvm == YesNoParameter.Yes))
                result = false;
            if( (this.IqOriginOffsetSpec.Length != totalLimits) && (this.MeasureIqOriginOffset == YesNoParameter.Yes))
                result = false;

            // The eight flatness specs are checked one by one, each against the same
            // MeasureSpectrumFlatness flag.
            if ((EvmLteSpectrumFlatnessRange1RippleSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange2RippleSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;
            if ((EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.Length != totalLimits) && (MeasureSpectrumFlatness == YesNoParameter.Yes))
                result = false;

            // The six ACLR specs are checked one by one against MeasureAclr, matching the group
            // UpdateArraySizes resizes.
            if ((AclrUpperUtra1Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;
            if ((AclrUpperUtra2Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;
            if ((AclrLowerUtra1Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;
            if ((AclrLowerUtra2Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;
            if ((AclrUpperEutra1Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;
            if ((AclrLowerEutra1Spec.Length != totalLimits) && (MeasureAclr == YesNoParameter.Yes))
                result = false;

            if ((RssiSpec.Length != totalLimits) && (MeasureRssi == YesNoParameter.Yes))
                result = false;
            if ((BlerSpec.Length != totalLimits) && (MeasureBler == YesNoParameter.Yes))
                result = false;
            if ((ThroughputSpec.Length != totalLimits) && (MeasureThroughput == YesNoParameter.Yes))
                result = false;

            // The generic text only fills an empty message, so a message from the base check is
            // kept.
            if (!result && string.IsNullOrEmpty(errorMessage))
                errorMessage = "One or more parameter array sizes are invalid.";

            // From here each failing check overwrites errorMessage, so when several arrays differ
            // only the last one's text survives, while result stays false.
            if (this.UplinkChannels.Length != this.DownlinkChannels.Length)
            {
                result = false;
                errorMessage = "Total uplink channels does not match total downlink channels.";
            }
            // Each per-power array is compared to DownlinkPowersForMeasurements.Length, the length
            // UpdateArraySizes gives it.
            if (this.UplinkActiveResourceBlockStartIndexes.Length != this.DownlinkPowersForMeasurements.Length)
            {
                result = false;
                errorMessage = "Total UplinkActiveResourceBlockStartIndexes does not match total downlink power for measurements.";
            }
            // UplinkExpectedPowers bounds the per-power getters, so this check also guards the
            // reads of the other per-power arrays.
            if (this.UplinkExpectedPowers.Length != this.DownlinkPowersForMeasurements.Length)
            {
                result = false;
                errorMessage = "Total UplinkExpectedPowers does not match total downlink power for measurements.";
            }
            if (this.UplinkModulations.Length != this.DownlinkPowersForMeasurements.Length)
            {
                result = false;
                errorMessage = "Total UplinkModulations does not match total downlink power for measurements.";
            }
            if (this.UplinkBandwidths.Length != this.DownlinkPowersForMeasurements.Length)
            {
                result = false;
                errorMessage = "Total UplinkBandwidths does not match total downlink power for measurements.";
            }
            if (this.UplinkTotalActiveResourceBlocksArray.Length != this.DownlinkPowersForMeasurements.Length)
            {
                result = false;
                errorMessage = "Total UplinkTotalActiveResourceBlocks does not match total downlink power for measurements.";
            }

            // A true result leaves errorMessage as the base check left it.
            return result;
        }

        #endregion

        /// <summary>
        /// Runs the base enable/disable pass first, then toggles each dependent parameter from the
        /// current settings. The measurement branches set both directions, so calling this again
        /// after a setting changes brings the enabled states back in line.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            // Signal types other than LTE_FDD and LTE_TDD leave both TDD configuration parameters
            // as they were.
            if (this.SignalType == SignalType.LTE_FDD)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => UplinkDownlinkConfiguration));
                this.DisableParameter(Parameters.GetPropertyName(() => this.SpecialSubframeConfiguration));
            }
            else if (this.SignalType == SignalType.LTE_TDD)
            {
                this.EnableParameter(Parameters.GetPropertyName(() => UplinkDownlinkConfiguration));
                this.EnableParameter(Parameters.GetPropertyName(() => this.SpecialSubframeConfiguration));
            }

            // TriggerCurrent depends on two conditions: current measurement must be on and the
            // signal must be LTE_TDD.
            if (this.MeasureTxCurrent == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.TxCurrentMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.TxCurrentSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => this.TriggerCurrent));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.TxCurrentMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.TxCurrentSpec));
                // Only TDD enables the trigger current; LTE_FDD and any other signal type disable
                // it.
                if (this.SignalType == SignalType.LTE_TDD)
                {
                    this.EnableParameter(Parameters.GetPropertyName(() => this.TriggerCurrent));
                }
                else
                {
                    this.DisableParameter(Parameters.GetPropertyName(() => this.TriggerCurrent));
                }
            }

            // The Tx power process and spec follow MeasureTxPower together.
            if (this.MeasureTxPower == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.TxPowerMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.TxPowerSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.TxPowerMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.TxPowerSpec));
            }

            if (this.MeasureEvm == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.EvmMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.EvmSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.EvmMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.EvmSpec));
            }

            if (this.MeasureFreqError == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.FreqErrorMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.FreqErrorSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.FreqErrorMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.FreqErrorSpec));
            }

            if (this.MeasureIqOriginOffset == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.IqOriginOffsetMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.IqOriginOffsetSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.IqOriginOffsetMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.IqOriginOffsetSpec));
            }

            // Spectrum flatness has no measure-process parameter of its own, so only the eight
            // specs are toggled.
            if (this.MeasureSpectrumFlatness == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1RippleSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec));
                this.DisableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2RippleSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange1RippleSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec));
                this.EnableParameter(Parameters.GetPropertyName(() => EvmLteSpectrumFlatnessRange2RippleSpec));
            }

            // The ACLR process parameter is named AlcrMeasureProcess and is toggled along with the
            // six ACLR specs.
            if (this.MeasureAclr == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.AlcrMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrLowerEutra1Spec));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrLowerUtra1Spec));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrLowerUtra2Spec));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrUpperEutra1Spec));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrUpperUtra1Spec));
                this.DisableParameter(Parameters.GetPropertyName(() => AclrUpperUtra2Spec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.AlcrMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrLowerEutra1Spec));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrLowerUtra1Spec));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrLowerUtra2Spec));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrUpperEutra1Spec));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrUpperUtra1Spec));
                this.EnableParameter(Parameters.GetPropertyName(() => AclrUpperUtra2Spec));
            }

            if (this.MeasureRssi == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.RssiMeasureProcess));
                this.DisableParameter(Parameters.GetPropertyName(() => this.RssiSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.RssiMeasureProcess));
                this.EnableParameter(Parameters.GetPropertyName(() => this.RssiSpec));
            }

            // BLER toggles its block count and confidence settings as well as its spec, since they
            // are tied to BLER being measured.
            if (this.MeasureBler == YesNoParameter.No)
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.Bler95PctConfidenceState));
                this.DisableParameter(Parameters.GetPropertyName(() => this.BlerBlocksToMeasure));
                this.DisableParameter(Parameters.GetPropertyName(() => this.BlerSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.Bler95PctConfidenceState));
                this.EnableParameter(Parameters.GetPropertyName(() => this.BlerBlocksToMeasure));
                this.EnableParameter(Parameters.GetPropertyName(() => this.BlerSpec));
            }

            // Throughput toggles only its spec, because it has no process or count parameters.
            if (this.MeasureThroughput == YesNoParameter.No)
                this.DisableParameter(Parameters.GetPropertyName(() => this.ThroughputSpec)); 
            else
                this.EnableParameter(Parameters.GetPropertyName(() => this.ThroughputSpec)); 
            
            // Any band other than NONE makes the SCC downlink channel editable.
            if(this.CaSccBand == RfBand.NONE)
                this.DisableParameter(Parameters.GetPropertyName(() => this.CaSccDownlinkChannel));
            else
                this.EnableParameter(Parameters.GetPropertyName(() => this.CaSccDownlinkChannel)); 
         }
    }

#endregion
}
