using System.IO;
using System.Text;
using testcommandsharp;

namespace QualcommCommands
{
    /// <summary>Resets the phone's Bluetooth controller (ends a test mode).</summary>
    public class BluetoothHCIReset : QualcommCommand { }

    /// <summary>Sets how many packets a receive burst takes (0: until stopped).</summary>
    public class BluetoothRxBurstConfig : QualcommCommand
    {
        public ushort NumberOfPackets { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(NumberOfPackets);
        }
    }

    /// <summary>Starts receiving bursts of a packet type from a device address on the hop channels.</summary>
    public class BluetoothRxBurst : QualcommCommand
    {
        public enum BluetoothPacketType : byte { PRBS9 = 0, Pattern1010 = 1, AllZeros = 2, AllOnes = 3 }

        public enum HopingFunctionalityType : byte { OFF = 0, ON = 1 }

        public byte[] HopChannels { get; private set; } = new byte[5];
        public BluetoothPacketType PacketType { get; set; }
        public OnOff DataWhitening { get; set; }
        public byte TransmitTxPower { get; set; }
        public byte ReceiverGain { get; set; }
        public string TargetDeviceAddress { get; set; } = string.Empty;
        public HopingFunctionalityType HopingFunctionality { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(HopChannels);
            w.Write((byte)PacketType);
            w.Write((byte)DataWhitening);
            w.Write(TransmitTxPower);
            w.Write(ReceiverGain);
            w.Write((byte)HopingFunctionality);
            w.Write(Encoding.ASCII.GetBytes(TargetDeviceAddress));
        }

        public override object Clone()
        {
            BluetoothRxBurst copy = (BluetoothRxBurst)base.Clone();
            copy.HopChannels = (byte[])HopChannels.Clone();
            return copy;
        }
    }

    /// <summary>The phone's receive statistics since the burst started.</summary>
    public class BluetoothTestStats : QualcommCommand
    {
        public class Statistics
        {
            public uint TotalBitsReceived;
            public uint TotalBitErrors;
            public double AverageRssi;
        }

        public Statistics BluetoothTestStatistics { get; private set; } = new Statistics();

        protected override void ReadResponse(BinaryReader r)
        {
            BluetoothTestStatistics = new Statistics { TotalBitsReceived = r.ReadUInt32(), TotalBitErrors = r.ReadUInt32(), AverageRssi = r.ReadInt16() / 10.0 };
        }
    }
}
