namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    using System;
    using System.Xml.Serialization;


    /// <summary>
    /// Thrown when a patch value cannot be parsed as the parameter's data type.
    /// </summary>
    public class ParamDataValidationException : Exception
    {
        /// <summary>
        /// Message lists test, parameter, rejected value and the required type on separate indented
        /// lines.
        /// </summary>
        public ParamDataValidationException(ParamData pd) : base(
            string.Format("{0}\r\n\t{1}\r\n\t\tPatchValue ({2}) must be type {3}",
                pd.TestName, pd.Name, pd.PatchValue, pd.DataType))
        {
        }
    }

    /// <summary>
    /// Represents the TC Application Proprietary XTT's ParamData element
    /// </summary>
    public class ParamData
    {
        private ParameterCls _xttParam;
        
        /// <summary>
        /// Cached key computed by <see cref="GetKey()"/>.
        /// </summary>
        private int _testIdx;
        
        /// <summary>
        /// A place to store the patched value
        /// </summary>
        private string _patchValue;

        /// <summary>
        /// This is either set by the <see cref="Create(string, string, string, string)"/> or by the <see cref="Create(ParameterCls, PropertyBase)"/>.
        /// </summary>
        private string _testName;
        
        /// <summary>
        /// This is either set by the <see cref="Create(string, string, string, string)"/> or overridden by the XTT parameter.
        /// </summary>
        private string _paramName;

        /// <summary>
        /// The original value of the xtt, set by <see cref="XttRoot.ApplyPatch()"/> and restored by <see cref="XttRoot.UndoPatch()"/>.
        /// </summary>
        private string _originalValue;

        /// <summary>
        /// This is either set by the <see cref="Create(string, string, string, string)"/> or overridden by the XTT parameter.
        /// </summary>
        private string _dataType;
        
        /// <summary>
        /// Static factory method to create a param to patch
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="paramName"></param>
        /// <param name="dataType"></param>
        /// <param name="patchValue"></param>
        /// <returns></returns>
        public static ParamData Create(string testName, string paramName, string dataType, string patchValue)
        {
            // Setter order matters: DataType validates only once PatchValue is set, and PatchValue
            // validates once DataType is set, so the last of the two triggers the check.
            ParamData rv = new ParamData
                               {
                                   TestName = testName,
                                   Name = paramName,
                                   DataType = dataType,
                                   PatchValue = patchValue ?? ""
                               };
            rv.Validate();
            return rv;
        }

        /// <summary>
        /// Static factory method to create a param to read
        /// </summary>
        /// <param name="xttParam"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static ParamData Create(ParameterCls xttParam, PropertyBase parent)
        {
            // Name, DataType and Value then come from the wrapped XTT parameter rather than the
            // private fields.
            ParamData rv = new ParamData {_xttParam = xttParam, _testName = parent.TestName};
            rv.Validate();
            return rv;
        }

        /// <summary>
        /// XML Serialization requires this constructor.
        /// </summary>
        private ParamData()
        {
            // Every string starts as "" rather than null so the property setters' validation
            // checks and Validate's comparison work during deserialization.
            XttParamData = null;
            _xttParam = null;
            _testIdx = 0;
            _testName = "";
            _patchValue = "";
            _paramName = "";
            _dataType = "";
            _originalValue = "";
        }

        [XmlElement]
        public string TestName 
        {
            get { return this._testName; }
            set { _testName = value; }
        }

        [XmlElement]
        public string Name
        {
            get { return _xttParam != null ? _xttParam.Name : _paramName; }
            set { _paramName = value; }
        }

        [XmlElement]
        public string DataType
        {
            get { return _xttParam != null ? _xttParam.DataType : _dataType; }
            set
            {
                _dataType = value;
                if (!string.IsNullOrEmpty(_patchValue))
                {
                    Validate();
                }
            }
        }
        
        /// <summary>
        /// This value is either provided by the XTT (for Read access) or by the Patch (for Write access).
        /// </summary>
        [XmlIgnore]
        public string Value
        {
            get
            {
                // Writes go straight into the XTT parameter when one is wrapped, so a later Store
                // persists them.
                return _xttParam != null ? _xttParam.Value : _patchValue;
            }
            set
            {
                if (_xttParam != null)
                {
                    this._xttParam.Value = value;
                }
                else
                {
                    _patchValue = value;
                }
            }
        }

        /// <summary>
        /// Patch Value is what gets serialized to the Patch file (PoC file).
        /// </summary>
        [XmlElement]
        public string PatchValue
        {
            get { return _patchValue; }
            set { _patchValue = value; if (!string.IsNullOrEmpty(DataType)) { Validate(); } }
        }

        /// <summary>
        /// Saved Original Value in the XTT.
        /// </summary>
        [XmlIgnore]
        public string OriginalValue
        {
            get { return _originalValue; }
            set { _originalValue = value; }
        }

        [XmlIgnore]
        public string ParamName
        {
            get { return _paramName; }
        }

        [XmlIgnore]
        public int RowIndex { get; set; }

        /// <summary>
        /// The XTT parameter data 
        /// </summary>
        [XmlIgnore]
        public ParamData XttParamData { get; set; }

        /// <summary>
        /// Returns a key based on the parameter + test name, so that the XTT's parameters can be quickly looked up.
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static int GetKey(string testName, string paramName)
        {
            // The sum of hashes is order-insensitive and can collide; a colliding pair would share
            // one ParamMap entry.
            return (37 + testName.GetHashCode() + paramName.GetHashCode());
        }

        /// <summary>
        /// Returns my hash
        /// </summary>
        /// <returns></returns>
        public int GetKey()
        {
            // Zero marks "not computed", so a key that really hashes to 0 is recomputed on every
            // call. TestName and Name must not change after the first call.
            if (this._testIdx == 0) this._testIdx = GetKey(TestName, Name);
            return _testIdx;
        }

        public void Validate()
        {
            // An empty patch value means "nothing to patch" and is never type-checked.
            if(this.PatchValue != "")
            { 
                // Convert
                QualcommQiaInterface.XttParameterTypes type = (QualcommQiaInterface.XttParameterTypes)Enum.Parse(typeof(QualcommQiaInterface.XttParameterTypes), this.DataType);
                try
                {
                    switch (type)
                    {
                        case QualcommQiaInterface.XttParameterTypes.Byte:
                            // Parse results are discarded; only whether parsing throws matters.
                            // Parsing uses the current culture.
                            byte.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.UInt16:
                            ushort.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.UInt:
                        case QualcommQiaInterface.XttParameterTypes.UInt32:
                            uint.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.UInt64:
                            ulong.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.SByte:
                            sbyte.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.Int16:
                            short.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.Int:
                        case QualcommQiaInterface.XttParameterTypes.Int32:
                            int.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.Int64:
                            Int64.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.Double:
                            double.Parse(this.PatchValue);
                            break;
                        case QualcommQiaInterface.XttParameterTypes.String:
                            break;
                    }
                }
                catch (Exception)
                {
                    throw new ParamDataValidationException(this);
                }
            }
        }
    }
}
