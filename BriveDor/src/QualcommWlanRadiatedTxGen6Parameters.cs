/*
 * Holds the settings for a radiated WLAN Tx test and derives the 802.11 standard, the preamble and
 * the carrier frequency from them. The data rate picks the standard, the standard picks the
 * preamble, and band plus channel give the frequency. All three are computed on every read, and
 * their setters keep no value. DisableParametersNotBeingUsed enables or disables dependent
 * parameters from the modulation, power control and measure-selection values.
 */
using System;
using System.Linq;

using QualcommCommands;

using testcommandsharp;
using MeasLogging = MeasureProcessing.MeasLoggingHandler;

using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Serializable; the serialization constructor below hands its data to the base.
    /// </summary>
    [Serializable()]
    public class QualcommWlanRadiatedTxGen6Parameters : RadiatedTxParameters
    {
        #region Test Parameters

        /// <summary>
        /// Hides the base Band only to attach this parameter attribute; the value still lives in
        /// the base property.
        /// </summary>
        [TestParameter("BAND", "", "WLAN_80211_2_4G", false, true, true, "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public new RfBand Band
        {
            get { return base.Band; }
            set { base.Band = value; }
        }

        [TestParameter("TXRX_RF_CHAINS", "", "PHY_CHAIN_SEL_T0_ON", false, true, true, "WLAN Rx/Tx RF chains to use.")]
        public QualcommCommands.WlanEnableChains.PhyChainSelect TxRxRfChains { get; set; }

        /// <summary>
        /// Same pattern as Band: the base Channel holds the value, which TxFrequency reads.
        /// </summary>
        [TestParameter("CHANNEL", "", "", false, true, true, "WLAN channel to test on.")]
        public new int Channel
        {
            get { return base.Channel; }
            set { base.Channel = value; }
        }

        [TestParameter("CHANNEL_BONDING_STATE", "", "PHY_SINGLE_CHANNEL_CENTERED", false, true, true, "WLAN channel bonding state.")]
        public QualcommCommands.WlanSetChannel.PhyChanBondState ChannelBondingState { get; set; }

        [TestParameter("POWER_CONTROL_MODE", "", "ClosedLoop", false, true, true, "WLAN power control mode such as open loop or closed loop mode.")]
        public QualcommCommands.WlanPowerControlMode.PowerControlModeType PowerControlMode { get; set; }

        [TestParameter("DATA_RATE", "", "_80211n_MCS7_65Mbps", false, true, true, "WLAN data rate to test on.")]
        public QualcommCommands.WlanSetTxFrame.DataRateType DataRate { get; set; }

        /// <summary>
        /// Expected level in dBm, used both as the DUT setting and as the equipment's expected
        /// power.
        /// </summary>
        [TestParameter("EXPECTED_TX_POWER", "dBm", "15", false, true, true, "WLAN Tx expected power.  DUT will be set to this power level and test equipment expected power will be set to this value also.")]
        public double ExpectedTxPower { get; set; }

        /// <summary>
        /// Off makes the Tx a CW signal; DisableParametersNotBeingUsed then drops power control and
        /// data rate and enables the two gain counts.
        /// </summary>
        [TestParameter("WLAN_MODULATION", "", "On", false, true, false, "Set to On to generate a normal WLAN modulated Tx signal.  Set to Off to generate a CW signal (no WLAN modulation) for the WLAN Tx signal.  CW is used for test equipment that do not have wide enough bandwidth or when measuring frequency error where test equipment have no WLAN option license.")]
        public OnOff ModulationState { get; set; }

        /// <summary>
        /// Applies with open loop power or with CW; it is disabled when modulation is on and power
        /// control is ClosedLoop.
        /// </summary>
        [TestParameter("TX_DIGITAL_GAIN", "Counts", "15", false, true, true, "WLAN Tx digital gain when running in open loop power mode or with CW signal (no modulation).")]
        public ushort TxDigitalGain { get; set; }

        [TestParameter("TX_RF_GAIN", "Counts", "20", false, true, true, "WLAN Tx RF gain when running in open loop power mode or with CW signal (no modulation).")]
        public ushort TxRfGain { get; set; }

        [TestParameter("MEASURE_FREQUENCY_ERROR", "Yes/No", "No", false, true, false, "Specifies whether to measure Tx frequency error.")]
        public YesNoParameter MeasureFrequencyError { get; set; }

        /// <summary>
        /// Each signal-quality measurement has a spec and a measure-settings pair, enabled or
        /// disabled together by its Measure flag.
        /// </summary>
        [TestParameter("FREQUENCY_ERROR", "ppm", "", false, true, true, "", "", "Spec for the frequency error measurement", SpecGroup.RF_Stat_Analysis)]
        public TestSpec FrequencyErrorSpec { get; set; }

        [TestParameter("FREQ_ERROR", "Hz", "", false, true, true, "", "", "Tx frequency error measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessFrequencyError { get; set; }

        [TestParameter("MEASURE_EVM", "Yes/No", "No", false, true, false, "Specifies whether to measure Tx error vector magnitude (EVM).")]
        public YesNoParameter MeasureEvm { get; set; }

        [TestParameter("EVM", "dB", "", false, true, true, "", "", "Spec for the EVM measurement", SpecGroup.RF_Stat_Analysis)]
        public TestSpec EvmSpec { get; set; }

        [TestParameter("EVM", "dB", "", false, true, true, "", "", "Tx EVM measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessEvm { get; set; }

        [TestParameter("MEASURE_IQ_ORIGIN_OFFSET", "Yes/No", "No", false, true, false, "Specifies whether to measure Tx I/Q origin offset.")]
        public YesNoParameter MeasureIqOriginOffset { get; set; }

        [TestParameter("IQ_ORIGIN_OFFSET", "dB", "", false, true, true, "", "", "Spec for the I/Q origin offset measurement", SpecGroup.RF_Stat_Analysis)]
        public TestSpec IqOriginOffsetSpec { get; set; }

        [TestParameter("IQ_ORIGIN_OFFSET", "dB", "", false, true, true, "", "", "Tx I/Q origin offset measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessIqOriginOffset { get; set; }

        #endregion

        #region Internal Parameters

        /// <summary>
        /// Matches substrings of the DataRate enum name, checking b, then g, then n. For example,
        /// _80211n_MCS7_65Mbps contains _80211n_ and gives WLAN_80211_N. A name with none of
        /// _80211b_, _80211g_ or _80211n_ falls back to WLAN_80211_A, so renaming enum members
        /// changes the result.
        /// </summary>
        [TestParameter("WLAN_80211_STANDARD", "", "", false, false, true, "", "", "WLAN 802.11 standard being used.  This is based on the data rate set.")]
        public WlanStandardType Standard
        {
            get
            {
                string datarate = DataRate.ToString();
                if (datarate.Contains("_80211b_")) return WlanStandardType.WLAN_80211_B;
                else if (datarate.Contains("_80211g_")) return WlanStandardType.WLAN_80211_G;
                else if (datarate.Contains("_80211n_")) return WlanStandardType.WLAN_80211_N;
                else return WlanStandardType.WLAN_80211_A;
            }
            set
            { //empty setter to make the parameter show up in Parameters window
            }
        }

        /// <summary>
        /// Follows Standard, so it also tracks DataRate: B gives the CCK preamble, N the HT mixed
        /// one, and G and A both give the OFDM one; the enum value is returned as uint.
        /// </summary>
        [TestParameter("PREAMBLE", "", "", false, false, true, "", "", "Preamble to use.  This is based on the WLAN standard being used.")]
        public uint Preamble
        {
            get
            {
                if (Standard == WlanStandardType.WLAN_80211_B) return (uint)WlanSetTxFrame.PreambleType.PHY_CCK_PREAMBLE;
                else if (Standard == WlanStandardType.WLAN_80211_G) return (uint)WlanSetTxFrame.PreambleType.PHY_OFDM_PREAMBLE;
                else if (Standard == WlanStandardType.WLAN_80211_N) return (uint)WlanSetTxFrame.PreambleType.PHY_HT_MIXED_PREAMBLE;
                else return (uint)WlanSetTxFrame.PreambleType.PHY_OFDM_PREAMBLE;
            }
            set
            { //empty setter to make the parameter show up in Parameters window
            }
        }

        /// <summary>
        /// Converts band and channel to a frequency in the Downlink direction; the bandwidth output
        /// of the conversion is discarded.
        /// </summary>
        [TestParameter("FREQUENCY", "MHz", "", false, false, true, "", "", "WLAN Tx carrier center frequency in MHz which is calculated from the channel.")]
        public double TxFrequency
        {
            get
            {
                string wlanBw = null;
                return Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(SignalType.WLAN.ToString(), Band.ToString(),
                        Channel, ZendaZa.RfDirection.Downlink, out wlanBw);
            }
            set
            { //empty setter to make the parameter show up in Parameters window
            }
        }

        #endregion

        #region Constructors

        public QualcommWlanRadiatedTxGen6Parameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// Runs the base serialization constructor first, then CustomInitialize, so Signal is WLAN
        /// whether the object is created or deserialized.
        /// </summary>
        public QualcommWlanRadiatedTxGen6Parameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        #endregion

        #region Base Functions

        /// <summary>
        /// Because it runs after the base constructor, any Signal value restored from serialized
        /// data is overwritten with WLAN.
        /// </summary>
        protected override void CustomInitialize()
        {
            Signal = SignalType.WLAN;
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Reports success with an empty message whatever the parameter values.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = String.Empty;
            return true;
        }

        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// The base pass runs first and this class's toggles after it, so these settings are the
        /// ones left for the properties named here.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            // With CW, power control and data rate do not apply, and the fixed gain counts set the
            // Tx level.
            if (ModulationState == OnOff.Off)
            {
                DisableParameter(Parameters.GetPropertyName(() => PowerControlMode));
                DisableParameter(Parameters.GetPropertyName(() => DataRate));
                EnableParameter(Parameters.GetPropertyName(() => TxRfGain));
                EnableParameter(Parameters.GetPropertyName(() => TxDigitalGain));
            }
            else
            {
                // With modulation on, power control and data rate apply again, and the gain
                // parameters follow the power control mode; a mode other than ClosedLoop or
                // OpenLoop leaves them unchanged.
                EnableParameter(Parameters.GetPropertyName(() => PowerControlMode));
                EnableParameter(Parameters.GetPropertyName(() => DataRate));

                //if power control is in closed loop then disable digital and RF gain parameters.  If open loop, enable digital and RF gain
                //parameters.
                if (PowerControlMode == WlanPowerControlMode.PowerControlModeType.ClosedLoop)
                {
                    DisableParameter(Parameters.GetPropertyName(() => TxRfGain));
                    DisableParameter(Parameters.GetPropertyName(() => TxDigitalGain));
                }
                else if (PowerControlMode == WlanPowerControlMode.PowerControlModeType.OpenLoop)
                {
                    EnableParameter(Parameters.GetPropertyName(() => TxRfGain));
                    EnableParameter(Parameters.GetPropertyName(() => TxDigitalGain));
                }
            }

            //enable/disable measurement criteria parameters

            if (MeasureFrequencyError == YesNoParameter.No)
            {
                // A MeasureFrequencyError value other than Yes or No leaves the pair unchanged;
                // the EVM and I/Q origin offset flags below behave the same way.
                DisableParameter(Parameters.GetPropertyName(() => FrequencyErrorSpec));
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessFrequencyError));
            }
            else if (MeasureFrequencyError == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => FrequencyErrorSpec));
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessFrequencyError));
            }

            if (MeasureEvm == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => EvmSpec));
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessEvm));
            }
            else if (MeasureEvm == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => EvmSpec));
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessEvm));
            }

            if (MeasureIqOriginOffset == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => IqOriginOffsetSpec));
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessIqOriginOffset));
            }
            else if (MeasureIqOriginOffset == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => IqOriginOffsetSpec));
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessIqOriginOffset));
            }
        }

        /// <summary>
        /// True when any one of the three quality measurements is switched on; the power
        /// measurement alone does not count.
        /// </summary>
        public override bool IsSignalQualityBeingMeasured
        {
            get { return (MeasureFrequencyError == YesNoParameter.Yes || MeasureEvm == YesNoParameter.Yes || MeasureIqOriginOffset == YesNoParameter.Yes); }
        }

        #endregion
    }
}
