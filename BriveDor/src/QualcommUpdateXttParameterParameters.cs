/*
 * Declares the settings for a step that changes one parameter inside a loaded test plan. The test
 * and parameter names locate it. The type and the value string give the new value, and a flag
 * decides whether a limits spec is sent with it. There are no arrays, so sizing only calls the
 * base, and size validation always passes. DisableParametersNotBeingUsed links the limits spec to
 * the flag.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.QualcommQIA;
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Management;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Settings for changing one named parameter inside a loaded test plan, optionally together
    /// with its limits.
    /// </summary>
    [Serializable()]
    public class QualcommUpdateXttParameterParameters : TestParameters
    {
        [TestParameter(Name = "TEST_NAME", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "Test name in .xtt.  Can be seen in QSPR by selecting the test, going to Properties, and scrolling down to the 'Test Name' item")]
        public string QcTestName { get; set; }

        [TestParameter(Name = "PARAMETER_NAME", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "Parameter name in .xtt. Must match Parameter Name item in .xtt")]
        public string QcParameterName { get; set; }

        /// <summary>
        /// Typed as an enum from the vendor interface, so only its declared members can be chosen.
        /// </summary>
        [TestParameter(Name = "PARAMETER_TYPE", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "Parameter name in .xtt. Must match Parameter Name item in .xtt")]
        public QualcommQiaInterface.XttParameterTypes QcParameterType { get; set; }

        /// <summary>
        /// Stored as text. This class does not convert it to PARAMETER_TYPE.
        /// </summary>
        [TestParameter(Name = "PARAMETER_VALUE", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "Parameter type in .xtt. Must match parameter type in .xtt and convert to PARAMETER_TYPE object")]
        public string QcParameterValue { get; set; }

        /// <summary>
        /// Read by DisableParametersNotBeingUsed to decide whether XTT_PARAM_LIMITS is active.
        /// </summary>
        [TestParameter(Name = "PARAMETER_CONTAINS_LIMITS", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "If the parameter to update contains limits, QIA uses a different API, so this bool is necessary.  Will use limits from 'XTT_PARAM_LIMITS' spec parameter")]
        public bool QcParameterContainsLimits { get; set; }

        /// <summary>
        /// Its enabled state is not fixed. It follows QcParameterContainsLimits each time unused
        /// parameters are disabled.
        /// </summary>
        [TestParameter(Name = "XTT_PARAM_LIMITS", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, SpecGroup = SpecGroup.None_No_Stat_Analysis, Description = "Provides the low and high limit for the XTT Spec to update. Description/meas code do not matter")]
        public TestSpec QcParamLimits { get; set; }


        // Testname test spec
        [TestParameter(Name = "STATUS", SpecGroup = SpecGroup.Status, Units = "P/F", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, Description = "Test overall status spec.")]
        public TestSpec StatusSpec { get; set; }


        public QualcommUpdateXttParameterParameters()
            : base()
        {
            // CustomInitialize is empty here, so this call adds nothing beyond the base
            // constructor.
            CustomInitialize();
        }

        /// <summary>
        /// Adds no checks of its own. The result comes only from the base validation.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            // The base verdict and message pass through unchanged.
            ParametersValid paramsValid = base.AreAllParameterValuesValid(out errorMessage);

            return paramsValid;
        }

        // Used for binary serialization
        public QualcommUpdateXttParameterParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
            return;
        }

        /// <summary>
        /// There are no array parameters, so only the base resizing runs and ValidateArraySizes
        /// always passes.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
            return;
        }

        public override bool ValidateArraySizes(out string errorMessage)
        {
            // The base size check is not called, so this always reports true with an empty
            // message.
            bool boReturnValue = true;

            errorMessage = string.Empty;

            return (boReturnValue);
        }

        /// <summary>
        /// Only forwards to the base, so measurement codes are built the same way as in other
        /// parameter sets.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Only forwards to the base, so limits are built the same way as in other parameter sets.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// XTT_PARAM_LIMITS is enabled only when PARAMETER_CONTAINS_LIMITS is true. When it is
        /// false, the limits spec is disabled and takes no part in the test.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // The base runs first, so the enable or disable call below is the last word for
            // QcParamLimits.
            base.DisableParametersNotBeingUsed();

            if (QcParameterContainsLimits)
            {
                EnableParameter(Parameters.GetPropertyName(() => QcParamLimits));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => QcParamLimits));


            }
        }
    }
}
