/*
 * Declares the parameters for a step that connects to QPST automation on a port. It can optionally
 * stop and restart QPST or disconnect the device first, and it sets the delays that follow each
 * action. The delays are doubles, so fractional seconds can be configured. Each delay tied to a
 * switch depends on it through DependentParameters, so it matters only when that switch is true.
 * Every override forwards to TestParameters, and both constructors run the empty CustomInitialize.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 420,1591

namespace BriveDor
{
    /// <summary>
    /// Parameters for connecting to the QPST automation server, with optional restart and
    /// disconnect steps before the connection.
    /// </summary>
    [Serializable()]
    public class QualcommQpstConnectBlanParameters : TestParameters
    {
        /// <summary>
        /// PORT is an int with a default of 11008. No ValidRangeList is declared for it here,
        /// unlike XTT_INDEX in the load parameters.
        /// </summary>
        [TestParameter(Name = "PORT", Units = "", DefaultValue = "11008", 
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description="Port number to connect to.")]
        public int Port
        { get; set; }

        /// <summary>
        /// All delay values are in seconds.
        /// </summary>
        [TestParameter(Name = "DELAY_AFTER_STARTING_QPST", Units = "", DefaultValue = "5", 
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Delay, in seconds, after starting QPST.")]
        public double DelayAfterStartingQPST
        { get; set; }

        /// <summary>
        /// Used only when RESTART_QPST is true; the dependency disables it otherwise.
        /// </summary>
        [TestParameter(Name = "DELAY_AFTER_STOPPING_QPST", Units = "", DefaultValue = "3",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            DependentParameters = "RESTART_QPST=true",
            Description = "Delay, in seconds, after stopping QPST.")]
        public double DelayAfterStoppingQPST
        { get; set; }

        /// <summary>
        /// Used only when DISCONNECT_IF_CONNECTED is true.
        /// </summary>
        [TestParameter(Name = "DELAY_AFTER_DISCONNECT", Units = "", DefaultValue = "1",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            DependentParameters = "DISCONNECT_IF_CONNECTED=true",
            Description = "Delay, in seconds, after disconnecting DUT.")]
        public double DelayAfterDisconnect
        { get; set; }

        /// <summary>
        /// The default of false leaves an existing QPST automation connection untouched.
        /// </summary>
        [TestParameter(Name = "RESTART_QPST", Units = "", DefaultValue = "false",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "-- not suggested true -- If QPST Automation is currently connected, set to true to disconnect client")]
        public bool RestartQPST
        { get; set; }

        /// <summary>
        /// This switch controls DELAY_AFTER_DISCONNECT through DependentParameters. With the
        /// default of false, that delay is not used.
        /// </summary>
        [TestParameter(Name = "DISCONNECT_IF_CONNECTED", Units = "", DefaultValue = "false",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "-- not suggested true --If DUT is currently connected, , set to true ")]
        public bool DisconnectIfConnected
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
        public QualcommQpstConnectBlanParameters()
        {
            CustomInitialize();
        }
        /// <summary>
        /// Adds no checks beyond the base validation. Any rules on these values come only from
        /// their attributes.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public QualcommQpstConnectBlanParameters(SerializationInfo info, StreamingContext context)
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
        /// Always returns true with an empty message, because this class declares no array
        /// parameters.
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
