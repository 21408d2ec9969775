using System;
using BriveDor;
using Pritatro.Parameters.Test;

namespace Pritatro.Parameters.Test
{

        #region ConfigurePowerSupply
    /// <summary>
    /// ConfigurePowerSupply params data class.
    /// </summary>
    [Serializable()]
    public class ConfigurePowerSupplyParameters : TestParameters
    {
        /// <summary> Power supply type to configure.</summary>
        [TestParameter(Name = "POWER_SUPPLY_TYPE", Units = "", DefaultValue = "Battery", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power supply type to configure.")]
        public PowerSupplyType PowerSupplyType { get; set; }

        /// <summary> Power supply output state.</summary>
        [TestParameter(Name = "OUTPUT_STATE", Units = "", DefaultValue = "On", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power supply output state.")]
        public OutputState OutputState { get; set; }

        /// <summary> Power supply output response mode.</summary>
        [TestParameter(Name = "OUTPUT_RESPONSE_MODE", Units = "", DefaultValue = "Normal", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power supply output response mode.")]
        public OutputResponseMode OutputResponseMode { get; set; }

        /// <summary> Power supply output voltage.</summary>
        [TestParameter(Name = "VOLTAGE", Units = "Volts", DefaultValue = "3.7", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = ">=0.0", DependentParameters = "",
            Description = "Power supply output voltage.")]
        public double Voltage { get; set; }

        /// <summary> Power supply output current limit.</summary>
        [TestParameter(Name = "CURRENT_LIMIT", Units = "Amps", DefaultValue = "1.5", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = ">=0.0", DependentParameters = "",
            Description = "Power supply output current limit.")]
        public double CurrentLimit { get; set; }

        /// <summary> Power supply output current limit type.</summary>
        [TestParameter(Name = "CURRENT_LIMIT_TYPE", Units = "", DefaultValue = "Trip", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power supply output current limit type.")]
        public CurrentLimitType CurrentLimitType { get; set; }

        /// <summary> Test overall status spec.</summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        #region Value SER
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigurePowerSupplyParameters()
         : base()
        { }

        /// <summary>
        /// Constructor used in serialization / deserialization.
        /// </summary>
        /// <param name="info">Serialization Info.</param>
        /// <param name="context">StreamingContext.</param>
        public ConfigurePowerSupplyParameters(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
             : base(info, context)
        { }

        #endregion
    }
        #endregion

        #region MeasureCurrent
    /// <summary>
    /// MeasureCurrent params data class.
    /// </summary>
    [Serializable()]
    public class MeasureCurrentParameters : TestParameters
    {
        /// <summary> Power supply type to measure current with.</summary>
        [TestParameter(Name = "POWER_SUPPLY_TYPE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Power supply type to measure current with.")]
        public PowerSupplyType PowerSupplyType { get; set; }

        /// <summary> Current measurement spec.</summary>
        [TestParameter(Name = "CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "=8", DependentParameters = "",
            Description = "Current measurement spec.", SpecGroup = SpecGroup.Baseband_No_Stat_Analysis)]
        public TestSpec CurrentSpec { get; set; }

        /// <summary> Test overall status spec.</summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary> Current measure process parameters.</summary>
        [TestParameter(Name = "CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Current measure process parameters.")]
        public MeasureProcessing.MeasureProcessParameters CurrentMeasureProcess { get; set; }

        /// <summary> Current Measurement Range</summary>
        [TestParameter(Name = "CURRENT_MEASURE_RANGE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Current Measurement Range")]
        public CurrentMeasureRange CurrentMeasureRange { get; set; }

        /// <summary> Load capacitance compensation to set in power supply.  Helps reduce residual current on some power supplies such as Agilent 66319D to better match the DUT input (load) capacitance to achieve lower off current drain readings.</summary>
        [TestParameter(Name = "LOAD_CAPACITANCE_COMPENSATION", Units = "", DefaultValue = "None", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
            Description = "Load capacitance compensation to set in power supply.  Helps reduce residual current on some power supplies such as Agilent 66319D to better match the DUT input (load) capacitance to achieve lower off current drain readings.")]
        public CapacitanceCompensation LoadCapacitanceCompensation { get; set; }

        #region Value SER
        /// <summary>
        /// Constructor.
        /// </summary>
        public MeasureCurrentParameters()
         : base()
        { }

        /// <summary>
        /// Constructor used in serialization / deserialization.
        /// </summary>
        /// <param name="info">Serialization Info.</param>
        /// <param name="context">StreamingContext.</param>
        public MeasureCurrentParameters(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
             : base(info, context)
        { }

        #endregion
    }
        #endregion
}
