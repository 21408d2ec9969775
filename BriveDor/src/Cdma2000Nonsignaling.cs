/*
 * Runs the uplink signal-quality measurements for a CDMA2000 non-signaling test and turns each
 * quality check into a pass/fail outcome. The constructor builds one MeasureProcess per measured
 * quantity from the supplied parameters. MeasureUplinkQuality resets those processes and fetches
 * readings from the test set, either as a batch or one at a time. It feeds each reading to the
 * processes whose bit is still set in the measurement mask, and clears a bit once its process is
 * done. When the loop ends, an unstable process raises an exception. The ParseValueFromList
 * overloads read one number out of a comma-separated string.
 */
using System;
using System.Diagnostics;
namespace BriveDor
{
    public class Cdma2000Nonsignaling : Nonsignaling
    {
        /// <summary>
        /// Holds the same parameter object that was passed to the base constructor. It supplies the
        /// measurement flags, the per-quantity process settings and the power limits.
        /// </summary>
        protected Cdma2000NonsignalingParameters bk;
        public MeasureProcessing.MeasureProcess TxPowerMeasProcess;
        protected MeasureProcessing.MeasureProcess TxCurrentMeasProcess;
        protected MeasureProcessing.MeasureProcess FreqErrorMeasProcess;
        protected MeasureProcessing.MeasureProcess TimeErrorMeasProcess;
        protected MeasureProcessing.MeasureProcess WaveformQualityMeasProcess;
        protected MeasureProcessing.MeasureProcess SplatterHighSideMeasProcess;
        protected MeasureProcessing.MeasureProcess SplatterLowSideMeasProcess;
        protected MeasureProcessing.MeasureProcess RssiMeasureProcess;
        /// <summary>
        /// The float literal widens to the double -25.0 exactly. SetDefaultCalFactor can replace
        /// it.
        /// </summary>
        protected double cdmaDefaultCalFactor = -25.0f;
        public Cdma2000Nonsignaling(Cdma2000NonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            this.bk = inputParameters;

            this.RssiMeasureProcess = new MeasureProcessing.MeasureProcess(bk.RssiMeasureProcess);
            this.TxPowerMeasProcess = new MeasureProcessing.MeasureProcess(bk.TxPowerMeasureProcess);
            this.TxCurrentMeasProcess = new MeasureProcessing.MeasureProcess(bk.TxCurrentMeasureProcess);
            this.FreqErrorMeasProcess = new MeasureProcessing.MeasureProcess(bk.FreqErrorMeasureProcess);
            this.TimeErrorMeasProcess = new MeasureProcessing.MeasureProcess(bk.TimeErrorMeasureProcess);
            this.WaveformQualityMeasProcess = new MeasureProcessing.MeasureProcess(bk.WaveformQualityMeasureProcess);
            // Both splatter sides are built from the same SplatterMeasureProcess settings. They
            // are separate instances, so each side keeps its own readings and completion state.
            this.SplatterHighSideMeasProcess = new MeasureProcessing.MeasureProcess(bk.SplatterMeasureProcess);
            this.SplatterLowSideMeasProcess = new MeasureProcessing.MeasureProcess(bk.SplatterMeasureProcess);
        }
        /// <summary> Set the default calibration factor (in dB) for Cdma 2000. </summary>
        internal void SetDefaultCalFactor(double defaultCalFactor)
        {
            this.cdmaDefaultCalFactor = defaultCalFactor;
        }
        public override void MeasureUplinkQuality()
        {
            // Bit meanings as used below: 0x01 power, 0x02 frequency error, 0x04 time error, 0x08
            // waveform quality, 0x20 splatter.
            int measCode = bk.UplinkMeasurementFlags;    // power, freq error, time error, waveform quality, splatter
            
            bool measDone = false;
            
            ZendaZa.CdmaSignalQualityResultsStruct cdmaSignalQualityResults = new ZendaZa.CdmaSignalQualityResultsStruct();

            System.Collections.Generic.List<ZendaZa.CdmaSignalQualityResultsStruct> cdmaSignalQualityResultsList = null;
            int neededMeas = 0;

            // With an in-spec criterion and more than one power spec entry, the power process is
            // rebuilt using the limits and limit code of the entry at LimitIndex. Otherwise it
            // keeps the settings it was built with.
            if ((bk.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec) ||
                (bk.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec))
            {
                if (bk.TxPowerSpec.Length > 1)
                {
                    MeasureProcessing.MeasureProcessParameters measureProcessInput = bk.TxPowerMeasureProcess;
                    measureProcessInput.LimitMeasCode = bk.TxPowerSpec[bk.LimitIndex].MeasCode;
                    measureProcessInput.HighLimit = bk.TxPowerSpec[bk.LimitIndex].HighLimit;
                    measureProcessInput.LowLimit = bk.TxPowerSpec[bk.LimitIndex].LowLimit;

                    this.TxPowerMeasProcess = new MeasureProcessing.MeasureProcess(measureProcessInput);
                }
            }

            // Every process is reset before any readings arrive, so results from an earlier call
            // cannot count toward this one. The power reset comes after the possible rebuild, so
            // the reset reaches whichever power process is used below.
            this.TxPowerMeasProcess.ClearMeasurement();
            this.TxCurrentMeasProcess.ClearMeasurement();
            this.FreqErrorMeasProcess.ClearMeasurement();
            this.TimeErrorMeasProcess.ClearMeasurement();
            this.WaveformQualityMeasProcess.ClearMeasurement();
            this.SplatterHighSideMeasProcess.ClearMeasurement();
            this.SplatterLowSideMeasProcess.ClearMeasurement();

            // neededMeas becomes the largest ReadingsToMeetCriteria among the requested waveform,
            // frequency and time checks. For example, waveform 3 and frequency 5 give 5.
            neededMeas = 0;
            if (bk.MeasureWaveformQuality == YesNoParameter.Yes && bk.WaveformQualityMeasureProcess.ReadingsToMeetCriteria > neededMeas)
            {
                neededMeas = bk.WaveformQualityMeasureProcess.ReadingsToMeetCriteria;
            }
            if (bk.MeasureFreqError == YesNoParameter.Yes && bk.FreqErrorMeasureProcess.ReadingsToMeetCriteria > neededMeas)
            {
                neededMeas = bk.FreqErrorMeasureProcess.ReadingsToMeetCriteria;
            }
            if (bk.MeasureTimeError == YesNoParameter.Yes && bk.TimeErrorMeasureProcess.ReadingsToMeetCriteria > neededMeas)
            {
                neededMeas = bk.TimeErrorMeasureProcess.ReadingsToMeetCriteria;
            }

            // Power and splatter counts are considered only when none of the three checks above
            // asked for readings. For example, power 4 with splatter 2 gives 4.
            if (neededMeas == 0)
            {
                if (bk.MeasureTxPower == YesNoParameter.Yes && bk.TxPowerMeasureProcess.ReadingsToMeetCriteria > neededMeas)
                {
                    neededMeas = bk.TxPowerMeasureProcess.ReadingsToMeetCriteria;
                }
                if (bk.MeasureSplatter == YesNoParameter.Yes && bk.SplatterMeasureProcess.ReadingsToMeetCriteria > neededMeas)
                {
                    neededMeas = bk.SplatterMeasureProcess.ReadingsToMeetCriteria;
                }
            }

            if (neededMeas > 1)     // asynchoronous measurement works only when neededMeas is > 1
            {
                ((ZendaZa.IRfSignalAnalyzer)this.testSet).MeasureCdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Initiate.ToString(),measCode, neededMeas);
                // The batch fetch returns a list of results. The loop below consumes these before
                // falling back to single readings.
                cdmaSignalQualityResultsList =  ((ZendaZa.IRfSignalAnalyzer)this.testSet).MeasureCdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Fetch.ToString(),measCode, neededMeas);
            }

