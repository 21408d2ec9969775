/*
 * Hands out service and instrument interfaces from an ILoader, and defines per-technology signal
 * quality result records. TorlalioLink caches most interfaces per instance under a lock, keyed by
 * simple type name (plus an assembly name for appOptions), so the loader is asked once per key;
 * the new... methods call the loader every time. The loader must be assigned before any of these
 * members is read. Result classes mark unmeasured values with double.MinValue, Create picks the
 * subclass from a SignalType, Merge fills gaps from a second result, and ToLog writes
 * tab-separated rows matching ToLogHeader.
 */
using System;
using ZendaZa;

/// <summary>
/// The cache and its lock are instance fields, so two TorlalioLink instances each load and keep
/// their own copy of every interface, even with the same loader.
/// </summary>
internal abstract class TorlalioLink : ZendaZa.ZendaZa
{
    /// <summary>
    /// Shared by every instance and subclass. It is replaced on each SetStatic call, so the last
    /// call wins.
    /// </summary>
    protected static TorlalioLink torlalio;

    /// <summary>
    /// Supplied by the derived type. SetStatic calls it before any loader is attached to the
    /// returned object.
    /// </summary>
    protected abstract TorlalioLink LoadTorlalio();

    /// <summary>
    /// Must be set before any cached property or new... method is used. Otherwise the load delegate
    /// calls LoadInterface on null and throws inside LoadCached, which adds nothing to the cache,
    /// so a later call tries again.
    /// </summary>
    public ILoader loader { get; set; }

    /// <summary>
    /// The first read of each property like this one calls the loader, and later reads return the
    /// stored object. Reading app twice calls LoadInterface&lt;IApp&gt; once. The key is
    /// typeof(IApp).Name, the bare name without namespace.
    /// </summary>
    public IApp app { get { return CachedInterface<IApp>(); } }

    public IDeviceManager deviceManager { get { return CachedInterface<IDeviceManager>(); } }

    public ISecurity security { get { return CachedInterface<ISecurity>(); } }

    public IThread thread { get { return CachedInterface<IThread>(); } }

    public IUser user { get { return CachedInterface<IUser>(); } }

    public ILocale locale { get { return CachedInterface<ILocale>(); } }

    public IGraphics graphics { get { return CachedInterface<IGraphics>(); } }

    public IFile file { get { return CachedInterface<IFile>(); } }

    public IZip zip { get { return CachedInterface<IZip>(); } }

    public ISerialize serialize { get { return CachedInterface<ISerialize>(); } }

    public INet net { get { return CachedInterface<INet>(); } }

    public IConvert convert { get { return CachedInterface<IConvert>(); } }

    public ILog log { get { return CachedInterface<ILog>(); } }

    public IRsd rsd { get { return CachedInterface<IRsd>(); } }

    public IWeb web { get { return CachedInterface<IWeb>(); } }

    public IAdb adb { get { return CachedInterface<IAdb>(); } }

    public IMessages messages { get { return CachedInterface<IMessages>(); } }

    public IHealthCheck healthCheck { get { return CachedInterface<IHealthCheck>(); } }

    /// <summary>
    /// Instrument drivers use the same cache as the services above: each one is loaded on first
    /// read and then reused by this instance.
    /// </summary>
    public IPowerMeterV3500 powerMeterV3500 { get { return CachedInterface<IPowerMeterV3500>(); } }

    public IPowerSupply_Agilent powerSupplyAgilent { get { return CachedInterface<IPowerSupply_Agilent>(); } }

    public IPowerSupply_Keithley powerSupplyKeithley { get { return CachedInterface<IPowerSupply_Keithley>(); } }

    public ITestSetAgilent8960 testSetAgilent8960 { get { return CachedInterface<ITestSetAgilent8960>(); } }

    public ITestSetCMW500 testSetCMW500 { get { return CachedInterface<ITestSetCMW500>(); } }

    public IDMM_34972A_34901A dmm_34972A_34901A { get { return CachedInterface<IDMM_34972A_34901A>(); } }

    /// <summary>
    /// appName is passed on to the loader as the assembly name, so it selects what gets loaded as
    /// well as forming part of the cache key.
    /// </summary>
    public IAppOptions appOptions(string appName)
    {
        // Cached per interface type and appName, so each appName gets its own instance.
        return CachedInterface<IAppOptions>(appName);
    }

    /// <summary>
    /// Each new... method calls the loader on every call and stores nothing. Whether two callers
    /// get the same object depends only on the loader.
    /// </summary>
    public ICache newcache()
    {
        return loader.LoadInterface<ICache>();
    }

