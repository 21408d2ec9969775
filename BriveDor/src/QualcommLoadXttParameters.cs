/*
 * Declares the parameters for a step that loads an .xtt script: a file path, an overall status
 * spec and an index into a default file. Each property is tied to a configuration name by its
 * TestParameter attribute. The class adds no checks of its own. Validation, array sizing, spec
 * building and parameter disabling all pass straight to TestParameters. Both constructors call the
 * empty CustomInitialize, so a deserialized instance ends up in the same state as a new one.
 */
using System;
using System.Runtime.Serialization;

#pragma warning disable 420,1591

namespace BriveDor
{
    /// <summary>
    /// Parameters for loading an .xtt script file by path and by index.
    /// </summary>
    [Serializable()]
    public class QualcommLoadXttParameters : TestParameters
    {
        /// <summary>
        /// XTT_FILE defaults to empty, and nothing in this class rejects an empty path.
        /// QualcommLoadXttDefaultParameters hides this property with a pass-through of its own.
        /// </summary>
        [TestParameter(Name = "XTT_FILE", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description="Path and filename of .xtt file to load")]
        public string XttFileLocation
        { get; set; }

        /// <summary>
        /// The overall status spec is grouped under SpecGroup.Status and declared the same way as
        /// in the other parameter classes.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        { get; set; }
 
        /// <summary>
        /// The valid range is 1 to 23, and the default is 1.
        /// </summary>
        [TestParameter(Name = "XTT_INDEX", Units = "", DefaultValue = "1",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = ">=1and<=23",
            DependentParameters = "",
            Description = "The XTT Index (1-23) in the default file")]
        public int xttIndex
        { get; set; }
        // Constructor
        public QualcommLoadXttParameters()
        {
            CustomInitialize();
        }
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public QualcommLoadXttParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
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
        /// Always returns true with an empty message, because this class declares no array
        /// parameters to size.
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
