using System;
using System.Linq;
using System.Runtime.Serialization;

using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Parameters for all Rx radiated signal measurement equipment drivers.
    /// </summary>
    [Serializable()]
    public class RadiatedRxParameters : TestParameters
    {
        #region Member Variables

        /// <summary>
        /// The single channel frequency for the current band and channel.
        /// </summary>
        public double Frequency = double.NaN;

        #endregion
        #region Properties
        
        /// <summary>
        /// Path and file name of the system's initial cal factors file.
        /// </summary>
        // File path and file name to the calibration file
        [TestParameter(Name = "CALIBRATION_FILE", Units = "", DefaultValue = "C:\\prod\\config\\calinfo_2010.cfg", SiteParameter = false, Configurable = false,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "The calibration file we are using (not configurable because it should be fixed)")]
        public string CalibrationFile { get; set; }

        /// <summary>
        /// Operating mode of the Rf Tx bench.
        /// </summary>
        // The current operating mode for the test
        public enum operatingMode { Test, Calibrate, Characterize, InitDevice, Test_No_InitDevice, DisableModule, CharacterizationSweep };
        /// <summary>
        /// Config files select the mode by its enum member name ("Test" by default); renaming a
        /// member breaks any stored value that uses the old name.
        /// </summary>
        [TestParameter(Name = "OPERATING_MODE", Units = "", DefaultValue = "Test", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "What the operating mode of this test should be")]
        public operatingMode OperatingMode { get; set; }
        
        /// <summary>
        /// The frequency band of the rainier system originating AWGN.
        /// </summary>
        // The downlink frequency band; must be named Band so we can pass these params to the IEquipment functions
        public Pritatro.NexTestEquipment.TestSet.RfBand Band = RfBand.NONE;

        /// <summary>
        /// The rainier system originating AWGN signal type.
        /// </summary>
        // The downlink signal type; must be named Signal so we can pass these params to the IEquipment functions
        public ZendaZa.SignalType Signal = SignalType.DO_NOT_CARE;

        /// <summary>
        /// The downlink channel of the rainier system.
        /// </summary>
        // The downlink channel number to use; must be named Channel so we can pass these params to the IEquipment functions
        public int Channel = int.MinValue;

        /// <summary>
        /// Name of the antenna - used for characterization of antenna location.  String should match characterization Excel spreadsheet.
        /// </summary>
        [TestParameter(Name = "ANTENNA_NAME", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Name of the antenna.  Used for characterization of antenna location. String should match characterization Excel spreadsheet.")]
        public string AntennaName { get; set; }


        /// <summary>
        /// Start Downlink Power Level for sweep of downlink levels vs readings characterization.
        /// </summary>
        // Start downlink power level 
        [TestParameter(Name = "SWEEP_START_DOWNLINK_LEVEL", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Start downlink power level for characterization sweep of downlink levels vs readings.")]
        public double SweepStartDownlinkLevel { get; set; }

        /// <summary>
        /// Stop Downlink Power Level for sweep of downlink levels vs readings characterization.
        /// </summary>
        // Stop downlink power level
        [TestParameter(Name = "SWEEP_STOP_DOWNLINK_LEVEL", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Stop downlink power level for characterization sweep of downlink levels vs readings.")]
        public double SweepStopDownlinkLevel { get; set; }

        /// <summary>
        /// Size of the next step in the downlink power level sweep for sweep of downlink level vs readings characterization.
        /// </summary>
        // Downlink step size 
        [TestParameter(Name = "SWEEP_STEP_SIZE", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Amount to increment/decrement the downlink power level for the next step in the characterization sweep of downlink levels vs readings.")]
        public double SweepStepSize { get; set; }

        /// <summary>
        /// Error tolerance for the verify measurement after calibration, in dB.
        /// </summary>
        // This is used to specify the error tolerance for the verify step after calibration is performed
        [TestParameter(Name = "CALIBRATION_ERROR_TOLERANCE", Units = "dB", DefaultValue = "0.5", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Amount of error tolernace allowed for the verify measurement after calibration; this verify measurement is subtracted from the " +
            "target value and then compared against this error value.")]
        public double CalibrationErrorTolerance { get; set; }

        /// <summary>
        /// Spec for overall test status.
        /// Use this spec to determine if all measurements were successfully completed.
        /// This spec should have a condition so that the step result is set to fail if
        /// any measurement fails, even if other measurements pass.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Spec for Calibration over ride.
        /// Use this token to control the Name and the Upper and Lower Limits displayed for the 
        /// New Cal factor in log and Block results.  Does not affect the actual test limits.
        /// Name of the spec will have the band and the channel added to the end of it.
        /// </summary>
        [TestParameter(Name = "CALIBRATION_LIMITS_DEFAULT_OVERRIDE", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "This will only override the Limits for new cal factor, not the name.", 
            SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec CalibrationOverRideSpec { get; set; }

        /// <summary>
        /// Spec for power received from RF signal source.
        /// Use this spec token to set the Name, Unit, and Limits (high/low) for power measurement.
        /// Do not use the default constructor with this spec; use the constructor matching the
        /// selection for the MeasCodeName parameter.
        /// </summary>
        [TestParameter(Name = "SIGNAL_LEVEL", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Spec token for the power measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public virtual TestSpec MeasuredSignalLevel { get; set; }

        /// <summary>
        /// The downlink power level used by the Rainier.
        /// </summary>
        [TestParameter(Name = "DOWNLINK_POWER_LEVEL", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Downlink power level")]
        public double DownlinkLevel { get; set; }

        /// <summary>
        /// Option to mute during Tx measurement, select from drop down.
        /// </summary>
        [TestParameter(Name = "DISABLE_MODULE", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Set to Yes to disable the device module at the end of the test.  Set to No to NOT disable the module; this is used when multiple tests are run so the module does not have to be enabled for each test.")]
        public YesNoParameter DisableModule { get; set; }

        /// <summary>
        /// Option to enable/disable prompt warnings during test.
        /// </summary>
        [TestParameter(Name = "DISPLAY_WARNINGS", Units = "Yes/No", DefaultValue = "Yes", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Display Prompt warnings for measurements exceeding certain threshold")]
        public YesNoParameter DisplayWarnings { get; set; }

        /// <summary>
        /// Measurement Processing Resistors for power received from RF signal source.
        /// Use this spec token for the measure process MeasCodeName, Unit, and Limits (high/low).
        /// </summary>
        [TestParameter(Name = "SIGNAL_LEVEL", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, 
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", 
            Description = "Rx signal level measure parameters.")]
        public virtual MeasureProcessing.MeasureProcessParameters MeasureProcessRxSignal { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public RadiatedRxParameters()
            : base()
        {
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        public RadiatedRxParameters(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update the size of all array based test parameters.
        /// Call this method any time you change the size of signals or sub tests.
        /// </summary>
        // Since there are no arrays in this class, we don't need to override this function
        public override void UpdateArraySizes()
        {
            // Defers to the base only; this class holds no array parameters of its own to resize.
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
            // There are no arrays here to check, so validation always succeeds with an empty
            // message.
            errorMessage = string.Empty;
            return true;
        }


        /// <summary>
        /// Auto builds the TestSpec measurement codes when the measurement code name is changed.
        /// </summary>
        // Since we only have a single set meas code spec at this time, we don't need to override this function
        protected override void AutoBuildTestSpecMeasCodes()
        {
            // Only the base codes are built; none of the specs here need a per-signal or per-band
            // code.
            base.AutoBuildTestSpecMeasCodes();
        }


        /// <summary>
        /// Auto builds the upper and lower limits for all TestSpecs.
        /// </summary>
        // Since we don't have any hard-coded limits with this set, we don't need to override this function
        protected override void AutoBuildTestSpecLimits()
        {
            // Limits come only from the base and configuration; this class hard-codes no limits.
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// Disables parameters not needed at this time.
        /// </summary>
        // The current operating mode for the test will dictate with parameters are required and which ones aren't needed
        protected override void DisableParametersNotBeingUsed()
        {
            // The base runs first so the mode-specific enabling below has the final say over these
            // parameters.
            base.DisableParametersNotBeingUsed();

            // If we are characterizing, we need to know the antenna being used to get the signal levels
            if (OperatingMode != operatingMode.Characterize)
            {
                // The antenna name is only read when characterizing, so in every other mode it is
                // hidden from configuration.
                DisableParameter(Parameters.GetPropertyName<string>(() => AntennaName));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName<string>(() => AntennaName));
            }

            // Only used in a cal
            if (OperatingMode == operatingMode.Calibrate)
            {
                // The override spec and the verify tolerance apply only after a calibration, so
                // they are enabled in Calibrate mode alone.
                EnableParameter(Parameters.GetPropertyName<TestSpec>(() => this.CalibrationOverRideSpec));
                EnableParameter(Parameters.GetPropertyName<double>(() => this.CalibrationErrorTolerance));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName<TestSpec>(() => this.CalibrationOverRideSpec));
                DisableParameter(Parameters.GetPropertyName<double>(() => this.CalibrationErrorTolerance));
            }

            // Only used in the characterization sweep
            if (OperatingMode == operatingMode.CharacterizationSweep)
            {
                // Start, stop and step are used together to build the sweep, so all three are
                // enabled or disabled as a group.
                EnableParameter(Parameters.GetPropertyName<double>(() => this.SweepStartDownlinkLevel));
                EnableParameter(Parameters.GetPropertyName<double>(() => this.SweepStopDownlinkLevel));
                EnableParameter(Parameters.GetPropertyName<double>(() => this.SweepStepSize));
            }
            else
            {
                // Outside the sweep mode these three are disabled even though they are marked
                // required in the data container.
                DisableParameter(Parameters.GetPropertyName<double>(() => this.SweepStartDownlinkLevel));
                DisableParameter(Parameters.GetPropertyName<double>(() => this.SweepStopDownlinkLevel));
                DisableParameter(Parameters.GetPropertyName<double>(() => this.SweepStepSize));
            }
        }

        #endregion
    }
}
