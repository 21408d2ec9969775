using ZendaZa;
using System;
using System.Text;

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// Base measurement result used for measurements that are purely power.
    /// </summary>
    public class SignalQualityResults
    {
        #region Result accessors
        /// <summary>
        /// Gets or sets a value indicating whether there was an error with the test set while running
        /// the requested measurement.  If this field is set to no error, all of the rest of the fields
        /// in this object are populated with valid measured values, if this field is not set to no error,
        /// the rest of the fields are invalid.
        /// </summary>
        public TestSetErrorCode IntegrityError;

        /// <summary>
        /// Gets or sets the power level that was measured for the signal.
        /// </summary>
        public double CarrierChannelPower { get; set; }

        /// <summary>
        /// Gets or sets the carrier frequency error in Hz.
        /// </summary>
        public double FrequencyErrorInHz { get; set; }

        /// <summary>
        /// Gets or sets the carrier frequency error in ppm.
        /// </summary>
        public double FrequencyErrorInPpm { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SignalQualityResults class.
        /// </summary>
        public SignalQualityResults()
        {
            // double.MinValue marks a field as not yet measured; IsResultPopulated and Merge both
            // test for it, so a different default would make every field look measured and block
            // merging.
            FrequencyErrorInHz = double.MinValue;
            FrequencyErrorInPpm = double.MinValue;
            CarrierChannelPower = double.MinValue;
            // A fresh result starts with no error, which lets Merge take the first error it is
            // handed from another result.
            IntegrityError = TestSetErrorCode.NoError;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true if the measured result is populated with a valid result, that is
        /// a result that is neither NaN nor MinValue.
        /// </summary>
        /// <param name="result">Result to check if it is populated with a valid result.</param>
        /// <returns>True if the the result has a valid measurement in it.</returns>
        public bool IsResultPopulated(double result)
        {
            // Both NaN and MinValue count as empty. Infinity counts as populated here, although
            // ToLog prints it as NaN.
            if ((double.IsNaN(result) == true) || (result == double.MinValue))
                return false;

            return true;
        }

        /// <summary>
        /// Converts the signal quality results to a string.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            // Unmeasured fields go through ToLog first, so they print as NaN and not as the huge
            // negative MinValue.
            return string.Format("Integrity Error = {0}\r\nChannel Power = {1:0.0} dBm\r\n" +
                "Frequency Error = {2:0.00} Hz = {3:0.00} ppm\r\n",
                    IntegrityError,
                    ToLog(CarrierChannelPower),
                    ToLog(FrequencyErrorInHz),
                    ToLog(FrequencyErrorInPpm)
                );
        }

        /// <summary>
        /// Convert unpopulated results, to NaN for logging.
        /// </summary>
        /// <param name="result">Result to be checked and converted to NaN if it has min value.</param>
        /// <returns>The result or NaN if it was min value.</returns>
        protected double ToLog(double result)
        {
            // MinValue, NaN and either infinity all become NaN, so every missing value reads the
            // same way in logs and printed output.
            if ((result == double.MinValue) || (double.IsNaN(result)) || (double.IsInfinity(result)))
                return double.NaN;

            return result;
        }

        /// <summary>
        /// Converts the measurement results into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format.</returns>
        public virtual string ToLog()
        {
            // The column order must match ToLogHeader exactly, because log readers line values up
            // with header names by position.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(IntegrityError.ToString());
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(CarrierChannelPower));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInHz));
            stringBuilder.Append('\t');
            stringBuilder.AppendFormat("{0:0.00}", ToLog(FrequencyErrorInPpm));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts the header information into a log format (tab delimited string of results
        /// in a consistent order).
        /// </summary>
        /// <returns>The string representing the results in log format header format.</returns>
        public virtual string ToLogHeader()
        {
            // Any column added to or reordered in ToLog must change here in the same way, or the
            // columns shift under the wrong names.
            return "IntegrityError\tPower\tFreqErrorHz\tFreqErrorPpm";
        }

        /// <summary>
        /// This static method will return and instance of a derived class from the SignalQualityResults
        /// class that matches the specified signal type.
        /// </summary>
        /// <param name="signalType">The signal type to create a result class for.</param>
        /// <returns>The newly created result class oof some type derived from SignalQualityResults.</returns>
        public static SignalQualityResults Create(SignalType signalType)
        {
            SignalQualityResults subclassInstance = null;

            // All four UMTS FDD variants share the WCDMA result shape.
            if ((signalType == SignalType.WCDMA) || (signalType == SignalType.WCDMA_HSPA) || (signalType == SignalType.WCDMA_HSDPA) || (signalType == SignalType.WCDMA_HSDPA))
                subclassInstance = new WcdmaSignalQualityResults();
            else if ((signalType == SignalType.LTE_TDD) || (signalType == SignalType.LTE_FDD))
                subclassInstance = new LteSignalQualityResults();
            else if ((signalType == SignalType.CDMA2000) || (signalType == SignalType.EVDO_REV0))
                subclassInstance = new CdmaSignalQualityResults();
            else if (signalType == SignalType.TD_SCDMA)
                subclassInstance = new TdscdmaSignalQualityResults();
            else
                subclassInstance = new SignalQualityResults();

            return subclassInstance;
        }

        /// <summary>
        /// Merge this set of results with another set, only merging into missing fields
        /// a field must be MinValue to be merged into.  Only fields that in the other
        /// result set which are not MinValue are merged which allows two result sets
        /// with different fields populated to be merged.
        /// </summary>
        /// <param name="resultsToMergeWith">Results to get missing field from.</param>
        public virtual void Merge(SignalQualityResults resultsToMergeWith)
        {
            // The first error recorded is kept. An error from the other result only replaces
            // NoError, so merging never clears an error and never overwrites one error with
            // another.
            if ((IntegrityError == TestSetErrorCode.NoError) && (resultsToMergeWith.IntegrityError != TestSetErrorCode.NoError))
                IntegrityError = resultsToMergeWith.IntegrityError;

            // Each field fills only a gap: this object's value is kept if populated, and an empty
            // value in the other result never replaces anything. Merging two results that both
            // hold a value keeps this one's.
            if ((!IsResultPopulated(CarrierChannelPower)) && (IsResultPopulated(resultsToMergeWith.CarrierChannelPower)))
                CarrierChannelPower = resultsToMergeWith.CarrierChannelPower;

            if ((!IsResultPopulated(FrequencyErrorInHz)) && (IsResultPopulated(resultsToMergeWith.FrequencyErrorInHz)))
                FrequencyErrorInHz = resultsToMergeWith.FrequencyErrorInHz;

            if ((!IsResultPopulated(FrequencyErrorInPpm)) && (IsResultPopulated(resultsToMergeWith.FrequencyErrorInPpm)))
                FrequencyErrorInPpm = resultsToMergeWith.FrequencyErrorInPpm;
        }
        #endregion
    }
}
