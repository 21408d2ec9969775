/*
 * Turns parsed calibration and RF test log data into named ResultItem lists for one test, selected
 * by its ExtendedName. QscTestHandler tries a fixed set of regex patterns against ExtendedName,
 * runs the sub-handler of the first match, and then always appends the overall results. The QSC
 * and XO sub-handlers read data-set collections by tag, pull input items and output results row by
 * row, and build each result name from those inputs. On the first failed lookup they usually
 * record a ParseError and return an empty list, which drops any results already built. The CDMA
 * RFVFS handlers only describe a collection name and its items in a DscData and leave the reading
 * to GenericRfvfsHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Builds one result per Rx gain calibration row. Each name comes from the band, sub band
        /// and signal path of a parameters collection plus the row's frequency and LNA state. FBRx
        /// Gain data must be present, and it supplies the test item shared by all results. With no
        /// FBRx or no Rx gain parameters collection, NoData supplies the return value.
        /// </summary>
        public List<ResultItem> qscSub6ConnectedResults(out string errorMessage)
        {
            errorMessage = "";
            var retVal = new List<ResultItem>();

            String dscName = "PARAMETERS: FBRx Gain";
            Int32 numDataSets;
            TestItem testItem;
            ResultItem resultItem;
            numDataSets = NumDataCollections(dscName);
            if (numDataSets == 0)
            {
                return (NoData(out errorMessage));
            }
            else
            {
                // Data set 0 of the FBRx collection provides the testItem that is attached to
                // every ResultItem created below.
                if (!GatherCommonTestData(dscName, 0, out testItem, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }

                // Band is read from data set 0 of the FBRx collection, so that a missing Band ends
                // the method with a parse error before any Rx results are built.
                for (Int32 dataSetIndex = 0; dataSetIndex < numDataSets; ++dataSetIndex)
                {
                    Int32 Band;
                    if (!tryGetInputItem<Int32>(dscName, 0, "Band", out Band, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return (new List<ResultItem>());
                    }
                }
            }


            // The Rx gain section is checked on its own, so a log that has FBRx data but no Rx
            // gain parameters still ends in NoData.
            dscName = "PARAMETERS: Rx Gain Calibration Parameters";
            numDataSets = NumDataCollections(dscName);
            if (numDataSets == 0)
            {
                return (NoData(out errorMessage));
            }
            // Parameters collection i is paired with results collection i through the shared
            // tagIndex, so both kinds must be numbered the same way.
            for (Int32 parameterDataSetIndex = 0; parameterDataSetIndex < numDataSets; ++parameterDataSetIndex)
            {
                // Each Rx Gain parameters collection is looked up by tag from its base name and
                // index, or by its base name alone when it is the only one.
                int? tagIndex = numDataSets > 1 ? parameterDataSetIndex : (int?)null;
                String curParametersTag = DalbeVan.DataSetCollection.BuildTag(dscName, tagIndex);
                int Band;
                if (!tryGetInputItem<Int32>(curParametersTag, 0, "Band", out Band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                int subBand;
                if (!tryGetInputItem<Int32>(curParametersTag, 0, "Sub Band", out subBand, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                int signalPath;
                if (!tryGetInputItem<Int32>(curParametersTag, 0, "Signal Path", out signalPath, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                String curResultsTag = DalbeVan.DataSetCollection.BuildTag("MEASUREMENTS: Rx Gain Calibration Results", tagIndex);
                // The row count comes from the matching results collection rather than from
                // numDataSets, so each parameters collection can have its own number of rows.
                Int32 numResults = DataSetCollectionDictionary[curResultsTag].NumDataSets;
                for (Int32 dataSetIndex = 0; dataSetIndex < numResults; ++dataSetIndex)
                {
                    Int32 frequency;
                    Int32 lnaState;
                    Result agcResult;
                    if (!tryGetInputItem<Int32>(curResultsTag, dataSetIndex, "Frequency", out frequency, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return (new List<ResultItem>());
                    }
                    if (!tryGetInputItem<Int32>(curResultsTag, dataSetIndex, "LNA State", out lnaState, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return (new List<ResultItem>());
                    }
                    if (!TryGetOutputResult(curResultsTag, dataSetIndex, "AGC Offset", out agcResult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return (new List<ResultItem>());
                    }
                    // For example, Band 5, sub band 0, signal path 2, LNA state 1 and frequency
                    // 881 give "QSC_5_0_C_2_RX_LNA_1_FREQ_881". Note the underscore after C, which
                    // the Tx names below do not have.
                    String name = String.Format("QSC_{0}_{1}_C_{2}_RX_LNA_{3}_FREQ_{4}", Band, subBand, signalPath, lnaState, frequency);
                    retVal.Add(new ResultItem(UniqueName, name, agcResult, testItem));
                }
            }

            return (retVal);
        }


        /// <summary>
        /// Reads Tx linearizer data for one bandwidth and one sweep frequency. The bandwidth is
        /// taken from the test name, and the frequency from the first full-bias sweep collection
        /// key. It emits a thermistor ADC result and then results from six sweep collections:
        /// full-bias full, min and max, then APT full, min and max. Band and sub band come from the
        /// Run Info collection.
        /// </summary>
        List<ResultItem> qscSub6UnconnectedResults(out string errorMessage)
        {
            //check qsc_api.c
            List<ResultItem> retVal = new List<ResultItem>();
            errorMessage = "";

            // The greedy ".+_" still leaves the final digit run for the group. For example,
            // "A_10_20MHz" yields "20", because the digits must sit right before "MHz" at the end.
            Match mhzVersionMatch = Regex.Match(ExtendedName, @"^.+_(\d+)MHz$");
            if (!mhzVersionMatch.Success)
            {
                errorMessage = "Missing MHz Version from Test Extended Name (" + ExtendedName + ")";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }
            String mhzVersion = mhzVersionMatch.Groups[1].Value;
            String sweepFrequencyDataSetCollectionKey = null;
            String sweepFrequency = null;
            // Keys are walked in DataSetCollectionOrder, and the first key with this prefix wins.
            // Its trailing digits after a space become the frequency, so a key ending in
            // "Frequency 1234" gives "1234".
            foreach (String dataSetCollectionKey in DataSetCollectionOrder)
            {
                if (dataSetCollectionKey.StartsWith("MEASUREMENTS: FULL Bias Tx Linearizer Sweep for BW"))
                {
                    Match frequencyMatch = Regex.Match(dataSetCollectionKey, @" (\d+)$");
                    if (!frequencyMatch.Success)
                    {
                        errorMessage = "Frequency not found at end of DataSetCollection (" + dataSetCollectionKey + ")";
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return (new List<ResultItem>());
                    }
                    sweepFrequency = frequencyMatch.Groups[1].Value;
                    sweepFrequencyDataSetCollectionKey = dataSetCollectionKey;
                    break;
                }
            }
            // The returned list has consecutive duplicate Path Info entries removed (see
            // PreProcessPathInfo).
            var pathInfoDataList = PreProcessPathInfo(); // Path Info boiled down so each element is a new set of parameters

            // Only the first Path Info entry is used. Its SignalPath names every Min and Max
            // result below.
            PathInfoData pathInfoData = pathInfoDataList[0];
            Int32 nBws = NumDataCollections(sweepFrequencyDataSetCollectionKey); // number of data sets within the "Full Bias Tx Linearizer Sweep for BW" key
            // The deduplicated Path Info count must equal the number of collections under the
            // sweep key. For example, two distinct Path Info entries against one sweep collection
            // stop the method here.
            if (pathInfoDataList.Count != nBws)
            {
                errorMessage = String.Format("Unexpected number Path Info DataSetCollections ({0})", pathInfoDataList.Count);
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }

            String runInfoKey = "Tx Linearizer: Run Info";

            TestItem testItem;
            ResultItem resultItem;
            // The Run Info collection supplies the testItem, Band and Sub Band shared by every
            // name this method builds.
            if (!GatherCommonTestData(runInfoKey, 0, out testItem, out resultItem, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }

            Int32 Band;
            if (!tryGetInputItem<Int32>(runInfoKey, 0, "Band", out Band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }
            Int32 subBand;
            if (!tryGetInputItem<Int32>(runInfoKey, 0, "Sub Band", out subBand, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }

            String thermKey = "Measurements: Tx Linearizer Thermistor ADC Read";
            Result thermAdcRead;
            // When the thermistor read is missing, the method returns an empty list without adding
            // to ParseErrorList, unlike the other lookups here.
            if (!TryGetOutputResult(thermKey, 0, "Therm Read", out thermAdcRead, out errorMessage))
            {
                return (new List<ResultItem>());
            }

            // The status is PASS only for values in 0 to 65535 inclusive, so -1 or 70000 give
            // FAIL. The same bounds are passed to the ResultItem together with this status string.
            String thermString = "PASS";
            if (thermAdcRead.Value < 0 || thermAdcRead.Value > UInt16.MaxValue)
            {
                thermString = "FAIL";
            }
            String thermVarName = String.Format("QSC_{0}_{1}_TX_LINEARIZER_THERMISTOR_ADC", Band, subBand);
            retVal.Add(new ResultItem(UniqueName, thermVarName, thermAdcRead, testItem, 0, UInt16.MaxValue, null, thermString));

            // The first family reuses the key found by the loop above. Each row carries its own
            // SigPath and TxAGC, and both go into the name. For example, band 1, sub band 0, path
            // 3, PA 2 and TxAGC 40 give "QSC_1_0_C3_TX_FIXED_LINEARIZER_PA_2_RGI_40".
            String txFixedLinKey = sweepFrequencyDataSetCollectionKey;
            Int32 numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 signalPath;
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "SigPath", out signalPath, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "Power (Full Bias)", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                // Limits of -100 and 40 are applied to the Result before it is wrapped, so the
                // stored item carries them.
                power.ApplyLimits(-100, 40);
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_FIXED_LINEARIZER_PA_{3}_RGI_{4}", Band, subBand, signalPath, paState, rgi);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            // The key is rebuilt from the bandwidth and frequency, for example "…Sweep Min for BW
            // 20 MHz Frequency 1234", and it must match a dictionary key exactly.
            txFixedLinKey = String.Format("MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min for BW {0} MHz Frequency {1}", mhzVersion, sweepFrequency);
            numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "Tx Lin Swp Min Power", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                power.ApplyLimits(-100, 40);
                // No SigPath is read for these rows. The name uses the first Path Info signal path
                // and ends in RGI_MIN instead of the TxAGC value, so rows with the same PA state
                // produce the same name.
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_FIXED_LINEARIZER_PA_{3}_RGI_MIN", Band, subBand, pathInfoData.SignalPath, paState);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            // The Max family follows the Min family's pattern but reads "Tx Lin Swp Max Power" and
            // ends names in RGI_MAX.
            txFixedLinKey = String.Format("MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max for BW {0} MHz Frequency {1}", mhzVersion, sweepFrequency);
            numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "Tx Lin Swp Max Power", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                // The Max families pass NaN as the first limit, where every other family passes
                // -100.
                power.ApplyLimits(Double.NaN, 40);
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_FIXED_LINEARIZER_PA_{3}_RGI_MAX", Band, subBand, pathInfoData.SignalPath, paState);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            // The APT full sweep mirrors the fixed full sweep, reading per-row SigPath and TxAGC,
            // but it takes "AptPower" and names results TX_APT_LINEARIZER.
            txFixedLinKey = String.Format("MEASUREMENTS: APT Tx Linearizer Sweep for BW {0} MHz Frequency {1}", mhzVersion, sweepFrequency);
            numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 signalPath;
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "SigPath", out signalPath, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "AptPower", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                power.ApplyLimits(-100, 40);
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_APT_LINEARIZER_PA_{3}_RGI_{4}", Band, subBand, signalPath, paState, rgi);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            // The APT Min and Max families follow the fixed Min and Max pattern, with the APT
            // output names and the first Path Info signal path.
            txFixedLinKey = String.Format("MEASUREMENTS: APT Tx Linearizer Sweep Min for BW {0} MHz Frequency {1}", mhzVersion, sweepFrequency);
            numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "APT Tx Lin Swp Min Power", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                power.ApplyLimits(-100, 40);
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_APT_LINEARIZER_PA_{3}_RGI_MIN", Band, subBand, pathInfoData.SignalPath, paState);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            txFixedLinKey = String.Format("MEASUREMENTS: APT Tx Linearizer Sweep Max for BW {0} MHz Frequency {1}", mhzVersion, sweepFrequency);
            numTxLinPower = DataSetCollectionDictionary[txFixedLinKey].NumDataSets;
            for (Int32 index = 0; index < numTxLinPower; ++index)
            {
                Int32 paState;
                Int32 rgi;
                Result power;
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "PA State", out paState, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!tryGetInputItem<Int32>(txFixedLinKey, index, "TxAGC", out rgi, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                if (!TryGetOutputResult(txFixedLinKey, index, "APT Tx Lin Swp Max Power", out power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return (new List<ResultItem>());
                }
                power.ApplyLimits(Double.NaN, 40);
                String name = String.Format("QSC_{0}_{1}_C{2}_TX_APT_LINEARIZER_PA_{3}_RGI_MAX", Band, subBand, pathInfoData.SignalPath, paState);
                retVal.Add(new ResultItem(UniqueName, name, power, testItem));
            }

            return (retVal);
        }

        /// <summary>
        /// Reads Signal Path, Tx Device and Antenna Path from data set 0 of each tagged "Path Info"
        /// collection, in index order, and returns them with consecutive repeats removed.
        /// </summary>
        private List<PathInfoData> PreProcessPathInfo()
        {
            List<PathInfoData> dataList = new List<PathInfoData>();
            String errorMessage;
            int path_info_num_sets = NumDataCollections("Path Info");
            PathInfoData lastPathInfoData = new PathInfoData();
            for (int path_info_idx = 0; path_info_idx < path_info_num_sets; ++path_info_idx)
            {
                String path_info_tag = DalbeVan.DataSetCollection.BuildTag("Path Info", path_info_idx);
                PathInfoData pathInfoData = new PathInfoData();
                // The three lookup results are not checked, and errorMessage is overwritten by
                // each call, so a missing item does not stop the loop.
                tryGetInputItem(path_info_tag, 0, "Signal Path", out pathInfoData.SignalPath, out errorMessage);
                tryGetInputItem(path_info_tag, 0, "Tx Device", out pathInfoData.TxDevice, out errorMessage);
                tryGetInputItem(path_info_tag, 0, "Antenna Path", out pathInfoData.AntennaPath, out errorMessage);
                // Each entry is compared only with the one before it, so only back-to-back repeats
                // are dropped: A, A, B, A becomes A, B, A. Because the comparison starts from a
                // new PathInfoData, a first entry that Equals a fresh instance is skipped too.
                if (!pathInfoData.Equals(lastPathInfoData)) // Only add new PathInfos AND preserve order
                {
                    dataList.Add(pathInfoData);
                }
                lastPathInfoData = pathInfoData;
            }
            return (dataList);
        }

        /// <summary>
        /// Picks one sub-handler by matching ExtendedName against the patterns below and then
        /// appends the overall results. Error text from both steps is combined through
        /// util.errorBuilder.
        /// </summary>
        public List<ResultItem> QscTestHandler(out string errorMessage)
        {
            var retVal = new List<ResultItem>();
            errorMessage = string.Empty;
            string subErrorMessage;

            Dictionary<Regex, GetQscResultSubHandler> SubHandlerDictionary = new Dictionary<Regex, GetQscResultSubHandler>();
            SubHandlerDictionary[ConnectedPattern] = qscSub6ConnectedResults;
            SubHandlerDictionary[UnconnectedPattern] = qscSub6UnconnectedResults;
            SubHandlerDictionary[XOCalPattern] = QscXoCalSubResults;
            SubHandlerDictionary[CdmaConnectedPattern] = CdmaConnectedCalV2;
            SubHandlerDictionary[WcdmaConnectedPattern] = WcdmaConnectedCalV2;
            SubHandlerDictionary[TdScdmaConnectedPattern] = TdScdmaConnectedCalV2;
            SubHandlerDictionary[TdScdmaUnconnectedPattern] = TdScdmaUnconnectedCalV2;

            // Both branches break, so at most one sub-handler runs even if several patterns match.
            // The winner is whichever matching key the Dictionary enumerates first.
            foreach (Regex key in SubHandlerDictionary.Keys)
            {
                if (key.IsMatch(ExtendedName))
                {
                    GetQscResultSubHandler qscResultSubHandler = SubHandlerDictionary[key];
                    // The sub-handler's results are added before its error is checked, so a
                    // handler that reports an error but still returns items contributes them.
                    retVal.AddRange(qscResultSubHandler(out subErrorMessage));
                    if (String.IsNullOrEmpty(subErrorMessage))
                    {
                        break;
                    }
                    errorMessage = util.errorBuilder(errorMessage, errorMessage + Environment.NewLine + subErrorMessage);
                    break;
                }
            }

            // OverallResultHandler runs whether or not any pattern matched, so an unmatched test
            // still gets its overall results.
            retVal.AddRange(OverallResultHandler(out subErrorMessage));
            if (!String.IsNullOrEmpty(subErrorMessage))
            {
                errorMessage = util.errorBuilder(errorMessage, subErrorMessage);
            }
            return (retVal);
        }

        /// <summary>
        /// Emits the XO calibration init temperature, final temperature and state, named from the
        /// technology, band and channel, and then the overall result. If GatherCommonTestData
        /// already yields a ResultItem, that item is returned alone.
        /// </summary>
        public List<ResultItem> QscXoCalSubResults(out string errorMessage)
        {
            var retVal = new List<ResultItem>();
            errorMessage = string.Empty;
            String technology = string.Empty;
            const String dataSetCollectionBase = "PARAMETERS: XO Calibration";
            String dscName = DalbeVan.DataSetCollection.BuildTag(dataSetCollectionBase, null);
            // When the tagged XO Calibration parameters collection has no data sets, "Unnamed
            // DataSetCollection" is used for every later parameter read and for GetOverallResult.
            if (NumDataCollections(dscName) == 0)
            {
                dscName = "Unnamed DataSetCollection";
                NumDataCollections(dscName); //try the current one again..
            }

            TestItem testItem;
            ResultItem resultItem;
            if (!GatherCommonTestData(dscName, 0, out testItem, out resultItem, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }
            // A non-null resultItem from GatherCommonTestData short-circuits the method, so no
            // measurements are read.
            if (resultItem != null)
            {
                retVal.Add(resultItem);
                return (retVal);
            }

            int band;
            // A missing BAND returns an empty list without recording a parse error.
            if (!tryGetInputItem(dscName, 0, "BAND", out band, out errorMessage))
            {
                return (new List<ResultItem>());
            }
            if (!tryGetInputItem(dscName, 0, "Technology", out technology, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return (new List<ResultItem>());
            }

            string dataSetCollectionDataOutput = string.Empty;
            String baseName = "MEASUREMENTS: XO Calibration";
            String collectionName = DalbeVan.DataSetCollection.BuildTag(baseName, null);
            //Fetch all the output variables
            Result resultXOInit;
            // Output lookups report their errors through dataSetCollectionDataOutput. That text
            // goes to ParseErrorList, and errorMessage stays as it was.
            if (!TryGetOutputResult(collectionName, 0, "XOTempInit", out resultXOInit, out dataSetCollectionDataOutput))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, dataSetCollectionDataOutput));
                return (new List<ResultItem>());
            }
            Int32 channel = testItem.Channel;
            // For example, technology "CDMA", band 0 and channel 384 give
            // "QC_CDMA_B0_384_XOTempInit". The channel comes from testItem, not from the
            // measurement collection.
            retVal.Add(new ResultItem(UniqueName, "QC_" + technology + "_B" + band.ToString() + "_" + channel + "_" + "XOTempInit", resultXOInit, testItem));

            Result resultXOfinal;
            if (!TryGetOutputResult(collectionName, 0, "XOTempFinal", out resultXOfinal, out dataSetCollectionDataOutput))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, dataSetCollectionDataOutput));
                return (new List<ResultItem>());
            }
            retVal.Add(new ResultItem(UniqueName, "QC_" + technology + "_B" + band.ToString() + "_" + channel + "_" + "XOTempFinal", resultXOfinal, testItem));

            Result resultState;
            if (!TryGetOutputResult(collectionName, 0, "State", out resultState, out dataSetCollectionDataOutput))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, dataSetCollectionDataOutput));
                return (new List<ResultItem>());
            }
            retVal.Add(new ResultItem(UniqueName, "QC_" + technology + "_B" + band.ToString() + "_" + channel + "_" + "State", resultState, testItem));

            // The overall result is added even when GetOverallResult reports an error; that error
            // is only merged into errorMessage.
            ResultItem overallResultItem = GetOverallResult(dscName, out dataSetCollectionDataOutput);
            retVal.Add(overallResultItem);
            if (!String.IsNullOrEmpty(dataSetCollectionDataOutput))
            {
                errorMessage = util.errorBuilder(errorMessage, dataSetCollectionDataOutput);
            }

            return (retVal);
        }

        /// <summary>
        /// Reports estimated CDMA sensitivity. The output names are suffixed with the Rx number
        /// taken from the test name.
        /// </summary>
        public List<ResultItem> CdmaRfvfsEstimatedSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            // An empty Rx number ends the method with an error message and an empty list; nothing
            // is added to ParseErrorList.
            String rxNumber = GetRxNumberFromTestName();
            if (rxNumber == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                return (new List<ResultItem>());
            }

            // DscData names the source collection. Each DsItemName pairs a log item label with the
            // text used in the result name, and any extra arguments are handed on to
            // GenericRfvfsHandler. With rxNumber "2", the outputs become "RX_LEVEL_Rx2" and
            // "SENSITIVITY_Rx2".
            DscData dscData = new DscData("CDMA_EstimatedSensitivity");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL_Rx" + rxNumber));
            dscData.Outputs.Add(new DsItemName("Sensitivity", "SENSITIVITY_Rx" + rxNumber, -200));

            // errorMessage is replaced by whatever GenericRfvfsHandler reports.
            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));

            return (retVal);
        }


        /// <summary>
        /// Reports the CDMA2000 SER measurement, keyed by band, channel and cell power, through
        /// GenericRfvfsHandler.
        /// </summary>
        public List<ResultItem> CdmaRfvfsReceiverSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            DscData dscData = new DscData("CDMA2000ReceiverSensitivity");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Inputs.Add(new DsItemName("Cell Power", "CELL_PWR"));

            dscData.Outputs.Add(new DsItemName("SER Measured", "SER", 0.0));

            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));

            return (retVal);
        }

        /// <summary>
        /// Reports measured CDMA output power. If the CDMA2000MeasureOutputPower collection cannot
        /// be handled, it retries the same item definitions against "RL_Power".
        /// </summary>
        public List<ResultItem> CdmaRfvfsMaxPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            DscData dscData = new DscData("CDMA2000MeasureOutputPower");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));

            dscData.Outputs.Add(new DsItemName("Output Power Measured", "MEAS_OUTPUT_PWR"));

            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));
            // Any non-empty error from the first attempt triggers the retry. Results from both
            // attempts are kept, and only the second attempt's error is returned.
            if (errorMessage != "")
            {
                dscData.Name = "RL_Power";
                retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));
            }

            return (retVal);
        }

        /// <summary>
        /// Reports the average Rho for band, channel and expected Tx power. The extra arguments on
        /// the output item are passed through unchanged.
        /// </summary>
        public List<ResultItem> CdmaRfvfsRhoTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            DscData dscData = new DscData("Rho");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));

            dscData.Outputs.Add(new DsItemName("Rho Average", "RHO", null, 1));

            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));

            return (retVal);
        }

        /// <summary>
        /// Reports the average frequency error for band, channel and expected Tx power through
        /// GenericRfvfsHandler.
        /// </summary>
        public List<ResultItem> CdmaRfvfsFreqErrorTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            DscData dscData = new DscData("FreqError");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));

            dscData.Outputs.Add(new DsItemName("Frequency Error Average", "FREQ_ERROR"));

            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));

            return (retVal);
        }

        /// <summary>
        /// Reports the average carrier feedthrough for band, channel and cell power. The extra
        /// output argument is handed to GenericRfvfsHandler as given.
        /// </summary>
        public List<ResultItem> CdmaRfvfsCarrierFeedTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> retVal = new List<ResultItem>();

            DscData dscData = new DscData("CarrierFT");
            dscData.Inputs.Add(new DsItemName("Band", ""));
            dscData.Inputs.Add(new DsItemName("Channel", "CH"));
            dscData.Inputs.Add(new DsItemName("Cell Power", "CELL_PWR"));

            dscData.Outputs.Add(new DsItemName("Carrier Feed Average", "CARRIER_FT", -999));

            retVal.AddRange(GenericRfvfsHandler("CDMA", dscData, out errorMessage));

            return (retVal);
        }
    }
}
