using System.Collections.Generic;
using System.IO;

namespace QualcommCommands
{
    /// <summary>Sets up the phone's single-ended bit error rate count on the downlink PN sequence.</summary>
    public class SingleEndedBerConfig : QualcommCommand
    {
        public enum PnType : byte { Pn8 = 0, Pn9 = 1, Pn15 = 2 }

        public enum InvertMode : byte { InvertOff = 0, InvertOn = 1 }

        public enum BerModeType : byte { FTM = 0, BerMeasRequested = 1 }

        public PnType PnSequence { get; set; }
        public InvertMode InvertPnSequence { get; set; }
        public BerModeType BerMode { get; set; }
        public byte AcquisitionThreshold { get; set; }
        public byte AcquisitionLostThreshold { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)PnSequence);
            w.Write((byte)InvertPnSequence);
            w.Write((byte)BerMode);
            w.Write(AcquisitionThreshold);
            w.Write(AcquisitionLostThreshold);
        }
    }

    /// <summary>Starts the BER log packets, ReportCount samples each.</summary>
    public class SingleEndedBerStartLogging : QualcommCommand
    {
        public byte ReportCount { get; set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write(ReportCount);
        }
    }

    /// <summary>Stops the BER log packets.</summary>
    public class SingleEndedBerStopLogging : QualcommCommand { }

    /// <summary>Starts the synchronous BER count from zero.</summary>
    public class SingleEndedBerClearSyncStatus : QualcommCommand { }

    /// <summary>The synchronous BER count since it was cleared.</summary>
    public class SingleEndedBerGetSyncStatus : QualcommCommand
    {
        public uint TotalBitErrors { get; private set; }
        public uint TotalBits { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            TotalBitErrors = r.ReadUInt32();
            TotalBits = r.ReadUInt32();
        }
    }

    /// <summary>A BER log packet: its samples (frame, slot, block, PN state, errors, bits) and their totals.</summary>
    public class SingleEndedBerLog : QualcommLog
    {
        public struct Sample
        {
            public ushort Frame, Slot, Block;
            public byte PnState;
            public int BitErrors, Bits;
        }

        private List<Sample> samples = new List<Sample>();

        public int NumberOfSamples
        {
            get { return samples.Count; }
        }

        public int TotalBitErrors { get; private set; }
        public int TotalBits { get; private set; }

        protected override void ReadResponse(BinaryReader r)
        {
            samples = new List<Sample>();
            TotalBitErrors = 0;
            TotalBits = 0;
            int count = r.ReadByte();
            for (int i = 0; i < count; i++)
            {
                Sample s = new Sample { Frame = r.ReadUInt16(), Slot = r.ReadUInt16(), Block = r.ReadUInt16(), PnState = r.ReadByte(), BitErrors = r.ReadInt32(), Bits = r.ReadInt32() };
                samples.Add(s);
                TotalBitErrors += s.BitErrors;
                TotalBits += s.Bits;
            }
        }

        public override string ToString()
        {
            return string.Format("NumberOfSamples = {0} | TotalBitErrors = {1} | TotalBits = {2}", NumberOfSamples, TotalBitErrors, TotalBits);
        }

        public string ToString(int sample)
        {
            Sample s = samples[sample];
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", s.Frame, s.Slot, s.Block, s.PnState, s.BitErrors, s.Bits);
        }
    }
}
