using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using Pritatro.DraleBex.Conversions;
using System.Threading;

namespace BriveDor
{
    /// <summary>
    /// Base class for parameters used in test libraries.
    /// </summary>
    [Serializable()]
    public class Parameters : ICloneable, ISerializable, IComparable
    {
        public const string UNDEFINED_STRING_VALUE = "*** Undefined ***";
        public static DataContainerSource DataContainerToUse = DataContainerSource.BinaryFile;
        public static DataGridView[] ParametersDataGridView = null;
        public static BackgroundWorker UserInterfaceWorkerThread = null;
        public static bool IgnoreInvalidOrMissingParameterValueErrors = true;
        public static List<string> MissingTypes = null;
        private static string _assemblyVersion = string.Empty;
        public static string AssemblyVersionUsedToSave = string.Empty;

        /// <summary>
        /// Holds site only parameters, and the parameter name includes the site name the parameter value is for.
        /// </summary>
        protected Dictionary<string, object> SiteParameters;
        /// <summary>
        /// Holds the PropertyInfo objects for the site only parameters, and the key is the mapped
        /// to the SiteParameters.
        /// </summary>
        protected Dictionary<string, PropertyInfo> SiteParametersInfo;
        /// <summary>
        /// Holds disabled parameters.
        /// </summary>
        private List<string> DisabledParameters;
        /// <summary>
        /// Holds parameters that were missing or had a type mismatch when reading parameter settings from a data container.
        /// </summary>
        private List<string> ParametersMissingOrHasTypeMismatchInDataContainer;

        protected string InvalidParametersMessage = string.Empty;
        protected ParametersValid ParametersAreValid;
        protected bool ParametersTypeMissingInExecutingAssembly;
        private Dictionary<string, string> ArraySizeControlParameters;
        public DateTime LastUpdatedDateTime;
        public string Version;

        public static SiteLocation SiteLocation;

        public enum DataContainerErrorCode
        {
            NoError = 0,
            InvalidParameterValue,
            MissingParameter,
        };

        private static Mutex FileLock; //used to lock access to file, to serialize/deserialize, to avoid race conditions within the same project or across multiple projects!

        public Parameters()
        {
        }

        #region Protected/Public methods.

