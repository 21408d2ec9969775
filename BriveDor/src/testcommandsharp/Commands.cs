using System;
using System.Diagnostics;
using System.Text;
using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// The phone's named test commands. Each one is an opcode and data built from its settings; the
    /// opcodes are those the phone's test command engine answers (0021 carries a raw FTM/diag packet,
    /// 0097 the adb switch).
    /// </summary>
    public static class Opcodes
    {
        public const string RawFtm = "0021", AdbControl = "0097", FtmDaemon = "0110", Bluetooth = "0111", Wlan = "0112", DataTransport = "0113";

        /// <summary>Little-endian hex of the value's low bytes.</summary>
        public static string Hex(long value, int bytes)
        {
            StringBuilder hex = new StringBuilder();
            for (int i = 0; i < bytes; i++)
            {
                hex.Append(((value >> (8 * i)) & 0xFF).ToString("X2"));
            }
            return hex.ToString();
        }
    }

    /// <summary>An FTM packet the phone's application processor routes to its test engine.</summary>
    public class TCMD_ROUTE : testcommandclass
    {
        public enum Action { Run, Production }

        public Action TCMD_ROUTEAction { get; set; }
        public string FTM_Command { get; set; }

        public override void Build()
        {
            Build(Opcodes.RawFtm, FTM_Command);
        }
    }

    /// <summary>Starts or stops the phone's FTM daemon (with or without its DSP).</summary>
    public class TCMD_FTM : testcommandclass
    {
        public enum ActionType { Stop, Start, StartNoDsp }

        public ActionType Action { get; set; }

        public override void Build()
        {
            Build(Opcodes.FtmDaemon, Opcodes.Hex((int)Action, 1));
        }
    }

    /// <summary>The phone's Bluetooth: power, firmware download, test mode, HCI commands, CW transmit.</summary>
    public class BT : testcommandclass
    {
        public enum Action { Power_Off, Fwdl_TestFw, Fwdl_OperationalFw, Init_Test, Hci, BT_CW_TX }

        public Action BTAction { get; set; }

        /// <summary>The HCI packet (hex) an Hci action sends.</summary>
        public string HCISendString { get; set; }

        public override void Build()
        {
            Build(Opcodes.Bluetooth, Opcodes.Hex((int)BTAction, 1) + (BTAction == Action.Hci || BTAction == Action.BT_CW_TX ? HCISendString ?? string.Empty : string.Empty));
        }
    }

    /// <summary>The phone's WLAN transmitter: channel, power, duty cycle, rate, frame pattern, waveform (0 stops).</summary>
    public class WLAN : testcommandclass
    {
        public enum Action { TxOnOff }

        public Action WlanAction { get; set; }
        public uint Channel { get; set; }
        public int OutputPower { get; set; }
        public ushort DutyCycle { get; set; }
        public ushort DataRate { get; set; }
        public uint FramePattern { get; set; }
        public uint StartStopTxWaveForm { get; set; }
        public bool isBandAndPathInTxOnOffCommand { get; set; }
        public byte Band { get; set; }
        public byte TxPath { get; set; }

        public override void Build()
        {
            Build(Opcodes.Wlan, Opcodes.Hex((int)WlanAction, 1) + Opcodes.Hex(Channel, 4) + Opcodes.Hex(OutputPower, 4) + Opcodes.Hex(DutyCycle, 2) +
                Opcodes.Hex(DataRate, 2) + Opcodes.Hex(FramePattern, 4) + Opcodes.Hex(StartStopTxWaveForm, 4) +
                (isBandAndPathInTxOnOffCommand ? Opcodes.Hex(Band, 1) + Opcodes.Hex(TxPath, 1) : string.Empty));
        }
    }

    /// <summary>Switches the phone's adb on or off.</summary>
    public class CRTL_ADB : testcommandclass
    {
        public enum Action { SetState }
        public enum Data { Disable, Enable }

        public Action CRTL_ADB_Action { get; set; }
        public Data CRTL_ADB_Data { get; set; }

        public override void Build()
        {
            Build(Opcodes.AdbControl, Opcodes.Hex((int)CRTL_ADB_Action, 1) + Opcodes.Hex((int)CRTL_ADB_Data, 1));
        }
    }

    /// <summary>How a data stream is written: text, or hex digits, or base64 (CDATA).</summary>
    public enum DataFormatType { ASCII, HEX, CDATA_STYLE }

    /// <summary>How a value in a phone's reply is read.</summary>
    public enum GeneralDataType
    {
        Int8, UInt8, Int16, UInt16, Int32, UInt32, UsAsciiVar, HexAsciiVar, SignMagInt32, Int32_2sComp, TwosCompRS16, UInt8Var, UInt32Var, HexVar
    }

    /// <summary>
    /// A data stream to the phone's interface (AT commands to its modem port, ...) and the phone's
    /// answer: SendData keeps the stream, ReceiveData sends it (ended by SendStopByte, if not 0) and
    /// gives back the answer up to ReceiveStopByte (if not 0), in the same format.
    /// </summary>
    public class DataTransport : testcommandclass
    {
        public new InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }
        public DataFormatType DataFormat { get; set; }
        public byte SendStopByte { get; set; }
        public byte ReceiveStopByte { get; set; }
        private int timeoutMs = 30000;

        public string SendData(string data, int timeoutMs)
        {
            byte[] bytes = DataFormat == DataFormatType.HEX ? Bytes(data) : DataFormat == DataFormatType.CDATA_STYLE ? System.Convert.FromBase64String(data) : Encoding.ASCII.GetBytes(data);
            Build(Opcodes.DataTransport, BitConverter.ToString(bytes).Replace("-", string.Empty) + (SendStopByte != 0 ? SendStopByte.ToString("X2") : string.Empty));
            this.timeoutMs = timeoutMs;
            return null;
        }

        public string ReceiveData(int numberOfBytes, int timeoutMs)
        {
            Execute(IgnoreStaticPortNumber ? PortNumber : MyManager.PortNumberToMonitor, InterfaceType, timeoutMs > 0 ? timeoutMs : this.timeoutMs);
            byte[] reply = Bytes(GetTestCommandDataStringHex());
            int end = ReceiveStopByte != 0 ? Array.IndexOf(reply, ReceiveStopByte) : -1;
            int length = end >= 0 ? end : reply.Length;
            if (numberOfBytes > 0 && numberOfBytes < length)
            {
                length = numberOfBytes;
            }
            Array.Resize(ref reply, length);
            return DataFormat == DataFormatType.HEX ? BitConverter.ToString(reply).Replace("-", string.Empty) :
                DataFormat == DataFormatType.CDATA_STYLE ? System.Convert.ToBase64String(reply) : Encoding.ASCII.GetString(reply);
        }

        private static byte[] Bytes(string hex)
        {
            hex = (hex ?? string.Empty).Replace(" ", string.Empty);
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }

    /// <summary>Waits for the phone at a test position to show an interface.</summary>
    public class WaitForDeviceArrival
    {
        /// <summary>0 when it did within the time, else 1 (logged as the wait's error).</summary>
        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs)
        {
            if (testcommandclass.MyManager.WaitForArrival(portNumber, interfaceType, timeoutMs))
            {
                return 0;
            }
            ZendaZa.Moto.Log.Error(GetType().FullName, string.Format("No phone with a {0} interface arrived on port {1} within {2} ms", interfaceType, portNumber, timeoutMs));
            return 1;
        }
    }

    /// <summary>Waits for the phone at a test position, or one of its interfaces, to leave.</summary>
    public class WaitForRemoval
    {
        public int Execute(int portNumber, int timeoutMs)
        {
            return Execute(portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NONE, timeoutMs, 0);
        }

        /// <summary>0 when it left within the time (looked for after delayMs), else 1.</summary>
        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs, int delayMs)
        {
            System.Threading.Thread.Sleep(Math.Max(0, delayMs));
            if (testcommandclass.MyManager.WaitForRemoval(portNumber, interfaceType, timeoutMs))
            {
                return 0;
            }
            ZendaZa.Moto.Log.Error(GetType().FullName, string.Format("The {0} interface of the phone on port {1} did not leave within {2} ms", interfaceType, portNumber, timeoutMs));
            return 1;
        }
    }
}
