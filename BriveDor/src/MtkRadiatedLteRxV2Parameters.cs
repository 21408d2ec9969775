using System;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Runtime.Serialization;
using MeasureProcessing;

namespace BriveDor
{
    /// <summary>
    /// This class contains the parameters needed for an LTE Rx radiated test using ZendaZa.dll device to perform the test..
    /// </summary>
    [Serializable]
    public class MtkRadiatedLteRxV2Parameters : RadiatedRxParameters
    {
        [TestParameter(Name = "DOWNLINK_FREQUENCY_OFFSET",
            Units = "Mhz", DefaultValue = "0.15",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Downlink frequency offset.")]
        public double DownlinkFreqOffset { get; set; }

        [TestParameter(Name = "MTK_LTE_TECHNOLOGY",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "LTE Band.",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public SignalType MtkLteTechnology
        {
            get
            {
                // Alias over the base Signal, so this value and Signal are the same value.
                return this.Signal;
            }
            set
            {
                this.Signal = value;
            }
        }

        [TestParameter(Name = "MTK_BAND",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "LTE Band.",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public RfBand MtkSelectedBand
        {
            get
            {
                // Alias over the base Band; AreAllParameterValuesValid checks this value.
                return this.Band;
            }
            set
            {
                this.Band = value;

            }
        }

        [TestParameter(Name = "MTK_LTE_CHANNEL",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "LTE Channel.",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkSelectedChannel
        {
            get
            {
                // Alias over the base Channel, used as the LTE channel number.
                return this.Channel;
            }
            set
            {
                this.Channel = value;

            }
        }

        /// <summary>
        /// Per the parameter's description, 0 selects the main antenna and 1 selects diversity. No
        /// range check is made here.
        /// </summary>
        [TestParameter(Name = "MTK_LTE_ANTENNA",
            Units = "",
            DefaultValue = "0",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "LTE Antenna. 0 - Main. 1 - Diversity.",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkAntenna { get; set; }

        [TestParameter(Name = "TEST_TIMEOUT",
            Units = "ms",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Test timeout for each attempt")]
        public UInt32 TestTimeout { get; set; }

        /// <summary>
        /// Chooses the PCB path-selector state by name; the names must match the RxPath enum below.
        /// </summary>
        [TestParameter(Name = "UUT_RF_PATH",
            Units = "",
            DefaultValue = "Main",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Path selector on PCB... for C0, C1, C2, etc.")]
        public RxPath RfPath { get; set; }


        // Rx Signal measures from MTK RSSI will have their own measure process parameters.
        [TestParameter(Name = "SIGNAL_LEVEL",
            Units = "dB",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Rx signal level measure parameters.")]
        new public MeasureProcessParameters MeasureProcessRxSignal
        {
            get { return base.MeasureProcessRxSignal; }
            set { base.MeasureProcessRxSignal = value; }
        }

        // Rx Signal measures from MTK RSSI will have their own spec tokens.
        [TestParameter(Name = "SIGNAL_LEVEL",
            Units = "dB",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Spec token for the power measurement",
            SpecGroup = SpecGroup.RF_Stat_Analysis)]
        new public TestSpec MeasuredSignalLevel
        {
            get { return base.MeasuredSignalLevel; }
            set { base.MeasuredSignalLevel = value; }
        }


        /// <summary>
        /// This constructor initializes default values. 
        /// </summary>
        public MtkRadiatedLteRxV2Parameters()
        {
            CustomInitialize();
        }

        public MtkRadiatedLteRxV2Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Left empty, unlike the GPS parameters: no defaults are forced, so values restored by
        /// deserialization are kept.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always passes; the array sizes are not checked.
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

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid passFail = ParametersValid.No;
            errorMessage = string.Empty;

            // First validate the band selcted..
            if (this.MtkSelectedBand.ToString().Contains("BAND"))
            {
                errorMessage = string.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a LTE related band is compatible";
            }

            // Only an empty message counts as valid, so any check that fills errorMessage makes
            // the result No.
            if (errorMessage.Equals(string.Empty))
            {
                passFail = ParametersValid.Yes;
            }
            return passFail;
        }


        /// <summary>
        /// This enum determines the path selector state on the PCB for this FET RF switch... C0, C1, C2 etc.
        /// </summary>
        /// <remarks>
        /// Each entry MUST select it's respective label from the CFC  XML file 
        /// otherwise it may not switch between different paths such as CEL1 and CEL2
        /// </remarks>
        public enum RxPath
        {
            /// <summary>
            /// The numeric values are the path-selector states, so they must not be renumbered.
            /// </summary>
            Main = 0,               //No additional path selected - e.g. C0
            Diversity = 1,          // 2nd path selected   - e.g. C1
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            /// <summary>
            /// Set to 99 so it cannot clash with the values of ZendaZaDriver.RemoteSwitchState;
            /// the values 0 to 3 may map onto that enum.
            /// </summary>
            SimultaneousVoiceForCall = 99,     // to support an SV call rather than non signalled mode - use entry 99 to avoid conflict with ZendaZaDriver.RemoteSwitchState enum
        }
    } // end class MtkRadiatedLteRxV2Parameters
}
