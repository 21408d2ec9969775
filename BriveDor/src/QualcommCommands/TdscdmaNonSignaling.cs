using System.IO;

namespace QualcommCommands
{
    /// <summary>Events of the phone's TD-SCDMA layer 1 that TdscdmaNonSignalingWaitForEvent waits for.</summary>
    public enum FTM_TDSCDMA_BER_EVENT_STATUS_Enum : byte
    {
        LAYER_1_COMMAND_COMPLETE = 0,
        MAIN_EVENT_RX_CHAIN_CONFIG_COMPLETE = 1,
        PRACH_INIT_TX_COMPLETE = 2,
        ACTION_TIME_COMPLETE = 3,
    }

    /// <summary>Starts the phone's TD-SCDMA layer 1.</summary>
    public class TdscdmaNonSignalingStart : QualcommCommand { }

    /// <summary>Stops the phone's TD-SCDMA layer 1.</summary>
    public class TdscdmaNonSignalingStop : QualcommCommand { }

    /// <summary>Drops every pending TD-SCDMA request.</summary>
    public class TdscdmaNonSignalingDropAllRequests : QualcommCommand { }

    /// <summary>Clears the TD-SCDMA events the phone has recorded.</summary>
    public class TdscdmaNonSignalingEventStatusClear : QualcommCommand { }

    /// <summary>Sets the TD-SCDMA transport format combination set.</summary>
    public class TdscdmaNonSignalingConfigureTfcs : ConfigureTfcs { }

    /// <summary>Acquires the TD-SCDMA cell on a downlink channel.</summary>
    public class TdscdmaNonSignalingAcquireCell : QualcommCommand
    {
        public ushort DownlinkChannel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(DownlinkChannel);
        }
    }

    /// <summary>Sets up the dedicated channel of a test loop on a channel and timeslots.</summary>
    public class TdscdmaNonSignalingRmcDchSetup : QualcommCommand
    {
        public enum RmcType : byte { TestLoop1 = 0, TestLoop2 = 1 }

        public enum TpcStepSize : byte { OneDb = 0, TwoDb = 1, ThreeDb = 2 }

        public RmcType RMC { get; set; }
        public ushort DownlinkChannel { get; set; }
        public byte DownlinkTimeslot { get; set; }
        public byte UplinkTimeslot { get; set; }
        public sbyte UplinkMaxPower { get; set; }
        public TpcStepSize UplinkTpcStepSize { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RMC);
            w.Write(DownlinkChannel);
            w.Write(DownlinkTimeslot);
            w.Write(UplinkTimeslot);
            w.Write(UplinkMaxPower);
            w.Write((byte)UplinkTpcStepSize);
        }
    }

    /// <summary>Sets the TD-SCDMA uplink power: closed loop, or open loop at a level in dBm.</summary>
    public class TdscdmaNonSignalingSetUplinkPower : QualcommCommand
    {
        public enum PowerControlModeType : byte { Closed = 0, Open = 1 }

        public PowerControlModeType PowerControlMode { get; set; }
        public double PowerLevel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PowerControlMode);
            w.Write((short)System.Math.Round(PowerLevel * 10));
        }
    }

    /// <summary>The downlink level (dBm) the phone measures on a TD-SCDMA receive chain.</summary>
    public class TdscdmaNonSignalingGetDownlinkLevel : QualcommCommand
    {
        public enum RxChainType : byte { Primary = 0, Diversity = 1 }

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

    /// <summary>Waits on the phone, up to Timeout ms, for a TD-SCDMA event; the phone fails it on timeout.</summary>
    public class TdscdmaNonSignalingWaitForEvent : QualcommCommand
    {
        public FTM_TDSCDMA_BER_EVENT_STATUS_Enum Event { get; set; }
        public uint Timeout { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)Event);
            w.Write(Timeout);
        }
    }

    /// <summary>The phone's TD-SCDMA AGC log.</summary>
    public class TdscdmaAgcFtmLog : FtmLog { }
}
