using System;

namespace BriveDor
{
    /// <summary>
    /// At most one per property; applying it twice is a compile error. Overrides of the property in
    /// derived classes inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ParameterBaseAttribute : Attribute
    {
        //Specify the name of the parameter
        public string Name { get; set; }
        //Specify the x-axis units of the parameter
        public string Units { get; set; }
        //If this parameter is utilized as a Datasource for a database post of a Tcmd / Use case then fill this in with a default value
        public string DefaultValue { get; set; }
        //Specify whether this attribute is configurable in model file.  Useful if your Tcmd can be run in multiple sites.
        public bool SiteParameter { get; set; }
        //Specify whether this attribute is configurable in model file.  Useful if your Tcmd can be run in multiple sites.
        public bool Configurable { get; set; }
        //Specify if this parameter MUST exist in the Data Container for this parameter to be run when this Tcmd is added to a use case
        public bool RequiredInDataContainer { get; set; }
        //Specify a list of valid values that this parameter can be run with, to investigate the list of range types see
        //the ListRangeType Enum.  ex: "statement AND statement_result_true AND statement_result_false"
        //NOTE: this only specifies valid values, not required values.
        public string ValidRangeList { get; set; }
        //Specify a list of dependant parameters that this parameter requires to exist/be populated in the Data Container for the
        //Tcmd to run
        public string DependentParameters { get; set; }
        //Specify a more detailed description of the parameter
        public string Description { get; set; }

        /// <summary>
        /// Strings default to empty, never null. Configurable and RequiredInDataContainer default
        /// to true, so a parameter must opt out. SiteParameter defaults to false.
        /// </summary>
        public ParameterBaseAttribute()
        {
            Name = string.Empty;
            Units = string.Empty;
            DefaultValue = string.Empty;
            SiteParameter = false;
            Configurable = true;
            RequiredInDataContainer = true;
            ValidRangeList = string.Empty;
            DependentParameters = string.Empty;
            Description = string.Empty;
        }
    }
}
