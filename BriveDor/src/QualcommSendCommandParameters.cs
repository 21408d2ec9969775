/*
 * Declares the settings for a step that sends a list of data streams to a device and can check
 * each reply. The SEND_DATA length drives everything else. Both constructors call CustomInitialize
 * to name it as the sizing parameter. UpdateArraySizes then gives the four per-command arrays the
 * same length, and ValidateArraySizes rejects a mismatch in two of them. Timeout and StatusSpec
 * are single values that apply to the whole step rather than to each command.
 */
using ZendaZa;
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Management;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Settings for sending command streams to the device. Entry i of each per-command array
    /// belongs to SEND_DATA[i].
    /// </summary>
    [Serializable()]
    public class QualcommSendCommandParameters : TestParameters
    {
        // Testname test spec
        [TestParameter(Name = "STATUS", SpecGroup = SpecGroup.Status_No_Stat_Analysis, Units = "P/F", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "Test overall status spec.")]
        public TestSpec StatusSpec { get; set; }



        /// <summary>
        /// Each entry is one command. Its count sets the length of every per-command array, so an
        /// empty SEND_DATA resizes all four dependent arrays to zero entries.
        /// </summary>
        [TestParameter(Name = "SEND_DATA", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "Array of data streams to send to DUT.  Do not include CRC, stop flag or escape sequences.  These will be added automatically.")]
        public string[] SendDataStreams { get; set; }

        [TestParameter(Name = "EXPECTED_RESPONSE", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "Array of expected responses.  Set to blank to not check the response.")]
        public string[] ExpectedResponses { get; set; }

        /// <summary>
        /// Entry i sets how reply i is compared with EXPECTED_RESPONSE[i]. This array and
        /// EXPECTED_RESPONSE are the two that ValidateArraySizes checks.
        /// </summary>
        [TestParameter(Name = "RESPONSE_VALIDATION_CRITERIA", Units = "", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "Criteria to use to validate the response against the expected response.")]
        public ValidationCriteria[] ResponseValidationCriterias { get; set; }

        /// <summary>
        /// Together with the length array this marks a window in the reply. For example, start 2
        /// and length 4 cover characters 2 through 5, counting from 0.
        /// </summary>
        [TestParameter(Name = "RESPONSE_VALIDATION_SUBSTRING_START_INDEX", Units = "", DefaultValue = "0", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "If response validation criteria is set to SubstringExactMatch, this defines the start index (base 0) in the response to start exact match check.")]
        public int[] ResponseValidationSubstringStartIndex { get; set; }

        [TestParameter(Name = "RESPONSE_VALIDATION_SUBSTRING_LENGTH", Units = "", DefaultValue = "0", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "If response validation criteria is set to SubstringExactMatch, this defines the length starting from RESPONSE_VALIDATION_SUBSTRING_START_INDEX in the response to perform exact match check.")]
        public int[] ResponseValidationSubstringLength { get; set; }

        /// <summary>
        /// A single value shared by every command, not an array, so the resizing and validation
        /// code never touches it.
        /// </summary>
        [TestParameter(Name = "TIMEOUT", Units = "msec", DefaultValue = "", SiteParameter = false, RequiredInDataContainer = true, Configurable = true, ValidRangeList = "", DependentParameters = "", Description = "Timeout to use for all send and receives executions.")]
        public int Timeout { get; set; }


        /// <summary>
        /// CustomInitialize runs in both constructors, so a deserialized instance also registers
        /// SEND_DATA as the array-size control.
        /// </summary>
        public QualcommSendCommandParameters()
            : base()
        {
            CustomInitialize();
        }

        // Used for binary serialization
        public QualcommSendCommandParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// The property name comes from a lambda rather than a literal, so the registration follows
        /// a rename of SendDataStreams.
        /// </summary>
        protected override void CustomInitialize()
        {
            // The SEND_DATA array controls the sizes of the other arrays.
            RegisterArraySizesControlParameter(Parameters.GetPropertyName(() => SendDataStreams));

            return;
        }

        /// <summary>
        /// Resizes the four dependent arrays to the length of SEND_DATA. For example, 3 streams
        /// give 3 expected responses, 3 criteria, 3 start indexes and 3 lengths.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
            // The current stream count is read each time, so this must run after SEND_DATA changes
            // for the other arrays to follow it.
            int requiredLength = SendDataStreams.Length;
            // These names are string literals, unlike the lambda in CustomInitialize, and must
            // match the property names exactly or the wrong array is resized.
            ModifyParameterArraySize("ExpectedResponses", requiredLength);
            ModifyParameterArraySize("ResponseValidationCriterias", requiredLength);
            ModifyParameterArraySize("ResponseValidationSubstringStartIndex", requiredLength);
            ModifyParameterArraySize("ResponseValidationSubstringLength", requiredLength);
        }
        /// <summary>
        /// Only the expected responses and criteria arrays are checked against the length of
        /// SEND_DATA. The substring arrays are not checked here.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // The base result and message are kept unless the check below fails.
            bool boReturnValue = base.ValidateArraySizes(out errorMessage);

            int requiredLength = SendDataStreams.Length;
            // For example, 3 streams with 2 expected responses fails here, while 3 streams with 2
            // substring lengths still passes.
            if (ExpectedResponses.Length != requiredLength || ResponseValidationCriterias.Length != requiredLength)
            {
                boReturnValue = false;
                // Replaces any message the base check produced, so only this generic text is
                // reported.
                errorMessage = "One or more parameter array sizes are invalid.";
            }

            return (boReturnValue);
        }
    }
}
