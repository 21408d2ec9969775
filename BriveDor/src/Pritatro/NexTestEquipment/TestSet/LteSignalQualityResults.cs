using System;
using System.Text;

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// A set of measurement results that is specific to signal quality measurements for LTE.
    /// </summary>
    public class LteSignalQualityResults : SignalQualityResults
    {
        #region Accessors
        /// <summary>
        /// Gets or sets the RMS error vector magnitude in percent.
        /// </summary>
        public double RmsEvm { get; set; }

        /// <summary>
        /// Gets or sets the peak error vector magnitude in percent.
        /// </summary>
        public double PeakEvm { get; set; }

        /// <summary>
        /// Gets or sets the I/Q origin offset in dB.
        /// </summary>
        public double IqOriginOffset { get; set; }

        /// <summary>
        /// Gets or sets the I/Q imbalance in dB.
        /// </summary>
        public double IqImbalance { get; set; }

        /// <summary>
        /// Power ripple in range 1, also known as EVMf1
        /// </summary>
        public double EvmSpectrumFlatnessRange1SubcarrierPowerRipple { get; set; }
        /// <summary>
        /// Power ripple in range 2, also known as EVMf2
        /// </summary>
        public double EvmSpectrumFlatnessRange2SubcarrierPowerRipple { get; set; }
        /// <summary>
        /// Power ripple difference (Max pwr of range 1) - (Min pwr of range 2), also known as EVMf1f2
        /// </summary>
        public double EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference { get; set; }

        /// <summary>
        /// Power ripple difference (Max pwr of range 2) - (Min pwr of range 1), also known as EVMf2f1
        /// </summary>
        public double EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference { get; set; }

        /// <summary>
        /// Range 1 Subcarrier with maximum power 
        /// </summary>
        public int EvmSpectrumFlatnessRange1MaxPowerSubcarrier { get; set; }
        /// <summary>
        /// Range 1 Subcarrier with minimum power 
        /// </summary>
        public int EvmSpectrumFlatnessRange1MinPowerSubcarrier { get; set; }

        /// <summary>
        /// Range 2 Subcarrier with maximum power 
        /// </summary>
        public int EvmSpectrumFlatnessRange2MaxPowerSubcarrier { get; set; }
        /// <summary>
        /// Range 2 Subcarrier with minimum power 
        /// </summary>
        public int EvmSpectrumFlatnessRange2MinPowerSubcarrier { get; set; }

        /// <summary>
        /// Flag to indicate that range 2 is available
        /// </summary>
        public bool EvmSpectrumFlatnessRange2Available { get; set; }

        /// <summary>
        /// Gets or sets the ACLR results.
        /// </summary>
        public AclrResults Aclr { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the LteSignalQualityResults class.
        /// </summary>
        public LteSignalQualityResults()
        {
            // MinValue marks each LTE scalar as unmeasured, so Merge can fill it from another
            // result.
            RmsEvm = double.MinValue;
            PeakEvm = double.MinValue;
            IqOriginOffset = double.MinValue;
            IqImbalance = double.MinValue;
            EvmSpectrumFlatnessRange1SubcarrierPowerRipple = double.MinValue;
            EvmSpectrumFlatnessRange2SubcarrierPowerRipple = double.MinValue;
            EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference = double.MinValue;
            EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference = double.MinValue;
            // The subcarrier indexes are int, so they use int.MinValue. IsResultPopulated converts
            // an int to double, and int.MinValue does not equal double.MinValue, so these would
            // count as populated; Merge never tests them on their own.
            EvmSpectrumFlatnessRange1MaxPowerSubcarrier = int.MinValue;
            EvmSpectrumFlatnessRange1MinPowerSubcarrier = int.MinValue;
            EvmSpectrumFlatnessRange2MaxPowerSubcarrier = int.MinValue;
            EvmSpectrumFlatnessRange2MinPowerSubcarrier = int.MinValue;
            // Range 2 counts as available by default. Merge replaces this flag only along with the
            // whole flatness group.
            EvmSpectrumFlatnessRange2Available = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the signal quality results to a string.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            // Aclr stays null until a measurement or a Merge supplies it. Without it, the ACLR
            // lines are left out and nothing throws.
            string aclrString = string.Empty;

            if (Aclr != null)
                aclrString = Aclr.ToString();

            // The flatness values and subcarrier indexes are passed without ToLog. An unmeasured
            // ripple prints MinValue formatted to one decimal, and an unmeasured index prints
            // int.MinValue, not NaN.
            return base.ToString() + string.Format("RMS EVM = {0:0.00} %\r\n" +
                "Peak EVM = {1:0.00} %\r\n" +
                "I/Q Origin Offset = {2:0.0} dB\r\n" +
                "I/Q Imbalance = {3:0.0} dB\r\n" +
                "EVM Spectrum Flatness Range 1 Subcarrier Power Ripple = {4:0.0} dBpp\r\n" +
                "EVM Spectrum Flatness Range 2 Subcarrier Power Ripple = {5:0.0} dBpp\r\n" +
                "EVM Spectrum Flatness Max Pwr Range1 - Min Pwr Range2  = {6:0.0} dB\r\n" +
                "EVM Spectrum Flatness Max Pwr Range2 - Min Pwr Range1  = {7:0.0} dB\r\n" +
                "EVM Spectrum Flatness Range 1 Max Power Subcarrier = {8}\r\n" +
                "EVM Spectrum Flatness Range 1 Min Power Subcarrier = {9}\r\n" +
                "EVM Spectrum Flatness Range 2 Max Power Subcarrier = {10}\r\n" +
                "EVM Spectrum Flatness Range 2 Min Power Subcarrier = {11}\r\n" +
                aclrString,
                    ToLog(RmsEvm),
                    ToLog(PeakEvm),
                    ToLog(IqOriginOffset),
                    ToLog(IqImbalance),
                    EvmSpectrumFlatnessRange1SubcarrierPowerRipple,
                    EvmSpectrumFlatnessRange2SubcarrierPowerRipple,
                    EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference,
                    EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference,
                    EvmSpectrumFlatnessRange1MaxPowerSubcarrier,
                    EvmSpectrumFlatnessRange1MinPowerSubcarrier,
                    EvmSpectrumFlatnessRange2MaxPowerSubcarrier,
                    EvmSpectrumFlatnessRange2MinPowerSubcarrier
               );
        }

        /// <summary>
        /// Converts the measurement results into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format.</returns>
        public override string ToLog()
        {
            // The columns follow ToLogHeader below. PeakEvm, the flatness group and
            // FrequencyErrorInPpm are not logged.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(IntegrityError.ToString());
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(RmsEvm));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(IqImbalance));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(IqOriginOffset));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));

            // Reading index 1 needs at least two UTRA offsets in Aclr. An AclrResults built with
            // fewer throws IndexOutOfRangeException here.
            if (Aclr != null)
            {
                stringBuilder.Append('\t');
                // The order is lower[1], lower[0], upper[0], upper[1], which matches the header's
                // -10MHz, -5MHz, +5MHz, +10MHz. Index 0 is the nearer offset.
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[1]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[0]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[0]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[1]));
            }
            else
            {
                // With no ACLR, four NaN columns keep the row the same width as the header.
                stringBuilder.Append('\t');
                // NaN is written through the current culture's ToString, in the same way
                // AppendFormat writes NaN for the other columns.
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the header information into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format header format.</returns>
        public override string ToLogHeader()
        {
            // The ten columns here match the ten fields written by ToLog, in the same order.
            return "IntegrityError\tPower\tEvm\tIqImbalance\tIqOriginOffset\tFrequencyError\tAclr-10MHz\tAclr-5MHz\tAclr+5MHz\tAclr+10MHz";
        }

        /// <summary>
        /// A derived method that merges element that make sense for the derived class.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to get missing field from.</param>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            // The base fields merge first, and that step runs even when the other result is a
            // different subclass.
            base.Merge(resultsToMergeWith);
            // If the other result is not LTE, only the base fields merge and the LTE fields stay
            // as they are.
            LteSignalQualityResults lteSignalQualityResults = resultsToMergeWith as LteSignalQualityResults;
            if (lteSignalQualityResults != null)
            {
                if ((!IsResultPopulated(RmsEvm)) && (IsResultPopulated(lteSignalQualityResults.RmsEvm)))
                    RmsEvm = lteSignalQualityResults.RmsEvm;

                if ((!IsResultPopulated(PeakEvm)) && (IsResultPopulated(lteSignalQualityResults.PeakEvm)))
                    PeakEvm = lteSignalQualityResults.PeakEvm;

                if ((!IsResultPopulated(IqOriginOffset)) && (IsResultPopulated(lteSignalQualityResults.IqOriginOffset)))
                    IqOriginOffset = lteSignalQualityResults.IqOriginOffset;

                if ((!IsResultPopulated(IqImbalance)) && (IsResultPopulated(lteSignalQualityResults.IqImbalance)))
                    IqImbalance = lteSignalQualityResults.IqImbalance;

                // The flatness values merge as one group, keyed only on Range 1 ripple. When it is
                // empty here and populated there, every flatness field is overwritten together,
                // even ones already populated here, so the values from two measurements are never
                // mixed.
                if ((!IsResultPopulated(EvmSpectrumFlatnessRange1SubcarrierPowerRipple)) && (IsResultPopulated(lteSignalQualityResults.EvmSpectrumFlatnessRange1SubcarrierPowerRipple)))
                {
                    EvmSpectrumFlatnessRange1SubcarrierPowerRipple = lteSignalQualityResults.EvmSpectrumFlatnessRange1SubcarrierPowerRipple;
                    EvmSpectrumFlatnessRange2SubcarrierPowerRipple = lteSignalQualityResults.EvmSpectrumFlatnessRange2SubcarrierPowerRipple;
                    EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference = lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference;
                    EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference = lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference;
                    EvmSpectrumFlatnessRange1MaxPowerSubcarrier = lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerSubcarrier;
                    EvmSpectrumFlatnessRange1MinPowerSubcarrier = lteSignalQualityResults.EvmSpectrumFlatnessRange1MinPowerSubcarrier;
                    EvmSpectrumFlatnessRange2MaxPowerSubcarrier = lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerSubcarrier;
                    EvmSpectrumFlatnessRange2MinPowerSubcarrier = lteSignalQualityResults.EvmSpectrumFlatnessRange2MinPowerSubcarrier;
                    EvmSpectrumFlatnessRange2Available = lteSignalQualityResults.EvmSpectrumFlatnessRange2Available;
                }

                // The clone is taken so that this result does not share arrays with the source;
                // later changes to the source's ACLR arrays then do not reach this object.
                if ((Aclr == null) && (lteSignalQualityResults.Aclr != null))
                    Aclr = (AclrResults)(lteSignalQualityResults.Aclr.Clone());
            }
        }
        #endregion
    }

    /// <summary>
    /// Results from measuring ACLR, this object is used as a component in result classes
    /// for WCDMA and LTE.
    /// </summary>
    public class AclrResults : ICloneable
    {
        #region Accessors
        /// <summary>
        /// Gets or set the power level that was measured for the signal.  This is not really an ACLR
        /// value, but is useful for tests that need the power value as well as the ACLR values.  This
        /// one value is here instead of in the SignalQualityResults class to allow the ACLR only measurement
        /// to not return power as we just use RSSI to get our power readings if ACLR is all we need.
        /// </summary>
        public double CarrierChannelPower { get; set; }

        /// <summary>
        /// Gets or sets the ACLR upper UTRA channels.
        /// </summary>
        public double[] AclrUpperUtraChannels { get; set; }

        /// <summary>
        /// Gets or sets the ACLR upper EUTRA channels.
        /// </summary>
        public double[] AclrUpperEutraChannels { get; set; }

        /// <summary>
        /// Gets or sets the ACLR lower UTRA channels.
        /// </summary>
        public double[] AclrLowerUtraChannels { get; set; }

        /// <summary>
        /// Gets or sets the ACLR lower EUTRA channels.
        /// </summary>
        public double[] AclrLowerEutraChannels { get; set; }

        /// <summary>
        /// Gets or sets total offset frequencies based on uplink or downlink direction.
        /// </summary>
        public int TotalUtraOffsetFrequencies { get; set; }

        /// <summary>
        /// Gets or sets total offset frequencies based on uplink or downlink direction.
        /// </summary>
        public int TotalEutraOffsetFrequencies { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the AclrResults class.
        /// </summary>
        /// <param name="totalUtraOffsetFrequencies">The total array size needed for the UTRA arrays.</param>
        /// <param name="totalEutraOffsetFrequencies">The total array size needed for the EUTRA arrays.</param>
        public AclrResults(int totalUtraOffsetFrequencies, int totalEutraOffsetFrequencies)
        {
            // The two counts set the array lengths, and ToString loops up to them, so they must
            // stay equal to the lengths unless the arrays are replaced to match.
            TotalUtraOffsetFrequencies = totalUtraOffsetFrequencies;
            TotalEutraOffsetFrequencies = totalEutraOffsetFrequencies;

            // New arrays start at 0.0, not MinValue, so an unmeasured ACLR slot reads as 0 dBc and
            // cannot be told apart from a real reading.
            AclrUpperUtraChannels = new double[totalUtraOffsetFrequencies];
            AclrUpperEutraChannels = new double[totalEutraOffsetFrequencies];
            AclrLowerUtraChannels = new double[totalUtraOffsetFrequencies];
            AclrLowerEutraChannels = new double[totalEutraOffsetFrequencies];

            // Only this power starts as MinValue. Nothing in AclrResults reads it, and LTE and
            // WCDMA log their own CarrierChannelPower.
            CarrierChannelPower = double.MinValue;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the ACLR results to a string.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            string result = string.Empty;

            // Values are printed raw, without NaN conversion. If a property was set to an array
            // shorter than its count, this loop throws.
            for (int index = 0; index < TotalUtraOffsetFrequencies; index++)
                result = result += string.Format("ACLR Lower UTRA Ch{0} = {1:0.0} dBc\r\n", index + 1, AclrLowerUtraChannels[index]);
            for (int index = 0; index < TotalUtraOffsetFrequencies; index++)
                result = result += string.Format("ACLR Upper UTRA Ch{0} = {1:0.0} dBc\r\n", index + 1, AclrUpperUtraChannels[index]);
            for (int index = 0; index < TotalEutraOffsetFrequencies; index++)
                result = result += string.Format("ACLR Lower E-UTRA Ch{0} = {1:0.0} dBc\r\n", index + 1, AclrLowerEutraChannels[index]);
            for (int index = 0; index < TotalEutraOffsetFrequencies; index++)
                result = result += string.Format("ACLR Upper E-UTRA Ch{0} = {1:0.0} dBc\r\n", index + 1, AclrUpperEutraChannels[index]);

            return result;
        }

        /// <summary>
        /// Clone this object because if we want to reuse the same object on separate measurements,
        /// we do not want to have to clean up after ourselves if we change the result after it was
        /// stuffed into the returned measurement results, this allows an object to be held on to
        /// without having it be changed by future measurements.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public object Clone()
        {
            // MemberwiseClone copies the scalars but shares the arrays, so each array is copied on
            // its own below. A null array stays null in the clone.
            AclrResults clone = (AclrResults)this.MemberwiseClone();
            if (AclrUpperUtraChannels != null)
                clone.AclrUpperUtraChannels = (double[])AclrUpperUtraChannels.Clone();
            if (AclrUpperEutraChannels != null)
                clone.AclrUpperEutraChannels = (double[])AclrUpperEutraChannels.Clone();
            if (AclrLowerUtraChannels != null)
                clone.AclrLowerUtraChannels = (double[])AclrLowerUtraChannels.Clone();
            if (AclrLowerEutraChannels != null)
                clone.AclrLowerEutraChannels = (double[])AclrLowerEutraChannels.Clone();
            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A set of measurement results that is specific to signal quality measurements for cdma (IS95 and IS2000).
    /// </summary>
    public class CdmaSignalQualityResults : SignalQualityResults
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CdmaSignalQualityResults class.
        /// </summary>
        public CdmaSignalQualityResults()
        {
            // MinValue marks each CDMA field as unmeasured so that Merge can fill it.
            WaveformQuality = double.MinValue;
            TimeError = double.MinValue;
            SplatterHighSide = double.MinValue;
            SplatterLowSide = double.MinValue;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Gets or sets the waveform quality (rho) that was measured for the signal.
        /// </summary>
        public double WaveformQuality { get; set; }

        /// <summary>
        /// Gets or sets the time error that was measured for the signal. (U_S)
        /// </summary>
        public double TimeError { get; set; }

        /// <summary>
        /// Gets or sets the splatter for the high side of the signal in dBc in a 1.23MHz bandwidth for 8MHz offset from center carrier frequency.
        /// </summary>
        public double SplatterHighSide { get; set; }

        /// <summary>
        /// Gets or sets the splatter for the low side of the signal in dBc in a 1.23MHz bandwidth for 8MHz offset from center carrier frequency.
        /// </summary>
        public double SplatterLowSide { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the signal quality results to a string.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            // This ends without a trailing CRLF, unlike the base text it follows.
            return base.ToString() + string.Format("Rho = {0:0.00} %\r\n" +
                "TimeErr = {1:0.0} usec\r\n" +
                "Splatter Low = {2:0.0} dBc\r\n" +
                "Splatter High = {3:0.0} dBc",
                  ToLog(WaveformQuality),
                  ToLog(TimeError),
                  ToLog(SplatterLowSide),
                  ToLog(SplatterHighSide)
                );
        }

        /// <summary>
        /// Converts the measurement results into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format.</returns>
        public override string ToLog()
        {
            // The columns match ToLogHeader. FrequencyErrorInPpm is not logged.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(IntegrityError.ToString());
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(WaveformQuality));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(TimeError));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(SplatterLowSide));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(SplatterHighSide));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the header information into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format header format.</returns>
        public override string ToLogHeader()
        {
            // Seven columns, in the same order as ToLog.
            return "IntegrityError\tPower\tRho\tFrequencyError\tTimeError\tSplatterLow\tSplatterHigh";
        }

        /// <summary>
        /// A derived method that merges element that make sense for the derived class.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to get missing field from.</param>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            base.Merge(resultsToMergeWith);
            // Only the base fields merge when the other result is not CDMA.
            CdmaSignalQualityResults cdmaSignalQualityResults = resultsToMergeWith as CdmaSignalQualityResults;
            if (cdmaSignalQualityResults != null)
            {
                if ((!IsResultPopulated(WaveformQuality)) && (IsResultPopulated(cdmaSignalQualityResults.WaveformQuality)))
                    WaveformQuality = cdmaSignalQualityResults.WaveformQuality;

                if ((!IsResultPopulated(TimeError)) && (IsResultPopulated(cdmaSignalQualityResults.TimeError)))
                    TimeError = cdmaSignalQualityResults.TimeError;

                if ((!IsResultPopulated(SplatterHighSide)) && (IsResultPopulated(cdmaSignalQualityResults.SplatterHighSide)))
                    SplatterHighSide = cdmaSignalQualityResults.SplatterHighSide;

                if ((!IsResultPopulated(SplatterLowSide)) && (IsResultPopulated(cdmaSignalQualityResults.SplatterLowSide)))
                    SplatterLowSide = cdmaSignalQualityResults.SplatterLowSide;
            }
        }
        #endregion
    }

    /// <summary>
    /// A set of measurement results that is specific to signal quality measurements for cdma 2000 EV-DO.
    /// </summary>
    public class EvdoSignalQualityResults : SignalQualityResults
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the EvdoSignalQualityResults class.
        /// </summary>
        public EvdoSignalQualityResults()
        {
            // MinValue marks every EV-DO field as unmeasured so that Merge can fill it.
            WaveformQuality = double.MinValue;
            TimeError = double.MinValue;
            SplatterHighSide = double.MinValue;
            SplatterLowSide = double.MinValue;
            AckCodeDomainPower = double.MinValue;
            DataCodeDomainPower = double.MinValue;
            DrcCodeDomainPower = double.MinValue;
            DscCodeDomainPower = double.MinValue;
            AuxPilotCodeDomainPower = double.MinValue;
            RriCodeDomainPower = double.MinValue;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Gets or sets the waveform quality (rho) that was measured for the signal.
        /// </summary>
        public double WaveformQuality { get; set; }

        /// <summary>
        /// Gets or sets the time error that was measured for the signal. (U_S)
        /// </summary>
        public double TimeError { get; set; }

        /// <summary>
        /// Gets or sets the splatter for the high side of the signal in dBc in a 1.23MHz bandwidth for 8MHz offset from center carrier frequency.
        /// </summary>
        public double SplatterHighSide { get; set; }
        
        /// <summary>
        /// Gets or sets the splatter for the low side of the signal in dBc in a 1.23MHz bandwidth for 8MHz offset from center carrier frequency.
        /// </summary>
        public double SplatterLowSide { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the ack channel.
        /// </summary>
        public double AckCodeDomainPower { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the data channel.
        /// </summary>
        public double DataCodeDomainPower { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the drc channel.
        /// </summary>
        public double DrcCodeDomainPower { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the dsc channel.
        /// </summary>
        public double DscCodeDomainPower { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the aux pilot channel.
        /// </summary>
        public double AuxPilotCodeDomainPower { get; set; }

        /// <summary>
        /// Gets or sets the code domain power for the reverse request channel.
        /// </summary>
        public double RriCodeDomainPower { get; set; }
        #endregion Accessors

        #region Methods (overrides)

        /// <summary>
        /// Converts the measurement results into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format.</returns>
        public override string ToLog()
        {
            // Only the error code and power are logged. The EV-DO fields show up in neither the
            // log nor ToString, which is inherited from the base.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(IntegrityError.ToString());
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the header information into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format header format.</returns>
        public override string ToLogHeader()
        {
            // Two columns, in step with ToLog.
            return "IntegrityError\tPower";
        }

        /// <summary>
        /// A derived method that merges element that make sense for the derived class.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to get missing field from.</param>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            base.Merge(resultsToMergeWith);
            // Only the base fields merge when the other result is not EV-DO.
            EvdoSignalQualityResults evdoSignalQualityResults = resultsToMergeWith as EvdoSignalQualityResults;
            if (evdoSignalQualityResults != null)
            {
                if ((!IsResultPopulated(WaveformQuality)) && (IsResultPopulated(evdoSignalQualityResults.WaveformQuality)))
                    WaveformQuality = evdoSignalQualityResults.WaveformQuality;

                if ((!IsResultPopulated(TimeError)) && (IsResultPopulated(evdoSignalQualityResults.TimeError)))
                    TimeError = evdoSignalQualityResults.TimeError;

                if ((!IsResultPopulated(SplatterHighSide)) && (IsResultPopulated(evdoSignalQualityResults.SplatterHighSide)))
                    SplatterHighSide = evdoSignalQualityResults.SplatterHighSide;

                if ((!IsResultPopulated(SplatterLowSide)) && (IsResultPopulated(evdoSignalQualityResults.SplatterLowSide)))
                    SplatterLowSide = evdoSignalQualityResults.SplatterLowSide;

                if ((!IsResultPopulated(AckCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.AckCodeDomainPower)))
                    AckCodeDomainPower = evdoSignalQualityResults.AckCodeDomainPower;

                if ((!IsResultPopulated(DataCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.DataCodeDomainPower)))
                    DataCodeDomainPower = evdoSignalQualityResults.DataCodeDomainPower;

                if ((!IsResultPopulated(DrcCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.DrcCodeDomainPower)))
                    DrcCodeDomainPower = evdoSignalQualityResults.DrcCodeDomainPower;

                if ((!IsResultPopulated(DscCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.DscCodeDomainPower)))
                    DscCodeDomainPower = evdoSignalQualityResults.DscCodeDomainPower;

                if ((!IsResultPopulated(AuxPilotCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.AuxPilotCodeDomainPower)))
                    AuxPilotCodeDomainPower = evdoSignalQualityResults.AuxPilotCodeDomainPower;

                if ((!IsResultPopulated(RriCodeDomainPower)) && (IsResultPopulated(evdoSignalQualityResults.RriCodeDomainPower)))
                    RriCodeDomainPower = evdoSignalQualityResults.RriCodeDomainPower;
            }
        }
        #endregion
    }

    /// <summary>
    /// A set of measurement results that is specific to signal quality measurements for WCDMA.
    /// </summary>
    public class WcdmaSignalQualityResults : SignalQualityResults
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the WcdmaSignalQualityResults class.
        /// </summary>
        public WcdmaSignalQualityResults()
        {
            // MinValue marks each WCDMA scalar as unmeasured so that Merge can fill it.
            RmsEvm = double.MinValue;
            PeakEvm = double.MinValue;
            IqOriginOffset = double.MinValue;
            IqImbalance = double.MinValue;
            PhaseError = double.MinValue;
            Rssi = double.MinValue;
            Ber = double.MinValue;
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Gets or sets the RMS error vector magnitude in percent.
        /// </summary>
        public double RmsEvm { get; set; }

        /// <summary>
        /// Gets or sets the peak error vector magnitude in percent.
        /// </summary>
        public double PeakEvm { get; set; }

        /// <summary>
        /// Gets or sets the I/Q origin offset in dB.
        /// </summary>
        public double IqOriginOffset { get; set; }

        /// <summary>
        /// Gets or sets the I/Q imbalance in dB.
        /// </summary>
        public double IqImbalance { get; set; }

        /// <summary>
        /// Gets or sets the phase error in degrees.
        /// </summary>
        public double PhaseError { get; set; }

        /// <summary>
        /// Gets or sets the ACLR results.
        /// </summary>
        public AclrResults Aclr { get; set; }

        /// <summary>
        /// Gets or sets the rssi value that was measured for the signal.
        /// </summary>
        public double Rssi { get; set; }

        /// <summary>
        /// Gets or sets the ber value that was measured for the signal.
        /// </summary>
        public double Ber { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Converts the signal quality results to a string.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            string aclrString = string.Empty;

            if (Aclr != null)
                aclrString = Aclr.ToString();

            // With no ACLR, {5} is empty and leaves a blank line. Aclr.ToString already ends in
            // CRLF, so an extra blank line follows it.
            return base.ToString() + string.Format("RMS EVM = {0:0.00} %\r\n" +
                "Peak EVM = {1:0.00} %\r\n" +
                "I/Q Origin Offset = {2:0.0} dB\r\n" +
                "I/Q Imbalance = {3:0.0} dB\r\n" +
                "Phase Error = {4:0.0} deg\r\n" +
                "{5}\r\n" +
                "RSSI = {6:0.0} dBm\r\n" +
                "BER = {7:0.00}%" ,
                    ToLog(RmsEvm),
                    ToLog(PeakEvm),
                    ToLog(IqOriginOffset),
                    ToLog(IqImbalance),
                    ToLog(PhaseError),
                    aclrString,
                    ToLog(Rssi),
                    ToLog(Ber)
                );
        }

        /// <summary>
        /// Converts the measurement results into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format.</returns>
        public override string ToLog()
        {
            // The columns match ToLogHeader. PeakEvm, Rssi, Ber and FrequencyErrorInPpm are not
            // logged.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(IntegrityError.ToString());
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(RmsEvm));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(IqImbalance));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(IqOriginOffset));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(PhaseError));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));
            
            // Needs at least two UTRA offsets. The lower[1], lower[0], upper[0], upper[1] order
            // matches the -10, -5, +5, +10 MHz header columns.
            if (Aclr != null)
            {
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[1]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrLowerUtraChannels[0]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[0]));
                stringBuilder.Append('\t');
                stringBuilder.AppendFormat("{0:0.00}", ToLog(Aclr.AclrUpperUtraChannels[1]));
            }
            else
            {
                // Four NaN columns keep the row as wide as the header when there is no ACLR.
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
                stringBuilder.Append('\t');
                stringBuilder.Append(double.NaN.ToString());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the header information into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format header format.</returns>
        public override string ToLogHeader()
        {
            // Eleven columns, in step with ToLog.
            return "IntegrityError\tPower\tEvm\tIqImbalance\tIqOriginOffset\tPhaseError\tFrequencyError\tAclr-10MHz\tAclr-5MHz\tAclr+5MHz\tAclr+10MHz";
        }

        /// <summary>
        /// A derived method that merges element that make sense for the derived class.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to get missing field from.</param>
        public override void Merge(SignalQualityResults resultsToMergeWith)
        {
            base.Merge(resultsToMergeWith);
            // Only the base fields merge when the other result is not WCDMA.
            WcdmaSignalQualityResults wcdmaSignalQualityResults = resultsToMergeWith as WcdmaSignalQualityResults;
            if (wcdmaSignalQualityResults != null)
            {
                if ((!IsResultPopulated(RmsEvm)) && (IsResultPopulated(wcdmaSignalQualityResults.RmsEvm)))
                    RmsEvm = wcdmaSignalQualityResults.RmsEvm;

                if ((!IsResultPopulated(PeakEvm)) && (IsResultPopulated(wcdmaSignalQualityResults.PeakEvm)))
                    PeakEvm = wcdmaSignalQualityResults.PeakEvm;

                if ((!IsResultPopulated(IqOriginOffset)) && (IsResultPopulated(wcdmaSignalQualityResults.IqOriginOffset)))
                    IqOriginOffset = wcdmaSignalQualityResults.IqOriginOffset;

                if ((!IsResultPopulated(IqImbalance)) && (IsResultPopulated(wcdmaSignalQualityResults.IqImbalance)))
                    IqImbalance = wcdmaSignalQualityResults.IqImbalance;

                if ((!IsResultPopulated(PhaseError)) && (IsResultPopulated(wcdmaSignalQualityResults.PhaseError)))
                    PhaseError = wcdmaSignalQualityResults.PhaseError;

                if ((!IsResultPopulated(Rssi)) && (IsResultPopulated(wcdmaSignalQualityResults.Rssi)))
                    Rssi = wcdmaSignalQualityResults.Rssi;

                if ((!IsResultPopulated(Ber)) && (IsResultPopulated(wcdmaSignalQualityResults.Ber)))
                    Ber = wcdmaSignalQualityResults.Ber;

                // An existing Aclr is never replaced. A missing one gets a deep copy, so this
                // result does not share arrays with the source.
                if ((Aclr == null) && (wcdmaSignalQualityResults.Aclr != null))
                    Aclr = (AclrResults)(wcdmaSignalQualityResults.Aclr.Clone());
            }
        }
        #endregion
    }
}