            do
            {
                // Each pass takes the next buffered result and removes it from the list. Once the
                // list is empty or was never fetched, the pass starts and fetches one single
                // measurement instead, but only while some flag bit remains.
                if ((cdmaSignalQualityResultsList != null) && (cdmaSignalQualityResultsList.Count > 0))
                {
                    cdmaSignalQualityResults = cdmaSignalQualityResultsList[0];
                    cdmaSignalQualityResultsList.RemoveAt(0);
                }
                else
                {
                    if (measCode > 0)
                    {
                        ((ZendaZa.IRfSignalAnalyzer)this.testSet).MeasureCdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Initiate.ToString(), measCode);
                    }
                    if (measCode > 0)
                    {
                        cdmaSignalQualityResults = ((ZendaZa.IRfSignalAnalyzer)this.testSet).MeasureCdmaSignalQuality(Pritatro.NexTestEquipment.MeasureAction.Fetch.ToString(),measCode);
                    }
                }

                // A reading is processed only for quantities whose bit is still set. A process
                // that is already done therefore receives no further readings, while other
                // quantities keep measuring.
                if (measCode > 0)
                {
                    if ((measCode & 0x01) == 0x01) TxPowerMeasProcess.ProcessNextReading(cdmaSignalQualityResults.CarrierChannelPower);
                    if ((measCode & 0x02) == 0x02) FreqErrorMeasProcess.ProcessNextReading(cdmaSignalQualityResults.FrequencyErrorInHz);
                    if ((measCode & 0x04) == 0x04) TimeErrorMeasProcess.ProcessNextReading(cdmaSignalQualityResults.TimeError);
                    if ((measCode & 0x08) == 0x08) WaveformQualityMeasProcess.ProcessNextReading(cdmaSignalQualityResults.WaveformQuality);
                    if ((measCode & 0x20) == 0x20)
                    {
                        // Each splatter side stops taking readings once it is done. This lets one
                        // side finish while the other still needs readings under the shared
                        // splatter bit.
                        if (this.SplatterHighSideMeasProcess.MeasurementDone == false)
                            SplatterHighSideMeasProcess.ProcessNextReading(cdmaSignalQualityResults.SplatterHighSide);
                        if (this.SplatterLowSideMeasProcess.MeasurementDone == false)
                            SplatterLowSideMeasProcess.ProcessNextReading(cdmaSignalQualityResults.SplatterLowSide);
                    }
                }

