using System.IO;
using testcommandsharp;

namespace QualcommCommands
{
    // The phone's WLAN FTM commands the radiated WLAN steps send, written from their callers.
    // Each goes to the phone as a QualcommCommand: its name, a zero byte and the fields below.

    /// <summary>Loads the WLAN driver in FTM mode.</summary>
    public class WlanStart : QualcommCommand
    {
        /// <summary>The request Execute sends.</summary>
        public byte[] Build() { return Request(); }
    }

    /// <summary>Unloads the WLAN driver.</summary>
    public class WlanStop : QualcommCommand
    {
        /// <summary>The request Execute sends.</summary>
        public byte[] Build() { return Request(); }
    }

    /// <summary>Tunes the WLAN radio to a channel.</summary>
    public class WlanSetChannel : QualcommCommand
    {
        public enum PhyChanBondState : uint { PHY_SINGLE_CHANNEL_CENTERED = 0 }

        public PhyChanBondState ChanBondState { get; set; }
        public uint Channel { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(Channel);
            w.Write((uint)ChanBondState);
        }
    }

    /// <summary>Selects the receive and transmit chains the radio uses.</summary>
    public class WlanEnableChains : QualcommCommand
    {
        public enum PhyChainSelect : uint { PHY_CHAIN_SEL_R0_T0_ON = 0, PHY_CHAIN_SEL_T0_ON = 1, PHY_CHAIN_SEL_R0R1_T0_ON = 2 }

        public PhyChainSelect ChainSelect { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((uint)ChainSelect);
        }
    }

    /// <summary>Sets the frame the transmitter sends: data rate and preamble.</summary>
    public class WlanSetTxFrame : QualcommCommand
    {
        /// <summary>The phone's rate index. The name tells the standard (_80211b_, _80211g_, _80211n_; the rest 802.11a).</summary>
        public enum DataRateType : uint
        {
            _80211b_1Mbps = 0, _80211b_2Mbps, _80211b_5_5Mbps, _80211b_11Mbps,
            _80211g_6Mbps, _80211g_9Mbps, _80211g_12Mbps, _80211g_18Mbps, _80211g_24Mbps, _80211g_36Mbps, _80211g_48Mbps, _80211g_54Mbps,
            _80211a_6Mbps, _80211a_9Mbps, _80211a_12Mbps, _80211a_18Mbps, _80211a_24Mbps, _80211a_36Mbps, _80211a_48Mbps, _80211a_54Mbps,
            _80211n_MCS0_6_5Mbps, _80211n_MCS1_13Mbps, _80211n_MCS2_19_5Mbps, _80211n_MCS3_26Mbps,
            _80211n_MCS4_39Mbps, _80211n_MCS5_52Mbps, _80211n_MCS6_58_5Mbps, _80211n_MCS7_65Mbps,
            _80211n_MCS0_7_2Mbps,
        }

        public enum PreambleType : uint { PHY_OFDM_PREAMBLE = 0, PHY_CCK_PREAMBLE = 2, PHY_HT_MIXED_PREAMBLE = 4 }

        public DataRateType DataRate { get; set; }
        public uint Preamble { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((uint)DataRate);
            w.Write(Preamble);
        }
    }

    /// <summary>How the transmitter holds its power: closed loop, open loop (target power) or manual gains.</summary>
    public class WlanPowerControlMode : QualcommCommand
    {
        public enum PowerControlModeType : uint { ClosedLoop = 0, OpenLoop = 1, Manual = 2 }

        public PowerControlModeType PowerControlMode { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((uint)PowerControlMode);
        }
    }

