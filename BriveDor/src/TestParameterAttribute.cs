using System;

namespace BriveDor
{
    /// <summary>
    /// Marks a property of a *Parameters class as a test parameter. The positional forms follow
    /// the order of ParameterBaseAttribute: name, units, default value, site parameter,
    /// configurable, required in data container, valid range list, dependent parameters,
    /// description, and for specs the group they belong to. A default value may be given as text or
    /// as the enum member itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class TestParameterAttribute : ParameterBaseAttribute
    {
        //Specify the group a spec parameter is reported and analysed in
        public SpecGroup SpecGroup { get; set; }
        //Specify a limit to build the spec from when the data container holds none
        public string LimitBuilder { get; set; }

        public TestParameterAttribute()
        {
            SpecGroup = SpecGroup.None;
            LimitBuilder = string.Empty;
        }

        public TestParameterAttribute(string name) : this()
        {
            Name = name;
        }

        public TestParameterAttribute(string name, string units, object defaultValue, bool siteParameter, bool configurable,
            bool requiredInDataContainer, string description) : this(name)
        {
            Units = units;
            DefaultValue = defaultValue == null ? string.Empty : defaultValue.ToString();
            SiteParameter = siteParameter;
            Configurable = configurable;
            RequiredInDataContainer = requiredInDataContainer;
            Description = description;
        }

        public TestParameterAttribute(string name, string units, object defaultValue, bool siteParameter, bool configurable,
            bool requiredInDataContainer, string description, SpecGroup specGroup)
            : this(name, units, defaultValue, siteParameter, configurable, requiredInDataContainer, description)
        {
            SpecGroup = specGroup;
        }

        public TestParameterAttribute(string name, string units, object defaultValue, bool siteParameter, bool configurable,
            bool requiredInDataContainer, string validRangeList, string dependentParameters, string description)
            : this(name, units, defaultValue, siteParameter, configurable, requiredInDataContainer, description)
        {
            ValidRangeList = validRangeList;
            DependentParameters = dependentParameters;
        }

        public TestParameterAttribute(string name, string units, object defaultValue, bool siteParameter, bool configurable,
            bool requiredInDataContainer, string validRangeList, string dependentParameters, string description, SpecGroup specGroup)
            : this(name, units, defaultValue, siteParameter, configurable, requiredInDataContainer, validRangeList, dependentParameters, description)
        {
            SpecGroup = specGroup;
        }
    }
}
