/*
 * Describes one waveform file entry: a virtual name, the real file name, its type, usage and
 * segment position, plus optional numbers such as sample rate, AWGN level, RMS and trigger offset.
 * The three constructors fill the same core fields. They differ only in whether total segments and
 * trigger offset come from arguments. CompareTo works as a match test on file name, multi-segment
 * flag and segment index, not as an ordering.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    public class ArbWaveform: IComparable
    {
        public String VirtualFileName { get; set; }
        public String FileName { get; set; }
        public ArbWaveformFileType FileType { get; set; }
        public String Usage { get; set; }
        public bool MultiSegment { get; set; }
        public int SegmentIndex { get; set; }
        public int TotalSegments { get; set; }
        public int LteCrnti { get; set; }
        public double AwgnLevel { get; set; }
        public double SampleRate { get; set; }
        public double SynchronizedMeasurementTriggerOffset { get; set; }
        public double RMS { get; set; }
        public string BluetoothMacAddress { get; set; }

        /// <summary>
        /// The optional numbers start as NaN and LteCrnti as int.MinValue until assigned. This
        /// overload leaves TotalSegments at 0.
        /// </summary>
        public ArbWaveform(String virtualFileName, String fileName, ArbWaveformFileType fileType, String usage, bool multiSegment, int segmentIndex)
        {
            VirtualFileName = virtualFileName;
            FileName = fileName;
            FileType = fileType;
            Usage = usage;
            MultiSegment = multiSegment;
            SegmentIndex = segmentIndex;
            LteCrnti = int.MinValue;
            AwgnLevel = Double.NaN;
            SampleRate = Double.NaN;
            BluetoothMacAddress = null;
            RMS = Double.NaN;
            SynchronizedMeasurementTriggerOffset = Double.NaN; 
        }
        public ArbWaveform(String virtualFileName, String fileName, ArbWaveformFileType fileType, String usage, bool multiSegment, int segmentIndex, int totalSegments)
        {
            VirtualFileName = virtualFileName;
            FileName = fileName;
            FileType = fileType;
            Usage = usage;
            MultiSegment = multiSegment;
            SegmentIndex = segmentIndex;
            LteCrnti = int.MinValue;
            TotalSegments = totalSegments;
            AwgnLevel = Double.NaN;
            SampleRate = Double.NaN;
            BluetoothMacAddress = null;
            RMS = Double.NaN;
            SynchronizedMeasurementTriggerOffset = Double.NaN;
        }

        /// <summary>
        /// This is the only overload that takes SynchronizedMeasurementTriggerOffset from an
        /// argument; the other two set it to NaN.
        /// </summary>
        public ArbWaveform(String virtualFileName, String fileName, ArbWaveformFileType fileType, String usage, bool multiSegment, int segmentIndex, int totalSegments, double synchronizedMeasurementTriggerOffset)
        {
            VirtualFileName = virtualFileName;
            FileName = fileName;
            FileType = fileType;
            Usage = usage;
            MultiSegment = multiSegment;
            SegmentIndex = segmentIndex;
            LteCrnti = int.MinValue;
            TotalSegments = totalSegments;
            AwgnLevel = Double.NaN;
            SampleRate = Double.NaN;
            BluetoothMacAddress = null;
            RMS = Double.NaN;
            SynchronizedMeasurementTriggerOffset = synchronizedMeasurementTriggerOffset;
        }

        /// <summary>
        /// Returns 0 only when FileName, MultiSegment and SegmentIndex all match; VirtualFileName,
        /// TotalSegments and the optional numbers are ignored. A null argument, or a different file
        /// name or multi-segment flag, gives 1. A different segment index gives -1. A
        /// non-ArbWaveform argument makes the cast throw InvalidCastException. File names compare
        /// case-sensitively.
        /// </summary>
        public int CompareTo(object comparingArbWaveformObj)
        {
            if (comparingArbWaveformObj == null)
            {
                return 1;
            }
            else
            {
                ArbWaveform comparingArbWaveform = (ArbWaveform)comparingArbWaveformObj;
                if (FileName != comparingArbWaveform.FileName)
                {
                    return 1;
                }
                if (MultiSegment != comparingArbWaveform.MultiSegment)
                {
                    return 1;
                }
                if (SegmentIndex != comparingArbWaveform.SegmentIndex)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// For example, VirtualFileName "A" and FileName "b.wv" give "A | b.wv".
        /// </summary>
        public override String ToString()
        {
            return VirtualFileName + " | " + FileName;
        }
    }
}
