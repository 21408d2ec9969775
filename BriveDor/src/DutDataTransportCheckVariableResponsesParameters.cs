/*
 * Holds the settings for a test that sends data to a device and checks parts of the responses
 * against expected values. Scalar settings describe the transport: interface type, socket number,
 * data format, stop bytes, timeout and the delay between write and read. Four arrays describe the
 * individual checks, and each is indexed alongside inDataType, which CustomInitialize registers as
 * the array-size control parameter. UpdateArraySizes resizes the other four arrays to inDataType's
 * length, and ValidateArraySizes reports the first array that differs. CustomInitialize also
 * copies a non-empty modelfile column name into TestSpecsFeatureSelector, and
 * DisableParametersNotBeingUsed enables SOCKET_NUMBER only for TCPIP.
 */
using BriveDor;
using PnPDeviceManagement;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    /// <summary>
    /// Serializable, together with the SerializationInfo constructor, lets the base restore saved
    /// values before CustomInitialize runs on them.
    /// </summary>
    [Serializable]
	public class DutDataTransportCheckVariableResponsesParameters : TestParameters
    {
		#region PARAMETERS

		[TestParameter(Name = "STATUS",
			Units = "P/F",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Test overall status spec.",
			SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
		public TestSpec StatusSpec { get; set; }

		/// <summary>
		/// Enabled only when INTERFACE_TYPE is TCPIP. DisableParametersNotBeingUsed disables it for
		/// every other type.
		/// </summary>
		[TestParameter(Name = "SOCKET_NUMBER",
			Units = "",
			DefaultValue = "11000",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Socket number for connection.")]
		public int SocketNumber { get; set; }

		/// <summary>
		/// The only setting that DisableParametersNotBeingUsed checks in this class.
		/// </summary>
		[TestParameter(Name = "INTERFACE_TYPE",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Device interface to use for transporting commands.")]
		public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }

		[TestParameter(Name = "DATA_FORMAT",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Send/receive data format.")]
		public DataFormatType DataFormat { get; set; }

		[TestParameter(Name = "SEND_DATA",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Array of data streams to send to DUT.  If data is blank, then no command is sent; the response from previous command will be used again to validate another portion of the response.")]
		public string SendDataStreams { get; set; } // string instead of string[] for testbench compatability

		/// <summary>
		/// A byte, so values range from 0 to 255. As with RECEIVE_STOP_BYTE, a value of 0 means no
		/// stop byte is used.
		/// </summary>
		[TestParameter(Name = "SEND_STOP_BYTE",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Send stop byte that will be attached to the end of the send string.  The format of the stop byte is binary which will then be converted to the data format type.  Set to zero to not use stop byte in send string.")]
		public byte SendStopByte { get; set; }

		[TestParameter(Name = "RECEIVE_STOP_BYTE",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Stop byte when reading in data.  Data is continously read until this stop byte is detected.  The format of the stop byte is binary which will then be converted to the data format type.  Set to zero to not use stop byte detection.")]
		public byte ReceiveStopByte { get; set; }

		/// <summary>
		/// One value in milliseconds covers every send and receive. It has no default text and is
		/// required in the data container.
		/// </summary>
		[TestParameter(Name = "TIMEOUT",
			Units = "msec",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Timeout to use for all send and receives executions.")]
		public int Timeout { get; set; }

		[TestParameter(Name = "DELAY_BETWEEN_WRITE_AND_READ",
			Units = "msec",
			DefaultValue = "0",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Delay between write and read.")]
		public int DelayBetweenWriteAndRead { get; set; }

        /// <summary>
        /// When non-empty, CustomInitialize copies it into TestSpecsFeatureSelector. A null or
        /// empty value leaves the selector as the base set it.
        /// </summary>
        [TestParameter(Name = "MODELFILE_COLUMN_TO_USE_FOR_FEATURE_SELECTOR",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Modelfile column to use for the comparison against extracted data. let blank if not use feature selector.")]
        public string ModelfileColumnToUseForFeatureSelector { get; set; }

        /// <summary>
        /// This is the control array: its length sets the length of inOffsetResp, inLengthResp,
        /// inExpectedStr and outDataResult.
        /// </summary>
        [TestParameter(Name = "in_DATA_TYPE_TO_PARSE_DATA",
			Units = "",
			DefaultValue = "_uint8",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "data type to parse data with from response.")]
        public GeneralDataType[] inDataType { get; set; }

        /// <summary>
        /// Entry i gives the response offset used by check i and is matched by index with entry i
        /// of inDataType.
        /// </summary>
        [TestParameter(Name = "in_OFFSET_OF_RESPONSE_TO_PARSE_DATA_FROM",
			Units = "",
			DefaultValue = "0",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "offset of response start here to parse data.")]
        public int[] inOffsetResp { get; set; }

        /// <summary>
        /// Matched by index with inDataType. According to its description, it applies only to the
        /// string data types, where -1 takes the substring through to the end.
        /// </summary>
        [TestParameter(Name = "in_LENGTH_OF_RESPONSE_TO_PARSE_DATA",
			Units = "",
			DefaultValue = "1",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "length of response to parse data. only used for data type _ascii_string, _hex_string and _int32_in_ascii_string." +
            "let -1 if want get sub string to the end.")]
        public int[] inLengthResp { get; set; }

        [TestParameter(Name = "in_EXPECTED_STRING_TO_COMPARE",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "expected string data to verify against actual response.only used for data type _ascii_string, _hex_string and _int32_in_ascii_string.can use <<MODELFILE@@column_name>> to read expected string from modelfile. or use <<REGEX@@index@@regex_str>> regular expression to get sub string from response.")]
        public string[] inExpectedStr { get; set; }

        /// <summary>
        /// Holds one result TestSpec per check and is kept at the same length as inDataType.
        /// </summary>
        [TestParameter(Name = "out_DATA_RESULT",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "data result parse from response or the compare result with expected string.")]
        public TestSpec[] outDataResult { get; set; }

        [TestParameter(Name = "USE_MOTO_USB_NET_PORT",
            Units = "",
            DefaultValue = "Yes",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary")]
        public YesNoParameter UseMotoUsbNetPortToCommunicateWithPhone { get; set; }

        /// <summary>
        /// Like USE_MOTO_USB_NET_PORT, this setting is not referenced by
        /// DisableParametersNotBeingUsed.
        /// </summary>
        [TestParameter(Name = "DEVICE_ASSIGNED_USB_PORT_NUMBER",
            Units = "",
            DefaultValue = "1",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber {  get; set; }
		#endregion

		#region INITIALIZATION

		/// <summary>
		/// Constructor.
		/// </summary>
		public DutDataTransportCheckVariableResponsesParameters()
		{
			// In this constructor the feature-selector copy sees whatever value the column-name
			// property holds after the base constructor. The array-size registration happens
			// regardless of that value.
			CustomInitialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public DutDataTransportCheckVariableResponsesParameters(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Runs after base(info, context), so a saved modelfile column name reaches
			// TestSpecsFeatureSelector on deserialization.
			CustomInitialize();
		}
		#endregion INITIALIZATION

		/// <summary>
		/// Custom parameter initialization.
		/// </summary>
		protected override void CustomInitialize()
		{
			// when selected by user, we want to override testparameters except the hardcoded ones.
			if (!string.IsNullOrEmpty(ModelfileColumnToUseForFeatureSelector))
			{
				// Assigned only for a non-empty column name. A null or empty value keeps the
				// selector the base already holds.
				this.TestSpecsFeatureSelector = ModelfileColumnToUseForFeatureSelector;
			}

			// Registering inDataType makes its length the reference that UpdateArraySizes and
			// ValidateArraySizes compare against.
			RegisterArraySizesControlParameter(Parameters.GetPropertyName(() => inDataType));
		}

		//******************************************* operations below
		
		/// <summary>
		/// Update the parameter array sizes to match the control parameters.
		/// </summary>
		public override void UpdateArraySizes()
		{
			// The base resize runs first, and the four dependent arrays are then matched to
			// inDataType.
			base.UpdateArraySizes();

			// Example: if inDataType has 3 entries, inOffsetResp has 1 and outDataResult has 3,
			// only inOffsetResp is resized to 3. Arrays that already match are not touched.
			int outputLength = inDataType.Length;

			// now update our local arrays
			if (inOffsetResp.Length != outputLength)
			{
				ModifyParameterArraySize(Parameters.GetPropertyName(() => inOffsetResp), outputLength);
			}

			if (inLengthResp.Length != outputLength)
			{
				ModifyParameterArraySize(Parameters.GetPropertyName(() => inLengthResp), outputLength);
			}

			if (inExpectedStr.Length != outputLength)
			{
				ModifyParameterArraySize(Parameters.GetPropertyName(() => inExpectedStr), outputLength);
			}

			if (outDataResult.Length != outputLength)
			{
				ModifyParameterArraySize(Parameters.GetPropertyName(() => outDataResult), outputLength);
			}
		}

		/// <summary>
		/// Validate the sizes of the parameter array sizes to match the control parameters.
		/// </summary>
		public override bool ValidateArraySizes(out string errorMessage)
		{
			// The base's return value is discarded. Only the message the base leaves in
			// errorMessage affects the result.
			base.ValidateArraySizes(out errorMessage);

			int outputLength = inDataType.Length;

			// now we can validate
			if (inOffsetResp.Length != outputLength)
			{
				// Because this is an else-if chain, only the first mismatching array is named,
				// checked in the order inOffsetResp, inLengthResp, inExpectedStr, outDataResult.
				// With inDataType of length 2 and both inLengthResp and outDataResult of length 1,
				// the message names only inLengthResp.
				errorMessage = string.Format("{0} array size does not match {1}.", Parameters.GetPropertyName(() => inOffsetResp), Parameters.GetPropertyName(() => inDataType));
			}
			else if (inLengthResp.Length != outputLength)
			{
				errorMessage = string.Format("{0} array size does not match {1}.", Parameters.GetPropertyName(() => inLengthResp), Parameters.GetPropertyName(() => inDataType));
			}
			else if (inExpectedStr.Length != outputLength)
			{
				errorMessage = string.Format("{0} array size does not match {1}.", Parameters.GetPropertyName(() => inExpectedStr), Parameters.GetPropertyName(() => inDataType));
			}
			else if (outDataResult.Length != outputLength)
			{
				errorMessage = string.Format("{0} array size does not match {1}.", Parameters.GetPropertyName(() => outDataResult), Parameters.GetPropertyName(() => inDataType));
			}

			// The result depends solely on whether the message is empty. A message left by the
			// base call therefore also produces false, even when all lengths match.
			if (string.IsNullOrEmpty(errorMessage))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Disable parameters not being used.
		/// </summary>
		protected override void DisableParametersNotBeingUsed()
		{
			// The base runs first so that this class's choice for SOCKET_NUMBER is the one that
			// remains.
			base.DisableParametersNotBeingUsed();

			// if using TCPIP interface, enable socket number, else disable
			if (InterfaceType == PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.TCPIP)
			{
				// A socket number only applies to TCPIP connections, so it is enabled just for
				// that interface type.
				EnableParameter(Parameters.GetPropertyName(() => SocketNumber));
			}
			else
			{
				// Every non-TCPIP interface type, including the enum's zero value, disables the
				// socket number.
				DisableParameter(Parameters.GetPropertyName(() => SocketNumber));
			}
		}
	}
}