        protected void InitializeAllParameters(out string errorMessage)
        {
            errorMessage = String.Empty;

            foreach(PropertyInfo parameterInfo in GetType().GetProperties())
            {
                InitializeParameter(parameterInfo, out errorMessage);

                if(String.IsNullOrEmpty(errorMessage) == false)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes a parameter to its default value.
        /// </summary>
        /// <param name="parameterInfo">The property information for the parameter to be initialized.</param>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        protected void InitializeParameter(PropertyInfo parameterInfo, out string errorMessage)
        {
            errorMessage = String.Empty;
            ParameterBaseAttribute parameterAttribute = null;

            try
            {
                Type parameterType = GetParameterType(parameterInfo);
                parameterAttribute = GetParameterAttribute(parameterInfo);

                if((parameterAttribute != null) && (parameterType.IsArray == false))
                {
                    object parameter = parameterInfo.GetValue(this, null);

                    if(parameter == null)
                    {
                        if(parameterType.Name == "String")
                        {
                            parameter = UNDEFINED_STRING_VALUE;
                        }
                        else if(IsParameterTypePrimitive(parameterType) == true)
                        {
                            parameter = Activator.CreateInstance(parameterInfo.PropertyType);
                        }
                        else
                        {
                            parameter = Activator.CreateInstance(parameterType, new object[] { parameterAttribute });
                        }

                        parameterInfo.SetValue(this, parameter, null);
                    }
                    else if((parameterType.IsEnum == true) && (parameter.ToString() == "0"))
                    {
                        parameter = convertStringToPrimitiveParameter(parameterType, UNDEFINED_STRING_VALUE);
                        parameterInfo.SetValue(this, parameter, null);
                    }
                }
            }
            catch(Exception ex)
            {
                if(parameterAttribute != null)
                {
                    errorMessage = "Error initializing parameter '" + parameterAttribute.Name + "': " + ex.Message;
                }
                else
                {
                    errorMessage = "Error initializing parameter: " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Sets all parameters to default values.
        /// </summary>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        /// <param name="errorCode">Any of the values on this enum.</param>
        /// <param name="exception"></param>
        protected void SetAllParametersToDefault(out string errorMessage, out DataContainerErrorCode errorCode, out Exception exception)
        {
            errorMessage = String.Empty;
            errorCode = DataContainerErrorCode.NoError;
            exception = null;

            SetAllParameters(DataContainerSource.None, null, out errorMessage, out errorCode, out exception);
        }

        /// <summary>
        /// This function is used by the UI operation to set all the parameter values from a modified data grid view.
        /// </summary>
        public void SetAllParametersFromDataGridView(DataGridView[] parametersDataGridViews, out string errorMessage)
        {
            DataContainerErrorCode errorCode = DataContainerErrorCode.NoError;
            errorMessage = String.Empty;
            Exception exception = null;
            ParametersDataGridView = parametersDataGridViews;

            SetAllParameters(DataContainerSource.DataGridView, null, out errorMessage, out errorCode, out exception);

            SetAllSiteParametersFromDataGridView(parametersDataGridViews[0]);
        }

        /// <summary>
        /// Sets parameter values from either property values that exist, from the parameter attributes, or from a data container source (XML file or data grid view).
        /// </summary>
        /// <param name="dataContainerSource">XML file or from the developer menu grid.  If this is none, parameters are set from default values specified in their parameter attributes.</param>
        /// <param name="dataContainerPath">When the data container source in XML, this parameter is the path and file name of the file.  When the data container source is None, this parameter is nullified.</param>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        /// <param name="errorCode">Any of the values on this enum.</param>
        /// <param name="exception"></param>
        protected void SetAllParameters(DataContainerSource dataContainerSource, string dataContainerPath, out string errorMessage, out DataContainerErrorCode errorCode, out Exception exception)
        {
            string errorInformation = String.Empty; //This is additional information to include in the errorMessage
            errorMessage = String.Empty;
            errorCode = DataContainerErrorCode.NoError;
            exception = null;

            try
            {
                if(dataContainerSource == DataContainerSource.XmlFile)
                {
                    Parameters workingParameters = this;
                    DeserializeFromXml(ref workingParameters, dataContainerPath + Parameters.GetFileExtension(true), null);
                    CloneAllParameterValues(workingParameters);
                }
                else if(dataContainerSource == DataContainerSource.BinaryFile)
                {
                    Parameters workingParameters = this;
                    DeserializeFromBinary(ref workingParameters, dataContainerPath + Parameters.GetFileExtension(true));
                    CloneAllParameterValues(workingParameters);
                }
                else
                {
                    foreach(PropertyInfo parameterInfo in GetType().GetProperties())
                    {
                        DataContainerErrorCode parameterErrorCode = DataContainerErrorCode.NoError;

                        SetParameter(parameterInfo, dataContainerSource, out errorInformation, out parameterErrorCode, out exception);

                        if(parameterErrorCode != DataContainerErrorCode.NoError)
                        {
                            errorCode = parameterErrorCode;
                            errorMessage = errorInformation;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                if(ex.InnerException == null)
                {
                    errorMessage = ex.Message;
                    exception = ex;
                }
                else
                {
                    errorMessage = ex.InnerException.Message;
                    exception = ex.InnerException;
                }

                if(errorMessage.Contains("Missing"))
                {
                    errorCode = DataContainerErrorCode.MissingParameter;
                }
                else
                {
                    errorCode = DataContainerErrorCode.InvalidParameterValue;
                }
            }
        }

        private void SetParameter(PropertyInfo parameterInfo, DataContainerSource dataContainerSource, out string errorMessage, out DataContainerErrorCode errorCode, out Exception exception)
        {
            string parameterValue = UNDEFINED_STRING_VALUE;
            errorMessage = String.Empty;
            errorCode = DataContainerErrorCode.NoError;
            exception = null;
            bool parameterSetOK = false;
            object parameter = null;
            Type parameterType = null;
            ParameterBaseAttribute parameterAttribute = null;

            try
            {
                parameterAttribute = GetParameterAttribute(parameterInfo);

                if(parameterAttribute == null)
                {
                    return;
                }

                parameterType = GetParameterType(parameterInfo);

                if(parameterType.IsArray == true)
                {
                    errorMessage = String.Empty;
                    SetParameterArray(parameterInfo, dataContainerSource);
                    parameterSetOK = true;
                }
                else if(IsParameterTypePrimitive(parameterType) == false)
                {
                    errorMessage = String.Empty;

                    //for non-primitive parameters:
                    //1. with empty spreadsheet, can create object and set to values in code
                    //2. with spreadsheet, create object, but don't set to values in code (have to set to values in GetParameterValueFromDataContainer())

                    parameter = null;
                    SetNonPrimitiveParameter(parameterInfo, dataContainerSource, ref parameter, null);
                    parameterValue = parameter.ToString();
                    parameterSetOK = true;
                }
                else
                {
                    parameterValue = parameterAttribute.DefaultValue;

                    if((parameterAttribute.Configurable && dataContainerSource != DataContainerSource.None) || 
                       (dataContainerSource == DataContainerSource.DataGridView) || (dataContainerSource == DataContainerSource.Database))
                    {
                        parameterSetOK = GetParameterValueFromDataContainer(parameterAttribute.Name, parameterType, parameterAttribute.RequiredInDataContainer, dataContainerSource, null, ref parameterValue, out errorMessage);

                        if(parameterSetOK == false)
                        {
                            //This is for when we add a new parameter to an existing test that doesn't contain the new parameter.
                            if(parameterAttribute.RequiredInDataContainer == false)
                            {
                                parameterSetOK = true;
                            }
                        }
                    }
                    else //Parameters are set from attributes or from values in properties.
                    {
                        parameterSetOK = true;

                        if((parameterType.Name != "String") || (parameterAttribute.RequiredInDataContainer == true))
                        {
                            if(String.IsNullOrEmpty(parameterValue) == true)
                            {
                                parameterValue = UNDEFINED_STRING_VALUE;
                            }
                        }
                    }

                    if(parameterSetOK == true)
                    {
                        parameter = convertStringToPrimitiveParameter(parameterType, parameterValue);
                        parameterInfo.SetValue(this, parameter, null);

                        if(parameterAttribute.SiteParameter == true)
                        {
                            if(dataContainerSource == DataContainerSource.None)
                            {
                                AddSiteParameterValue(this, parameterInfo, parameter, null, SiteLocation.Default.ToString(), out errorMessage);
                            }
                        }
                    }
                }
            }
            catch(ArgumentException argEx)
            {
                errorMessage = "Parameter '" + parameterAttribute.Name + "' value of '" + parameterValue + "' is invalid for this parameter type of " + parameterType.Name + ".  " + argEx.Message + "\nPossible values are:\n";

                if(parameterType.IsEnum == true)
                {
                    string[] enumNames = Enum.GetNames(parameterType);

                    foreach(string enumName in enumNames)
                    {
                        errorMessage += enumName + "\n";
                    }
                }

                errorCode = DataContainerErrorCode.InvalidParameterValue;
            }
            catch(TargetInvocationException tiEx)
            {
                errorMessage = "Parameter '" + parameterAttribute.Name + "' value of '" + parameterValue + "' is invalid for this parameter type of " + parameterType.Name + ".  " + tiEx.Message;
                errorCode = DataContainerErrorCode.InvalidParameterValue;
                exception = tiEx;
            }
            catch(FormatException fEx)
            {
                errorMessage = "Parameter '" + parameterAttribute.Name + "' value of '" + parameterValue + "' is invalid for this parameter type of " + parameterType.Name + ".  " + fEx.Message;
                errorCode = DataContainerErrorCode.InvalidParameterValue;
                exception = fEx;
            }
            catch(OverflowException oEx)
            {
                errorMessage = "Parameter '" + parameterAttribute.Name + "' value of '" + parameterValue + "' is invalid for this parameter type of " + parameterType.Name + ".  " + oEx.Message;
                errorCode = DataContainerErrorCode.InvalidParameterValue;
                exception = oEx;
            }
            catch(Exception ex)
            {
                if(parameter != null)
                {
                    errorMessage = "Setting parameter '" + parameterAttribute.Name + "' from data container error:  " + ex.Message;
                }
                else
                {
                    errorMessage = "Setting parameters from data container error:  " + ex.Message;
                }

                errorCode = DataContainerErrorCode.InvalidParameterValue;
                exception = ex;
            }

            if((parameterSetOK == false) && (errorCode == DataContainerErrorCode.NoError))
            {
                if(errorMessage.Contains("not found") == true)
                {
                    errorCode = DataContainerErrorCode.MissingParameter;
                }
                else
                {
                    errorCode = DataContainerErrorCode.InvalidParameterValue;
                }
            }
        }

        /// <summary>
        /// Sets all elements in an array parameter.
        /// </summary>
        /// <param name="parameterInfo">The property information for the array parameter to be set.</param>
        /// <param name="dataContainerSource">XML file or from the developer menu grid.  If this is none, parameters are set from XML file.</param>
        private void SetParameterArray(PropertyInfo parameterInfo, DataContainerSource dataContainerSource)
        {
            List<object> parameterElementObjects = new List<object>();
            Type parameterType = GetParameterType(parameterInfo);
            int parameterIndex = 0;
            string errorMessage = String.Empty;
            string elementString = String.Empty;
            string parameterName = String.Empty;
            bool parameterSetOK = false;
            object element = null;
            Array parameterArray = null;

            if((dataContainerSource == DataContainerSource.DataGridView) && (GetParameterAttribute(parameterInfo).Configurable == false))
            {
                return;
            }

            while((dataContainerSource != DataContainerSource.None) && ((parameterSetOK == true) || (parameterIndex == 0)))
            {
                parameterName = GetParameterAttribute(parameterInfo).Name + GetParameterArraySuffixName(parameterIndex);

                if(IsParameterTypePrimitive(parameterType) == true)
                {
                    parameterSetOK = GetParameterValueFromDataContainer(parameterName, parameterType, GetParameterAttribute(parameterInfo).RequiredInDataContainer, dataContainerSource, null, ref elementString, out errorMessage);
                    element = elementString;
                }
                else
                {
                    element = CreateNonPrimitiveParameterArrayElement(parameterInfo, parameterType, parameterIndex);
                    parameterSetOK = SetNonPrimitiveParameter(parameterInfo, dataContainerSource, ref element, parameterName);
                }

                if(parameterSetOK == true)
                {
                    parameterElementObjects.Add(element);
                }

                parameterIndex++;
            }

            if(parameterElementObjects.Count == 0)
            {
                if(IsParameterTypePrimitive(parameterType) == true)
                {
                    element = UNDEFINED_STRING_VALUE;
                }
                else
                {
                    element = CreateNonPrimitiveParameterArrayElement(parameterInfo, parameterType, 0);
                }

                parameterElementObjects.Add(element);
            }

            parameterArray = Array.CreateInstance(parameterType.GetElementType(), parameterElementObjects.Count);

            for(int element_index = 0; element_index < parameterElementObjects.Count; element_index++)
            {
                if(IsParameterTypePrimitive(parameterType.GetElementType()) == true)
                {
                    element = convertStringToPrimitiveParameter(parameterType.GetElementType(), parameterElementObjects[element_index].ToString());
                }
                else
                {
                    element = parameterElementObjects[element_index];
                }

                parameterArray.SetValue(element, element_index);
            }

            parameterInfo.SetValue(this, parameterArray, null);
        }

        /// <summary>
        /// This function is overloaded in the derived class, and is used to set-up non-primitive parameters (classes) from the parameter values (set in a derived overloaded function).
        /// </summary>
        /// <param name="parameterInfo">The property information for the parameter to be set.</param>
        /// <param name="dataContainerSource">XML file or from the developer menu grid.  If this is none, parameter is set from XML file.</param>
        /// <param name="parameter">The non-primitive parameter object to set stuff up in.  This is a reference to a pointer.</param>
        /// <returns>True if the parameter was set, false if not</returns>
        protected virtual bool SetNonPrimitiveParameter(PropertyInfo parameterInfo, DataContainerSource dataContainerSource, ref object parameter, string specifiedLookupPrefixName)
        {
            return false;
        }

        /// <summary>
        /// This function is overloaded in the derived class, and is utilized to get the parameter values from a data container (either data grid or XML file).
        /// </summary>
        /// <param name="parameterName">The name of the parameter to get the value for from the data container.</param>
        /// <param name="parameterValueType">The type of the parameter.</param>
        /// <param name="parameterRequired">True if the parameter must exist in the data container, false if it is optional.</param>
        /// <param name="dataContainerSource">Data container source.</param>
        /// <param name="parameterRow">The data grid view row for the parameter (used when dataContainerSource == DataContainerSource.DataGridView).</param>
        /// <param name="parameterValue">This is a reference.  The string value of the parameter to get from the data container.  If this returns nothing, the value of the parameter is not in the data container or there was an error getting it.</param>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        /// <returns>True if the parameter value was set, false if not.</returns>
        protected virtual bool GetParameterValueFromDataContainer(string parameterName, Type parameterValueType, bool parameterRequired, DataContainerSource dataContainerSource, DataGridViewRow parameterRow, ref string parameterValue, out string errorMessage)
        {
            parameterValue = String.Empty;
            errorMessage = "Need to call over-ridden GetParameterValueFromDataContainer method in derived class.";

            return false;
        }

        /// <summary>
        /// Converts a string into a primitive value for a corresponding parameter type.
        /// </summary>
        /// <param name="parameterType">The type of the parameter the value belongs to.</param>
        /// <param name="valueToConvert">The value to convert.</param>
        /// <returns>The converted value.</returns>
        protected static object convertStringToPrimitiveParameter(Type parameterType, string valueToConvert)
        {
            object convertedObject = null;

            if(parameterType.IsEnum == true)
            {
                if(valueToConvert == UNDEFINED_STRING_VALUE) //undefined is stored as description in GUI
                {
                    valueToConvert = Enum.GetNames(parameterType)[0]; //this is the default enum value (usually zero or some equivalent undefined value); we're trying to prevent undefined values in enums since that would not be user friendly for a GUI
                }
                convertedObject = Enum.Parse(parameterType, GetEnumName(parameterType, valueToConvert), true);
            }
            else
            {
                if(valueToConvert == UNDEFINED_STRING_VALUE)
                {
                    valueToConvert = GetPrimitiveParameterInvalidValue(parameterType).ToString();
                }
                convertedObject = Convert.ChangeType(valueToConvert, parameterType);
            }

            return convertedObject;
        }

        /// <summary>
        /// Depending on the parameter type, this function will return a "undefined" parameter value as a string.  Value will be non-valid if the parameter type is a primitive (bool, int, etc...), otherwise a zero string will be returned.
        /// </summary>
        /// <param name="parameterType">The parameter type passed in.</param>
        /// <returns>Either a invalid value for a primitive type, or zero for a non primitive type.</returns>
        protected static object GetPrimitiveParameterInvalidValue(Type parameterType)
        {
            object invalidObject = null;

            if(parameterType == typeof(System.Boolean))
            {
                invalidObject = "false";
            }
            else if(parameterType == typeof(System.Int32))
            {
                invalidObject = System.Int32.MinValue.ToString();
            }
            else if(parameterType == typeof(System.Double))
            {
                invalidObject = Int32.MinValue.ToString();
            }
            else if(parameterType == typeof(System.Int64))
            {
                invalidObject = System.Int32.MinValue.ToString();
            }
            else if(parameterType == typeof(System.Int16))
            {
                System.Int16 i = System.Int16.MinValue;
                invalidObject = i.ToString();
            }
            else if(parameterType == typeof(System.SByte))
            {
                System.SByte i = System.SByte.MinValue;
                invalidObject = i.ToString();
            }
            else if(parameterType == typeof(System.UInt64))
            {
                invalidObject = System.Int32.MaxValue.ToString();
            }
            else if(parameterType == typeof(System.UInt32))
            {
                invalidObject = System.UInt32.MaxValue.ToString();
            }
            else if(parameterType == typeof(System.UInt16))
            {
                System.UInt16 i = System.UInt16.MaxValue;
                invalidObject = i.ToString();
            }
            else if(parameterType == typeof(System.Byte))
            {
                System.Byte i = System.Byte.MaxValue;
                invalidObject = i.ToString();
            }
            else if(parameterType == typeof(System.String))
            {
                invalidObject = UNDEFINED_STRING_VALUE;
            }
            else
            {
                invalidObject = "0";
            }

            return invalidObject;
        }

        /// <summary>
        /// Copies all parameter property values (the same as the parameter names) from a given parameter object by reference.  This method is used to simplify assigning values to local parameter class variables for Measurement functions.
        /// </summary>
        /// <param name="parameters">The parameters to copy all parameter property values from.</param>
        public void CloneAllParameterValues(Parameters parameters)
        {
            object clonedObject = null;

            foreach(PropertyInfo parameterProperty in GetType().GetProperties())
            {
                if(parameterProperty.GetSetMethod() != null)
                {
                    object parameter = parameterProperty.GetValue(parameters, null);

                    if(parameter is ICloneable)
                    {
                        clonedObject = ((ICloneable)parameter).Clone();
                    }
                    else
                    {
                        clonedObject = parameter;
                    }

                    parameterProperty.SetValue(this, clonedObject, null);
                }
            }

            if(parameters.SiteParameters != null && parameters.SiteParametersInfo != null)
            {
                MemoryStream memoryStream = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(memoryStream, parameters.SiteParameters);
                memoryStream.Position = 0;
                this.SiteParameters = (Dictionary<string, object>)formatter.Deserialize(memoryStream);
                memoryStream.Position = 0;
                formatter.Serialize(memoryStream, parameters.SiteParametersInfo);
                memoryStream.Position = 0;
                this.SiteParametersInfo = (Dictionary<string, PropertyInfo>)formatter.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Creates a copy of a Parameters object by value.  The original does not get modified, and the returned parameters are new again (no linked references).
        /// </summary>
        /// <returns>A copy of a Parameters object.</returns>
        public object Clone()
        {
            DataContainerSource dataContainerToUse = DataContainerToUse;

            //We do not want to pull from the data container when doing a clone, since we're deserializing below and don't want to overwrite the data
            DataContainerToUse = DataContainerSource.None;

            Parameters cloned = (Parameters)Activator.CreateInstance(GetType());

            DataContainerToUse = dataContainerToUse;

            MemoryStream memoryStream;
            SerializeToBinary(this, out memoryStream);
            memoryStream.Position = 0;
            DeserializeFromBinary(ref cloned, memoryStream);

            return cloned;
        }

        /// <summary>
        /// Returns the parameter base attribute based on the property information that was passed in.
        /// </summary>
        /// <param name="parameterProperty">A property to retrieve its parameter attribute for.</param>
        /// <returns>The parameter attribute.</returns>
        public static ParameterBaseAttribute GetParameterAttribute(PropertyInfo parameterProperty)
        {
            ParameterBaseAttribute parameterAttribute = null;
            object[] attributes = parameterProperty.GetCustomAttributes(typeof(ParameterBaseAttribute), true);

            if(attributes.Length > 0)
            {
                parameterAttribute = (ParameterBaseAttribute)attributes[0];
            }

            return parameterAttribute;
        }

        /// <summary>
        /// Gets parameter type based on the property information passed in.
        /// </summary>
        /// <param name="parameterProperty"></param>
        /// <returns></returns>
        protected static Type GetParameterType(PropertyInfo parameterProperty)
        {
            return parameterProperty.PropertyType;
        }

        /// <summary>
        /// Gets the parameter based on the property information passed in.
        /// </summary>
        /// <param name="parameterProperty">Property information of the parameter to get the value of.</param>
        /// <returns>A reference to an object of the parameter.  Object that is returned will be cast appropriately to its internal type.</returns>
        public object GetParameter(PropertyInfo parameterProperty)
        {
            return parameterProperty.GetValue(this, null);
        }

        /// <summary>
        /// Gets the parameter based on the property name passed in.
        /// </summary>
        /// <param name="propertyName">Property name of the parameter to get the value of.</param>
        /// <returns>A reference to an object of the parameter.  Object that is returned will be cast appropriately to its internal type.</returns>
        public object GetParameter(string propertyName)
        {
            object parameter = null;
            PropertyInfo parameterProperty = GetType().GetProperty(propertyName);

            if(parameterProperty != null)
            {
                parameter = GetParameter(parameterProperty);
            }

            return parameter;
        }

        /// <summary>
        /// Gets a particular parameter's PropertyInfo based on the parameter name.
        /// </summary>
        /// <param name="parameterName">Parameter name to search for.</param>
        /// <returns>The PropertyInfo for the requested parameter.</returns>
        protected PropertyInfo GetParameterInfo(string parameterName)
        {
            PropertyInfo foundParameter = null;

            foreach(PropertyInfo parameterInfo in GetType().GetProperties())
            {
                ParameterBaseAttribute parameterAttribute = GetParameterAttribute(parameterInfo);

                if((parameterAttribute != null) && (parameterAttribute.Name == parameterName))
                {
                    foundParameter = parameterInfo;
                    break;
                }
            }

            return foundParameter;
        }

        /// <summary>
        /// Sets the value of a parameter property and allows for setting array parameters by an index.
        /// </summary>
        /// <param name="parameterProperty">Parameter property of the parameter to set the value for.</param>
        /// <param name="valueToSet">The value to set for the parameter property.  If the parameterProperty is an array, then this value will be set for the element index specified.</param>
        /// <param name="index">If parameter property is an array, this is the element index of the array to set the value for.</param>
        public void SetParameter(PropertyInfo parameterProperty, object valueToSet, int index)
        {
            if(parameterProperty.PropertyType.IsArray == true)
            {
                ((Array)GetParameter(parameterProperty)).SetValue(valueToSet, index);
            }
            else
            {
                parameterProperty.SetValue(this, valueToSet, null);
            }
        }

        public void SetParameter(PropertyInfo parameterProperty, object valueToSet)
        {
            parameterProperty.SetValue(this, valueToSet, null);
        }

        /// <summary>
        /// Sets the value of a parameter property and allows for setting array parameters by an index.
        /// </summary>
        /// <param name="parameterProperty">Parameter property of the parameter to set the value for.</param>
        /// <param name="valueToSet">The string value to set for the parameter property.  This will be converted to the appropriate type for the specified parameter.  If the parameterProperty is an array, then this value will be set for the element index specified.</param>
        /// <param name="index">If parameter property is an array, this is the element index of the array to set the value for.</param>
        public void SetParameter(PropertyInfo parameterProperty, string valueToSet, int index)
        {
            object convertedValueToSet = convertStringToPrimitiveParameter(GetParameterType(parameterProperty), valueToSet);

            SetParameter(parameterProperty, convertedValueToSet, index);
        }

        /// <summary>
        /// Determines if a parameter is an array based on the parameter property information.
        /// </summary>
        /// <param name="parameters">Parameter object.</param>
        /// <param name="propertyInfo">Parameter property of the parameter to check.</param>
        /// <returns>True if the parameter is an array, false if not.</returns>
        public static bool IsParameterArray(Parameters parameters, PropertyInfo parameterProperty)
        {
            Type parameterType = parameters.GetParameter(parameterProperty).GetType();
            return parameterType.IsArray;
        }

        /// <summary>
        /// Modifies the size of a parameter array by allocating new memory for the array, copying the old values to the new array, and freeing the old array.
        /// </summary>
        /// <param name="parameterProperty">The parameter property of the parameter to modify its size for.</param>
        /// <param name="newArrayLength">The new length.  This parameter is truncated if the length is less than the old array sie.</param>
        public void ModifyParameterArraySize(string propertyName, int newArrayLength)
        {
            PropertyInfo parameterProperty = GetType().GetProperty(propertyName);

            if(parameterProperty != null)
            {
                ModifyParameterArraySize(parameterProperty, newArrayLength);
            }
            else
            {
                throw new ArgumentException("Cannot find parameter property '" + propertyName + "' to modify its array size.", propertyName);
            }
        }

        /// <summary>
        /// Modifies the size of a parameter array by allocating new memory for the array, copying the old values to the new array, and freeing the old array.
        /// </summary>
        /// <param name="parameterProperty">The parameter property of the parameter to modify its size for.</param>
        /// <param name="newArrayLength">The new length.  This parameter is truncated if the length is less than the old array sie.</param>
        public void ModifyParameterArraySize(PropertyInfo parameterProperty, int newArrayLength)
        {
            int minArrayLength = 0;
            object parameter = GetParameter(parameterProperty);
            Type parameterType = parameter.GetType();

            if(parameterType.IsArray == true)
            {
                Array oldParameterArray = (Array)parameter;
                Type elementType = parameterType.GetElementType();
                object element;
                Array newParameterArray = Array.CreateInstance(elementType, newArrayLength);

                if(newArrayLength > oldParameterArray.Length)
                {
                    minArrayLength = oldParameterArray.Length;
                }
                else
                {
                    minArrayLength = newArrayLength;
                }

                Array.Copy(oldParameterArray, newParameterArray, minArrayLength);

                for(int parameterElementIndex = minArrayLength; parameterElementIndex < newArrayLength; parameterElementIndex++)
                {
                    if(IsParameterTypePrimitive(parameterType.GetElementType()) == true)
                    {
                        element = convertStringToPrimitiveParameter(elementType, UNDEFINED_STRING_VALUE);
                    }
                    else
                    {
                        element = CreateNonPrimitiveParameterArrayElement(parameterProperty, parameterType, parameterElementIndex);
                    }

                    newParameterArray.SetValue(element, parameterElementIndex);
                }

                parameterProperty.SetValue(this, newParameterArray, null);
            }
        }

        /// <summary>
        /// This function is used to create a non-primitive parameter array element.
        /// </summary>
        /// <param name="parameterType">The type of the parameter (some class derived from Parameters).</param>
        /// <param name="elementIndex">Array element index position of the element being created.</param>
        /// <returns>The array element object created.</returns>
        private static object CreateNonPrimitiveParameterArrayElement(PropertyInfo parameterInfo, Type parameterType, int elementIndex)
        {
            object element = null;

            if(parameterType.IsArray == true)
            {
                object[] parameters = new object[1];

                //Modify the name scheme to include the element index
                ParameterBaseAttribute parameter = GetParameterAttribute(parameterInfo);
                parameter.Name = parameter.Name + GetParameterArraySuffixName(elementIndex);

                parameters[0] = parameter;

                element = Activator.CreateInstance(parameterType.GetElementType(), parameters);
            }

            return element;
        }

        /// <summary>
        /// Converts all (including arrays) of the Parameters object's parameters to a data grid view format.
        /// </summary>
        /// <param name="parametersDataGridView">A Data Grid View that will contain the converted Parameters object parameters.</param>
        public void ToDataGridView(ref DataGridView[] parametersDataGridView)
        {
            string parameterName = string.Empty;
            int parameterIndex = -1;

            foreach(DataGridView dataGridView in parametersDataGridView)
            {
                dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            }

            foreach(PropertyInfo propertyInfo in GetType().GetProperties())
            {
                Type type = GetParameterType(propertyInfo);
                ParameterBaseAttribute parameterAttribute = Parameters.GetParameterAttribute(propertyInfo);

                if(parameterAttribute != null)
                {
                    parameterName = parameterAttribute.Name;
                }

                parameterIndex = GetParameterDataGridViewIndex(parameterName, type);

                if(parameterIndex >= 0)
                {
                    AddParameterToDataGridView(propertyInfo, ref parametersDataGridView[parameterIndex]);
                }
            }

            if(SiteParameters != null)
            {
                foreach(KeyValuePair<string, object> siteParameter in SiteParameters)
                {
                    PropertyInfo parameterInfo = null;
                    SiteParametersInfo.TryGetValue(siteParameter.Key, out parameterInfo);

                    if(parameterInfo != null)
                    {
                        parameterIndex = GetParameterDataGridViewIndex("", siteParameter.Value.GetType());

                        if(parameterIndex >= 0)
                        {
                            ParameterBaseAttribute parameterAttribute = Parameters.GetParameterAttribute(parameterInfo);
                            AddPrimitiveParameterToDataGridView(siteParameter.Key, parameterInfo, parameterAttribute, siteParameter.Value.GetType(), siteParameter.Value, true, -1, ref parametersDataGridView[parameterIndex]);
                        }
                    }
                }
            }

            foreach(DataGridView dataGridView in parametersDataGridView)
            {
                if(dataGridView.Columns["Sorting"] != null)
                {
                    dataGridView.Sort(dataGridView.Columns["Sorting"], ListSortDirection.Ascending);
                }
                else
                {
                    dataGridView.Sort(dataGridView.Columns["Name"], ListSortDirection.Ascending);
                }

                dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
        }

        /// <summary>
        /// Converts a Parameters object's parameter to a data grid view format.
        /// </summary>
        /// <param name="parameterProperty">The parameter property of the Parameters object to convert.</param>
        /// <param name="parametersDataGridView">A Data Grid View that will contain the converted Parameters object parameter.</param>
        private void AddParameterToDataGridView(PropertyInfo parameterProperty, ref DataGridView parametersDataGridView)
        {
            object parameter = null;

            ParameterBaseAttribute parameterAttribute = GetParameterAttribute(parameterProperty);

            if(parameterAttribute != null)
            {
                Type parameterType = GetParameterType(parameterProperty);

                if(parameterType.IsArray == true)
                {
                    Array parameterArray = (Array)GetParameter(parameterProperty);

                    for(int parameterIndex = 0; parameterIndex < parameterArray.Length; parameterIndex++)
                    {
                        parameter = parameterArray.GetValue(parameterIndex);

                        if(IsParameterTypePrimitive(parameterType) == true)
                        {
                            AddPrimitiveParameterToDataGridView(parameterAttribute.Name + GetParameterArraySuffixName(parameterIndex), parameterProperty, parameterAttribute, parameterType, parameter, false, parameterIndex, ref parametersDataGridView);
                        }
                        else
                        {
                            ((IParameter)parameter).ToDataGridView(parameterProperty, ref parametersDataGridView, IsParameterDisabled(parameterAttribute.Name, null));
                        }
                    }
                }
                else
                {
                    if(IsParameterTypePrimitive(parameterType) == true)
                    {
                        AddPrimitiveParameterToDataGridView(parameterAttribute.Name, parameterProperty, parameterAttribute, parameterType, GetParameter(parameterProperty), false, -1, ref parametersDataGridView);
                    }
                    else
                    {
                        parameter = GetParameter(parameterProperty);
                        ((IParameter)parameter).IsParameterValueValid();
                        ((IParameter)parameter).ToDataGridView(parameterProperty, ref parametersDataGridView, IsParameterDisabled(parameterAttribute.Name, null));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a parameter to a data grid view.
        /// </summary>
        /// <param name="parameterName">The name of the parameter.  This can be overloaded for array types (e.g to index the name to the element).</param>
        /// <param name="parameterProperty">The property information of the parameter.</param>
        /// <param name="parameterAttribute">The parameter attribute of the parameter.</param>
        /// <param name="parameterType">The type of the parameter.</param>
        /// <param name="parameter">The parameter object.</param>
        /// <param name="parametersDataGridView">The data grid view to add the parameter to.</param>
        private void AddPrimitiveParameterToDataGridView(string parameterName, PropertyInfo parameterProperty, ParameterBaseAttribute parameterAttribute, Type parameterType, object parameter, bool isSiteParameter, int arrayIndex, ref DataGridView parametersDataGridView)
        {
            if(parameterAttribute != null)
            {
                int parameterIndex = parametersDataGridView.Rows.Add();
                DataGridViewRow parameterRow = parametersDataGridView.Rows[parameterIndex];
                SetDataGridViewCell(parameterRow, "Name", parameterName, true);

                //Value types need to be read/write to enable the dropdown selection for enums and bools
                if(parameterAttribute.SiteParameter == true && parameterName.Contains("_for_site_") == false)
                {
                    SetDataGridViewCell(parameterRow, "Value", parameterType, parameter, true); //make site parameter readonly only and we'll allow editing via a context menu on the paramter in the DGV
                }
                else
                {
                    SetDataGridViewCell(parameterRow, "Value", parameterType, parameter, !parameterAttribute.Configurable);
                }

                SetDataGridViewCell(parameterRow, "Type", parameterType.Name, true);
                SetDataGridViewCell(parameterRow, "Units", parameterAttribute.Units, true);
                SetDataGridViewCell(parameterRow, "Default", parameterAttribute.DefaultValue, true);
                SetDataGridViewCell(parameterRow, "Description", parameterAttribute.Description, true);
                SetDataGridViewCell(parameterRow, "PropertyInfo", parameterProperty, true);
                SetDataGridViewCell(parameterRow, "SiteSupport", parameterAttribute.SiteParameter, true);
                SetDataGridViewCell(parameterRow, "SiteParameter", isSiteParameter, true);

                if(IsParameterDisabled(parameterAttribute.Name, null) == true)
                {
                    parameterRow.DefaultCellStyle.ForeColor = System.Drawing.Color.LightGray;
                }
                else if(parameterAttribute.Configurable == false)
                {
                    parameterRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
                }
                else if(IsParameterValueValid(parameterProperty, arrayIndex) == false)
                {
                    parameterRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Red;
                }
                else if(parameterAttribute.SiteParameter == true)
                {
                    parameterRow.DefaultCellStyle.ForeColor = System.Drawing.Color.Blue;
                }
            }
        }

        /// <summary>
        /// Sets the cell on a data grid view row.
        /// </summary>
        /// <param name="row">The row of the data grid view to edit the cell on.</param>
        /// <param name="columnName">The column name of the cell to edit. (Can be "Name", "Value", "Type", "Units", "Default", or "Description").</param>
        /// <param name="cellValue">The object in the cell to edit.</param>
        /// <param name="cellReadOnly">Make the cell read-only if this parameter is set to true.</param>
        public static void SetDataGridViewCell(DataGridViewRow row, string columnName, object cellValue, bool cellReadOnly)
        {
            row.Cells[columnName].Value = cellValue;
            row.Cells[columnName].ReadOnly = cellReadOnly;
        }

        /// <summary>
        /// Sets the cell on a data grid view row.
        /// </summary>
        /// <param name="row">The row of the data grid view to edit the cell on.</param>
        /// <param name="columnName">The column name of the cell to edit. (Can be "Name", "Value", "Type", "Units", "Default", or "Description").</param>
        /// <param name="valueType">The type of the value for the cell.  This is used to determine how the object in the cell needs to be formatted if that is necessary.</param>
        /// <param name="cellValue">The object in the cell to edit.</param>
        /// <param name="cellReadOnly">Make the cell read-only if this parameter is set to true.</param>
        public static void SetDataGridViewCell(DataGridViewRow row, string columnName, Type valueType, object cellValue, bool cellReadOnly)
        {
            //This is here so that arrays and non arrays can access the same code here
            if(valueType.IsArray == true)
            {
                valueType = valueType.GetElementType();
            }

            if(valueType.IsEnum == true)
            {
                DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                cell.FlatStyle = FlatStyle.Popup;

                foreach(Enum enumName in Enum.GetValues(valueType))
                {
                    cell.Items.Add(GetEnumDescription(enumName)); //Use the description in the enumeration.  Description is for the item, enum name is for the value.
                }

                cell.Sorted = true;
                string s = GetEnumDescription((Enum)Enum.Parse(valueType, cellValue.ToString()));
                if(cell.Items.Contains(s))
                {
                   cell.Value = s;
                }
                else
                {
                    MessageBox.Show(String.Format("Error trying to set the value '{0}' for the parameter of enum type '{1}'.  This value is not a valid enum name for this type.  This could have happened if a parameter type was changed in a different version of the test application compared to the test app last used to save this test.\r\n\r\nThe parameter will be left blank for now.  Please set this parameter to a valid value before saving the test.", cellValue, valueType), "Test User Interface", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                row.Cells[columnName] = cell;
                cell.ReadOnly = cellReadOnly;
            }
            else if(valueType.Name == "Boolean")
            {
                DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();
                cell.FlatStyle = FlatStyle.Popup;
                cell.Items.Add("True");
                cell.Items.Add("False");
                cell.Value = cellValue.ToString();

                row.Cells[columnName] = cell;
                cell.ReadOnly = cellReadOnly;
            }
            else
            {
                DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                cell.Value = cellValue;
                row.Cells[columnName] = cell;
                cell.ReadOnly = cellReadOnly;
            }
        }
        /// <summary>
        /// Takes a DataGridViews and an indicator and return the data grid view row in which the indicator was found.  
        /// </summary>
        /// <param name="columnNameToSearch">The column name to search (can be "Name", "Value", "Type", "Units", "Default", or "Description").</param>
        /// <param name="cellValueToFind">The value to find in the specified column name.</param>
        /// <param name="dataGridView">The data grid view to find the row in.</param>
        public static DataGridViewRow FindDataGridViewRow(string columnNameToSearch, string cellValueToFind, DataGridView dataGridView)
        {
            return FindDataGridViewRow(columnNameToSearch, cellValueToFind, dataGridView, 0);
        }

        /// <summary>
        /// Takes a DataGridViews and an indicator and return the data grid view row in which the indicator was found.  
        /// </summary>
        /// <param name="columnNameToSearch">The column name to search (can be "Name", "Value", "Type", "Units", "Default", or "Description").</param>
        /// <param name="cellValueToFind">The value to find in the specified column name.</param>
        /// <param name="dataGridView">The data grid view to find the row in.</param>
        /// <param name="startingRowIndex">The row index of the data grid view to begin searching at.</param>
        public static DataGridViewRow FindDataGridViewRow(string columnNameToSearch, string cellValueToFind, DataGridView dataGridView, int startingRowIndex)
        {
            int index = startingRowIndex;
            DataGridViewRow foundRow = null;

            while((index < dataGridView.Rows.Count) && (foundRow == null))
            {
                object cellValue = dataGridView.Rows[index].Cells[columnNameToSearch].Value;

                if((cellValue != null) && (cellValue.ToString() == cellValueToFind))
                {
                    foundRow = dataGridView.Rows[index];
                }

                index++;
            }

            return foundRow;
        }

        /// <summary>
        /// Serializes a parameters object to an XML file.
        /// </summary>
        /// <param name="parameters">The parameters object to serialize.</param>
        /// <param name="xmlFile">The path of the file to place the serialized parameters object in.</param>
        protected static void SerializeToXml(Parameters parameters, string xmlFile)
        {
            //In order for serialization to work, this class must have a parameter-less constructor
            XmlSerializer serializer = new XmlSerializer(parameters.GetType());
            TextWriter writer = new StreamWriter(xmlFile);
            serializer.Serialize(writer, parameters);
            writer.Close();
        }

        /// <summary>
        /// Deserializes parameters and copies the values to a parameters object.
        /// </summary>
        /// <param name="parameters">The parameters object to copy the deserialized parameters to.  If this parameter object does not exist, a new parameters object will be created based on the parameter specified.</param>
        /// <param name="xmlFile">The path of the file to place the serialized parameters object in.</param>
        /// <param name="nameSpace">For the Create method, this is the name space of the project that contains the assembly the application is testing.</param>
        protected static void DeserializeFromXml(ref Parameters parameters, string xmlFile, string nameSpace)
        {
            if(parameters == null)
            {
                parameters = Parameters.Create(xmlFile, nameSpace);
            }

            XmlSerializer serializer = new XmlSerializer(parameters.GetType());
            TextReader reader = new StreamReader(xmlFile);

            DataContainerToUse = DataContainerSource.None;
            parameters = (Parameters)serializer.Deserialize(reader);
            DataContainerToUse = DataContainerSource.XmlFile;
            reader.Close();
        }

        /// <summary>
        /// Serializes a parameters object to a binary file.
        /// </summary>
        /// <param name="parameters">The parameters object to serialize.</param>
        /// <param name="binaryFile">The path of the file to place the serialized parameters object in.</param>
        protected static void SerializeToBinary(Parameters parameters, string binaryFile)
        {
            FileStream fileStream = new FileStream(binaryFile, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fileStream, parameters);
            fileStream.Close();
        }

        /// <summary>
        /// Deserializes parameters and copies the values to a parameters object.
        /// </summary>
        /// <param name="parameters">The parameters object to copy the deserialized parameters to.</param>
        /// <param name="binaryFile">The path of the file containing the serialized parameters object.</param>
        protected static void DeserializeFromBinary(ref Parameters parameters, string binaryFile)
        {
            FileStream fileStream = new FileStream(binaryFile, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ParametersSerializationBinder();
            parameters = (Parameters)formatter.Deserialize(fileStream);
            fileStream.Close();
        }

        /// <summary>
        /// Serializes a parameters object to memory.
        /// </summary>
        /// <param name="parameters">The parameters object to serialize.</param>
        /// <param name="memoryStream">The memory stream location to place the serialized parameters object.</param>
        protected static void SerializeToBinary(Parameters parameters, out MemoryStream memoryStream)
        {
            memoryStream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(memoryStream, parameters);
        }

        /// <summary>
        /// Deserializes parameters and copies the values to a parameters object.
        /// </summary>
        /// <param name="parameters">The parameters object to copy the deserialized parameters to.</param>
        /// <param name="memoryStream">The memory stream to retrieve the serialized parameters object from.</param>
        protected static void DeserializeFromBinary(ref Parameters parameters, MemoryStream memoryStream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ParametersSerializationBinder();
            parameters = (Parameters)formatter.Deserialize(memoryStream);
        }

        /// <summary>
        /// Creates a parameter object.
        /// </summary>
        /// <param name="xmlFile">The XML file to read the parameters object type information from.</param>
        /// <param name="nameSpace">The name space of the project that contains the assembly the application is testing.</param>
        /// <returns>A newly created parameters object.</returns>
        public static Parameters Create(string xmlFile, string nameSpace)
        {
            XmlDocument doc = new XmlDocument();
            XmlTextReader reader = new XmlTextReader(xmlFile);
            reader.XmlResolver = null;
            doc.Load(reader);
            return (Parameters)Activator.CreateInstance(Type.GetType(nameSpace + "." + doc.DocumentElement.Name));
        }
        #endregion

        #region Helper functions.
        /// <summary>
        /// Determines if the parameter type is a primitive type: byte, signed byte, boolean, char, decimal, double, single, int, uint, nint, nuint, long, ulong, short, ushort, float, string, or enum.
        /// </summary>
        /// <param name="parameterType">The type to check for being a primitive type.</param>
        /// <returns>True if the parameter is a primitive type, false if not.</returns>
        protected static bool IsParameterTypePrimitive(Type parameterType)
        {
            bool retVal = true;
            Type baseType = parameterType;

            if(parameterType.IsArray == true)
            {
                baseType = parameterType.GetElementType();
            }

            if(baseType.IsPrimitive == true)
            {
                retVal = true;
            }
            else if(baseType.IsEnum == true)
            {
                retVal = true;
            }
            else if(baseType.Name == "String")
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// This method is overloaded in each library derived from this class.  This method returns the index of the data grid view for putting parameters in that depends on the parameter name and type.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="parameterType">The parameter type.</param>
        /// <returns>The index of the data grid view for a particular parameter name and type.</returns>
        protected virtual int GetParameterDataGridViewIndex(string parameterName, Type parameterType)
        {
            return 0;
        }

        /// <summary>
        /// This method allows for specifying different parameter values per site.  The name of the parameter for each site will be given a unique name according to the site name.
        /// </summary>
        /// <param name="parameters">The parameters object to add the site parameter value to.</param>
        /// <param name="parameterProperty">The property information of the parameter to set for a particular site.</param>
        /// <param name="parameterValue">The parameter value to set for the particular site being set.  May be null to set to no parameter, or "undefined".</param>
        /// <param name="fullLookupName">This field is used to direct the parameter to the site parameter rather than the default one.  The siteName field is what is appended to the parameter name specifying which site to set the value for.</param>
        /// <param name="siteName">The site name indicating the location of the corresponding parameter value to set.  If this parameter is null, default is assumed.  If this is an empty string, error.</param>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        public static void AddSiteParameterValue(Parameters parameters, PropertyInfo parameterProperty, object parameterValue, string fullLookupName, string siteName, out string errorMessage)
        {
            errorMessage = String.Empty;
            string parameterNameAndSiteName = String.Empty;
            ParameterBaseAttribute parameterAttribute = Parameters.GetParameterAttribute(parameterProperty);

            try
            {
                if(parameterAttribute.SiteParameter == true)
                {
                    if(String.IsNullOrEmpty(fullLookupName) == true)
                    {
                        parameterNameAndSiteName = parameterAttribute.Name + "_for_site_" + siteName;
                    }
                    else
                    {
                        parameterNameAndSiteName = fullLookupName;
                    }

                    if(parameters.SiteParameters == null)
                    {
                        parameters.SiteParameters = new Dictionary<string, object>(10);
                    }

                    if(parameters.SiteParametersInfo == null)
                    {
                        parameters.SiteParametersInfo = new Dictionary<string, PropertyInfo>(10);
                    }

                    if(parameterValue == null)
                    {
                        parameterValue = UNDEFINED_STRING_VALUE;
                    }

                    object valueToUse = convertStringToPrimitiveParameter(GetParameterType(parameterProperty), parameterValue.ToString());

                    parameters.SiteParameters.Remove(parameterNameAndSiteName);
                    parameters.SiteParameters.Add(parameterNameAndSiteName, valueToUse);

                    parameters.SiteParametersInfo.Remove(parameterNameAndSiteName);
                    parameters.SiteParametersInfo.Add(parameterNameAndSiteName, parameterProperty);
                }
                else
                {
                    errorMessage = "Parameter '" + parameterAttribute.Name + "' does not support site parameter values.";
                }
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// This method allows deleting any or all unwanted site parameter values.
        /// </summary>
        /// <param name="parameters">The parameters object to delete the site parameter from.</param>
        /// <param name="parameterNameAndSiteName">The parameter name and the name of the site to delete the parameter for.</param>
        /// <param name="errorMessage">If the method succeeds, this string will contain no text.  If the method fails, this string will contain text that describes the error.</param>
        public static void DeleteSiteParameterValue(Parameters parameters, string parameterNameAndSiteName, out string errorMessage)
        {
            errorMessage = String.Empty;

            try
            {
                if(parameters.SiteParameters != null)
                {
                    parameters.SiteParameters.Remove(parameterNameAndSiteName);
                }

                if(parameters.SiteParametersInfo != null)
                {
                    parameters.SiteParametersInfo.Remove(parameterNameAndSiteName);
                }
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
            }
        }

        /// <summary>
        /// This method returns a bool value indicating if the parameter supports setting a value per site.
        /// </summary>
        /// <param name="parameterInfo">PropertyInfo of the parameter in question.</param>
        /// <returns>True if the parameter supports site values, false if not.</returns>
        public static bool DoesParameterSupportSiteValue(PropertyInfo parameterProperty)
        {
            return GetParameterAttribute(parameterProperty).SiteParameter;
        }

        /// <summary>
        /// Gets the value of a parameter for the current site location.  If the parameter is not found for the current site location, an empty (e.g. default) value of the parameter is returned.
        /// </summary>
        /// <param name="parameterName">Parameter name to search for.</param>
        /// <param name="parameterType">Parameter type to use for conversion.</param>
        /// <returns>The parameter.</returns>
        protected object GetSiteParameterValue(string parameterName, Type parameterType)
        {
            object parameterValue = null;
            string key = parameterName + "_for_site_" + SiteLocation.ToString();

            if(SiteParameters != null)
            {
                SiteParameters.TryGetValue(key, out parameterValue);

                // If no parameter found for the current site location then try fallback to the default site parameter.
                if (parameterValue == null)
                {
                    key = parameterName + "_for_site_" + SiteLocation.Default.ToString();
                    SiteParameters.TryGetValue(key, out parameterValue);
                }

                if(parameterValue != null)
                {
                    return convertStringToPrimitiveParameter(parameterType, parameterValue.ToString());
                }
            }

            return convertStringToPrimitiveParameter(parameterType, UNDEFINED_STRING_VALUE);
        }

        /// <summary>
        /// Sets all "parameters with a unique name based on a site name" from a data grid view.  This is used for setting all site parameter values from a data grid view center-cell edit.
        /// </summary>
        /// <param name="parametersDataGridView">The data grid view of parameters to inspect.</param>
        private void SetAllSiteParametersFromDataGridView(DataGridView parametersDataGridView)
        {
            string errorMessage = String.Empty;

            foreach(DataGridViewRow row in parametersDataGridView.Rows)
            {
                if((bool)row.Cells["SiteParameter"].Value == true)
                {
                    PropertyInfo parameterProperty = (PropertyInfo)row.Cells["PropertyInfo"].Value;
                    string parameterNameAndSiteName = row.Cells["Name"].Value.ToString();

                    AddSiteParameterValue(this, parameterProperty, row.Cells["Value"].Value, parameterNameAndSiteName, null, out errorMessage);
                }
            }
        }

        #endregion

        #region ISerializable Members
        /// <summary>
        /// This is the deserialization constructor used by binary serialization/deserialization.  This constructor
        /// is for custom serialization and deserialization.  This method basically sets only parameters that are
        /// found and have the correct values (as defined by the parameters object itself).
        /// </summary>
        public Parameters(SerializationInfo info, StreamingContext context)
        {
            ulong thisTestVersion = 0;
            string fileVersion = string.Empty;

            // Initially set to null because the DeserializeParameter() will add to this list if
            // a parameter is missing.
            this.ParametersMissingOrHasTypeMismatchInDataContainer = null;

            // Take all parameters found in the data (serialized) and correlate them to parameters in the current
            // version of this class (subclassed of parameter class) that has derived from this class as a base.
            // Does some special error handling here for missing parameters in data, superfluous parameters found
            // in data, skipped parameters (done by attribute in class definitions), and proper parameter deserialization.
            Dictionary<string, bool> fieldsInFileNotFoundInClass = new Dictionary<string, bool>();

            foreach(SerializationEntry entry in info)
            {
                if((entry.ObjectType.IsPublic == true) || (entry.ObjectType.IsNestedPublic == true))
                {
                    // Check if field found is a property
                    if(entry.Name.Contains("k__BackingField"))
                    {
                        fieldsInFileNotFoundInClass.Add(entry.Name, true);
                    }
                }

                if(entry.Name == "Version" && entry.Value != null)
                {
                    fileVersion = entry.Value.ToString();
                    thisTestVersion = Conversion.AssemblyVersionToValue(fileVersion);
                }
            }

            foreach(PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                string propertyName = "<" + propertyInfo.Name + ">k__BackingField";
                bool paramaterMissing = false;
                bool typeMismatch = false;
                Exception exceptionFound = null;

                // Did parameter get a "set" methodinfo passed in? (i.e. is it a read-only property?)
                try
                {
                    if (propertyInfo.GetSetMethod() != null)
                    {
                        if (fieldsInFileNotFoundInClass.ContainsKey(propertyName))
                        {
                            fieldsInFileNotFoundInClass.Remove(propertyName);
                            propertyInfo.SetValue(this, info.GetValue(propertyName, propertyInfo.PropertyType), null);
                        }
                        else
                        {
                            paramaterMissing = true;
                        }
                    }
                    else
                    {
                        fieldsInFileNotFoundInClass.Remove(propertyName);
                    }
                }
                catch(Exception ex)
                {
                    exceptionFound = ex;
                }

                // Did we find an exception?
                if((exceptionFound != null) || (paramaterMissing == true) || (typeMismatch == true))
                {
                    // Get Parameter attribute for exception we may throw!
                    ParameterBaseAttribute pb = GetParameterAttribute(propertyInfo);

                    // This happens when data found on deserialization is missing from the current version of the class.
                    // This error is thrown when there is an actual parameter value size/type mismatch.  This should
                    // never really happen unless we change parameter sizes from dev to dev (in the code)...
                    if(exceptionFound is SerializationException)
                    {
                        if(exceptionFound.Message.Contains("not found") == true)
                        {
                            paramaterMissing = true;
                        }
                    }

                    // This is due to a type mismatch when trying to cast the value being changed to the property value right now.
                    // On combination with the code above - we smell bad code...this could fail so test this after all modifications
                    // (Hint:  ability for ranges is impacted here.  It's easier to store a string and run calculates at runtime
                    //         so that we can effectively do range checking).
                    if(exceptionFound is InvalidCastException)
                    {
                        typeMismatch = true;
                    }

                    // Do the parameter exception here...
                    if((paramaterMissing == true) || (typeMismatch == true))
                    {
                        if(pb != null) // Set the parameter to default
                        {
                            string errorMessage = String.Empty;
                            DataContainerErrorCode errorCode = DataContainerErrorCode.NoError;
                            Exception exception = null;

                            if(pb.RequiredInDataContainer == true)
                            {
                                this.ParametersAreValid = ParametersValid.No;
                                InvalidParametersMessage = "Parameter '" + pb.Name + "' has an invalid value.";

                                if(this.ParametersMissingOrHasTypeMismatchInDataContainer == null)
                                {
                                    this.ParametersMissingOrHasTypeMismatchInDataContainer = new List<string>(5);
                                }

                                this.ParametersMissingOrHasTypeMismatchInDataContainer.Add(pb.Name);

                                if(Parameters.IgnoreInvalidOrMissingParameterValueErrors == false)
                                {
                                    ulong thisVersion = Conversion.AssemblyVersionToValue(Parameters.AssemblyVersionOfExecutingAssembly);

                                    if(thisTestVersion > thisVersion) //if zero, the version is fine; don't throw exception, let deserialize continue as normal to initialize parameters to default values
                                    {
                                        if(paramaterMissing == true)
                                        {
                                            errorMessage = "Parameter is required and has not been set in data container.";
                                        }

                                        if(typeMismatch == true)
                                        {
                                            errorMessage = "Parameter is the wrong type in data container compared to the type in the DLL.";
                                        }

                                        throw new ArgumentException(errorMessage, pb.Name, exceptionFound);
                                    }
                                }
                            }

                            SetParameter(propertyInfo, DataContainerSource.None, out errorMessage, out errorCode, out exception);

                            if(errorCode != DataContainerErrorCode.NoError)
                            {
                                throw new ArgumentException(errorMessage, pb.Name, exception);
                            }
                        }
                    }
                    else  // Let caller figure out what to do with anything else that blew up...
                    {
                        if(pb != null)
                        {
                            throw new ArgumentException(exceptionFound.Message, pb.Name, exceptionFound);
                        }
                        else
                        {
                            throw new ArgumentException(exceptionFound.Message, propertyInfo.Name, exceptionFound);
                        }
                    }
                }
            }

            // Create an exception for any unused elements left in the spreadsheet (e.g. this is an older version of the parameters class than the serialized one we're coming in on)
            // This assumes we cannot read data that was not allocated by the system (see above check for SerializationException)
            if(fieldsInFileNotFoundInClass.Count > 0)
            {
                if(Parameters.IgnoreInvalidOrMissingParameterValueErrors == false)
                {
                    ulong thisVersion = Conversion.AssemblyVersionToValue(Parameters.AssemblyVersionOfExecutingAssembly);

                    if(thisTestVersion > thisVersion) //if zero, the version is fine; don't throw exception, let deserialize continue as normal
                    {
                        string exceptionStr = "The following parameters are in the .tec file but missing in this version of the test app:\r\n";

                        foreach(string name in fieldsInFileNotFoundInClass.Keys)
                        {
                            exceptionStr += name + ", ";
                        }

                        exceptionStr += "\r\nThe test app version last used to save the parameters in the file was " + fileVersion;
                        exceptionStr += " and the current test app version you are using is " + Parameters.AssemblyVersionOfExecutingAssembly + ".";
                        exceptionStr += "  Since the version you are using is less than the version in the .tec file, cannot deserialize this parameters object since parameter values could be lost if you attempt to save any changes in this test.  Please update to the latest test app version in order to edit this test.";

                        throw new NotSupportedException(exceptionStr);
                    }
                }
            }

            foreach(FieldInfo fieldInfo in this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                try
                {
                    if(fieldInfo.FieldType.IsPublic == true)
                    {
                        fieldInfo.SetValue(this, info.GetValue(fieldInfo.Name, fieldInfo.FieldType));
                    }
                }
                catch(SerializationException ex)
                {
                    ex.GetType();
                }
            }

            try
            {
                Dictionary<string, object> siteParameters = (Dictionary<string, object>)info.GetValue("Parameters+SiteParameters", typeof(Dictionary<string, object>));

                if(siteParameters != null)
                {
                    this.SiteParameters = siteParameters;
                }

                Dictionary<string, PropertyInfo> siteParametersInfo = (Dictionary<string, PropertyInfo>)info.GetValue("Parameters+SiteParametersInfo", typeof(Dictionary<string, PropertyInfo>));

                if(siteParametersInfo != null)
                {
                    this.SiteParametersInfo = siteParametersInfo;
                }
            }
            catch(SerializationException ex)
            {
                ex.GetType();
            }
        }

        /// <summary>
        /// This is the serialization function used by binary serialization/deserialization to serialize class information (so that one may deserialize it later).  This method
        /// serializes all "set/get" properties to the binary format via the serialization methods allocated.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach(PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                info.AddValue("<" + propertyInfo.Name + ">k__BackingField", propertyInfo.GetValue(this, null));
            }

            foreach(FieldInfo fieldInfo in this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if(fieldInfo.FieldType.IsPublic == true)
                {
                    info.AddValue(fieldInfo.Name, fieldInfo.GetValue(this));
                }
            }

            if(SiteParameters != null)
            {
                info.AddValue("Parameters+SiteParameters", SiteParameters);
            }

            if(SiteParametersInfo != null)
            {
                info.AddValue("Parameters+SiteParametersInfo", SiteParametersInfo);
            }
        }
        #endregion

        public bool IsParameterValueValid(PropertyInfo parameterInfo)
        {
            return IsParameterValueValid(parameterInfo, -1);
        }

        public bool IsParameterValueValid(PropertyInfo parameterInfo, int arrayIndex)
        {
            bool parameterValueIsValid = false;
            ParameterBaseAttribute parameterAttribute = GetParameterAttribute(parameterInfo);
            
            if(parameterAttribute == null) //can exist on a RegisterElement when we dynamically resize the array, but not init the new element (element does not have a base attribute yet)
            {
                return true;
            }

            if(DisabledParameters != null)
            {
                if(DisabledParameters.Contains(parameterAttribute.Name) == true)
                {
                    return true;
                }
            }

            if(ParametersMissingOrHasTypeMismatchInDataContainer != null)
            {
                if(parameterAttribute != null)
                {
                    if(ParametersMissingOrHasTypeMismatchInDataContainer.IndexOf(parameterAttribute.Name) >= 0)
                    {
                        return false;
                    }
                }
            }

            Type parameterType;
            object parameter = GetParameter(parameterInfo);

            if(parameter != null)
            {
                ParameterBaseAttribute parameterBaseAttribute = GetParameterAttribute(parameterInfo);

                if(parameterBaseAttribute != null)
                {
                    if(parameterBaseAttribute.RequiredInDataContainer == true)
                    {
                        parameterType = parameter.GetType();

                        //Look first at all primitive array types
                        if(parameterType.IsArray == true)
                        {
                            if(arrayIndex < 0)
                            {
                                return true;
                            }
                            else
                            {
                                Array parameterArray = (Array)parameter;
                                parameterType = parameterType.GetElementType();
                                parameter = parameterArray.GetValue(arrayIndex);
                            }
                        }

                        //Then primitive types
                        if(parameterType.IsEnum == true)
                        {
                            parameterValueIsValid = true; //with enums, there is always a chance that the enum value is at position zero only because the enum was uninitialized; no way to check for that since we don't know what enum values are not set in code and values set in the data grid view by the user
                        }
                        else if(IsParameterTypePrimitive(parameterType) == true)
                        {
                            object invalidValueStr = GetPrimitiveParameterInvalidValue(parameterType);

                            if(parameter.ToString() == invalidValueStr.ToString())
                            {
                                parameterValueIsValid = false;
                            }
                            else
                            {
                                parameterValueIsValid = true;
                            }
                        }
                        //Finally look at non-primitive types
                        else
                        {
                            parameterValueIsValid = ((IParameter)parameter).IsParameterValueValid();
                        }
                    }
                    else
                    {
                        parameterValueIsValid = true;
                    }
                }
            }

            return parameterValueIsValid;
        }

        /// <summary>
        /// Validates all parameter values (validity based on non-initialized parameter values).
        /// </summary>
        /// <param name="errorMessage">The error message if not all parameter values are valid.</param>
        /// <param name="checkType">The type of check to perform.</param>
        /// <returns>Any of the enumerated options on <paramref name="ParametersValid"/></returns>
        public ParametersValid AreAllParameterValuesValid(out string errorMessage, ValidParmeterCheck checkType)
        {
            errorMessage = InvalidParametersMessage;

            if(this.ParametersTypeMissingInExecutingAssembly == true)
            {
                ParametersAreValid = ParametersValid.CouldNotBeDeserialized;
            }
            else
            {
                if(checkType == ValidParmeterCheck.ParametersWereUpdated)
                {
                    if(ParametersMissingOrHasTypeMismatchInDataContainer != null)
                    {
                        ParametersMissingOrHasTypeMismatchInDataContainer.Clear();
                    }
                }

                if((checkType == ValidParmeterCheck.Refresh) || (checkType == ValidParmeterCheck.ParametersWereUpdated))
                {
                    DisableParametersNotBeingUsed();
                    ParametersAreValid = this.RefreshAllParameterValuesValid(out errorMessage);
                    InvalidParametersMessage = errorMessage;
                }
            }

            return ParametersAreValid;
        }

        private ParametersValid RefreshAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid parametersValid = ParametersValid.Yes;
            errorMessage = string.Empty;

            if(this.ParametersTypeMissingInExecutingAssembly == true)
            {
                return ParametersValid.CouldNotBeDeserialized;
            }

            //Check if all parameters are valid
            foreach(PropertyInfo parameterInfo in this.GetType().GetProperties())
            {
                if(GetParameterType(parameterInfo).IsArray)
                {
                    Array parameterArray = (Array)GetParameter(parameterInfo);

                    if(parameterArray != null)
                    {
                        for(int itemIndex = 0; itemIndex < parameterArray.Length; itemIndex++)
                        {
                            if(IsParameterValueValid(parameterInfo, itemIndex) == false)
                            {
                                errorMessage = "Parameter '" + GetParameterAttribute(parameterInfo).Name + Parameters.GetParameterArraySuffixName(itemIndex) + "' has an invalid value.";
                                return ParametersValid.No;
                            }
                        }
                    }
                }
                else
                {
                    if(IsParameterValueValid(parameterInfo) == false)
                    {
                        errorMessage = "Parameter '" + GetParameterAttribute(parameterInfo).Name + "' has an invalid value.";
                        return ParametersValid.No;
                    }
                }
            }

            if(parametersValid == 0)
            {
                parametersValid = AreAllParameterValuesValid(out errorMessage);
            }

            if(parametersValid == 0)
            {
                if(ValidateArraySizes(out errorMessage) == false)
                {
                    parametersValid = ParametersValid.No;
                }
            }

            return parametersValid;
        }

        /// <summary>
        /// This function should be overloaded in a derived class if some parameters must have specific values.
        /// </summary>
        /// <param name="errorMessage">The error message if not all parameter values are valid.</param>
        /// <returns>Any of the enumerated options on <paramref name="ParametersValid"/></returns>
        protected virtual ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            errorMessage = string.Empty;
            return ParametersValid.Yes;
        }

        /// <summary>
        /// Registers array size control parameter, e.g. the parameter used to control the size of another parameter array.
        /// </summary>
        /// <param name="propertyName">The name of the parameter (i.e. control array parameter) to register.</param>
        public void RegisterArraySizesControlParameter(string propertyName)
        {
            if(this.ArraySizeControlParameters == null)
            {
                this.ArraySizeControlParameters = new Dictionary<string, string>();
            }
            if(!this.ArraySizeControlParameters.ContainsKey(propertyName))
            {
                this.ArraySizeControlParameters.Add(propertyName, null);
            }
        }

        /// <summary>
        /// Determines if the parameter passed in is an "array size control parameter".
        /// </summary>
        /// <param name="propertyName">The name of the parameter to look for.</param>
        /// <returns>True if the parameter is found, and has an array associated with it.</returns>
        public bool IsArraySizeControlParameter(string propertyName)
        {
            if(this.ArraySizeControlParameters == null)
            {
                return false;
            }
            return this.ArraySizeControlParameters.ContainsKey(propertyName);
        }

        /// <summary>
        /// Check array sizes.
        /// </summary>
        /// <param name="errorMessage">The error message if not all parameter array sizes are valid.</param>
        /// <returns>Returns true if all array sizes are valid.</returns>
        public virtual bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Override this method to update array sizes.  All arrays that need resizing should be managed here.
        /// </summary>
        public virtual void UpdateArraySizes()
        {

        }

        protected virtual void CustomInitialize()
        {
        }

        /// <summary>
        /// Allows a derived class to disable parameters that are not being used.
        /// </summary>
        protected virtual void DisableParametersNotBeingUsed()
        {
        }

        public virtual bool CheckIfTestShouldRun()
        {
            return true;
        }

        protected void EnableParameter(string propertyName)
        {
            EnableDisableParameter(propertyName, true);
        }

        protected void DisableParameter(string propertyName)
        {
            EnableDisableParameter(propertyName, false);
        }

        private void EnableDisableParameter(string propertyName, bool enable)
        {
            PropertyInfo parameterProperty = GetType().GetProperty(propertyName);

            if(parameterProperty != null)
            {
                ParameterBaseAttribute parameter = GetParameterAttribute(parameterProperty);

                if((enable == true) && (DisabledParameters != null))
                {
                    DisabledParameters.Remove(parameter.Name);
                }
                else if(enable == false)
                {
                    if(DisabledParameters == null)
                    {
                        DisabledParameters = new List<string>();
                        DisabledParameters.Add(parameter.Name);
                    }
                    else if(DisabledParameters.Contains(parameter.Name) == false)
                    {
                        DisabledParameters.Add(parameter.Name);
                    }
                }
            }
            else
            {
                throw new ArgumentException("Cannot find parameter property '" + propertyName + "' to enable/disable.", propertyName);
            }
        }

        public bool IsParameterDisabled(string propertyName)
        {
            bool retVal = true;

            PropertyInfo parameterProperty = GetType().GetProperty(propertyName);

            if(parameterProperty != null)
            {
                retVal = IsParameterDisabled(null, parameterProperty);
            }

            return retVal;
        }

        private bool IsParameterDisabled(string parameterName, PropertyInfo parameterInfo)
        {
            bool retVal = false;

            if(DisabledParameters != null)
            {
                if(String.IsNullOrEmpty(parameterName) == true)
                {
                    ParameterBaseAttribute parameterAttribute = GetParameterAttribute(parameterInfo);

                    if(parameterAttribute != null)
                    {
                        parameterName = parameterAttribute.Name;
                    }
                }

                retVal = DisabledParameters.Contains(parameterName);
            }

            return retVal;
        }

        /// <summary>
        /// Given a property expression, returns the property name corresponding to that property. This is a hack that assumes that the property we're looking for is
        /// a public property of this class. Otherwise the type checking in this function will fail (PropertyInfo isn't a type specified of a generic).
        //
        //  Sample call:
        //  GetPropertyName(() => this.WaitTimeMs);
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            return (propertyExpression.Body as System.Linq.Expressions.MemberExpression).Member.Name;
        }

        /// <summary>
        /// Searches for text in the parameter names, (non-primitive) parameter values, and all site parameter names for a Parameters' instance, and returns the list of property info results.
        /// </summary>
        /// <param name="textToFind">The text to find.</param>
        /// <param name="matchingCriteria">The defines the matching criteria to use when finding the text.</param>
        /// <param name="caseSensitive">If true, checks are made for case sensitivity.</param>
        /// <param name="lookIn">Where to search.</param>
        /// <returns>Null if no results were found, or a List of PropertyInfo where the results were found in this Parameters' instance.</returns>
        public List<PropertyInfo> Find(string textToFind, MatchCriteria matchingCriteria, bool caseSensitive, LookIn lookIn)
        {
            bool match = false;
            List<PropertyInfo> results = null;

            if(caseSensitive == false)
            {
                textToFind = textToFind.ToLower();
            }

            string compareText;

            // Do site parameter search (if applicable).
            if((lookIn == LookIn.SiteParameterName) || (lookIn == LookIn.All))
            {
                if(this.SiteParameters != null)
                {
                    foreach(string key in this.SiteParametersInfo.Keys)
                    {
                        compareText = key;

                        if(caseSensitive == false)
                        {
                            compareText = compareText.ToLower();
                        }

                        match = false;

                        if((matchingCriteria == MatchCriteria.Contains) && compareText.Contains(textToFind))
                        {
                            match = true;
                        }
                        else if((matchingCriteria == MatchCriteria.ExactMatch) && (compareText == textToFind))
                        {
                            match = true;
                        }

                        if(match == true)
                        {
                            if(results == null)
                            {
                                results = new List<PropertyInfo>();
                            }

                            results.Add(this.SiteParametersInfo[key]);
                        }
                    }
                }
            }

            // Do (normal) parameter search (if applicable).
            if(lookIn != LookIn.SiteParameterName)
            {
                foreach(PropertyInfo propertyInfo in this.GetType().GetProperties())
                {
                    match = false;
                    object parameter = GetParameter(propertyInfo);

                    if(parameter != null)
                    {
                        ParameterBaseAttribute parameterAttribute = Parameters.GetParameterAttribute(propertyInfo);

                        if(parameterAttribute != null)
                        {
                            string parameterName = parameterAttribute.Name;
                            string valueText = parameter.ToString();

                            if(caseSensitive == false)
                            {
                                parameterName = parameterName.ToLower();
                                valueText = valueText.ToLower();
                            }

                            if((lookIn == LookIn.ParameterName) || (lookIn == LookIn.All))
                            {
                                if((matchingCriteria == MatchCriteria.Contains) && parameterName.Contains(textToFind))
                                {
                                    match = true;
                                }
                                else if((matchingCriteria == MatchCriteria.ExactMatch) && (parameterName == textToFind))
                                {
                                    match = true;
                                }
                            }

                            if((lookIn == LookIn.ParameterValue) || (lookIn == LookIn.All))
                            {
                                if((matchingCriteria == MatchCriteria.Contains) && valueText.Contains(textToFind))
                                {
                                    match = true;
                                }
                                else if((matchingCriteria == MatchCriteria.ExactMatch) && (valueText == textToFind))
                                {
                                    match = true;
                                }
                            }
                        }
                    }

                    if(match == true)
                    {
                        if(results == null)
                        {
                            results = new List<PropertyInfo>();
                        }

                        results.Add(propertyInfo);
                    }
                }
            }

            return results;
        }

        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = null;

            if (fi != null)
            {
                attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            }

            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        public static string GetEnumName(Type enumType, string description)
        {
            if(enumType.BaseType != typeof(System.Enum))
            {
                throw new ArgumentException("enumType must be of type System.Enum");
            }

            List<string> names = new List<string>();
            names.AddRange(Enum.GetNames(enumType));

            //Check if the string is already a valid enum name
            if(names.Contains(description) == true)
            {
                return Enum.Parse(enumType, description).ToString(); //return enum name
            }
            else
            {
                foreach(string name in names)
                {
                    Enum e = (Enum)Enum.Parse(enumType, name);
                    DescriptionAttribute[] attributes = (DescriptionAttribute[])e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if((attributes != null) && (attributes.Length > 0) && (attributes[0].Description == description))
                    {
                        return name;
                    }
                }
            }

            throw new ArgumentException(description + " was not found in enum type " + enumType.ToString());
        }

        /// <summary>
        /// Get all site-specific parameters (i.e. the name includes the site name as suffix).
        /// </summary>
        /// <returns>List of parameter PropertyInfo.</returns>
        private List<PropertyInfo> GetAllSiteParametersInfo()
        {
            List<PropertyInfo> siteParametersInfo = new List<PropertyInfo>();

            foreach(PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                if(GetParameterAttribute(propertyInfo).SiteParameter == true)
                {
                    siteParametersInfo.Add(propertyInfo);
                }
            }

            return siteParametersInfo;
        }

        public static string AssemblyVersionOfExecutingAssembly
        {
            get
            {
                if (string.IsNullOrEmpty(_assemblyVersion))
                {
                    _assemblyVersion = Assembly.GetExecutingAssembly().FullName.Split(',', '=')[2]; // get the version of this executing code, which is assumed to be the system the user wants to use
                }

                return _assemblyVersion;
            }
        }

        protected bool IsParameterMissingOrHasTypeMismatchInDataContainer()
        {
            if(ParametersMissingOrHasTypeMismatchInDataContainer != null)
            {
                if(ParametersMissingOrHasTypeMismatchInDataContainer.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This function is needed to support sorting Parameters objects in containers (like List<Parameters>).
        /// Returns 0 if the parameters are the same, if the comparing different/non-equal parameters it returns 1.
        /// </summary>
        /// <param name="parametersToCompare">The parameters object (casted to Parameters) to compare the current parameters object to.</param>
        public int CompareTo(object parametersToCompare)
        {
            List<object> differentParameterNames = null;
            List<object> differentBaseParameters = null;
            List<object> differentComparingParameters = null;

            CompareTo((Parameters)parametersToCompare, out differentParameterNames, out differentBaseParameters, out differentComparingParameters);

            if(differentParameterNames.Count > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Compares the current parameter object to another parameter object to determine the differences between the attributes within the two objects.
        /// Sets reference objects for the object (this) parameters and the comparing object parameters.
        /// </summary>
        /// <param name="parametersToCompare">The parameters object to compare the current parameters object to.</param>
        /// <param name="differentParameterNames">Returns a list of object containing the different parameter names.</param>
        /// <param name="differentBaseParameters">Returns a list of object containing the different base parameters.</param>
        /// <param name="differentComparingParameters">Returns a list of object containing the different comparing parameters.</param>
        public void CompareTo(Parameters parametersToCompare, out List<object> differentParameterNames, out List<object> differentBaseParameters, out List<object> differentComparingParameters)
        {
            differentParameterNames = new List<object>(10); ;
            differentBaseParameters = new List<object>(10);
            differentComparingParameters = new List<object>(10);

            foreach(PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                ParameterBaseAttribute parameterAttribute = Parameters.GetParameterAttribute(propertyInfo);

                if(parameterAttribute != null)
                {
                    //Get parameters from this Parameter object.
                    var baseParameter = GetParameter(propertyInfo);

                    //Get parameters from the parameter object passed in.
                    PropertyInfo comparingParameterProperty = parametersToCompare.GetType().GetProperty(propertyInfo.Name);
                    var comparingParameter = parametersToCompare.GetParameter(comparingParameterProperty);

                    //Array parameters are treated differently from non-array parameters.
                    if(propertyInfo.PropertyType.IsArray == true)
                    {
                        Array baseParameters = (Array)baseParameter;
                        Array comparingParameters = (Array)comparingParameter;
                        object bp;
                        object cp;

                        int arrayIndexMax = Math.Max(baseParameters.Length, comparingParameters.Length);

                        for(int arrayIndex = 0; arrayIndex < arrayIndexMax; arrayIndex++)
                        {
                            bp = null;
                            cp = null;

                            if(arrayIndex < baseParameters.Length)
                            {
                                bp = baseParameters.GetValue(arrayIndex);
                            }

                            if(arrayIndex < comparingParameters.Length)
                            {
                                cp = comparingParameters.GetValue(arrayIndex);
                            }

                            compareParameter(parameterAttribute.Name + GetParameterArraySuffixName(arrayIndex), bp, cp, differentParameterNames, differentBaseParameters, differentComparingParameters);
                        }
                    }
                    else
                    {
                        compareParameter(parameterAttribute.Name, baseParameter, comparingParameter, differentParameterNames, differentBaseParameters, differentComparingParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Compares a parameter and returns true if the parameters are different (by using IComparable).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="baseParameter"></param>
        /// <param name="comparingParameter"></param>
        private bool compareParameter(string name, object baseParameter, object comparingParameter, List<object> differentParameterNames, List<object> differentBaseParameters, List<object> differentComparingParameters)
        {
            bool parameterIsDifferent = false;

            if((baseParameter == null) && (comparingParameter != null))
            {
                differentParameterNames.Add(name);
                differentBaseParameters.Add("*** Does not exist ***");
                differentComparingParameters.Add(comparingParameter);
                parameterIsDifferent = true;
            }
            else if((baseParameter != null) && (comparingParameter == null))
            {
                differentParameterNames.Add(name);
                differentBaseParameters.Add(baseParameter);
                differentComparingParameters.Add("*** Does not exist ***");
                parameterIsDifferent = true;
            }
            else
            {
                IComparable bp = baseParameter as IComparable;

                if((bp != null) && (bp.CompareTo(comparingParameter) != 0))
                {
                    differentParameterNames.Add(name);
                    differentBaseParameters.Add(baseParameter);
                    differentComparingParameters.Add(comparingParameter);
                    parameterIsDifferent = true;
                }
            }

            return parameterIsDifferent;
        }

        /// <summary>
        /// Get the file extension
        /// </summary>
        /// <param name="singleTestFile">True indicates that a single test is being saved (a .par file), false indicates a .tec file.</param>
        /// <returns></returns>
        public static string GetFileExtension(bool singleTestFile)
        {
            string extension = "";

            if(Parameters.DataContainerToUse == DataContainerSource.XmlFile)
            {
                extension = ".xml";
            }
            else
            {
                if(singleTestFile)
                {
                    extension = ".par";
                }
                else
                {
                    extension = ".tec";
                }
            }

            return extension;
        }

        /// <summary>
        /// Gets the array suffix name.
        /// </summary>
        /// <param name="arrayElementIndex">Array element index.</param>
        /// <returns>The array suffix name</returns>
        public static string GetParameterArraySuffixName(int arrayElementIndex)
        {
            return string.Format("_{0:00}", arrayElementIndex + 1);
        }

        protected static void LockFile(string file)
        {
            bool dataIsOnLockFile = false;

            try
            {
                FileLock = Mutex.OpenExisting(file);
                dataIsOnLockFile = true;
            }
            catch(WaitHandleCannotBeOpenedException)
            {
                dataIsOnLockFile = false;
            }

            if (!dataIsOnLockFile)
            {
                FileLock = new Mutex(false, file);
            }
            
            if (!FileLock.WaitOne(30000))
            {
                throw new Exception("Could not lock file.");
            }
        }

        protected static void UnlockFile(string file)
        {
            bool dataIsOnLockFile = false;

            try
            {
                FileLock = Mutex.OpenExisting(file);
                dataIsOnLockFile = true;
            }
            catch(WaitHandleCannotBeOpenedException)
            {
                dataIsOnLockFile = false;
            }

            if (dataIsOnLockFile)
            {
                try
                {
                    do
                    {
                        FileLock.ReleaseMutex();
                    } while(true);
                }
                catch(ApplicationException ex)
                {
                    string errorMessage = ex.Message; //already unlocked!
                }
            }
        }
    }
}
