using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Parameter set for the QPST diagnostic connect. The TestParameter attributes name each value
    /// and give its default and dependencies.
    /// </summary>
    [Serializable]
    public class QualcommQpstConnectDiagParameters : TestParameters
    {
        /// <summary>
        /// Device interface type to connect.
        /// </summary>
        [TestParameter(
            Name = "INTERFACE_TYPE",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Device interface type to connect.")]
        public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType
        {
            // Which device interface the connect targets; it has no default, so the caller must
            // set it.
            get;
            set;
        }

        /// <summary>
        /// Delay after starting QPST
        /// </summary>
        [TestParameter(
            Name = "DELAY_AFTER_STARTING_QPST",
            Units = "",
            DefaultValue = "5",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            Description = "Delay, in seconds, after starting QPST.")]
        public double DelayAfterStartingQPST
        {
            // Seconds to wait once QPST has started, giving it time to come up before it is used.
            get;
            set;
        }

        /// <summary>
        /// Delay after Stopping QPST
        /// </summary>
        [TestParameter(
            Name = "DELAY_AFTER_STOPPING_QPST",
            Units = "",
            DefaultValue = "3",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            DependentParameters = "RESTART_QPST=true",
            Description = "Delay, in seconds, after stopping QPST.")]
        public double DelayAfterStoppingQPST
        {
            // Only applies when RESTART_QPST is true, as its DependentParameters states.
            get;
            set;
        }

        /// <summary>
        /// Delay after Disconnect DUT
        /// </summary>
        [TestParameter(
            Name = "DELAY_AFTER_DISCONNECT",
            Units = "",
            DefaultValue = "1",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            DependentParameters = "DISCONNECT_IF_CONNECTED=true",
            Description = "Delay, in seconds, after disconnecting DUT.")]
        public double DelayAfterDisconnect
        {
            // Only applies when DISCONNECT_IF_CONNECTED is true; it is the pause after the device
            // is disconnected.
            get;
            set;
        }

        /// <summary>
        /// If QPST Automation is currently connected, set to true to disconnect client
        /// </summary>
        [TestParameter(
            Name = "RESTART_QPST",
            Units = "",
            DefaultValue = "false",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            Description = "-- not suggested true -- If QPST Automation is currently connected, set to true to disconnect client")]
        public bool RestartQPST
        {
            // When true, QPST is stopped and started again, so both the stopping and starting
            // delays apply.
            get;
            set;
        }

        /// <summary>
        /// If DUT is currently connected, , set to true 
        /// </summary>
        [TestParameter(
            Name = "DISCONNECT_IF_CONNECTED",
            Units = "",
            DefaultValue = "false",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            Description = "-- not suggested true --If DUT is currently connected, , set to true ")]
        public bool DisconnectIfConnected
        {
            get;
            set;
        }

        /// <summary>
        /// Test overall status spec.
        /// </summary>
        [TestParameter(
            Name = "STATUS",
            Units = "P/F",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        {
            // Status limits checked against the result code; callers here pass 0 to 0, so only 0
            // passes.
            get;
            set;
        }
        /// <summary>
        /// Zero parameter constructor - generated code
        /// </summary>
        public QualcommQpstConnectDiagParameters()
        {
            // Both constructors run CustomInitialize, so any setup added there applies to new and
            // deserialized instances alike.
            CustomInitialize();
        }
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        /// <summary>
        /// Constructor required by serialization - generated code
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public QualcommQpstConnectDiagParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Called by both constructors - generated code
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        /// <summary>
        /// Array sizes must be updated before parameters are manipulated/accessed - generated code
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Used to validate array sizes; if user macros are desired use this method to create and empty the arrays. - generated code
        /// </summary>
        /// <param name="errorMessage">Returns error message when arrays and parameters do not match; arrays are modifed when errors are returned.</param>
        /// <returns>true for success false for failure - generated code</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Always reports success because this parameter set has no arrays to check.
            errorMessage = String.Empty;

            return true;
        }

        /// <summary>
        /// Auto builds MeasCodes for testSpec parameters if none were manually created. - generated code
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Auto builds Interval for each limit in the test spec param - generated code
        /// </summary>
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
