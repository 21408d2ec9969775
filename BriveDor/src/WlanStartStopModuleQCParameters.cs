/*
 * Holds the configurable settings and specs for a step that switches the WLAN module on or off and
 * can measure supply current around it. Each property carries a TestParameter attribute giving its
 * external name, units, default and spec group, and every one is marked configurable and required
 * in the data container. The class adds no logic of its own; the two constructors just forward to
 * TestParameters, one of them for serialization.
 */
using Moto;
using ZendaZa;
using System;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    [Serializable]
    public class WlanStartStopModuleQCParameters : TestParameters
    {
        #region Test Parameters

        /// <summary>
        /// Overall pass/fail spec, kept out of statistical analysis.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis,
            Description = "Test overall status spec.")]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Selects whether the module is commanded on or off.
        /// </summary>
        [TestParameter(Name = "WLAN_MODULE_COMMAND", Units = "", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Turn Module On or Off")]
        public OnOffState CommandOnOff { get; set; }

        /// <summary>
        /// When set, current is measured using the supply chosen in POWER_SUPPLY_TYPE and judged
        /// against the three current specs below.
        /// </summary>
        [TestParameter(Name = "MEASURE_CURRENT", Units = "", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Measure On and Off current.")]
        public YesNoParameter MeasureCurrent { get; set; }

        [TestParameter(Name = "POWER_SUPPLY_TYPE", Units = "", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Power supply type to measure current with.")]
        public PowerSupplyType PowerSupplyType { get; set; }

        /// <summary>
        /// On and off current specs both belong to the no-statistics baseband group.
        /// </summary>
        [TestParameter(Name = "ON_CURRENT_SPEC", Units = "mA", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "=8",
            DependentParameters = "",
            SpecGroup = SpecGroup.Baseband_No_Stat_Analysis,
            Description = "On Current measurement spec.")]
        public TestSpec OnCurrentSpec { get; set; }

        [TestParameter(Name = "OFF_CURRENT_SPEC", Units = "mA", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "=8",
            DependentParameters = "",
            SpecGroup = SpecGroup.Baseband_No_Stat_Analysis,
            Description = "Off Current measurement spec.")]
        public TestSpec OffCurrentSpec { get; set; }

        /// <summary>
        /// Unlike the on and off specs, the delta between them is placed in the baseband group that
        /// takes part in statistical analysis.
        /// </summary>
        [TestParameter(Name = "DELTA_CURRENT_SPEC", Units = "mA", DefaultValue = "",
           SiteParameter = false,
           Configurable = true,
           RequiredInDataContainer = true,
           ValidRangeList = "=8",
           DependentParameters = "",
           SpecGroup = SpecGroup.Baseband_Stat_Analysis,
           Description = "Current Delta measurement spec.")]
        public TestSpec DeltaCurrentSpec { get; set; }

        /// <summary>
        /// Settings for the measurement process that produces the current readings, in mA.
        /// </summary>
        [TestParameter(Name = "CURRENT", Units = "mA", DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Current measure process parameters.")]
        public MeasureProcessing.MeasureProcessParameters CurrentMeasureProcess { get; set; }
        #endregion

        public WlanStartStopModuleQCParameters() : base() { }

        /// <summary>
        /// Deserialization constructor, needed with Serializable so saved parameter sets can be
        /// rebuilt through the base class.
        /// </summary>
        public WlanStartStopModuleQCParameters(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    }
}
