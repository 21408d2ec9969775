namespace PnPDeviceManagement
{
    /// <summary>
    /// The interface of the device at a test position that a step reaches the phone through: a
    /// serial port name for its serial interfaces, its address for its network interface.
    /// </summary>
    public partial class PnPDeviceManager
    {
        /// <summary>Test position the steps look for the phone at.</summary>
        public int PortNumberToMonitor { get; set; }

        /// <summary>
        /// The interface of the given type of the device at the position, or null when no device is
        /// there, or, for the network interface, when the device has no address. Serial ports are
        /// named after the position (COM&lt;position&gt;).
        /// </summary>
        public PnPDeviceInterface FindInterfaceForDevice(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type)
        {
            foreach (ZendaZa.IDevice device in ZendaZa.Moto.DeviceManager.Devices.Values)
            {
                if (device.PortNumber != portNumber)
                {
                    continue;
                }
                PnPDeviceInterface deviceInterface = PnPDeviceInterface.CreatePnPDeviceInterface(device.DbccName);
                if (type == InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET)
                {
                    if (string.IsNullOrEmpty(device.IpAddress))
                    {
                        return null;
                    }
                    deviceInterface.NetworkConfiguration = new NetworkConfiguration { IPAddress = device.IpAddress };
                }
                else
                {
                    deviceInterface.SerialConfiguration = new SerialConfiguration { PortName = "COM" + portNumber };
                }
                return deviceInterface;
            }
            return null;
        }
    }

    public partial class PnPDeviceInterface
    {
        public SerialConfiguration SerialConfiguration { get; internal set; }
        public NetworkConfiguration NetworkConfiguration { get; internal set; }
    }

    public class SerialConfiguration
    {
        public string PortName { get; set; }
    }

    public class NetworkConfiguration
    {
        public string IPAddress { get; set; }
    }
}
