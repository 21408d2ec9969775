using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BriveDor;
using PnPDeviceManagement;
using testcommandsharp;
using ZendaZa;

namespace QualcommCommands
{
    /// <summary>
    /// Status byte the phone answers an FTM/diag command with.
    /// </summary>
    public enum ResponseCode : byte
    {
        Success = 0,
        /// <summary>The log asked for has no packet yet.</summary>
        LogNotAvailable = 1,
        BadParameters = 2,
        TestCommandError = 148,
    }

    /// <summary>
    /// One FTM/diag command of the phone. The request packet is the command's name in ASCII, a zero
    /// byte and the request fields (little-endian, in the order WriteRequest writes them); the phone
    /// answers a status byte and the response fields. Execute sends it to the phone on a port through
    /// the device's test command link (QCOM), and every executed command is also kept in the FTM
    /// sequencer queue until ReadFtmSequencerResponses takes it.
    /// </summary>
    public abstract class QualcommCommand : ICloneable, IComparable
    {
        /// <summary>Commands go through the QPST command router, which reports no events or logs.</summary>
        public static bool UsinQPSTCommandRouter;

        /// <summary>The sequencer keeps the responses of this many commands at most (the newest).</summary>
        private const int SequencerQueueSize = 1024;
        private static readonly List<QualcommCommand> pending = new List<QualcommCommand>();
        private static List<QualcommCommand> sequencerResponses = new List<QualcommCommand>();
        private static int nextStepIndex;

        /// <summary>The port the last command went to; logs are read from that phone.</summary>
        protected static int lastPortNumber = 1;

        public ResponseCode ResponseStatus { get; protected set; }

        /// <summary>Index of this command among the commands executed since the sequencer was last read.</summary>
        public int FtmSequencerStepIndex { get; private set; }

        public static int FtmSequencerQueueCount
        {
            get { return sequencerResponses.Count; }
        }

        public static QualcommCommand GetFtmSequencerQueueCommand(int index)
        {
            return sequencerResponses[index];
        }

        /// <summary>Takes the commands executed since the last call (with their responses) as the queue to read.</summary>
        public static void ReadFtmSequencerResponses()
        {
            lock (pending)
            {
                sequencerResponses = new List<QualcommCommand>(pending);
                pending.Clear();
                nextStepIndex = 0;
            }
        }

        public virtual string Name
        {
            get { return GetType().Name; }
        }

        protected virtual void WriteRequest(BinaryWriter w) { }

        protected virtual void ReadResponse(BinaryReader r) { }

