/*
 * Declares ten configurable, non-site tokens for RF object setup through TestParameter attributes,
 * with every token except the USB network flag required in the data container. Both constructors
 * end in an empty CustomInitialize, so nothing is assigned at construction beyond property
 * defaults and whatever the base restores. Validation, array sizing and spec building go to
 * TestParameters, except ValidateArraySizes, which reports success.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Parameter set for RF object initialisation. It holds the line index, logging switches, the
    /// parameter file location, stop-at-fail and power-machine flags, and the device cache.
    /// </summary>
    [Serializable]
    public class SamsungRfObjectInitParameters : TestParameters
    {
        /// <summary>
        /// There is no default value, so the line index is expected from the configuration. The int
        /// property is 0 until it is assigned.
        /// </summary>
        [TestParameter(Name = "LINE_INDEX", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "")]
        public int Rf_Line_Index { get; set; }

        /// <summary>
        /// Default 0. The meaning of the other values is decided by whoever consumes this token.
        /// </summary>
        [TestParameter(Name = "LOG_SAVE", Units = "", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "")]
        public int logSave { get; set; }

        /// <summary>
        /// The default is 0, as for LOG_SAVE. Nothing in this class checks the range of either
        /// value.
        /// </summary>
        [TestParameter(Name = "LOG_THREAD", Units = "", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "")]
        public int logThread { get; set; }

        /// <summary>
        /// The default is empty and there is no valid-range list. This class applies no check of
        /// its own to the path. The file name inside it is a separate token, RF_PARAM_CFG_FILE.
        /// </summary>
        [TestParameter(Name = "RF_PARAMETER_PATH", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "")]
        public string Rf_Param_Path { get; set; }

        /// <summary>
        /// If no file is configured, port_loss_config.txt is used.
        /// </summary>
        [TestParameter(Name = "RF_PARAM_CFG_FILE", Units = "", DefaultValue = "port_loss_config.txt", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "")]
        public string Rf_ParamCfg_File { get; set; }

        /// <summary>
        /// This Yes/No token has an empty default. As an auto-property it holds the enum's zero
        /// value until it is assigned.
        /// </summary>
        [TestParameter(Name = "RF_STOP_AT_FAIL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "")]
        public YesNoParameter RfStopAtFail { get; set; }

        /// <summary>
        /// This token is declared like RF_STOP_AT_FAIL: required in the data container, with no
        /// default supplied.
        /// </summary>
        [TestParameter(Name = "USE_POWER_MACHINE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "")]
        public YesNoParameter usePowerMachine { get; set; }

        /// <summary>
        /// STATUS has units P/F and belongs to the Status spec group, which it shares with CACHE.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// The cache is an interface-typed token, but it is still marked required and configurable
        /// like the plain-value tokens.
        /// </summary>
        [TestParameter(Name = "CACHE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cache to store device information.", SpecGroup = SpecGroup.Status)]
        public ZendaZa.ICache Cache { get; set; }

        /// <summary>
        /// Selects the Pritatro USB network interface instead of default COM port communication
        /// when the RF library is created.
        /// </summary>
        [TestParameter(Name = "USE_MOTO_USB_NET_PORT", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseMotoUsbNetPortToCommunicateWithPhone { get; set; }

        /// <summary>
        /// The deserialization constructor makes the same call, so new and restored instances go
        /// through the same hook.
        /// </summary>
        public SamsungRfObjectInitParameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// No rule is added for the tokens declared here. The result and the error message come
        /// from the base.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// The base restores serialized fields before CustomInitialize runs, so anything set there
        /// would override restored values.
        /// </summary>
        public SamsungRfObjectInitParameters(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Nothing is set here, so LOG_SAVE, LOG_THREAD and the other tokens keep their property
        /// defaults until configured.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        /// <summary>
        /// This and the three spec-building overrides below only call the base, so their behaviour
        /// rests on TestParameters.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// There are no array parameters here, so validation always passes with an empty message.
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
