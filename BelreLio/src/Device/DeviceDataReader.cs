using System;
using System.Collections.Generic;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Reads a phone's data: its properties through adb (one getprop), its IMEIs through its test
    /// command link.
    /// </summary>
    public class DeviceDataReader : IDeviceDataReader
    {
        private string TAG => GetType().FullName;

        /// <summary>The property each data type is read from.</summary>
        public static readonly SortedList<DeviceDataType, string> Properties = new SortedList<DeviceDataType, string>
        {
            { DeviceDataType.SerialNumber, "ro.serialno" },
            { DeviceDataType.TrackId, "ro.serialno" },
            { DeviceDataType.Model, "ro.product.model" },
            { DeviceDataType.Carrier, "ro.carrier" },
            { DeviceDataType.RoCarrier, "ro.carrier" },
            { DeviceDataType.Fingerprint, "ro.build.fingerprint" },
            { DeviceDataType.SwBuildDisplayId, "ro.build.display.id" },
            { DeviceDataType.BootLoader, "ro.bootloader" },
            { DeviceDataType.HwRev, "ro.boot.hwrev" },
            { DeviceDataType.SKU, "ro.boot.hardware.sku" },
        };

        public SortedList<DeviceDataType, string> ReadData(IDevice device)
        {
            List<DeviceDataType> types = new List<DeviceDataType>(Properties.Keys);
            types.Add(DeviceDataType.Imei);
            types.Add(DeviceDataType.Imei2);
            return ReadData(types, device);
        }

        /// <summary>The types that the phone answers; a type it has no value for is left out.</summary>
        public SortedList<DeviceDataType, string> ReadData(List<DeviceDataType> types, IDevice device)
        {
            SortedList<DeviceDataType, string> data = new SortedList<DeviceDataType, string>();
            SortedList<string, string> properties = GetProperties(device);
            foreach (DeviceDataType type in types)
            {
                string name, value;
                if (Properties.TryGetValue(type, out name) && properties.TryGetValue(name, out value) && value != string.Empty)
                    data[type] = value;
            }
            if (types.Contains(DeviceDataType.Imei) || types.Contains(DeviceDataType.Imei2))
            {
                IComm comm = device.Comm();
                try
                {
                    ITestCommand tcmd = new TestCommand(comm);
                    if (types.Contains(DeviceDataType.Imei))
                        AddAscii(data, DeviceDataType.Imei, tcmd.Imei(string.Empty));
                    if (types.Contains(DeviceDataType.Imei2))
                        AddAscii(data, DeviceDataType.Imei2, tcmd.Imei2(string.Empty));
                }
                catch (Exception e)
                {
                    ZendaZa.Moto.Log.Warning(TAG, "Could not read the IMEI of " + device.PnpSerialNumber + ": " + e.Message);
                }
                finally
                {
                    comm.Dispose();
                }
            }
            return data;
        }

        public string ReadData(DeviceDataType type, IDevice device)
        {
            string value;
            return ReadData(new List<DeviceDataType> { type }, device).TryGetValue(type, out value) ? value : string.Empty;
        }

        /// <summary>All properties of the phone, from getprop's "[name]: [value]" lines.</summary>
        public static SortedList<string, string> GetProperties(IDevice device)
        {
            SortedList<string, string> properties = new SortedList<string, string>();
            string output = Adb.Run(device.PnpSerialNumber, "shell getprop", Adb.DefaultTimeout);
            foreach (string line in output.Split('\n'))
            {
                int split = line.IndexOf("]: [");
                if (line.StartsWith("[") && split > 0)
                    properties[line.Substring(1, split - 1)] = line.Substring(split + 4).TrimEnd('\r', ']');
            }
            return properties;
        }

        private static void AddAscii(SortedList<DeviceDataType, string> data, DeviceDataType type, string hex)
        {
            string value = Encoding.ASCII.GetString(Comm.Bytes(hex)).Trim('\0', ' ');
            if (value != string.Empty)
                data[type] = value;
        }
    }
}