    public ICommServerClient newcommserver()
    {
        return loader.LoadInterface<ICommServerClient>();
    }

    public ICitUser newcituser()
    {
        return loader.LoadInterface<ICitUser>();
    }

    public ICsvFile newcsvfile()
    {
        return loader.LoadInterface<ICsvFile>();
    }

    public ITimedCache newtimedcache()
    {
        return loader.LoadInterface<ITimedCache>();
    }

    public IDownloadRequest newdownloadrequest()
    {
        return loader.LoadInterface<IDownloadRequest>();
    }

    /// <summary>
    /// LoadTorlalio runs before the loader is assigned, so it must not need the loader itself.
    /// </summary>
    public void SetStatic(ILoader loader)
    {
        // The loader is attached to the new static instance, not to this one. This instance's
        // loader property is left as it was.
        torlalio = LoadTorlalio();
        torlalio.loader = loader;
    }

    protected InterfaceType CachedInterface<InterfaceType>()
    {
        // A new LoadObject delegate is built on every call but runs only when the name is missing
        // from the cache.
        return LoadCached<InterfaceType>(typeof(InterfaceType).Name, LoadMethod<InterfaceType>());
    }

    /// <summary>
    /// The cache key combines the type name and the assembly name, so each assembly name used for a
    /// given interface keeps its own instance.
    /// </summary>
    protected InterfaceType CachedInterface<InterfaceType>(string assemblyName)
    {
        // appOptions("Main") uses the key "IAppOptions|Main", which is separate from the bare
        // "IAppOptions" key used by the parameterless overload.
        return LoadCached<InterfaceType>(typeof(InterfaceType).Name + "|" + assemblyName, LoadMethod<InterfaceType>(assemblyName));
    }

    protected LoadObject<InterfaceType> LoadMethod<InterfaceType>()
    {
        // The lambda captures this rather than the current loader value, so the loader is read
        // when the delegate runs, not when it is built.
        return new LoadObject<InterfaceType>(() => loader.LoadInterface<InterfaceType>());
    }

    protected LoadObject<InterfaceType> LoadMethod<InterfaceType>(string assemblyName)
    {
        // Captures assemblyName along with this, so the name given to the loader on a cache miss
        // is the one passed in here.
        return new LoadObject<InterfaceType>(() => loader.LoadInterface<InterfaceType>(assemblyName));
    }

    /// <summary>
    /// The lock makes the check and the add one step, so two threads asking for the same interface
    /// at once load it only once. Entries are keyed by the given name and never removed.
    /// </summary>
    protected InterfaceType LoadCached<InterfaceType>(string name, LoadObject<InterfaceType> load)
    {
        // load() runs while the lock is held, so a slow load blocks every other cached lookup on
        // this instance until it returns.
        lock (cacheLock)
        {
            // A null returned by load is stored like any other value, so that key returns null on
            // every later call and is not loaded again.
            if (!cache.ContainsKey(name))
                cache.Add(name, load());
            // The cast uses the caller's InterfaceType. An entry stored under the same name by a
            // different type would fail here with InvalidCastException.
            return (InterfaceType)cache[name];
        }
    }

    /// <summary>
    /// One lock object per instance, guarding the dictionary below.
    /// </summary>
    private object cacheLock = new object();
    /// <summary>
    /// Values are stored as object and cast back on read. There is no removal, so an entry stays
    /// for the life of the instance.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, object> cache = new System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// The parameterless factory used by LoadCached. It is invoked only on a cache miss.
    /// </summary>
    protected delegate ObjectType LoadObject<ObjectType>();
}

namespace ZendaZa_WCDMA {



/// <summary>
/// Adds EVM, I/Q, spectrum flatness and ACLR to the base power and frequency results. The ACLR part
/// is shared with the WCDMA results through AclrResults.
/// </summary>
public class LteSignalQualityResults : SignalQualityResults
{
    /// <summary>
    /// double.MinValue is the unmeasured mark that IsResultPopulated and ToLog(double) recognise.
    /// The subcarrier indexes are ints, so they use int.MinValue instead.
    /// </summary>
    public LteSignalQualityResults()
    {
        RmsEvm = double.MinValue;
        PeakEvm = double.MinValue;
        IqOriginOffset = double.MinValue;
        IqImbalance = double.MinValue;

        EvmSpectrumFlatnessRange1SubcarrierPowerRipple = double.MinValue;
        EvmSpectrumFlatnessRange2SubcarrierPowerRipple = double.MinValue;
        EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference = double.MinValue;
        EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference = double.MinValue;
        EvmSpectrumFlatnessRange1MaxPowerSubcarrier = int.MinValue;
        EvmSpectrumFlatnessRange1MinPowerSubcarrier = int.MinValue;
        EvmSpectrumFlatnessRange2MaxPowerSubcarrier = int.MinValue;
        EvmSpectrumFlatnessRange2MinPowerSubcarrier = int.MinValue;
        // Defaults to true, unlike the other fields, which start at a sentinel. Merge overwrites
        // it together with the rest of the flatness group.
        EvmSpectrumFlatnessRange2Available = true;
    }

