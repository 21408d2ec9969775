using System;
using System.Collections.Generic;

namespace PnPDeviceManagement
{
    /// <summary>
    /// Kinds of USB interface a phone shows (diag, ADB, serial, network ...), and how one is told
    /// from its device interface path.
    /// </summary>
    public partial class InterfaceDescriptorTypeHelper
    {
        public enum INTERFACE_DESCRIPTOR_TYPE
        {
            NONE,
            ADB,
            ANDROID_USB_INTERFACE,
            BREWMOD,
            BULK,
            CDC_ACM_SERIAL_INTERFACE,
            COM_CLASS_INTERFACE_TYPE,
            COM_PORT,
            DIAG,
            DIAG_INTERFACE,
            DM,
            DM_QC_DIAG_0_ON_MSM2_INTERFACE,
            ETHERNET,
            INTERFACE_DESCRIPTOR_COMPOSITE,
            INTERFACE_DESCRIPTOR_TYPE_ANDROID,
            INTERFACE_DESCRIPTOR_TYPE_MOTORAZRUSBNET,
            INTERFACE_DESCRIPTOR_TYPE_NETWORK,
            INTERFACE_DESCRIPTOR_TYPE_RNDIS,
            INTERFACE_DESCRIPTOR_TYPE_USB,
            INTERFACE_MTCUSB_DESCRIPTOR,
            INTERFACE_NONE,
            INTERFACE_USB_SERIAL,
            INTERFACE_USB_USBIF_SYS,
            MOTO_INTERFACE,
            MTK_KERNEL_COM_PORT,
            NDTF_MODEM_NETWORK_ADAPTER,
            NIGPIB,
            QCDM,
            QCOM,
            QCOM_DIAG_MDM,
            QDSS_DIAG_INTERFACE,
            QUSB_DIAG_INTERFACE,
            Qualcomm_tethered_NDIS,
            SAT_VIA_USB_NT_INTERFACE,
            SDB_INTERFACE,
            SERIAL,
            SERIAL_PORT,
            Samsung_CDC_ECM,
            TCPIP,
            TEST_COMMAND,
            USB,
            USBPORT,
            USONMUSB,
            VENDOR_SPECIFIC,
            VENDOR_SPECIFIC_BULK
        }

        /// <summary>
        /// Text encoding of a serial interface's data; NONE sends the bytes as they are.
        /// </summary>
        public enum TextEncoding
        {
            NONE,
            ASCII_ENCODING,
        }

        // Device interface classes (the GUID at the end of a device interface path).
        private static readonly Dictionary<string, INTERFACE_DESCRIPTOR_TYPE> InterfaceClasses = new Dictionary<string, INTERFACE_DESCRIPTOR_TYPE>(StringComparer.OrdinalIgnoreCase)
        {
            { "{86E0D1E0-8089-11D0-9CE4-08003E301F73}", INTERFACE_DESCRIPTOR_TYPE.SERIAL },
            { "{A5DCBF10-6530-11D2-901F-00C04FB951ED}", INTERFACE_DESCRIPTOR_TYPE.USB },
            { "{AD498944-762F-11D0-8DCB-00C04FC3358C}", INTERFACE_DESCRIPTOR_TYPE.ETHERNET },
            { "{F72FE0D4-CBCB-407D-8814-9ED673D0DD6B}", INTERFACE_DESCRIPTOR_TYPE.ADB },
        };

        /// <summary>
        /// The type of the interface from its path: the interface class GUID, or NONE when the
        /// path names no known class.
        /// </summary>
        public static INTERFACE_DESCRIPTOR_TYPE DetermineInterfaceDescriptorType(PnPDeviceInterface deviceInterface)
        {
            if (deviceInterface == null || string.IsNullOrEmpty(deviceInterface.InterfaceClass))
            {
                return INTERFACE_DESCRIPTOR_TYPE.NONE;
            }
            INTERFACE_DESCRIPTOR_TYPE type;
            return InterfaceClasses.TryGetValue(deviceInterface.InterfaceClass, out type) ? type : INTERFACE_DESCRIPTOR_TYPE.NONE;
        }
    }

    /// <summary>
    /// One interface of a connected device, known by its device interface path
    /// (\\?\USB#VID_xxxx&amp;PID_xxxx&amp;MI_nn#instance#{class guid}).
    /// </summary>
    public partial class PnPDeviceInterface
    {
        public string Path { get; private set; }
        public string InterfaceClass { get; private set; }

        public static PnPDeviceInterface CreatePnPDeviceInterface(string devicePath)
        {
            PnPDeviceInterface deviceInterface = new PnPDeviceInterface();
            deviceInterface.Path = devicePath ?? string.Empty;
            int start = deviceInterface.Path.LastIndexOf('{');
            deviceInterface.InterfaceClass = start >= 0 ? deviceInterface.Path.Substring(start) : string.Empty;
            return deviceInterface;
        }
    }

    /// <summary>
    /// A connected device at a test position with the types of its interfaces.
    /// </summary>
    public partial class PnPDevice
    {
        public int PortNumber { get; set; }
        public List<InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE> InterfaceDescriptorTypes = new List<InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE>();
    }

    /// <summary>
    /// The devices the program's device manager has connected, looked up by test position.
    /// </summary>
    public partial class PnPDeviceManager
    {
        public PnPDevice GetDevice(int portNumber)
        {
            foreach (ZendaZa.IDevice device in ZendaZa.Moto.DeviceManager.Devices.Values)
            {
                if (device.PortNumber == portNumber)
                {
                    PnPDevice pnpDevice = new PnPDevice { PortNumber = portNumber };
                    pnpDevice.InterfaceDescriptorTypes.Add(InterfaceDescriptorTypeHelper.DetermineInterfaceDescriptorType(PnPDeviceInterface.CreatePnPDeviceInterface(device.DbccName)));
                    return pnpDevice;
                }
            }
            // A test position with no phone on it has no interfaces.
            return new PnPDevice { PortNumber = portNumber };
        }
    }
}
