/*
 * Declares the serializable parameters for an LTE NSFT step run through an internal MTK share
 * library: an RF band, a downlink frequency and a pass/fail status spec. Construction, validation
 * and spec building defer to the TestParameters base. The array-size check and the run check are
 * fixed to true, so these parameters never cause the step to be skipped.
 */
namespace BriveDor
{
    using System;
    using System.Runtime.Serialization;
    using Pritatro.NexTestEquipment.TestSet;
    using BriveDor;
    [Serializable]
    public class MtkMetaShareLibInternal_LTE_NSFTParameters : TestParameters
    {
        [TestParameter("BAND", "", "", false, true, true, "", "", "RF band to perform calibration for.")]
        public Pritatro.NexTestEquipment.TestSet.RfBand Band
        {
            get;
            set;
        }
        /// <summary>
        /// Stored as an int in the unit the attribute labels 100KHz, so a value of 18000 stands for
        /// 1800 MHz.
        /// </summary>
        [TestParameter("DOWNLINK_FREQUENCY", "100KHz", "0", false, true, true, ">0", "", "Downlink frequence to perform testing on. ")]
        public int DownlinkFrequency
        {
            get;
            set;
        }
        [TestParameter("STATUS", "P/F", "", false, true, true, "", "", "Test overall status spec.", SpecGroup.Status)]
        public TestSpec StatusSpec
        {
            get;
            set;
        }
        public MtkMetaShareLibInternal_LTE_NSFTParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// The base restores serialized state before CustomInitialize runs, so setup placed there
        /// covers both the plain and the deserializing constructor.
        /// </summary>
        public MtkMetaShareLibInternal_LTE_NSFTParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// No array properties exist in this class, so success is returned directly with an empty
        /// message.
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

        #region HelperMethods

        public override bool CheckIfTestShouldRun()
        {
            return true;
        }
        #endregion

    }
}