        public byte[] Request()
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(stream))
            {
                w.Write(Encoding.ASCII.GetBytes(Name));
                w.Write((byte)0);
                WriteRequest(w);
            }
            return stream.ToArray();
        }

        public virtual void Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType)
        {
            lastPortNumber = portNumber;
            Answer(Send(portNumber, Request()));
            lock (pending)
            {
                FtmSequencerStepIndex = nextStepIndex++;
                if (pending.Count == SequencerQueueSize)
                    pending.RemoveAt(0);
                pending.Add((QualcommCommand)Clone());
            }
        }

        /// <summary>Checks the status byte of a reply and reads the response fields after it.</summary>
        protected void Answer(byte[] reply)
        {
            if (reply.Length == 0)
                throw new TestCommandException(Name + ": the phone gave no answer", ResponseCode.TestCommandError);
            ResponseStatus = (ResponseCode)reply[0];
            if (ResponseStatus != ResponseCode.Success)
                throw new TestCommandException(string.Format("{0}: the phone answered status {1}", Name, reply[0]), ResponseStatus);
            using (BinaryReader r = new BinaryReader(new MemoryStream(reply, 1, reply.Length - 1)))
                ReadResponse(r);
        }

        protected static byte[] Send(int portNumber, byte[] request)
        {
            foreach (IDevice device in ZendaZa.Moto.DeviceManager.Devices.Values)
            {
                if (device.PortNumber == portNumber)
                    return new QCOM(device.TestCommand()).SendFtm(request);
            }
            throw new TestCommandException("No phone on port " + portNumber, ResponseCode.TestCommandError);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>0 when the other command is of the same kind with the same request; a handoff is
        /// skipped when it compares equal to the last one executed.</summary>
        public int CompareTo(object other)
        {
            QualcommCommand command = other as QualcommCommand;
            if (command == null || command.GetType() != GetType())
                return 1;
            byte[] mine = Request(), theirs = command.Request();
            for (int i = 0; i < Math.Min(mine.Length, theirs.Length); i++)
            {
                if (mine[i] != theirs[i])
                    return mine[i].CompareTo(theirs[i]);
            }
            return mine.Length.CompareTo(theirs.Length);
        }
    }

    /// <summary>
    /// A log packet the phone sends on its own (an event, a report). ExecuteAsynchronousRead asks the
    /// phone of the last command for the newest packet of this log until one comes or the time is up.
    /// </summary>
    public abstract class QualcommLog : QualcommCommand
    {
        public void ExecuteAsynchronousRead()
        {
            ExecuteAsynchronousRead(5000);
        }

        /// <summary>Reads the log from the phone on the given port.</summary>
        public void ExecuteAsynchronousRead(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs)
        {
            lastPortNumber = portNumber;
            ExecuteAsynchronousRead(timeoutMs);
        }

        public void ExecuteAsynchronousRead(int timeoutMs)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                byte[] reply = Send(lastPortNumber, Request());
                if (reply.Length == 0 || reply[0] != (byte)ResponseCode.LogNotAvailable || watch.ElapsedMilliseconds >= timeoutMs)
                {
                    if (reply.Length > 0 && reply[0] == (byte)ResponseCode.LogNotAvailable)
                        throw new TestCommandException(string.Format("{0}: no log packet within {1} ms", Name, timeoutMs), ResponseCode.LogNotAvailable);
                    Answer(reply);
                    return;
                }
                System.Threading.Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// A log of the phone's FTM state; ToString gives the parts of it the specifier names.
    /// </summary>
    public abstract class FtmLog : QualcommLog
    {
        public enum LogOutputSpecifier
        {
            LogPacketSummary,
            DutReportLogPacket,
            AgcLogPacket,
            TransmitterRelatedParameters,
            ReceiverRelatedParameters,
            TimeStampOnly,
            UplinkPwrInfoOnly,
            PilotPwrInfoOnly,
            RssiInfoOnly,
            TotalPwrInfoOnly,
        }

        public uint TimeStamp { get; protected set; }
        public double RxAgc { get; protected set; }
        public double TxAgc { get; protected set; }
        public double TxPower { get; protected set; }
        public double PilotPower { get; protected set; }
        public double TotalPower { get; protected set; }

        protected override void ReadResponse(BinaryReader r)
        {
            TimeStamp = r.ReadUInt32();
            RxAgc = r.ReadInt16() / 10.0;
            TxAgc = r.ReadInt16() / 10.0;
            TxPower = r.ReadInt16() / 10.0;
            PilotPower = r.ReadInt16() / 10.0;
            TotalPower = r.ReadInt16() / 10.0;
        }

        public string ToString(LogOutputSpecifier specifier)
        {
            string time = "TimeStamp = " + TimeStamp;
            string rx = string.Format("RxAgc = {0:0.0} dBm", RxAgc);
            string tx = string.Format("TxAgc = {0:0.0} | TxPower = {1:0.0} dBm", TxAgc, TxPower);
            switch (specifier)
            {
            case LogOutputSpecifier.TimeStampOnly: return time;
            case LogOutputSpecifier.UplinkPwrInfoOnly:
            case LogOutputSpecifier.TransmitterRelatedParameters: return tx;
            case LogOutputSpecifier.PilotPwrInfoOnly: return string.Format("PilotPower = {0:0.0} dBm", PilotPower);
            case LogOutputSpecifier.RssiInfoOnly:
            case LogOutputSpecifier.ReceiverRelatedParameters: return rx;
            case LogOutputSpecifier.TotalPwrInfoOnly: return string.Format("TotalPower = {0:0.0} dBm", TotalPower);
            case LogOutputSpecifier.LogPacketSummary: return Name + ": " + time;
            default: return string.Join(" | ", new[] { time, rx, tx, string.Format("PilotPower = {0:0.0} dBm | TotalPower = {1:0.0} dBm", PilotPower, TotalPower) });
            }
        }

        public override string ToString()
        {
            return ToString(LogOutputSpecifier.DutReportLogPacket);
        }
    }

    /// <summary>
    /// Switches a log of the phone on or off: the log code, and whether it is a diagnostic log (else an FTM log).
    /// </summary>
    public partial class LoggingConfiguration : QualcommCommand
    {
        public uint LogCode { get; set; }
        public bool Enable { get; set; }
        public bool Diagnostic { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(LogCode);
            w.Write(Enable);
            w.Write(Diagnostic);
        }
    }

    /// <summary>
    /// The commands of the common modem API, which name the technology they act on.
    /// </summary>
    public abstract class CommonModemApiCommand : QualcommCommand
    {
        public enum TechnologySystemMode : byte
        {
            Cdma2000 = 0,
            WCDMA = 1,
            GSM = 2,
            LTE = 3,
            TDSCDMA = 4,
        }

        public TechnologySystemMode Technology { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)Technology);
        }
    }

    /// <summary>Chooses the receive chain(s) of a technology.</summary>
    public class SetRxChain : CommonModemApiCommand
    {
        public enum ChainType : byte
        {
            Primary = 0,
            Diversity = 1,
            Both = 2,
            MainWithNoDiversity = 3,
            AllowModemDecide = 4,
        }

        public ChainType Chain { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            base.WriteRequest(w);
            w.Write((byte)Chain);
        }
    }
}
