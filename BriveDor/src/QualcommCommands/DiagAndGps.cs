using System;
using System.IO;
using System.Threading;
using PnPDeviceManagement;
using testcommandsharp;

namespace QualcommCommands
{
    /// <summary>
    /// A diag packet given as hex, sent as it is; the phone's whole answer is kept as hex.
    /// </summary>
    public class QualcommRawCommand : QualcommCommand
    {
        public string ResponseData { get; private set; }

        /// <summary>To the phone of the last command. The link's own timeouts apply.</summary>
        public int Execute(string data, int timeoutForCommand, int timeout)
        {
            return Execute(data, lastPortNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM, timeoutForCommand, timeout);
        }

        /// <summary>Returns 0 once the phone answered; a phone that does not answer throws.</summary>
        public int Execute(string data, int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutForCommand, int timeout)
        {
            lastPortNumber = portNumber;
            byte[] packet = new byte[data.Length / 2];
            for (int i = 0; i < packet.Length; i++)
                packet[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
            ResponseData = BitConverter.ToString(Send(portNumber, packet)).Replace("-", string.Empty);
            return 0;
        }
    }

    /// <summary>Starts a sync of the phone's file system to flash; the phone answers a token for it.</summary>
    public class EfsSyncNoWait : QualcommCommand
    {
        public uint SyncToken { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            SyncToken = r.ReadUInt32();
        }
    }

    /// <summary>Whether the file system sync of a token is done.</summary>
    public class EfsSyncGetStatus : QualcommCommand
    {
        public uint SyncToken { get; set; }
        public bool SyncDone { get; private set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(SyncToken);
        }

        protected override void ReadResponse(BinaryReader r)
        {
            SyncDone = r.ReadByte() != 0;
        }

        /// <summary>Asks every pollIntervalMs until the sync is done; throws after timeoutMs.</summary>
        public void PollForSyncStatus(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutForCommand, int pollIntervalMs, int timeoutMs)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                Execute(portNumber, interfaceType);
                if (SyncDone)
                    return;
                if (watch.ElapsedMilliseconds >= timeoutMs)
                    throw new TestCommandException(string.Format("EFS sync {0} not done within {1} ms", SyncToken, timeoutMs), ResponseCode.TestCommandError);
                Thread.Sleep(pollIntervalMs);
            }
        }
    }

    /// <summary>A diagnostic log packet of a log code, kept as its bytes.</summary>
    public class DiagnosticLog : QualcommLog
    {
        private byte[] packet = new byte[0];

        public uint LogCode { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(LogCode);
        }

        protected override void ReadResponse(BinaryReader r)
        {
            packet = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
        }

        /// <summary>The little-endian number of length bytes at offset of the packet.</summary>
        public long ToInt64(int offset, int length)
        {
            long value = 0;
            for (int i = length - 1; i >= 0; i--)
                value = (value << 8) | packet[offset + i];
            return value;
        }
    }

    /// <summary>Enters or leaves the GPS receiver's RF verification mode.</summary>
    public class CGpsSaRfVerifModeSwitch : QualcommCommand
    {
        public enum flags : byte { ModeExit = 0, ModeEnter = 1 }

        public flags flag { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)flag);
        }
    }

    /// <summary>Starts a GPS IQ test: sample count (in 1k) and integrations.</summary>
    public class CGpsStartIqTestGen8 : QualcommCommand
    {
        public ushort SampleCnt1k { get; set; }
        public byte Integrations { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(SampleCnt1k);
            w.Write(Integrations);
        }
    }

    /// <summary>The GPS carrier-to-noise log: C/N0 (0.1 dB-Hz) and frequency offset (mHz).</summary>
    public class GpsCarrierToNoiseLog : QualcommLog
    {
        public int CarrierToNoise { get; private set; }
        public int FrequencyOffset { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            CarrierToNoise = r.ReadInt32();
            FrequencyOffset = r.ReadInt32();
        }
    }
}
