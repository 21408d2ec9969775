/*
 * Holds the settings for a CDMA2000 nonsignaling test: which uplink and downlink measurements run,
 * how each result is processed, the limit specs for each, and the downlink channel levels, AWGN
 * and power-control settings. Each setting carries a TestParameter attribute giving its name,
 * units, default and whether it must be present in the data container. Each spec array holds one
 * entry per pair of channel and downlink power. UpdateArraySizes sizes the spec arrays from the
 * Measure flags, ValidateArraySizes checks those sizes, and AutoBuildTestSpecMeasCodes fills in
 * measurement codes from the band and channel. DisableParametersNotBeingUsed enables or disables
 * each process and spec parameter to match the flags, while Channel and LimitIndex use the
 * inherited ChannelIndex and DownlinkPowerIndex to pick the current entries.
 */
using SignalType = ZendaZa.SignalType;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
 /// <summary>
 /// Marked Serializable and given a SerializationInfo constructor, so an instance can pass through
 /// .NET binary serialization with its state restored by the base class.
 /// </summary>
 [Serializable]
 public class Cdma2000NonsignalingParameters : NonsignalingParameters
 {
  /// <summary>
  /// Channels under test. Every downlink power in DownlinkPowersForMeasurements is applied to each
  /// channel, so the per-channel spec arrays need Channels.Length times that many entries. Channel
  /// and TotalChannels index this array directly, so it must not be null when they are read.
  /// </summary>
  [TestParameter(Name = "CHANNEL", Units = "ARFCN", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = ">0",
   DependentParameters = "",
   Description =
    "Array of channels to perform testing on.  Each channel " +
    "is tested at the same specified downlink levels and measurements.")]
  public ushort[] Channels { get; set; }

  /// <summary>
  /// Each Measure flag below decides three things: whether its spec array is sized for every
  /// channel and power pair, whether its process and spec parameters are enabled, and whether a
  /// measurement code is built for it.
  /// </summary>
  [TestParameter(Name = "MEASURE_TX_POWER", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "", Description = "Measure uplink power.")]
  public YesNoParameter MeasureTxPower { get; set; }

  [TestParameter(Name = "MEASURE_TX_CURRENT", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure transmit current.")]
  public YesNoParameter MeasureTxCurrent { get; set; }

  [TestParameter(Name = "MEASURE_FREQ_ERROR", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure uplink frequency error.")]
  public YesNoParameter MeasureFreqError { get; set; }

  [TestParameter(Name = "MEASURE_TIME_ERROR", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure uplink time error.")]
  public YesNoParameter MeasureTimeError { get; set; }

  [TestParameter(Name = "MEASURE_WAVEFORM_QUALITY", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure uplink waveform quality (rho).")]
  public YesNoParameter MeasureWaveformQuality { get; set; }

  [TestParameter(Name = "MEASURE_SPLATTER", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure splatter (uplink sideband suppression).")]
  public YesNoParameter MeasureSplatter { get; set; }

  [TestParameter(Name = "MEASURE_CODE_DOMAIN_POWER", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Measure uplink code domain power.")]
  public YesNoParameter MeasureCodeDomainPower { get; set; }

  [TestParameter(Name = "MEASURE_RSSI", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description =
    "Measure downlink receiver signal strength indicator (RSSI).")]
  public YesNoParameter MeasureRssi { get; set; }

  /// <summary>
  /// Processing settings for the TX power result. This is enabled or disabled together with
  /// TxPowerSpec according to MeasureTxPower.
  /// </summary>
  [TestParameter(Name = "TX_POWER", Units = "dBm", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "", Description = "Uplink power measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcess {
   get;
   set;
  }

  [TestParameter(Name = "TX_CURRENT", Units = "mA", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "", Description = "Uplink current measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters TxCurrentMeasureProcess {
   get;
   set;
  }

  [TestParameter(Name = "FREQ_ERR", Units = "Hz", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink frequency error measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters FreqErrorMeasureProcess {
   get;
   set;
  }

  [TestParameter(Name = "TIME_ERR", Units = "microseconds", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink time error measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters TimeErrorMeasureProcess {
   get;
   set;
  }

  [TestParameter(Name = "WAVEFORM_QUALITY", Units = "%", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink waveform quality measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters
   WaveformQualityMeasureProcess { get; set; }

  [TestParameter(Name = "SPLATTER", Units = "dBc", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink splatter measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters SplatterMeasureProcess {
   get;
   set;
  }

  /// <summary>
  /// Unlike the other measurements, code domain power has a process parameter but no spec array.
  /// MeasureCodeDomainPower therefore toggles only this parameter and is never used when sizing or
  /// validating specs.
  /// </summary>
  [TestParameter(Name = "CODE_DOMAIN_PWR", Units = "dB", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink code domain power measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters
   CodeDomainPowerMeasureProcess { get; set; }

  [TestParameter(Name = "RSSI", Units = "dBm", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Downlink RSSI measure parameters.")]
  public MeasureProcessing.MeasureProcessParameters RssiMeasureProcess {
   get;
   set;
  }

  /// <summary>
  /// Only enabled while AwgnState is On; DisableParametersNotBeingUsed turns it off otherwise.
  /// </summary>
  [TestParameter(Name = "AWGN_LEVEL", Units = "dB", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "AWGN level relative to the downlink total power.")]
  public double AwgnLevel { get; set; }

  [TestParameter(Name = "AWGN_STATE", Units = "", DefaultValue = "Off",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description =
    "State of the AWGN generator.  This turns it on and off.")]
  public OnOffState AwgnState { get; set; }

  /// <summary>
  /// Enabled together with UplinkPowerControl only while ReversePowerControlState is On.
  /// </summary>
  [TestParameter(Name = "EXPECTED_UPLINK_POWER", Units = "dBm",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description =
    "Expected uplink power.  Only needed for closed loop power control.")]
  public double ExpectedUplinkPower { get; set; }

  /// <summary>
  /// The pattern also selects the TX power measurement code. All0 yields the MP code, All1 yields
  /// MT, and Open yields TR or TITD, depending on whether there is a single downlink power or a
  /// single channel.
  /// </summary>
  [TestParameter(Name = "UPLINK_POWER_CONTROL", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description =
    "Power control bit pattern to control the uplink power.  " +
    "This pattern is sent on the downlink.  DUT will ignore these " +
    "control bits if UPLINK_POWER_CONTROL_STATE=Off or " +
    "OVERRIDE_POWER_CONTROL=Yes.")]
  public PowerControlBitsPattern UplinkPowerControl { get; set; }

  [TestParameter(Name = "UPLINK_POWER_CONTROL_STATE", Units = "",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Reverse (uplink) power control state during the connection.  " +
    "Set to off to ignore reverse power control bits to be in open loop mode " +
    "so DUT will go to power level defined by open loop equation.")]
  public OnOffState ReversePowerControlState { get; set; }

  /// <summary>
  /// Uses the same Name, TX_POWER, as TxPowerMeasureProcess; this entry is set apart by its
  /// SpecGroup. When MeasureTxPower is Yes it holds Channels.Length times
  /// DownlinkPowersForMeasurements.Length entries, indexed by LimitIndex.
  /// </summary>
  [TestParameter(Name = "TX_POWER", Units = "dBm", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink channel power spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] TxPowerSpec { get; set; }

  [TestParameter(Name = "TX_CURRENT", Units = "mA", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Transmit current spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] TxCurrentSpec { get; set; }

  [TestParameter(Name = "FREQ_ERROR", Units = "Hz", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink frequency error spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] FreqErrorSpec { get; set; }

  [TestParameter(Name = "TIME_ERROR", Units = "microseconds",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "", Description = "Uplink time error spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] TimeErrorSpec { get; set; }

  [TestParameter(Name = "WAVEFORM_QUALITY", Units = "%",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Uplink waveform quality (rho) spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] WaveformQualitySpec { get; set; }

  /// <summary>
  /// SplatterHighSpec and SplatterLowSpec are both controlled by the single MeasureSplatter flag,
  /// so they are always resized, validated and enabled as a pair.
  /// </summary>
  [TestParameter(Name = "SPLATTER_HIGH", Units = "dBc", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Splatter on high side of channel (uplink sideband " +
    "suppression) spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] SplatterHighSpec { get; set; }

  [TestParameter(Name = "SPLATTER_LOW", Units = "dBc", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Splatter on low side of channel " +
    "(uplink sideband suppression) spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] SplatterLowSpec { get; set; }

  [TestParameter(Name = "RSSI", Units = "dBm", DefaultValue = "",
   SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description = "Downlink receiver signal strength indicator (RSSI) spec.",
   SpecGroup = SpecGroup.RF_Stat_Analysis)]
  public TestSpec[] RssiSpec { get; set; }

  /// <summary>
  /// The pilot, sync and paging levels have defaults and are not required in the data container,
  /// unlike the traffic channel level.
  /// </summary>
  [TestParameter(Name = "F-PILOT_CH_LEVEL", Units = "dB",
   DefaultValue = "-7.0", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = false, ValidRangeList = "",
   DependentParameters = "",
   Description = "F-pilot channel level relative to the " +
    "downlink (forward) total power.")]
  public double PilotChLevel { get; set; }

  [TestParameter(Name = "F-SYNC_CH_LEVEL", Units = "dB",
   DefaultValue = "-16.0", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = false, ValidRangeList = "",
   DependentParameters = "",
   Description = "F-sync channel level relative to the " +
    "downlink (forward) total power.")]
  public double SyncChLevel { get; set; }

  [TestParameter(Name = "F-PAGING_CH_LEVEL", Units = "dB",
   DefaultValue = "-12.0", SiteParameter = false,
   Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
   DependentParameters = "",
   Description = "F-paging channel level relative to the " +
    "downlink (forward) total power.")]
  public double PagingChLevel { get; set; }

  [TestParameter(Name = "F-TRAFFIC_CH_LEVEL", Units = "dB",
   DefaultValue = "", SiteParameter = false, Configurable = true,
   RequiredInDataContainer = true, ValidRangeList = "",
   DependentParameters = "",
   Description =
    "F-traffic channel (F-FCH) level relative to the " +
    "downlink (forward) total power.  Usually -15.6 for RC1 & RC3 and -12.3 for RC2 and RC5.")]
  public double TrafficChLevel { get; set; }

  /// <summary>
  /// Not configurable; it keeps its attribute default unless code sets it.
  /// </summary>
  [TestParameter(Name = "F-TRAFFIC_CH_WALSH_CODE", Units = "",
   DefaultValue = "10", SiteParameter = false,
   Configurable = false, RequiredInDataContainer = false, ValidRangeList = "",
   DependentParameters = "",
   Description = "F-traffic channel (F-FCH) Walsh code.")]
  public int TrafficChWalshCode { get; set; }

  [TestParameter(Name = "F-OCNS_WALSH_CODE", Units = "", DefaultValue = "53",
   SiteParameter = false,
   Configurable = false, RequiredInDataContainer = false, ValidRangeList = "",
   DependentParameters = "",
   Description = "F-OCNS Walsh code.")]
  public int OcnsWalshCode { get; set; }

  // constructors
  public Cdma2000NonsignalingParameters()
  {
  }

  /// <summary>
  /// Deserialization constructor. It adds no state of its own, so every property is restored by the
  /// base class.
  /// </summary>
  public Cdma2000NonsignalingParameters(SerializationInfo info,
   StreamingContext context) : base(info, context)
  {
  }

  // properties
  public int UplinkMeasurementFlags
  {
   // Builds a bit mask from the uplink Measure flags: TX power adds 1, frequency error 2, time
   // error 4, waveform quality 8, splatter 32 and code domain power 64. For example, TX power plus
   // splatter gives 1 | 32 = 33. TX current and RSSI never add a bit here.
   get
   {
    int uplinkMeasurementFlags = 0;
    if (MeasureTxPower == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 1;

    if (MeasureFreqError == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 2;

    if (MeasureTimeError == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 4;

    if (MeasureWaveformQuality == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 8;

    if (MeasureSplatter == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 32;

    if (MeasureCodeDomainPower == YesNoParameter.Yes)
     uplinkMeasurementFlags |= 64;

    return uplinkMeasurementFlags;
   }
  }

  public override bool IsUplinkBeingMeasured
  {
   // True when any uplink measurement, including TX current, is Yes. RSSI is a downlink
   // measurement, so a test with only MeasureRssi set reports false.
   get
   {
    if (MeasureTxPower == YesNoParameter.Yes ||
     MeasureTxCurrent == YesNoParameter.Yes ||
     MeasureFreqError == YesNoParameter.Yes ||
     MeasureTimeError == YesNoParameter.Yes ||
     MeasureWaveformQuality == YesNoParameter.Yes ||
     MeasureSplatter == YesNoParameter.Yes ||
     MeasureCodeDomainPower == YesNoParameter.Yes)
     return true;
    else
     return false;
   }
  }

  public ushort Channel
  {
   // Returns the channel at the inherited ChannelIndex. Once the index reaches the end of Channels
   // it returns ushort.MaxValue instead of throwing, which callers can check for. With three
   // channels, an index of 3 gives 65535.
   get
   {
    if (ChannelIndex < Channels.Length)
     return Channels[ChannelIndex];
    else
     return ushort.MaxValue;
   }
  }

  /// <summary>
  /// Count of channels only; the number of downlink powers is not included.
  /// </summary>
  public override int TotalChannels => Channels.Length;

  /// <summary>
  /// Flattens the pair of channel and downlink power into one spec-array slot, with channels as the
  /// outer order. With 3 downlink powers, ChannelIndex 1 and DownlinkPowerIndex 2 give 1*3+2 = 5.
  /// This matches the channelCount size used in UpdateArraySizes.
  /// </summary>
  public int LimitIndex =>
   ChannelIndex*DownlinkPowersForMeasurements.Length +
   DownlinkPowerIndex;

  /// <summary>
  /// For each spec array, an enabled measurement gets one entry per channel and power pair, and a
  /// disabled one is shrunk to a single entry rather than zero. The arrays therefore always hold at
  /// least one element for the index-0 writes in AutoBuildTestSpecMeasCodes.
  /// </summary>
  public override void UpdateArraySizes()
  {
   // Total slots across all channels and downlink powers. For example, 2 channels and 3 powers
   // give 6.
   int channelCount = Channels.Length*DownlinkPowersForMeasurements.Length;
   if (MeasureTxPower == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(TxPowerSpec), channelCount); // add size
   else
    ModifyParameterArraySize(nameof(TxPowerSpec), 1); // remove

   if (MeasureTxCurrent == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(TxCurrentSpec), channelCount); // add size
   else
    ModifyParameterArraySize(nameof(TxCurrentSpec), 1); // remove

   if (MeasureFreqError == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(FreqErrorSpec), channelCount);
      // add size
   else
    ModifyParameterArraySize(nameof(FreqErrorSpec), 1); // remove

   if (MeasureTimeError == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(TimeErrorSpec), channelCount);
      // add size
   else
    ModifyParameterArraySize(nameof(TimeErrorSpec), 1); // remove

   if (MeasureWaveformQuality == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(
      WaveformQualitySpec),
     channelCount); // add size
   else
    ModifyParameterArraySize(nameof(WaveformQualitySpec), 1); // remove

   // Both splatter sides share one flag, so they are sized together.
   if (MeasureSplatter == YesNoParameter.Yes)
   {
    ModifyParameterArraySize(nameof(SplatterHighSpec), channelCount);
     // add size
    ModifyParameterArraySize(nameof(SplatterLowSpec), channelCount);
     // add size
   }
   else
   {
    ModifyParameterArraySize(nameof(SplatterHighSpec), 1); // remove
    ModifyParameterArraySize(nameof(SplatterLowSpec), 1); // remove
   }

   // RSSI is sized like the uplink specs, one entry per channel and power pair, even though it is
   // a downlink measurement.
   if (MeasureRssi == YesNoParameter.Yes)
    ModifyParameterArraySize(nameof(RssiSpec), channelCount);
   else
    ModifyParameterArraySize(nameof(RssiSpec), 1);
  }

  /// <summary>
  /// Starts from the base class result and message, then clears validSizes for any enabled
  /// measurement whose spec array length differs from the pair count. A disabled measurement is
  /// never checked, so its single leftover entry is not an error.
  /// </summary>
  public override bool ValidateArraySizes(out string errorMessage)
  {
   var validSizes = base.ValidateArraySizes(out errorMessage);

   // Must be computed the same way as in UpdateArraySizes, or arrays sized there would be reported
   // invalid here.
   int channelCount = Channels.Length*DownlinkPowersForMeasurements.Length;
   if (TxPowerSpec.Length != channelCount &&
    MeasureTxPower == YesNoParameter.Yes)
    validSizes = false;

   if (TxCurrentSpec.Length != channelCount &&
    MeasureTxCurrent == YesNoParameter.Yes)
    validSizes = false;

   if (FreqErrorSpec.Length != channelCount &&
    MeasureFreqError == YesNoParameter.Yes)
    validSizes = false;

   if (TimeErrorSpec.Length != channelCount &&
    MeasureTimeError == YesNoParameter.Yes)
    validSizes = false;

   if (WaveformQualitySpec.Length != channelCount &&
    MeasureWaveformQuality == YesNoParameter.Yes)
    validSizes = false;

   if (SplatterHighSpec.Length != channelCount &&
    MeasureSplatter == YesNoParameter.Yes)
    validSizes = false;

   if (SplatterLowSpec.Length != channelCount && MeasureSplatter == YesNoParameter.Yes)
    validSizes = false;

   if (RssiSpec.Length != channelCount && MeasureRssi == YesNoParameter.Yes)
    validSizes = false;

   // Keeps any message the base produced and adds a generic one only if no earlier check wrote
   // one.
   if (!validSizes && string.IsNullOrEmpty(errorMessage))
    errorMessage = "One or more parameter array sizes are invalid.";

   return validSizes;
  }

  /// <summary>
  /// Writes measurement codes of the form "C" + band character + a two-letter kind + a four-digit
  /// channel into the spec entries. For example, channel 384 on TX power with All0 becomes C, the
  /// band character, MP0384. The base codes are built first, and the CDMA codes below overwrite any
  /// base value in the same entries.
  /// </summary>
  protected override void AutoBuildTestSpecMeasCodes()
  {
   base.AutoBuildTestSpecMeasCodes();
   // Band character for this Band under the CDMA signal type; it is the second character of every
   // code below.
   string bandCode =
    TestSpec.GetMeasCodeBandCharacter(SignalType.CDMA, Band);

   // This loop only acts when i is 0, so only the first entry of each spec array and Channels[0]
   // get these codes. TxPowerSpec.Length bounds the loop even for the other arrays, which is safe
   // because UpdateArraySizes leaves every array with at least one entry.
   for (int i = 0; i < TxPowerSpec.Length; ++i)
    if (i == 0)
    {
     if (MeasureTxPower == YesNoParameter.Yes)
     {
      // When the pattern is Open, this branch sets no code; the Open codes are written below
      // instead.
      if (UplinkPowerControl == PowerControlBitsPattern.All0)
      {
       TxPowerSpec[i].MeasCode =
        $"C{bandCode}MP{Channels[i]:0000}";
      }
      else if (UplinkPowerControl == PowerControlBitsPattern.All1)
      {
       TxPowerSpec[i].MeasCode = $"C{bandCode}MT{Channels[i]:0000}";
      }
     }
     if (MeasureTxCurrent == YesNoParameter.Yes)
      TxCurrentSpec[i].MeasCode = $"C{bandCode}CC{Channels[i]:0000}";
     if (MeasureFreqError == YesNoParameter.Yes)
      FreqErrorSpec[i].MeasCode = $"C{bandCode}FT{Channels[i]:0000}";
     if (MeasureTimeError == YesNoParameter.Yes)
      TimeErrorSpec[i].MeasCode = $"C{bandCode}TT{Channels[i]:0000}";
     if (MeasureWaveformQuality == YesNoParameter.Yes)
      WaveformQualitySpec[i].MeasCode = $"C{bandCode}RH{Channels[i]:0000}";
     if (MeasureSplatter == YesNoParameter.Yes)
     {
      SplatterHighSpec[i].MeasCode = $"C{bandCode}HS{Channels[i]:0000}";
      SplatterLowSpec[i].MeasCode = $"C{bandCode}LS{Channels[i]:0000}";
     }
    }

   // With a single downlink power, the slot index equals the channel index, so RssiSpec[c] and
   // TxPowerSpec[c] line up with Channels[c]. With 3 channels this writes slots 0 to 2. The TR
   // code replaces nothing for All0 or All1, because it only runs when the pattern is Open.
   if (DownlinkPowersForMeasurements.Length == 1)
   {
    for (int c = 0; c < Channels.Length; ++c)
    {
     //	effectively only one downlink power with multiple channels
     if (MeasureRssi == YesNoParameter.Yes)
      RssiSpec[c].MeasCode = $"C{bandCode}RI{Channels[c]:0000}";

     if (MeasureTxPower == YesNoParameter.Yes && UplinkPowerControl == PowerControlBitsPattern.Open)
      TxPowerSpec[c].MeasCode = $"C{bandCode}TR{Channels[c]:0000}";
    }
   }

   // With a single channel, the slot index equals the power index. If both this and the block
   // above apply, there is only one slot, and this block runs last, so its RILV or TITD code is
   // the one kept.
   if (Channels.Length == 1)
   {
    for (int p = 0; p < DownlinkPowersForMeasurements.Length; ++p)
    {
     //	effectively only one channel with multiple downlink powers
     if (MeasureRssi == YesNoParameter.Yes)
      RssiSpec[p].MeasCode =
       $"C{bandCode}RILV{Math.Abs(DownlinkPowersForMeasurements[p]):00}";
     if (MeasureTxPower == YesNoParameter.Yes && UplinkPowerControl == PowerControlBitsPattern.Open)
     {
      // Expected open-loop uplink power: the band's turnaround constant minus the downlink power,
      // truncated toward zero by the int cast. For example, a constant of -73 and a downlink power
      // of -60 give -13, which is written as TITD13 because only the magnitude is kept.
      int actualPower = (int) (Conversion.GetCdmaOpenLoopTurnAroundConstant(Band) - DownlinkPowersForMeasurements[p]);
      TxPowerSpec[p].MeasCode =
       $"C{bandCode}TITD{Math.Abs(actualPower):00}";
     }
    }
   }
  }

  /// <summary>
  /// Runs the base version first, so any base decision on the same parameters is replaced here.
  /// Each pair of process and spec parameters is then enabled when its Measure flag is Yes and
  /// disabled when it is No, keyed by the property name.
  /// </summary>
  protected override void DisableParametersNotBeingUsed()
  {
   base.DisableParametersNotBeingUsed();

   // The AWGN level only matters while the generator is on.
   if (AwgnState == OnOffState.Off)
    DisableParameter(Parameters.GetPropertyName(() => AwgnLevel));
   else
    EnableParameter(Parameters.GetPropertyName(() => AwgnLevel));

   // With reverse power control off, the device runs open loop and ignores the control bits, so
   // the pattern and the expected closed-loop power are switched off.
   if (ReversePowerControlState == OnOffState.Off)
   {
    DisableParameter(Parameters.GetPropertyName(() => UplinkPowerControl));
    DisableParameter(Parameters.GetPropertyName(() => ExpectedUplinkPower));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => UplinkPowerControl));
    EnableParameter(Parameters.GetPropertyName(() => ExpectedUplinkPower));
   }

   if (MeasureTxCurrent == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => TxCurrentMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => TxCurrentSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => TxCurrentMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => TxCurrentSpec));
   }

   if (MeasureTxPower == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => TxPowerMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => TxPowerSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => TxPowerMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => TxPowerSpec));
   }

   if (MeasureFreqError == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => FreqErrorMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => FreqErrorSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => FreqErrorMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => FreqErrorSpec));
   }

   if (MeasureTimeError == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => TimeErrorMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => TimeErrorSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => TimeErrorMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => TimeErrorSpec));
   }

   if (MeasureWaveformQuality == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => WaveformQualityMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => WaveformQualitySpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => WaveformQualityMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => WaveformQualitySpec));
   }

   // Code domain power has no spec array, so only its process parameter is toggled.
   if (MeasureCodeDomainPower == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => CodeDomainPowerMeasureProcess));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => CodeDomainPowerMeasureProcess));
   }

   // All three splatter parameters follow the one MeasureSplatter flag.
   if (MeasureSplatter == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => SplatterMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => SplatterHighSpec));
    DisableParameter(Parameters.GetPropertyName(() => SplatterLowSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => SplatterMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => SplatterHighSpec));
    EnableParameter(Parameters.GetPropertyName(() => SplatterLowSpec));
   }

   // RSSI follows its own flag, separate from the uplink measurements.
   if (MeasureRssi == YesNoParameter.No)
   {
    DisableParameter(Parameters.GetPropertyName(() => RssiMeasureProcess));
    DisableParameter(Parameters.GetPropertyName(() => RssiSpec));
   }
   else
   {
    EnableParameter(Parameters.GetPropertyName(() => RssiMeasureProcess));
    EnableParameter(Parameters.GetPropertyName(() => RssiSpec));
   }
  }
 }
}
