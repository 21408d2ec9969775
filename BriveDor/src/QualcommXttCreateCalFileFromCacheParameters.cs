/*
 * Declares the parameters for a step that creates a calibration file from cached results: a STATUS
 * spec and the location of the final generated pathloss file, both required in the data container.
 * Every override only forwards to the base class or, for array sizes, reports success. Validation
 * and enable/disable behaviour are therefore those of TestParameters.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class QualcommXttCreateCalFileFromCacheParameters : TestParameters
    {
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        [TestParameter(Name = "Final_Generated_Pathloss_File_Location", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cal File Prefix.")]
        public string FinalGeneratedPathlossFileLocation { get; set; }

        public QualcommXttCreateCalFileFromCacheParameters() : base()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Used when the parameters are deserialized; like the parameterless constructor, it calls
        /// CustomInitialize, which does nothing here.
        /// </summary>
        public QualcommXttCreateCalFileFromCacheParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// No array properties are declared, so this returns true with an empty message.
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
