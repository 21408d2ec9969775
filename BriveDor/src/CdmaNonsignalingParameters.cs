/*
 * Extends the CDMA2000 nonsignaling parameter set with downlink symbol error rate (SER) and frame
 * error rate (FER) settings: measure flags, frame counts, 95% confidence switches and spec arrays.
 * The two measure flags drive the rest. They decide whether downlink is reported as measured, how
 * large each spec array is sized and checked, which specs get measurement codes, and which
 * dependent parameters are enabled. Every override calls its base version first, so inherited
 * parameters are handled before the SER and FER ones.
 */
using SignalType = ZendaZa.SignalType;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Serializable, with a (SerializationInfo, StreamingContext) constructor below that hands
    /// restoration to the base class.
    /// </summary>
    [Serializable]
    public class CdmaNonsignalingParameters : Cdma2000NonsignalingParameters
    {
        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "RADIO_CONFIGURATION", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Radio configuration for both the forward and reverse link.")]
        public CdmaRadioConfiguration RadioConfiguration { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "SER_FRAMES_TO_MEASURE", Units = "Count", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Total frames to measure SER with if not using a confidence level.")]
        public int SerFramesToMeasure { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "FER_FRAMES_TO_MEASURE", Units = "Count", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Total frames to measure FER with if not using a confidence level.")]
        public int FerFramesToMeasure { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "SER_95%_CONFIDENCE", Units = "", DefaultValue = "On",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Turn on/off SER 95% confidence level checking.  If off, will measure SER to over the number of frames specified by SER_FRAMES_TO_MEASURE.")]
        public OnOffState Ser95PctConfidenceState { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "FER_95%_CONFIDENCE", Units = "", DefaultValue = "On",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Turn on/off FER 95% confidence level checking.  If off, will measure FER to over the number of frames specified by FER_FRAMES_TO_MEASURE.")]
        public OnOffState Fer95PctConfidenceState { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "MEASURE_SER", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Measure downlink symbol error rate (SER).")]
        public YesNoParameter MeasureSer { get; set; }

        // CDMA DM Equivalent -- N/A
        [TestParameter(Name = "MEASURE_FER", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Measure downlink frame errro rate (FER).")]
        public YesNoParameter MeasureFer { get; set; }

        // CDMA DM Equivalent -- N/A.
        [TestParameter(Name = "SER", Units = "%", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Downlink symbol error rate (SER) spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] SerSpec { get; set; }

        // CDMA DM Equivalent -- N/A.
        [TestParameter(Name = "FER", Units = "%", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Downlink frame errro rate (FER) spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec[] FerSpec { get; set; }

        /// <summary>
        /// Leaves every property at its default; the spec arrays stay null until assigned, and the
        /// array methods below read their Length.
        /// </summary>
        public CdmaNonsignalingParameters(){}

        /// <summary>
        /// Passes the serialized data straight to the base constructor; nothing in this class reads
        /// from info itself.
        /// </summary>
        public CdmaNonsignalingParameters(SerializationInfo info, StreamingContext context) : base(info, context){}

        public override bool IsDownlinkBeingMeasured
        {
            get
            {
                // Any one flag set to Yes is enough: with only the inherited RSSI flag on and SER
                // and FER off, this still returns true.
                if (MeasureFer == YesNoParameter.Yes || MeasureSer == YesNoParameter.Yes || MeasureRssi == YesNoParameter.Yes)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Resizes the SER and FER spec arrays to match the current channel and power lists after
        /// the base class has resized its own arrays.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();

            // Guard against invalid arrays.  It is still better to have an array t hat is wrong sized from the
            // master company template than no arrays at all.
            int numberMeasurements = Channels.Length * DownlinkPowersForMeasurements.Length;

            // One spec per channel and power pair when measuring: 3 channels and 2 downlink powers
            // give 6 entries.
            if (MeasureSer == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("SerSpec", numberMeasurements);
            }
            else
            {
                // When SER is not measured, the array is requested at size 1 instead of the full
                // count.
                ModifyParameterArraySize("SerSpec", 1);
            }

            if (MeasureFer == YesNoParameter.Yes)
            {
                ModifyParameterArraySize("FerSpec", numberMeasurements);
            }
            else
            {
                ModifyParameterArraySize("FerSpec", 1);
            }
        }

        /// <summary>
        /// Starts from the base result and can only turn it false, never back to true, so base
        /// failures always survive.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            bool retVal = base.ValidateArraySizes(out errorMessage);

            int numberMeasurements = Channels.Length * DownlinkPowersForMeasurements.Length;

            // A length mismatch only counts while the matching measurement is on, so a size-1 SER
            // array with SER off passes.
            if (SerSpec.Length != numberMeasurements && MeasureSer == YesNoParameter.Yes)
            {
                retVal = false;
            }
            if (FerSpec.Length != numberMeasurements && MeasureFer == YesNoParameter.Yes)
            {
                retVal = false;
            }

            // A message already set by the base class is kept; the generic text is used only when
            // the result is false and no message exists.
            if (retVal == false && string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = "One or more parameter array sizes are invalid.";
            }

            return retVal;
        }

        /// <summary>
        /// Sets measurement codes after the base class builds its own, reading the spec arrays and
        /// Channels at index 0, so those arrays must hold at least one entry.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();

            // The loop is bounded by SerSpec's length but acts only when the index is 0, so only
            // the first SER and FER specs get codes, both built from the first channel; an empty
            // SerSpec leaves FER without a code too.
            for (int channelIndex = 0; channelIndex < SerSpec.Length; channelIndex++)
            {
                if (channelIndex == 0)
                {
                    if (MeasureSer == YesNoParameter.Yes)
                    {
                        // The code is "C", then the band character for the default signal type and
                        // Band, then "ST", then the channel padded to at least four digits;
                        // channel 25 gives "...ST0025", and a five-digit channel prints in full.
                        SerSpec[channelIndex].MeasCode = String.Format("C{0}ST{1:0000}",
                            TestSpec.GetMeasCodeBandCharacter(default(SignalType), Band),
                            Channels[channelIndex]);
                    }
                    if (MeasureFer == YesNoParameter.Yes)
                    {
                        // Same layout with "FE" in place of "ST", so SER and FER codes for one
                        // channel differ only in those two letters.
                        FerSpec[channelIndex].MeasCode = String.Format("C{0}FE{1:0000}",
                            TestSpec.GetMeasCodeBandCharacter(default(SignalType), Band),
                            Channels[channelIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the constant 0.5 whatever the other settings are.
        /// </summary>
        public double Fer3gpp2HighLimit { get { return 0.5; } }

        /// <summary>
        /// Each measure flag gates three dependents: its confidence switch, its frame count and its
        /// spec array.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            // X. If Measure SER is NO, then
            if (MeasureSer == YesNoParameter.No)
            {
                // 1. Disable the SER_95%_CONFIDENCE parameter
                DisableParameter(GetPropertyName(() => Ser95PctConfidenceState));
                // 2. Disable the SER_FRAMES_TO_MEASURE parameter
                DisableParameter(GetPropertyName(() => SerFramesToMeasure));
                // 3. Disable the SER parameter
                DisableParameter(GetPropertyName(() => SerSpec));
            }
            else
            {
                // 1. Enable the SER_95%_CONFIDENCE parameter
                EnableParameter(GetPropertyName(() => Ser95PctConfidenceState));
                // 2. Enable the SER_FRAMES_TO_MEASURE parameter
                EnableParameter(GetPropertyName(() => SerFramesToMeasure));
                // 3. Enable the SER parameter
                EnableParameter(GetPropertyName(() => SerSpec));
            }

            // X. If Measure FER is NO, then
            if (MeasureFer == YesNoParameter.No)
            {
                // 1. Disable the FER_95%_CONFIDENCE parameter
                DisableParameter(GetPropertyName(() => Fer95PctConfidenceState));
                // 2. Disable the FER_FRAMES_TO_MEASURE parameter
                DisableParameter(GetPropertyName(() => FerFramesToMeasure));
                // 3. Disable the FER parameter
                DisableParameter(GetPropertyName(() => FerSpec));
            }
            else
            {
                // 1. Enable the FER_95%_CONFIDENCE parameter
                EnableParameter(GetPropertyName(() => Fer95PctConfidenceState));
                // 2. Enable the FER_FRAMES_TO_MEASURE parameter
                EnableParameter(GetPropertyName(() => FerFramesToMeasure));
                // 3. Enable the FER parameter
                EnableParameter(GetPropertyName(() => FerSpec));
            }
        }
    }
}
