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
    /// This class contains the parameters needed for a radiated non signalling GPS test.
    /// If device type is ZendaZa and module is GpsGen then Pritatro.NexTestEquipment.ZendaZa.dll will perform the test..
    /// </summary>
    [Serializable]
    public class MtkRadiatedGpsGenV2Parameters : RadiatedRxParameters
    {
        /// <summary>
        /// MTK META times out if you try to search for satellites too far apart?.. 
        /// </summary>
        public UInt32 MTK_commandTimeout;

        /// <summary>
        /// Carrier frequency in MHz; it is copied into Frequency, and the generator is then tuned
        /// to that value plus MtkDownlinkFreqOffset.
        /// </summary>
        [TestParameter(Name = "MTK_GPS_FREQUENCY",
            Units = "Mhz", DefaultValue = "1575",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Downlink frequency. Default value is used by Evritra in their tests.")]
        public double MtkDownlinkFreq { get; set; }

        /// <summary>
        /// Added to the carrier when the generator is tuned: with the defaults, 1575 + 0.2 gives
        /// 1575.2 MHz.
        /// </summary>
        [TestParameter(Name = "MTK_GPS_FREQUENCY_OFFSET",
            Units = "Mhz", DefaultValue = "0.2",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Downlink frequency offset. Default value is used by Evritra in their tests.")]
        public double MtkDownlinkFreqOffset { get; set; }

        /// <summary>
        /// Upper bound in ms for the whole C/N measurement loop; the same value is also passed as
        /// the timeout for opening and closing the GPS module.
        /// </summary>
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

        // Rx Signal measures from MTK C/N will have their own measure process parameters.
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

        // Rx Signal measures from MTK C/N will have their own spec tokens.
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
        public MtkRadiatedGpsGenV2Parameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// Deserialization constructor; it runs CustomInitialize after the base restores state, so
        /// the defaults set there replace any restored Signal, Band, Channel, Frequency and command
        /// timeout.
        /// </summary>
        public MtkRadiatedGpsGenV2Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
            // The GSM signal type is kept because the generator signal type and the cal lookup
            // both key on it; the tone that goes out is plain CW.
            Signal = SignalType.GSM;    // GPS used to be modulated as GSM back 10+ years ago.. 
            Band = RfBand.LTE_BC2;
            // int.MinValue marks the channel as unused, yet it is still turned into text and
            // parsed back to an int for the cal-table lookup, so it must stay a valid Int32.
            Channel = int.MinValue; // Not used for GPS...
            // Frequency is copied from MtkDownlinkFreq once, at construction, so a later change to
            // MtkDownlinkFreq does not reach Frequency unless CustomInitialize runs again.
            Frequency = MtkDownlinkFreq;
            MTK_commandTimeout = 5000;
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always accepts; this test has no per-array sizes to check.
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
    }// end class MtkRadiatedGpsGenV2Parameters
}