    public double RmsEvm { get; set; }

    public double PeakEvm
    {
        get;
        set;
    }

    public double IqOriginOffset
    {
        get;
        set;
    }

    public double IqImbalance
    {
        get;
        set;
    }
    
    public double EvmSpectrumFlatnessRange1SubcarrierPowerRipple
    {
        get;
        set;
    }

    public double EvmSpectrumFlatnessRange2SubcarrierPowerRipple
    {
        get;
        set;
    }

    public double EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference
    {
        get;
        set;
    }

    public double EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference
    {
        get;
        set;
    }


    /// <summary>
    /// The subcarrier indexes are printed raw by ToString, so an unset one shows as -2147483648.
    /// </summary>
    public int EvmSpectrumFlatnessRange1MaxPowerSubcarrier
    {
        get;
        set;
    }

    public int EvmSpectrumFlatnessRange1MinPowerSubcarrier
    {
        get;
        set;
    }

    public int EvmSpectrumFlatnessRange2MaxPowerSubcarrier
    {
        get;
        set;
    }

    public int EvmSpectrumFlatnessRange2MinPowerSubcarrier
    {
        get;
        set;
    }
    

    /// <summary>
    /// Not read by ToString, ToLog or anything else shown. It is only set here and copied in Merge.
    /// </summary>
    public bool EvmSpectrumFlatnessRange2Available
    {
        get;
        set;
    }

    public AclrResults Aclr
    {
        get;
        set;
    }
    
    /// <summary>
    /// Unlike the WCDMA version, the ACLR text is concatenated onto the format string itself rather
    /// than passed as an argument, so it appears after the flatness lines.
    /// </summary>
    public override string ToString()
    {
        string result = String.Empty;
        if(Aclr != null)
            result = this.Aclr.ToString();

        // RMS EVM, peak EVM and the two I/Q values go through ToLog(double) and print NaN when
        // unset. The four flatness values are passed as they are, so an unset one prints
        // double.MinValue in full.
        return base.ToString() +
                   string.Format("RMS EVM = {0:0.00} %\r\nPeak EVM = {1:0.00} %\r\nI/Q Origin Offset = {2:0.0} dB\r\n" +
                         "I/Q Imbalance = {3:0.0} dB\r\nEVM Spectrum Flatness Range 1 Subcarrier Power Ripple = {4:0.0} dBpp\r\n" +
                         "EVM Spectrum Flatness Range 2 Subcarrier Power Ripple = {5:0.0} dBpp\r\n" +
                         "EVM Spectrum Flatness Max Pwr Range1 - Min Pwr Range2  = {6:0.0} dB\r\n" +
                         "EVM Spectrum Flatness Max Pwr Range2 - Min Pwr Range1  = {7:0.0} dB\r\n" +
                         "EVM Spectrum Flatness Range 1 Max Power Subcarrier = {8}\r\n" +
                         "EVM Spectrum Flatness Range 1 Min Power Subcarrier = {9}\r\n" +
                         "EVM Spectrum Flatness Range 2 Max Power Subcarrier = {10}\r\n" +
                         "EVM Spectrum Flatness Range 2 Min Power Subcarrier = {11}\r\n"+
        result, ToLog(RmsEvm), ToLog(PeakEvm), ToLog(IqOriginOffset), ToLog(IqImbalance),
 EvmSpectrumFlatnessRange1SubcarrierPowerRipple, EvmSpectrumFlatnessRange2SubcarrierPowerRipple,
       EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference, EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference,
    EvmSpectrumFlatnessRange1MaxPowerSubcarrier, EvmSpectrumFlatnessRange1MinPowerSubcarrier, EvmSpectrumFlatnessRange2MaxPowerSubcarrier,
  EvmSpectrumFlatnessRange2MinPowerSubcarrier);
    }

