using System;
using System.Linq;


using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor {
    /// <summary>
    /// Parameter set for a TD-SCDMA receive test. The band list still permits only GSM bands, so
    /// band validation follows that list, not the test's name.
    /// </summary>
    [Serializable]
    public class SamsungNonsignalingTdscdmaRxParameters : TestParameters {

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
            // Required, with no default. It must be one of the six GSM band names listed.
            get;
            set;
        }
        /// <summary>
        /// Stored under TX_CHANNEL with no units, even though this is a receive test. It holds one
        /// value, and "&gt;0" excludes 0.
        /// </summary>
        [TestParameter(Name = "TX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort TxChannel
        {
            get;
            set;
        }
        /// <summary>
        /// Both flags default to true and are optional, so omitting them enables BER and the RSSI
        /// loop.
        /// </summary>
        [TestParameter(Name = "ENABLE_BER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_ber
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_RSSI_LOOP", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
          ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_rssi_loop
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
            // Required overall pass/fail spec, marked by SpecGroup.Status.
            get;
            set;
        }
        #endregion

        //
        // Constructor.
        //
        public SamsungNonsignalingTdscdmaRxParameters() {
            // Both constructors call CustomInitialize, so setup added there also applies after
            // deserialization.
            CustomInitialize();
        }

        //
        // Method used to perform any parameter value checking across different parameters.  This function is called
        // whenever the InitializeParameters() method is called on the test class (this is done at test run-time as
        // well as when the TestSpecification database is written).
        //

        #region Test Plan Specific Parameter Checking Methods
        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage) {
            // Only the base class checks and the attribute ranges apply here.
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        #endregion

        //
        // Deserialization constructor.
        //
        /// <summary>
        /// Constructor used by .Net serialization to deserialize this class.
        /// </summary>
        public SamsungNonsignalingTdscdmaRxParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            // The base constructor fills in the stored values before CustomInitialize runs.
            CustomInitialize();
        }
        protected override void CustomInitialize() {
        }

        #region "Parameter/Spec Array Size Updater Methods"
        public override void UpdateArraySizes() {
            base.UpdateArraySizes();
        }
        /// <summary>
        /// Always valid, because no parameter here is an array.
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
        // of your own custom code to them.  If you don't the SamsungNonsignalingTdscdmaRxParameters.xml file will not be
        // parsed correctly.
        //     
        protected override void AutoBuildTestSpecMeasCodes() {
            // Keep the base call first. Otherwise the plan's XML file is not parsed correctly.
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
        /// RunTest is always reached. Measurements are switched off only through the flags.
        /// </summary>
        public override Boolean CheckIfTestShouldRun() {
            // Always run the test.  If set to false, RunTest won't get called...
            return (true);
        }
        #endregion

    }
}