    /// <summary>Starts or stops sending packets.</summary>
    public class WlanTxPacketTransmissionStartStop : QualcommCommand
    {
        public StartStop PacketTransmission { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PacketTransmission);
        }
    }

    /// <summary>Turns the digital predistortion off.</summary>
    public class WlanDisableDPD : QualcommCommand { }

    /// <summary>The output power the open loop aims at, dBm.</summary>
    public class WlanSetTxTargetPower : QualcommCommand
    {
        public double TargetTxPower { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((short)System.Math.Round(TargetTxPower * 100));
        }
    }

    /// <summary>The RF and digital gain of the transmitter (manual power).</summary>
    public class WlanSetTxRfWaveformGain : QualcommCommand
    {
        public ushort rfGain { get; set; }
        public ushort digitalGain { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(rfGain);
            w.Write(digitalGain);
        }
    }

    /// <summary>The continuous wave: amplitude, samples and OFDM tone.</summary>
    public class WlanSetTxWaveform : QualcommCommand
    {
        public sbyte Amplitude { get; set; }
        public ushort NumberOfSamples { get; set; }
        public short OfdmToneNumber { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(Amplitude);
            w.Write(NumberOfSamples);
            w.Write(OfdmToneNumber);
        }
    }

    /// <summary>Starts the continuous wave.</summary>
    public class WlanStartTxContinousWaveform : QualcommCommand { }

    /// <summary>Stops the continuous wave.</summary>
    public class WlanStopTxContinousWaveform : QualcommCommand { }

    /// <summary>The values of the TLV (type-length-value) WLAN commands.</summary>
    public static class WlanTlv
    {
        public enum YesNo : byte { No = 0, Yes = 1 }

        public enum WlanModeType : uint { CCK = 0, OFDM = 1, HT20 = 2, HT40 = 3, LEGACYOFDM = 4 }

        public enum AntennaType : byte { Main = 1 }
    }

    /// <summary>The TLV transmit command: sets the transmitter up and turns it on (or off, with TxModeType.Off).</summary>
    public class WlanTlvTxCommand : QualcommCommand
    {
        public enum TxModeType : uint { Off = 0, TX99 = 1, Continuous = 2, Tone = 3, _802_11_Complaint = 4 }

        public enum TxPathType : uint { Primary = 0, Secondary = 1, Oltm_on_2_of_4 = 2 }

        /// <summary>The command goes through the P2K test command router (as a routed test command).</summary>
        public bool UsingP2kTestCommandRouter { get; set; }
        public uint Frequency { get; set; }
        public WlanTlv.YesNo EnableBroadcast { get; set; }
        public ulong BSSID { get; set; }
        public ulong TxStationID { get; set; }
        public ulong RxStationID { get; set; }
        public WlanTlv.YesNo EnableDPD { get; set; }
        public WlanTlv.YesNo EnableLDPC { get; set; }
        public WlanTlv.YesNo EnableMPS { get; set; }
        public WlanTlv.YesNo EnableProcessRateOrder { get; set; }
        public WlanTlv.YesNo EnableSTBC { get; set; }
        public WlanTlv.YesNo EnableTxStatusPerRate { get; set; }
        public WlanTlv.WlanModeType WlanMode { get; set; }
        public TxModeType TxMode { get; set; }
        public uint Aifsn { get; set; }
        public Pritatro.NexTestEquipment.TestSet.WlanDataRateType DataRate { get; set; }
        public ushort PacketLength { get; set; }
        public TxPathType TxChain0 { get; set; }
        public uint IR { get; set; }
        public ushort TxPower0 { get; set; }
        public uint PaConfig { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(Frequency);
            w.Write((uint)TxMode);
            w.Write((uint)WlanMode);
            w.Write((int)DataRate);
            w.Write((uint)TxChain0);
            w.Write(TxPower0);
            w.Write(PacketLength);
            w.Write((byte)EnableBroadcast);
            w.Write(BSSID);
            w.Write(TxStationID);
            w.Write(RxStationID);
            w.Write((byte)EnableDPD);
            w.Write((byte)EnableLDPC);
            w.Write((byte)EnableMPS);
            w.Write((byte)EnableProcessRateOrder);
            w.Write((byte)EnableSTBC);
            w.Write((byte)EnableTxStatusPerRate);
            w.Write(Aifsn);
            w.Write(IR);
            w.Write(PaConfig);
        }
    }
}
