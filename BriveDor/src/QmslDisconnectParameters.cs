/*
 * Declares the settings for a QMSL disconnect step, which has only the mandatory status spec; its
 * overrides add nothing beyond the base class except an array check that always succeeds.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class QmslDisconnectParameters : TestParameters
    {
        /// Mandatory Parameters - Each parameter class MUST contain at least 1 parameter of TestSpec Type
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        {
            get;
            set;
        }

        #region Constructor and Initialize Methods

        /// <summary>
        /// Both constructors call the empty CustomInitialize, the deserialization one after the
        /// base constructor restores values.
        /// </summary>
        public QmslDisconnectParameters()
        {
            CustomInitialize();
        }

        public QmslDisconnectParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
        }
        #endregion

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// No array parameters exist, so the check always passes with an empty message.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = String.Empty;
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
