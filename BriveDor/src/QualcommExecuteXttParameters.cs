/*
 * Declares the configurable parameters for executing an xtt run, each tied to a named test
 * parameter with its default value and container flags. Validation first runs the base checks.
 * Then, only when XML result logging is Yes, it parses the key/value JSON string into
 * XmlParameterDictionary and marks the set invalid if parsing throws. Both constructors finish
 * with CustomInitialize, which does nothing here, and the remaining overrides defer to the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Runtime.Serialization;

#pragma warning disable 420,1591

namespace BriveDor
{
    [Serializable()]
    public class QualcommExecuteXttParameters : TestParameters
    {
        [TestParameter(Name = "LOG_XML_RESULTS", Units = "", DefaultValue = "No",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description="Whether or not to log XML results")]
        public YesNoParameter LogXmlResults
        { get; set; }

        /// <summary>
        /// Expected as a JSON object of string values; it is only parsed during validation, and
        /// only when LOG_XML_RESULTS is Yes.
        /// </summary>
        [TestParameter(Name = "XML_PARAMETER_KEY_VALUE_PAIR", Units = "", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "KVP string, format must match (With quotes): {\"key1\": \"value1\", \"key2\": \"value2\"}")]
        public string XmlParameterKeyValuePair
        {get;set;}

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec
        { get; set; }


        /// <summary>
        /// When true, OUTPUT_PATH becomes relevant as the place to store QCN data.
        /// </summary>
        [TestParameter(Name = "STORE_QCN", Units = "", DefaultValue = "false",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Store QCN file")]
        public bool StoreQcn
        { get; set; }

        [TestParameter(Name = "QCN_FILE_PATH_NAME", Units = "", DefaultValue = @"C:\Qualcomm\QDART\Temp\hwid_549_sdr865_bid2_h250_reference.xqcn",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "The source QCN path and name")]
        public string QcnFilePath
        { get; set; }

        /// <summary>
        /// Only meaningful when STORE_QCN is true, per DependentParameters; the value always comes
        /// from the site parameter store.
        /// </summary>
        [TestParameter(Name = "OUTPUT_PATH", Units = "", DefaultValue = @"C:\proto_phasing_data",
            SiteParameter = true, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "STORE_QCN=true",
            Description = "Path to Store QCN data.  No slash on end of path")]
        public string OutputPath
        {
            get { return GetSiteParameterValue("OUTPUT_PATH", typeof(string)).ToString(); }
            // Assignments are discarded, so setting OutputPath in code has no effect, and the
            // getter keeps returning the site value.
            set { }
        }
        /// <summary>
        /// Holds the parsed XML_PARAMETER_KEY_VALUE_PAIR; it stays empty until a validation pass
        /// with logging enabled replaces it.
        /// </summary>
        public Dictionary<string, string> XmlParameterDictionary = new Dictionary<string, string>();
        // Constructor
        public QualcommExecuteXttParameters()
        {
            CustomInitialize();
        }
        
        /// <summary>
        /// When parsing succeeds the base result is kept, so a base No still stands. A parse
        /// failure forces No and replaces any base error message with the parser's message.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid avail = base.AreAllParameterValuesValid(out errorMessage);
            
            if (LogXmlResults == YesNoParameter.Yes)
            {
                try
                {
                    JavaScriptSerializer parser = new JavaScriptSerializer();
                    XmlParameterDictionary = parser.Deserialize<Dictionary<string, string>>(XmlParameterKeyValuePair);
                }
                catch(Exception ex)
                {
                    errorMessage = "Error parsing XML_PARAMETER_KEY_VALUE_PAIR: " + Environment.NewLine + ex.Message;
                    avail = ParametersValid.No;
                }
            }
            
            return avail;
        }
        /// <summary>
        /// Public entry point that runs the same validation as the protected override, so callers
        /// outside the class hierarchy can trigger the parsing and checks.
        /// </summary>
        public ParametersValid _AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid avail = base.AreAllParameterValuesValid(out errorMessage);

            if (LogXmlResults == YesNoParameter.Yes)
            {
                try
                {
                    JavaScriptSerializer parser = new JavaScriptSerializer();
                    XmlParameterDictionary = parser.Deserialize<Dictionary<string, string>>(XmlParameterKeyValuePair);
                }
                catch (Exception ex)
                {
                    errorMessage = "Error parsing XML_PARAMETER_KEY_VALUE_PAIR: " + Environment.NewLine + ex.Message;
                    avail = ParametersValid.No;
                }
            }

            return avail;
        }
        /// <summary>
        /// Deserialization constructor; the base restores state, and then CustomInitialize runs as
        /// in the default constructor.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public QualcommExecuteXttParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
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
        /// Accepts any array sizes, always returning true with an empty message.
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
            base.DisableParametersNotBeingUsed();
        }
    }
}
