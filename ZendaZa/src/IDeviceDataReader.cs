/*
 * Declares reads of typed device data for one device, either with no type list, with a chosen list
 * of types into a keyed result, or for a single type as a string.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IDeviceDataReader
    {
        SortedList<DeviceDataType, string> ReadData(IDevice device);
        SortedList<DeviceDataType, string> ReadData(List<DeviceDataType> types, IDevice device);
        string ReadData(DeviceDataType type, IDevice device);
    }
}
