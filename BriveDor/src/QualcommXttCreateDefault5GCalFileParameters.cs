/*
 * Declares the parameters for creating a default 5G calibration file: one loss in dB applied to
 * all frequencies, a status spec, and the path of the saved database file.
 * _5G_MMW_CREATE_DEFAULT_CAL_FILE fills all three, taking the loss from device settings and
 * pointing the path at CalDB_NET.xml in the factory test plan database folder. The overrides only
 * defer to TestParameters.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class QualcommXttCreateDefault5GCalFileParameters : TestParameters
    {
        /// <summary>
        /// The attribute default of 39.5 dB matches the fallback that
        /// _5G_MMW_CREATE_DEFAULT_CAL_FILE uses when its setting is absent.
        /// </summary>
        [TestParameter(Name = "DEFAULT_LOSS", Units = "dB", DefaultValue = "39.5", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Default loss level to enter for all frequencies.")]
        public double DefaultLoss { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// The caller stores here the full path of CalDB_NET.xml under the factory test plan
        /// database folder.
        /// </summary>
        [TestParameter(Name = "Default_Databases_File_Location", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Source Location for stationconfig.xml file")]
        public string SavedCalDbFileFullPath { get; set; }

        public QualcommXttCreateDefault5GCalFileParameters() : base()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public QualcommXttCreateDefault5GCalFileParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// Returns true without checks, since no array properties exist.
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
