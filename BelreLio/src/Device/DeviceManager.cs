using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The phones on the station's ports. Listen asks the adb server every second which phones are
    /// attached: a new phone ready for adb is read and put on the port its hub position is assigned
    /// to (PortUtil's registry key), else on the lowest free port; a phone adb sees but cannot use
    /// yet is kept apart; a phone that is gone leaves its port, disconnected (connected again on the
    /// same device when it comes back while a recipe runs on it).
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        private string TAG => GetType().FullName;

        public const string PortKey = "Software\\Pritatro\\NexTest\\CUsbCSequencer";
        public static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private readonly SortedList<int, IDevice> devices = new SortedList<int, IDevice>();
        private readonly SortedList<int, IDevice> ignoredDevices = new SortedList<int, IDevice>();
        private readonly List<IDevice> goneDevices = new List<IDevice>();
        private readonly DeviceDataReader dataReader = new DeviceDataReader();
        private readonly object devicesLock = new object();
        private readonly object pollLock = new object();
        private System.Threading.Timer timer;

        /// <summary>A copy, so callers can go through it while phones come and go.</summary>
        public SortedList<int, IDevice> Devices
        {
            get { lock (devicesLock) return new SortedList<int, IDevice>(devices); }
        }

        public SortedList<int, IDevice> IgnoredDevices
        {
            get { lock (devicesLock) return new SortedList<int, IDevice>(ignoredDevices); }
        }

        public IDeviceDataReader DataReader => dataReader;

        public void Listen()
        {
            lock (devicesLock)
            {
                if (timer == null)
                    timer = new System.Threading.Timer(state => Poll(), null, TimeSpan.Zero, PollInterval);
            }
        }

        /// <summary>One look at the phones adb lists ("serial state usb:path ..." lines).</summary>
        public void Poll()
        {
            if (!System.Threading.Monitor.TryEnter(pollLock))
                return;
            try
            {
                string adbDevices;
                try
                {
                    adbDevices = Adb.Query("host:devices-l", TimeSpan.FromSeconds(5));
                }
                catch (Exception e)
                {
                    ZendaZa.Moto.Log.Verbose(TAG, "adb server not answering: " + e.Message);
                    adbDevices = string.Empty;
                }
                SortedList<string, KeyValuePair<string, string>> attached = new SortedList<string, KeyValuePair<string, string>>();
                foreach (string line in adbDevices.Split('\n'))
                {
                    string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 2)
                        continue;
                    string usb = fields.Where(f => f.StartsWith("usb:")).Select(f => f.Substring(4)).FirstOrDefault();
                    attached[fields[0]] = new KeyValuePair<string, string>(fields[1], string.IsNullOrEmpty(usb) ? fields[0] : usb);
                }

                List<IDevice> known;
                lock (devicesLock)
                    known = devices.Values.Concat(ignoredDevices.Values).Where(d => d.DeviceManagerName == Device.AdbInterfaceName).ToList();
                foreach (IDevice device in known)
                {
                    KeyValuePair<string, string> seen;
                    bool ready = attached.TryGetValue(device.PnpSerialNumber, out seen) && seen.Key == "device";
                    bool wasReady = Devices.Values.Contains(device);
                    if (!attached.ContainsKey(device.PnpSerialNumber) || ready != wasReady)
                    {
                        ZendaZa.Moto.Log.Info(TAG, string.Format("Device {0} left port {1}", device.PnpSerialNumber, device.PortNumber));
                        RemoveDevice(device);
                    }
                    else
                    {
                        attached.Remove(device.PnpSerialNumber);
                    }
                }

                foreach (KeyValuePair<string, KeyValuePair<string, string>> phone in attached)
                {
                    bool ready = phone.Value.Key == "device";
                    IDevice held;
                    lock (devicesLock)
                    {
                        goneDevices.RemoveAll(d => !d.Locked);
                        held = goneDevices.FirstOrDefault(d => ready && d.PnpSerialNumber == phone.Key && d.UsbPath == phone.Value.Value && !devices.ContainsKey(d.PortNumber));
                        if (held != null)
                        {
                            goneDevices.Remove(held);
                            devices[held.PortNumber] = held;
                            held.Disconnected = false;
                        }
                    }
                    if (held != null)
                    {
                        ZendaZa.Moto.Log.Info(TAG, string.Format("Device {0} back on port {1}", held.PnpSerialNumber, held.PortNumber));
                        continue;
                    }
                    Device device = new Device(phone.Key, phone.Value.Value, 0, Device.AdbInterfaceName);
                    device.UpdateState(ready ? string.Empty : phone.Value.Key, false);
                    if (ready)
                    {
                        try
                        {
                            ReadDeviceData(device);
                        }
                        catch (Exception e)
                        {
                            ZendaZa.Moto.Log.Warning(TAG, "Could not read device " + phone.Key + ": " + e.Message);
                            continue;
                        }
                    }
                    lock (devicesLock)
                    {
                        SortedList<int, IDevice> target = ready ? devices : ignoredDevices;
                        device.PortNumber = FreePort(target, AssignedPort(device.UsbPath));
                        target[device.PortNumber] = device;
                    }
                    device.Enumerated = true;
                    ZendaZa.Moto.Log.Info(TAG, string.Format("Device {0} ({1}) on port {2}", device.SerialNumber, device.Model, device.PortNumber));
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(pollLock);
            }
        }

        public void ReadDeviceData(IDevice device)
        {
            ReadDeviceData(device, null);
        }

        /// <summary>
        /// Reads the phone again. The model is the one given, else the phone's own; its details are
        /// the model's ModelInfo.&lt;model&gt; (none for a model without them).
        /// </summary>
        public void ReadDeviceData(IDevice device, string model)
        {
            SortedList<DeviceDataType, string> data = dataReader.ReadData(device);
            device.ResetData();
            device.AddData(data);
            if (string.IsNullOrEmpty(model))
                model = device.GetData(DeviceDataType.Model);
            device.UpdateModel(model, device.GetData(DeviceDataType.Carrier), LoadModelDetails(model));
        }

        private SortedList<string, string> LoadModelDetails(string model)
        {
            try
            {
                return ZendaZa.Moto.Serialize.Load<SortedList<string, string>>("ModelInfo." + model) ?? new SortedList<string, string>();
            }
            catch (Exception e)
            {
                ZendaZa.Moto.Log.Debug(TAG, "No model details for " + model + ": " + e.Message);
                return new SortedList<string, string>();
            }
        }

        public void ResetDeviceData()
        {
            foreach (IDevice device in Devices.Values)
                device.ResetData();
        }

        /// <summary>Puts the phone on the port and keeps its hub position on that port from now on.</summary>
        public void AssignPortNumber(IDevice device, int portNumber)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PortKey))
            {
                key.SetValue(device.UsbPath, portNumber);
            }
            lock (devicesLock)
            {
                SortedList<int, IDevice> list = ignoredDevices.ContainsValue(device) ? ignoredDevices : devices;
                int index = list.IndexOfValue(device);
                if (index >= 0)
                    list.RemoveAt(index);
                ((Device)device).PortNumber = portNumber;
                list[portNumber] = device;
            }
        }

        public void RemoveDevice(IDevice device)
        {
            lock (devicesLock)
            {
                foreach (SortedList<int, IDevice> list in new[] { devices, ignoredDevices })
                {
                    int index = list.IndexOfValue(device);
                    if (index >= 0)
                        list.RemoveAt(index);
                }
                if (device.Locked && !goneDevices.Contains(device))
                    goneDevices.Add(device);
            }
            device.Disconnected = true;
        }

        /// <summary>
        /// A phone in fastboot on the port: one adb sees but cannot use moves there, else an entry that
        /// no adb link reaches.
        /// </summary>
        public void AddFastbootDevice(int portNumber)
        {
            lock (devicesLock)
            {
                IDevice device = ignoredDevices.Values.FirstOrDefault();
                if (device != null)
                {
                    ignoredDevices.RemoveAt(ignoredDevices.IndexOfValue(device));
                    ((Device)device).PortNumber = portNumber;
                }
                else
                {
                    device = new Device(null, string.Empty, portNumber, Device.FastbootInterfaceName);
                }
                devices[portNumber] = device;
            }
        }

        /// <summary>An entry with no phone behind it, for use cases run without a phone.</summary>
        public void AddFakeDevice(int portNumber)
        {
            lock (devicesLock)
                devices[portNumber] = new Device(null, string.Empty, portNumber, Device.FakeInterfaceName);
        }

        /// <summary>The port PortUtil assigned to the hub position, else 0.</summary>
        private static int AssignedPort(string usbPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PortKey, false))
                {
                    object port = key == null ? null : key.GetValue(usbPath);
                    return port is int ? (int)port : 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static int FreePort(SortedList<int, IDevice> list, int wanted)
        {
            if (wanted > 0 && !list.ContainsKey(wanted))
                return wanted;
            int port = 1;
            while (list.ContainsKey(port))
                port++;
            return port;
        }

        public void Dispose()
        {
            lock (devicesLock)
            {
                if (timer != null)
                    timer.Dispose();
                timer = null;
            }
        }
    }
}
