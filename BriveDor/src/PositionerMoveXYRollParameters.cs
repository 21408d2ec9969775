/*
 * Holds the configurable inputs for a positioner move: target X, Y and ROLL, a global databank key
 * as an alternative source, a status spec, and two Yes/No switches. The TestParameter attributes
 * give each property its name, default and description. DisableParametersNotBeingUsed enables
 * either the key or the three coordinates, depending on useValueFromPositionList, and hides the
 * status spec when OverrideStatusSpec is Yes. POS_MOVE_XY_R fills x, y and roll and sets
 * OverrideStatusSpec to Yes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class PositionerMoveXYRollParameters : TestParameters
    {
        /// <summary>
        /// The three coordinates carry no units and default to 0.0; they are enabled only while
        /// useValueFromPositionList is not Yes.
        /// </summary>
        [TestParameter(Name = "X", Units = "", DefaultValue = "0.0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "X Position to move to.")]
        public double x { get; set; }
        [TestParameter(Name = "Y", Units = "", DefaultValue = "0.0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Y Position to move to.")]
        public double y { get; set; }
        [TestParameter(Name = "ROLL", Units = "", DefaultValue = "0.0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "ROLL Position to move to.")]
        public double roll { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Enabled only when useValueFromPositionList is Yes; otherwise it is disabled in favour of
        /// the explicit coordinates.
        /// </summary>
        [TestParameter(Name = "GLOBAL_DATABANK_KEY", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Global databank key for lookup position value from.")]
        public string Key { get; set; }

        [TestParameter(Name = "USE_VALUE_FROM_POSITION_LIST_IF_EXISTENCE", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "If position list exist, use the value from it or not.")]
        public YesNoParameter useValueFromPositionList { get; set; }

        /// <summary>
        /// At Yes the STATUS parameter is disabled; at the default No it stays enabled.
        /// </summary>
        [TestParameter(Name = "OVERRIDE_THE_STATUS_SPEC", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "Override the status soec or not.")]
        public YesNoParameter OverrideStatusSpec { get; set; }

        public PositionerMoveXYRollParameters() : base()
        {
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// The deserialization constructor also runs CustomInitialize, so both construction paths
        /// end in the same state.
        /// </summary>
        public PositionerMoveXYRollParameters(SerializationInfo info, StreamingContext context) : base(info, context)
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
        /// No array-valued properties are declared, so the size check succeeds with an empty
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
            // The base runs first, so the enable and disable choices below take effect after its
            // own.
            base.DisableParametersNotBeingUsed();


            // Key and the coordinates are mutually exclusive: Yes enables Key and disables x, y
            // and roll, while No or any other value does the opposite.
            if (this.useValueFromPositionList == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => Key));
                DisableParameter(Parameters.GetPropertyName(() => x));
                DisableParameter(Parameters.GetPropertyName(() => y));
                DisableParameter(Parameters.GetPropertyName(() => roll));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => Key));
                EnableParameter(Parameters.GetPropertyName(() => x));
                EnableParameter(Parameters.GetPropertyName(() => y));
                EnableParameter(Parameters.GetPropertyName(() => roll));
            }

            if (OverrideStatusSpec == YesNoParameter.Yes)
            {
                DisableParameter(Parameters.GetPropertyName(() => StatusSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => StatusSpec));
            }
        }
    }
}
