using System;
using System.IO;
using PnPDeviceManagement;
using Pritatro.NexTestEquipment.TestSet;

namespace QualcommCommands
{
    // The phone's second-generation TLV WLAN commands the radiated Atheros V2 steps send,
    // written from their callers.

    /// <summary>The values of the TLV2 commands, and the TLV1 value of the same name.</summary>
    public static class WlanTlv2
    {
        public enum PhysicalIdType : byte { _24G = 0, _5G = 1 }

        public enum BandwidthType : byte { _20Mhz = 0 }

        public enum WlanModeType : uint { CCK = 0, OFDM = 1, HT20 = 2, HT40 = 3, LEGACYOFDM = 4 }

        /// <summary>The member of tlv2Type with the name of the TLV1 value; an unknown name throws.</summary>
        public static object ConvertTlv1ParameterToTlv2Parameter(Enum tlv1Value, Type tlv2Type)
        {
            return Enum.Parse(tlv2Type, tlv1Value.ToString());
        }
    }

    /// <summary>A TLV2 command; it may go through the P2K test command router.</summary>
    public abstract class WlanTlv2Command : QualcommCommand
    {
        public bool UsingP2kTestCommandRouter { get; set; }

        /// <summary>The link's own timeouts apply.</summary>
        public void Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutForCommand, int timeout)
        {
            Execute(portNumber, interfaceType);
        }
    }

    /// <summary>Sets the RF mode of a physical radio.</summary>
    public class WlanTlv2SetPhysicalRfMode : WlanTlv2Command
    {
        public enum RfModeType : uint { Zero = 0 }

        public RfModeType RfMode { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((uint)RfMode);
        }
    }

    /// <summary>Sets the RF mode (802.11 standard) of the 2.4 or 5 GHz radio.</summary>
    public class WlanTlv2SetPhysicalRfMode_2 : WlanTlv2Command
    {
        public enum RfModeType_2 : uint { _11b = 0 }

        public enum ParmPhyID : byte { _24G = 0, _5G = 1 }

        public RfModeType_2 RfMode { get; set; }
        public ParmPhyID PhyID { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((uint)RfMode);
            w.Write((byte)PhyID);
        }
    }

    /// <summary>The TLV2 transmit command: sets the transmitter up and turns it on (or off, with TxModeType.Off).</summary>
    public class WlanTlv2TxCommand : WlanTlv2Command
    {
        public enum TxModeType : uint { Off = 0, TX99 = 1, Continuous = 2, Tone = 3, _802_11_Complaint = 4 }

        public enum TxDataPatternType : byte { Scrambled = 0 }

        public enum TxPowerControlModeType : byte { ManualTxPower = 0 }

        public enum TxChain : byte { Zero = 0, One = 1 }

        public WlanTlv2.PhysicalIdType PhysicalID { get; set; }
        public ushort Frequency { get; set; }
        public TxModeType TxMode { get; set; }
        public WlanTlv2.WlanModeType WlanMode { get; set; }
        public WlanTlv2.BandwidthType Bandwidth { get; set; }
        public WlanTlv.AntennaType Antenna { get; set; }
        public TxDataPatternType TxDataPattern { get; set; }
        public uint PacketSize { get; set; }
        public ushort NumberOfTransmitPackets { get; set; }
        public TxPowerControlModeType TxPowerControlMode { get; set; }
        public double TxPower { get; set; }
        public byte[] BSSID { get; set; } = new byte[6];
        public byte[] TxStationID { get; set; } = new byte[6];
        public byte[] RxStationID { get; set; } = new byte[6];
        public WlanDataRateType DataRate { get; set; }
        public TxChain TxChainPath { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PhysicalID);
            w.Write(Frequency);
            w.Write((uint)TxMode);
            w.Write((uint)WlanMode);
            w.Write((byte)Bandwidth);
            w.Write((byte)Antenna);
            w.Write((byte)TxDataPattern);
            w.Write(PacketSize);
            w.Write(NumberOfTransmitPackets);
            w.Write((byte)TxPowerControlMode);
            w.Write((short)Math.Round(TxPower * 100));
            w.Write(BSSID);
            w.Write(TxStationID);
            w.Write(RxStationID);
            w.Write((int)DataRate);
            w.Write((byte)TxChainPath);
        }
    }

    /// <summary>The TLV2 transmit command of the dual-band radios, with the rate as a bit index and a data pattern.</summary>
    public class WlanTlv2TxCommand_2 : WlanTlv2Command
    {
        public enum TxModeType : uint { Off = 0, TX99 = 1, Continuous = 2, Tone = 3, _802_11_Complaint = 4 }

        public enum TxDataPatternType : byte { PayloadTypeNONE = 0 }

        public enum TxPowerControlModeType : byte { SETPOWER = 0 }

        public enum TxChain : byte { Chain0 = 0, Chain1 = 1 }

        public WlanTlv2.PhysicalIdType PhysicalID { get; set; }
        public byte PARM_RATE { get; set; }
        public ushort Frequency { get; set; }
        public TxModeType TxMode { get; set; }
        public WlanTlv2.WlanModeType WlanMode { get; set; }
        public WlanTlv2.BandwidthType Bandwidth { get; set; }
        public WlanTlv.AntennaType Antenna { get; set; }
        public TxDataPatternType TxDataPattern { get; set; }
        public uint PacketSize { get; set; }
        public ushort NumberOfTransmitPackets { get; set; }
        public TxPowerControlModeType TxPowerControlMode { get; set; }
        public double TxPower { get; set; }
        public byte[] BSSID { get; set; } = new byte[6];
        public byte[] TxStationID { get; set; } = new byte[6];
        public byte[] RxStationID { get; set; } = new byte[6];
        public WlanDataRateType DataRate { get; set; }
        public byte[] RateBitIndex { get; set; } = new byte[0];
        public TxChain TxChainPath { get; set; }
        public byte[] DataPattern { get; set; } = new byte[0];

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PhysicalID);
            w.Write(PARM_RATE);
            w.Write(Frequency);
            w.Write((uint)TxMode);
            w.Write((uint)WlanMode);
            w.Write((byte)Bandwidth);
            w.Write((byte)Antenna);
            w.Write((byte)TxDataPattern);
            w.Write(PacketSize);
            w.Write(NumberOfTransmitPackets);
            w.Write((byte)TxPowerControlMode);
            w.Write((short)Math.Round(TxPower * 100));
            w.Write(BSSID);
            w.Write(TxStationID);
            w.Write(RxStationID);
            w.Write((int)DataRate);
            w.Write((byte)RateBitIndex.Length);
            w.Write(RateBitIndex);
            w.Write((byte)TxChainPath);
            w.Write((byte)DataPattern.Length);
            w.Write(DataPattern);
        }
    }

    /// <summary>Turns the transmitter of a physical radio off.</summary>
    public class WlanTlv2TxCommand_2_Off : WlanTlv2Command
    {
        public WlanTlv2.PhysicalIdType PhysicalID { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PhysicalID);
        }
    }

    /// <summary>The transmitter's status.</summary>
    public class WlanTlv2TxStatus : WlanTlv2Command { }
}
