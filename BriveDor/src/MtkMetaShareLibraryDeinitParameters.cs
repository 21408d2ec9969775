/*
 * Declares the serializable parameter set for deinitialising the MTK share library, holding only
 * the pass/fail status spec. Every override either hands off to the TestParameters base or, for
 * array sizes, returns success with an empty message.
 */
namespace BriveDor
{
    using System;
    using System.Runtime.Serialization;
    using Pritatro.NexTestEquipment.TestSet;
    using BriveDor;
    [Serializable]
    public class MtkMetaShareLibraryDeinitParameters : TestParameters
    {
        [TestParameter("STATUS", "P/F", "", false, true, true, "", "", "Test overall status spec.", SpecGroup.Status)]
        public TestSpec StatusSpec
        {
            get;
            set;
        }
        public MtkMetaShareLibraryDeinitParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// The base restores the serialized state first, then CustomInitialize runs, so any setup
        /// added there applies to deserialized instances too.
        /// </summary>
        public MtkMetaShareLibraryDeinitParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// No array properties exist in this class, so there is nothing to size-check and success
        /// is reported directly.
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
