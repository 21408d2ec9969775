using System.IO;
using System.Text;
using Pritatro.NexTestEquipment.TestSet;

namespace QualcommCommands
{
    /// <summary>Starts the phone's LTE physical layer 1 tasks.</summary>
    public class LteNonSignalingStart : QualcommCommand { }

    /// <summary>Stops the phone's LTE physical layer 1 tasks.</summary>
    public class LteNonSignalingStop : QualcommCommand { }

    /// <summary>Acquires the cell downlink on a band and EARFCN.</summary>
    public class LteNonSignalingAcquireDownlink : QualcommCommand
    {
        public RfBand Band { get; set; }
        public uint DownlinkEARFCN { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((ushort)Band);
            w.Write(DownlinkEARFCN);
        }
    }

    /// <summary>Sets up the downlink and uplink data paths with the cell.</summary>
    public class LteNonSignalingEstablishDataPath : QualcommCommand
    {
        public ushort C_RNTI { get; set; }
        public byte DownlinkLogicalChannelId { get; set; }
        public byte UplinkLogicalChannelId { get; set; }
        public byte AdditionalSpectrumEmission { get; set; }
        public sbyte P_MAX { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(C_RNTI);
            w.Write(DownlinkLogicalChannelId);
            w.Write(UplinkLogicalChannelId);
            w.Write(AdditionalSpectrumEmission);
            w.Write(P_MAX);
        }
    }

    /// <summary>Asks the phone whether it is connected to the cell.</summary>
    public class LteNonSignalingIsConnected : QualcommCommand
    {
        public enum ConnectionStateType : byte
        {
            NotConnected = 0,
            DownlinkAcquired = 1,
            DataConnectedToCell = 2,
        }

        public ConnectionStateType ConnectionState { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            ConnectionState = (ConnectionStateType)r.ReadByte();
        }
    }

    /// <summary>Sets the uplink power: open loop at a level, or the cell's normal power control.</summary>
    public class LteNonSignalingConfigureUplinkPower : QualcommCommand
    {
        public enum PowerControlModeType : byte
        {
            normalMode = 0,
            openLoopMode = 1,
        }

        public PowerControlModeType PowerControlMode { get; set; }
        public double PowerLevel { get; set; }
        public byte TxChain { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PowerControlMode);
            w.Write((short)System.Math.Round(PowerLevel * 10));
            w.Write(TxChain);
        }
    }

    /// <summary>Sets the uplink waveform: modulation and resource blocks.</summary>
    public class LteNonSignalingConfigureUplinkWaveform : QualcommCommand
    {
        public byte GrantOverride { get; set; }
        public LteModulation ModulationType { get; set; }
        public byte NumberOfActiveResourceBlocks { get; set; }
        public byte StartResourceBlockIndex { get; set; }
        public byte TxChain { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(GrantOverride);
            w.Write((byte)ModulationType);
            w.Write(NumberOfActiveResourceBlocks);
            w.Write(StartResourceBlockIndex);
            w.Write(TxChain);
        }
    }

    /// <summary>Starts the downlink block error count from zero.</summary>
    public class LteNonSignalingResetDownlinkBlerReport : QualcommCommand { }

    /// <summary>The downlink block error count of the primary carrier since the last reset.</summary>
    public class LteNonSignalingGetDownlinkBlerReport : QualcommCommand
    {
        public uint TotalBlockErrors { get; private set; }
        public uint TotalBlocksReceived { get; private set; }
        public double Throughput { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            TotalBlockErrors = r.ReadUInt32();
            TotalBlocksReceived = r.ReadUInt32();
            Throughput = r.ReadUInt32();
        }

        public override string ToString()
        {
            return string.Format("TotalBlockErrors = {0} | TotalBlocksReceived = {1} | Throughput = {2} bps", TotalBlockErrors, TotalBlocksReceived, Throughput);
        }
    }

    /// <summary>The downlink block error counts of every carrier (primary and secondary).</summary>
    public class LteNonSignalingGetAllDownlinksBlerReport : QualcommCommand
    {
        private const int Carriers = 2;

        public int MaximumNumberOfCarriers
        {
            get { return Carriers; }
        }

        public byte NumberOfCarriers { get; private set; }
        public uint[] CarrierId { get; private set; } = new uint[Carriers];
        public uint[] TotalBlockErrors { get; private set; } = new uint[Carriers];
        public uint[] TotalBlocksReceived { get; private set; } = new uint[Carriers];
        public double[] Throughput { get; private set; } = new double[Carriers];

        protected override void ReadResponse(BinaryReader r)
        {
            NumberOfCarriers = r.ReadByte();
            for (int i = 0; i < Carriers; i++)
            {
                CarrierId[i] = r.ReadUInt32();
                TotalBlockErrors[i] = r.ReadUInt32();
                TotalBlocksReceived[i] = r.ReadUInt32();
                Throughput[i] = r.ReadUInt32();
            }
        }

        public override object Clone()
        {
            LteNonSignalingGetAllDownlinksBlerReport copy = (LteNonSignalingGetAllDownlinksBlerReport)base.Clone();
            copy.CarrierId = (uint[])CarrierId.Clone();
            copy.TotalBlockErrors = (uint[])TotalBlockErrors.Clone();
            copy.TotalBlocksReceived = (uint[])TotalBlocksReceived.Clone();
            copy.Throughput = (double[])Throughput.Clone();
            return copy;
        }

        public string ToString(int carrierIndex)
        {
            return string.Format("Carrier {0} (ID {1}): TotalBlockErrors = {2} | TotalBlocksReceived = {3} | Throughput = {4} bps",
                carrierIndex, CarrierId[carrierIndex], TotalBlockErrors[carrierIndex], TotalBlocksReceived[carrierIndex], Throughput[carrierIndex]);
        }
    }

    /// <summary>The downlink level (RSSI, dBm) the phone measures on a receive chain.</summary>
    public class LteNonSignalingGetDownlinkLevel : QualcommCommand
    {
        public byte RxChain { get; set; }
        public double RxLevel { get; private set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(RxChain);
        }

        protected override void ReadResponse(BinaryReader r)
        {
            RxLevel = r.ReadInt16() / 10.0;
        }
    }

    /// <summary>Moves the connection to another band and downlink channel.</summary>
    public class LteNonSignalingHandoff : QualcommCommand
    {
        public RfBand Band { get; set; }
        public uint Channel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((ushort)Band);
            w.Write(Channel);
        }
    }

    /// <summary>Adds a secondary carrier (carrier aggregation).</summary>
    public class LteNonSignalingEnableSecondaryCell : QualcommCommand
    {
        public RfBand Band { get; set; }
        public uint DownlinkEARFCN { get; set; }
        public ushort LteCellId { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((ushort)Band);
            w.Write(DownlinkEARFCN);
            w.Write(LteCellId);
        }
    }

    /// <summary>Drops the secondary carrier.</summary>
    public class LteNonSignalingDisableSecondaryCell : QualcommCommand { }
}
