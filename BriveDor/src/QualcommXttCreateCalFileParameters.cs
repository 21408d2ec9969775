/*
 * Declares the parameters for creating a calibration file: a file prefix, whether to update the
 * current CalDb_Net.xml, whether to cache per-path results for a later step, a status spec, and
 * the source CalDB_NET.xml location. Every override passes through to TestParameters or, for array
 * sizes, returns success without checks.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class QualcommXttCreateCalFileParameters : TestParameters
    {
        /// <summary>
        /// Carries no TestParameter attribute, so it gets none of the name, default or description
        /// metadata the other properties have.
        /// </summary>
        public string ConversionExecutable
        {
            get;
            set;
        }
        [TestParameter(Name = "CAL_FILE_PREFIX", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cal File Prefix.")]
        public string CalFilePrefix { get; set; }

        [TestParameter(Name = "UPDATE_CURRENT", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "If set to yes, will update current cal file in ..//Databases//CalDb_Net.xml with new values.")]
        public YesNoParameter UpdateCurrent { get; set; }

        /// <summary>
        /// A bool whose attribute default is the string "false"; when true, per-path results are
        /// cached so that an additional test can write them to one file at the end of the recipe.
        /// </summary>
        [TestParameter(Name = "CACHE_RESULTS", Units = "", DefaultValue = "false", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cache each path results to be written to single file at end of recipe (requires additional test).")]
        public bool CacheResults { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Per its description, this may name one file, or two separated by ',' for the left and
        /// right side.
        /// </summary>
        [TestParameter(Name = "CalDbNetFile_To_Cache_CalLoss", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Source Location for CalDB_NET.xml file.  You can set two files corresponding to the left and right side separated by ','.")]
        public string CalDbNetFileToCacheCalLoss { get; set; }

        public QualcommXttCreateCalFileParameters() : base()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public QualcommXttCreateCalFileParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// Always true with an empty message, since no array-valued properties are declared.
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
