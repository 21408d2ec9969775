/*
 * Holds one test parameter's name, value, unit, limits, data type and mode as strings, for COM
 * clients. The values come either from seven separate strings or from a ParameterCls. They are
 * read once, at construction, and after that they can only be read through get-only properties.
 */
using System.Runtime.InteropServices;

using RALNOZA.QsprTestObjects.Parameters;

namespace RALNOZA.QSPRSchedulerWrapper
{
    /// <summary>
    /// With ClassInterfaceType.None, COM generates no class interface, so COM clients reach these
    /// members only through IParameterInfo. The ProgId lets them create the object by name.
    /// </summary>
    [ProgIdAttribute("QSPR.ParameterInfo")]
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class ParameterInfo : IParameterInfo
    {
        private string parameterName;
        private string parameterValue;
        private string unit;
        private string upperLimit;
        private string lowerLimit;
        private string dataType;
        private string paramMode;

        /// <summary>
        /// Stores each argument exactly as given, with no validation, so null or empty strings come
        /// back unchanged from the matching properties.
        /// </summary>
        public ParameterInfo(string parameterName, string parameterValue, string unit, string upperLimit, string lowerLimit, string dataType, string paramMode)
        {
            this.parameterName = parameterName;
            this.parameterValue = parameterValue;
            this.unit = unit;
            this.upperLimit = upperLimit;
            this.lowerLimit = lowerLimit;
            this.dataType = dataType;
            this.paramMode = paramMode;
        }

        /// <summary>
        /// Takes a snapshot of param's properties at construction, so later changes to param do not
        /// show here. A null param throws a NullReferenceException on its first property read.
        /// </summary>
        public ParameterInfo(ParameterCls param)
        {
            parameterName = param.Name;
            unit = param.Unit;
            dataType = param.DataTypeAsString;
            paramMode = param.IOTypeAsString;
            parameterValue = param.Value;
            upperLimit = param.UpperLimit;
            lowerLimit = param.LowerLimit;
        }

        public string ParameterName
        {
            get { return parameterName; }
        }

        public string ParameterValue
        {
            get { return parameterValue; }
        }

        public string Unit
        {
            get { return unit; }
        }

        public string UpperLimit
        {
            get { return upperLimit; }
        }

        public string LowerLimit
        {
            get { return lowerLimit; }
        }

        public string DataType
        {
            get { return dataType; }
        }

        public string ParamMode
        {
            get { return paramMode; }
        }
    }
}
