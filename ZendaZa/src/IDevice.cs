/*
 * Declares one tracked device with its port, USB, identity, network and connection details. It
 * holds a typed data store that can be added to, read and reset. State, lock and status can be
 * updated, the model can be changed with carrier and model-file details, and the device hands out
 * test-command and comm objects for talking to it.
 */
using System;
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IDevice
    {
        int DeviceIndex { get; }
        int PortNumber { get; }
        string UsbPath { get; }
        string DbccName { get; }
        string HwPortId { get; }
        string PnpSerialNumber { get; }
        string DeviceManagerName { get; }
        TimeSpan ConnectedTime();
        string ConnectionInfo { get; }
        string IpAddress { get; }
        bool Enumerated { get; set; }
        string Model { get; }
        SortedList<string, string> ModelDetails { get; }
        string SerialNumber { get; set; }
        string State { get; }
        bool Locked { get; }
        bool Disconnected { get; set; }
        string Status { get; }
        string LatestFlashId { get; set; }
        string LatestFlexId { get; set; }

        ITestCommand TestCommand();
        ITestCommand TestCommand(InterfaceType interfaceType);
        IComm Comm();
        SortedList<DeviceDataType, string> Data { get; }
        void AddData(SortedList<DeviceDataType, string> newData);
        void AddData(DeviceDataType type, string value);
        string GetData(DeviceDataType type);
        /// <summary>
        /// Returns an IDevice, so a caller can chain further calls onto the result of the reset.
        /// </summary>
        IDevice ResetData();
        void UpdateState(string state, bool locked);
        void UpdateStatus(string message, double percentageComplete);
        void UpdateStatus(string status);
        void UpdateModel(string model, string carrier, SortedList<string, string> modelFile);
        string GetLogSerialNumber();
        /// <summary>
        /// count is passed by reference, so the implementation can change the caller's variable.
        /// </summary>
        void ClearFactoryMode(ref int count);
    }
}
