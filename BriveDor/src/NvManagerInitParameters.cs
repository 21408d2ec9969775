/*
 * Holds the NV manager start-up settings as properties tagged with TestParameter attributes, which
 * give each setting its token name, default value, valid range, and whether it is configurable or
 * a site parameter. Both constructors end by calling CustomInitialize, so normal construction and
 * deserialization go through the same step. Validation adds a 1-to-2 range check on the two
 * version settings on top of the base check. The class has no array parameters, so array
 * validation always passes, and the other overrides only call the base.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Parameters for NV manager start-up: default file choice, RF path and APT versions, and the
    /// sub-system DLL type.
    /// </summary>
    [Serializable]
    public class NvManagerInitParameters : TestParameters
    {
        /// <summary>
        /// Both member names appear in the SUBSYS_DLL_TYPE ValidRangeList and one is its default,
        /// so renaming a member means changing those strings too.
        /// </summary>
        public enum SubSysDllType
        {
            Cal5gSubSysDll,
            Cal2G3G4G5GFR1SubSysDll
        };
        #region Parameter Properties
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Shares the Status_No_Stat_Analysis spec group with STATUS above.
        /// </summary>
        [TestParameter(Name = "DEFAULT_FILE_VERSION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Default file version spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec DefaultFileVersionSpec { get; set; }

        /// <summary>
        /// Defaults to false and is not required in the data container, unlike most settings here.
        /// </summary>
        [TestParameter(Name = "WRITE_NV", Units = "", DefaultValue = "false", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "", DependentParameters = "", Description = "Option to write the default file immediately after reading")]
        public Boolean WriteNv { get; set; }

        /// <summary>
        /// The value is read from the site parameters and the setter drops any assignment, so
        /// writes have no effect.
        /// </summary>
        [TestParameter(Name = "DEFAULT_FILE_COLUMN", Units = "", DefaultValue = "", SiteParameter = true, Configurable = true, RequiredInDataContainer = true,
           ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public ModelFileColumns ModelFileColumn
        {
            // The cast assumes the site value for DEFAULT_FILE_COLUMN comes back as a
            // ModelFileColumns.
            get { return (ModelFileColumns)GetSiteParameterValue("DEFAULT_FILE_COLUMN", typeof(ModelFileColumns)); }
            set { }
        }

        /// <summary>
        /// Carries no TestParameter attribute, unlike the properties around it, so it has no token
        /// name, default or range.
        /// </summary>
        public Boolean useFtmRfnvCommands { get; set; }

        /// <summary>
        /// The enum names stand for the suffix strings used by PREFERRED_NV_ITEM_SUFFIX.
        /// </summary>
        public enum _I_I_I { _I, _I_I };
        /// <summary>
        /// The default "_I" is the first enum member's name; only the two member names are
        /// accepted.
        /// </summary>
        [TestParameter(Name = "PREFERRED_NV_ITEM_SUFFIX", Units = "", DefaultValue = "_I", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "", DependentParameters = "", Description = "Due to an error in the Qualcomm NvDefinition.xml file, some items had to be replaced.  In these cases, Qualcomm uses two _I strings at the end of the item name.  For 8960PRO phones going forward, this token should be set to _I_I, _I is for backwards compatibility to 8960 products")]
        public _I_I_I PreferredNvItemSuffix { get; set; }

        /// <summary>
        /// Defaults to false; the description asks that it stay false when the file is saved.
        /// </summary>
        [TestParameter(Name = "PROMPT_TO_OVERRIDE_DEFAULT_FILE", Units = "", DefaultValue = "false", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "", DependentParameters = "", Description = "This token should always be set to false when saved in the .tec file.  At runtime if an engineer wants to test a different default file, they can set this to true and it will prompt to select a file.")]
        public Boolean promptToOverrideDefault { get; set; }

        /// <summary>
        /// Only 1 and 2 are valid; AreAllParameterValuesValid checks the same range in code.
        /// </summary>
        [TestParameter(Name = "GET_RF_PATH_INFORMATION_VERSION", Units = "", DefaultValue = "1", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = ">=1and<=2", DependentParameters = "",
            Description = "1 = All Qualcomm Platforms up to and including MPSS.AT (Atlas).  2 = All Qualcomm Platforms after and including MPSS.HE (Hercules)")]
        public Int32 GetRfPathInformationVersion { get; set; }

        /// <summary>
        /// Same 1-to-2 range as GET_RF_PATH_INFORMATION_VERSION, and AreAllParameterValuesValid
        /// checks it in code as well.
        /// </summary>
        [TestParameter(Name = "QC_APT_CHAR_AND_PA_PARAM_VERSION", Units = "", DefaultValue = "1", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = ">=1and<=2", DependentParameters = "",
            Description = "1 = All Qualcomm Platforms up to and including MPSS.AT (Atlas).  2 = All Qualcomm Platforms after and including MPSS.HE (Hercules)")]
        public Int32 QcAptCharAndPaParamVersion { get; set; }

        /// <summary>
        /// Defaults to Cal5gSubSysDll; the range list allows only the two enum names.
        /// </summary>
        [TestParameter(Name = "SUBSYS_DLL_TYPE", Units = "", DefaultValue = "Cal5gSubSysDll", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "Cal5gSubSysDll,Cal2G3G4G5GFR1SubSysDll", DependentParameters = "",
            Description = "Cal5gSubSysDll or Cal2G3G4G5GFR1SubSysDll")]
        public SubSysDllType GetSubSysDllType { get; set; }

        #endregion Parameter Properties
        #region Backend_Properties

        /// <summary>
        /// Configurable is false, so this sits with the backend values rather than the user
        /// settings.
        /// </summary>
        [TestParameter(Name = "DEFAULT_FILE_NAME", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string RfDefaultFileName { get; set; }
        #endregion Backend_Properties
        #region Constructors
        /// <summary>
        /// A backend value that is not configurable; it is filled in when the test runs.
        /// </summary>
        [TestParameter(Name = "QDART_RUNTIME_DLL_LOCATION_IN_XTT", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string QsprRuntimeDllLocation { get; set; }

        /// <summary>
        /// CustomInitialize is empty, so construction leaves every property at its type default.
        /// </summary>
        public NvManagerInitParameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// The base restores the stored values before CustomInitialize runs.
        /// </summary>
        public NvManagerInitParameters(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Starts from the base result and can only lower it to No. If both versions are out of
        /// range, only the last message stays.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            // The base result and message come first; the checks below can only replace them with
            // a failure.
            ParametersValid allParametersValid = base.AreAllParameterValuesValid(out errorMessage);

            // Example: a value of 3 sets the message "...given value is 3" and turns a base Yes
            // into No.
            if (GetRfPathInformationVersion < 1 || GetRfPathInformationVersion > 2)
            {
                errorMessage = string.Format("GET_RF_PATH_INFORMATION_VERSION parameter must have a value of 1 or 2, given value is {0}", GetRfPathInformationVersion);
                allParametersValid = ParametersValid.No;
            }

            // Runs after the first check, so with values 0 and 3 the message names only
            // QC_APT_CHAR_AND_PA_PARAM_VERSION.
            if (QcAptCharAndPaParamVersion < 1 || QcAptCharAndPaParamVersion > 2)
            {
                errorMessage = string.Format("QC_APT_CHAR_AND_PA_PARAM_VERSION parameter must have a value of 1 or 2, given value is {0}", QcAptCharAndPaParamVersion);
                allParametersValid = ParametersValid.No;
            }

            return allParametersValid;
        }
        #endregion Constructors
        #region Member Functions
        /// <summary>
        /// Put in additional non-TestParameter defaults here
        /// </summary>
        protected override void CustomInitialize()
        { }

        public override void UpdateArraySizes()
        {
            // No arrays are declared here, so only the base sizing runs.
            base.UpdateArraySizes();
        }

        public override bool ValidateArraySizes(out string errorMessage)
        {
            // With no array parameters there is nothing to compare, so the result is always true
            // with an empty message.
            errorMessage = String.Empty;
            return (true);
        }

        protected override void AutoBuildTestSpecMeasCodes()
        {
            // No meas codes are added beyond what the base builds.
            base.AutoBuildTestSpecMeasCodes();
        }

        protected override void AutoBuildTestSpecLimits()
        {
            // No limits are added beyond what the base builds.
            base.AutoBuildTestSpecLimits();
        }

        protected override void DisableParametersNotBeingUsed()
        {
            // Nothing is disabled beyond what the base chooses.
            base.DisableParametersNotBeingUsed();
        }

        #endregion Member Functions
    }
}
