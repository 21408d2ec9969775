/*
 * Turns parsed test data-set collections into named ResultItem lists, with one public handler per
 * test type, all members of the partial Test class. Each handler reads setup inputs from the
 * "Unnamed DataSetCollection", then walks one or more output collections through tryGetInputItem
 * and TryGetOutputResult. For each value it builds a name from the inputs and appends a ResultItem
 * tagged with UniqueName. On the first failed lookup most handlers add a ParseError under
 * ExtendedName to the shared ParseErrorList and return an empty list, which drops items gathered
 * so far. The GSM handler first builds a map from a composite band key to a band label through
 * MakeBandMap, GetBandsKey and MakeBandsKey, then reuses GetBandsKey per collection to look the
 * label up.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;

namespace DalbeVan
{
    public partial class Test
    {
        #region************** File specific method call **********************
        /// <summary>
        /// Emits three items (LSE, FBRx path gain, GSM PMEAS) for each data set of every tagged
        /// unnamed collection, labelled with the band label found for that collection's band key.
        /// Example: band label "DCS", Channel 512 and FBRx Gain State 1 give
        /// "GSM_DCS_LSE_CH_512_GS_1", "GSM_DCS_FBRX_PATH_GAIN_CH_512_GS_1" and
        /// "GSM_DCS_PMEAS_CH_512_GS_1".
        /// </summary>
        public List<ResultItem> GsmV5CalC0FBRx(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultsItemsList = new List<ResultItem>();
            // The map must exist before the loop, because each collection's label is found by
            // matching its key against keys read from the four fixed calibration collections. A
            // null map means one of those collections lacked a band input, and errorMessage then
            // holds that lookup's message.
            var rxBandsMap = MakeBandMap(out errorMessage);
            if(rxBandsMap == null)
            {
                // Recording the message in ParseErrorList and returning an empty list is the
                // failure pattern repeated after every lookup below.
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscName = "Unnamed DataSetCollection";
            int numOfDataSetCollections = NumDataCollections(dscName);
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                // Unlike the NR5G handlers, the key is always built with BuildTag, even when only
                // one unnamed collection exists.
                var dscKey = DalbeVan.DataSetCollection.BuildTag(dscName, dscIndex);
                DataSetCollection dataSetCollection = DataSetCollectionDictionary[dscKey];
                // DataSet is indexed as an array here, and each entry is one channel and
                // gain-state row measured in the collection's band.
                int numOfDataSets = dataSetCollection.DataSet.Length;
                for (int ods = 0; ods < numOfDataSets; ods++)
                {
                    //Find LogString for each value needed
                    if(!GetBandsKey(dscKey, out string bandsKey, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    // GetBandsKey reads its five inputs from data set 0, so every row of a
                    // collection shares one band label. rxBandsMap is a Dictionary, so a key that
                    // none of the four calibration collections produced throws
                    // KeyNotFoundException rather than adding a ParseError.
                    string bandsStr = rxBandsMap[bandsKey];
                    int chan;
                    if (!tryGetInputItem<int>(dscKey, ods, "Channel", out chan, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    int fbrxGainState;
                    if (!tryGetInputItem<int>(dscKey, ods, "FBRx Gain State", out fbrxGainState, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    if (!TryGetOutputResult(dscKey, ods, "LSE", out Result result, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    // The three names differ only in the measurement part, while chan and
                    // fbrxGainState keep the rows of one band distinct.
                    var name = $"GSM_{bandsStr}_LSE_CH_{chan}_GS_{fbrxGainState}";
                    resultsItemsList.Add(new ResultItem(UniqueName, name, result));
                    if (!TryGetOutputResult(dscKey, ods, "FBRx Path Gain", out result, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"GSM_{bandsStr}_FBRX_PATH_GAIN_CH_{chan}_GS_{fbrxGainState}";
                    resultsItemsList.Add(new ResultItem(UniqueName, name, result));
                    if (!TryGetOutputResult(dscKey, ods, "GSM PMEAS", out result, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"GSM_{bandsStr}_PMEAS_CH_{chan}_GS_{fbrxGainState}";
                    resultsItemsList.Add(new ResultItem(UniqueName, name, result));
                }
            }
            return resultsItemsList;
        }

        /// <summary>
        /// Builds the band-key to band-label map from four fixed collection names, using the text
        /// after " - " as the label, so "GSM/EDGE FBRx Cal - PCS" maps to "PCS". Returns null at
        /// the first collection whose band inputs cannot be read, with errorMessage from that read.
        /// If two collections yield the same key, the later label overwrites the earlier one.
        /// </summary>
        private Dictionary<string, string> MakeBandMap(out string errorMessage)
        {
            errorMessage = "";
            Dictionary<string, string> map = new Dictionary<string, string>();
            string[] names = { "GSM/EDGE FBRx Cal - EGSM", "GSM/EDGE FBRx Cal - GSM850", "GSM/EDGE FBRx Cal - DCS", "GSM/EDGE FBRx Cal - PCS" };
            // Each of the four names splits into exactly two parts on this separator, so index 1
            // below is the band label.
            string[] separator = { " - " };
            foreach(var name in names)
            {
                if(!GetBandsKey(name, out string bandsKey, out errorMessage))
                {
                    return null;
                }
                map[bandsKey] = name.Split(separator, StringSplitOptions.None)[1];
            }
            return map;
        }

        /// <summary>
        /// Reads Bands, Signal Path, RFM Device, Antenna Path and PLL ID as integers from data set
        /// 0 of the named collection and joins them through MakeBandsKey. It stops at the first
        /// missing input, returning false with that input's errorMessage and leaving key as "".
        /// </summary>
        private bool GetBandsKey(string dscName, out string key, out string errorMessage)
        {
            key = "";
            errorMessage = "";
            if(!tryGetInputItem(dscName, 0, "Bands", out int bands, out errorMessage))
            {
                return false;
            }
            if(!tryGetInputItem(dscName, 0, "Signal Path", out int signalPath, out errorMessage))
            {
                return false;
            }
            if (!tryGetInputItem(dscName, 0, "RFM Device", out int rfmDev, out errorMessage))
            {
                return false;
            }
            if (!tryGetInputItem(dscName, 0, "Antenna Path", out int antPath, out errorMessage))
            {
                return false;
            }
            if (!tryGetInputItem(dscName, 0, "PLL ID", out int pllID, out errorMessage))
            {
                return false;
            }
            key = MakeBandsKey(bands, signalPath, rfmDev, antPath, pllID);
            return true;
        }

        /// <summary>
        /// Joins the five values with underscores in a fixed order, so 3, 0, 1, 2, 0 becomes
        /// "3_0_1_2_0". MakeBandMap and the GSM handler both go through GetBandsKey, so their keys
        /// use this same order and can match.
        /// </summary>
        private string MakeBandsKey(int bands, int signalPath, int rfmDev, int antPath, int pllID)
        {
            return $"{bands}_{signalPath}_{rfmDev}_{antPath}_{pllID}";
        }

        /// <summary>
        /// Describes inputs and outputs with DscData objects instead of separate lookups. Input
        /// names carry their name prefixes ("B" for BAND, "RB" for UL_NUM_RB, empty otherwise) for
        /// ParamName.MakeName, and the AVGTXPWR output is reported under "TX_MAX_PWR". Each "Tx
        /// Power" collection adds one item per output, and the overall-result items are appended
        /// after them.
        /// </summary>
        public List<ResultItem> LteMaxPowerTestHandler2(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            var inputDsc = new DscData("Unnamed DataSetCollection");
            inputDsc.Inputs.Add(new DsItemName("BAND", "B"));
            inputDsc.Inputs.Add(new DsItemName("CHANNEL RANGE", ""));
            inputDsc.Inputs.Add(new DsItemName("UL_MOD", ""));
            inputDsc.Inputs.Add(new DsItemName("UL_NUM_RB", "RB"));
            inputDsc.Inputs.Add(new DsItemName("UL_START_RB", ""));
            var outputDsc = new DscData("Tx Power");
            outputDsc.Outputs.Add(new DsItemName("AVGTXPWR", "TX_MAX_PWR"));
            // Failure here is detected only by a non-empty errorMessage, not by a return value, so
            // GetInputs has to leave errorMessage empty on success.
            GetInputs(inputDsc, 0, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            int numDataCollections = NumDataCollections(outputDsc.Name);
            for (int i2 = 0; i2 < numDataCollections; i2++)
            {
                // A lone collection keeps its plain name, as in the NR5G handlers, which tag the
                // name only when several collections exist.
                if(numDataCollections > 1)
                    outputDsc.SetDscIndex(i2);
                GetOutputs(outputDsc, i2, out errorMessage);

                // A non-empty errorMessage from any collection drops everything reported so far,
                // including items from earlier collections.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                foreach (var item in outputDsc.Outputs)
                {
                    string name = ParamName.MakeName("LTE", "", inputDsc.Inputs, item);

                    Report(report, UniqueName, name, item.XmlResult);
                }
            }
            // An error from OverallResultHandler does not drop the report. Its items are still
            // added and the message only goes back through errorMessage, unlike the earlier
            // failures, which return an empty list.
            report.AddRange(OverallResultHandler(out errorMessage));

            if(!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = util.errorBuilder(errorMessage, errorMessage);
            }
            return report;
        }
        /// <summary>
        /// Requires exactly one unnamed collection and takes the common test data from its data set
        /// 0. It then reports four estimated-sensitivity values (RX 0 to RX 3) from each "Rx
        /// Measurements Beam ID n" collection, where n is the TX BEAM ID input. The overall-result
        /// items come first in the report, ahead of the per-receiver items.
        /// </summary>
        public List<ResultItem> NR5GEstimatedSensitivityTestHandler(out string errorMessage) 
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string name = string.Empty;
            string dscName = "Unnamed DataSetCollection";
            int numDsc = NumDataCollections(dscName);
            int numResults = 0;
            // Zero and several unnamed collections both fail here; the returned list is the
            // still-empty report, and errorMessage keeps the fixed text.
            if (numDsc != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_EstimatedSensitivity test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            // GatherCommonTestData fills testItem, whose Arfcn, NumRB and StartRB go into every
            // name below.
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // A non-null nullMeasResult ends the handler early: the report holds only that item,
            // and no other inputs or outputs are read.
            if(nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if(!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            int txBeamID;
            if(!tryGetInputItem<int>(dscName, 0, "TX BEAM ID", out txBeamID, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string modType;
            if(!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;
            if(!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // The beam ID picks the output collection, so TX BEAM ID 2 reads from "Rx Measurements
            // Beam ID 2". If NumDataCollections reports zero for that name, the loop is skipped
            // and only the overall-result items are returned.
            string dscKey = $"Rx Measurements Beam ID {txBeamID}";
            int numOfDataSetCollections = NumDataCollections(dscKey);
            // overallErrorMessage serves only as a flag: numResults becomes 1 when the overall
            // result parsed without error, and this decides how a collection lacking RX 0 is
            // treated below.
            report.AddRange(OverallResultHandler(out string overallErrorMessage));
            if (string.IsNullOrEmpty(overallErrorMessage))
            {
                numResults = 1;
            }
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                // A single collection is addressed by its plain name; with several, BuildTag adds
                // the index.
                string tempDscTag = dscKey;
                if (numOfDataSetCollections > 1)
                    tempDscTag = DalbeVan.DataSetCollection.BuildTag(dscKey, dscIndex);

                // When the overall result parsed without error (numResults is 1), a collection
                // without the RX 0 output goes to the else branch instead of being reported as
                // a parse error.
                if(TryGetOutputResult(tempDscTag, 0, "Est Sensitivity RX 0", out Result tempresult, out errorMessage) || numResults != 1)    
                {
                    // The RX 0 lookup from the condition is repeated here. When the branch was
                    // entered only because numResults is not 1, a missing RX 0 output is then
                    // recorded as a parse error.
                    if (!TryGetOutputResult(tempDscTag, 0, "Est Sensitivity RX 0", out tempresult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"NR5GSUB6_{band}_EST_SENSITIVITY_RX0_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                    // Each receiver item passes testItem and -120 to ResultItem, and the four
                    // names differ only in the RX index. For example, band "n78", Arfcn 630000, UL
                    // OFDM "CP", modulation "QPSK" and 50 RBs starting at 0 give
                    // "NR5GSUB6_n78_EST_SENSITIVITY_RX0_CH630000_CP_QPSK_RB50_0".
                    report.Add(new ResultItem(UniqueName, name, tempresult, testItem, -120));

                    // Once RX 0 is found, a missing RX 1, RX 2 or RX 3 output is always a parse
                    // error and drops the whole report, overall-result items included.
                    if (!TryGetOutputResult(tempDscTag, 0, "Est Sensitivity RX 1", out tempresult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"NR5GSUB6_{band}_EST_SENSITIVITY_RX1_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                    report.Add(new ResultItem(UniqueName, name, tempresult, testItem, -120));

                    if (!TryGetOutputResult(tempDscTag, 0, "Est Sensitivity RX 2", out tempresult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"NR5GSUB6_{band}_EST_SENSITIVITY_RX2_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                    report.Add(new ResultItem(UniqueName, name, tempresult, testItem, -120));

                    if (!TryGetOutputResult(tempDscTag, 0, "Est Sensitivity RX 3", out tempresult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name = $"NR5GSUB6_{band}_EST_SENSITIVITY_RX3_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                    report.Add(new ResultItem(UniqueName, name, tempresult, testItem, -120));
                }
                else
                {
                    // Clearing errorMessage means a skipped collection leaves no error for the
                    // caller, and the loop goes on to the next collection.
                    errorMessage = string.Empty;
                }
            }
            return report;
        }

        /// <summary>
        /// Requires exactly one unnamed collection and the common test data. It then reports a Tx
        /// error for each data set of the "Tx Power" collection and four Rx errors for each data
        /// set of the "Rx Cal Ver" collection, with all transmit items ahead of all receive items.
        /// Both sections address rows by data-set index inside one untagged collection, unlike the
        /// max and min power handlers, which read data set 0 of each tagged collection.
        /// </summary>
        public List<ResultItem> NR5GRFCalVerificationTestHandler(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string dscName = "Unnamed DataSetCollection";

            if (NumDataCollections(dscName) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_RFCalVerification test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if (!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }           
            string modType;
            if (!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;
            if (!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscKey = "Tx Power";
            int numOfDataSetCollections = 0;
            // The counting loop yields the number of data sets in the collection, the same count
            // the GSM handler takes from DataSet.Length.
            foreach (var dataSets in DataSetCollectionDictionary[dscKey].DataSet)
            {
                numOfDataSetCollections++;
            }
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;

                if (!TryGetOutputResult(tempDscTag, dscIndex, "Tx Error", out Result txError, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tempDscTag, dscIndex, "Tx AGC", out Result txAGC, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                
                // Tx AGC is read only to label the item. Its Value goes into the name, so a value
                // of 40 gives "..._TXAGC40_CH...", and only the Tx Error result is reported.
                string txErrorName = $"NR5GSUB6_{band}_TXAGC{txAGC.Value}_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}_TXERROR";
                report.Add(new ResultItem(UniqueName, txErrorName, txError, testItem));
            }

            dscKey = "Rx Cal Ver";
            numOfDataSetCollections = 0;
            foreach (var dataSets in DataSetCollectionDictionary[dscKey].DataSet)
            {
                numOfDataSetCollections++;
            }
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;
                // DL Power is read as an integer input for each data set and tells the rows apart
                // in the names; for example, -60 gives "DLPOWER-60".
                if (!tryGetInputItem<int>(tempDscTag, dscIndex, "DL Power", out int dlPower, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // All four Rx error outputs must be present. The first missing one records a
                // ParseError and drops the items of both sections, including the transmit items
                // already added.
                if (!TryGetOutputResult(tempDscTag, dscIndex, "RxError0", out Result rxError0, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tempDscTag, dscIndex, "RxError1", out Result rxError1, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tempDscTag, dscIndex, "RxError2", out Result rxError2, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tempDscTag, dscIndex, "RxError3", out Result rxError3, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // One name variable is reused for all four receivers, with each item pairing
                // RXERRORn in the name with the rxErrorn result. Rx names carry no modulation,
                // OFDM or RB fields, unlike the Tx names.
                string rxError0Name = $"NR5GSUB6_{band}_DLPOWER{dlPower}_CH{testItem.Arfcn}_RXERROR0";
                report.Add(new ResultItem(UniqueName, rxError0Name, rxError0, testItem));
                rxError0Name = $"NR5GSUB6_{band}_DLPOWER{dlPower}_CH{testItem.Arfcn}_RXERROR1";
                report.Add(new ResultItem(UniqueName, rxError0Name, rxError1, testItem));
                rxError0Name = $"NR5GSUB6_{band}_DLPOWER{dlPower}_CH{testItem.Arfcn}_RXERROR2";
                report.Add(new ResultItem(UniqueName, rxError0Name, rxError2, testItem));
                rxError0Name = $"NR5GSUB6_{band}_DLPOWER{dlPower}_CH{testItem.Arfcn}_RXERROR3";
                report.Add(new ResultItem(UniqueName, rxError0Name, rxError3, testItem));
            }
            return report;
        }

        /// <summary>
        /// After the same common checks, reports one ACLR item for each data set of the single "Tx
        /// ACLR" collection, with the integer Offset input in the name. For example, band "n78" and
        /// an offset of 5 give "NR5GSUB6_n78_ACLR_5Mhz_CH...". ResultItem also receives null and
        /// 100 after testItem.
        /// </summary>
        public List<ResultItem> NR5GSUB6AclrTestHandler(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string dscName = "Unnamed DataSetCollection";

            if (NumDataCollections(dscName) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_ACLR test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if (!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string modType;
            if (!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;
            if (!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscKey = "Tx ACLR";
            int numOfDataSetCollections = 0;
            foreach(var dataSets in DataSetCollectionDictionary[dscKey].DataSet)
            {
                numOfDataSetCollections++;
            }
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;             
                // Offset is read per data set, so the rows of this collection differ by offset
                // while sharing the channel and RB settings held in testItem.
                if(!tryGetInputItem<int>(tempDscTag, dscIndex, "Offset", out int offset, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!TryGetOutputResult(tempDscTag, dscIndex, "Tx ACLR", out Result aclr, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                int channel = testItem.Channel;
                string name = $"NR5GSUB6_{band}_ACLR_{offset}Mhz_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                report.Add(new ResultItem(UniqueName, name, aclr, testItem, null, 100));
            }
            return report;
        }

        /// <summary>
        /// Runs the same checks as the other NR5G handlers, then reports the "Tx Power" output of
        /// each "Tx Power" collection as a TX_MAX_POWER item.
        /// </summary>
        public List<ResultItem> NR5GSUB6MaxPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string dscName = "Unnamed DataSetCollection";

            if (NumDataCollections(dscName) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_MaxPower test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if (!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string modType;
            if (!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;

            if (!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscKey = "Tx Power";
            int numOfDataSetCollections = NumDataCollections(dscKey);
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;
                // The name is tagged with BuildTag only when several collections exist; a lone
                // collection keeps the plain "Tx Power" name.
                if (numOfDataSetCollections > 1)
                    tempDscTag = DalbeVan.DataSetCollection.BuildTag(dscKey, dscIndex);
                // Only data set 0 of each collection is read, so each collection contributes
                // exactly one item.
                if (!TryGetOutputResult(tempDscTag, 0, "Tx Power", out Result power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                string name = $"NR5GSUB6_{band}_TX_MAX_POWER_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                report.Add(new ResultItem(UniqueName, name, power, testItem));
            }
            return report;
        }

        /// <summary>
        /// Works like the max-power handler, except for the TX_MIN_POWER name and the -1000 passed
        /// to each ResultItem.
        /// </summary>
        public List<ResultItem> NR5GSUB6MinPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string dscName = "Unnamed DataSetCollection";

            if (NumDataCollections(dscName) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_MinPower test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if (!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string modType;
            if (!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;

            if (!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscKey = "Tx Power";
            int numOfDataSetCollections = NumDataCollections(dscKey);
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;
                if (numOfDataSetCollections > 1)
                    tempDscTag = DalbeVan.DataSetCollection.BuildTag(dscKey, dscIndex);
                if (!TryGetOutputResult(tempDscTag, 0, "Tx Power", out Result power, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                string name = $"NR5GSUB6_{band}_TX_MIN_POWER_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";   
                report.Add(new ResultItem(UniqueName, name, power, testItem, -1000));
            }
            return report;
        }

        /// <summary>
        /// Runs the same checks again, then adds one OBW item from data set 0 of each "OBW Detail"
        /// collection, passing 0 to each ResultItem.
        /// </summary>
        public List<ResultItem> NR5GSUB6OBWTestHandler(out string errorMessage)
        {
            List<ResultItem> report = new List<ResultItem>();
            errorMessage = string.Empty;
            string dscName = "Unnamed DataSetCollection";

            if (NumDataCollections(dscName) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_OBW test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return report;
            }
            if (!GatherCommonTestData(dscName, 0, out TestItem testItem, out ResultItem nullMeasResult, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (nullMeasResult != null)
            {
                report.Add(nullMeasResult);
                return report;
            }
            string band;
            if (!tryGetInputItem<string>(dscName, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string modType;
            if (!tryGetInputItem<string>(dscName, 0, "UL_ModulationType", out modType, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string ulofdm;

            if (!tryGetInputItem<string>(dscName, 0, "UL OFDM", out ulofdm, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string dscKey = "OBW Detail";
            int numOfDataSetCollections = NumDataCollections(dscKey);
            for (int dscIndex = 0; dscIndex < numOfDataSetCollections; dscIndex++)
            {
                string tempDscTag = dscKey;
                // As in the power handlers, the index is added to the collection name only when
                // more than one "OBW Detail" collection exists.
                if (numOfDataSetCollections > 1)
                    tempDscTag = DalbeVan.DataSetCollection.BuildTag(dscKey, dscIndex);
                if (!TryGetOutputResult(tempDscTag, 0, "OBW", out Result OBW, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                int channel = testItem.Channel;
                string name = $"NR5GSUB6_{band}_OBW_CH{testItem.Arfcn}_{ulofdm}_{modType}_RB{testItem.NumRB}_{testItem.StartRB}";
                report.Add(new ResultItem(UniqueName, name, OBW, testItem, 0));
            }
            return report;
        }
        #endregion ************** File specific method call **********************
    }
}
