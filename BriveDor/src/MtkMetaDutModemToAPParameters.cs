using System;
using System.Runtime.Serialization;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;

// This is a generated file.

namespace BriveDor
{
    /// <summary>
    /// Parameters for the step switching the device from modem back to AP mode; only the overall
    /// status spec is configurable.
    /// </summary>
    [Serializable]
    public class MtkMetaDutModemToAPParameters : TestParameters
    {
        //Define Your Parameters Here. Begin with TestParameter annotation
        [TestParameter(Name = "STATUS",
            Units = "P/F", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Both constructors run CustomInitialize so defaults are the same after creation or
        /// deserialization.
        /// </summary>
        public MtkMetaDutModemToAPParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public MtkMetaDutModemToAPParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }


        protected override void CustomInitialize()
        {
        }

        

        //NOTE: Please call UpdateArraySizes anytime TestParameters are updated dynamically
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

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

            // The AutoBuildTestSpecLimits method is overridden to provide the opportunity for 
            // instances to assign non-default limits based on parameters.
        }

        protected override void DisableParametersNotBeingUsed()
        {
            

            // This method will be called when the class is loaded as well as at runtime.  It gives classes the
            // opportunity to disable parameters that are not relevant for the given situation.
            // NOTE: Disable means to set the Configurable and Required settability to false and remove from the exposed list.
            base.DisableParametersNotBeingUsed();
        }

    }
}
