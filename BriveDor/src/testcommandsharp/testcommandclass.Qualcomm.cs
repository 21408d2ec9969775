using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// The phone's interfaces the Qualcomm diag (QPST) steps connect through.
    /// </summary>
    public partial class testcommandclass
    {
        /// <summary>
        /// The interface of the given type of the phone at the monitored test position, with its
        /// USB description (the device path); null when no phone is there.
        /// </summary>
        public static PnPDeviceInterface GetDeviceInterface(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type)
        {
            PnPDeviceInterface deviceInterface = MyManager.FindInterfaceForDevice(MyManager.PortNumberToMonitor, type);
            if (deviceInterface != null)
            {
                deviceInterface.UsbConfiguration = new UsbConfiguration { Description = deviceInterface.Path };
            }
            return deviceInterface;
        }

        /// <summary>
        /// The address of the phone at the monitored test position on its network interface
        /// (BLAN); null when it has none.
        /// </summary>
        public static string GetIPAddress()
        {
            PnPDeviceInterface deviceInterface = MyManager.FindInterfaceForDevice(MyManager.PortNumberToMonitor, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET);
            return deviceInterface == null ? null : deviceInterface.NetworkConfiguration.IPAddress;
        }
    }
}

namespace PnPDeviceManagement
{
    public partial class PnPDeviceInterface
    {
        public UsbConfiguration UsbConfiguration { get; internal set; }
    }

    public class UsbConfiguration
    {
        public string Description { get; set; }
    }
}