    /// <summary>
    /// Produces ten tab-separated columns in the order of ToLogHeader: error, power, EVM, I/Q
    /// imbalance, I/Q origin offset, frequency error, then four ACLR values. Peak EVM and the
    /// flatness fields are not logged.
    /// </summary>
    public override string ToLog()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(IntegrityError.ToString());
        sb.Append('\t');
        sb.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
        sb.Append('\t');
        sb.AppendFormat("{0:0.00}", ToLog(RmsEvm));

        sb.Append('\t');
        sb.AppendFormat("{0:0.00}", ToLog(IqImbalance));

        sb.Append('\t');
        sb.AppendFormat("{0:0.00}", ToLog(IqOriginOffset));
        sb.Append('\t');
        sb.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));

        // Requires both UTRA arrays to hold at least two entries. Index 1 fills the outer columns
        // and index 0 the inner ones, giving the -10, -5, +5, +10 MHz order of the header.
        if (Aclr != null)
        {
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[1]));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[0]));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[0]));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[1]));
        }
        else
        {
            // Four NaN placeholders keep the row at ten columns, so it still lines up with the
            // header when ACLR is missing.
            sb.Append('\t');
            sb.Append(double.NaN.ToString());
            sb.Append('\t');
            sb.Append(double.NaN.ToString());
            sb.Append('\t');
            sb.Append(double.NaN.ToString());
            sb.Append('\t');
            sb.Append(double.NaN.ToString());
        }


        return sb.ToString();
    }

    /// <summary>
    /// Must list the same columns in the same order as ToLog, so any new logged value has to be
    /// added to both.
    /// </summary>
    public override string ToLogHeader()
    {
        return "IntegrityError\tPower\tEvm\tIqImbalance\tIqOriginOffset\tFrequencyError\tAclr-10MHz\tAclr-5MHz\tAclr+5MHz\tAclr+10MHz";
    }

    /// <summary>
    /// The base fields are merged first. The LTE fields merge only when the other result is also
    /// LteSignalQualityResults; any other type contributes just the base fields.
    /// </summary>
    public override void Merge(SignalQualityResults resultsToMergeWith)
    {
        base.Merge(resultsToMergeWith);
        LteSignalQualityResults wcdmaResultsToMergeWith = resultsToMergeWith as LteSignalQualityResults;
        if (wcdmaResultsToMergeWith != null)
        {
            // Each value is filled in only when this one is unmeasured and the other is measured,
            // so values already present here win.
            if (!this.IsResultPopulated(RmsEvm) && this.IsResultPopulated(wcdmaResultsToMergeWith.RmsEvm))
                this.RmsEvm = wcdmaResultsToMergeWith.RmsEvm;
            if (!this.IsResultPopulated(PeakEvm) && this.IsResultPopulated(wcdmaResultsToMergeWith.PeakEvm))
                this.PeakEvm = wcdmaResultsToMergeWith.PeakEvm;
            if (!this.IsResultPopulated(IqOriginOffset) && this.IsResultPopulated(wcdmaResultsToMergeWith.IqOriginOffset))
                this.IqOriginOffset = wcdmaResultsToMergeWith.IqOriginOffset;
            if (!this.IsResultPopulated(IqImbalance) && this.IsResultPopulated(wcdmaResultsToMergeWith.IqImbalance))
                this.IqImbalance = wcdmaResultsToMergeWith.IqImbalance;
            // The whole flatness group is copied when range 1 ripple is missing here and present
            // there, including range 2 fields that may be unset in the source, so the group comes
            // from a single measurement.
            if (!this.IsResultPopulated(EvmSpectrumFlatnessRange1SubcarrierPowerRipple) && this.IsResultPopulated(wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange1SubcarrierPowerRipple))
            {
                this.EvmSpectrumFlatnessRange1SubcarrierPowerRipple = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange1SubcarrierPowerRipple;
                this.EvmSpectrumFlatnessRange2SubcarrierPowerRipple = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange2SubcarrierPowerRipple;
                this.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference;
                this.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference;
                this.EvmSpectrumFlatnessRange1MaxPowerSubcarrier = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange1MaxPowerSubcarrier;
                this.EvmSpectrumFlatnessRange1MinPowerSubcarrier = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange1MinPowerSubcarrier;
                this.EvmSpectrumFlatnessRange2MaxPowerSubcarrier = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange2MaxPowerSubcarrier;
                this.EvmSpectrumFlatnessRange2MinPowerSubcarrier = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange2MinPowerSubcarrier;
                this.EvmSpectrumFlatnessRange2Available = wcdmaResultsToMergeWith.EvmSpectrumFlatnessRange2Available;
            }
            // Clone uses MemberwiseClone, which copies the array references, so both results then
            // share the same ACLR arrays and a change to an element shows in both.
            if (this.Aclr == null && wcdmaResultsToMergeWith.Aclr != null)
                this.Aclr = (AclrResults)wcdmaResultsToMergeWith.Aclr.Clone();
        }
    }
}

