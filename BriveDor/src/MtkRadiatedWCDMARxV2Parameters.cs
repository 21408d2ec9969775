/*
 * Holds the configurable parameters of the radiated WCDMA receive test, each described to the
 * framework through TestParameter metadata. Several properties only forward to base-class storage
 * (Signal, Band, Channel, MeasureProcessRxSignal, MeasuredSignalLevel), so setting one of these
 * changes the base value the test reads under the other name. Both constructors call
 * CustomInitialize, which does nothing. Validation accepts a band only if its enum name contains
 * "WCDMA", and array sizes are always reported as valid.
 */
using System;
using System.Linq;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Runtime.Serialization;
using MeasureProcessing;

namespace BriveDor
{
    [Serializable]
    public class MtkRadiatedWCDMARxV2Parameters : RadiatedRxParameters
    {
        /// <summary>
        /// Values 0 to 3 map to the C0 to C3 strings in RxPathUutString; 99 has no mapping there.
        /// </summary>
        public enum RxPath
        {
            Main = 0,
            Diversity = 1,
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            SimultaneousVoiceForCall = 99,
        }

        #region Non-configurable properties

        #endregion Non-configurable properties

        #region Un-assigned configurable properties (set/validate in UpdateArraySizes(), ValidateArraySizes)

        #endregion Un-assigned configurable properties

        // Assigned configurable properties (initialize in CustomInitialize())

        [TestParameter(
            Name = "DOWNLINK_FREQUENCY_OFFSET",
            Units = "Mhz",
            DefaultValue = "0.5",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Downlink frequency offset.")]
        public double DownlinkFreqOffset { get; set; }


        /// <summary>
        /// Forwards to the base Signal, which InitRfGenerator passes by name to the
        /// channel-to-frequency conversion.
        /// </summary>
        [TestParameter(
            Name = "MTK_WCDMA_TECHNOLOGY",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "LTE Band.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public SignalType MtkWcdmaTechnology { get { return Signal; } set { Signal = value; } }

        /// <summary>
        /// Forwards to the base Band, so the cal-table lookup and the frequency conversion see the
        /// same band. AreAllParameterValuesValid checks its enum name.
        /// </summary>
        [TestParameter(
            Name = "MTK_BAND",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Band.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public RfBand MtkSelectedBand { get { return Band; } set { Band = value; } }

        /// <summary>
        /// Forwards to the base Channel. MeasureSignal casts it to ushort, and the cal-table lookup
        /// converts it to a string.
        /// </summary>
        [TestParameter(
            Name = "MTK_WCDMA_CHANNEL",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Channel.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkSelectedChannel { get { return Channel; } set { Channel = value; } }
        [TestParameter(
            Name = "MTK_WCDMA_TEMP_INDEX",
            Units = "",
            DefaultValue = "3",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Temperature Index.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkTempIndex { get; set; }

        /// <summary>
        /// MeasureSignal treats any value above 0 as diversity, not just 1.
        /// </summary>
        [TestParameter(
            Name = "MTK_WCDMA_ANTENNA",
            Units = "",
            DefaultValue = "0",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Antenna. 0 - Main. 1 - Diversity.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkAntenna { get; set; }

        [TestParameter(
            Name = "MTK_WCDMA_RX_GAIN",
            Units = "",
            DefaultValue = "3",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA RX Gain.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkRxGain { get; set; }
        [TestParameter(
            Name = "MTK_WCDMA_HW_AGC",
            Units = "",
            DefaultValue = "0",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "1 if use HW_AGC to perform rssi.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MTKRSSIHwAGC { get; set; }

        /// <summary>
        /// Bounds the RSSI polling loop in milliseconds and is also passed as the driver timeout
        /// for StopTest and UbinModeSetup. The default is empty, so it must be configured.
        /// </summary>
        [TestParameter(
            Name = "TEST_TIMEOUT",
            Units = "ms",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Test timeout for each attempt")]
        public uint TestTimeout { get; set; }

        /// <summary>
        /// Read only by RxPathUutString to choose the C-string reported for the unit.
        /// </summary>
        [TestParameter(
            Name = "UUT_RF_PATH",
            Units = "",
            DefaultValue = "Main",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Path selector on PCB... for C0, C1, C2, etc.")]
        public RxPath RfPath { get; set; }

        /// <summary>
        /// The new modifier hides the base property, but both getter and setter go to base storage,
        /// so the base and derived views always agree.
        /// </summary>
        [TestParameter(
            Name = "SIGNAL_LEVEL",
            Units = "dB",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Rx signal level measure parameters.")]
        public new MeasureProcessParameters MeasureProcessRxSignal {get{ return base.MeasureProcessRxSignal;} set { base.MeasureProcessRxSignal = value; } }

        /// <summary>
        /// Like MeasureProcessRxSignal, it hides the base member but stores into it, so limits set
        /// here are the ones the base class sees.
        /// </summary>
        [TestParameter(
            Name = "SIGNAL_LEVEL",
            Units = "dB",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Spec token for the power measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public new TestSpec MeasuredSignalLevel { get { return base.MeasuredSignalLevel; } set { base.MeasuredSignalLevel = value; } }

        #region Constructors

        /// <summary>
        /// Runs the empty CustomInitialize, so every property starts at its type default until the
        /// framework assigns it.
        /// </summary>
        public MtkRadiatedWCDMARxV2Parameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// The base constructor restores the serialized state before CustomInitialize runs, so an
        /// initializer added there would overwrite restored values.
        /// </summary>
        public MtkRadiatedWCDMARxV2Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        #endregion Constructors

        #region Overriden methods

        protected override void CustomInitialize()
        {

        }


        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// No array-sized parameters exist, so the check always succeeds with an empty message.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Always valid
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
        /// Validity rests on the band name alone. WCDMA_BC1 contains "WCDMA" and gives Yes; a band
        /// name without it gives No with an explanatory message. Contains is case-sensitive, so a
        /// lowercase "wcdma" would fail.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            var validStatus = ParametersValid.No;
            errorMessage = string.Empty;
            if (MtkSelectedBand.ToString().Contains("WCDMA"))
                errorMessage = string.Empty;
            else
                errorMessage = "BAND not supported - Only a WCDMA related band is compatible";
            if (errorMessage.Equals(string.Empty))
            {
                validStatus = ParametersValid.Yes;
            }
            return validStatus;
        }
        #endregion Overriden methods







    }


}
