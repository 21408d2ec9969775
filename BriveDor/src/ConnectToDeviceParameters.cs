/*
 * Holds the configurable settings for opening a connection to a device. Each setting is one
 * property whose TestParameter attribute gives its external name, default text, units and
 * description to the TestParameters base. INTERFACE_TYPE decides which group of settings applies:
 * socket and coordination settings for TCPIP, retry, timeout and server settings for ADB, and port
 * settings for SERIAL. DisableParametersNotBeingUsed applies that choice by passing names from
 * Parameters.GetPropertyName to EnableParameter and DisableParameter. Which settings end up active
 * therefore depends on the values of InterfaceType, Coordination and ConnectRetries when that
 * method runs.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.Serialization;
using BriveDor;
using PnPDeviceManagement;

namespace BriveDor
{
	/// <summary>
	/// Connect To Device Parameters
	/// </summary>
	[Serializable]
	public class ConnectToDeviceParameters : TestParameters
	{
		#region PARAMETERS
		/// <summary>
		/// Required in the data container and given an empty default text. When it holds the enum's
		/// zero value, DisableParametersNotBeingUsed handles it exactly like SERIAL.
		/// </summary>
		[TestParameter(Name = "INTERFACE_TYPE",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = true,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Device interface type to connect.")]
		public InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }

		/// <summary>
		/// Only the TCPIP branch of DisableParametersNotBeingUsed enables this. The ADB, SERIAL and
		/// fallback branches all disable it.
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
		/// Only TCPIP enables this setting. There, Synchronous disables TIMEOUT and
		/// TIMEOUT_AFTER_FAILURE, and any other value enables both.
		/// </summary>
		[TestParameter(Name = "COORDINATION",
			Units = "",
			DefaultValue = "Asynchronous",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = ">=0",
			DependentParameters = "",
			Description = "Connection coordination.  Note that the timeout can only be used when asynchronous coordination is used.")]
		public ConnectionCoordinationType Coordination { get; set; }

		/// <summary>
		/// Milliseconds held as an int. Under TCPIP, whether it is enabled follows COORDINATION.
		/// Under ADB it is enabled regardless of coordination.
		/// </summary>
		[TestParameter(Name = "TIMEOUT",
			Units = "msec",
			DefaultValue = "500",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = ">=0",
			DependentParameters = "",
			Description = "Timeout for first connection try or timeout for all tries if TIMEOUT_AFTER_FAILURE is not used (set to -1).  Only used if COORDINATION is set to Asynchronous.  Set to -1 for infinite timeout.")]
		public int Timeout { get; set; }

		/// <summary>
		/// Switched on and off together with TIMEOUT, but only in the TCPIP branch. Its default of
		/// -1 is the value the description reserves for reusing TIMEOUT on every try.
		/// </summary>
		[TestParameter(Name = "TIMEOUT_AFTER_FAILURE",
			Units = "msec",
			DefaultValue = "-1",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = ">=-1",
			DependentParameters = "",
			Description = "Timeout to use on subsequent tries if first connection failed.  Only used if COORDINATION is set to Asynchronous and first connection failed.  Set to -1 to use TIMEOUT parameter value for all tries.")]
		public int TimeoutAfterFailure { get; set; }

		/// <summary>
		/// Unsigned, so it cannot go below zero. Under TCPIP and ADB a value of 0 disables
		/// DELAY_BETWEEN_ATTEMPTS, because with no retries there is no later attempt to wait for.
		/// </summary>
		[TestParameter(Name = "RETRIES",
			Units = "Count",
			DefaultValue = "9",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = ">=0",
			DependentParameters = "",
			Description = "Number of retries to execute connection if failing.")]
		public uint ConnectRetries { get; set; }

		/// <summary>
		/// Its enabled state follows RETRIES. With the default RETRIES of 9 it is enabled, and with
		/// RETRIES of 0 it is disabled, in both the TCPIP and ADB branches.
		/// </summary>
		[TestParameter(Name = "DELAY_BETWEEN_ATTEMPTS",
			Units = "msec",
			DefaultValue = "100",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = ">=0",
			DependentParameters = "",
			Description = "Delay in msec to wait after each connection attempt when connection is failing.")]
		public int DelayBetweenAttempts { get; set; }

		/// <summary>
		/// Enabled only in the ADB branch. The TCPIP, SERIAL and fallback branches all disable it.
		/// </summary>
		[TestParameter(Name = "KILL_SERVER_IF_OFFLINE",
			Units = "",
			DefaultValue = "true",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Only used for ADB interface type.  Set to true to kill server if device is detected to be offline.")]
		public bool KillServerIfOffline { get; set; }

		/// <summary>
		/// Enabled only in the ADB branch. The SERIAL and fallback branches disable it.
		/// </summary>
		[TestParameter(Name = "OVERRIDE_PNP_SERIAL",
			Units = "",
			DefaultValue = "false",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Only used for ADB interface type.  Over-ride the serial number with Track ID.")]
		public bool overrideserial { get; set; }
		/// <summary>
		/// Stored as an int port number rather than a port name. Together with the other five
		/// SERIAL_ settings, it is enabled for SERIAL or an unset interface type and disabled by
		/// the closing check for every other type.
		/// </summary>
		[TestParameter(Name = "SERIAL_COM_PORT",
			Units = "",
			DefaultValue = "",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "COM port for serial interface type.")]
		public int SerialComPort { get; set; }

		/// <summary>
		/// Uses the text-encoding enum from PnPDeviceManagement, and its default text names one of
		/// that enum's members.
		/// </summary>
		[TestParameter(Name = "SERIAL_ENCODING",
			Units = "",
			DefaultValue = "ASCII",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Data encoding for serial interface type.")]
		public PnPDeviceManagement.InterfaceDescriptorTypeHelper.TextEncoding SerialPortEncoding { get; set; }

		[TestParameter(Name = "SERIAL_BAUD_RATE",
			Units = "bps",
			DefaultValue = "9600",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Baud rate for serial interface type.")]
		public int SerialPortBaudRate { get; set; }

		/// <summary>
		/// Parity and StopBits below use the System.IO.Ports enums, so the default texts "None" and
		/// "One" name members of those enums.
		/// </summary>
		[TestParameter(Name = "SERIAL_PARITY",
			Units = "",
			DefaultValue = "None",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Parity for serial interface type.")]
		public System.IO.Ports.Parity SerialPortParity { get; set; }

		[TestParameter(Name = "SERIAL_STOP_BITS",
			Units = "",
			DefaultValue = "One",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Stop bits for serial interface type.")]
		public System.IO.Ports.StopBits SerialPortStopBits { get; set; }

		/// <summary>
		/// Number of data bits in each serial byte, with a default of 8. It is enabled and disabled
		/// only as part of the serial group.
		/// </summary>
		[TestParameter(Name = "SERIAL_DATA_BITS_PER_BYTE",
			Units = "BitCount",
			DefaultValue = "8",
			SiteParameter = false,
			Configurable = true,
			RequiredInDataContainer = false,
			ValidRangeList = "",
			DependentParameters = "",
			Description = "Data bit length per byte for serial interface type.")]
		public int SerialPortDataBitsPerByte { get; set; }

		/// <summary>
		/// Overall pass/fail spec in the Status_No_Stat_Analysis group.
		/// DisableParametersNotBeingUsed never touches it, so its enabled state stays as the base
		/// call leaves it.
		/// </summary>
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
        /// This setting and DEVICE_ASSIGNED_USB_PORT_NUMBER below are not referenced by
        /// DisableParametersNotBeingUsed, so they keep whatever enabled state the base gives them
        /// for every interface type.
        /// </summary>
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

        [TestParameter(Name = "DEVICE_ASSIGNED_USB_PORT_NUMBER",
            Units = "",
            DefaultValue = "1",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber { get; set; }
        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectToDeviceParameters()
		{
			// CustomInitialize is empty in this class, but because both constructors call it, an
			// override placed here would run whichever way the object is created.
			CustomInitialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ConnectToDeviceParameters(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Runs after base(info, context) has restored the serialized values, so any
			// initialization placed in CustomInitialize sees the deserialized settings.
			CustomInitialize();
		}
		#endregion INITIALIZATION

		/// <summary>
		/// Custom parameter initialization.
		/// </summary>
		protected override void CustomInitialize()
		{
		}

		/// <summary>
		/// Update the parameter array sizes to match the control parameters.
		/// </summary>
		public override void UpdateArraySizes()
		{
			// The class has no array parameters, so there is nothing to resize beyond what the
			// base does.
			base.UpdateArraySizes();
		}

		/// <summary>
		/// Validate the sizes of the parameter array sizes to match the control parameters.
		/// </summary>
		public override bool ValidateArraySizes(out string errorMessage)
		{
			// Always reports success with an empty message, since there are no arrays whose
			// lengths could disagree.
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Automatically build the TestSpec.MeasurementCode objects.
		/// </summary>
		protected override void AutoBuildTestSpecMeasCodes()
		{
			// Call the base method to add required TestSpec.MeasurementCode objects.
			base.AutoBuildTestSpecMeasCodes();
		}

		/// <summary>
		/// Update limits based on user settings.
		/// </summary>
		protected override void AutoBuildTestSpecLimits()
		{
			// Call the base class update.
			base.AutoBuildTestSpecLimits();
		}

		/// <summary>
		/// Selectively disable parameters.
		/// </summary>
		protected override void DisableParametersNotBeingUsed()
		{
			// Call the base class.
			base.DisableParametersNotBeingUsed();

			// If TCPIP interface, then enable only the TCPIP parameters.
			if (InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.TCPIP)
			{
				// Enable only TCPIP parameters
				EnableParameter(Parameters.GetPropertyName(() => SocketNumber));
				// Example trace for TCPIP with Coordination set to Synchronous and RETRIES set to
				// 0: SOCKET_NUMBER, RETRIES and COORDINATION end up enabled, while TIMEOUT,
				// TIMEOUT_AFTER_FAILURE, DELAY_BETWEEN_ATTEMPTS and KILL_SERVER_IF_OFFLINE end up
				// disabled. The closing check then disables the serial group.
				EnableParameter(Parameters.GetPropertyName(() => ConnectRetries));
				EnableParameter(Parameters.GetPropertyName(() => Coordination));

				// If synchronous mode, disable timeout fields
				if (Coordination == ConnectionCoordinationType.Synchronous)
				{
					// According to the COORDINATION description, timeouts apply only to
					// asynchronous coordination, so both timeout settings are switched off here.
					DisableParameter(Parameters.GetPropertyName(() => Timeout));
					DisableParameter(Parameters.GetPropertyName(() => TimeoutAfterFailure));
				}
				else
				{
					EnableParameter(Parameters.GetPropertyName(() => Timeout));
					EnableParameter(Parameters.GetPropertyName(() => TimeoutAfterFailure));
				}

				// If retries is zero, then disable the retry delay field
				if (ConnectRetries == 0)
				{
					DisableParameter(Parameters.GetPropertyName(() => DelayBetweenAttempts));
				}
				else
				{
					EnableParameter(Parameters.GetPropertyName(() => DelayBetweenAttempts));
				}

				// Disable not-relevant fields.
				DisableParameter(Parameters.GetPropertyName(() => KillServerIfOffline));
			}
			// Else if ADB interface, then enable the ADB parameters.
			else if (InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ADB)
			{
				// Enable only the ADB parameters
				EnableParameter(Parameters.GetPropertyName(() => ConnectRetries));
				// ADB uses retries, a single timeout, the server-kill flag and the serial
				// override. This branch ends by disabling socket number and coordination.
				EnableParameter(Parameters.GetPropertyName(() => Timeout));
				EnableParameter(Parameters.GetPropertyName(() => KillServerIfOffline));
				EnableParameter(Parameters.GetPropertyName(() => overrideserial));
				// If retries is zero, then disable the retry delay field
				if (ConnectRetries == 0)
				{
					DisableParameter(Parameters.GetPropertyName(() => DelayBetweenAttempts));
				}
				else
				{
					EnableParameter(Parameters.GetPropertyName(() => DelayBetweenAttempts));
				}

				// Disable not-relevant fields.
				DisableParameter(Parameters.GetPropertyName(() => SocketNumber));
				DisableParameter(Parameters.GetPropertyName(() => Coordination));// Adb service connect stuff..make no sense here.
			}
			// Else if SERIAL interface, then enable only the SERIAL parameters.
			else if (InterfaceType == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL || InterfaceType == default(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE))
			{
				// Enable only serial terminal server parameters
				EnableParameter(Parameters.GetPropertyName(() => SerialComPort));
				// This branch also catches an InterfaceType left at the enum's zero value, so an
				// unset interface type is configured with the serial port settings.
				EnableParameter(Parameters.GetPropertyName(() => SerialPortEncoding));
				EnableParameter(Parameters.GetPropertyName(() => SerialPortBaudRate));
				EnableParameter(Parameters.GetPropertyName(() => SerialPortParity));
				EnableParameter(Parameters.GetPropertyName(() => SerialPortDataBitsPerByte));
				EnableParameter(Parameters.GetPropertyName(() => SerialPortStopBits));

				// Disable non-serial terminal server parameters
				DisableParameter(Parameters.GetPropertyName(() => SocketNumber));
				// Socket and coordination only matter for socket-based connections, so they are
				// turned off for serial.
				DisableParameter(Parameters.GetPropertyName(() => Coordination));

				// Disable not-relevant fields.
				DisableParameter(Parameters.GetPropertyName(() => KillServerIfOffline));
				DisableParameter(Parameters.GetPropertyName(() => overrideserial));
			}
			else
			{
				// Disable all interface-specific parameters
				DisableParameter(Parameters.GetPropertyName(() => SocketNumber));
				// Fallback for any interface type other than TCPIP, ADB, SERIAL or the zero value.
				// It disables the socket, retry, timeout, delay, coordination and ADB-only
				// settings.
				DisableParameter(Parameters.GetPropertyName(() => ConnectRetries));
				DisableParameter(Parameters.GetPropertyName(() => Timeout));
				DisableParameter(Parameters.GetPropertyName(() => DelayBetweenAttempts));
				DisableParameter(Parameters.GetPropertyName(() => Coordination));

				// Disable not-relevant fields.
				DisableParameter(Parameters.GetPropertyName(() => KillServerIfOffline));
				DisableParameter(Parameters.GetPropertyName(() => overrideserial));
			}

			// If not SERIAL interface, then disable all the serial parameters.
			if (InterfaceType != InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL && InterfaceType != default(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE))
			{
				// Disable the serial terminal server parameters
				DisableParameter(Parameters.GetPropertyName(() => SerialComPort));
				// The condition above is the exact negation of the serial branch's test. The six
				// serial settings are therefore disabled for TCPIP, ADB and any other type, and
				// left as the serial branch set them for SERIAL or the zero value.
				DisableParameter(Parameters.GetPropertyName(() => SerialPortEncoding));
				DisableParameter(Parameters.GetPropertyName(() => SerialPortBaudRate));
				DisableParameter(Parameters.GetPropertyName(() => SerialPortParity));
				DisableParameter(Parameters.GetPropertyName(() => SerialPortDataBitsPerByte));
				DisableParameter(Parameters.GetPropertyName(() => SerialPortStopBits));
			}
		}
	}
}
