/*
 * Declares three tokens through TestParameter attributes: a signal technology, a test pattern and
 * a pass/fail status spec. Both constructors end in an empty CustomInitialize. Validation, array
 * sizing and spec building go to TestParameters. The run check is overridden to ignore both the
 * base class and the token values.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Parameter set for the pre-set RF step. Unlike the post-set step, it runs for every signal
    /// type.
    /// </summary>
    [Serializable]
    public class SamsungRfPreSetParameters : TestParameters
    {
        /// <summary>
        /// This token has the same name and enum type as in the post-set parameters, but here its
        /// value plays no part in whether the step runs.
        /// </summary>
        [TestParameter(Name = "SIGNAL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Signal type to perform calibration for.")]
        public SMTM_SHARP_DEMO.RAT Signal { get; set; }

        /// <summary>
        /// The default is empty and the token is required in the data container, so the pattern is
        /// expected from the configuration.
        /// </summary>
        [TestParameter(Name = "TEST_PATTERN", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "rf calibration or Nonsignaling Test")]
        public SMTM_SHARP_DEMO.Pattern rfPattern { get; set; }

        /// <summary>
        /// STATUS has units P/F and belongs to the Status spec group.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// The deserialization constructor makes the same call, so both ways of building an
        /// instance end alike.
        /// </summary>
        public SamsungRfPreSetParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Base deserialization runs first, and the empty CustomInitialize follows, so restored
        /// values stay as they are.
        /// </summary>
        public SamsungRfPreSetParameters(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Nothing is set here, so SIGNAL and TEST_PATTERN keep their restored or default enum
        /// values.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// There are no array parameters here, so validation always passes with an empty message.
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

        /// <summary>
        /// Returns true without asking the base class, so this step is never skipped.
        /// </summary>
        public override bool CheckIfTestShouldRun()
        {
            // SIGNAL and TEST_PATTERN are not read here, unlike the post-set step, which returns
            // false for signals outside its listed set.
            return true;
        }
    }
}
