/*
 * Holds uplink and downlink signal settings (signal, band, frequency, power) and lets them be
 * copied. UplinkParameter ties its measurement states to the signal type: the Signal setter
 * rebuilds them and a constructor may override them. Clone and the ToList factory give each copy
 * its own cloned states, as the cloning note below requires. Derived flags decide TDD and bursting
 * behaviour from signal, modulation and bursting state. Both classes format themselves for display
 * and for tab-separated logs whose columns match their ToLogHeader.
 */
using System;
using System.Collections.Generic;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;


//parents that implement ICloneable must not contain any data entry that nulls out their children
//anything like OtherParameterObjectAsMember = null; will prevent that object from being cloned
//this will in turn create a shallow copy, causing runtime crashes and other such fun
namespace BriveDor {
    public class UplinkParameter : System.ICloneable {
        #region Fields
        /// <summary>
        /// Starts as DO_NOT_CARE without going through the setter, so MeasurementStates stays null
        /// until Signal is assigned.
        /// </summary>
        private global::ZendaZa.SignalType _signal = global::ZendaZa.SignalType.DO_NOT_CARE;
        #endregion

        #region Properties
        public global::ZendaZa.SignalType Signal { 
            get { return _signal; } 
            set
            {
                // A new signal, or any signal while MeasurementStates is null, replaces the states
                // with a fresh set for that signal. Reassigning the same signal keeps the existing
                // states, including any set by a constructor or Clone.
                if (_signal != value || MeasurementStates==null)
                   MeasurementStates = global::Pritatro.NexTestEquipment.TestSet.MeasurementStateControl.Create(value);
                _signal = value;  
            }
        }
        public global::Pritatro.NexTestEquipment.TestSet.RfBand Band { get; set; }
        public double Frequency { get; set; }
        public double Power { get; set; }
        public double Bandwidth { get; set; }
        /// <summary>
        /// Private setter: only the Signal setter, the constructors and Clone inside this class can
        /// replace it.
        /// </summary>
        public global::Pritatro.NexTestEquipment.TestSet.MeasurementStateControl MeasurementStates { get; private set; }
        public bool ModulationOn { get; set; }
        public global::ZendaZa.SignalBurstingStateType SignalBurstingState { get; set; }
        public global::Pritatro.NexTestEquipment.TestSet.TdscdmaTimeslot TdscdmaFirstActiveUplinkTimeslot { get; set; }
        public global::Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration LteTddUplinkDownlinkConfiguration { get; set; }
        public int MeasurementLength { get; set; }
        public int MeasurementDelay { get; set; }
        public RfLossPath RfPath { get; set; }
        /// <summary>
        /// True only for TD_SCDMA.
        /// </summary>
        public bool IsTddSignal
        {
            get
            {
                if (Signal == SignalType.TD_SCDMA)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// On gives true, and any state other than On or DetermineFromSignalType gives false.
        /// DetermineFromSignalType needs both modulation on and a TDD signal, so TD_SCDMA with
        /// ModulationOn false is not bursting.
        /// </summary>
        public bool IsSignalBursting
        {
            get
            {
                if (SignalBurstingState == SignalBurstingStateType.DetermineFromSignalType)
                {
                    return ModulationOn && IsTddSignal;
                }
                else if (SignalBurstingState == SignalBurstingStateType.On)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Signal is not assigned here, so MeasurementStates stays null until it is. Bandwidth is
        /// NaN, and measurement length and delay are int.MinValue.
        /// </summary>
        public UplinkParameter()
        {
            ModulationOn = true;
            Bandwidth = Double.NaN;
            SignalBurstingState = SignalBurstingStateType.DetermineFromSignalType;
            MeasurementLength = int.MinValue;
            MeasurementDelay = int.MinValue;
        }
        /// <summary>
        /// Signal is set first, so its setter builds default states; a non-null measurementStates
        /// then replaces them by reference, not by copy. EVDO_REV0 and EVDO_REVA get bandwidth 10
        /// and other signals NaN. The timeslot and TDD configuration keep their type defaults.
        /// </summary>
        public UplinkParameter(
                   global::ZendaZa.SignalType signalType,
                   global::Pritatro.NexTestEquipment.TestSet.RfBand band,
                   double frequency,
                   double power,
                   bool modulationOn,
                   SignalBurstingStateType signalBurstingState,
                   global::Pritatro.NexTestEquipment.TestSet.MeasurementStateControl measurementStates)
        {
            Signal = signalType;
            Band = band;
            Frequency = frequency;
            Power = power;
            ModulationOn = modulationOn;
            SignalBurstingState = signalBurstingState;
            if (measurementStates != null)
                MeasurementStates = measurementStates;

            if (Signal == global::ZendaZa.SignalType.EVDO_REV0 ||
                Signal == global::ZendaZa.SignalType.EVDO_REVA)
                Bandwidth = 10;
            else
                Bandwidth = Double.NaN;

            MeasurementLength = int.MinValue;
            MeasurementDelay = int.MinValue;
        }
        #endregion

        #region Methods
        public object Clone()
        {
            // Initializer assignments run in the order written. Signal first builds default
            // states, and the later MeasurementStates entry overwrites them with a clone of this
            // instance's states. This needs MeasurementStates to be non-null, meaning Signal was
            // assigned at least once; otherwise the Clone call throws NullReferenceException.
            UplinkParameter clone = new UplinkParameter()
            {
                Signal = this.Signal,
                Band = this.Band,
                Frequency = this.Frequency,
                Power = this.Power,
                Bandwidth = this.Bandwidth,
                ModulationOn = this.ModulationOn,
                SignalBurstingState = this.SignalBurstingState,
                MeasurementLength = this.MeasurementLength,
                MeasurementDelay = this.MeasurementDelay,
                TdscdmaFirstActiveUplinkTimeslot = this.TdscdmaFirstActiveUplinkTimeslot,
                LteTddUplinkDownlinkConfiguration = this.LteTddUplinkDownlinkConfiguration,
                MeasurementStates=(MeasurementStateControl)this.MeasurementStates.Clone()
            };
            return clone;
        }
        #endregion

        /// <summary>
        /// Factory method to create a list of UplinkParameters
        /// </summary>
        public static List<UplinkParameter> ToList(int count,
            global::ZendaZa.SignalType signalType,
            global::Pritatro.NexTestEquipment.TestSet.RfBand band,
            double frequency,
            double power,
            global::ZendaZa.Modulation modulation,
            SignalBurstingStateType signalBurstingState,
            MeasurementStateControl measurementStates,
            double bandwidth,
            LteTddUplinkDownlinkConfiguration lteTddUplinkDownlinkConfiguration,
            TdscdmaTimeslot tdscdmaFirstActiveUplinkTimeslot)
        {
            List<UplinkParameter> parameters = new List<UplinkParameter>();
            // ARB modulation turns modulation off for every element; any other modulation leaves
            // it on.
            bool modulationOn = true;
            if (modulation == global::ZendaZa.Modulation.ARB)
            {
                modulationOn = false;
            }

            // Each element gets its own clone of measurementStates, so changing one element's
            // states affects neither the others nor the template. A count of zero or less returns
            // an empty list. Otherwise a null template throws at its first Clone call.
            for (int i = 0; i < count; i++)
            {
                MeasurementStateControl ms = (MeasurementStateControl)measurementStates.Clone();
                parameters.Add(new UplinkParameter(signalType, band, frequency, power, modulationOn, signalBurstingState, ms));

                if (signalType == SignalType.EVDO_REV0 ||
                    signalType == SignalType.EVDO_REVA)
                {
                    // For EVDO signals, a non-NaN bandwidth overrides the constructor's 10; with
                    // NaN they keep 10. Other signals keep NaN whatever is passed.
                    if (!Double.IsNaN(bandwidth))
                        parameters[i].Bandwidth = bandwidth;
                }

                parameters[i].TdscdmaFirstActiveUplinkTimeslot = tdscdmaFirstActiveUplinkTimeslot;
                parameters[i].LteTddUplinkDownlinkConfiguration = lteTddUplinkDownlinkConfiguration;
            }

            return parameters;
        }

        public override string ToString()
        {
            // Power is shown with two decimals, so 23.456 appears as 23.46.
            return String.Format("Signal={0} | Band={1} | Frequency={2} | Power={3:0.00} | ModulationOn = {4}",
                Signal, Band, Frequency, Power, ModulationOn);
        }
        public string ToLog()
        {
            // Four tab-separated columns, in the same order as ToLogHeader.
            return String.Format("{0}\t{1}\t{2}\t{3:0.00}",
                Signal, Band, Frequency, Power);
        }
        public static string ToLogHeader()
        {
            return "UplinkSignal\tUplinkBand\tUplinkFrequency\tUplinkExpectedPower";
        }
    }
    /// <summary>
    /// Downlink settings kept mostly in public fields, with no measurement states. Clone copies
    /// each field value one by one and deep-copies nothing.
    /// </summary>
    public class DownlinkParameter : System.ICloneable {
        public ZendaZa.SignalType Signal;
        public Pritatro.NexTestEquipment.TestSet.RfBand Band;
        public double Frequency;
        public double Power;
        public string Waveform;
        public string ArbWaveformFile;
        public RfLossPath RfPath { get; set; }
        public DownlinkParameter()
            : base()
        {

        }
        /// <summary>
        /// ArbWaveformFile is not set by this constructor and stays null.
        /// </summary>
        public DownlinkParameter(
               global::ZendaZa.SignalType signalType,
               global::Pritatro.NexTestEquipment.TestSet.RfBand band,
               double frequency,
               double power,
               string waveform)
        {
            this.Signal = signalType;
            this.Band = band;
            this.Frequency = frequency;
            this.Power = power;
            this.Waveform = waveform;
        }

        public object Clone()
        {
            DownlinkParameter clone = new DownlinkParameter()
            {
                Signal = this.Signal,
                Band = this.Band,
                Frequency = this.Frequency,
                Power = this.Power,
                Waveform = this.Waveform,
                ArbWaveformFile = this.ArbWaveformFile
            };
            return clone;
        }

        public override string ToString()
        {
            // Shows Waveform but not ArbWaveformFile.
            return String.Format("Signal={0} | Band={1} | Frequency={2} | Power={3:0.00} | Waveform={4}",
                Signal, Band, Frequency, Power, Waveform);
        }
        public string ToLog()
        {
            // Four tab-separated columns, matching ToLogHeader below.
            return String.Format("{0}\t{1}\t{2}\t{3:0.00}",
                Signal, Band, Frequency, Power);
        }
        public static string ToLogHeader()
        {
            return "DownlinkSignal\tDownlinkBand\tDownlinkFrequency\tDownlinkPower";
        }
    }
}
