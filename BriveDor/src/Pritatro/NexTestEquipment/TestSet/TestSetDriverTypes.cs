using System;
using ZendaZa;
using Pritatro.DraleBex.Conversions;

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// WLAN data rate of a generated or measured signal. The names go into instrument waveform
    /// names (WLAN{standard}{rate}), so each stays a value of its own; Unknown is "not set".
    /// </summary>
    public enum WlanDataRateType
    {
        Unknown = -1,
        Off,
        DATA_RATE_6MBPS,
        _5p5Mbps_S,
        EIGHTZEROTWOONEONA_24MBPS,
        Mbps54,
        _54M,
        MCS0_20,
        HT20_MCS12R1C1IREP,
        VHT_MCS0,
    }

    /// <summary>How an RF path reaches the test set: not at all, or over a port of its own.</summary>
    public enum RfPathType
    {
        None,
        Dedicated,
    }

    /// <summary>
    /// How a test set measures a power: the verification (modulated) or calibration (GPRF) way, or
    /// averaged/coordinated list measurements.
    /// </summary>
    public enum MeasurePowerMode
    {
        Verification,
        Calibration,
        Average,
        Coordinated,
        NadicOneIntPowerMode1,
    }

    /// <summary>
    /// Which results a signal-quality measurement turns on. Create gives the kind that fits a
    /// signal type; each copy made by Clone is independent.
    /// </summary>
    public class MeasurementStateControl : ICloneable
    {
        public bool DoChannelPower { get; set; }
        public bool DoFrequencyError { get; set; }
        /// <summary>Modulation results other than the frequency error (EVM, phase error, IQ, ACLR ...).</summary>
        public bool DoModulation { get; set; }

        /// <summary>The frequency error is one of the modulation results.</summary>
        public bool IsModulationBeingMeasured
        {
            get { return DoFrequencyError || DoModulation; }
        }

        public bool IsOnlyFrequencyErrorBeingMeasuredForModulationMeasurements
        {
            get { return DoFrequencyError && !DoModulation; }
        }

        public static MeasurementStateControl Create(SignalType signalType)
        {
            if (Conversion.DoesSignalTypeHaveLte(signalType))
            {
                return new LteMeasurementStateControl();
            }
            return new GeneralPurposeMeasurementStateControl();
        }

        public void TurnAllOff()
        {
            DoChannelPower = false;
            DoFrequencyError = false;
            DoModulation = false;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class GeneralPurposeMeasurementStateControl : MeasurementStateControl { }

    public class LteMeasurementStateControl : GeneralPurposeMeasurementStateControl { }

    public class TdscdmaMeasurementStateControl : GeneralPurposeMeasurementStateControl
    {
        /// <summary>The results asked for by TDSCDMAMeasureFlags bits.</summary>
        public TdscdmaMeasurementStateControl(int measureFlags)
        {
            int channelPower = (int)TDSCDMAMeasureFlags.MeasureChannelPower;
            int frequencyError = (int)TDSCDMAMeasureFlags.MeasureFrequencyError;
            DoChannelPower = (measureFlags & channelPower) != 0;
            DoFrequencyError = (measureFlags & frequencyError) != 0;
            DoModulation = (measureFlags & ~(channelPower | frequencyError)) != 0;
        }
    }

    /// <summary>TD-SCDMA results among the power results SignalQualityResults.Create hands out.</summary>
    public class TdscdmaSignalQualityResults : SignalQualityResults { }

    /// <summary>GSM/EDGE measurement settings: modulation and the bursts and slots measured.</summary>
    public class GsmEdgeMeasurementConfiguration
    {
        public Modulation ModulationType { get; set; }
        public int NumberOfSlots { get; set; }
        public int NumberOfBurst { get; set; }
        public int SwitchNumberOfBurst { get; set; }
        public int ModNumberOfBurst { get; set; }
    }

    /// <summary>GSM/EDGE signal-quality results, as far as the drivers read them.</summary>
    public class GsmEdgeSignalQualityResults
    {
        public GsmEdgeTxWaveformQuality TxWaveformQuality { get; set; }
    }

    public class GsmEdgeTxWaveformQuality
    {
        public GsmEdgePowerResults PowerResults { get; set; }
    }

    public class GsmEdgePowerResults
    {
        /// <summary>Average power of the power-versus-time measurement, in dBm.</summary>
        public double TxPvtAveragePower { get; set; }
    }
    /// <summary>
    /// Error codes of the wireless measurements, given as test-set error codes
    /// ((TestSetErrorCode)WirelessTestErrorCode.X is the test-set code it stands for).
    /// </summary>
    public enum WirelessTestErrorCode
    {
        InvalidParameter = TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing,
        InvalidFrequency = TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed,
        MeasureFailed = TestSetErrorCode.MeasureTdscdmaSignalQualityFailed,
        RfTesterMeasureFailed = TestSetErrorCode.MeasureChannelPowerFailed,
        RfTesterOutOfRange = TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven,
        RfTesterInvalidSignalIntegrity = TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue,
    }

    /// <summary>
    /// Results of a CMW multi-evaluation measurement, as bits of measureFlags (the bits the
    /// result switches of BuildConfigureMultiEvaluationMeasureStatesCommand follow).
    /// </summary>
    [Flags]
    public enum MultiEvaluationMeasurementType
    {
        Modulation = 0x01,
        Ccdf = 0x02,
        Power = 0x08,
        Spectrum = 0x10,
        Aclr = 0x20,
        SpectrumFlatness = 0x40,
        HsdpaLinearALignment = 0x100,
    }

    /// <summary>Reliability indicator of a GPRF spectrum result: 0 is a valid measurement.</summary>
    public enum SpectralResult
    {
        MeasurementValid = 0,
    }
}
