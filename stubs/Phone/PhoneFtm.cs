// Stand-in for the phone's FTM/diag command handler (Qualcomm factory test mode), reached through
// the raw FTM test command (opcode 0021). A packet is the command's name in ASCII, a zero byte and
// its fields (little-endian); the answer (the data of a done test command) is a status byte (0 done,
// 1 no log packet yet, 2 bad packet) and the response fields. The phone keeps the state the commands set (connection, channel, searcher state)
// and reports the levels and error counts of its settings, so that a run can be put in or out of
// limits:
//   ftm.rxlevel      downlink level the phone measures, dBm (default -70)
//   ftm.bler         LTE block error rate, % (default 0)
//   ftm.ber          WCDMA/TD-SCDMA/Bluetooth bit error rate, % (default 0)
//   ftm.fer          CDMA frame error rate, % (default 0)
//   ftm.ser          CDMA symbol error rate, % (default 0)
//   ftm.connect      0 = the LTE cell is never reached (default 1)
//   ftm.gpscn0       GPS carrier to noise, dB-Hz (default 40)
// A packet that does not start with a name (a raw diag packet) is echoed, as the phone's diag does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PhoneStandIn
{
    public static class PhoneFtm
    {
        class State
        {
            public byte LteState, SearcherState;
            public bool TdscdmaRunning;
            public ushort Band, Channel;
            public long Blocks, Bits, Frames;
        }

        static readonly Dictionary<Phone, State> states = new Dictionary<Phone, State>();

        static double Setting(Phone phone, string key, double fallback)
        {
            double value;
            return double.TryParse(phone.Prop(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        /// <summary>One FTM packet (hex); returns the status and the answer's fields (hex).</summary>
        public static KeyValuePair<byte, string> Answer(Phone phone, string hex)
        {
            byte[] packet = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            int zero = Array.IndexOf(packet, (byte)0);
            if (zero < 2 || packet.Take(zero).Any(b => !char.IsLetterOrDigit((char)b) && b != '_'))
                return new KeyValuePair<byte, string>(0, hex); // a raw diag packet: the phone echoes it
            string name = Encoding.ASCII.GetString(packet, 0, zero);
            BinaryReader r = new BinaryReader(new MemoryStream(packet, zero + 1, packet.Length - zero - 1));
            MemoryStream answer = new MemoryStream();
            BinaryWriter w = new BinaryWriter(answer);
            w.Write((byte)0);
            State s;
            lock (states)
            {
                if (!states.TryGetValue(phone, out s))
                    states[phone] = s = new State();
            }
            short rxLevel = (short)Math.Round(Setting(phone, "ftm.rxlevel", -70) * 10);
            switch (name)
            {
            case "LteNonSignalingStart":
            case "LteNonSignalingStop":
                s.LteState = 0;
                break;
            case "LteNonSignalingAcquireDownlink":
            case "LteNonSignalingHandoff":
                s.Band = r.ReadUInt16();
                s.Channel = (ushort)r.ReadUInt32();
                s.LteState = Math.Max(s.LteState, (byte)1);
                break;
            case "LteNonSignalingEstablishDataPath":
                if (Setting(phone, "ftm.connect", 1) != 0)
                    s.LteState = 2;
                break;
            case "LteNonSignalingIsConnected":
                w.Write(s.LteState);
                break;
            case "LteNonSignalingResetDownlinkBlerReport":
                s.Blocks = 0;
                break;
            case "LteNonSignalingGetDownlinkBlerReport":
                s.Blocks += 400;
                w.Write((uint)Math.Round(s.Blocks * Setting(phone, "ftm.bler", 0) / 100));
                w.Write((uint)s.Blocks);
                w.Write((uint)10000000);
                break;
            case "LteNonSignalingGetAllDownlinksBlerReport":
                s.Blocks += 400;
                w.Write((byte)2);
                for (uint carrier = 0; carrier < 2; carrier++)
                {
                    w.Write(carrier);
                    w.Write((uint)Math.Round(s.Blocks * Setting(phone, "ftm.bler", 0) / 100));
                    w.Write((uint)s.Blocks);
                    w.Write((uint)10000000);
                }
                break;
            case "LteNonSignalingGetDownlinkLevel":
            case "WcdmaGetRxLevel":
            case "TdscdmaNonSignalingGetDownlinkLevel":
            case "CdmaGetRxLevel":
                w.Write(rxLevel);
                break;
            case "TdscdmaNonSignalingStart": // refused while layer 1 already runs
                if (s.TdscdmaRunning)
                    return new KeyValuePair<byte, string>(0, "94");
                s.TdscdmaRunning = true;
                break;
            case "TdscdmaNonSignalingStop":
                s.TdscdmaRunning = false;
                break;
            case "AcquireWcdmaCell":
            case "TdscdmaNonSignalingAcquireCell":
            case "AcquireCdmaForwardPilot":
            case "CdmaHardHandoff":
                if (name.StartsWith("AcquireCdma") || name.StartsWith("CdmaHard"))
                    s.Band = r.ReadUInt16();
                s.Channel = r.ReadUInt16();
                s.SearcherState = 1;
                if (name == "CdmaHardHandoff")
                    s.SearcherState = 3;
                break;
            case "WcdmaRmcHandoff":
                r.ReadBytes(3);
                s.Channel = r.ReadUInt16();
                break;
            case "AcquireCdmaSyncChannel":
                s.SearcherState = 2;
                break;
            case "AssignCdmaForwardFCH":
                s.SearcherState = 3;
                break;
            case "DeassignAllCdmaTrafficChannels":
                s.SearcherState = 0;
                break;
            case "StartWcdmaModeEventLog":
            case "StopWcdmaModeEventLog":
            case "WcdmaPhysicalChannelEstablishedEventLog":
                w.Write((byte)1);
                break;
            case "AcquireWcdmaCellEventLog":
                w.Write((byte)1);
                w.Write(s.Channel);
                w.Write((ushort)0);
                break;
            case "SingleEndedBerClearSyncStatus":
                s.Bits = 0;
                break;
            case "SingleEndedBerGetSyncStatus":
                s.Bits += 10000;
                w.Write((uint)Math.Round(s.Bits * Setting(phone, "ftm.ber", 0) / 100));
                w.Write((uint)s.Bits);
                break;
            case "SingleEndedBerLog":
                w.Write((byte)8);
                for (ushort i = 0; i < 8; i++)
                {
                    w.Write(i);
                    w.Write((ushort)0);
                    w.Write((ushort)0);
                    w.Write((byte)1);
                    w.Write((int)Math.Round(1250 * Setting(phone, "ftm.ber", 0) / 100));
                    w.Write(1250);
                }
                break;
            case "ResetCdmaFchStats":
                s.Frames = 0;
                break;
            case "GetCdmaFchStats":
                s.Frames += 100;
                w.Write((uint)s.Frames);
                w.Write((uint)Math.Round(s.Frames * Setting(phone, "ftm.fer", 0) / 100));
                w.Write((uint)(s.Frames * 384));
                w.Write((uint)Math.Round(s.Frames * 384 * Setting(phone, "ftm.ser", 0) / 100));
                break;
            case "CdmaSearcherTngStatusLog":
                w.Write(s.SearcherState);
                w.Write(s.Band);
                w.Write(s.Channel);
                w.Write(s.Band);
                w.Write(s.Channel);
                break;
            case "RateDeterminationAlgFrameInfoLog":
                w.Write((byte)50);
                for (int i = 0; i < 50; i++)
                {
                    w.Write((uint)Math.Round(384 * Setting(phone, "ftm.ser", 0) / 100));
                    w.Write((uint)384);
                }
                break;
            case "ForwardCrcSummaryLog":
                s.Frames += 100;
                w.Write((uint)s.Frames);
                w.Write((uint)Math.Round(s.Frames * Setting(phone, "ftm.fer", 0) / 100));
                break;
            case "BluetoothRxBurst":
                s.Bits = 0;
                break;
            case "BluetoothTestStats":
                s.Bits += 10000;
                w.Write((uint)s.Bits);
                w.Write((uint)Math.Round(s.Bits * Setting(phone, "ftm.ber", 0) / 100));
                w.Write(rxLevel);
                break;
            case "EfsSyncNoWait":
                w.Write(1u);
                break;
            case "EfsSyncGetStatus":
                w.Write((byte)1);
                break;
            case "GpsCarrierToNoiseLog":
                w.Write((int)Math.Round(Setting(phone, "ftm.gpscn0", 40) * 10));
                w.Write(0);
                break;
            case "DiagnosticLog":
                w.Write(new byte[32]);
                break;
            case "WcdmaAgcEnhancedFtmLog":
            case "TdscdmaAgcFtmLog":
            case "CdmaAgcFtmLog":
            case "CdmaAgcDiversityFtmLog":
                w.Write((uint)Environment.TickCount);
                w.Write(rxLevel);
                w.Write((short)0);
                w.Write((short)0);
                w.Write(rxLevel);
                w.Write(rxLevel);
                break;
            default: // the FTM RF test commands of the radiated steps (PhoneRadiated.cs)
                PhoneRadiated.Answer(phone, name, r, w);
                break;
            }
            w.Flush();
            return new KeyValuePair<byte, string>(0, BitConverter.ToString(answer.ToArray()).Replace("-", string.Empty));
        }
    }
}
