/*
 * Turns parsed GSM calibration and test log data into result items for the Test class. Each
 * handler looks up named data set collections and reads per-row input items and output results
 * through tryGetInputItem and TryGetOutputResult. From those inputs it builds a result name and
 * appends a ResultItem, with limits and status when the handler supplies them. A missing
 * collection, input or output makes a handler return a new empty list, and on most paths a
 * ParseError is also recorded under ExtendedName in ParseErrorList. The test-style handlers first
 * call GatherCommonTestData for the channel and common data, return early with its failure item
 * when one is given, and end by appending GetOverallResult. Whether a Signal Path input is present
 * decides between two naming schemes and, for Tx calibration, between two sets of collection
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Reads a Tx DA calibration run in four stages and appends their items in this order:
        /// min/max power measurements, sweep trigger levels, NV channel results, then EDGE DPD
        /// results. Each required collection must occur exactly once. A count of zero or more than
        /// one, or any missing input or output, records a ParseError and returns a new empty list,
        /// so items from earlier stages are dropped.
        /// </summary>
        public List<ResultItem> GsmLinearTxCalHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();
            // Stays true only while Run Info carries a Signal Path input. When false, result names
            // omit the RFM device and the two NV stages read the alternative collection names.
            bool useRFM = true;
            string tag, dataSetCollectionName;

            tag = "Run Info";
            // A missing Run Info collection (count 0) is treated as a parse error here, whereas
            // GsmRxCalHandler returns NoData in that case.
            if (NumDataCollections(tag) != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection '" + tag + "'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            // Band is read from row 0 of Run Info and is required: its absence aborts the handler
            // with a ParseError.
            if (!tryGetInputItem(tag, 0, "Band", out string band, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            // A missing Signal Path is not an error; it only clears useRFM. The lookup's message
            // stays in errorMessage until the next lookup assigns it again.
            if (!tryGetInputItem(tag, 0, "Signal Path", out string signalPath, out errorMessage))
            {
                useRFM = false;
            }

            dataSetCollectionName = "MEASUREMENTS: GSM/EDGE Tx DA Cal Min/Max";
            if (NumDataCollections(dataSetCollectionName) != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection '" + dataSetCollectionName + "'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }

            // Each DataSet is one row, and i indexes it in every input and output lookup below.
            DataSet[] dataSets = DataSetCollectionDictionary[dataSetCollectionName].DataSet;
            int dataSetsLength = dataSets.Length;
            // Each row adds four items (GSM min, GSM max, EDGE min, EDGE max), so n rows yield 4n
            // items in this stage.
            for (int i = 0; i < dataSetsLength; i++)
            {
                // This test should have results for GSM min, GSM max, Edge min, and Edge max at each of the channels and power levels.
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel", out int channel, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(dataSetCollectionName, i, "Chain", out int chain, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // The non-short-circuit & always runs the RFM Device lookup. A failure aborts only
                // when useRFM is true, so data without a signal path may lack RFM Device, and
                // rfmDev then stays out of the names.
                if (!tryGetInputItem(dataSetCollectionName, i, "RFM Device", out int rfmDev, out errorMessage) & useRFM)
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(dataSetCollectionName, i, "PA Range", out int paRange, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                if (!TryGetOutputResult(dataSetCollectionName, i, "GSM MIN PMEAS", out Result res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // Fixed inclusive limits shared by all four power results of the row. For example,
                // 50 passes and 50.1 fails; NaN fails because both comparisons are false.
                double limitLL = -50;
                double limitUL = 50;
                string status = (res.Value >= limitLL && res.Value <= limitUL) ? "PASS" : "FAIL";

                // Example: channel 128, chain 0, RFM device 1 and PA range 2 give
                // GSM_TX_DA_CAL_CH_128_CHAIN_0_RFM_DEV_1_PA_2_GSM_MIN_PMEAS. Without a signal path
                // the RFM_DEV_1 part is dropped.
                string resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_RFM_DEV_{2}_PA_{3}_GSM_MIN_PMEAS", channel, chain, rfmDev, paRange);
                if (!useRFM)
                {
                    resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_PA_{2}_GSM_MIN_PMEAS", channel, chain, paRange);
                }
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, limitLL,
                    limitUL, null, status, null));

                // res is reused for the next three outputs. Each block recomputes status against
                // the same limits before adding its item.
                if (!TryGetOutputResult(dataSetCollectionName, i, "GSM MAX PMEAS", out res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                status = (res.Value >= limitLL && res.Value <= limitUL) ? "PASS" : "FAIL";

                resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_RFM_DEV_{2}_PA_{3}_GSM_MAX_PMEAS", channel, chain, rfmDev, paRange);
                if (!useRFM)
                {
                    resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_PA_{2}_GSM_MAX_PMEAS", channel, chain, paRange);
                }
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, limitLL,
                    limitUL, null, status, null));

                if (!TryGetOutputResult(dataSetCollectionName, i, "EDGE MIN PMEAS", out res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                status = (res.Value >= limitLL && res.Value <= limitUL) ? "PASS" : "FAIL";

                resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_RFM_DEV_{2}_PA_{3}_EDGE_MIN_PMEAS", channel, chain, rfmDev, paRange);
                if (!useRFM)
                {
                    resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_PA_{2}_EDGE_MIN_PMEAS", channel, chain, paRange);
                }
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, limitLL,
                    limitUL, null, status, null));

                if (!TryGetOutputResult(dataSetCollectionName, i, "EDGE MAX PMEAS", out res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                status = (res.Value >= limitLL && res.Value <= limitUL) ? "PASS" : "FAIL";

                resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_RFM_DEV_{2}_PA_{3}_EDGE_MAX_PMEAS", channel, chain, rfmDev, paRange);
                if (!useRFM)
                {
                    resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_PA_{2}_EDGE_MAX_PMEAS", channel, chain, paRange);
                }
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, limitLL,
                    limitUL, null, status, null));
            }

            // Trigger levels are added without limits or status, so these items carry only the
            // measured value.
            dataSetCollectionName = "TRIGGER Levels: Tx DA Cal Sweep";
            if (NumDataCollections(dataSetCollectionName) != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection '" + dataSetCollectionName + "'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            dataSets = DataSetCollectionDictionary[dataSetCollectionName].DataSet;
            dataSetsLength = dataSets.Length;
            for (int i = 0; i < dataSetsLength; i++)
            {
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel", out int channel, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(dataSetCollectionName, i, "Chain", out int chain, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // Same tolerance as in the first stage: a missing RFM Device aborts only when a
                // signal path is in use.
                if (!tryGetInputItem(dataSetCollectionName, i, "RFM Device", out int rfmDev, out errorMessage) & useRFM)
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(dataSetCollectionName, i, "Trigger Level", out Result res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                // Named per channel, chain and, when useRFM is set, RFM device. Unlike the power
                // items, no PA range is part of the name.
                string resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_RFM_DEV_{2}_TRIGGER_LEVEL", channel, chain, rfmDev);
                if (!useRFM)
                {
                    resultName = string.Format("GSM_TX_DA_CAL_CH_{0}_CHAIN_{1}_TRIGGER_LEVEL", channel, chain);
                }
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, null,
                    null, null, null));
            }

            // With a signal path the consolidated channels collection is read; otherwise the
            // header collection is read, and the same inputs and outputs are expected from it.
            dataSetCollectionName = "NV_Consolidated_GSM_Tx_CAL - Channels";
            if (!useRFM)
            {
                dataSetCollectionName = "NV_GSM_Tx_Cx_CAL - Header";
            }
            if (NumDataCollections(dataSetCollectionName) != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection '" + dataSetCollectionName + "'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            dataSets = DataSetCollectionDictionary[dataSetCollectionName].DataSet;
            dataSetsLength = dataSets.Length;
            for (int i = 0; i < dataSetsLength; i++)
            {
                // Chain plus three channel inputs identify each NV row; all four are required.
                if (!tryGetInputItem(dataSetCollectionName, i, "Chain", out int chain, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // This is necessary because we use same input parameter for channel as in other 'TRIGGER Levels: Tx DA Cal Sweep' otherwise duplicate errors
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel - 1", out int channel1, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel - 2", out int channel2, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel - 3", out int channel3, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                if (!TryGetOutputResult(dataSetCollectionName, i, "AMAM Max Pwr", out Result res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // AMAM Max Pwr gets no lower limit and an upper limit of 10000, with no status
                // computed here. The null lower limit is typed explicitly as double?.
                string resultName = string.Format("GSM_NV_TX_CAL_CHANNELS_CHAIN_{0}_CH1_{1}_CH2_{2}_CH3_{3}_AMAM_MAX_PWR", chain, channel1, channel2, channel3);
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, (double?)null,
                    10000, null, null));

                if (!TryGetOutputResult(dataSetCollectionName, i, "Predistortion RGI", out res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // Predistortion RGI must fall within 0 to 100 inclusive and gets its own PASS/FAIL
                // status; for example 100 passes and 101 fails.
                double limitLL = 0;
                double limitUL = 100;
                string status = (res.Value >= limitLL && res.Value <= limitUL) ? "PASS" : "FAIL";
                resultName = string.Format("GSM_NV_TX_CAL_CHANNELS_CHAIN_{0}_CH1_{1}_CH2_{2}_CH3_{3}_PREDISTORTION_RGI",
                    chain, channel1, channel2, channel3);
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, limitLL,
                    limitUL, null, status, null));
            }

            // The EDGE DPD collection follows the same choice between the two collection names as
            // the channel stage.
            dataSetCollectionName = "NV_Consolidated_GSM_Tx_CAL - EDGE DPD Cal Results";
            if (!useRFM)
            {
                dataSetCollectionName = "NV_GSM_Tx_Cx_CAL - EDGE DPD Cal Results";
            }
            if (NumDataCollections(dataSetCollectionName) != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection '" + dataSetCollectionName + "'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            dataSets = DataSetCollectionDictionary[dataSetCollectionName].DataSet;
            dataSetsLength = dataSets.Length;
            for (int i = 0; i < dataSetsLength; i++)
            {
                if (!tryGetInputItem(dataSetCollectionName, i, "Channel", out int channel, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                // Correlation Delay is added with no limits, keyed by channel.
                if (!TryGetOutputResult(dataSetCollectionName, i, "Correlation Delay", out Result res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                
                string resultName = string.Format("GSM_NV_TX_CAL_CHANNELS_CH_{0}_CORRELATION_DELAY", channel);
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, null, null, null, null));

                if (!TryGetOutputResult(dataSetCollectionName, i, "DPD EDGE Min Pwr", out res, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // The DPD minimum power item has no lower limit and an upper limit of 50, without
                // a computed status.
                resultName = string.Format("GSM_NV_TX_CAL_CHANNELS_CHAIN_{0}_DPD_EDGE_MIN_PWR", channel);
                resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, null,
                    50, null, null));
            }

            // The overall item is taken from the last collection read, the EDGE DPD one, and this
            // call assigns errorMessage again. The item is appended either way, so all per-row
            // items are still returned.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out errorMessage));

            return resultItemList;
        }

        /// <summary>
        /// Reports ORFS modulation results per frequency offset for one test. Common data and Tx
        /// Level come from row 0 of the conditions collection, each row of the results collection
        /// adds one item, and one overall item follows. Failures here return an empty list without
        /// adding to ParseErrorList; only errorMessage carries the cause.
        /// </summary>
        public List<ResultItem> GsmORFSModTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = String.Empty;
            string dataSetCollectionName, tag;
            int k;
            // Prefers the collection named by the Conditions tag and falls back to the unnamed
            // collection when none exists. Tx Level and the overall result both read whichever
            // name is chosen.
            dataSetCollectionName = DalbeVan.DataSetCollection.BuildTag("Conditions");
            if (NumDataCollections(dataSetCollectionName) == 0)
            {
                dataSetCollectionName = "Unnamed DataSetCollection";
                NumDataCollections(dataSetCollectionName);
            }

            // A false return aborts with the helper's errorMessage and no items.
            if (!GatherCommonTestData(dataSetCollectionName, 0, out TestItem testItem, out ResultItem failResultItem, out errorMessage))
            {
                return new List<ResultItem>();
            }
            // A non-null failure item replaces all other results: the list then holds only that
            // item.
            if (failResultItem != null)
            {
                resultItemList.Add(failResultItem);
                return resultItemList;
            }

            if (!tryGetInputItem(dataSetCollectionName, 0, "Tx Level", out int txPowerThres, out errorMessage))
            {
                return new List<ResultItem>();
            }

            tag = DalbeVan.DataSetCollection.BuildTag("Results");
            // The results collection is indexed by its built tag directly, without a
            // NumDataCollections count check.
            DataSet[] dataSets = DataSetCollectionDictionary[tag].DataSet;
            k = dataSets.Length;
            // Every per-offset item shares the channel from the common test data.
            int ulCh = testItem.Channel;
            double offsetVal;
            string ulModName = "";
            for (int i = 0; i < k; i++)
            {
                if (!tryGetInputItem(tag, i, "Offset", out offsetVal, out errorMessage))
                {
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tag, i, "ORFS_Mod", out Result result, out errorMessage))
                {
                    return new List<ResultItem>();
                }

                // ExtendedName picks the EDGE or GSM prefix, and the offset is divided by 1000 for
                // the name. For example, Tx level 5, channel 62 and offset 400000 give
                // QC_GSM_ModRel_PS5_CH62_400, while an offset of 250 gives a _0.25 suffix,
                // formatted with the current culture.
                if (ExtendedName.Contains("EDGE"))
                {
                    ulModName = string.Format("QC_EDGE_ModRel_PS{0}_CH{1}_{2}", txPowerThres, ulCh, offsetVal / 1000);
                }
                else
                {
                    ulModName = string.Format("QC_GSM_ModRel_PS{0}_CH{1}_{2}", txPowerThres, ulCh, offsetVal / 1000);
                }
                // Each offset item has a lower limit of -100 and no upper limit, and carries the
                // common testItem.
                resultItemList.Add(new ResultItem(UniqueName, ulModName, result, testItem, -100,
                    null, null, null));
            }
            string overallErrorMessage = "";
            if (ExtendedName.Contains("EDGE"))
            {
                // The overall name is the per-offset name without the offset suffix.
                ulModName = string.Format("QC_EDGE_ModRel_PS{0}_CH{1}", txPowerThres, ulCh);
            }
            else
            {
                ulModName = string.Format("QC_GSM_ModRel_PS{0}_CH{1}", txPowerThres, ulCh);
            }
            // The overall result's error is appended to errorMessage, so a
            // failure there does not discard the per-offset results.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out overallErrorMessage, ulModName));
            if (!String.IsNullOrEmpty(overallErrorMessage))
            {
                errorMessage = util.errorBuilder(errorMessage, overallErrorMessage);
            }
            return resultItemList;
        }

        /// <summary>
        /// Mirrors GsmORFSModTestHandler for switching results: it reads ORFS_Sw and names items
        /// SwiAbs. Failures inside the per-offset loop also record a ParseError here, while
        /// failures in common data or Tx Level do not.
        /// </summary>
        public List<ResultItem> GsmORFSSwTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = String.Empty;
            string dataSetCollectionName, tag;
            int k;
            dataSetCollectionName = DalbeVan.DataSetCollection.BuildTag("Conditions");
            if (NumDataCollections(dataSetCollectionName) == 0)
            {
                dataSetCollectionName = "Unnamed DataSetCollection";
                NumDataCollections(dataSetCollectionName);
            }

            if (!GatherCommonTestData(dataSetCollectionName, 0, out TestItem testItem, out ResultItem failResultItem, out errorMessage))
            {
                return new List<ResultItem>();
            }
            if (failResultItem != null)
            {
                resultItemList.Add(failResultItem);
                return resultItemList;
            }

            if (!tryGetInputItem(dataSetCollectionName, 0, "Tx Level", out int txPowerThres, out errorMessage))
            {
                return new List<ResultItem>();
            }

            tag = DalbeVan.DataSetCollection.BuildTag("Results");
            DataSet[] dataSets = DataSetCollectionDictionary[tag].DataSet;
            k = dataSets.Length;
            int ulCh = testItem.Channel;
            double offsetVal;
            string ulModName = "";
            for (int i = 0; i < k; i++)
            {
                if (!tryGetInputItem(tag, i, "Offset", out offsetVal, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tag, i, "ORFS_Sw", out Result result, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                if (ExtendedName.Contains("EDGE"))
                {
                    // Same naming as the modulation handler with SwiAbs in place of ModRel; for
                    // example, an offset of 600000 gives a _600 suffix.
                    ulModName = string.Format("QC_EDGE_SwiAbs_PS{0}_CH{1}_{2}", txPowerThres, ulCh, offsetVal / 1000);
                }
                else
                {
                    ulModName = string.Format("QC_GSM_SwiAbs_PS{0}_CH{1}_{2}", txPowerThres, ulCh, offsetVal / 1000);
                }
                resultItemList.Add(new ResultItem(UniqueName, ulModName, result, testItem, -100,
                    null, null, null));
            }
            string overallErrorMessage = "";
            if (ExtendedName.Contains("EDGE"))
            {
                ulModName = string.Format("QC_EDGE_SwiAbs_PS{0}_CH{1}", txPowerThres, ulCh);
            }
            else
            {
                ulModName = string.Format("QC_GSM_SwiAbs_PS{0}_CH{1}", txPowerThres, ulCh);
            }
            // The overall item is appended before its error is checked, so a failure there only
            // adds text to errorMessage.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out overallErrorMessage, ulModName));
            if (!String.IsNullOrEmpty(overallErrorMessage))
            {
                errorMessage = util.errorBuilder(errorMessage, overallErrorMessage);
            }
            return resultItemList;
        }

        /// <summary>
        /// Reports maximum frequency error and average RMS phase error for one test, both from row
        /// 0, then adds an overall item. Every failure before the overall step records a ParseError
        /// and returns an empty list.
        /// </summary>
        public List<ResultItem> GsmPhaseAndFreqErrTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = String.Empty;

            // Same fallback as the ORFS handlers: the unnamed collection is used when no
            // collection has the built tag.
            string dataSetCollectionName = DalbeVan.DataSetCollection.BuildTag("GSMPhaseAndFreqErr");
            if (NumDataCollections(dataSetCollectionName) == 0)
            {
                dataSetCollectionName = "Unnamed DataSetCollection";
                NumDataCollections(dataSetCollectionName);
            }

            if (!GatherCommonTestData(dataSetCollectionName, 0, out TestItem testItem, out ResultItem failResultItem, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            if (failResultItem != null)
            {
                resultItemList.Add(failResultItem);
                return resultItemList;
            }

            if (!tryGetInputItem(dataSetCollectionName, 0, "Tx Level", out int txPowerThres, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }

            // The outputs are read from the same collection as the common data and Tx Level,
            // including the unnamed collection when it was substituted above.
            string tag = dataSetCollectionName;
            // maxFreqErr and avgRMSPhErr each get a lower limit of 0 and no upper limit.
            if (!TryGetOutputResult(tag, 0, "maxFreqErr", out Result result, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            int ulCh = testItem.Channel;

            string testName = string.Format("QC_GSM_FREQ_ERROR_PS{0}_CH{1}", txPowerThres, ulCh);

            resultItemList.Add(new ResultItem(UniqueName, testName, result, testItem, 0,
                        null, null, null));


            if (!TryGetOutputResult(tag, 0, "avgRMSPhErr", out result, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            // Example: Tx level 5 and channel 62 give QC_GSM_RMS_ERROR_5_CH62, beside
            // QC_GSM_FREQ_ERROR_PS5_CH62 for the frequency item.
            testName = string.Format("QC_GSM_RMS_ERROR_{0}_CH{1}", txPowerThres, ulCh);
            resultItemList.Add(new ResultItem(UniqueName, testName, result, testItem, 0,
                        null, null, null));

            // The overall item uses its own PHASE_FREQ_ERROR name, built from the same Tx level
            // and channel.
            testName = string.Format("QC_GSM_PHASE_FREQ_ERROR_PS{0}_CH{1}", txPowerThres, ulCh);
            string overallErrorMessage = "";
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out overallErrorMessage, testName));
            if (!String.IsNullOrEmpty(overallErrorMessage))
            {
                errorMessage = util.errorBuilder(errorMessage, overallErrorMessage);
            }
            return resultItemList;
        }

        /// <summary>
        /// Verifies Tx and Rx calibration for each row of the unnamed collection, adding a Tx error
        /// item and an Rx error item per row, then one overall item. Zero such collections returns
        /// NoData; more than one records a ParseError.
        /// </summary>
        public List<ResultItem> GsmRFCalVerificationTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = String.Empty;

            string tag = "Unnamed DataSetCollection";
            int datasetCollectionError = NumDataCollections(tag);
            if (datasetCollectionError == 0)
            {
                return NoData(out errorMessage);
            }
            else if (datasetCollectionError != 1)
            {
                errorMessage = "Unexpected number of \"" + tag
                    + "\" DataSetCollections in GsmRFCalVerificationTest test";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }

            string dataSetCollectionName = tag;
            DataSet[] dataSets = DataSetCollectionDictionary[dataSetCollectionName].DataSet;
            int k = dataSets.Length;
            // Both start at -1 and are assigned by each row. With zero rows the overall item is
            // named QC_GSM_RFCAL_VERIFICATION_PS-1_CH-1; otherwise it uses the last row's values.
            int txPowerThres = -1;
            int ch = -1;
            string testName = "";
            string temp = "";

            for (int i = 0; i < k; i++)
            {
                // Common data is gathered per row here, so each row can carry a different channel.
                if (!GatherCommonTestData(dataSetCollectionName, i, out TestItem testItem, out ResultItem failResultItem, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // Returning here keeps the items already added for earlier rows, followed by the
                // failure item.
                if (failResultItem != null)
                {
                    resultItemList.Add(failResultItem);
                    return resultItemList;
                }

                if (!tryGetInputItem(dataSetCollectionName, i, "Tx Level", out txPowerThres, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }
                // Rx Power is read as a double because it shifts the Rx error limits below.
                if (!tryGetInputItem(dataSetCollectionName, i, "Rx Power", out double rxPower, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                ch = testItem.Channel;

                temp = "Expected Tx Power";
                if (!TryGetOutputResult(dataSetCollectionName, i, temp, out Result expTxPowerRes, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                temp = "Tx Error";
                if (!TryGetOutputResult(dataSetCollectionName, i, temp, out Result txErrorRes, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                testName = string.Format("QC_GSM_TX_ERROR_PS{0}_CH{1}", txPowerThres, ch);
                // Limits are shifted by the expected Tx power. With an expected power of 10, error
                // limits -2 and 2 and an error value of 0.5, the item gets limits 8 and 12, and
                // the value after them is 10 - 0.5 = 9.5.
                resultItemList.Add(new ResultItem(UniqueName, testName, txErrorRes, testItem, expTxPowerRes.Value + txErrorRes.LL,
                    expTxPowerRes.Value + txErrorRes.UL, expTxPowerRes.Value - txErrorRes.Value,
                    null, null));

                temp = "Rx Error";
                if (!TryGetOutputResult(dataSetCollectionName, i, temp, out Result rxPowerErrorRes, out errorMessage))
                {
                    ParseError pe = new ParseError(ExtendedName, errorMessage);
                    ParseErrorList.Add(pe);
                    return new List<ResultItem>();
                }

                testName = string.Format("QC_GSM_RX_ERROR_PS{0}_CH{1}", txPowerThres, ch);
                // Rx limits are shifted by the row's Rx Power in the same way. For example, Rx
                // Power -60 with limits -1 and 1 and error 0.3 gives limits -61 and -59 and a
                // following value of -60.3.
                resultItemList.Add(new ResultItem(UniqueName, testName, rxPowerErrorRes, testItem, rxPower + rxPowerErrorRes.LL,
                    rxPower + rxPowerErrorRes.UL, rxPower - rxPowerErrorRes.Value,
                    null, null));
            }

            testName = string.Format("QC_GSM_RFCAL_VERIFICATION_PS{0}_CH{1}", txPowerThres, ch);
            temp = "";
            // An error from the overall result is appended to errorMessage, and the per-row items
            // are kept.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out temp, testName));
            if (!String.IsNullOrEmpty(temp))
            {
                errorMessage = util.errorBuilder(errorMessage, temp);
            }
            return resultItemList;
        }
        /// <summary>
        /// Collects Rx gain offsets from each row of each GSM Rx FreqComp collection, one item per
        /// row with no limits. A missing Run Info collection returns NoData, and zero FreqComp
        /// collections give an empty list with no error.
        /// </summary>
        public List<ResultItem> GsmRxCalHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = "";
            // Unlike the Tx handler, useRFM is decided per row and never set back to true. Once a
            // row lacks Signal Path, that row and every later row, across collections, use the
            // name without SIGPATH.
            bool useRFM = true;
            string tag, dataSetCollectionName;

            tag = "Run Info";
            int numCollections = NumDataCollections(tag);
            if (numCollections == 0)
            {
                return NoData(out errorMessage);
            }
            if (numCollections != 1)
            {
                errorMessage = "Unexpected number of DataSetCollection 'Run Info'";
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }
            if (!tryGetInputItem(tag, 0, "Band", out string band, out errorMessage))
            {
                ParseError pe = new ParseError(ExtendedName, errorMessage);
                ParseErrorList.Add(pe);
                return new List<ResultItem>();
            }

            dataSetCollectionName = "MEASUREMENTS: GSM Rx FreqComp";
            int n = NumDataCollections(dataSetCollectionName);
            // When several collections share the name, each is reached through BuildTag with its
            // index; a single collection is looked up by the plain name.
            for (int ds = 0; ds < n; ds++)
            {
                if (n > 1)
                {
                    tag = DalbeVan.DataSetCollection.BuildTag(dataSetCollectionName, ds);
                }
                else
                {
                    tag = dataSetCollectionName;
                }
                // This test should have a number of results such as GSM- low gain mode, GSM- high gain mode, Edge- low gain mode, Edge- high gain mode, UMTS- low gain mode, and UMTS- high gain mode.

                DataSet[] dataSets = DataSetCollectionDictionary[tag].DataSet;
                int dataSetsLength = dataSets.Length;
                for (int i = 0; i < dataSetsLength; i++)
                {
                    if (!tryGetInputItem(tag, i, "Channel", out int channel, out errorMessage))
                    {
                        ParseError pe = new ParseError(ExtendedName, errorMessage);
                        ParseErrorList.Add(pe);
                        return new List<ResultItem>();
                    }
                    if (!tryGetInputItem(tag, i, "RxLevel", out int rxLevel, out errorMessage))
                    {
                        ParseError pe = new ParseError(ExtendedName, errorMessage);
                        ParseErrorList.Add(pe);
                        return new List<ResultItem>();
                    }
                    if (!tryGetInputItem(tag, i, "Signal Path", out int signalPath1, out errorMessage))
                    {
                        useRFM = false;
                    }
                    if (!tryGetInputItem(tag, i, "RxNvContainer", out int rxNvContainer, out errorMessage))
                    {
                        ParseError pe = new ParseError(ExtendedName, errorMessage);
                        ParseErrorList.Add(pe);
                        return new List<ResultItem>();
                    }
                    if (!tryGetInputItem(tag, i, "RxGainRange", out int rxGainRange, out errorMessage))
                    {
                        ParseError pe = new ParseError(ExtendedName, errorMessage);
                        ParseErrorList.Add(pe);
                        return new List<ResultItem>();
                    }

                    if (!TryGetOutputResult(tag, i, "RxGainOffset", out Result res, out errorMessage))
                    {
                        ParseError pe = new ParseError(ExtendedName, errorMessage);
                        ParseErrorList.Add(pe);
                        return new List<ResultItem>();
                    }
                    // Example: band 900, channel 62, Rx level -60, signal path 1, NV container 0
                    // and gain range 2 give
                    // GSM_900_RX_GAIN_OFFSET_CH_62_RX_LEVEL_-60_SIGPATH_1_NVC0_RX_GAIN_RANGE_2.
                    string resultName = string.Format("GSM_{0}_RX_GAIN_OFFSET_CH_{1}_RX_LEVEL_{2}_SIGPATH_{3}_NVC{4}_RX_GAIN_RANGE_{5}"
                        , band, channel, rxLevel, signalPath1, rxNvContainer, rxGainRange);
                    if (!useRFM)
                    {
                        resultName = string.Format("GSM_{0}_RX_GAIN_OFFSET_CH_{1}_RX_LEVEL_{2}_NVC{3}_RX_GAIN_RANGE_{4}"
                        , band, channel, rxLevel, rxNvContainer, rxGainRange);
                    }
                    resultItemList.Add(new ResultItem(UniqueName, resultName, res, null, null,
                        null, null, null));
                } // for (int i = 0; i < dataSetsLength; i++)
            } // for (int ds = 0; ds < n; ds++)

            // Items come back in collection order, then row order, with no overall item added.
            return resultItemList;
        }
    }
}
