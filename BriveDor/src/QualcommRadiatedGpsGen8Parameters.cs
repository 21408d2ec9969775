/*
 * Defines the settings for the Gen8 radiated GPS test, building on RadiatedRxParameters. It adds a
 * downlink offset, the capture size and number of integrations, PGA gain options, and the
 * frequency-offset measurement process and spec. It also brings two base properties forward under
 * the SIGNAL_LEVEL name. CustomInitialize fixes the signal type, band and centre frequency
 * whenever an instance is built. DisableParametersNotBeingUsed shows or hides the PGA parameters
 * depending on the operating mode and the ReadPgaGain setting. QualcommRadiatedGpsGen8 reads these
 * values when it sets up the generator and runs its measurement loop.
 */
using System;
using System.Runtime.Serialization;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

// This is a generated file.

namespace BriveDor
{
    [Serializable]
    public class QualcommRadiatedGpsGen8Parameters : RadiatedRxParameters
    {
        // Make all fields visible to test scripts at runtime.

        [TestParameter(Name = "DOWNLINK_FREQUENCY_OFFSET",
            Units = "Mhz", DefaultValue = "0.1", SiteParameter = false,
             Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Downlink frequency offset from 1595.42")]
        public double DownlinkFreqOffset { get; set; }

        /// <summary>
        /// Stored as a ushort, so values run from 0 to 65535. MeasureSignal copies it onto the
        /// IQ-test command.
        /// </summary>
        [TestParameter(Name = "SNR_SAMPLE_CNT_1k",
            Units = "", DefaultValue = "", SiteParameter = false,
             Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Signal to noise measurement capture size in units of kilo samples")]
        public ushort SampleCnt1k { get; set; }

        /// <summary>
        /// Stored as a byte, so values run from 0 to 255. It is also copied onto the IQ-test
        /// command.
        /// </summary>
        [TestParameter(Name = "SNR_TOTAL_ITERATIONS",
            Units = "", DefaultValue = "", SiteParameter = false,
             Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Total number of iterations (separate measurements) for signal to noise measurement")]
        public byte Integrations { get; set; }

        /// <summary>
        /// Turns on the extra log read in MeasureSignal and the PGA limit check in
        /// EvalAndLogTestSpecificResults. CustomInitialize forces it to No in Calibrate mode.
        /// </summary>
        [TestParameter(Name = "READ_PGA_GAIN",
            Units = "", DefaultValue = "", SiteParameter = false,
             Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Set to yes to read out GPS PGA gain value and perform limit check.")]
        public YesNoParameter ReadPgaGain { get; set; }

        /// <summary>
        /// Exposed only when ReadPgaGain is not No and the mode is not Calibrate; see
        /// DisableParametersNotBeingUsed.
        /// </summary>
        [TestParameter(Name = "PGA_GAIN",
            Units = "Gain", DefaultValue = "", SiteParameter = false,
             Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "GPS PGA gain spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec PgaGainSpec { get; set; }

        /// <summary>
        /// Drives the second stability loop in MeasureSignal, which works on the offset after it
        /// has been divided by 1000.
        /// </summary>
        [TestParameter(Name = "RX_FREQUENCY_OFFSET",
           Units = "kHz", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
           DependentParameters = "", Description = "RX Frequency Offset Measure Process")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessRxFreq { get; set; }

        //this is to cover the orginal QCRadiatedGps_N ESL version who overide the SIGNAL_LEVEL with name MEASURED_SIGNAL_LEVEL.
        [TestParameter(Name = "SIGNAL_LEVEL", Units = "dB", DefaultValue = "", SiteParameter = false,
                 Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
                 Description = "Rx signal level measure parameters.")]
        public override MeasureProcessing.MeasureProcessParameters MeasureProcessRxSignal
        {
            // Passes straight through to the base property. The override exists only to attach
            // this attribute.
            get { return base.MeasureProcessRxSignal; }
            set { base.MeasureProcessRxSignal = value; }
        }

        /// <summary>
        /// The limits that EvalAndLogTestSpecificResults uses to judge the processed frequency
        /// offset.
        /// </summary>
        [TestParameter(Name = "MEASURED_FREQUENCY_OFFSET",
         Units = "kHz", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Spec token for the frequency offset", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec MeasuredFrequencyOffset { get; set; }

        [TestParameter(Name = "SIGNAL_LEVEL", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
                RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Spec token for the power measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public override TestSpec MeasuredSignalLevel
        {
            // Passes straight through to the base property, like MeasureProcessRxSignal.
            get { return base.MeasuredSignalLevel; }
            set { base.MeasuredSignalLevel = value; }
        }






        ////////////////////////////////////// DO NOT PUT ANY CUSTOM CODE ABOVE THIS LINE ///////////////////////////////////////////////////

        public QualcommRadiatedGpsGen8Parameters()
        {
            // Object-initializer values are assigned after this constructor runs, so a caller that
            // sets Channel or Band in an initializer overrides the values set in CustomInitialize.
            CustomInitialize();
        }

        public QualcommRadiatedGpsGen8Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base restores the saved values first, and then CustomInitialize overwrites
            // Signal, Band, Channel and Frequency with fixed values.
            CustomInitialize();
        }

        /// <summary>
        /// Fixes the GPS signal type and band, and sets the centre frequency to 1575.42 MHz, which
        /// InitRfGenerator adds DownlinkFreqOffset to. The Calibrate check sees whatever
        /// OperatingMode holds when this method runs.
        /// </summary>
        protected override void CustomInitialize()
        {
            Signal = SignalType.GPS;
            Band = RfBand.GPS;
            // int.MinValue is used here and stays in place unless a caller assigns a channel.
            Channel = int.MinValue;
            Frequency = 1575.42; //In Mhz
            if (OperatingMode == operatingMode.Calibrate)
            {
                ReadPgaGain = YesNoParameter.No;
            }

            return;
        }

        //NOTE: Please call UpdateArraySizes anytime TestParameters are updated dynamically
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Always succeeds, because this set has no array parameters.
            errorMessage = string.Empty;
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
        /// The base class runs first, and then the PGA rules are applied on top. Calibrate mode
        /// hides both PGA parameters. In any other mode ReadPgaGain is shown, and PgaGainSpec is
        /// shown unless ReadPgaGain is No.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            if (operatingMode.Calibrate == this.OperatingMode)
            {
                // Property names are taken through a lambda, so renaming the property keeps this
                // call in step with it.
                this.DisableParameter(Parameters.GetPropertyName(() => this.ReadPgaGain));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.ReadPgaGain));
            }

            // For example, Test mode with ReadPgaGain set to Yes exposes the spec, while Test mode
            // with No hides it.
            if ((YesNoParameter.No == this.ReadPgaGain) || (operatingMode.Calibrate == this.OperatingMode))
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.PgaGainSpec));
            }
            else
            {
                this.EnableParameter(Parameters.GetPropertyName(() => this.PgaGainSpec));
            }

            return;
        }
    }
}
