// Stand-in for NationalInstruments.NI4882.Device, a GPIB instrument: the constructor opens
// GPIB<board>::<primary address>::INSTR on this machine (visa.map), Write sends one message ended
// by \n and ReadString reads one reply.
using System;
using System.Net.Sockets;
using System.Text;
using VisaCommInterface;

namespace NationalInstruments.NI4882
{
    public class Device : IDisposable
    {
        const int Timeout = 5000;
        TcpClient connection;

        public Device(int boardNumber, byte primaryAddress, byte secondaryAddress)
        {
            connection = ResourceMap.Connect("GPIB" + boardNumber + "::" + primaryAddress + "::INSTR", Timeout);
        }

        public void Write(string data)
        {
            if (!data.EndsWith("\n"))
                data += "\n";
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            connection.GetStream().Write(bytes, 0, bytes.Length);
        }

        public string ReadString()
        {
            return ResourceMap.ReadMessage(connection.GetStream(), Timeout, 65536);
        }

        public void Dispose()
        {
            connection.Close();
        }
    }
}