public partial class AclrResults : ICloneable
{
    /// <summary>
    /// Set to double.MinValue by the constructor but not printed by ToString. The results classes
    /// log their own CarrierChannelPower instead.
    /// </summary>
    public double CarrierChannelPower { get; set; }

    /// <summary>
    /// Each array is sized by its Total... count in the constructor. ToString loops to those
    /// counts, so arrays replaced through these setters must be at least that long.
    /// </summary>
    public double[] AclrUpperUtraChannels { get; set; }
    public double[] AclrUpperEutraChannels { get; set; }
    public double[] AclrLowerUtraChannels { get; set; }
    public double[] AclrLowerEutraChannels { get; set; }
    public int TotalUtraOffsetFrequencies { get; set; }
    public int TotalEutraOffsetFrequencies { get; set; }

    /// <summary>
    /// The arrays are zero-filled by C#, so an ACLR value never written stays 0.0 rather than the
    /// MinValue mark and logs as 0.00, not NaN. A negative count throws OverflowException when the
    /// array is created.
    /// </summary>
    public AclrResults(int totalUtraOffsetFrequencies, int totalEutraOffsetFrequencies)
    {
        this.TotalUtraOffsetFrequencies = totalUtraOffsetFrequencies;
        this.TotalEutraOffsetFrequencies = totalEutraOffsetFrequencies;

        this.AclrUpperUtraChannels = new double[totalUtraOffsetFrequencies];
        this.AclrUpperEutraChannels = new double[totalEutraOffsetFrequencies];
        this.AclrLowerUtraChannels = new double[totalUtraOffsetFrequencies];
        this.AclrLowerEutraChannels = new double[totalEutraOffsetFrequencies];

        this.CarrierChannelPower = double.MinValue;
    }

    /// <summary>
    /// With counts (2, 1) this gives six lines: lower UTRA Ch1 and Ch2, upper UTRA Ch1 and Ch2,
    /// then lower and upper E-UTRA Ch1. Channel numbers start at 1, which is the array index plus
    /// one.
    /// </summary>
    public override string ToString()
    {
        string result = String.Empty;
        for (int ndx = 0; ndx < this.TotalUtraOffsetFrequencies; ndx++)
        {
            result += string.Format("ACLR Lower UTRA Ch{0} = {1:0.0} dBc\r\n", ndx + 1, this.AclrLowerUtraChannels[ndx]);
        }
        for (int ndx = 0; ndx < this.TotalUtraOffsetFrequencies; ndx++)
        {
            result += string.Format("ACLR Upper UTRA Ch{0} = {1:0.0} dBc\r\n", ndx + 1, this.AclrUpperUtraChannels[ndx]);
        }
        for (int ndx = 0; ndx < this.TotalEutraOffsetFrequencies; ndx++)
        {
            result += string.Format("ACLR Lower E-UTRA Ch{0} = {1:0.0} dBc\r\n", ndx + 1, this.AclrLowerEutraChannels[ndx]);
        }
        for (int ndx = 0; ndx < this.TotalEutraOffsetFrequencies; ndx++)
        {
            result += string.Format("ACLR Upper E-UTRA Ch{0} = {1:0.0} dBc\r\n", ndx + 1, this.AclrUpperEutraChannels[ndx]);
        }
        return result;
    }

    /// <summary>
    /// Shallow copy: the counts and power are copied, but the four arrays are shared with the
    /// source.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
    /// <summary>
    /// Holds the measurements common to every technology. It is also what Create returns for a
    /// signal type with no specific subclass.
    /// </summary>
    public class SignalQualityResults
    {
        
        /// <summary>
        /// Starting at double.MinValue lets Merge tell an unmeasured value from a real zero
        /// reading.
        /// </summary>
        public SignalQualityResults()
        {
            FrequencyErrorInHz = double.MinValue;
            FrequencyErrorInPpm = double.MinValue;
            CarrierChannelPower = double.MinValue;
            IntegrityError = ZendaZa.TestSetErrorCode.NoError;
        }

