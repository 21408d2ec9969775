/*
 * Holds the settings for the Qualcomm WLAN radiated transmit test, with attributes describing each
 * configurable parameter. Channel and band are WLAN-named views over the base class's Channel and
 * Band. Both constructors mark the signal as WLAN. DisableParametersNotBeingUsed enables or
 * disables parameters based on the modulation and frequency-error choices.
 * QualcommWlanCwRadiatedTx reads these values in InitRfAnalyzer, TxOn and MeasureTxSignalQuality.
 */
using System;
using System.Runtime.Serialization;
using MeasureProcessing;
using testcommandsharp;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Deserialization goes through the (SerializationInfo, StreamingContext) constructor below.
    /// </summary>
    [Serializable()]
    public class QualcommWlanCwRadiatedTxParameters : RadiatedTxParameters
    {
        /// <summary>
        /// The declared valid range is 1 to 14. TxOn casts this value to uint for the set-channel
        /// command.
        /// </summary>
        [TestParameter(
             Name = "CHANNEL",
             Units = "",
             DefaultValue = "",
             SiteParameter = false,
             Configurable = true,
             RequiredInDataContainer = true,
             ValidRangeList = "1-14",
             DependentParameters = "",
             Description = "WLAN Channel value range 1 to 14")]
        public int WlanChannel
        {
            // There is no storage of its own; reads and writes go straight to the base Channel.
            get { return Channel; }
            set { Channel = value; }
        }

        /// <summary>
        /// InitRfAnalyzer rejects a band whose name lacks "WLAN_80211". In modulated mode, TxOn
        /// handles only the 2.4 GHz and 5 GHz bands and throws for others.
        /// </summary>
        [TestParameter(
          Name = "BAND",
          Units = "",
          DefaultValue = "",
          SiteParameter = false,
          Configurable = true,
          RequiredInDataContainer = true,
          ValidRangeList = "",
          DependentParameters = "",
          Description = "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public RfBand WlanBand
        {
            // Reads and writes go straight to the base Band, so setting either property changes
            // both.
            get { return Band; }
            set { Band = value; }
        }

        /// <summary>
        /// Sent together with the RF gain in both the modulated and CW paths of TxOn.
        /// </summary>
        [TestParameter(
             Name = "WLAN_SET_TX_RF_WAVEFORM_GAIN_DIGITAL_GAIN",
             Units = "",
             DefaultValue = "",
             SiteParameter = false,
             Configurable = true,
             RequiredInDataContainer = true,
             ValidRangeList = "",
             DependentParameters = "",
             Description = "WLAN Tx Power Open Loop Index")]
        public ushort wlanSetTxRfWaveformGainDigitalGain { get; set; }

        /// <summary>
        /// The RF gain half of the same gain command. A ushort holds 0 to 65535.
        /// </summary>
        [TestParameter(
            Name = "WLAN_SET_TX_RF_WAVEFORM_GAIN_RF_GAIN",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "WLAN Tx Power Open Loop Index")]
        public ushort wlanSetTxRfWaveformGainrfGain{ get; set; }

        /// <summary>
        /// Used only in the CW path of TxOn. An sbyte holds -128 to 127.
        /// </summary>
        [TestParameter(
            Name = "WLAN_SET_TX_WAVEFORM_AMPLITUDE",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "WLAN Tx Power Open Loop Index")]
        public sbyte wlanSetTxWaveformAmplitude { get; set; }

        /// <summary>
        /// On sends 802.11 frames; any other value takes the CW path in TxOn.
        /// </summary>
        [TestParameter(
            Name = "WLAN_MODULATION",
            Units = "",
            DefaultValue = "On",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Set to On to generate a normal WLAN modulated Tx signal.  Set to Off to generate a CW signal (no WLAN modulation) for the WLAN Tx signal.")]
        public OnOff WlanModulationState { get; set; }

        /// <summary>
        /// Yes makes MeasureTxSignalQuality call MeasureFrequencyError and enables the two
        /// frequency-error parameters below.
        /// </summary>
        [TestParameter(
            Name = "MEASURE_FREQUENCY_ERROR",
            Units = "Yes/No",
            DefaultValue = "No",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Specifies whether to measure Tx frequency error.")]
        public YesNoParameter MeasureFrequencyError { get; set; }

        [TestParameter(
            Name = "FREQUENCY_ERROR",
            Units = "Hz",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Spec for the frequency error measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec FrequencyErrorSpec { get; set; }

        [TestParameter(
            Name = "FREQ_ERROR",
            Units = "Hz",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Tx frequency error measure parameters.")]
        public MeasureProcessParameters MeasureProcessFrequencyError { get; set; }
        /// <summary>
        /// Both constructors call CustomInitialize after the base constructor, so Signal is WLAN
        /// whether the object is built fresh or deserialized.
        /// </summary>
        public QualcommWlanCwRadiatedTxParameters() : base()
        {
            CustomInitialize();
        }

        public QualcommWlanCwRadiatedTxParameters
            (System.Runtime.Serialization.SerializationInfo info,
             System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // The deserialized object is forced to WLAN after base(info, context) runs.
            CustomInitialize();
        }

        override protected void CustomInitialize()
        {
            Signal = SignalType.WLAN;
        }

        /// <summary>
        /// Base rules apply first, then these adjustments. Example: modulation On with
        /// MeasureFrequencyError No disables the amplitude, FREQUENCY_ERROR and FREQ_ERROR
        /// parameters.
        /// </summary>
        override protected void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            if (WlanModulationState == OnOff.On)
            {
                // The amplitude matters only for the CW waveform, so it is disabled when
                // modulation is On.
                DisableParameter(Parameters.GetPropertyName(() => wlanSetTxWaveformAmplitude));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => wlanSetTxWaveformAmplitude));
            }

            // If MeasureFrequencyError is neither Yes nor No, both parameters keep their current
            // state.
            if (MeasureFrequencyError == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => FrequencyErrorSpec));
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessFrequencyError));
            }
            else if (MeasureFrequencyError == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => FrequencyErrorSpec));
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessFrequencyError));
            }
        }

        /// <summary>
        /// True only when MeasureFrequencyError is Yes.
        /// </summary>
        public override bool IsSignalQualityBeingMeasured
        {
            get { return MeasureFrequencyError == YesNoParameter.Yes; }
        }
    }
}
