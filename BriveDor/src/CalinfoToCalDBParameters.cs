using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Test parameters for the step from the Calinfo file to the calibration database; these have
    /// no array parameters.
    /// </summary>
    [Serializable]
    public class CalinfoToCalDBParameters : TestParameters
    {
        #region Parameter Properties

        [TestParameter(Name = "CALINFO_PATH", Units = "", DefaultValue = "C:\\prod\\config\\calinfo_2010.cfg", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Location of Calinfo file")]
        public String CalinfoPath { get; set; }

        [TestParameter(Name = "QC_CALDB_PATH", Units = "", DefaultValue = "C:\\prod\\xml\\Cal_DB_net.xml", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Location of Qualcomm CalDB_NET xml file")]
        public String QcCalDBPath { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }


        #endregion Parameter Properties


        #region Constructors

        /// <summary>
        /// CustomInitialize is empty for now but runs after both normal construction and
        /// deserialization.
        /// </summary>
        public CalinfoToCalDBParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Deserialization constructor; the base restores the stored parameter values.
        /// </summary>
        public CalinfoToCalDBParameters(SerializationInfo info, StreamingContext context)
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

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();

        }

        /// <summary>
        /// Verifies that array sized do not need to be updated
        /// </summary>
        /// <param name="errorMessage">The error message indicating which arrays sizes need to update</param>
        /// <returns>Returns true of the array sized do not need to update</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = String.Empty;

            return (true);
        }

        /// <summary>
        /// Auto build the meas codes 
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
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