                // Each mask clears exactly one flag bit: 126 clears 0x01, 125 clears 0x02, 123
                // clears 0x04, 119 clears 0x08, and 95 clears 0x20. All of them also clear 0x80
                // and above. For example, a mask of 0x0B with power done becomes 0x0A.
                if (TxPowerMeasProcess.MeasurementDone) measCode &= 126; // clear flag
                if (FreqErrorMeasProcess.MeasurementDone) measCode &= 125;
                if (TimeErrorMeasProcess.MeasurementDone) measCode &= 123;
                if (WaveformQualityMeasProcess.MeasurementDone) measCode &= 119;
                // The splatter bit stays set until both sides have finished.
                if (SplatterHighSideMeasProcess.MeasurementDone && SplatterLowSideMeasProcess.MeasurementDone) measCode &= 95;

                // Don't wait for TX current measurement as it is not measued by exisitng callbox (CMU)
                if (measCode == 0)
                {
                    // The loop ends when all flag bits are clear; nothing feeds
                    // TxCurrentMeasProcess, so a requested Tx current is not waited on.
                    measDone = true;
                }

            } while (measDone == false);

            // The instability checks run in a fixed order, and only the first unstable process is
            // reported. The splatter checks use the power error code, so only their message sets
            // them apart.
            if (TxPowerMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Power measurement is unstable", TraceEventType.Error);
            }

            // This check can only reflect a state the process already held, because this method
            // feeds it no readings.
            if (TxCurrentMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.CurrentMeasurementIsUnstable,
                    "Tx current measurement is unstable", TraceEventType.Error);
            }

            if (FreqErrorMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.FrequencyErrorMeasurementIsUnstable,
                    "Frequency error measurement is unstable", TraceEventType.Error);
            }

            if (TimeErrorMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.TimeErrorMeasurementIsUnstable,
                    "Time error measurement is unstable", TraceEventType.Error);
            }

            if (WaveformQualityMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.WaveformQualityMeasurementIsUnstable,
                    "Waveform quality measurement is unstable", TraceEventType.Error);
            }

            if (SplatterHighSideMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Splatter high measurement is unstable", TraceEventType.Error);
            }

            if (SplatterLowSideMeasProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Splatter low measurement is unstable", TraceEventType.Error);
            }
        }
        /// <summary>
        /// Does nothing here. It is virtual, so a subclass can override it to set the generator's
        /// ESN.
        /// </summary>
        public virtual void SetRfSignalGeneratorEsn()
        {
            //Do nothing
        }
        /// <summary>
        /// Splits valueList again on every call. Use the array-reusing overload when reading
        /// several indexes from the same list.
        /// </summary>
        protected double ParseValueFromList(string valueList, int valueIndex)
        {
            string[] valueArray = null;
            return ParseValueFromList(valueList, valueIndex, ref valueArray);
        }
        /// <summary>
        /// Passes a null list, so valueArray must already be filled. Otherwise Split runs on null
        /// and throws an exception that the catch below does not handle.
        /// </summary>
        protected double ParseValueFromList(int valueIndex, ref string[] valueArray)
        {
            return ParseValueFromList(null, valueIndex, ref valueArray);
        }
        /// <summary>
        /// This method parses a list and gets a value for the specified index.
        /// Index is 0 based.  For example, index of 0 would return the first item
        /// in the list.
        /// </summary>
        /// <param name="valueList">Comma seperated list of values to parse</param>
        /// <param name="valueIndex">index of value to return</param>
        /// <param name="valueArray">array of strings, if this is null, the array gets populated (resulting in a performance hit and should be used only once per valueList)</param>
        /// <returns>From a list</returns>
        protected double ParseValueFromList(string valueList, int valueIndex, ref string[] valueArray)
        {
            // double.MinValue is the "no value" result. It is returned when the index is past the
            // end or the entry is not a number. For example, with "1.5,2,abc" index 1 returns 2,
            // while indexes 2 and 3 both return double.MinValue.
            double parsedValue = double.MinValue;
            try
            {
                // Only a null array triggers a split and is filled in for the caller through ref.
                // A non-null array is used as given, and valueList is then ignored.
                if (valueArray == null)
                    valueArray = valueList.Split(',');

                // The bounds check covers only indexes that are too large. A negative index passes
                // it and throws an IndexOutOfRangeException that is not caught.
                if (valueArray.Length >= (valueIndex + 1))
                    parsedValue = Convert.ToDouble(valueArray[valueIndex]);
            }
            catch (FormatException ex)
            {
                // A FormatException leaves parsedValue at double.MinValue and is not rethrown.
                string formatExMsg = ex.Message;
            }
            return parsedValue;
        }
    }
}
