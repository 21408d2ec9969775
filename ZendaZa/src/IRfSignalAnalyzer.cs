/*
 * Declares the analyzer half of a test set. Setters fix measurements, modulation, signal type,
 * band, bandwidth, channel, expected power, RF path and port, bursting, TD-SCDMA and LTE
 * configuration, coordination, cell ID and CDMA radio configuration. Measure calls return
 * signal-quality results for CDMA, LTE, WCDMA and TD-SCDMA, plus a frequency error as a double.
 */
using System.Collections.Generic;
using ZendaZa_WCDMA;

namespace ZendaZa
{
    public interface IRfSignalAnalyzer
    {
        /// <summary>
        /// Takes three boolean flags, one for each of WCP, WWQ and WACL, to select what is
        /// initialised.
        /// </summary>
        void IRfSignalAnalyzerInitMeasurements(bool WCP, bool WWQ, bool WACL);
        void IRfSignalAnalyzerSetModulation(string strModulation);
        void IRfSignalAnalyzerSetSignalType(string strSignalType);
        void IRfSignalAnalyzerSetBand(string band, string SFR, string SGA);
        void IRfSignalAnalyzerSetBandwidth(double bandwidth);
        void IRfSignalAnalyzerSetChannel(int channel);
        void IRfSignalAnalyzerSetExpectedPower(double power);
        void IRfSignalAnalyzerSetPrimaryRfPath(string rfPath);
        void IRfSignalAnalyzerSetPrimaryRfPort(TxRfPort rfPort);
        void IRfSignalAnalyzerSetSignalBurstingState(string stringBurstingState);
        void IRfSignalAnalyzerSetTdscdmaConfiguration(string firstActiveUplinkTimeslot, string duplexSwitchPointTimeslot);
        /// <summary>
        /// The count of active resource blocks and the index they start from are passed as two
        /// separate integers.
        /// </summary>
        void IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks(int numberOfActiveResourceBlocks, int activeResourceBlockStartIndex);
        void IRfSignalAnalyzerSetLteTddConfiguration(string strUplinkDownlinkConfiguration, string strSpecialSubframeConfiguration);
        void IRfSignalAnalyzerSetMeasurementCoordination(string strMeasurementCoordination);
        void IRfSignalAnalyzerSetLteCellId(int cellId);
        void IRfSignalAnalyzerSetCdmaRadioConfiguration(string radioConfiguration);

        /// <summary>
        /// Each technology has a pair of measure calls: one returns a single result, and the other
        /// takes numberOfReadings and returns a list of results.
        /// </summary>
        CdmaSignalQualityResultsStruct MeasureCdmaSignalQuality(string measureAction, int measureFlags);
        List<CdmaSignalQualityResultsStruct> MeasureCdmaSignalQuality(string measureAction, int measureFlags, int numberOfReadings);
        List<LteSignalQualityResultsStruct> MeasureLteSignalQuality(string measureAction, int measureFlags, int numberOfReadings);
        LteSignalQualityResultsStruct MeasureLteSignalQuality(string measureAction, int measureFlags);
        WcdmaSignalQualityResults MeasureWcdmaSignalQuality(string strMasureAction, int measureFlags);
        List<WcdmaSignalQualityResults> MeasureWcdmaSignalQuality(string strMasureAction, int measureFlags, int numberOfReadings);
        List<TdscdmaSignalQualityResults> MeasureTdscdmaSignalQuality(string strMasureAction, int measureFlags, int numberOfReadings);
        TdscdmaSignalQualityResults MeasureTdscdmaSignalQuality(string strMasureAction, int measureFlags);
        /// <summary>
        /// Unlike the setters, this call returns a measured double and takes no arguments.
        /// </summary>
        double IRfSignalAnalyzerMeasureFrequencyError();
    }
}
