/*
 * Holds the configurable settings for the Bluetooth set-up steps: six Yes/No Perform switches, the
 * firmware type to download and an overall status spec. Each is described to the test framework
 * through a TestParameter attribute. The set-up routine acts on each switch that is Yes and
 * rejects a run where IsNoActionBeingPerformed is true. DisableParametersNotBeingUsed ties
 * FirmwareType to PerformFwDownload, while the array and spec overrides defer to the
 * TestParameters base.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using ZendaZa;
using Moto;

namespace BriveDor
{
    /// <summary>
    /// Serializable, with a SerializationInfo constructor below, so the framework can persist and
    /// restore a parameter set.
    /// </summary>
    [Serializable]
    public class bluetoothCommonInitParameters : TestParameters
    {

        #region Test Parameter Properties
        /// <summary>
        /// Required, with an empty default, like the test-mode, daemon-enable and firmware-download
        /// flags. The daemon-disable and turn-off flags instead default to No and are not required.
        /// </summary>
        [TestParameter(
            Name = "PERFORM_HCI_RESET",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Perform HCI reset command (Yes/No).")]
        public YesNoParameter PerformHciReset { get; set; }

        [TestParameter(
            Name = "PERFORM_HCI_TEST_MODE_ENABLE",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Perform HCI test mode and enable commands (Yes/No).")]
        public YesNoParameter PerformHciTestModeEnable { get; set; }

        [TestParameter(
            Name = "PERFORM_FTM_DAEMON_ENABLE",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Perform FTM daemon enable command which is needed for some Qualcomm products to run Bluetooth HCI commands (Yes/No).")]
        public YesNoParameter PerformFtmDaemonEnable { get; set; }

        [TestParameter(
            Name = "PERFORM_FTM_DAEMON_DISABLE",
            Units = "",
            DefaultValue = "No",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Perform FTM daemon disable command which may be needed for future tests if FTM daemon is running from previous testing.")]
        public YesNoParameter PerformFtmDaemonDisable { get; set; }

        [TestParameter(
           Name = "PERFORM_FW_DOWNLOAD",
           Units = "",
           DefaultValue = "",
           SiteParameter = false,
           Configurable = true,
           RequiredInDataContainer = true,
           ValidRangeList = "",
           DependentParameters = "",
           Description = "Perform bluetooth firmware download (Yes/No).")]
        public YesNoParameter PerformFwDownload { get; set; }

        [TestParameter(
            Name = "PERFORM_BLUETOOTH_TURN_OFF",
            Units = "",
            DefaultValue = "No",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Perform Bluetooth turn off.")]
        public YesNoParameter PerformBluetoothTurnOff { get; set; }

        /// <summary>
        /// The set-up routine reads this only when PerformFwDownload is Yes; Test and Normal each
        /// select a firmware download action.
        /// </summary>
        [TestParameter(
            Name = "FIRMWARE_TYPE",
            Units = "",
            DefaultValue = "Test",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Bluetooth firmware type to download.")]
        public BluetoothFirmwareType FirmwareType { get; set; }

        /// <summary>
        /// Carries the step's overall pass/fail spec, grouped under SpecGroup.Status with P/F
        /// units.
        /// </summary>
        [TestParameter(
           Name = "STATUS",
           Units = "P/F",
           DefaultValue = "",
           SiteParameter = false,
           Configurable = true,
           RequiredInDataContainer = true,
           ValidRangeList = "",
           DependentParameters = "",
           Description = "Test overall status spec.",
           SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        #endregion


        #region Test Parameter Methods

        // Constructors
        public bluetoothCommonInitParameters() : base()
        {
            // Both constructors end in CustomInitialize, which is empty, so a deserialized
            // instance is prepared the same way as a new one.
            CustomInitialize();
        }

        public bluetoothCommonInitParameters(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
        }

        /// <summary>
        /// UpdateArraySizes allows a PEs to re-size arrays to use the number
        /// of elements sent by user for those arrays.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// There are no array parameters, so validation succeeds with an empty message.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        // Containerize Measured variable for Status Spec, can add additional measured variables to spec as needed.
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        // Add any spec limits here as needed.
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// If the Firmware type is not going to be used, disable it so that this parameter is not used by the PE
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // The base runs first, then FirmwareType is disabled when PerformFwDownload is No.
            // This matches the routine, which reads FirmwareType only in its download branch. Any
            // other value, including Yes, enables FirmwareType.
            base.DisableParametersNotBeingUsed();

            if (PerformFwDownload == YesNoParameter.No )
                this.DisableParameter( Parameters.GetPropertyName(() => FirmwareType) );
            else
                this.EnableParameter( Parameters.GetPropertyName(() => FirmwareType) );

            return;
        }

        /// <summary>
        /// True only when none of the six Perform flags equals Yes; a flag holding any other value
        /// counts as no action. For example, all six set to No gives true, and the set-up routine
        /// then throws TestParameterIsInvalid.
        /// </summary>
        public Boolean IsNoActionBeingPerformed
        {
            get
            {
                if(PerformBluetoothTurnOff == YesNoParameter.Yes ||
                    PerformFtmDaemonDisable == YesNoParameter.Yes ||
                    PerformFtmDaemonEnable == YesNoParameter.Yes ||
                    PerformFwDownload == YesNoParameter.Yes ||
                    PerformHciReset == YesNoParameter.Yes ||
                    PerformHciTestModeEnable == YesNoParameter.Yes)
                {
                    return false;
                }
                
                return true;
            }
        }

        #endregion Test Parameter Methods
    }
}
