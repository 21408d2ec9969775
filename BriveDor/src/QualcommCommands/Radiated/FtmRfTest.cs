using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace QualcommCommands
{
    // The phone's FTM RF test commands the LTE/NR radiated quality steps send, written from their
    // callers: a technology, a subscription and property collections. Each collection goes to the phone as
    // "Name=Value;..." of the properties the caller set; the phone answers its filled properties the same way.

    /// <summary>The values every FTM RF test command shares.</summary>
    public abstract class FtmRfTestCommand : QualcommCommand
    {
        public enum SubscriptionIdType : byte { Sub0 = 0 }

        /// <summary>The antenna path as a number, or the one the radio allocation answers.</summary>
        public enum AntennaPathType { Use_RRA_CommandResponse = -1, DefaultPath = 0 }

        public enum ContinuousModeType { ContinuousModeFull = 1 }

        public enum MeasurementOnState { Off = 0, On = 1 }

        public enum LteBandwidthType { _10MHz = 3 }

        public enum Nr5gBandwidthType { _10MHz = 10, _40MHz = 40, _100MHz = 100 }

        public enum Nr5gSubCarrierSpace { _30kHz = 30 }

        public enum UplinkModulationType { QPSK = 0 }

        public enum LteTxWaveformType { PUSCH = 0 }

        public enum NR5GTxWaveformType { PUSCH = 0, DftsOfdm = 1 }

        public enum GsmTxWaveformType { PUSCH = 0 }

        public SignalType Technology { get; set; }
        public SubscriptionIdType SubscriptionId { get; set; }

        protected abstract IList<object> Collections { get; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((int)Technology);
            w.Write((byte)SubscriptionId);
            w.Write((byte)Collections.Count);
            foreach (object collection in Collections)
            {
                List<string> fields = new List<string>();
                foreach (PropertyInfo property in collection.GetType().GetProperties())
                {
                    object value = property.GetValue(collection, null);
                    if (value != null)
                        fields.Add(property.Name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                w.Write(string.Join(";", fields));
            }
        }

        /// <summary>The phone's answer: per collection the properties it filled.</summary>
        protected override void ReadResponse(BinaryReader r)
        {
            if (r.BaseStream.Position == r.BaseStream.Length)
                return;
            int count = r.ReadByte();
            for (int i = 0; i < count && i < Collections.Count; i++)
            {
                foreach (string field in r.ReadString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = field.Split('=');
                    PropertyInfo property = Collections[i].GetType().GetProperty(pair[0]);
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(Collections[i], Convert.ChangeType(pair[1], type, CultureInfo.InvariantCulture), null);
                }
            }
        }
    }

    /// <summary>An FTM RF test command with property collections of type T.</summary>
    public abstract class FtmRfTestCommand<T> : FtmRfTestCommand where T : new()
    {
        public List<T> Properties { get; private set; } = new List<T>();

        public T AddPropertyCollection()
        {
            T collection = new T();
            Properties.Add(collection);
            return collection;
        }

        protected override IList<object> Collections
        {
            get { return Properties.ConvertAll(p => (object)p); }
        }

        public override object Clone()
        {
            FtmRfTestCommand<T> copy = (FtmRfTestCommand<T>)base.Clone();
            copy.Properties = new List<T>(Properties);
            return copy;
        }
    }

    /// <summary>Asks the phone which RF device, signal path, antenna path and PLL to use for each carrier.</summary>
    public partial class RecommendedRadioAllocation : FtmRfTestCommand<RecommendedRadioAllocation.PropertyCollection>
    {
        public enum RxTxIndicatorType { Rx = 0, Tx = 1, RecommendedAllocation = 2 }

        public enum ReasonType { InitialAllocation = 0, FtmRrc = 1, FtmDiversity = 2 }

        public enum ResourceType { RxResource = 0, RxPath = 1, RxDiversityPath = 2 }

        public class PropertyCollection
        {
            public FtmRfTestCommand.SubscriptionIdType SubscriptionIndex { get; set; }
            public SignalType? Signal { get; set; }
            public long? CarrierIndex { get; set; }
            public RfBand? Band { get; set; }
            public long? Channel { get; set; }
            public FtmRfTestCommand.LteBandwidthType? Bandwidth { get; set; }
            public FtmRfTestCommand.Nr5gBandwidthType? Bandwidth5G { get; set; }
            public FtmRfTestCommand.Nr5gSubCarrierSpace? SubCarrierSpacing { get; set; }
            public RxTxIndicatorType? RxTxIndicator { get; set; }
            public RfChainType? ChainIndex { get; set; }
            public ReasonType? ReasonType { get; set; }
            public ResourceType? ResourceType { get; set; }
            public long? RfmDevice { get; set; }
            public long? SignalPath { get; set; }
            public long? AntennaPath { get; set; }
            public long? PLLID { get; set; }
        }
    }

    /// <summary>Tunes the phone's receivers and transmitters; the phone answers each carrier's centre frequency (kHz).</summary>
    public class RadioConfig : FtmRfTestCommand<RadioConfig.PropertyCollection>
    {
        /// <summary>The antenna path value meaning "take the radio allocation's".</summary>
        public const int DoNotUseAntennaPath = (int)AntennaPathType.Use_RRA_CommandResponse;

        public static long ToAntennaPath(AntennaPathType antennaPath)
        {
            return (long)antennaPath;
        }

        public class PropertyCollection
        {
            public long? RxCarrierIndex { get; set; }
            public long? TxCarrierIndex { get; set; }
            public long? PrimaryRfmDevice { get; set; }
            public long? PrimarySignalPath { get; set; }
            public long? PrimaryAntennaPath { get; set; }
            public long? DiversityRfmDevice { get; set; }
            public long? DiversitySignalPath { get; set; }
            public long? DiversityAntennaPath { get; set; }
            public long? PLLID { get; set; }
            public long? DiversityPLLID { get; set; }
            public RfBand? Band { get; set; }
            public long? Channel { get; set; }
            public ContinuousModeType? ContinuousMode { get; set; }
            public LteBandwidthType? Bandwidth { get; set; }
            public Nr5gBandwidthType? Bandwidth5G { get; set; }
            public Nr5gSubCarrierSpace? SubCarrierSpacing { get; set; }
            public long? SubTechnology { get; set; }
            public long? SubframSymbolConfigaration { get; set; }
            public long? RxTxOffset { get; set; }
            public long? CenterFrequency { get; set; }
        }
    }

    /// <summary>Turns a configured transmitter on or off at a power and waveform.</summary>
    public class TxControl : FtmRfTestCommand<TxControl.PropertyCollection>
    {
        public enum ActionType { DisableTx = 0, EnableTx = 1 }

        public class PropertyCollection
        {
            public ActionType? TxAction { get; set; }
            public long? TxCarrierIndex { get; set; }
            public long? RfmDevice { get; set; }
            public double? TxPower { get; set; }
            public NR5GTxWaveformType? Nr5gTxWaveform { get; set; }
            public LteTxWaveformType? LteTxWaveform { get; set; }
            public GsmTxWaveformType? GsmTxWaveform { get; set; }
            public long? LteStartResourceBlock { get; set; }
            public long? LteNumberOfResourceBlocks { get; set; }
            public UplinkModulationType? TxModulation { get; set; }
            public long? LteNetworkSignalingValue { get; set; }
        }
    }

    /// <summary>Measures a configured receiver: the level (RxAgc, dBm) and what else is asked.</summary>
    public class RxMeasure : FtmRfTestCommand<RxMeasure.PropertyCollection>
    {
        public class PropertyCollection
        {
            public long? RxCarrierIndex { get; set; }
            public long? RfmDevice { get; set; }
            public long? SignalPath { get; set; }
            public double? ExpectedRxAgc { get; set; }
            public MeasurementOnState? MeasureRxAgc { get; set; }
            public MeasurementOnState? MeasureEstimatedSensitivity { get; set; }
            public MeasurementOnState? ReportLnaGainState { get; set; }
            public MeasurementOnState? MeasurePeakFrequency { get; set; }
            public long? OverrideLnaGainState { get; set; }
            public double RxAgc { get; set; } = double.NaN;
            public double EstimatedSensitivity { get; set; } = double.NaN;
            public long? LnaGainState { get; set; }
            public long? PeakFrequency { get; set; }
        }
    }

    /// <summary>Reads (or writes) a register of an RF front-end device on the phone's RFFE bus.</summary>
    public class RffeReadWrite : QualcommCommand
    {
        public enum ActionType : byte { Read = 0 }

        public enum ModeType : byte { Normal = 0 }

        public enum SpeedType : byte { Normal = 0 }

        public ActionType Action { get; set; }
        public ModeType Mode { get; set; }
        public SpeedType Speed { get; set; }
        public uint Channel { get; set; }
        public uint SlaveId { get; set; }
        public ushort Address { get; set; }
        public byte ReadData { get; private set; }

        protected override void WriteRequest(BinaryWriter w)
        {
            w.Write((byte)Action);
            w.Write((byte)Mode);
            w.Write((byte)Speed);
            w.Write((byte)Channel);
            w.Write((byte)SlaveId);
            w.Write(Address);
        }

        protected override void ReadResponse(BinaryReader r)
        {
            if (r.BaseStream.Position < r.BaseStream.Length)
                ReadData = r.ReadByte();
        }
    }
}

namespace testapplication
{
    /// <summary>When a step does an optional action (e.g. reading the RF front-end states).</summary>
    public enum WhenToDoAction
    {
        Never,
        Always,
        OnFailedExpectedLimits,
        OnPassedExpectedLimits,
        AtStartOfTest,
    }
}