        public double CarrierChannelPower
        {
            get;
            set;
        }

        public double FrequencyErrorInHz
        {
            get;
            set;
        }

        public double FrequencyErrorInPpm
        {
            get;
            set;
        }

        /// <summary>
        /// A public field rather than a property. Base Merge keeps the first error it sees.
        /// </summary>
        public TestSetErrorCode IntegrityError;

        /// <summary>
        /// Returns true if the value has been overwritten with actual data
        /// </summary>
        public bool IsResultPopulated(double result)
        {
            // NaN and double.MinValue both count as unmeasured. Any other value, including 0.0 and
            // infinity, counts as populated, so a 0.0 from the instrument is not replaced by
            // Merge.
            if (double.IsNaN(result) || result == double.MinValue)
                return false;
            return true;
        }

        public override string ToString()
        {
            return string.Format("Integrity Error = {0}\r\nChannel Power = {1:0.0} dBm\r\nFrequency Error = {2:0.00} Hz = {3:0.00} ppm\r\n",
            this.IntegrityError,this.ToLog(CarrierChannelPower), this.ToLog(FrequencyErrorInHz), this.ToLog(FrequencyErrorInPpm));
        }

        protected double ToLog(double result)
        {
            // Maps the MinValue mark, NaN and both infinities to NaN, so unset values print as NaN
            // in text and log rows. Infinity is treated as populated by IsResultPopulated but
            // still prints as NaN here.
            if (result == double.MinValue || double.IsNaN(result) || double.IsInfinity(result))
                return double.NaN;
            return result;
        }

