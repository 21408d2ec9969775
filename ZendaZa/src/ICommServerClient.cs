/*
 * Declares a disposable client for a command server. Its host and optional port are set with
 * SetEndPoint and read back through Host and Port, and each command's reply comes back as a sorted
 * key-value list.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface ICommServerClient: System.IDisposable
    {
        void SetEndPoint(string host, int port);
        void SetEndPoint(string host);

        void Connect();

        string Host { get; }
        int Port { get; }
        bool IsConnected();
        SortedList<string, string> SendCommand(string command);
        SortedList<string, string> SendCommand(string command, string data);
    }
}
