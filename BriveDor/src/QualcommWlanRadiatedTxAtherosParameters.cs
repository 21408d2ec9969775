using System;
using System.Linq;

using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using Pritatro.DraleBex.Conversions;

using System.Runtime.Serialization;



namespace BriveDor
{
    /// <summary>
    /// Parameters for all WLAN equipment drivers.
    /// </summary>
    [Serializable()]
    public class QualcommWlanRadiatedTxAtherosParameters : RadiatedTxParameters
    {
        /// <summary>
        /// WLAN Channel.
        /// </summary>
        [TestParameter(Name = "CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "1-14", DependentParameters = "",
            Description = "WLAN Channel value range 1 to 14")]
        public int WlanChannel
        {
            // Reads and writes the Channel field of the base class, which the equipment calls use
            // under that name.
            get
            {
                return Channel;
            }
            set
            {
                Channel = value;
            }
        }


        /// <summary>
        /// WLAN Band.
        /// </summary> 
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "WLAN_80211_2_4G", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public RfBand WlanBand
        {
            // Uses the base Band field, so TxFrequency, Standard and the cal table lookup all
            // follow this value.
            get
            {
                return Band;
            }
            set
            {
                Band = value;
            }
        }

        /// <summary>
        /// Output power level for TX.
        /// </summary>
        [TestParameter(Name = "OUTPUT_POWER", Units = "dBm", DefaultValue = "15", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Indicate the Output Power for TX.")]
        public short OutputPower { get; set; }

        /// <summary>
        /// Data rate for WLAN transmitter.
        /// </summary>
        [TestParameter(Name = "WLAN_DATA_RATE", Units = "Mbps", DefaultValue = "_5p5Mbps_S", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN Tx data rate.")]
        public WlanDataRateType DataRate { get; set; }

        /// <summary>
        /// Tx mode; Tx Only, Tx Payload, etc.
        /// </summary>
        [TestParameter(Name = "TRANSMIT_MODE", Units = "", DefaultValue = "TX99", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Transmitter signal mode.")]
        public QualcommCommands.WlanTlvTxCommand.TxModeType TxMode { get; set; }

        /// <summary>
        /// WLAN mode: CCK, OFDM, etc.
        /// </summary>
        [TestParameter(Name = "WLAN_MODE", Units = "", DefaultValue = "CCK", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN Tx mode.")]
        public QualcommCommands.WlanTlv.WlanModeType WlanTxMode { get; set; }

        /// <summary>
        /// Which Tx path to use; primary, secondary, FEM, etc.
        /// </summary>
        [TestParameter(Name = "TX_PATH", Units = "", DefaultValue = "Primary", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN Tx path to measure on.")]
        public QualcommCommands.WlanTlvTxCommand.TxPathType Path { get; set; }

        /// <summary>
        /// Packet size, in bytes, for WLAN Tx measurements.
        /// </summary>
        [TestParameter(Name = "PACKET_SIZE", Units = "", DefaultValue = "1500", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Packet Size for TX")]
        public UInt16 PacketSize { get; set; }

        /// <summary>
        /// Spec for overall test status.
        /// Use this spec to determine if all measurements were successfully completed.
        /// This spec should have a condition so that the step result is set to fail if
        /// any measurement fails, even if other measurements pass.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }


        /// <summary>
        /// The Description says Yes, but the value is a bool and its default is "true".
        /// </summary>
        [TestParameter(Name = "USE_P2K_TEST_COMMAND_ROUTER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Set to Yes if using P2K test command router command (TCMD_ROUTE) to send the Qualcomm commands in order for AP to route it to specific test command engine.")]
        public bool UseP2kTestCommandRouter { get; set; }

        /// <summary>
        /// Option to measure the Tx frequency error.
        /// </summary>
        [TestParameter(Name = "MEASURE_FREQUENCY_ERROR", Units = "Yes/No", DefaultValue = "No", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, Description = "Specifies whether to measure Tx frequency error.")]
        public YesNoParameter MeasureFrequencyError { get; set; }

        /// <summary>
        /// Spec for frequency error.
        /// </summary>
        [TestParameter(Name = "FREQUENCY_ERROR", Units = "ppm", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Spec for the frequency error measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec FrequencyErrorSpec { get; set; }

        /// <summary>
        /// Measure process parameters for frequency error.
        /// </summary>
        [TestParameter(Name = "FREQ_ERROR", Units = "Hz", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Tx frequency error measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessFrequencyError { get; set; }

        /// <summary>
        /// Option to measure the Tx error vector magnitude (EVM).
        /// </summary>
        [TestParameter(Name = "MEASURE_EVM", Units = "Yes/No", DefaultValue = "No", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, Description = "Specifies whether to measure Tx error vector magnitude (EVM).")]
        public YesNoParameter MeasureEvm { get; set; }

        /// <summary>
        /// Spec for EVM.
        /// </summary>
        [TestParameter(Name = "EVM", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Spec for the EVM measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec EvmSpec { get; set; }


        /// <summary>
        /// Measure process parameters for Tx EVM.
        /// </summary>
        [TestParameter(Name = "EVM", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Tx EVM measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessEvm { get; set; }

        /// <summary>
        /// Option to measure the Tx I/Q origin offset.
        /// </summary>
        [TestParameter(Name = "MEASURE_IQ_ORIGIN_OFFSET", Units = "Yes/No", DefaultValue = "No", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, Description = "Specifies whether to measure Tx I/Q origin offset.")]
        public YesNoParameter MeasureIqOriginOffset { get; set; }

        /// <summary>
        /// Spec for I/Q origin offset.
        /// </summary>
        [TestParameter(Name = "IQ_ORIGIN_OFFSET", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Spec for the I/Q origin offset measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec IqOriginOffsetSpec { get; set; }


        /// <summary>
        /// Measure process parameters for Tx I/Q origin offset.
        /// </summary>
        [TestParameter(Name = "IQ_ORIGIN_OFFSET", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Tx I/Q origin offset measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessIqOriginOffset { get; set; }

        /// <summary>
        /// WLAN 802.11 standard being tested.  Calculated from the WLAN mode and the band.
        /// </summary>
        [TestParameter(Name = "WLAN_80211_STANDARD", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN 802.11 standard being tested.  This is based on data rate and WLAN mode.")]
        public WlanStandardType Standard
        {
            get
            {
                // The standard is worked out from the WLAN mode first and from the band only after
                // that.
                switch (WlanTxMode)
                {
                    case QualcommCommands.WlanTlv.WlanModeType.CCK:
                        return WlanStandardType.WLAN_80211_B;

                    case QualcommCommands.WlanTlv.WlanModeType.HT20:
                    case QualcommCommands.WlanTlv.WlanModeType.HT40:
                        return WlanStandardType.WLAN_80211_N;

                    case QualcommCommands.WlanTlv.WlanModeType.LEGACYOFDM:
                    default:
                        // Any mode whose enum name contains "VHT" counts as 802.11ac, so new VHT
                        // members are picked up without changes here.
                        if (WlanTxMode.ToString().Contains("VHT"))
                        {
                            return WlanStandardType.WLAN_80211_AC;
                        }

                        // Legacy OFDM and the other non-VHT modes not listed above fall back to the
                        // band: 4.9 GHz gives a/j, 2.4 GHz gives g, and anything else gives a.
                        if (Band == RfBand.WLAN_80211_4_9G)
                        {
                            return WlanStandardType.WLAN_80211_A;
                        }
                        else if (Band == RfBand.WLAN_80211_2_4G)
                        {
                            return WlanStandardType.WLAN_80211_G;
                        }

                        // Must be 5 GHz
                        return WlanStandardType.WLAN_80211_A;
                }
            }
            // The setter ignores any value; it is there so the value can take part in
            // serialization while the getter always recalculates it.
            set
            {
            }
        }

        /// <summary>
        /// The WLAN carrier center frequency in MHz calculated from channel number.
        /// </summary>
        [TestParameter(Name = "FREQUENCY", Units = "MHz", DefaultValue = "", SiteParameter = false, Configurable = false,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "WLAN Tx carrier center frequency in MHz which is calculated from the channel.")]
        public double TxFrequency
        {
            get
            {
                // Get the frequency from the channel
                string errorMessage = string.Empty;
                // Calculated on every read from the band and channel, so changing either one
                // changes the frequency. Any conversion error message is dropped.
                return Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(), Band.ToString(), Channel, RfDirection.Uplink, out errorMessage);
            }
            // Assigned values are ignored; the frequency always comes from the channel.
            set
            {
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public QualcommWlanRadiatedTxAtherosParameters()
            : base()
        {
            // Runs after the base constructor so that Signal ends up as WLAN, even if the base
            // sets it.
            CustomInitialize();
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        public QualcommWlanRadiatedTxAtherosParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // After deserialization, Signal is forced back to WLAN whatever value was stored.
            CustomInitialize();
        }


        /// <summary>
        /// Custom paramaters initialization; sets the signal type to WLAN.
        /// </summary>
        protected override void CustomInitialize()
        {
            // The WLAN signal type is fixed here rather than offered as a configurable parameter.
            Signal = SignalType.WLAN;
        }
        
        /// <summary>
        /// Update the size of all array based test parameters.
        /// Call this method any time you change the size of signals or sub tests.
        /// </summary>
        // Since there are no arrays in this class, we don't need to override this function
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Validates the array sizes of all arrays in this TestParameters object.
        /// </summary>
        /// <param name="errorMessage">An error message to be filled by this method in the event that the
        /// array size validation fails.</param>
        /// <returns>True if this TestParameter object's array sizes are all valid.  False
        /// if one or more array sizes are invalid.</returns>
        // Since there are no arrays in this class, we don't need to override this function
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }


        /// <summary>
        /// Auto builds the TestSpec measurement codes when the measurement code name is changed.
        /// </summary>
        // Since we only have a single set meas code spec at this time, we don't need to override this function
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }


        /// <summary>
        /// Auto builds the upper and lower limits for all TestSpecs.
        /// </summary>
        // Since we don't have any hard-coded limits with this set, we don't need to override this function
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// Disables parameters not needed at this time.
        /// </summary>
        // We don't have any statically disabled parameters with this set, so we don't need to override this function
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
            
        }

        /// <summary>
        /// Boolean that specifies whether signal quality is being measured (frequency, evm, etc.)
        /// </summary>
        public override bool IsSignalQualityBeingMeasured
        {
            get
            {
                // True if any one of the three optional measurements is turned on.
                return ((MeasureFrequencyError == YesNoParameter.Yes) ||
                        (MeasureEvm == YesNoParameter.Yes) ||
                        (MeasureIqOriginOffset == YesNoParameter.Yes));
            }
        }
    }
}