        /// <summary>
        /// Four columns, matching the base ToLogHeader. Subclasses build their whole row again
        /// instead of extending this one.
        /// </summary>
        public virtual string ToLog()
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(IntegrityError.ToString());
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInPpm));

            return sb.ToString();
        }
        public virtual string ToLogHeader()
        {
            return "IntegrityError\tPower\tFreqErrorHz\tFreqErrorPpm";
        }

        public static SignalQualityResults Create(SignalType signalType)
        {
            SignalQualityResults results = null;
            // Any of the four WCDMA variants gives WCDMA results. GSM is grouped with CDMA2000 and
            // gets CdmaSignalQualityResults. Any value not listed falls through to the plain base
            // class.
            if (signalType == SignalType.WCDMA || signalType == SignalType.WCDMA_HSDPA ||
                signalType == SignalType.WCDMA_HSPA || signalType == SignalType.WCDMA_HSPA_PLUS)
                results = new WcdmaSignalQualityResults();
            else if (signalType == SignalType.LTE_FDD || signalType == SignalType.LTE_TDD)
                results = new LteSignalQualityResults();
            else if (signalType == SignalType.GSM || signalType == SignalType.CDMA2000)
                results = new CdmaSignalQualityResults();
            else if (signalType == SignalType.TD_SCDMA)
                results = new TdscdmaSignalQualityResults();
            else
                results = new SignalQualityResults();

            return results;
        }

        /// <summary>
        /// resultsToMergeWith must not be null, because its fields are read without a check. The
        /// overrides call this first and pass their argument on unchanged.
        /// </summary>
        public virtual void Merge(SignalQualityResults resultsToMergeWith)
        {
            // The other error is taken only when this one has none, so an existing error is never
            // overwritten by a later one.
            if (IntegrityError == ZendaZa.TestSetErrorCode.NoError &&
                resultsToMergeWith.IntegrityError != ZendaZa.TestSetErrorCode.NoError)
                IntegrityError = resultsToMergeWith.IntegrityError;

            if (!IsResultPopulated(CarrierChannelPower) && IsResultPopulated(resultsToMergeWith.CarrierChannelPower))
                CarrierChannelPower = resultsToMergeWith.CarrierChannelPower;

            if (!IsResultPopulated(FrequencyErrorInHz) && IsResultPopulated(resultsToMergeWith.FrequencyErrorInHz))
                FrequencyErrorInHz = resultsToMergeWith.FrequencyErrorInHz;

            if (!IsResultPopulated(FrequencyErrorInPpm) && IsResultPopulated(resultsToMergeWith.FrequencyErrorInPpm))
                FrequencyErrorInPpm = resultsToMergeWith.FrequencyErrorInPpm;
        }
    }
    /// <summary>
    /// Adds waveform quality, time error and splatter. ToString labels waveform quality as Rho.
    /// </summary>
    public class CdmaSignalQualityResults : SignalQualityResults
    {
        public CdmaSignalQualityResults()
        {
            WaveformQuality = double.MinValue;
            TimeError = double.MinValue;
            SplatterHighSide = double.MinValue;
            SplatterLowSide= double.MinValue;
        }

        public double WaveformQuality{get;set;}

        public double TimeError{get;set;}

        public double SplatterHighSide { get; set; }

        public double SplatterLowSide { get; set; }

        public override string ToString()
        {
            // Low splatter is printed before high. The last line has no trailing line break,
            // unlike the base text.
            return base.ToString() + string.Format("Rho = {0:0.00} %\r\nTimeErr = {1:0.0} usec\r\nSplatter Low = {2:0.0} dBc\r\nSplatter High = {3:0.0} dBc",
                 ToLog(WaveformQuality), ToLog(TimeError), ToLog(SplatterLowSide), ToLog(SplatterHighSide));
        }

        /// <summary>
        /// Seven columns matching ToLogHeader. FrequencyErrorInPpm is not logged here, although the
        /// base row includes it.
        /// </summary>
        public override string ToLog()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(IntegrityError.ToString());
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(WaveformQuality));

            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(TimeError));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(SplatterLowSide));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(SplatterHighSide));
            return sb.ToString();
        }
        public override string ToLogHeader()
        {
            return "IntegrityError\tPower\tRho\tFrequencyError\tTimeError\tSplatterLow\tSplatterHigh";
        }


        /// <summary>
        /// The extra fields merge only when the other result is a CdmaSignalQualityResults, using
        /// the same fill-only-gaps rule as the base.
        /// </summary>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            base.Merge(resultsToMergeWith);
            CdmaSignalQualityResults cdmaResultsToMergeWith = resultsToMergeWith as CdmaSignalQualityResults;
            if (cdmaResultsToMergeWith != null)
            {
                if (!IsResultPopulated(WaveformQuality) && IsResultPopulated(cdmaResultsToMergeWith.WaveformQuality))
                    WaveformQuality = cdmaResultsToMergeWith.WaveformQuality;

                if (!IsResultPopulated(TimeError) && IsResultPopulated(cdmaResultsToMergeWith.TimeError))
                    TimeError = cdmaResultsToMergeWith.TimeError;

                if (!IsResultPopulated(SplatterHighSide) && IsResultPopulated(cdmaResultsToMergeWith.SplatterHighSide))
                    SplatterHighSide = cdmaResultsToMergeWith.SplatterHighSide;

                if (!IsResultPopulated(SplatterLowSide) && IsResultPopulated(cdmaResultsToMergeWith.SplatterLowSide))
                    SplatterLowSide = cdmaResultsToMergeWith.SplatterLowSide;
            }
        }
    }
    public class WcdmaSignalQualityResults : SignalQualityResults
    {
        /// <summary>
        /// All extra measurements start at the MinValue mark. Aclr starts null, so ToLog writes NaN
        /// columns until one is set or merged in.
        /// </summary>
        public WcdmaSignalQualityResults()
        {
            RmsEvm = double.MinValue;
            PeakEvm = double.MinValue;
            IqOriginOffset = double.MinValue;
            IqImbalance = double.MinValue;
            PhaseError= double.MinValue;
            Rssi = double.MinValue;
            Ber = double.MinValue;
        }

        /// <summary>
        /// Root-mean-square of EVM values as a percent
        /// </summary>
        public double RmsEvm {get;set;}

        /// <summary>
        /// Peak EVM as a percent
        /// </summary>
        public double PeakEvm
        {
            get;
            set;
        }

        /// <summary>
        /// I/Q Origin Offset in dB
        /// </summary>
        public double IqOriginOffset
        {
            get;
            set;
        }

        /// <summary>
        /// I/Q Imbalance in dB
        /// </summary>
        public double IqImbalance
        {
            get;
            set;
        }

        /// <summary>
        /// Phase error in degrees
        /// </summary>
        public double PhaseError
        {
            get;
            set;
        }

        /// <summary>
        /// ACLR result
        /// </summary>
        public AclrResults Aclr
        {
            get;
            set;
        }


        /// <summary>
        /// Printed in dBm by ToString but left out of ToLog and its header, as are PeakEvm and Ber.
        /// </summary>
        public double Rssi
        {
            get;
            set;
        }

        public double Ber
        {
            get;
            set;
        }

        /// <summary>
        /// Here the ACLR text is passed as argument {5}, so it sits between phase error and RSSI,
        /// followed by an extra blank line.
        /// </summary>
        public override string ToString()
        {
            string result = String.Empty;
            if(Aclr != null)
                result = this.Aclr.ToString();

            return base.ToString() +
                       string.Format("RMS EVM = {0:0.00} %\r\nPeak EVM = {1:0.00} %\r\nI/Q Origin Offset = {2:0.0} dB\r\n" +
                                     "I/Q Imbalance = {3:0.0} dB\r\nPhase Error = {4:0.0} deg\r\n{5}\r\n" +
                                     "RSSI = {6:0.0} dBm\r\nBER = {7:0.00}%", ToLog(RmsEvm), ToLog(PeakEvm), ToLog(IqOriginOffset), ToLog(IqImbalance), ToLog(PhaseError), result,
                      ToLog(Rssi), ToLog(Ber));
        }

        /// <summary>
        /// Eleven columns matching ToLogHeader; the same as the LTE row plus a phase error column
        /// before frequency error.
        /// </summary>
        public override string ToLog()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(IntegrityError.ToString());
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(RmsEvm));

            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(IqImbalance));

            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(IqOriginOffset));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(PhaseError));
            sb.Append('\t');
            sb.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));

            // As in the LTE row, both UTRA arrays need at least two entries, ordered outer lower,
            // inner lower, inner upper, outer upper.
            if (Aclr != null)
            {
                sb.Append('\t');
                sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[1]));
                sb.Append('\t');
                sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[0]));
                sb.Append('\t');
                sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[0]));
                sb.Append('\t');
                sb.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[1]));
            }
            else
            {
                // NaN placeholders keep the column count equal to the header when no ACLR was
                // measured.
                sb.Append('\t');
                sb.Append(double.NaN.ToString());
                sb.Append('\t');
                sb.Append(double.NaN.ToString());
                sb.Append('\t');
                sb.Append(double.NaN.ToString());
                sb.Append('\t');
                sb.Append(double.NaN.ToString());
            }

            
            return sb.ToString();
        }
        public override string ToLogHeader()
        {
            return "IntegrityError\tPower\tEvm\tIqImbalance\tIqOriginOffset\tPhaseError\tFrequencyError\tAclr-10MHz\tAclr-5MHz\tAclr+5MHz\tAclr+10MHz";
        }

        /// <summary>
        /// Merge results into this, filling in only values that are not yet populated.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to take the missing values from</param>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            base.Merge(resultsToMergeWith);
            // An LteSignalQualityResults is not a WcdmaSignalQualityResults, so merging one in
            // here fills only the base fields.
            WcdmaSignalQualityResults wcdmaResultsToMergeWith = resultsToMergeWith as WcdmaSignalQualityResults;
            if (wcdmaResultsToMergeWith != null)
            {
                if (!IsResultPopulated(RmsEvm) && IsResultPopulated(wcdmaResultsToMergeWith.RmsEvm))
                    RmsEvm = wcdmaResultsToMergeWith.RmsEvm;

                if (!IsResultPopulated(PeakEvm) && IsResultPopulated(wcdmaResultsToMergeWith.PeakEvm))
                    PeakEvm = wcdmaResultsToMergeWith.PeakEvm;

                if (!IsResultPopulated(IqOriginOffset) && IsResultPopulated(wcdmaResultsToMergeWith.IqOriginOffset))
                    IqOriginOffset = wcdmaResultsToMergeWith.IqOriginOffset;

                if (!IsResultPopulated(IqImbalance) && IsResultPopulated(wcdmaResultsToMergeWith.IqImbalance))
                    IqImbalance = wcdmaResultsToMergeWith.IqImbalance;

                if (!IsResultPopulated(PhaseError) && IsResultPopulated(wcdmaResultsToMergeWith.PhaseError))
                    PhaseError = wcdmaResultsToMergeWith.PhaseError;

                if (!IsResultPopulated(Rssi) && IsResultPopulated(wcdmaResultsToMergeWith.Rssi))
                    Rssi = wcdmaResultsToMergeWith.Rssi;

                if (!IsResultPopulated(Ber) && IsResultPopulated(wcdmaResultsToMergeWith.Ber))
                    Ber = wcdmaResultsToMergeWith.Ber;

                // Shallow clone: the ACLR arrays end up shared with the source result.
                if (this.Aclr == null && wcdmaResultsToMergeWith.Aclr != null)
                    this.Aclr = (AclrResults)wcdmaResultsToMergeWith.Aclr.Clone();

            }
        }
    }
}
