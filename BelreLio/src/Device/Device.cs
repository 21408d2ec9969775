using System;
using System.Collections.Generic;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// One phone on a port of the station: its adb serial and hub position, the data read from it,
    /// its model and model details, and the state and status the window shows.
    /// </summary>
    public class Device : IDevice
    {
        private string TAG => GetType().FullName;

        public const string AdbInterfaceName = "Pritatro ADB Interface";
        public const string FastbootInterfaceName = "Pritatro Fastboot Interface";
        public const string FakeInterfaceName = "No Device";

        private readonly DateTime connectedAt = DateTime.Now;
        private readonly object dataLock = new object();

        /// <summary>
        /// A phone seen by adb (serial), plugged into the hub position usbPath, on portNumber.
        /// A null serial is a phone not seen by adb (fastboot, or no phone at all).
        /// </summary>
        public Device(string serial, string usbPath, int portNumber, string deviceManagerName)
        {
            PnpSerialNumber = serial ?? string.Empty;
            UsbPath = usbPath ?? string.Empty;
            PortNumber = portNumber;
            DeviceManagerName = deviceManagerName;
            Data = new SortedList<DeviceDataType, string>();
            ModelDetails = new SortedList<string, string>();
            Model = string.Empty;
            State = string.Empty;
            Status = string.Empty;
            LatestFlashId = string.Empty;
            LatestFlexId = string.Empty;
            IpAddress = string.Empty;
        }

        public int DeviceIndex => PortNumber;
        public int PortNumber { get; internal set; }
        public string UsbPath { get; private set; }
        public string DbccName => "adb:" + PnpSerialNumber;
        public string HwPortId => UsbPath;
        public string PnpSerialNumber { get; private set; }
        public string DeviceManagerName { get; private set; }

        public TimeSpan ConnectedTime()
        {
            return DateTime.Now.Subtract(connectedAt);
        }

        /// <summary>How the station reaches the phone; UNKNOWN when it does not.</summary>
        public string ConnectionInfo => DeviceManagerName == AdbInterfaceName ? "ADB " + PnpSerialNumber + " (usb " + UsbPath + ")" : "UNKNOWN";

        public string IpAddress { get; internal set; }
        public bool Enumerated { get; set; }
        public string Model { get; private set; }
        public SortedList<string, string> ModelDetails { get; private set; }

        public string SerialNumber
        {
            get { return GetData(DeviceDataType.SerialNumber); }
            set { AddData(DeviceDataType.SerialNumber, value); }
        }

        public string State { get; private set; }
        public bool Locked { get; private set; }
        public bool Disconnected { get; set; }
        public string Status { get; private set; }
        public double PercentageComplete { get; private set; }
        public string LatestFlashId { get; set; }
        public string LatestFlexId { get; set; }

        public ITestCommand TestCommand()
        {
            return new TestCommand(Comm());
        }

        /// <summary>Network is the one interface type; its commands go over the same link.</summary>
        public ITestCommand TestCommand(InterfaceType interfaceType)
        {
            return TestCommand();
        }

        public IComm Comm()
        {
            if (DeviceManagerName != AdbInterfaceName)
                throw new NotSupportedException("No test command link to the device on port " + PortNumber);
            return new Comm(PnpSerialNumber);
        }

        public SortedList<DeviceDataType, string> Data { get; private set; }

        public void AddData(SortedList<DeviceDataType, string> newData)
        {
            lock (dataLock)
            {
                foreach (KeyValuePair<DeviceDataType, string> item in newData)
                    Data[item.Key] = item.Value;
            }
        }

        public void AddData(DeviceDataType type, string value)
        {
            lock (dataLock)
            {
                Data[type] = value;
            }
        }

        /// <summary>Empty for data not read.</summary>
        public string GetData(DeviceDataType type)
        {
            string value;
            lock (dataLock)
            {
                return Data.TryGetValue(type, out value) && value != null ? value : string.Empty;
            }
        }

        public IDevice ResetData()
        {
            lock (dataLock)
            {
                Data.Clear();
            }
            Model = string.Empty;
            ModelDetails = new SortedList<string, string>();
            return this;
        }

        public void UpdateState(string state, bool locked)
        {
            State = state;
            Locked = locked;
        }

        public void UpdateStatus(string message, double percentageComplete)
        {
            Status = message;
            PercentageComplete = percentageComplete;
        }

        public void UpdateStatus(string status)
        {
            Status = status;
        }

        public void UpdateModel(string model, string carrier, SortedList<string, string> modelFile)
        {
            Model = model ?? string.Empty;
            if (!string.IsNullOrEmpty(carrier))
                AddData(DeviceDataType.Carrier, carrier);
            ModelDetails = modelFile ?? new SortedList<string, string>();
        }

        /// <summary>The serial number logs name the phone by: its serial number, else its IMEI, else its adb serial.</summary>
        public string GetLogSerialNumber()
        {
            foreach (string serial in new[] { SerialNumber, GetData(DeviceDataType.Imei), PnpSerialNumber })
            {
                if (serial.Trim() != string.Empty)
                    return serial;
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Clears the factory boot mode (utag 0009) that testing leaves set, so the phone next boots
        /// normally; count is the number of attempts made.
        /// </summary>
        public void ClearFactoryMode(ref int count)
        {
            if (DeviceManagerName != AdbInterfaceName || Disconnected)
                return;
            count++;
            try
            {
                using (IComm comm = Comm())
                {
                    new TestCommand(comm).Utag("0100090000");
                }
            }
            catch (Exception e)
            {
                ZendaZa.Moto.Log.Warning(TAG, string.Format("Could not clear factory mode of {0} (attempt {1}): {2}", SerialNumber, count, e.Message));
            }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat("Port {0}: {1} {2}\r\n", PortNumber, SerialNumber, Model);
            text.AppendFormat("Connection: {0}\r\n", ConnectionInfo);
            lock (dataLock)
            {
                foreach (KeyValuePair<DeviceDataType, string> item in Data)
                    text.AppendFormat("{0}: {1}\r\n", item.Key, item.Value);
            }
            return text.ToString();
        }
    }
}
