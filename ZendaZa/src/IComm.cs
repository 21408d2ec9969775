/*
 * Declares a disposable link to a device. It can find a device, connect to a default target or to
 * a given IP address, and send commands with or without data. Replies come back either as raw
 * strings or as sorted key-value lists, and Disconnect ends the session.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IComm: System.IDisposable
    {
        string FindDevice();
        void Connect();
        void Connect(string ipAddress);
        bool IsConnected();
        void SendCommand(string command);
        void SendCommand(string command, string data);
        string SendReceiveCommandString(string command);
        string SendReceiveCommandString(string command, string data);
        SortedList<string, string> SendReceiveCommand(string command);
        SortedList<string, string> SendReceiveCommand(string command, string data);
        string SendTestCommand(string opcode, string data);
        void Disconnect();
    }
}
