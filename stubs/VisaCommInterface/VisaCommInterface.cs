// Stand-in for VisaCommInterface, the static VISA wrapper the instrument drivers talk through:
// one session for the process, opened on the resource a driver names and replaced by the next
// OpenSession. Messages go over TCP to the endpoint ResourceMap finds; a message is ended by \n.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace VisaCommInterface
{
    public static class VisaCommInterface
    {
        const int DefaultTimeout = 5000;
        const int DefaultBufferSize = 65536;

        static readonly object sessionLock = new object();
        static TcpClient session;

        public static void OpenSession(string resource)
        {
            lock (sessionLock)
            {
                CloseSession();
                session = ResourceMap.Connect(resource, DefaultTimeout);
            }
        }

        public static void Write(string data)
        {
            Write(data, DefaultTimeout);
        }

        public static void Write(string data, int timeout)
        {
            lock (sessionLock)
            {
                NetworkStream stream = Stream();
                stream.WriteTimeout = timeout;
                if (!data.EndsWith("\n"))
                    data += "\n";
                byte[] bytes = Encoding.ASCII.GetBytes(data);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public static string Query(string data)
        {
            return Query(data, DefaultTimeout, DefaultBufferSize);
        }

        public static string Query(string data, int timeout)
        {
            return Query(data, timeout, DefaultBufferSize);
        }

        public static string Query(string data, int timeout, int readBufferSize)
        {
            lock (sessionLock)
            {
                Write(data, timeout);
                return ResourceMap.ReadMessage(Stream(), timeout, readBufferSize);
            }
        }

        /// <summary>Device clear: drops what the instrument has sent and nobody has read.</summary>
        public static void Clear()
        {
            lock (sessionLock)
            {
                NetworkStream stream = Stream();
                byte[] buffer = new byte[4096];
                while (stream.DataAvailable)
                    stream.Read(buffer, 0, buffer.Length);
            }
        }

        public static void CloseSession()
        {
            lock (sessionLock)
            {
                if (session != null)
                    session.Close();
                session = null;
            }
        }

        static NetworkStream Stream()
        {
            if (session == null)
                throw new InvalidOperationException("VI_ERROR_INV_OBJECT: no VISA session is open");
            return session.GetStream();
        }
    }
}
