using System;
using System.Linq;


using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor {
    /// <summary>
    /// Parameter set for a GSM transmit test. It has the same band, channel and status layout as
    /// the receive test, plus nine measurement enable flags.
    /// </summary>
    [Serializable]
    public class SamsungNonsignalingGsmTxParameters : TestParameters {

        //
        // Nex AppPlan Interface used definitions...
        // Define each test parameter/spec here that you want to be displayed in the UI.
        // 
        // This should be the list of parameters//specs that are standard across to any instantiation of this
        // test class.  These parameters //specs are displayed in the UI all the time.
        //

        #region Test Specific Test Parameters
        //
        // By default the Channel test parameter is defined.  Test parameters and/or Specs
        // can be commented out or additional ones can be added as required.
        //
        // The TestParameter member provides the default value, units and property grid display characteristics
        // of the parameter.
        //
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "GSM900, GSM1800, GSM1900, GSM850, GSM400, GSMGT800", DependentParameters = "",
            Description = "RF band to perform calibration for.")]
        public RfBand Band
        {
            // Band is required and has no default. Only the six listed GSM bands are accepted.
            get;
            set;
        }
        [TestParameter(Name = "TCHANNEL", Units = "TCH", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort Channel
        {
            // This is one channel value even though the Description says array. The ">0" range
            // rejects 0.
            get;
            set;
        }
        /// <summary>
        /// All transmit enable flags default to true and are optional in the data container, so
        /// leaving them out enables every measurement.
        /// </summary>
        [TestParameter(Name = "ENABLE_MIN_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_minpower
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_MAX_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_maxpower
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_BURST_MARCH", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
          ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_burstMatch
        {
            // The property name differs from the stored Name ENABLE_BURST_MARCH. Saved plans use
            // the Name string, so renaming either side breaks the link with existing data.
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_SWITCH_SPECTRUM", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
         ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_switchSpectrum
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_MOD_SPECTRUM", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_moulationSpectrum
        {
            // The stored key is ENABLE_MOD_SPECTRUM, whatever the property is called.
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_FREQ_ERROR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_freqErr
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_PHASE_ERROR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_phaseErr
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_EVM", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_EVM
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_MAX_POWER_CURRENT", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_maxpowercurr
        {
            get;
            set;
        }

        //
        // Spec defintions.  At a minimum, Spec must have a "Status" spec defined.  Other specs can be defined as required.
        // This is how they are displayed in the property grid.
        //
        // The TestSpec member provides the default value, units, and select group characteristcs to group
        // related measurements together.
        //
        // When a spec is defined that is a UUT measurement, you can specify the following...
        //
        // MeasGroup              - Measurement for the active measurement code.
        // MeasAllGroups          - Measurement for all enabled measurement codes.
        // MeasMinGroup           - Minimum measurement for all enabled measurement codes.
        // MeasMaxGroup           - Maximum measurement for all enabled measurement codes.
        //
        // DefaultChipLimit       - Default limit for all enabled measurement codes.
        // DefaultPackageLimit    - Default limit for all enabled measurement codes.
        // DefaultDeviceLimit     - Default limit for all enabled measurement codes.
        // DefaultSiteLimit	      - Default limit for the active measurement code.
        // DefaultPassRangeLimit  - Default limit for the active measurement code.
        // DefaultPassMinimum     - Default limit for the active measurement code.
        //
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec{
            // This is the required Status spec that holds the overall pass/fail result.
            get;
            set;
        }
        #endregion

        //
        // Constructor.
        //
        public SamsungNonsignalingGsmTxParameters() {
            // The deserialization constructor also calls CustomInitialize, so both construction
            // paths stay in step.
            CustomInitialize();
        }

        //
        // Method used to perform any parameter value checking across different parameters.  This function is called
        // whenever the InitializeParameters() method is called on the test class (this is done at test run-time as
        // well as when the TestSpecification database is written).
        //

        #region Test Plan Specific Parameter Checking Methods
        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage) {
            // Validation comes only from the base class and the attribute ranges. There are no
            // cross-parameter rules.
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        #endregion

        //
        // Deserialization constructor.
        //
        /// <summary>
        /// Constructor used by .Net serialization to deserialize this class.
        /// </summary>
        public SamsungNonsignalingGsmTxParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            // CustomInitialize runs after the base class has restored the serialized values.
            CustomInitialize();
        }
        protected override void CustomInitialize() {
        }

        #region "Parameter/Spec Array Size Updater Methods"
        public override void UpdateArraySizes() {
            base.UpdateArraySizes();
        }
        /// <summary>
        /// Always returns true, because this set has no array parameters.
        /// </summary>
        public override Boolean ValidateArraySizes(out String errorMessage) {
            errorMessage = String.Empty;

            return (true);
        }
        #endregion
        #region "Test Specification Database Specific Methods"
        //
        // Method used when re-building the database.  RebuildDatabase.exe uses these methods to create
        // the Measurement Codes and Limits records for each test plan.
        // 
        // NOTE TO DEVELOPER: A call to base.XXX MUST be the first line in each method below, if you add any
        // of your own custom code to them.  If you don't the SamsungNonsignalingGsmTxParameters.xml file will not be
        // parsed correctly.
        //     
        protected override void AutoBuildTestSpecMeasCodes() {
            // Custom code must follow this base call, or the plan's XML file will not parse
            // correctly.
            base.AutoBuildTestSpecMeasCodes();
        }
        protected override void AutoBuildTestSpecLimits() {
            base.AutoBuildTestSpecLimits();
        }
        #endregion
        #region "Member Function Overrides"
        //
        // This function is called before RunTest() so that the plan //module can disable        
        // any test parameters parameters from recording results if necessary.
        //
        protected override void DisableParametersNotBeingUsed() {
            base.DisableParametersNotBeingUsed();
        }
        /// <summary>
        /// The test always runs. The enable flags decide which measurements are taken.
        /// </summary>
        public override Boolean CheckIfTestShouldRun() {
            // Always run the test.  If set to false, RunTest won't get called...
            return (true);
        }
        #endregion

    }
}
