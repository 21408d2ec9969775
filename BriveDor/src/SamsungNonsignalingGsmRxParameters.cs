using System;
using System.Linq;


using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor {
    /// <summary>
    /// Parameter set for a GSM receive test. Each property marked with TestParameter is shown in
    /// the UI and stored by the Nex test framework, so its Name string, not the property name, is
    /// the key used in saved plans.
    /// </summary>
    [Serializable]
    public class SamsungNonsignalingGsmRxParameters : TestParameters {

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
            // Band must be set, since RequiredInDataContainer is true and DefaultValue is empty.
            // ValidRangeList limits the choice to the six GSM bands listed.
            get;
            set;
        }
        /// <summary>
        /// Only one channel is held here, although the Description speaks of an array.
        /// ValidRangeList "&gt;0" rejects channel 0.
        /// </summary>
        [TestParameter(Name = "TCHANNEL", Units = "TCH", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public ushort Channel
        {
            get;
            set;
        }
        /// <summary>
        /// The three enable flags default to true and are not required in the data container, so a
        /// plan that omits them runs every receive measurement.
        /// </summary>
        [TestParameter(Name = "ENABLE_RX_LEVEL", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
                   ValidRangeList = "", DependentParameters = "", Description = "Enable RX Level Test.")]
        public bool b_rxlevel
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_RX_BER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
           ValidRangeList = "", DependentParameters = "", Description = "Enable RX BER Test.")]
        public bool b_rxber
        {
            get;
            set;
        }
        [TestParameter(Name = "ENABLE_RX_RSSI", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "", DependentParameters = "", Description = "Enable RX RSSI Test.")]
        public bool b_rxrssi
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
            // Overall pass/fail spec. Every test must define a Status spec, and SpecGroup.Status
            // marks this one as that spec.
            get;
            set;
        }
        #endregion

        //
        // Constructor.
        //

        public SamsungNonsignalingGsmRxParameters() {
            // The same CustomInitialize call is made in the deserialization constructor, so
            // anything added there runs both for new objects and for reloaded ones.
            CustomInitialize();
        }

        //
        // Method used to perform any parameter value checking across different parameters.  This function is called
        // whenever the InitializeParameters() method is called on the test class (this is done at test run-time as
        // well as when the TestSpecification database is written).
        //

        #region Test Plan Specific Parameter Checking Methods
        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage) {
            // No checks across parameters are added here. Validity rests entirely on the base
            // class and the attribute ranges.
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        #endregion

        //
        // Deserialization constructor.
        //

        /// <summary>
        /// Constructor used by .Net serialization to deserialize this class.
        /// </summary>
        public SamsungNonsignalingGsmRxParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            // The base constructor restores the stored values first, so CustomInitialize sees the
            // reloaded parameter values.
            CustomInitialize();
        }
        protected override void CustomInitialize() {
        }

        #region "Parameter/Spec Array Size Updater Methods"
        public override void UpdateArraySizes() {
            base.UpdateArraySizes();
        }
        /// <summary>
        /// Always reports sizes as valid with an empty message. There are no array parameters here
        /// that could get out of step.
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
        // of your own custom code to them.  If you don't the SamsungNonsignalingGsmRxParameters.xml file will not be
        // parsed correctly.
        //     
        protected override void AutoBuildTestSpecMeasCodes() {
            // Any code added here must come after this base call, otherwise the plan's XML file is
            // not parsed correctly.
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
        /// Returning true means RunTest is always called. Individual measurements are switched off
        /// only through the enable flags.
        /// </summary>
        public override Boolean CheckIfTestShouldRun() {
            // Always run the test.  If set to false, RunTest won't get called...
            return (true);
        }
        #endregion

    }
}
