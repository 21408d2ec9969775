/*
 * Defines the settings a connect step reads before it opens a session with the device. The
 * settings are a log folder, a connect mode, log switches and three port-filter strings, plus the
 * overall status spec. Each value is a property marked with a TestParameter attribute, and the
 * TestParameters base class works from those attributes. Every override here only passes the call
 * on to the base class, and both constructors run CustomInitialize, which is empty in this class.
 * So the attribute text is the only place to set defaults, names and descriptions for this step.
 */
using System;
using System.Runtime.Serialization;
using CSharpMtkMeta;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;

// This is a generated file.

namespace BriveDor
{
    /// <summary>
    /// Marked Serializable and given a SerializationInfo constructor, so saved parameter sets can
    /// be rebuilt through the base class.
    /// </summary>
    [Serializable]
    public class MtkMetaDutConnectParameters : TestParameters
    {
        /// <summary>
        /// The default value is a verbatim string, so the backslashes in the path are kept as
        /// written.
        /// </summary>
        [TestParameter(Name = "MTK_LOG_SAVE_PATH",
            Units = "", DefaultValue = @"C:\prod\log", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "MTK Log Save Path")]
        public string MtkLogSavePath { get; set; }

        /// <summary>
        /// The type is an enum from the CSharpMtkMeta driver, so a configured value has to match
        /// one of that enum's members.
        /// </summary>
        [TestParameter(Name = "MTK_CONNECT_MODE",
            Units = "", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "MTK Connect Mode")]
        public MtkMetaDriver.METAAPP_CONN_MODE_E MtkConnectMode { get; set; }

        /// <summary>
        /// The attribute Name and the property name are spelled differently; changing one does not
        /// change the other.
        /// </summary>
        [TestParameter(Name = "MTK_DLL_LOG_ENABLE",
            Units = "", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Enable MTK DLL log")]
        public Boolean MtkDlLogEnable { get; set; }

        [TestParameter(Name = "MTK_UART_LOG_ENABLE",
            Units = "", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Enable MTK UART log")]
        public Boolean MtkUartLogEnable { get; set; }

        [TestParameter(Name = "MTK_PC_USB_DRIVER_LOG_ENABLE",
            Units = "", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Enable MTK PC USB Driver log")]
        public Boolean MtkPcUsbDriverLogEnable { get; set; }

        /// <summary>
        /// Plain int code: 0 turns logging off, and 1 and 2 choose where the log goes. This class
        /// adds no range check, because AreAllParameterValuesValid only defers to the base.
        /// </summary>
        [TestParameter(Name = "MTK_MD_LOG_ENABLE",
            Units = "", DefaultValue = "0", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "0 disable; 1:ELT Port output 2:Modem log in SD card")]
        public int MtkMDLogEnable { get; set; }

        /// <summary>
        /// Uses the same 0/1/2 coding as MTK_MD_LOG_ENABLE, and this class does not check its range
        /// either.
        /// </summary>
        [TestParameter(Name = "MTK_MOBILE_LOG_ENABLE",
            Units = "", DefaultValue = "0", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "0 disable; 1:ELT Port output 2:Saving in SD card")]
        public int MtkMobileLogEnable { get; set; }

        /// <summary>
        /// The default value is a device-id pattern string kept exactly as written.
        /// </summary>
        [TestParameter(Name = "MTK_BROM_PORT_FILTER",
            Units = "", DefaultValue = "VID_0E8D&PID_0003", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "MTK BROM Port FILTER")]
        public string MtkBromPortFilter { get; set; }

        /// <summary>
        /// The default value holds two patterns separated by a space, so a single parameter can
        /// match more than one kind of device.
        /// </summary>
        [TestParameter(Name = "MTK_PRELOADER_PORT_FILTER",
            Units = "", DefaultValue = "VID_0E8D&PID_2000 VID_22D9&PID_0006", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "MTK Preloader Port FILTER")]
        public string MtkPreloaderPortFilter { get; set; }

        /// <summary>
        /// The default value is a long list of patterns separated by spaces. Add or remove entries
        /// by editing the space-separated list.
        /// </summary>
        [TestParameter(Name = "MTK_VCOM_PORT_FILTER",
            Units = "", DefaultValue = "VID_0E8D&PID_2040&MI_02 VID_0E8D&PID_2007 VID_0E8D&PID_2006&MI_02 VID_0BB4&PID_0005&MI_02 VID_1004&PID_6000 VID_22D9&PID_0006 VID_0E8D&PID_202D&MI_01 VID_0E8D&PID_2026&MI_02 VID_0E8D&PID_200E&MI_01",
            SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "MTK VCOM Port FILTER")]
        public string MtkVcomPortFilter { get; set; }


        //Define Your Parameters Here. Begin with TestParameter annotation
        [TestParameter(Name = "STATUS",
            Units = "P/F", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Builds a parameter set from scratch.
        /// </summary>
        public MtkMetaDutConnectParameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// Adds no validation of its own, so the log-mode codes and filter strings are checked only
        /// by whatever the base class checks.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Serialization constructor. The base restores the stored values first, and
        /// CustomInitialize runs after that.
        /// </summary>
        public MtkMetaDutConnectParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }


        /// <summary>
        /// Empty. Because both constructors call it, any default added here would also run after
        /// deserialization and could overwrite restored values.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        

        //NOTE: Please call UpdateArraySizes anytime TestParameters are updated dynamically
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always succeeds, because this parameter set has no array-valued parameters whose sizes
        /// could disagree.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Measurement codes come entirely from the base class.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// This class adds no limits beyond what the base class builds.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();

            // The AutoBuildTestSpecLimits method is overridden to provide the opportunity for 
            // instances to assign non-default limits based on parameters.
        }

        /// <summary>
        /// This class has no conditional parameters, so nothing beyond the base behaviour is
        /// disabled.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            

            // This method will be called when the class is loaded as well as at runtime.  It gives classes the
            // opportunity to disable parameters that are not relevant for the given situation.
            // NOTE: Disable means to set the Configurable and Required settability to false and remove from the exposed list.
            base.DisableParametersNotBeingUsed();
        }

    }
}
