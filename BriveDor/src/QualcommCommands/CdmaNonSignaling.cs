using System.Collections.Generic;
using System.IO;
using Pritatro.NexTestEquipment.TestSet;

namespace QualcommCommands
{
    /// <summary>States of the phone's CDMA2000 searcher.</summary>
    public enum FTM_CDMA2000_SearcherStates_Enum : byte
    {
        INACTIVE_STATE = 0,
        PILOT_ACQUISITION_STATE = 1,
        RECEPTION_OF_SYNC_STATE = 2,
        TRAFFIC_STATE = 3,
    }

    /// <summary>How the reverse link power is set.</summary>
    public enum FTM_CDMA2000_NS_Set_Rev_Power_Type_Enum : byte
    {
        CLOSED_LOOP = 0,
        OPEN_LOOP = 1,
    }

    /// <summary>Reverse fundamental channel rates.</summary>
    public enum FTM_CDMA2000_NS_REV_FCH_Rates_Enum : byte
    {
        RATE_SET_1_FULL = 0,
        RATE_SET_1_HALF = 1,
        RATE_SET_1_QUARTER = 2,
        RATE_SET_1_EIGHTH = 3,
    }

    /// <summary>Acquires the forward pilot on a band and channel.</summary>
    public class AcquireCdmaForwardPilot : QualcommCommand
    {
        public RfBand Band { get; set; }
        public ushort Channel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((ushort)Band);
            w.Write(Channel);
        }
    }

    /// <summary>Acquires the sync channel.</summary>
    public class AcquireCdmaSyncChannel : QualcommCommand { }

    /// <summary>Assigns the forward fundamental channel.</summary>
    public class AssignCdmaForwardFCH : QualcommCommand
    {
        public CdmaRadioConfiguration RadioConfig { get; set; }
        public byte BypassLC { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RadioConfig);
            w.Write(BypassLC);
        }
    }

    /// <summary>Assigns the reverse fundamental channel.</summary>
    public class AssignCdmaReverseFCH : QualcommCommand
    {
        public enum ReversePowerControlState : byte { Disabled = 0, Enabled = 1 }

        public CdmaRadioConfiguration RadioConfig { get; set; }
        public ReversePowerControlState ReversePowerControl { get; set; }
        public FTM_CDMA2000_NS_REV_FCH_Rates_Enum Rate { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RadioConfig);
            w.Write((byte)ReversePowerControl);
            w.Write((byte)Rate);
        }
    }

    /// <summary>Loops the forward fundamental channel back on the reverse one.</summary>
    public class EnableCdmaFchLoopback : QualcommCommand { }

    /// <summary>Drops every traffic channel.</summary>
    public class DeassignAllCdmaTrafficChannels : QualcommCommand { }

    /// <summary>Moves the call to another band and channel.</summary>
    public class CdmaHardHandoff : QualcommCommand
    {
        public enum ReversePowerControlState : byte { Disabled = 0, Enabled = 1 }

        public RfBand Band { get; set; }
        public ushort Channel { get; set; }
        public ReversePowerControlState ReversePowerControl { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((ushort)Band);
            w.Write(Channel);
            w.Write((byte)ReversePowerControl);
        }
    }

    /// <summary>Sets the reverse link power: closed loop, or open loop at a level in dBm.</summary>
    public class SetReverseLinkPower : QualcommCommand
    {
        public FTM_CDMA2000_NS_Set_Rev_Power_Type_Enum PowerType { get; set; }
        public double PowerLevel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PowerType);
            w.Write((short)System.Math.Round(PowerLevel * 10));
        }
    }

    /// <summary>Starts the fundamental channel frame and symbol counts from zero.</summary>
    public class ResetCdmaFchStats : QualcommCommand { }

    /// <summary>The fundamental channel frame and symbol counts since the reset.</summary>
    public class GetCdmaFchStats : QualcommCommand
    {
        public uint TotalFrames { get; private set; }
        public uint TotalFrameErrors { get; private set; }
        public uint TotalSymbols { get; private set; }
        public uint TotalSymbolErrors { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            TotalFrames = r.ReadUInt32();
            TotalFrameErrors = r.ReadUInt32();
            TotalSymbols = r.ReadUInt32();
            TotalSymbolErrors = r.ReadUInt32();
        }
    }

    /// <summary>The downlink level (dBm) the phone measures on a CDMA receive chain.</summary>
    public class CdmaGetRxLevel : QualcommCommand
    {
        public enum RxChainType : byte { RxChain0 = 0, RxChain1 = 1 }

        public RxChainType RxChain { get; set; }
        public double RxLevel { get; private set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RxChain);
        }

        protected override void ReadResponse(BinaryReader r)
        {
            RxLevel = r.ReadInt16() / 10.0;
        }
    }

    /// <summary>Chooses the receive chain of the 1x searcher.</summary>
    public class SRCH1X_RX_CHAIN_SELECT : QualcommCommand
    {
        public enum RxChainType : byte { RxChain0 = 0, RxChain1 = 1, Default = 2 }

        public RxChainType RxChain { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RxChain);
        }
    }

    /// <summary>Sets the secondary receive chain of a technology.</summary>
    public class SetSecondaryChain : CommonModemApiCommand
    {
        public byte Mode { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            base.WriteRequest(w);
            w.Write(Mode);
        }
    }

    /// <summary>The CDMA searcher's status log: its state and the band and channel of each receive chain.</summary>
    public class CdmaSearcherTngStatusLog : QualcommLog
    {
        public FTM_CDMA2000_SearcherStates_Enum SearcherState { get; private set; }
        public RfBand Rx0Band { get; private set; }
        public ushort Rx0Channel { get; private set; }
        public RfBand Rx1Band { get; private set; }
        public ushort Rx1Channel { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            SearcherState = (FTM_CDMA2000_SearcherStates_Enum)r.ReadByte();
            Rx0Band = (RfBand)r.ReadUInt16();
            Rx0Channel = r.ReadUInt16();
            Rx1Band = (RfBand)r.ReadUInt16();
            Rx1Channel = r.ReadUInt16();
        }

        public override string ToString()
        {
            return string.Format("SearcherState = {0} | Rx0 = {1} ch {2} | Rx1 = {3} ch {4}", SearcherState, Rx0Band, Rx0Channel, Rx1Band, Rx1Channel);
        }
    }

    /// <summary>The rate determination log: symbol errors and symbols of each frame logged.</summary>
    public class RateDeterminationAlgFrameInfoLog : QualcommLog
    {
        private List<uint[]> frames = new List<uint[]>();

        public int NumberOfFramesLogged
        {
            get { return frames.Count; }
        }

        public uint TotalSymbolErrors { get; private set; }
        public uint TotalSymbols { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            frames = new List<uint[]>();
            TotalSymbolErrors = 0;
            TotalSymbols = 0;
            int count = r.ReadByte();
            for (int i = 0; i < count; i++)
            {
                uint[] frame = { r.ReadUInt32(), r.ReadUInt32() };
                frames.Add(frame);
                TotalSymbolErrors += frame[0];
                TotalSymbols += frame[1];
            }
        }

        public override string ToString()
        {
            return string.Format("NumberOfFramesLogged = {0} | TotalSymbolErrors = {1} | TotalSymbols = {2}", NumberOfFramesLogged, TotalSymbolErrors, TotalSymbols);
        }

        public string ToString(int frame)
        {
            return string.Format("{0}\t{1}\t{2}", frame, frames[frame][0], frames[frame][1]);
        }
    }

    /// <summary>The forward CRC summary log: the phone's running fundamental channel frame counts.</summary>
    public class ForwardCrcSummaryLog : QualcommLog
    {
        public uint TotalFchFrames { get; private set; }
        public uint TotalFchFrameErrors { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            TotalFchFrames = r.ReadUInt32();
            TotalFchFrameErrors = r.ReadUInt32();
        }
    }

    /// <summary>The phone's CDMA AGC log (main chain).</summary>
    public class CdmaAgcFtmLog : FtmLog { }

    /// <summary>The phone's CDMA AGC log of the diversity chain.</summary>
    public class CdmaAgcDiversityFtmLog : CdmaAgcFtmLog { }
}
