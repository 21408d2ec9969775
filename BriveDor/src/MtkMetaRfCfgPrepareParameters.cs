/*
 * Declares the serializable parameter set for an MTK RF configuration preparation step: a
 * parameter path, a list of configuration file names, two retry counts, a pass/fail status spec
 * and a cache object, each exposed through a TestParameter-attributed property. Both constructors
 * end in CustomInitialize. The other overrides either defer to the TestParameters base or, for
 * array sizes, accept any input.
 */
namespace BriveDor
{
    using System;
    using System.Runtime.Serialization;
    using Pritatro.NexTestEquipment.TestSet;
    using BriveDor;
    [Serializable]
    public class MtkMetaRfCfgPrepareParameters : TestParameters
    {
        [TestParameter("MTK_PARAMETER_PATH", "", "", false, true, true, "", "", "")]
        public string Mtk_Param_Path
        {
            get;
            set;
        }
        /// <summary>
        /// Held as an array, yet ValidateArraySizes below accepts any length, including an empty
        /// one.
        /// </summary>
        [TestParameter("MTK_CFG_FILE", "", "port_loss_config.txt", false, true, true, "", "", "MTK CFG file name")]
        public string[] Mtk_Cfg_File
        {
            get;
            set;
        }
        [TestParameter("RETRY_COUNT_FOR_CAL", "", "0", false, true, true, ">0", "", "Calibration retry count.")]
        public int CalRetryCnt
        {
            get;
            set;
        }
        [TestParameter("NRETRY_COUNT_FOR_NSFT", "", "0", false, true, true, ">0", "", "NSFT retry count.")]
        public int NsftRetryCnt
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
        /// <summary>
        /// Unlike the other properties, this holds an object reference rather than a value, and it
        /// shares the SpecGroup.Status grouping with the status spec.
        /// </summary>
        [TestParameter("CACHE", "", "", false, true, true, "", "", "Cache to store device information.", SpecGroup.Status)]
        public ZendaZa.ICache Cache
        {
            get;
            set;
        }
        public MtkMetaRfCfgPrepareParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out String errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Deserialization constructor: the base restores the saved state first and
        /// CustomInitialize runs afterwards, so setup added there applies to both deserialized and
        /// newly built instances.
        /// </summary>
        public MtkMetaRfCfgPrepareParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// Always reports success with an empty message, so the length of Mtk_Cfg_File is never
        /// checked here.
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
