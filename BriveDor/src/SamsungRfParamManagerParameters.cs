/*
 * Declares the parameters for a step that reads RF defaults from a model-specific file: the model
 * file column, default file name, parameter name, an override prompt flag and the overall status
 * spec. Every override either defers to the base class or does nothing, so validation and spec
 * building behave as they do in TestParameters, except for the array-size check.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    [Serializable]
    public class SamsungRfParamManagerParameters : TestParameters
    {
        /// <summary>
        /// Not configurable, so only the default value or a data container can set it.
        /// </summary>
        [TestParameter(Name = "DEFAULT_FILE_COLUMN", Units = "", DefaultValue = "FLEX_FILE", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string ModelFileColumn { get; set; }

        [TestParameter(Name = "DEFAULT_FILE_NAME", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string RfDefaultFileName { get; set; }

        [TestParameter(Name = "PARAM_NAME", Units = "", DefaultValue = "PARAM", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string ParamName { get; set; }

        /// <summary>
        /// The description asks that this stay false in saved configuration and be set to true only
        /// at run time to choose another file.
        /// </summary>
        [TestParameter(Name = "PROMPT_TO_OVERRIDE_DEFAULT_FILE", Units = "", DefaultValue = "false", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "This token should always be set to false when saved in the .tec file.  At runtime if an engineer wants to test a different default file, they can set this to true and it will prompt to select a file.")]
        public bool promptToOverrideDefault { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        public SamsungRfParamManagerParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public SamsungRfParamManagerParameters(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Left empty, so both constructors add no defaults beyond the base class and the attribute
        /// defaults.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always reports valid sizes with an empty message, whatever the parameter values are.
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
