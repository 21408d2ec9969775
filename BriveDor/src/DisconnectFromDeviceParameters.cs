using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using PnPDeviceManagement;
using System.Windows.Forms;
using System.Management;
using System.Runtime.Serialization;

namespace BriveDor
{
    #region DisconnectFromDevice

    /// <summary>
    /// The parameters for DisconnectFromDevice measurement.
    /// </summary>
    [Serializable()]
    public class DisconnectFromDeviceParameters : TestParameters
    {
        #region StatusSpec

        /// <summary>
        /// Gets or sets the Status spec.
        /// </summary>
        [TestParameter("STATUS", "P/F", "", false, true, true, "", "", "Test overall status spec.", SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec
        {
            get;
            set;
        }

        #endregion

        #region SocketNumber

        /// <summary>
        /// Gets or sets the socket number.
        /// </summary>
        [TestParameter("SOCKET_NUMBER", "", "11000", false, true, false, "", "", "Socket number for connection.")]
        public int SocketNumber
        {
            get;
            set;
        }

        #endregion

        #region Retries

        /// <summary>
        /// Number of retries to execute if wait for device arrival is failing.
        /// </summary>
        [TestParameter("RETRIES", "Count", "0", false, true, false, "", ">=0", "Number of retries to execute if wait for device arrival is failing.")]
        public int Retries
        {
            // Allowed range is zero or more. Zero means a failed wait for device arrival is not
            // retried.
            get;
            set;
        }

        #endregion

        #region Interface Type to probe

        /// <summary>
        /// Gets or sets the interface type to wait for.
        /// </summary>
        [TestParameter("INTERFACE_TYPE", "", "", false, true, true, "", "", "Device interface type to wait for.")]
        public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType
        {
            get;
            set;
        }

        #endregion

        #region UseTorlalioUsbNetPort


        /// <summary>
        /// Gets or sets the configuration parameter on if to use torlalio usb network port to connect with phone or not
        /// if set to Yes, will use Pritatro usb network port to talk to the phone
        /// </summary>
        [TestParameter("USE_TORLALIO_USB_NET_PORT", "", "Yes", false, true, false, "", "", @"if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary")]
        public YesNoParameter UseTorlalioUsbNetPortToCommunicateWithPhone
        {
            get;
            set;
        }

        #endregion

        #region DeviceAssingedUsbPortNumber
        /// <summary>
        /// Gets or sets the user assigned port number for device to connect.
        /// </summary>
        [TestParameter("DEVICE_ASSIGNED_USB_PORT_NUMBER", "", "1", false, true, false, "", "", @"Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Declaring the serialization constructor removes the implicit parameterless one, so this
        /// keeps plain construction available.
        /// </summary>
        public DisconnectFromDeviceParameters()
        {
        }

        /// <summary>
        /// Used when deserializing. All stored state is passed to the base constructor, and this
        /// class reads none of it itself.
        /// </summary>
        public DisconnectFromDeviceParameters(System.Runtime.Serialization.SerializationInfo info,StreamingContext context) : base(info, context)
        {
            
        }
    }

    #endregion
}
