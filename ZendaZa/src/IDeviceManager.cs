/*
 * Declares a disposable owner of device lists. It exposes Listen, tracked and ignored devices
 * keyed by integer, and a data reader. Other calls read or reset device data, assign port numbers,
 * remove devices, and add fastboot or fake entries by port number.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IDeviceManager: System.IDisposable
    {
        void Listen();
        SortedList<int, IDevice> Devices
        {
            get;
        }
        SortedList<int, IDevice> IgnoredDevices
        {
            get;
        }

        IDeviceDataReader DataReader
        {
            get;
        }
        void ReadDeviceData(IDevice device);
        void ReadDeviceData(IDevice device, string model);
        void ResetDeviceData();
        void AssignPortNumber(IDevice device, int portNumber);
        void RemoveDevice(IDevice device);
        void AddFastbootDevice(int portNumber);
        void AddFakeDevice(int portNumber);
    }
}
