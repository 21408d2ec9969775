using System;
using System.Linq;


using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor {
    /// <summary>
    /// Parameter set for a TD-SCDMA transmit test. Like the other sets, the band list accepts only
    /// GSM band names.
    /// </summary>
    [Serializable]
    public class SamsungNonsignalingTdscdmaTxParameters : TestParameters {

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
            // Required, with an empty default. The value must be one of the six GSM bands listed.
            get;
            set;
        }
        [TestParameter(Name = "TX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort TxChannel
        {
            // A single channel stored as TX_CHANNEL with no units. The ">0" range rejects 0.
            get;
            set;
        }
        /// <summary>
        /// All eleven enable flags default to true and are optional, so a plan without them runs
        /// every transmit measurement.
        /// </summary>
        [TestParameter(Name = "ENABLE_MAX_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_maxpower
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
        [TestParameter(Name = "ENABLE_FREQ_ERROR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
         ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_FreqErr
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_SEM", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_Sem
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_ACLR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_ACLR
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_OBW", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_OBW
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
        [TestParameter(Name = "ENABLE_LOOP_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
       ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_loop_power
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_CLPC", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_CLPC
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_PVT", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
        ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_PVT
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
            // Overall pass/fail spec that every test must define.
            get;
            set;
        }
        #endregion

        //
        // Constructor.
        //
        public SamsungNonsignalingTdscdmaTxParameters() {
            // The deserialization constructor repeats this call, keeping both paths the same.
            CustomInitialize();
        }

        //
        // Method used to perform any parameter value checking across different parameters.  This function is called
        // whenever the InitializeParameters() method is called on the test class (this is done at test run-time as
        // well as when the TestSpecification database is written).
        //

        #region Test Plan Specific Parameter Checking Methods
        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage) {
            // No cross-parameter rules are added. Validation is the base class plus the attribute
            // ranges.
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        #endregion

        //
        // Deserialization constructor.
        //
        /// <summary>
        /// Constructor used by .Net serialization to deserialize this class.
        /// </summary>
        public SamsungNonsignalingTdscdmaTxParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            // Serialized values are restored by the base constructor before CustomInitialize runs.
            CustomInitialize();
        }
        protected override void CustomInitialize() {
        }

        #region "Parameter/Spec Array Size Updater Methods"
        public override void UpdateArraySizes() {
            base.UpdateArraySizes();
        }
        /// <summary>
        /// Always true, because there are no array parameters.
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
        // of your own custom code to them.  If you don't the SamsungNonsignalingTdscdmaTxParameters.xml file will not be
        // parsed correctly.
        //     
        protected override void AutoBuildTestSpecMeasCodes() {
            // Custom code must come after this base call, or the plan's XML file will not parse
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
        /// The test always runs. Measurements are chosen only by the enable flags.
        /// </summary>
        public override Boolean CheckIfTestShouldRun() {
            // Always run the test.  If set to false, RunTest won't get called...
            return (true);
        }
        #endregion

    }
}
