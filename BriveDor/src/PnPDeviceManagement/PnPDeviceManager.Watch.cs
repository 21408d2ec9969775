using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PnPDeviceManagement
{
    /// <summary>
    /// The USB device watcher: which interfaces the phone at a test position shows, and waits for a
    /// phone or one of its interfaces to arrive or to leave. The phones are the ones the program's
    /// device manager has on its ports; the interfaces are the functions of the phone's USB
    /// composition (its sys.usb.config property, e.g. "diag,serial_cdev,rmnet,adb"), read over adb.
    /// </summary>
    public partial class PnPDeviceManager
    {
        /// <summary>Told when a watched phone arrives (true) or leaves (false).</summary>
        public delegate void PublishPnPEvent(PnPDevice device, bool arrived);

        public PublishPnPEvent PnPEventHandler { get; set; }

        /// <summary>How often a wait looks at the ports again.</summary>
        public static int PollIntervalMs = 250;

        private static readonly InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE[] OnEveryPhone =
        {
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB,
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_USB,
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_COMPOSITE,
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MOTO_INTERFACE,
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.TEST_COMMAND,
            InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USBPORT,
        };

        // The interfaces each function of a USB composition gives the phone.
        private static readonly Dictionary<string, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE[]> UsbFunctions =
            new Dictionary<string, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "adb", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ADB, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ANDROID_USB_INTERFACE,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_ANDROID } },
            { "diag", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG_INTERFACE,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QUSB_DIAG_INTERFACE, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCOM, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DM,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DM_QC_DIAG_0_ON_MSM2_INTERFACE } },
            { "diag_mdm", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCOM_DIAG_MDM } },
            { "qdss", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QDSS_DIAG_INTERFACE } },
            { "serial_cdev", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL_PORT,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.COM_PORT, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_USB_SERIAL,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.CDC_ACM_SERIAL_INTERFACE, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.COM_CLASS_INTERFACE_TYPE } },
            { "acm", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL_PORT,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.COM_PORT, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.CDC_ACM_SERIAL_INTERFACE,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MTK_KERNEL_COM_PORT } },
            { "rndis", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_RNDIS,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_NETWORK, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NDTF_MODEM_NETWORK_ADAPTER,
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_MOTORAZRUSBNET, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SAT_VIA_USB_NT_INTERFACE } },
            { "rmnet", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Qualcomm_tethered_NDIS } },
            { "ncm", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_NETWORK } },
            { "ecm", new[] { InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.Samsung_CDC_ECM } },
        };

        /// <summary>The phone the program's device manager has at the position, or null.</summary>
        public static ZendaZa.IDevice FindPhone(int portNumber)
        {
            ZendaZa.IDevice device;
            return ZendaZa.Moto.DeviceManager.Devices.TryGetValue(portNumber, out device) && !device.Disconnected ? device : null;
        }

        /// <summary>
        /// The interface types the phone shows: those of every phone on USB and those of the functions
        /// of its USB composition; none when adb does not reach it.
        /// </summary>
        public static List<InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE> GetInterfaceTypes(ZendaZa.IDevice device)
        {
            List<InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE> types = new List<InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE>();
            string config = ZendaZa.Moto.Adb.SendCommand("-s " + device.PnpSerialNumber + " shell getprop sys.usb.config", TimeSpan.FromSeconds(5), true).Trim();
            if (config == string.Empty)
            {
                return types;
            }
            types.AddRange(OnEveryPhone);
            foreach (string function in config.Split(','))
            {
                InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE[] functionTypes;
                if (UsbFunctions.TryGetValue(function.Trim(), out functionTypes))
                {
                    types.AddRange(functionTypes.Except(types));
                }
            }
            return types;
        }

        /// <summary>
        /// Waits until a phone is at the position and shows the interface (any interface: NONE).
        /// True when it did within the time.
        /// </summary>
        public bool WaitForArrival(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type, int timeoutMs)
        {
            return Wait(portNumber, type, timeoutMs, true);
        }

        /// <summary>Waits until no phone at the position shows the interface (NONE: no phone there).</summary>
        public bool WaitForRemoval(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type, int timeoutMs)
        {
            return Wait(portNumber, type, timeoutMs, false);
        }

        private bool Wait(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type, int timeoutMs, bool arrival)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                ZendaZa.IDevice device = FindPhone(portNumber);
                PnPDevice pnpDevice = null;
                if (device != null)
                {
                    pnpDevice = new PnPDevice { PortNumber = portNumber };
                    pnpDevice.InterfaceDescriptorTypes.AddRange(GetInterfaceTypes(device));
                }
                bool present = pnpDevice != null && (type == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NONE || pnpDevice.InterfaceDescriptorTypes.Contains(type));
                if (present == arrival)
                {
                    if (PnPEventHandler != null)
                    {
                        PnPEventHandler(pnpDevice ?? new PnPDevice { PortNumber = portNumber }, arrival);
                    }
                    return true;
                }
                if (watch.ElapsedMilliseconds >= timeoutMs)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(PollIntervalMs);
            }
        }
    }
}
