/*
 * Models a list-mode RF power measurement sweep. ListMeasurementStep holds the timing and the
 * uplink and downlink parameters of one sweep step. ListMeasurementParameterSet captures the step
 * length, delay, measurement length and filter for one indexed set, which must be below 32, and
 * records the step it starts at. IsNewMeasurementParameterSetNeeded compares a step with its
 * predecessor to decide when another set is required. Trigger picks an application, source,
 * threshold and gap from the signal and the setup scheme. Sets and triggers become instrument
 * command strings through ToCommandStack, and steps and sets produce tab-separated log rows
 * matching their ToLogHeader columns.
 */
using System.Diagnostics;
using BriveDor;
using System;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    #region [ListMeasurementStep]
    /// <summary>
    /// One step of the sweep; all times are integers measured from the sweep start, and the end and
    /// guard-band values are derived on read rather than stored.
    /// </summary>
    internal class ListMeasurementStep
    {
        #region [Property Accessors]
        public int Index { get; set; }
        public int StepLength { get; set; }
        public int MeasurementDelay { get; set; }
        public int MeasurementLength { get; set; }
        public int StepStartTime { get; set; }
        /// <summary>
        /// Worked example: StepStartTime 1000, StepLength 500, MeasurementDelay 100,
        /// MeasurementLength 300 gives StepEndTime 1500, MeasurementStartTime 1100,
        /// MeasurementEndTime 1400 and MeasurementTrailingGuardBand 100.
        /// </summary>
        public int StepEndTime { get { return StepStartTime + StepLength; } }
        public int MeasurementStartTime { get { return StepStartTime + MeasurementDelay; } }
        public int MeasurementEndTime { get { return StepStartTime + MeasurementDelay + MeasurementLength; } }
        /// <summary>
        /// Goes negative when delay plus measurement length exceeds the step length; nothing here
        /// rejects that.
        /// </summary>
        public int MeasurementTrailingGuardBand { get { return StepLength - MeasurementLength - MeasurementDelay; } }
        public UplinkParameter Uplink { get; set; }
        public DownlinkParameter Downlink { get; set; }
        public ListMeasurementParameterSet MeasurementParameterSet { get; set; }
        public bool TechnologyLicenseAvailable { get; set; }
        public bool IsTriggerNeeded { get; set; }
        #endregion [Property Accessors]

        #region [Constructors]
        /// <summary>
        /// Index starts at -1 instead of the default 0; every other value keeps its type default.
        /// </summary>
        public ListMeasurementStep()
        {
            Index = -1;
            IsTriggerNeeded = false;
        }

        /// <summary>
        /// Measurement delay and length come from the uplink parameter; with a null uplink both
        /// stay 0. StepStartTime, MeasurementParameterSet and the flags are left for the caller to
        /// set afterwards.
        /// </summary>
        public ListMeasurementStep(int index, int stepLength, UplinkParameter uplinkParameter, DownlinkParameter downlinkParameter)
        {
            Index = index;
            StepLength = stepLength;
            if (uplinkParameter != null)
            {
                MeasurementLength = uplinkParameter.MeasurementLength;
                MeasurementDelay = uplinkParameter.MeasurementDelay;
            }
            Uplink = uplinkParameter;
            Downlink = downlinkParameter;
        }
        #endregion [Constructors]

        #region [Utilities]
        public override string ToString()
        {
            return string.Format("Index={0} | StepStartTime={1} | StepEndTime={2} | MeasurementStartTime={3} | MeasurementEndTime={4}",
                                 Index, StepStartTime, StepEndTime, MeasurementStartTime, MeasurementEndTime);
        }

        /// <summary>
        /// Builds one tab-separated row: five timing fields, then uplink and downlink fields, or
        /// four "--" placeholder fields for whichever side is null, then the parameter set's fields
        /// only when one is attached.
        /// </summary>
        public string ToLog()
        {
            string logString = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", Index, StepStartTime, StepEndTime, MeasurementStartTime, MeasurementEndTime);
            if (Uplink == null)
            {
                logString = string.Format("{0}\t--\t--\t--\t--", logString);
            }
            else
            {
                logString = string.Format("{0}\t{1}", logString, Uplink.ToLog());
            }
            if (Downlink == null)
            {
                logString = string.Format("{0}\t--\t--\t--\t--", logString);
            }
            else
            {
                logString = string.Format("{0}\t{1}", logString, Downlink.ToLog());
            }
            if (MeasurementParameterSet != null)
            {
                logString = string.Format("{0}\t{1}", logString, MeasurementParameterSet.ToLog());
            }
            return logString;
        }

        /// <summary>
        /// Column names for the rows written by ToLog, composed from the header methods of the
        /// uplink, downlink and parameter set types in the same order.
        /// </summary>
        public static string ToLogHeader()
        {
            return string.Format("StepIndex\tStepStartTime\tStepEndTime\tMeasStartTime\tMeasEndTime\t{0}\t{1}\t{2}",
                                 UplinkParameter.ToLogHeader(), DownlinkParameter.ToLogHeader(), ListMeasurementParameterSet.ToLogHeader());
        }
        #endregion [Utilities]
    }
    #endregion [ListMeasurementStep]

    #region [ListMeasurementParameterSet]
    /// <summary>
    /// One indexed parameter set: the timing and filter settings shared by a run of steps, starting
    /// at StartingStepIndex.
    /// </summary>
    internal class ListMeasurementParameterSet
    {
        #region [Property Accessors]
        public int Index;
        public int StepLength { get; set; }
        public int MeasurementDelay { get; set; }
        public int MeasurementLength { get; set; }
        public int StartingStepIndex;
        public FilterType Filter { get; set; }
        public GaussianFilterBandwidthValue GaussianFilterBandwidth { get; set; }
        public BandpassFilterBandwidthValue BandpassFilterBandwidth { get; set; }
        #endregion [Property Accessors]

        #region [Constructors]
        /// <summary>
        /// Copies the timing from the step and chooses the filter from the uplink signal type, so
        /// uplinkParameter must not be null. Index 32 or above throws a critical TestSetException,
        /// which keeps indices in the range 0 to 31.
        /// </summary>
        internal ListMeasurementParameterSet(int index, ListMeasurementStep step, UplinkParameter uplinkParameter, MeasurementSetupScheme measurementScheme)
        {
            if (index >= 32)
            {
                throw new TestSetException(TestSetErrorCode.ListMeasurementInitiateFailure,
                                           "This list measurement sweep configuration requires more than 32 measurement parameter sets (re-configures) due to step " +
                                           "length, measure length and/or signal type changes within the sweep.  The CMW500 only supports up to 32 measurement " +
                                           "parameter sets.  Please check the list measurement configuration parameters.",
                                           TraceEventType.Critical);
            }
            Index = index;
            StartingStepIndex = step.Index;
            StepLength = step.StepLength;
            MeasurementDelay = step.MeasurementDelay;
            MeasurementLength = step.MeasurementLength;
            switch (uplinkParameter.Signal)
            {
                case SignalType.WCDMA:
                case SignalType.WCDMA_HSPA_PLUS:
                case SignalType.WcdmaDlIqCal:
                    // The WCDMA filter is used only for the Dctransmit scheme; any other scheme
                    // gets a bandpass filter. The 5 MHz bandpass width is set in both cases.
                    if (measurementScheme == MeasurementSetupScheme.Dctransmit)
                    {
                        Filter = FilterType.WCDMa;
                    }
                    else
                    {
                        Filter = FilterType.BANDpass;
                    }
                    BandpassFilterBandwidth = BandpassFilterBandwidthValue._5MHz;
                    break;
                case SignalType.CDMA:
                case SignalType.CdmaH1:
                case SignalType.CdmaTl58:
                case SignalType.EVDO_REV0:
                    // CDMA and TD-SCDMA filters take no bandwidth here, so both bandwidth
                    // properties keep their default values.
                    Filter = FilterType.CDMA;
                    break;
                case SignalType.LTE_FDD:
                case SignalType.LTE_TDD:
                    Filter = FilterType.BANDpass;
                    // Uplink Bandwidth is scaled by 1E6 to the Hz values the enum holds; for
                    // example, 1.4 becomes 1400000 before the lookup.
                    BandpassFilterBandwidth = ConvertSignalBandwidthToBandpassBandwidth((int)(uplinkParameter.Bandwidth * 1E6));
                    break;
                case SignalType.TD_SCDMA:
                    Filter = FilterType.TDSCdma;
                    break;
                case SignalType.GSM:
                case SignalType.EDGE:
                    Filter = FilterType.GAUSs;
                    GaussianFilterBandwidth = GaussianFilterBandwidthValue._1MHz;
                    break;
                case SignalType.Nb:
                    Filter = FilterType.BANDpass;
                    BandpassFilterBandwidth = BandpassFilterBandwidthValue._2MHz;
                    break;
                // Any signal not listed above gets a bandpass filter sized from its uplink
                // bandwidth, the same way as LTE.
                default:
                    Filter = FilterType.BANDpass;
                    BandpassFilterBandwidth = ConvertSignalBandwidthToBandpassBandwidth((int)(uplinkParameter.Bandwidth * 1E6));
                    break;
            }
        }

        /// <summary>
        /// Walks the enum values in the order Enum.GetValues returns them, which is ascending by
        /// unsigned value, and returns the first one that is at least the requested bandwidth. In
        /// effect that is the smallest filter wide enough. If no member is large enough, the result
        /// is None.
        /// </summary>
        private BandpassFilterBandwidthValue ConvertSignalBandwidthToBandpassBandwidth(int bandwidthToConvert)
        {
            BandpassFilterBandwidthValue bandpassFilterBandwidth = BandpassFilterBandwidthValue.None;
            var eachBandpassFilterBandwidthValue = Enum.GetValues(typeof(BandpassFilterBandwidthValue));
            for (int index = 0; index < eachBandpassFilterBandwidthValue.Length; ++index)
            {
                // Each boxed enum value is unboxed as uint, so the comparison below is between an
                // int and a uint.
                var possibleBandwidth = (uint)eachBandpassFilterBandwidthValue.GetValue(index);
                if (bandwidthToConvert <= possibleBandwidth)
                {
                    bandpassFilterBandwidth = (BandpassFilterBandwidthValue)possibleBandwidth;
                    break;
                }
            }
            return bandpassFilterBandwidth;
        }

        /// <summary>
        /// Sets every field directly without the 32-set check or any signal lookup;
        /// StartingStepIndex stays 0.
        /// </summary>
        public ListMeasurementParameterSet(int index, int stepLength, int measurementDelay, int measurementLength, FilterType filter,
                                           BandpassFilterBandwidthValue bandpassFilterBandwidth, GaussianFilterBandwidthValue gaussianFilterBandwidth)
        {
            Index = index;
            StepLength = stepLength;
            MeasurementDelay = measurementDelay;
            MeasurementLength = measurementLength;
            Filter = filter;
            BandpassFilterBandwidth = bandpassFilterBandwidth;
            GaussianFilterBandwidth = gaussianFilterBandwidth;
        }
        #endregion [Constructors]

        #region [Utilities]
        /// <summary>
        /// Emits the per-set commands addressed by Index, with times formatted as whole numbers
        /// plus ".0us". For example, Index 3 and StepLength 500 produce
        /// "CONF:GPRF:MEAS:POW:PSET:SLEN 3,500.0us".
        /// </summary>
        public CommandStack ToCommandStack()
        {
            CommandStack commandStack = new CommandStack();

            commandStack.Add(string.Format("CONF:GPRF:MEAS:POW:PSET:SLEN {0},{1}.0us", Index, StepLength));
            commandStack.Add(string.Format("CONF:GPRF:MEAS:POW:PSET:MLEN {0},{1}.0us", Index, MeasurementLength));
            // The measurement delay is sent as the set's trigger offset, so measurement begins
            // that long after the step's trigger.
            commandStack.Add(string.Format("TRIG:GPRF:MEAS:POW:PSET:OFFS {0},{1}.0us", Index, MeasurementDelay));
            // The filter enum's member name is written straight into the command text, so those
            // names must match the instrument's keywords.
            commandStack.Add(string.Format("CONF:GPRF:MEAS:POW:PSET:FILT:TYPE {0},{1}", Index, Filter));
            // Only bandpass and Gaussian filters carry a bandwidth command; the value is the enum
            // cast to int and sent in Hz.
            switch (Filter)
            {
                case FilterType.BANDpass:
                    commandStack.Add(string.Format("CONF:GPRF:MEAS:POW:PSET:FILT:BAND:BWID {0},{1}Hz", Index, (int)BandpassFilterBandwidth));
                    break;
                case FilterType.GAUSs:
                    commandStack.Add(string.Format("CONF:GPRF:MEAS:POW:PSET:FILT:GAUS:BWID {0},{1}Hz", Index, (int)GaussianFilterBandwidth));
                    break;
            }
            return commandStack;
        }

        /// <summary>
        /// The bandwidth column shows the enum name of whichever width the current filter uses, and
        /// "--" for filters that have no bandwidth.
        /// </summary>
        public string ToLog()
        {
            string filterBandwidth = "--";
            switch (Filter)
            {
                case FilterType.BANDpass:
                    filterBandwidth = BandpassFilterBandwidth.ToString();
                    break;
                case FilterType.GAUSs:
                    filterBandwidth = GaussianFilterBandwidth.ToString();
                    break;
            }
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", Index, StepLength, MeasurementDelay, MeasurementLength, Filter, filterBandwidth);
        }

        public static string ToLogHeader()
        {
            return "ParaSetIndex\tParaSetStepLength\tParaSetMeasDelay\tParaSetMeasLength\tParaSetFilter\tParaSetFilterBandwidth";
        }

        /// <summary>
        /// Returns true only when setToCompare is not null and its filter, both filter bandwidths,
        /// delay, measurement length and step length all match. Index and StartingStepIndex are not
        /// compared, so two sets at different positions can still be equal.
        /// </summary>
        public bool EqualMeasurementParameters(ListMeasurementParameterSet setToCompare)
        {
            bool areParameterSetsEqual = false;
            if (setToCompare != null)
            {
                areParameterSetsEqual = true;
                // Both bandwidths are compared even when the filter uses neither, so sets that
                // differ only in an unused width count as unequal.
                if (BandpassFilterBandwidth != setToCompare.BandpassFilterBandwidth)
                {
                    areParameterSetsEqual = false;
                }
                else if (Filter != setToCompare.Filter)
                {
                    areParameterSetsEqual = false;
                }
                else if (GaussianFilterBandwidth != setToCompare.GaussianFilterBandwidth)
                {
                    areParameterSetsEqual = false;
                }
                else if (MeasurementDelay != setToCompare.MeasurementDelay)
                {
                    areParameterSetsEqual = false;
                }
                else if (MeasurementLength != setToCompare.MeasurementLength)
                {
                    areParameterSetsEqual = false;
                }
                else if (StepLength != setToCompare.StepLength)
                {
                    areParameterSetsEqual = false;
                }
            }
            return areParameterSetsEqual;
        }

        /// <summary>
        /// A new set is needed for the first step (a null previousStep) or when step length,
        /// measurement delay or measurement length changes. A change of uplink signal type also
        /// needs one, but only when both steps have an uplink. nextStep must not be null once
        /// previousStep is set.
        /// </summary>
        public static bool IsNewMeasurementParameterSetNeeded(ListMeasurementStep previousStep, ListMeasurementStep nextStep)
        {
            bool isNeeded = false;
            if (previousStep == null)
            {
                isNeeded = true;
            }
            else
            {
                if (nextStep.StepLength != previousStep.StepLength)
                {
                    isNeeded = true;
                }
                else if (nextStep.MeasurementDelay != previousStep.MeasurementDelay)
                {
                    isNeeded = true;
                }
                else if (nextStep.MeasurementLength != previousStep.MeasurementLength)
                {
                    isNeeded = true;
                }
                else if (nextStep.Uplink != null && previousStep.Uplink != null && nextStep.Uplink.Signal != previousStep.Uplink.Signal)
                {
                    isNeeded = true;
                }
            }
            return isNeeded;
        }
        #endregion [Utilities]
    }
    #endregion [ListMeasurementParameterSet]

    #region [Trigger]
    /// <summary>
    /// Trigger settings for one measurement, built once from the signal and scheme in the
    /// constructor and then turned into commands by ToCommandStack.
    /// </summary>
    internal class Trigger : System.IComparable
    {
        #region [Enums]
        /// <summary>
        /// Mode member names are written verbatim into the mode command.
        /// </summary>
        public enum ModeType { ONCE, SWE, ALL, PRES }
        public enum SourceType { FreeRun, FreeRunFastSync, IfPower, GprfGen1WaveformMarker2, GprfGen1WaveformMarker4 }
        public enum SlopeType { Rising, Falling }
        #endregion [Enums]

        #region [Property Accessors]
        /// <summary>
        /// Built only so the constructor can ask whether the signal is bursting; band and
        /// frequencies are left unset.
        /// </summary>
        private UplinkParameter SignalParameters { get; set; }
        public CommandApplication Application { get; set; }
        public CommandMeasurementType MeasurementType { get; set; }
        public SourceType Source { get; set; }
        public ModeType Mode { get; set; }
        public double Threshold { get; set; }
        public int Offset { get; set; }
        public SlopeType Slope { get; set; }
        public int MinimumGap { get; set; }
        #endregion [Property Accessors]

        #region [Constructor]
        /// <summary>
        /// Starts from free-run GPRF power defaults, then the scheme decides the source.
        /// Unmodulated and triggered schemes use IF power, Dctransmit uses the generator marker 2,
        /// and every other scheme keeps the free-run defaults unless the mode is coordinated.
        /// Threshold and minimum gap are adjusted only when the final source is IF power.
        /// </summary>
        public Trigger(SignalType signal, MeasurementSetupScheme measurementSetupScheme, MeasurePowerMode mode, MeasurementCoordinationType measurementCoordination,
                       Modulation modulation, SignalBurstingStateType signalBurstingState, int stepLength, double minExpectedPower, double maxExpectedPower, double userMargin)
        {
            Threshold = -25;
            Offset = 0;
            Source = SourceType.FreeRun;
            Slope = SlopeType.Rising;
            Application = CommandApplication.GPRF;
            MeasurementType = CommandMeasurementType.POW;
            MinimumGap = 100;
            Mode = ModeType.PRES;
            // Any modulation other than CW marks the signal as modulated.
            SignalParameters = new UplinkParameter(signal, RfBand.NONE, double.NaN, double.NaN, modulation != Modulation.CW, signalBurstingState, null);
            switch (measurementSetupScheme)
            {
                case MeasurementSetupScheme.UnmodulatedRmsPower:
                case MeasurementSetupScheme.UnmodulatedPeakPower:
                case MeasurementSetupScheme.TriggeredRmsPower:
                case MeasurementSetupScheme.TriggeredPeakPower:
                    Source = SourceType.IfPower;
                    // Only GSM or EDGE under UnmodulatedRmsPower switch the trigger mode to ONCE;
                    // every other case keeps PRES.
                    if ((signal == SignalType.GSM || signal == SignalType.EDGE) && measurementSetupScheme == MeasurementSetupScheme.UnmodulatedRmsPower)
                    {
                        Mode = ModeType.ONCE;
                    }
                    break;
                case MeasurementSetupScheme.Dctransmit:
                    Source = SourceType.GprfGen1WaveformMarker2;
                    break;
                default:
                    // In coordinated mode the first signal family that matches, and whose testing
                    // support flag on the test set is on, moves the trigger to that technology's
                    // application. When no family matches or support is off, GPRF remains.
                    if (mode == MeasurePowerMode.Coordinated)
                    {
                        if (signal == SignalType.LTE_FDD && TestSetCMW500.IsLteFddTestingSupported)
                        {
                            Application = CommandApplication.LTE;
                        }
                        else if (signal == SignalType.LTE_TDD && TestSetCMW500.IsLteTddTestingSupported)
                        {
                            Application = CommandApplication.LTE;
                        }
                        else if ((signal == SignalType.EVDO_REV0 || signal == SignalType.CdmaH1 || signal == SignalType.CdmaTl58 || signal == SignalType.CDMA) && TestSetCMW500.IsCdmaTestingSupported)
                        {
                            Application = CommandApplication.CDMA;
                        }
                        else if ((signal == SignalType.WCDMA || signal == SignalType.WcdmaDlIqCal || signal == SignalType.WCDMA_HSPA_PLUS || signal == SignalType.WCDMA_HSPA) && TestSetCMW500.IsWcdmaTestingSupported)
                        {
                            Application = CommandApplication.WCDM;
                        }
                        else if (signal == SignalType.TD_SCDMA && (TestSetCMW500.IsTdscdmaTestingSupported || TestSetCMW500.IsTdscdmaHspaTestingSupported))
                        {
                            Application = CommandApplication.TDSC;
                        }
                        else if ((signal == SignalType.GSM || signal == SignalType.EDGE) && TestSetCMW500.IsGsmTestingSupported)
                        {
                            Application = CommandApplication.GSM;
                        }
                        else if (signal == SignalType.WLAN && TestSetCMW500.IsWlanTestingSupported)
                        {
                            Application = CommandApplication.WLAN;
                        }
                        // A technology application is triggered through its MEV measurement
                        // instead of POW.
                        if (Application != CommandApplication.GPRF)
                        {
                            MeasurementType = CommandMeasurementType.MEV;
                        }
                        // Synchronous coordination uses IF power for bursting signals or the
                        // Trigger scheme, and free run otherwise. Coordination values other than
                        // synchronous or asynchronous leave the source at its free-run default.
                        if (measurementCoordination == MeasurementCoordinationType.Synchronous)
                        {
                            if (SignalParameters.IsSignalBursting)
                            {
                                Source = SourceType.IfPower;
                            }
                            else if (measurementSetupScheme == MeasurementSetupScheme.Trigger)
                            {
                                Source = SourceType.IfPower;
                            }
                            else
                            {
                                Source = SourceType.FreeRun;
                            }
                        }
                        else if (measurementCoordination == MeasurementCoordinationType.Asynchronous)
                        {
                            // Asynchronous coordination uses IF power for the Trigger scheme.
                            // ContinuousRmsPower with a non-bursting signal runs free, with fast
                            // sync for WCDMA. Otherwise it follows a generator marker: marker 2
                            // for LTE TDD and marker 4 for everything else.
                            if (measurementSetupScheme == MeasurementSetupScheme.Trigger)
                            {
                                Source = SourceType.IfPower;
                            }
                            else if (measurementSetupScheme == MeasurementSetupScheme.ContinuousRmsPower && SignalParameters.IsSignalBursting == false)
                            {
                                if (Application == CommandApplication.WCDM)
                                {
                                    Source = SourceType.FreeRunFastSync;
                                }
                                else
                                {
                                    Source = SourceType.FreeRun;
                                }
                            }
                            else if (signal == SignalType.LTE_TDD)
                            {
                                Source = SourceType.GprfGen1WaveformMarker2;
                            }
                            else
                            {
                                Source = SourceType.GprfGen1WaveformMarker4;
                            }
                        }
                    }
                    // The offset depends on the signal type and is set only on this default
                    // branch; every other scheme keeps an offset of 0.
                    Offset = Pritatro.DraleBex.Conversions.Conversion.SignalTransitionPeriod(signal);
                    break;
            }
            // Forces POW for GPRF, so a GPRF trigger never carries MEV.
            if (Application == CommandApplication.GPRF)
            {
                MeasurementType = CommandMeasurementType.POW;
            }
            if (Source == SourceType.IfPower)
            {
                EnsureThresholdIsWithinRange(minExpectedPower, maxExpectedPower, userMargin);
                CalculateMinimumGap(stepLength);
            }
        }

        /// <summary>
        /// Does nothing if any input is NaN. Otherwise it raises the threshold so that
        /// minExpectedPower + userMargin + Threshold is not below -50, then clamps the result to
        /// the range -50 to -10. Example: min -40, margin 5 and default -25 sum to -60, so
        /// Threshold becomes -50 + 40 - 5 = -15, which is in range. With min 10 and margin 0 the
        /// sum is -15 and the default -25 is kept.
        /// </summary>
        private void EnsureThresholdIsWithinRange(double minExpectedPower, double maxExpectedPower, double userMargin)
        {
            if (!(double.IsNaN(minExpectedPower) || double.IsNaN(maxExpectedPower) || double.IsNaN(userMargin)))
            {
                var threshold = Threshold;
                var minimumPossibleTriggerThreshold = minExpectedPower + userMargin + threshold;
                if (minimumPossibleTriggerThreshold < -50)
                {
                    Threshold = -50 - minExpectedPower - userMargin;
                }
                if (Threshold > -10)
                {
                    Threshold = -10;
                }
                else if (Threshold < -50)
                {
                    Threshold = -50;
                }
            }
        }

        /// <summary>
        /// Half the step length, capped at 10000. For example, 3000 gives 1500, and 30000 gives
        /// 15000, which is cut to 10000. A step length of 0 or less leaves the default of 100.
        /// </summary>
        private void CalculateMinimumGap(int stepLength)
        {
            if (stepLength > 0)
            {
                MinimumGap = stepLength / 2;
                if (MinimumGap > 10000)
                {
                    MinimumGap = 10000;
                }
            }
        }
        #endregion [Constructor]

        #region [Utilities]
        /// <summary>
        /// When a technology application is selected, its trigger commands are followed by a second
        /// GPRF POW block that uses the same settings, so both measurements are configured.
        /// </summary>
        public CommandStack ToCommandStack()
        {
            CommandStack commandStack = new CommandStack();
            ToCommandStack(Application, MeasurementType, ref commandStack);
            if (Application != CommandApplication.GPRF)
            {
                ToCommandStack(CommandApplication.GPRF, CommandMeasurementType.POW, ref commandStack);
            }
            return commandStack;
        }

        /// <summary>
        /// Appends one application's trigger block. The source is always sent; the offset and mode
        /// only for GPRF; slope, threshold and minimum gap only for an IF power source.
        /// </summary>
        private void ToCommandStack(CommandApplication application, CommandMeasurementType measurementType, ref CommandStack commandStack)
        {
            string source = null;
            switch (Source)
            {
                case SourceType.FreeRun:
                    // The free-run source text depends on the application; LTE, WCDMA and all
                    // others each get their own wording.
                    if (application == CommandApplication.LTE)
                    {
                        source = "Free Run (No Sync)";
                    }
                    else if (application == CommandApplication.WCDM)
                    {
                        source = "Free Run (Standard)";
                    }
                    else
                    {
                        source = "Free Run";
                    }
                    break;
                case SourceType.FreeRunFastSync:
                    // Fast sync exists only for LTE and WCDMA; other applications, including the
                    // extra GPRF block, fall back to plain free run.
                    if (application == CommandApplication.LTE || application == CommandApplication.WCDM)
                    {
                        source = "Free Run (Fast Sync)";
                    }
                    else
                    {
                        source = "Free Run";
                    }
                    break;
                case SourceType.IfPower:
                    source = "IF Power";
                    break;
                case SourceType.GprfGen1WaveformMarker2:
                    source = "GPRF Gen1: Waveform Marker 2";
                    break;
                case SourceType.GprfGen1WaveformMarker4:
                    source = "GPRF Gen1: Waveform Marker 4";
                    break;
            }
            // The source text goes inside single quotes after the application and measurement type
            // names, for example "TRIG:GPRF:MEAS:POW:SOUR 'IF Power'".
            commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:SOUR '{2}'", application, measurementType, source));
            if (application == CommandApplication.GPRF)
            {
                commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:OFFS {2}us", application, measurementType, Offset));
            }
            if (Source == SourceType.IfPower)
            {
                switch (Slope)
                {
                    case SlopeType.Rising:
                        commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:SLOP REDG", application, measurementType));
                        break;
                    case SlopeType.Falling:
                        commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:SLOP FEDG", application, measurementType));
                        break;
                }
                commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:THR {2}", application, measurementType, Threshold));
                // Caps the stored MinimumGap at 10000 again before sending it, in case it was set
                // above that after construction; this changes the property itself.
                if (MinimumGap > 10000)
                {
                    MinimumGap = 10000;
                }
                commandStack.Add(string.Format("TRIG:{0}:MEAS:{1}:MGAP {2}us", application, measurementType, MinimumGap));
            }
            if (application == CommandApplication.GPRF)
            {
                commandStack.Add(string.Format("TRIG:GPRF:MEAS:POW:MODE {0}", Mode));
            }
        }
        #endregion [Utilities]

        #region [System.IComparable Member Functions]
        /// <summary>
        /// Acts as an equality test, not an ordering. It returns 0 when application, measurement
        /// type, source, threshold, offset, slope and minimum gap all match, 1 at the first
        /// difference, and -1 when obj is null or not a Trigger. Mode is not compared.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            var result = 0;
            var triggerToCompare = obj as Trigger;
            if (triggerToCompare != null)
            {
                if (Application != triggerToCompare.Application)
                {
                    result = 1;
                }
                else if (MeasurementType != triggerToCompare.MeasurementType)
                {
                    result = 1;
                }
                else if (Source != triggerToCompare.Source)
                {
                    result = 1;
                }
                else if (Threshold != triggerToCompare.Threshold)
                {
                    result = 1;
                }
                else if (Offset != triggerToCompare.Offset)
                {
                    result = 1;
                }
                else if (Slope != triggerToCompare.Slope)
                {
                    result = 1;
                }
                else if (MinimumGap != triggerToCompare.MinimumGap)
                {
                    result = 1;
                }
            }
            else
            {
                return -1;
            }
            return result;
        }
        #endregion [System.IComparable Member Functions]
    }
    #endregion [Trigger]
}
