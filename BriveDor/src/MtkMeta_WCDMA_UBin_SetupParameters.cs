/*
 * Holds the settings for a WCDMA UBin setup step: a UInt32 TIMEOUT in milliseconds defaulting to
 * 5000, a SETUP_INIT YesNoParameter choosing init or deinit, and a STATUS TestSpec for pass/fail.
 * Both constructors run an empty CustomInitialize, and each validation hook either defers to
 * TestParameters or reports success.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Serializable goes with the SerializationInfo constructor below, which restores stored values
    /// through the base class.
    /// </summary>
    [Serializable()]
    public class MtkMeta_WCDMA_UBin_SetupParameters : BriveDor.TestParameters
    {
        #region Public Properties

        // Definition of all Test Parameters.  This section will be used by the Parameter Editor to obtain information on all of the available test parameters/properties.
        // Definition of individual Test Parameters should be prefaced by the following tag with relavent information completed:
        //      [Test parameter Name=""
        //                        Units=""
        //                        DefaultVal=""
        //                        IsSiteParameter=""
        //                        IsConfigurable=""
        //                        IsRequiredInDataContainer=""
        //                        ValidRangeList=""
        //                        DependentParameters=""
        //                        ]

        [TestParameter(Name = "TIMEOUT", Units = "ms", DefaultValue = "5000",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
           DependentParameters = "", Description = "timeout for wcdma uBin setup")]
        public UInt32 Timeout { get; set; }


        /// <summary>
        /// The property is named InitOrDeinit while its Name is SETUP_INIT. Unlike TIMEOUT's 5000,
        /// its DefaultValue is left empty.
        /// </summary>
        [TestParameter(Name = "SETUP_INIT", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
           DependentParameters = "", Description = "wcdma uBin setup Init or Deinit")]
        public YesNoParameter InitOrDeinit { get; set; }

        /// <summary>
        /// The pass/fail spec, placed in SpecGroup.Status with units P/F.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public BriveDor.TestSpec StatusSpec { get; set; }

        #endregion

        #region Constructors

        public MtkMeta_WCDMA_UBin_SetupParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return (base.AreAllParameterValuesValid(out errorMessage));
        }

        /// <summary>
        /// Serialization constructor; base(info, context) restores values before CustomInitialize
        /// runs.
        /// </summary>
        public MtkMeta_WCDMA_UBin_SetupParameters(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Has no body. Because it runs after base restoration in the serialization constructor, an
        /// assignment added here would replace loaded values such as a stored Timeout.
        /// </summary>
        protected override void CustomInitialize()
        {

        }

        #endregion

        #region Validations and Cleanups

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }


        /// <summary>
        /// Always true with an empty message, since Timeout, InitOrDeinit and StatusSpec are not
        /// arrays.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return (true);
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

        #endregion
    }
}
