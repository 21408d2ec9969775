/*
 * Turns the parsed data of one test into ResultItem lists for WCDMA calibration and measurement
 * tests and for the XO cal pulse test, and gives the lookups those handlers share.
 * AdditionalParsing must run first: it sets UniqueName and builds DataSetCollectionDictionary,
 * which every handler and lookup reads by key. Each handler finds a collection, then calls
 * GatherCommonTestData for a TestItem, then reads items through tryGetInputItem or
 * TryGetOutputResult. Those two try each alias from SUITE_XML_Schema.Aliases. Most handlers end
 * with GetOverallResult. On a lookup failure a handler adds a ParseError under ExtendedName to
 * ParseErrorList and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Security.Principal;
using System.Linq.Expressions;
using System.Security.Cryptography;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// PM4
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private List<ResultItem> WcdmaConnectedCalV2(out string errorMessage)
        {
            // Starts empty because, after each generic helper call, a non-empty message is the
            // only failure signal the method checks.
            errorMessage = "";
            List<ResultItem> results = new List<ResultItem>();

            // The parameter description, keyed by the input "Band" with short name "B", is passed
            // with the measurement description below to GenericFBRxResults, along with the
            // technology string "WCDMA".
            DscData fbrxGainDscData = new DscData("PARAMETERS: FBRx Gain");
            fbrxGainDscData.Inputs.Add(new DsItemName("Band", "B"));

            DscData genericFbrxGainDscData = new DscData("MEASUREMENTS: FBRx Gain");
            genericFbrxGainDscData.Inputs.Add(new DsItemName("FBRx Mode", "MOD"));
            genericFbrxGainDscData.Inputs.Add(new DsItemName("Frequency", "F"));
            genericFbrxGainDscData.Inputs.Add(new DsItemName("FBRx Gain State", "GS"));
            genericFbrxGainDscData.Outputs.Add(new DsItemName("FBRx Path Gain", "PTH_GAIN"));
            genericFbrxGainDscData.Outputs.Add(new DsItemName("MeasuredTxPwr", "MEAS_PWR"));
            // LSE is the only FBRx output given an extra third argument, 0.
            genericFbrxGainDscData.Outputs.Add(new DsItemName("LSE", "LSE", 0));

            results.AddRange(GenericFBRxResults("WCDMA", fbrxGainDscData, genericFbrxGainDscData,
                out errorMessage));

            // A failure here records the message and returns an empty list, so the Rx LNA stage
            // never runs.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Second stage: a parameter and measurement pair for Rx gain calibration, handed to
            // GenericRxLnaResults in the same way as the FBRx pair.
            DscData rxLnaDscData = new DscData("PARAMETERS: Rx Gain Calibration Parameters");
            rxLnaDscData.Inputs.Add(new DsItemName("Band", "B"));
            rxLnaDscData.Inputs.Add(new DsItemName("RFM Device ", "RFM_DEV"));

            DscData genericRxLnaDscData = new DscData("MEASUREMENTS: Rx Gain Calibration Results");
            genericRxLnaDscData.Inputs.Add(new DsItemName("Frequency", "F"));
            genericRxLnaDscData.Inputs.Add(new DsItemName("LNA State", "LNA"));
            genericRxLnaDscData.Outputs.Add(new DsItemName("AGC Offset", "AGC_OFFSET"));

            // An error from this stage also drops the FBRx items already in results, because the
            // method returns a new empty list instead.
            results.AddRange(GenericRxLnaResults("WCDMA", rxLnaDscData, genericRxLnaDscData, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // On success the list holds the FBRx items first, then the Rx LNA items.
            return results;
        }
        /// <summary>
        /// PM4 для PM9
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> WcdmaEstimatedSensitivityTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            // The main collection is looked up by this literal name, not by a built tag.
            string curName = "Unnamed DataSetCollection";

            // NumDataCollections returns 1 on an exact key match. Otherwise it counts keys that
            // begin with the name, so two keys that merely begin with this name give 2 and take
            // the error branch.
            int curNumDsc = NumDataCollections(curName);

            if (curNumDsc == 0)
            {
                // With no matching collection the method returns whatever NoData produces and adds
                // nothing to ParseErrorList.
                return NoData(out errorMessage);
            }
            else if (curNumDsc != 1)
            {
                errorMessage = $"Unexpected number of \"{curName}\" DataSetCollections in WcdmaEstimatedSensitivity Test test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // The tone measurement collection is found by the key DataSetCollection.BuildTag
            // makes, and it must also appear exactly once.
            string curDataSetCollection = DalbeVan.DataSetCollection
                .BuildTag("Rx Measurements - With Tone");
            int curSubNumDsc = NumDataCollections(curDataSetCollection);
            if (curSubNumDsc == 0)
            {
                return NoData(out errorMessage);
            }
            else if (curSubNumDsc != 1)
            {
                errorMessage = $"Unexpected number of \"{curName}\" DataSetCollections in WcdmaEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // These lengths drive the nested loops: every DataSet of the main collection is paired
            // with every DataSet of the tone collection.
            int curNumDataSets = DataSetCollectionDictionary[curName].DataSet.Length;
            int curSubNumDataSets = DataSetCollectionDictionary[curDataSetCollection].DataSet.Length;

            // T_ch starts at -1, so if the main collection has no DataSets the overall name
            // becomes "QC_WCDMA_SENSITIVITY_CH-1".
            int T_ch = -1;
            string T_overallResultName = ""; //overall result name, result of DataSetCollection
            string overallResultError = "";

            for (int i = 0; i < curNumDataSets; i++)
            {
                TestItem testItem;
                ResultItem earlyReturnResult;
                // GatherCommonTestData supplies the TestItem for DataSet i. When it returns false
                // the whole handler gives up with an empty list.
                if (!GatherCommonTestData(curName, i, out testItem, out earlyReturnResult, out errorMessage))
                {
                    DalbeVan.Test.ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // A non-null early result ends the handler at once, returned together with any
                // per-chain items gathered in earlier outer passes.
                if (earlyReturnResult != null)
                {
                    results.Add(earlyReturnResult);
                    return results;
                }

                for (int j = 0; j < curSubNumDataSets; j++)
                {
                    string T_RxChain;
                    // The RX Chain text is read as a string and placed unchanged in the result
                    // name.
                    if (!tryGetInputItem<string>(curDataSetCollection, j, "RX Chain", out T_RxChain, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    Result T_sensitivityResult;
                    if (!TryGetOutputResult(curDataSetCollection, j, "Sensitivity", out T_sensitivityResult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // The channel comes from the outer TestItem, not the inner DataSet. For
                    // example, chain "0" on channel 10700 gives "QC_WCDMA_0_SENSITIVITY_CH10700",
                    // and the constant -120.0 goes to ResultItem as its fifth argument.
                    T_ch = testItem.Channel;
                    T_overallResultName = $"QC_WCDMA_{T_RxChain}_SENSITIVITY_CH{T_ch}";
                    results.Add(new ResultItem(UniqueName, T_overallResultName, T_sensitivityResult, testItem,
                        -120.0));
                }
            }

            // The overall name uses the channel of the last outer DataSet processed.
            T_overallResultName = $"QC_WCDMA_SENSITIVITY_CH{T_ch}";

            // The overall result is always appended last. Its error is merged into errorMessage
            // through util.errorBuilder but does not clear results, so callers can get both items
            // and a message.
            results.Add(GetOverallResult(curName, out overallResultError, T_overallResultName));
            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }
            return results;
        }
        /// <summary>
        /// PM4
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> WcdmaEvmTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            // The tagged modulation analysis collection is preferred. If no key matches it, the
            // handler falls back to the unnamed collection.
            string curName = DalbeVan.DataSetCollection
                .BuildTag("WCDMA_ModulationAnalysis");
            if (NumDataCollections(curName) == 0)
            {
                curName = "Unnamed DataSetCollection";
                _ = NumDataCollections(curName);
            }
            TestItem testItem;
            ResultItem earlyReturnResult;
            // Only DataSet 0 is used; this handler makes a single EVM item.
            if (!GatherCommonTestData(curName, 0, out testItem, out earlyReturnResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (earlyReturnResult != null)
            {
                results.Add(earlyReturnResult);
                return results;
            }

            _ = string.Empty;
            string curDataSetCollection;
            Result resultObj;
            string overallResultError;
            int T_ch;

            curDataSetCollection = DalbeVan.DataSetCollection
                .BuildTag("WCDMA_ModulationAnalysis");
            // The EVM output is always read from the tagged collection name, whichever name
            // curName ended up with.
            if (!TryGetOutputResult(curDataSetCollection, 0, "EVM", out resultObj, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            T_ch = testItem.Channel;

            // The name follows the pattern "QC_WCDMA_EVM_CH{channel}", e.g.
            // "QC_WCDMA_EVM_CH10700", with ll set to 0.
            results.Add(new ResultItem(UniqueName, $"QC_WCDMA_EVM_CH{T_ch}", resultObj, testItem,
                ll: 0));

            // Unlike the other WCDMA handlers, no name is passed to GetOverallResult here, so the
            // overall item takes whatever name that method gives by default.
            results.Add(GetOverallResult(curName, out overallResultError));
            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }

            return results;
        }
        /// <summary>
        /// PM4
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> WcdmaFreqErrorTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            // Same pattern as the EVM handler: the tagged frequency error collection is tried
            // first, then the unnamed collection.
            string curName = DalbeVan.DataSetCollection
                .BuildTag("WCDMA_FrequencyError");
            if (NumDataCollections(curName) == 0)
            {
                curName = "Unnamed DataSetCollection";
                _ = NumDataCollections(curName);
            }
            TestItem testItem;
            ResultItem earlyReturnResult;
            // Uses DataSet 0 of whichever collection name was chosen.
            if (!GatherCommonTestData(curName, 0, out testItem, out earlyReturnResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (earlyReturnResult != null)
            {
                results.Add(earlyReturnResult);
                return results;
            }

            _ = string.Empty;
            string curDataSetCollection;
            Result resultObj;
            string overallResultError;
            int T_ch;

            curDataSetCollection = DalbeVan.DataSetCollection.BuildTag("WCDMA_FrequencyError");
            // "Freq Err" is resolved through its aliases, and a key with a "[0]" suffix is
            // accepted as well.
            if (!TryGetOutputResult(curDataSetCollection, 0, "Freq Err", out resultObj, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            T_ch = testItem.Channel;
            // The same name is used for the measurement item and for the overall item built below,
            // e.g. both "QC_WCDMA_FREQ_ERROR_CH10700".
            string overallResultName = $"QC_WCDMA_FREQ_ERROR_CH{T_ch}";
            results.Add(new ResultItem(UniqueName, overallResultName, resultObj, testItem));

            // A failure in the overall result is appended to errorMessage while the items gathered
            // so far are still returned.
            results.Add(GetOverallResult(curName, out overallResultError, overallResultName));
            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }
            return results;
        }
        /// <summary>
        /// Reads the "Tx Power" output of DataSet 0 from the max output power collection, or from
        /// the unnamed collection when the tagged one is missing. It returns that item and an
        /// overall item, both named "QC_WCDMA_MAX_POWER_CH{channel}".
        /// </summary>
        public List<ResultItem> WcdmaMaxPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            string curName = DalbeVan.DataSetCollection
                .BuildTag("WCDMA_MaxOutputPower");
            if (NumDataCollections(curName) == 0)
            {
                curName = "Unnamed DataSetCollection";
                _ = NumDataCollections(curName);
            }
            TestItem testItem;
            ResultItem earlyReturnResult;
            // An early result from GatherCommonTestData is returned by itself, before any power is
            // read.
            if (!GatherCommonTestData(curName, 0, out testItem, out earlyReturnResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (earlyReturnResult != null)
            {
                results.Add(earlyReturnResult);
                return results;
            }

            _ = string.Empty;
            string curDataSetCollection;
            Result resultObj;
            string overallResultName;
            string overallResultError;

            curDataSetCollection = DalbeVan.DataSetCollection.BuildTag("WCDMA_MaxOutputPower");

            if (!TryGetOutputResult(curDataSetCollection, 0, "Tx Power", out resultObj, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int T_ch = testItem.Channel;
            // string.Format gives the same name the interpolated form would, e.g. channel 9750
            // gives "QC_WCDMA_MAX_POWER_CH9750".
            overallResultName = string.Format("QC_WCDMA_MAX_POWER_CH{0}", T_ch);
            results.Add(new ResultItem(UniqueName, overallResultName, resultObj, testItem));

            // The overall item shares the measurement's name.
            results.Add(GetOverallResult(curName, out overallResultError, overallResultName));

            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }

            return results;
        }
        /// <summary>
        /// Need min constant
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> WcdmaMinPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            // Minimum power data lives only in the unnamed collection, which must appear exactly
            // once.
            string curName = "Unnamed DataSetCollection";

            int curNumDsc = NumDataCollections(curName);

            if (curNumDsc == 0)
            {
                return NoData(out errorMessage);
            }
            else if (curNumDsc != 1)
            {
                errorMessage = $"Unexpected number of \"{curName}\" DataSetCollections in WCDMA_MinOutputPower test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Each DataSet of that collection is one power measurement and yields one result item.
            int curNumDataSets = DataSetCollectionDictionary[curName].DataSet.Length;

            int T_ch = -1;
            string T_overallResultName = "";
            string overallResultError = "";

            // Unlike the sensitivity handler, output is read from the same DataSet index i that
            // supplied the TestItem.
            for (int i = 0; i < curNumDataSets; i++)
            {
                TestItem testItem;
                ResultItem earlyReturnResult;
                if (!GatherCommonTestData(curName, i, out testItem, out earlyReturnResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (earlyReturnResult != null)
                {
                    results.Add(earlyReturnResult);
                    return results;
                }

                // Each item gets ll set to -100.0. If two DataSets share a channel, the list holds
                // two items with the same name.
                string T_measName = "Tx Power";
                Result T_measResult;
                if (!TryGetOutputResult(curName, i, T_measName, out T_measResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                T_ch = testItem.Channel;
                // Only the last computed name survives to name the overall item; when there are no
                // DataSets it stays "".
                T_overallResultName = $"QC_WCDMA_MIN_POWER_CH{T_ch}";
                results.Add(new ResultItem(UniqueName, T_overallResultName, T_measResult, testItem, ll: -100.0));
            }

            results.Add(GetOverallResult(curName, out overallResultError, T_overallResultName));

            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }
            return results;

        }
        /// <summary>
        /// PM4
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> WcdmaRFCalVerificationTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            // The tagged "PRx+DRx" collection is tried first, then the unnamed collection; DataSet
            // 0 of the chosen one supplies everything below.
            string curName = DalbeVan.DataSetCollection
                .BuildTag("PRx+DRx");
            if (NumDataCollections(curName) == 0)
            {
                curName = "Unnamed DataSetCollection";
                _ = NumDataCollections(curName);
            }
            TestItem testItem;
            ResultItem earlyReturnResult;
            if (!GatherCommonTestData(curName, 0, out testItem, out earlyReturnResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (earlyReturnResult != null)
            {
                results.Add(earlyReturnResult);
                return results;
            }

            double T_bst_power;
            double T_target_tx_power;
            // Both inputs are converted to double through Convert.ChangeType, which parses with
            // the current culture.
            if (!tryGetInputItem(curName, 0, "BST Power", out T_bst_power, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (!tryGetInputItem(curName, 0, "Target Tx Power", out T_target_tx_power, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            _ = string.Empty;
            Result T_rxErrResult;
            string overallResultError;
            // Rx Error is required; if it is missing, nothing from this handler is kept.
            if (!TryGetOutputResult(curName, 0, "Rx Error", out T_rxErrResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int T_ch = testItem.Channel;
            // The BST power is formatted into the name, e.g. channel 10700 and power -60 give
            // "QC_WCDMA_CH10700_BSTPOWER-60_RXERROR". A fractional value keeps its decimal digits
            // and the culture's decimal separator.
            results.Add(new ResultItem(UniqueName, $"QC_WCDMA_CH{T_ch}_BSTPOWER{T_bst_power}_RXERROR",
                T_rxErrResult, testItem));

            Result T_txErrResult;
            // A missing Tx Error also discards the Rx Error item already added, since an empty
            // list is returned.
            if (!TryGetOutputResult(curName, 0, "Tx Error", out T_txErrResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // For example, target power 23 on channel 10700 gives
            // "QC_WCDMA_CH10700_TARGET_TXPOWER23_TXERROR".
            results.Add(new ResultItem(UniqueName, $"QC_WCDMA_CH{T_ch}_TARGET_TXPOWER{T_target_tx_power}_TXERROR",
                T_txErrResult, testItem));

            // The overall item carries the verification name, distinct from both error item names.
            string T_overallResultName = $"QC_WCDMA_RFCAL_VERIFICATION_CH{T_ch}";
            results.Add(GetOverallResult(curName, out overallResultError, T_overallResultName));

            if (!string.IsNullOrEmpty(overallResultError))
            {
                errorMessage = util.errorBuilder(errorMessage, overallResultError);
            }
            return results;
        }
        /// <summary>
        /// PM4
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private List<ResultItem> WcdmaUnconnectedCalV2(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            // One run info description, keyed by Band, serves both sweeps below. Only the
            // measurement description is replaced between the two calls.
            DscData V2_APTTxlinDscData = new DscData("Tx Linearizer: Run Info");
            V2_APTTxlinDscData.Inputs.Add(new DsItemName("Band", "B"));

            // The collection name carries the text \d+ where a frequency number appears. Outputs
            // may take extra arguments, here -100.0 and 40.0 for the full bias power.
            DscData V2_APTGeneric_TxLinearizerDscData = new DscData("MEASUREMENTS: FULL Bias Tx Linearizer Sweep for Frequency \\d+");
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("PA State", "PA"));
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("Frequency", "F"));
            V2_APTGeneric_TxLinearizerDscData.Outputs.Add(new DsItemName("Power (Full Bias)", "PWR_FULL_BIAS", -100.0, 40.0));
            V2_APTGeneric_TxLinearizerDscData.Outputs.Add(new DsItemName("RGI Delta Power", "RGI_DELTA_PWR"));

            // The full bias sweep is processed first. An error stops the method before the APT
            // sweep is read.
            results.AddRange(GenericTxLinearizerV2Results("WCDMA", V2_APTTxlinDscData, V2_APTGeneric_TxLinearizerDscData, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Fresh description for the APT sweep. Its outputs use the same "RGI_DELTA_PWR" short
            // name as the full bias sweep, though they read a different item.
            V2_APTGeneric_TxLinearizerDscData = new DscData("MEASUREMENTS: APT Tx Linearizer Sweep for Frequency \\d+");
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("PA State", "PA"));
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
            V2_APTGeneric_TxLinearizerDscData.Inputs.Add(new DsItemName("Frequency", "F"));
            V2_APTGeneric_TxLinearizerDscData.Outputs.Add(new DsItemName("AptPower", "APT_PWR", -100.0, 40.0));//PM9 APT_PWR
            V2_APTGeneric_TxLinearizerDscData.Outputs.Add(new DsItemName("APT RGI Delta Power", "RGI_DELTA_PWR"));

            // APT items are appended after the full bias items, and an error here drops both sets.
            results.AddRange(GenericTxLinearizerV2Results("WCDMA", V2_APTTxlinDscData, V2_APTGeneric_TxLinearizerDscData, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            return results;
        }
        /// <summary>
        /// PM4, PM9
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public List<ResultItem> XoCalPulseV2TestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();

            errorMessage = string.Empty;
            TestItem testItem;
            ResultItem earlyReturnResult;
            // Everything comes from DataSet 0 of the "Run Info" collection. earlyReturnResult is
            // received but not checked in this handler.
            if (!GatherCommonTestData("Run Info", 0, out testItem, out earlyReturnResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            double temp;
            // TEMP is converted to double. A missing or unparsable value ends the handler with an
            // empty list.
            if (!tryGetInputItem("Run Info", 0, "TEMP", out temp, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // The range is inclusive: 100 passes and 100.5 fails; -100 passes and -101 fails.
            string Tests_Result = temp >= -100 && temp <= 100 ? "PASS" : "FAIL";
            // The same -100 and 100 bounds are passed to ResultItem with the value and verdict, so
            // the stored limits match the check above.
            results.Add(new ResultItem(UniqueName, $"5GMMW_XO_CAL_PULSE_V2_TEMP", -100, 100, temp,
                Tests_Result, "", testItem, false));

            //if measurement is present, collect the value, min, max
            string DataSetCollectionName = "MEASUREMENTS: XO Cal";
            string resultName = "";
            Result resultObj;
            // Which state output is read depends on ExtendedName. Any other name adds only the
            // temperature item and the overall item.
            if (ExtendedName == "RFCal_XO_Duty_Cycle_Cal")
            {
                // "DCC STATE" is read from the first DataSet of "MEASUREMENTS: XO Cal".
                if (!TryGetOutputResult(DataSetCollectionName, 0, "DCC STATE", out resultObj, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                resultName = $"5GMMW_XO_CAL_DCC_STATE";
                results.Add(new ResultItem(UniqueName, resultName, resultObj, testItem));
            }
            else if (ExtendedName == "RFCal_XO_Cal_Pulse_v2")
            {
                // "DC COARSE STATE" is read from the same collection and index.
                if (!TryGetOutputResult(DataSetCollectionName, 0, "DC COARSE STATE", out resultObj, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                resultName = $"5GMMW_XO_CAL_DC_COARSE_STATE";
                results.Add(new ResultItem(UniqueName, resultName, resultObj, testItem));
            }

            // Here the overall result's message is written straight into errorMessage, replacing
            // any earlier text, instead of being merged with util.errorBuilder.
            results.Add(GetOverallResult("Run Info", out errorMessage));

            return results;
        }

        /// <summary>
        /// TryGetExceptions sets SeenAnyQsprException on this collection, so the property must be
        /// set before that method finds any exceptions.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// Reference to the TestCollection class this object is contained within
        /// </summary>
        public TestCollection MyTestCollection { get; set; }
        /// <summary>
        /// Set only in AdditionalParsing from the trimmed ExtendedName; before that call it is
        /// null, and ToString falls back to ExtendedName.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// Unique name of Test. Elements in the same TestCollection may have the same Name or ExtendedName.
        /// One may have "ExtendedName[0]", the next "ExtendedName[1]", the next "ExtendedName[2]", ect.
        /// </summary>
        public string UniqueName { get; private set; }
        /// <summary>
        /// Filled in source order with trimmed names; duplicate names each get their own entry.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// The order of each Name of the DataSetCollections in this Test.
        /// </summary>
        public List<string> DataSetCollectionOrder { get; private set; }
        /// <summary>
        /// Keyed by each collection's UniqueName as set by its own AdditionalParsing. Collections
        /// whose parsing threw a QSPRException are left out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// A dictionary mapping the names of each DataSetCollection in this Test to their values.
        /// </summary>
        public Dictionary<string, DataSetCollection> DataSetCollectionDictionary { get; private set; }
        /// <summary>
        /// AdditionalParsing adds exactly one entry per successfully parsed collection, that
        /// collection's UniqueName.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// The order of each DataSet in this Test. DataSets do not have names, so each index corresponds to a DataSet.
        /// If this Test had a DataSetCollection with 2 DataSets at index 0 and a DataSetCollection with
        /// 3 DataSets at index 1, the full list would look like that below:
        ///<para></para>
        /// ["0", "0", "1", "1", "1"]
        /// </summary>
        public List<string> DataSetOrder { get; private set; }
        /// <summary>
        /// Read-only; it forwards TestCollection.Th4Row.Datetime unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// The DateTime Tag from the TestHeader element of the TestCollection.
        /// </summary>
        public string DateTime
        {
            get
            {
                return TestCollection.Th4Row.Datetime;
            }
        }
        /// <summary>
        /// Returns "" when either Time or Time.Duration is null; otherwise it returns the Seconds
        /// string as stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// The duration of this test represented as a string with seconds, or "" if this Test does not contain one.
        /// </summary>
        public string Duration
        {
            get
            {
                if (Time == null || Time.Duration == null)
                {
                    return "";
                }
                return Time.Duration.Seconds;
            }
        }
        /// <summary>
        /// Reset to "" by AdditionalParsing. When several collections throw, only the last message
        /// is kept.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// The exception message if a problem was encountered in the DataSetCollectionDictionary.
        /// </summary>
        public string QsprExceptionMessage { get; private set; }
        /// <summary>
        /// AdditionalParsing replaces this with a new empty dictionary on every call.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        /// <summary>
        /// A dictionary of results with "Fail" ResultStrings mapping from their calculated name to a ResultItem
        /// </summary>
        public Dictionary<string, ResultItem> FailedResults { get; private set; }

        /// <summary>
        /// Creates UniqueName, DataSetCollectionOrder, DataSetCollectionDictionary, and DataSetOrder.
        /// </summary>
        /// <param name="totalTestCount"> Total Test count of the same name in this TestCollection.</param>
        /// <param name="currentTestCount"> The current occurence of this test in the TestCollection.</param>
        public void AdditionalParsing(int totalTestCount, int currentTestCount)
        {
            // Resetting these first lets a repeated call start from a clean state.
            QsprExceptionMessage = "";
            FailedResults = new Dictionary<string, ResultItem>();

            // For example, with three tests of the same name, the second occurrence
            // (currentTestCount 1) becomes "Name[1]"; a single test keeps the bare trimmed name.
            if (totalTestCount == 1)
            {
                UniqueName = ExtendedName.Trim();
            }
            else
            {
                UniqueName = string.Format("{0}[{1}]", ExtendedName.Trim(), currentTestCount);
            }

            // Child elements are parsed only when present.
            if (Time != null)
                Time.AdditionalParsing();

            if (PassFail != null)
                PassFail.AdditionalParsing();

            if (ErrorCode != null)
                ErrorCode.AdditionalParsing();

            // All three structures are recreated, so a second call drops earlier entries.
            DataSetCollectionOrder = new List<string>();
            DataSetCollectionDictionary = new Dictionary<string, DataSetCollection>();
            DataSetOrder = new List<string>();

            // Maps each raw collection name to a pair: index 0 holds the total count of that name,
            // and index 1 holds how many have been parsed so far.
            Dictionary<string, int[]> numNameCurNameDict = new Dictionary<string, int[]>();

            // A null DataSetCollection array is treated as empty, leaving every structure empty.
            foreach (DataSetCollection dataSetCollection in DataSetCollection ?? new DataSetCollection[] { })
            {
                // The order list stores trimmed names, while the counting map uses the untrimmed
                // Name as its key.
                DataSetCollectionOrder.Add(dataSetCollection.Name.Trim());
                if (numNameCurNameDict.ContainsKey(dataSetCollection.Name))
                {
                    numNameCurNameDict[dataSetCollection.Name][0] += 1;
                }
                else
                {
                    numNameCurNameDict.Add(dataSetCollection.Name, new int[] { 1, 0 });
                }
            }

            foreach (DataSetCollection dataSetCollection in DataSetCollection ?? new DataSetCollection[] { })
            {
                // Name field from XML has a space at the end
                try
                {
                    // For two collections named "A", the first gets (2, 0) and the second (2, 1).
                    // The counter advances only after parsing succeeds. A duplicate UniqueName
                    // makes Dictionary.Add throw ArgumentException, which this catch does not
                    // handle.
                    dataSetCollection.AdditionalParsing(numNameCurNameDict[dataSetCollection.Name][0], numNameCurNameDict[dataSetCollection.Name][1]);
                    numNameCurNameDict[dataSetCollection.Name][1] += 1;
                    DataSetCollectionDictionary.Add(dataSetCollection.UniqueName, dataSetCollection);
                    DataSetOrder.Add(dataSetCollection.UniqueName);
                }
                catch (QSPRException e)
                {
                    // The failing collection is skipped, its message overwrites any earlier one,
                    // and the loop goes on with the next collection.
                    QsprExceptionMessage = e.Message;
                }
            }
        }

        /// <summary>
        /// returns UniqueName
        /// </summary>
        /// <returns>UniqueName</returns>
        public override string ToString()
        {
            // Falls back to ExtendedName when AdditionalParsing has not yet set UniqueName.
            return UniqueName ?? ExtendedName;
        }

        /// <summary>
        /// Gets the number of DataSetCollections in DataSetCollection Dictionary with the provided name.
        /// </summary>
        /// <param name="dataCollectionName">DataSetCollection name</param>
        /// <returns>number of DataSetCollection instances</returns>
        public int NumDataCollections(string dataCollectionName)
        {
            // An exact key returns 1 at once, even if other keys also start with the name. For
            // example, with keys "Rx" and "Rx Meas", "Rx" gives 1 while "R" gives 2.
            if (DataSetCollectionDictionary.ContainsKey(dataCollectionName))
                return 1;
            int count = 0;
            foreach (string dataCollectionNameP in DataSetCollectionDictionary.Keys)
            {
                // String.StartsWith(string) compares using the current culture.
                if (dataCollectionNameP.StartsWith(dataCollectionName))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Attempts to fill value with the value of the provided Item Name of the given dataset collection name and data set index
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="dscName">Dataset Collection name</param>
        /// <param name="DataSetIndex">Dataset Index</param>
        /// <param name="ItemName">Item Name Key</param>
        /// <param name="value">Output value</param>
        /// <param name="errorMessage">Output error message</param>
        /// <returns>true if value is filled and false if value is default(T)</returns>
        public bool tryGetInputItem<T>(string dscName, int DataSetIndex, string ItemName, out T value, out string errorMessage)
        {
            // Both outputs get defaults first, so every false return leaves value at default(T).
            errorMessage = "";
            value = default(T);
            try
            {
                string aliasesTried = null;
                // Each alias registered for ItemName is tried in order, and the first alias
                // present in the inputs wins. An ItemName absent from Aliases throws inside the
                // try and is reported by the catch below.
                foreach (string alias in SUITE_XML_Schema.Aliases[ItemName])
                {
                    aliasesTried = alias;
                    DataSetCollection DataSetCollection;
                    // The collection and index are checked on every alias pass. Either failure
                    // returns at once with its own message, without trying further aliases.
                    if (DataSetCollectionDictionary.ContainsKey(dscName))
                    {
                        DataSetCollection = DataSetCollectionDictionary[dscName];
                    }
                    else
                    {
                        errorMessage = $"'{dscName}' not found in DataSetCollectionDictionary";
                        value = default(T);
                        return false;
                    }
                    DataSet dataSet;
                    // Both negative indexes and indexes past the end are rejected here.
                    if (DataSetIndex >= 0 && DataSetIndex < DataSetCollection.DataSet.Length)
                    {
                        dataSet = DataSetCollection.DataSet[DataSetIndex];
                    }
                    else
                    {
                        errorMessage = string.Format("'{0}' not found in DataSet", DataSetIndex);
                        value = default(T);
                        return false;
                    }

                    if (dataSet.Inputs.inputDictionary.ContainsKey(alias))
                    {
                        string tempValue = DataSetCollectionDictionary[dscName].DataSet[DataSetIndex].Inputs
                                                            .inputDictionary[alias].V;
                        // The stored text is converted with Convert.ChangeType. For example, "-60"
                        // with T double gives -60.0, and text that cannot convert throws into the
                        // catch.
                        value = (T)Convert.ChangeType(tempValue, typeof(T));
                        return true;
                    }
                    else if (aliasesTried == null)
                    {
                        aliasesTried = $"\"{alias}\"";
                    }
                    else
                    {
                        aliasesTried += $" or \"{alias}\"";
                    }
                }

                // Reached only when no alias matched; the message names the aliases and the
                // dataset location.
                errorMessage = string.Format("Unable to retrieve input item {0} from {1} index {2}",
                                            aliasesTried, dscName, DataSetIndex);
                return false;
            }
            catch (System.Exception e)
            {
                // Any exception becomes a false return with a message naming the item, collection,
                // index and test.
                errorMessage = string.Format("Unexpected exception when retrieving input item {0} from {1} index {2}:{3}{4} in test {5}",
                                            ItemName, dscName, DataSetIndex, Environment.NewLine, e.Message, ExtendedName);
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Attempts to fill xmlResult with the ds output with the provided Item Name of the DataSet at the DataSetCollection.
        /// <para></para>
        /// Note that errorMessage may be set even if the call returns true. It should not
        /// be used as a fail condition.
        /// </summary>
        /// <param name="DataSetCollectionName">Name of DataSetCollection</param>
        /// <param name="DataSetIndex">Index of DataSet</param>
        /// <param name="ItemName">Name of Item</param>
        /// <param name="xmlResult">Output Result object</param>
        /// <param name="errorMessage">Output error message</param>
        /// <param name="DataSetCollectionInstanceNumber">i-th instance count of DataSetCollection</param>
        /// <returns> true if value is filled and false if value is null</returns>
        public bool TryGetOutputResult(string DataSetCollectionName, int DataSetIndex,
            string ItemName, out Result xmlResult, out string errorMessage, int? DataSetCollectionInstanceNumber = null)
        {
            // xmlResult stays null on every false return.
            xmlResult = null;
            errorMessage = "";
            try
            {
                // The name must match a key exactly; no prefix matching is done here.
                if (!DataSetCollectionDictionary.ContainsKey(DataSetCollectionName))
                {
                    errorMessage = $"DataSetCollectionDictionary does not contain \"{DataSetCollectionName}\"";
                    return false;
                }
                var dataSetCollection = DataSetCollectionDictionary[DataSetCollectionName];
                // Only the upper bound is checked.
                if (DataSetIndex >= dataSetCollection.DataSet.Length)
                {
                    errorMessage = $"DataSetIndex({DataSetIndex}) > {dataSetCollection.DataSet.Length} " +
                        $"in \"{DataSetCollectionName}\"";
                    return false;
                }
                DataSet dataSet = dataSetCollection.DataSet[DataSetIndex];
                string noneFound = null;
                // For each alias, the exact key is tried before the same key with "[0]" appended.
                // For example, if only "EVM[0]" exists, the "EVM" alias still finds it.
                foreach (string alias in SUITE_XML_Schema.Aliases[ItemName])
                {
                    if (dataSet.Outputs.ResultDictionary.ContainsKey(alias))
                    {
                        xmlResult = dataSet.Outputs.ResultDictionary[alias];
                        return true;
                    }
                    if (dataSet.Outputs.ResultDictionary.ContainsKey($"{alias}[0]"))
                    {
                        xmlResult = dataSet.Outputs.ResultDictionary[$"{alias}[0]"];
                        return true;
                    }
                    // Builds a list of the tried aliases joined by "or" for the failure message.
                    if (noneFound == null)
                    {
                        noneFound = $"\"{alias}\"";
                    }
                    else
                    {
                        noneFound += $" or \"{alias}\"";
                    }
                }
                errorMessage = $"Outputs.ResultDictionary does not contain \"{noneFound}\" in \"{DataSetCollectionName}\"";
                return false;
            }
            catch (NullReferenceException e)
            {
                errorMessage = $"NullReferenceException when retrieving input item {ItemName} from " +
                    $"{DataSetCollectionName} index {DataSetIndex}:{Environment.NewLine}{e.Message}";
                return false;
            }
        }

        /// <summary>
        /// Attempts to fill exceptions with the the Exceptions of the given dataset collection name and data set index
        /// </summary>
        /// <param name="dscName">Dataset Collection name</param>
        /// <param name="dsIndex">Dataset Index</param>
        /// <param name="exceptions">Output value</param>
        /// <param name="errorMessage">Output error message</param>
        /// <returns>true if value is filled, false if error or value is default(Exceptns[])</returns>
        public bool TryGetExceptions(string dscName, int dsIndex, out Exception[] exceptions, out string errorMessage)
        {
            errorMessage = string.Empty;
            // exceptions starts as an empty array, so callers get an empty array on the early
            // false returns.
            exceptions = new Exception[] { };
            if (!DataSetCollectionDictionary.ContainsKey(dscName))
            {
                errorMessage = $"DataSetCollectionDictionary does not contain \"{dscName}\"";
                return false;
            }
            var dataSetCollection = DataSetCollectionDictionary[dscName];
            // A collection with no DataSet array counts as success with no exceptions.
            if (dataSetCollection.DataSet == null)
            {
                // I don't think this is a failure condition
                return true;
            }
            if (dsIndex >= dataSetCollection.DataSet.Length)
            {
                errorMessage = $"DataSetIndex({dsIndex}) > {dataSetCollection.DataSet.Length} in \"{dscName}\"";
                return false;
            }
            DataSet dataSet = dataSetCollection.DataSet[dsIndex];
            // Both the container and its array must be non-null before they are exposed.
            if (dataSet.Exceptions != null && dataSet.Exceptions.Exception != null)
            {
                exceptions = dataSet.Exceptions.Exception;
                // Sets the collection-wide flag whenever a DataSet carries exceptions; this method
                // never clears it.
                MyTestCollection.SeenAnyQsprException = true;
            }

            return true;
        }

        /// <summary>
        /// Looks param up in customParams and returns the sentinel "&lt;unknown&gt;" when the key
        /// is missing, so callers cannot tell a missing key from a stored "&lt;unknown&gt;".
        /// </summary>
        public string GetParameter(string param)
        {
            if (customParams.ContainsKey(param))
            {
                return customParams[param];
            }
            return "<unknown>";
        }

        /// <summary>
        /// Returns the number of DataSets in a certain DataSetCollection.
        /// </summary>
        /// <param name="dataSetCollectionName"> Name of DataSetCollection.</param>
        /// <param name="errorMessage"> Output error message.</param>
        /// <returns>The number of DataSets in the DataSetCollection</returns>
        private int GetDataSetCount(string dataSetCollectionName, out string errorMessage)
        {
            // Any failure, such as a missing key, becomes -1 with a message that names the test,
            // so callers must check for a negative count.
            errorMessage = "";
            try
            {
                return DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;
            }
            catch (System.Exception e)
            {
                errorMessage = $"In test {ExtendedName}: {e.Message}";
                return -1;
            }
        }

        /// <summary>
        /// Following the hierarchical way the Qualcomm demonstration tool organizes tests, yet another
        /// implementation extracting the test-technology. The highest hierarchical level is the "Product Type"
        /// labeled "5NVM800" == 5mmW, which we are using. This specified further is the Test Suite Name, which we
        /// omit for this implementation. Then we have the name/unique name, but that is not useable since the file name
        /// may not be the same name given by the vendor, and anyways this would require regex extraction and be
        /// hard to maintain. Finally notice that the second highest hierarchical level, "Setup Info", is empty
        /// in the 5mmW xml format, which we could use (in theory) to extract "servicetype". In any case if any future format
        /// yields "Setup Info"/"servicetype" == "MW5", it would be extracted before the name-based implementation below.
        /// </summary>
        /// <returns>Extracted test technology or "" if not found.</returns>
        public string getTechnology()
        {
            // A technology set on TestCollection takes priority over matching by name.
            if (TestCollection.Technology != "")
            {
                return TestCollection.Technology;
            }

            // The first key in techs's enumeration order that begins Name or ExtendedName wins.
            // Name is checked before ExtendedName for each key, so when prefixes overlap the
            // result depends on that order.
            foreach (var item in techs.Keys)
            {
                if (Name.StartsWith(item))
                {
                    return techs[item];
                }
                if (ExtendedName.StartsWith(item))
                {
                    return techs[item];
                }
            }
            // "" means no technology could be determined.
            return "";
        }



    }
}
