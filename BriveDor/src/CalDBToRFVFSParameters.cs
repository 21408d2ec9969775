/*
 * Declares the serializable parameter set for a test step that works from a CalDB XML file, an XTR
 * file and two parallel string arrays, CalinfoTech and CalinfoPathName. CalinfoPathName sets the
 * array length: UpdateArraySizes resizes CalinfoTech to match it, while ValidateArraySizes only
 * reports a mismatch and changes nothing. The other overrides pass straight to TestParameters, and
 * both constructors end by running CustomInitialize.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;


namespace BriveDor
{
    [Serializable]
    public class CalDBToRFVFSParameters : TestParameters
    {
        #region Parameter Properties

        /// <summary>
        /// Each TestParameter attribute gives the configured name, units, default text and flags;
        /// all five properties here are configurable, not per site, and marked required in the data
        /// container.
        /// </summary>
        [TestParameter(Name = "QC_CALDB_PATH", Units = "", DefaultValue = "C:\\prod\\Databases\\CalDB_net.xml", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Location of Qualcomm CalDB_NET xml file")]
        public String QcCalDBPath { get; set; }

        [TestParameter(Name = "XTRFILE_PATH", Units = "", DefaultValue = "C:\\prod\\config\\Qualcomm\\TestRecord.xtr", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Location of Calinfo file")]
        public String XtrfilePath { get; set; }

        /// <summary>
        /// Kept the same length as CalinfoPathName by the two array-size methods, so entries line
        /// up with path names by index; per the description an entry of "LTE" stands for both
        /// LTE_FDD and LTE_TDD.
        /// </summary>
        [TestParameter(Name = "CALINFO_TECH", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Tech value from Calinfo file or \"LTE\" to combine LTE_FDD and LTE_TDD")]
        public String[] CalinfoTech { get; set; }

        [TestParameter(Name = "CALINFO_PATH_NAME", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Path name value from Calinfo file")]
        public String[] CalinfoPathName { get; set; }

        /// <summary>
        /// Overall pass/fail spec, placed in SpecGroup.Status with P/F units and no default.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }


        #endregion Parameter Properties


        #region Constructors

        public CalDBToRFVFSParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Deserialization constructor: the base restores the saved values first, then
        /// CustomInitialize runs, so both construction paths end with the same extra defaults.
        /// </summary>
        public CalDBToRFVFSParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        #endregion Constructors

        #region Member Functions
        /// <summary>
        /// Put in additional non-TestParameter defaults here
        /// </summary>
        protected override void CustomInitialize()
        { }

        /// <summary>
        /// Base resizing runs first; then CalinfoPathName is treated as the master length that
        /// CalinfoTech must follow.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();

            int masterSize = CalinfoPathName.Length;

            if (CalinfoTech.Length != masterSize)
            {
                // GetPropertyName turns the lambda into the property's name so the base can find
                // that parameter; e.g. 3 path names and 2 techs call ModifyParameterArraySize with
                // that name and 3.
                ModifyParameterArraySize(Parameters.GetPropertyName<string[]>(() => CalinfoTech), masterSize);
            }
        }

        /// <summary>
        /// Verifies that array sized do not need to be updated
        /// </summary>
        /// <param name="errorMessage">The error message indicating which arrays sizes need to update</param>
        /// <returns>Returns true of the array sized do not need to update</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Starts empty so that equal lengths leave it empty and the method returns true.
            errorMessage = String.Empty;

            int masterSize = CalinfoPathName.Length;

            if (CalinfoTech.Length != masterSize)
            {
                // Both names come from GetPropertyName, so the message follows any rename of the
                // properties.
                errorMessage = String.Format("{0} array size does not match {1}.",
                    Parameters.GetPropertyName<string[]>(() => CalinfoTech),
                    Parameters.GetPropertyName<string[]>(() => CalinfoPathName));
            }

            // True only when no mismatch message was set; e.g. lengths 2 and 3 set the message and
            // return false.
            return String.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Auto build the meas codes 
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            // This override and the two below only defer to the base, adding no measurement codes,
            // limits or parameter disabling of their own.
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Auto build the limits 
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();

        }


        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }
        #endregion Member Functions
    }
}
