using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Json = System.Web.Script.Serialization.JavaScriptSerializer;


namespace BriveDor
{
    /// <summary>
    /// All parameter (i.e., lower limit, setting, upper limit) classes (e.g., InstrumentSetting,
    /// DoubleLimit, Int64Limit, ScriptSetting, ScriptLimit) must implement this mechanism.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// A method to display a parameter within a DataGridView.
        /// </summary>
        /// <param name="parameterProperty"></param>
        /// <param name="dataGridView"></param>
        /// <param name="parameterDisabled"></param>
        void ToDataGridView(PropertyInfo parameterProperty, ref DataGridView dataGridView, bool parameterDisabled);

        /// <summary>
        /// A method to set a parameter, either by deserializing its value from the JSON string stored in
        /// the cell value or from its explicit data members that will be set from the cell value.
        /// </summary>
        /// <param name="lookupName1"></param>
        /// <param name="lookupName2"></param>
        /// <param name="dataGridView"></param>
        /// <returns></returns>
        bool SetFromDataGridView(string lookupName1, string lookupName2, DataGridView dataGridView);

        /// <summary>
        /// Used by LoadParameterPropertiesToDataGridView and other methods to re-initialize a parameter not set in an XML file.
        /// Each parameter must know its own parameter name and parameter type.
        /// </summary>
        /// <param name="initValues"></param>
        /// <remarks>
        /// Many parameter class objects are deserialized from XML files.  But those files may omit some or all of the
        /// property names and values for a parameter.  For example, an XML file may not implement a SpecificationLimit property
        /// for an InstrumentSetting parameter.  Each parameter class can have its own Initialize() method.  By convention,
        /// each parameter's Initialize() should start with a DataGridColumnHeadings property name and the discrete values for that
        /// advisory list.
        /// </remarks>
        void Initialize(object[] initValues);

        /// <summary>
        /// Used to determine if the parameter data is in a 'valid' state.  A valid state is dependent
        /// upon the type of parameter.  For example, the equipment setting will be invalid if it does
        /// not contain a power supply output voltage.
        /// </summary>
        /// <returns></returns>
        bool IsParameterValueValid();

        /// <summary>
        /// Similar to the other version, however it also returns the reason for the parameter
        /// not being valid.  This feature will be used by Parametric Test Method.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        bool IsParameterValueValid(out string errorMessage);

        /// <summary>
        /// This method takes an offset into a parameter and returns the parameter's value as a string.
        /// The offset must at least include 0.
        /// </summary>
        /// <param name="formatSpecifier"></param>
        /// <returns></returns>
        /// <remarks>
        /// The period (.) is not needed between formatSpecifier's characters and Offset.
        /// </remarks>
        string ToString(string formatSpecifier);

        /// <summary>
        /// Adds this parameter's entries to parameterList under keys built from parameterName.
        /// SortedList throws on a duplicate key, so each entry's key must be unique within the
        /// list.
        /// </summary>
        void ToList(string parameterName, ref SortedList<string, string> parameterList);
   }
}
