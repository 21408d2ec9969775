/*
 * Declares the parameters for a step that ends a QPST automation session: one switch for closing
 * the client at exit and an overall status spec. All overrides pass through to TestParameters.
 * Both constructors call the empty CustomInitialize, so deserialized and new instances start
 * alike.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 420,1591

namespace BriveDor
{
    /// <summary>
    /// Parameters for disconnecting from QPST automation.
    /// </summary>
    [Serializable()]
    public class QualcommQpstDisconnectBlanParameters : TestParameters
    {
        /// <summary>
        /// The units and default values are set differently here than in the other parameter
        /// classes: units is "false" and the default is empty.
        /// </summary>
        [TestParameter(Name = "CLOSE_QPST_CLIENT_ON_EXIT", Units = "false", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description="Close QPST Automation client at the end of this test.")]
        public bool CloseQpstClientOnExit
        { get; set; }

        /// <summary>
        /// The overall status spec is grouped under SpecGroup.Status and declared the same way as
        /// in the other parameter classes.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        { get; set; }

        // Constructor
        public QualcommQpstDisconnectBlanParameters()
        {
            CustomInitialize();
        }
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public QualcommQpstDisconnectBlanParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }
        protected override void CustomInitialize()
        {
        }
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }
        /// <summary>
        /// No array parameters are declared, so this size check always succeeds with an empty
        /// message.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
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
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }
    }
}
