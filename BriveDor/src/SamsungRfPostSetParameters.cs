/*
 * Declares the parameters for an RF post-set step: a radio access technology, a calibration or
 * test pattern, and a status spec. CheckIfTestShouldRun adds to the base decision by allowing the
 * step only for the EDGE, HSPA, LTE, CDMA and TDSCDMA signal types.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    [Serializable]
    public class SamsungRfPostSetParameters : TestParameters
    {
        /// <summary>
        /// Its value selects the branch taken in CheckIfTestShouldRun below.
        /// </summary>
        [TestParameter(Name = "SIGNAL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Signal type to perform calibration for.")]
        public SMTM_SHARP_DEMO.RAT Signal { get; set; }

        /// <summary>
        /// Chooses between RF calibration and non-signalling test, as the token description states.
        /// </summary>
        [TestParameter(Name = "TEST_PATTERN", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "rf calibration or Nonsignaling Test")]
        public SMTM_SHARP_DEMO.Pattern rfPattern { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        public SamsungRfPostSetParameters()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public SamsungRfPostSetParameters(SerializationInfo info, StreamingContext context)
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
        /// Always returns true with an empty message, so array sizes never block this step.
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
        /// If the base check says no, that answer is returned unchanged; otherwise the Signal value
        /// decides.
        /// </summary>
        public override bool CheckIfTestShouldRun()
        {
            bool blaTestRuns = base.CheckIfTestShouldRun();

            if (blaTestRuns == true)
            {
                // Each loop body returns true on its first pass, so a branch yields true whenever
                // its first band is not ordered after its last band in RfBand; for EDGE, this
                // compares GSM_850 with GSM_1900.
                if (Signal == SMTM_SHARP_DEMO.RAT.EDGE)
                {
                    for (RfBand currentBand = RfBand.GSM_850; currentBand <= RfBand.GSM_1900; currentBand++)
                    {
                        return true;
                    }
                }
                else if (Signal == SMTM_SHARP_DEMO.RAT.HSPA)
                {
                    for (RfBand currentBand = RfBand.WCDMA_BC5; currentBand <= RfBand.WCDMA_BC8; currentBand++)
                    {
                        return true;
                    }
                }
                else if (Signal == SMTM_SHARP_DEMO.RAT.LTE)
                {
                    // LTE tries four band ranges in turn, so it returns true as soon as any one
                    // range has its start ordered at or before its end.
                    for (RfBand currentBand = RfBand.LTE_BC1; currentBand <= RfBand.LTE_BC40; currentBand++)
                    {
                        return true;
                    }

                    for (RfBand currentBand = RfBand.LTE_BC46; currentBand <= RfBand.LTE_BC48; currentBand++)
                    {
                        return true;
                    }

                    for (RfBand currentBand = RfBand.LTE_BC51; currentBand <= RfBand.LTE_BC56; currentBand++)
                    {
                        return true;
                    }

                    for (RfBand currentBand = RfBand.LTE_BC61; currentBand <= RfBand.LTE_BC65; currentBand++)
                    {
                        return true;
                    }
                }
                else if (Signal == SMTM_SHARP_DEMO.RAT.CDMA)
                {
                    for (RfBand currentBand = RfBand.CELLULAR_BC0; currentBand <= RfBand.CELLULAR_BC10; currentBand++)
                    {
                        return true;
                    }
                }
                else if (Signal == SMTM_SHARP_DEMO.RAT.TDSCDMA)
                {
                    for (RfBand currentBand = RfBand.TDSCDMA_BC34; currentBand <= RfBand.TDSCDMA_BC40; currentBand++)
                    {
                        return true;
                    }
                }
                // Reached for any other Signal value, or when no range in the chosen branch has a
                // valid order, so the step does not run.
                return false;            
            }
            return blaTestRuns;
        }
    }
}
