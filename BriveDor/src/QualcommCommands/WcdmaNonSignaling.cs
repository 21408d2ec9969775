using System.IO;

namespace QualcommCommands
{
    /// <summary>Sets the transport format combination set of the uplink or downlink.</summary>
    public class ConfigureTfcs : QualcommCommand
    {
        public enum TfcsSelectType : byte { UL = 0, DL = 1 }

        public TfcsSelectType TfcsSelect { get; set; }
        public byte[] TfcsConfig { get; set; } = new byte[0];

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)TfcsSelect);
            w.Write((byte)TfcsConfig.Length);
            w.Write(TfcsConfig);
        }
    }

    /// <summary>Starts WCDMA mode on the phone.</summary>
    public class StartWcdmaMode : QualcommCommand { }

    /// <summary>Stops WCDMA mode on the phone.</summary>
    public class StopWcdmaMode : QualcommCommand { }

    /// <summary>An event log packet of the phone's WCDMA layer 1: its status (1 = done).</summary>
    public abstract class WcdmaEventLog : QualcommLog
    {
        public byte Status { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            Status = r.ReadByte();
        }
    }

    /// <summary>The event the phone logs once WCDMA mode has started.</summary>
    public class StartWcdmaModeEventLog : WcdmaEventLog { }

    /// <summary>The event the phone logs once WCDMA mode has stopped.</summary>
    public class StopWcdmaModeEventLog : WcdmaEventLog { }

    /// <summary>Acquires the WCDMA cell on a downlink channel and scrambling code.</summary>
    public class AcquireWcdmaCell : QualcommCommand
    {
        public ushort DownlinkChannel { get; set; }
        public ushort DownlinkScramblingCode { get; set; }
        public uint PnPosition { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(DownlinkChannel);
            w.Write(DownlinkScramblingCode);
            w.Write(PnPosition);
        }
    }

    /// <summary>The event the phone logs when the cell is acquired: status, channel and scrambling code.</summary>
    public class AcquireWcdmaCellEventLog : WcdmaEventLog
    {
        public ushort Channel { get; private set; }
        public ushort ScramblingCode { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            base.ReadResponse(r);
            Channel = r.ReadUInt16();
            ScramblingCode = r.ReadUInt16();
        }
    }

    /// <summary>Hands the phone over to a reference measurement channel (a dedicated channel).</summary>
    public class WcdmaRmcHandoff : QualcommCommand
    {
        public enum RmcType : byte { RMC_12_2 = 0, RMC_64 = 1, RMC_144 = 2, RMC_384 = 3 }

        /// <summary>Uplink power control algorithm (parsed from the test parameter's name).</summary>
        public enum PwrCtrlAlg : byte { Closed = 0, Open = 1 }

        /// <summary>Uplink TPC step size (parsed from the test parameter's name).</summary>
        public enum TpcStepSize : byte { OneDecibel = 0, TwoDecibels = 1 }

        public byte BetaC { get; set; }
        public byte BetaD { get; set; }
        public ushort DownlinkChannel { get; set; }
        public ushort DownlinkCpichScramblingCode { get; set; }
        public ushort DownlinkDpchChannelCode { get; set; }
        public double DpcchPowerOffset { get; set; }
        public uint UplinkDpchScramblingCode { get; set; }
        public double UplinkMaxPower { get; set; }
        public PwrCtrlAlg UplinkPowerControlAlgorithm { get; set; }
        public TpcStepSize UplinkTpcStepSize { get; set; }
        public RmcType RMC { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RMC);
            w.Write(BetaC);
            w.Write(BetaD);
            w.Write(DownlinkChannel);
            w.Write(DownlinkCpichScramblingCode);
            w.Write(DownlinkDpchChannelCode);
            w.Write((short)System.Math.Round(DpcchPowerOffset));
            w.Write(UplinkDpchScramblingCode);
            w.Write((sbyte)System.Math.Round(UplinkMaxPower));
            w.Write((byte)UplinkPowerControlAlgorithm);
            w.Write((byte)UplinkTpcStepSize);
        }
    }

    /// <summary>The event the phone logs once the dedicated physical channel is up.</summary>
    public class WcdmaPhysicalChannelEstablishedEventLog : WcdmaEventLog { }

    /// <summary>Sets the WCDMA uplink power: by the power control bits, or at a level in dBm.</summary>
    public class WcdmaSetUplinkPower : QualcommCommand
    {
        public enum PowerControlType : byte { EnableUsingPwrCntlField = 0, EnableUsingDbmField = 1 }

        public PowerControlType PowerControl { get; set; }
        public double PowerLevel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PowerControl);
            w.Write((short)System.Math.Round(PowerLevel * 10));
        }
    }

    /// <summary>The downlink level (dBm) the phone measures on a WCDMA receive chain.</summary>
    public class WcdmaGetRxLevel : QualcommCommand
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

    /// <summary>Clears the WCDMA events the phone has recorded.</summary>
    public class WcdmaClearEventStatus : QualcommCommand { }

    /// <summary>Waits on the phone, up to Timeout ms, for a WCDMA event.</summary>
    public class WcdmaNonSignalingWaitForEvent : QualcommCommand
    {
        public byte Event { get; set; }
        public uint Timeout { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(Event);
            w.Write(Timeout);
        }
    }

    /// <summary>The phone's enhanced WCDMA AGC log.</summary>
    public class WcdmaAgcEnhancedFtmLog : FtmLog { }

    /// <summary>Sets which receive chains a call uses (second chain test call).</summary>
    public class SecondChainTestCall : QualcommCommand
    {
        public enum RxChainModeType : byte { DualRxMainRxEnabled = 0, DualRxDiversityEnabled = 1, DualRxBothEnabled = 2 }

        public RxChainModeType RxChainMode { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)RxChainMode);
        }
    }
}
