/*
 * Turns parsed data set collections from TD-SCDMA tests, plus one WCDMA ACLR test, into lists of
 * ResultItem objects whose names follow QC_ patterns built from band, channel and other inputs.
 * Apart from the calibration method, each handler first requires exactly one expected collection:
 * it returns NoData when there is none, and logs a ParseError and returns an empty list when there
 * are several. It then walks the data sets, gets a TestItem from GatherCommonTestData, reads
 * inputs with tryGetInputItem and outputs with TryGetOutputResult, and adds one ResultItem per
 * measurement. A failed lookup ends the handler with an empty list, dropping every item already
 * gathered. Finally a GetOverallResult item is appended and its status text is merged into
 * errorMessage. The calibration method instead describes parameter and measurement tables with
 * DscData and passes them to the generic FBRx and Rx LNA parsers.
 */
namespace DalbeVan
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    using DsUnit = System.Tuple<string, double?, double?>;

    #endregion
    public partial class Test
    {
        #region TD-SCDMA tests

        /// <summary>
        /// gathers TdScdmaConnectedCalV2 measurements
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        /// <returns>List of measurements</returns>
        private List<ResultItem> TdScdmaConnectedCalV2(out string errorMessage)
        {
            // Each helper below overwrites errorMessage through its own out parameter, so after
            // every call this holds only that call's message.
            errorMessage = "";

            // measurements we will return to the calling code
            List<ResultItem> resultItemList = new List<ResultItem>();

            // FBRx Gain measurements
            DscData fbRxGainParms = new DscData("PARAMETERS: FBRx Gain");
            // The parameter table is keyed only by Band, while the measurement table below carries
            // the per-row inputs and outputs. Each DsItemName pairs a display name with a short
            // code such as "B" or "MOD".
            fbRxGainParms.Inputs.Add(new DsItemName("Band", "B", null, null));
            DscData fbRxGainMeas = new DscData("MEASUREMENTS: FBRx Gain");
            fbRxGainMeas.Inputs.Add(new DsItemName("FBRx Mode", "MOD", null, null));
            fbRxGainMeas.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            fbRxGainMeas.Inputs.Add(new DsItemName("FBRx Gain State", "GS", null, null));
            fbRxGainMeas.Inputs.Add(new DsItemName("PA State", "PA", null, null));
            // Outputs name the columns the FBRx parser reads for each row; inputs name the columns
            // that identify the row.
            fbRxGainMeas.Outputs.Add(new DsItemName("FBRx Path Gain", "PTH_GAIN", null, null));
            fbRxGainMeas.Outputs.Add(new DsItemName("MeasuredTxPwr", "MEAS_PWR", null, null));
            // LSE is the only item in this method given a non-null third argument (0.0); how that
            // value is used is up to DsItemName and the generic parser.
            fbRxGainMeas.Outputs.Add(new DsItemName("LSE", "LSE", 0.0, null));
            // AddRange runs before the error check, so FBRx items are added even on failure. The
            // early return below then discards them together with the rest of the list.
            resultItemList.AddRange(GenericFBRxResults("TDSCDMA", fbRxGainParms, fbRxGainMeas, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Error! Assume we should stop all processing
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                // A new empty list is returned rather than resultItemList, so a failure in either
                // stage yields no items at all.
                return new List<ResultItem>();
            }

            // Rx Cal measurements
            DscData rxCalParms = new DscData("PARAMETERS: Multi-Rx Calibration");
            rxCalParms.Inputs.Add(new DsItemName("Band", "B", null, null));
            // The Rx measurement table name varies with technology, band and sub-band, so it is
            // found by an anchored pattern. For example "Multi-Rx Result Tech: 5, Band: 34,
            // Sub-Band: 0" matches, while any text placed before "Multi-Rx" does not.
            string dscName = FindDataSetCollectionName(new Regex(@"^Multi-Rx Result Tech: \d+, Band: \d+, Sub-Band: \d+"), out errorMessage);
            // Success is judged by the returned name, not by errorMessage, so an empty name logs
            // whatever message FindDataSetCollectionName produced.
            if (string.IsNullOrEmpty(dscName))
            {
                // Error! Assume we should stop all processing
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // The found name is turned into a tag with BuildTag, the same form the sensitivity
            // handler uses to index DataSetCollectionDictionary.
            DscData rxCalMeas = new DscData(DalbeVan.DataSetCollection.BuildTag(dscName));
            rxCalMeas.Inputs.Add(new DsItemName("Signal Path", "SP", null, null));
            rxCalMeas.Inputs.Add(new DsItemName("Device ID", "DID", null, null));
            rxCalMeas.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            rxCalMeas.Inputs.Add(new DsItemName("LNA State", "LNA", null, null));
            rxCalMeas.Outputs.Add(new DsItemName("AGC Offset", "AGC_OFFSET", null, null));
            // The Rx LNA parser gets the same "TDSCDMA" technology string as the FBRx call, so
            // both result groups are labelled consistently.
            resultItemList.AddRange(GenericRxLnaResults("TDSCDMA", rxCalParms, rxCalMeas, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Error! Assume we should stop all processing
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // The list holds the FBRx items followed by the Rx LNA items, in the order the two
            // stages ran.
            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsEstimatedSensitivityTestHandler adds SENSITIVITY result items and returns them.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsEstimatedSensitivityTestHandler(out string errorMessage)
        {
            // Items are gathered here and returned only on full success or on an unsuccessful
            // overall result. Every other failure path returns a new empty list.
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dsColName = "Unnamed DataSetCollection";
            // "Unnamed DataSetCollection" is used as a key directly, without BuildTag, unlike the
            // Rx measurement tag further down.
            int dsColCount = NumDataCollections( dsColName);

            // A missing collection is delegated to NoData, and no ParseError is logged on this
            // path.
            if (dsColCount == 0)
            {
                return NoData(out errorMessage);
            }

            // Anything other than exactly one collection is treated as a parse error, because the
            // loops below index the dictionary by this single key.
            if (dsColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dsColName +
                                "\" DataSetCollections in TdsEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // A second collection supplies the per-chain sensitivity rows; it must also occur
            // exactly once.
            string rxMeas = DalbeVan.DataSetCollection.BuildTag("Rx Measurements - With Tone");
            int rxMeasCount = NumDataCollections(rxMeas);
            if (rxMeasCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (rxMeasCount != 1)
            {
                errorMessage = "Unexpected number of \"" + rxMeas +
                                "\" DataSetCollections in TdsEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // we will collect overall pass/fail for this dataset
            string band = "";
            // If the outer loop never runs, the overall name built after the loop ends in "CH-1".
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string rxChain = "";

            // The outer loop walks the unnamed collection and the inner loop walks every Rx row
            // for each outer data set. With 2 outer data sets and 3 Rx rows, 6 sensitivity items
            // are produced.
            int dsCount = DataSetCollectionDictionary[dsColName].DataSet.Length;
            int measurementCount = DataSetCollectionDictionary[rxMeas].DataSet.Length;
            for (int i = 0; i < dsCount; i++)
            {
                TestItem tItem;
                ResultItem OverallResultItem;
                // GatherCommonTestData fills the TestItem used for every item of this data set. A
                // false return is fatal for the whole handler.
                if (! GatherCommonTestData(dsColName, i, out tItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    // A non-null overall item marks an unsuccessful test. The list returned still
                    // holds any items added for earlier data sets, plus this one.
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // Band comes from outer data set i and is shared by every Rx row in the inner
                // loop.
                if (! this.tryGetInputItem(dsColName, i, "Band", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                for( int j=0; j<measurementCount; ++j)
                {
                    // The Rx chain is read per Rx row j, which is why it is part of each item
                    // name.
                    if (!this.tryGetInputItem(rxMeas, j, "RX Chain", out rxChain, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // now we get to the measurements

                    // #measurement 1 - SENSITIVITY
                    Result sensitivityAchievedResult;
                    if (! TryGetOutputResult(rxMeas, j, "Sensitivity", out sensitivityAchievedResult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // Channel comes from the outer data set's TestItem, so it stays the same for
                    // every j in this pass.
                    channel = tItem.Channel;
                    // With band "34", chain "0" and channel 10087, this yields
                    // "QC_TDS_34_0_SENSITIVITY_CH10087".
                    string resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_{1}_SENSITIVITY_CH{2}", band, rxChain, channel);
                    resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                      sensitivityAchievedResult, tItem, -120));
                }
            }//each dataset

            string overallSensitivityResultNameWhichIsCheckableInTestCfgAndSpecFile;
            string sensitivityTestOverallStatusMessage;
            // The overall name has no chain and takes the band and channel from the last processed
            // data set, for example "QC_TDS_34_SENSITIVITY_CH10087".
            overallSensitivityResultNameWhichIsCheckableInTestCfgAndSpecFile = string.Format("QC_TDS_{0}_SENSITIVITY_CH{1}", band, channel);
            // The overall verdict is taken over the unnamed collection only, not over the Rx
            // measurement collection.
            resultItemList.Add(GetOverallResult(dsColName, out sensitivityTestOverallStatusMessage, overallSensitivityResultNameWhichIsCheckableInTestCfgAndSpecFile));
            if (!string.IsNullOrEmpty(sensitivityTestOverallStatusMessage))
            {
                // errorBuilder joins the message left by the last helper call with the overall
                // status text, so both reach the caller.
                errorMessage = util.errorBuilder(errorMessage, sensitivityTestOverallStatusMessage);
            }

            // done with TdsEstimatedSensitivityTest
            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsMaxPwrTestHandler adds MaxPwr result items and returns them.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsMaxPwrTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // A single data set collection without a tag is expected; the checks below mirror the
            // other TD-SCDMA handlers.
            int dataSetColCount = NumDataCollections(dataSetCollectionName);
                
            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName +
                                "\" DataSetCollections in TdsMaxPwrTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // we will collect overall pass/fail for this dataset
            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;

            // #channel number
            string band = "";
            // Channel is used only to build item names; -1 remains only if no data set is
            // processed.
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string resultNameUniqueToMeasurementAndChannel = "";
            // Each data set becomes one max power item.
            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // #Band --- adding QC_TDS_Band_Power_Class_ChannelNumber checkable name
                if (! this.tryGetInputItem(dataSetCollectionName, j, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }


                // #fetch MaxPwr measurement
                string MaxPwrResultTagValue = "Tx Pwr";
                Result MaxPwrResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, MaxPwrResultTagValue, out MaxPwrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                
                channel = testItem.Channel;
                // With band "34" and channel 10087, this gives "QC_TDS_34_MAX_POWER_CH10087".
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_MAX_POWER_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, MaxPwrResult, testItem));
   
            }// for each dataSet

            string thisTestOverallStatusMessage;
            // No separate overall name is built: the overall item reuses the last per-channel
            // name. For channels 10054 then 10087 it is named "...CH10087", and with no data sets
            // the name passed is the initial empty string.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, resultNameUniqueToMeasurementAndChannel));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // Status text from GetOverallResult is appended to any message still held from the
                // loop's last helper call.
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsMinPwrTestHandler adds MinPwr result items and returns them.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsMinPwrTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // Structure matches the max power handler; only the item name pattern differs.
            int dataSetColCount = NumDataCollections(dataSetCollectionName);

            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName +
                                "\" DataSetCollections in TdsMinPwrTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // we will collect overall pass/fail for this dataset
            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;
            // #channel number
            string band = "";
            // The channel value changes with each data set and ends holding the last one.
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string resultNameUniqueToMeasurementAndChannel = "";
            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                // A failed common-data read discards all min power items gathered so far.
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // #Band --- adding QC_TDS_Band_Power_Class_ChannelNumber checkable name
                if (! this.tryGetInputItem(dataSetCollectionName, j, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // #fetch MinPwr measurement
                string MinPwrResultTagValue = "Tx Pwr";
                Result MinPwrResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, MinPwrResultTagValue, out MinPwrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                channel = testItem.Channel;
                // With band "34" and channel 10054, this gives "QC_TDS_34_MIN_POWER_CH10054".
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_MIN_POWER_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, MinPwrResult, testItem));

            }

            string thisTestOverallStatusMessage;
            // As in the max power handler, the overall item takes the name of the last per-channel
            // item.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, resultNameUniqueToMeasurementAndChannel));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsRFCalVerificationTestHandler adds Rx and Tx error result items and returns them.
        /// All error information aggregated up and returned in errorMessage.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsRFCalVerificationTestHandler(out string errorMessage)
        {
            // Each data set yields two items, an Rx error and a Tx error, each shifted by a power
            // input read from the same data set.
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // The same single unnamed collection is required here as in the other TD-SCDMA
            // handlers.
            int dataSetColCount = NumDataCollections( dataSetCollectionName);

            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName + "\" DataSetCollections in TdsRFCalVerificationTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // #not using the band, instead using channel number
            string band = "";
            int channel = -1; //-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string overallRfCalVerificationResultNameWhichIsCheckableInTestCfgAndSpecFile = "";
            // we will collect overall pass/fail for this dataset
            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;
            string resultNameUniqueToMeasurementAndChannel = "";
            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                // A false return from GatherCommonTestData still ends the handler with an empty
                // list.
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    // Unlike the other handlers, there is no return here: the unsuccessful overall
                    // item is added and the loop goes on to build this data set's error items too.
                    resultItemList.Add(OverallResultItem);
                }

                // #fetch TxPwr parameter
                double TxPwr;
                // "DL Pwr" is read as a double into TxPwr; it becomes both part of the Rx error
                // name and the offset applied to that result.
                if (! this.tryGetInputItem(dataSetCollectionName, j, "DL Pwr", out TxPwr, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // #fetch TxGain parameter
                double TxGain;
                // "UL Pwr" is read as a double into TxGain, which plays the same role for the Tx
                // error item.
                if (! this.tryGetInputItem(dataSetCollectionName, j, "UL Pwr", out TxGain, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // #fetch TxPwr measurement
                string TxPwrMeasurmentMatchString = "RxErr0";
                Result TxPwrResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, TxPwrMeasurmentMatchString, out TxPwrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // adding QC_TDS_DL_Power_Class_ChannelNumber checkable name

                channel = testItem.Channel;

                // With TxPwr -60 and channel 10087, this gives
                // "QC_TDS__CELLPOWER-60_RX_ERROR_CH10087". A fractional power such as -60.5
                // appears in the name as written.
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_CELLPOWER{1}_RX_ERROR_CH{2}", band, TxPwr, channel);
                // The lower limit, upper limit and value are all shifted by TxPwr. With LL -1, UL
                // 1, value 0.4 and TxPwr -60, the item gets -61, -59 and -59.6.
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  TxPwrResult, testItem, TxPwr + TxPwrResult.LL, TxPwr + TxPwrResult.UL, TxPwrResult.Value + TxPwr));


                // #fetch Tx Error measurement
                TxPwrMeasurmentMatchString = "TxErr";
                // TxPwrResult is reused for the "TxErr" output; the Rx error item above already
                // holds the previous result.
                if (! TryGetOutputResult(dataSetCollectionName, j, TxPwrMeasurmentMatchString, out TxPwrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // adding QC_TDS_UL_Power_Class_ChannelNumber checkable name
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_TX_GAIN_CTL_POWER{1}_TX_ERROR_CH{2}", band, TxGain, channel);
                // The Tx error limits and value are shifted by TxGain in the same way the Rx error
                // uses TxPwr.
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  TxPwrResult, testItem, TxGain + TxPwrResult.LL, TxGain + TxPwrResult.UL, TxPwrResult.Value + TxGain));
            }// each dataset

            // The overall name uses the empty band and the last channel, for example
            // "QC_TDS__RFCAL_VERIFICATION_CH10087".
            overallRfCalVerificationResultNameWhichIsCheckableInTestCfgAndSpecFile = string.Format("QC_TDS_{0}_RFCAL_VERIFICATION_CH{1}", band, channel);
            string thisTestOverallStatusMessage;
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, overallRfCalVerificationResultNameWhichIsCheckableInTestCfgAndSpecFile));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }    

        /// <summary>
        /// This subroutine TdsTxFreqErrTestHandler adds FREQ_ERROR result items and returns them.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsTxFreqErrTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // One unnamed collection is expected, holding one frequency error row per data set.
            int dataSetColCount = NumDataCollections(dataSetCollectionName);

            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }
        
            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName + "\" DataSetCollections in TdsTxFreqErrTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;
           
            // #channel number
            string band = "";
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string resultNameUniqueToMeasurementAndChannel = "";
            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                // Common test data, including the channel used in the name, comes from data set j.
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // #Band --- adding QC_TDS_Band_FREQ_ERROR_ChannelNumber checkable name
                if (! this.tryGetInputItem(dataSetCollectionName, j, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // #fetch FreqErr measurement
                string freqErrorResultTagValue = "Freq Err";
                Result freqErrorResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, freqErrorResultTagValue, out freqErrorResult, out errorMessage))
                {
                    return new List<ResultItem>();
                }

                channel = testItem.Channel;
                // With band "34" and channel 10054, this gives "QC_TDS_34_FREQ_ERROR_CH10054".
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_FREQ_ERROR_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, freqErrorResult, testItem));

            }//foreach dataset

            string thisTestOverallStatusMessage;
            // The overall item again reuses the last per-channel name, or the empty string when
            // there are no data sets.
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, resultNameUniqueToMeasurementAndChannel));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsTxModAnalysisEVMTestHandler adds TX_MOD result items and returns them.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsTxModAnalysisEVMTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // The checks mirror the other handlers; the error text names the test as
            // TxModAnalysis.
            int dataSetColCount = NumDataCollections(dataSetCollectionName);

            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName + "\" DataSetCollections in TxModAnalysis test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;
           
            // #channel number
            string band = "";
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string resultNameUniqueToMeasurementAndChannel = "";
            // Despite its name, this variable later holds the TX_MOD overall name.
            string overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile = "";
            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                // Every modulation item of data set j shares the TestItem filled here.
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // #Band - TX_MOD with band info
                if (! this.tryGetInputItem(dataSetCollectionName, j, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // One tag variable is reused for seven outputs read in a fixed order; the first
                // that is missing ends the handler.
                string measurementResultTagValue;

                // #fetch Rho measurement
                measurementResultTagValue = "Rho";
                Result measurementResult;
                // The Rho output is fetched first, and its result variable is reused for all later
                // outputs.
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                channel = testItem.Channel;
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_RHO_CH{1}", band, channel);
                // The Rho item is the only one here given two extra arguments (null and 1); the
                // other modulation items each get a single number.
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, null, 1));

                // #fetch EVM measurement
                measurementResultTagValue = "EVM";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_EVM_CH{1}", band, channel);
                // EVM, peak vector, phase and magnitude error items all pass 0 as their extra
                // argument.
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, 0));

                // #fetch Peak Vector Error measurement
                measurementResultTagValue = "Peak Vec Err";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_PEAK_VEC_ERROR_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, 0));

                // #fetch Phase Error measurement
                measurementResultTagValue = "Phase Err";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_PHASE_ERROR_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, 0));

                // #fetch Mag Error measurement
                measurementResultTagValue = "Mag Err";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_MAG_ERROR_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, 0));

                // #fetch Origin Offset measurement
                measurementResultTagValue = "Origin Offset";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_ORIGIN_OFFSET_CH{1}", band, channel);
                // Origin offset and IQ imbalance pass -100 instead of 0.
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, -100));

                // #fetch IQ Imbalance measurement
                measurementResultTagValue = "IQ Imbalance";
                if (! TryGetOutputResult(dataSetCollectionName, j, measurementResultTagValue, out measurementResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_IQ_IMBALANCE_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, measurementResult, testItem, -100));

            }//foreach data set

            // The overall name uses the last band and channel, for example
            // "QC_TDS_34_TX_MOD_CH10087".
            overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile = string.Format("QC_TDS_{0}_TX_MOD_CH{1}", band, channel);
            string thisTestOverallStatusMessage;
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }

        /// <summary>
        /// This subroutine TdsTxQualityTestHandler adds ACLR, PCDP and OBW result items and returns them.
        /// All error information aggregated up and returned in errorMessage.
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        public List<ResultItem> TdsTxQualityTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();

            errorMessage = string.Empty;

            // helper variables
            string dataSetCollectionName = "Unnamed DataSetCollection";
            // Tx quality reads six outputs per data set: peak CDP, four leakage ratios and OBW.
            int dataSetColCount = NumDataCollections( dataSetCollectionName);

            // we exit the method if we don't get the expected # of dataSetCollections
            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionName + "\" DataSetCollections in TdsTxQualityTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // we will collect overall pass/fail for this dataset
            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionName].DataSet.Length;

            // #channel number
            string band = "";
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.
            string resultNameUniqueToMeasurementAndChannel = "";
            string overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile = "";

            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                // A false return here discards every quality item gathered so far.
                if (! GatherCommonTestData(dataSetCollectionName, j, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    // we bail in the unsuccessful test result case
                    resultItemList.Add(OverallResultItem);
                    return resultItemList;
                }

                // #Band - TX_MOD with band info
                if (! this.tryGetInputItem(dataSetCollectionName, j, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                string quaOutMatchString;

                // #fetch Peak Channel Delta Power
                quaOutMatchString = "Peak CDP";
                Result peakCdmResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out peakCdmResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                channel = testItem.Channel;
                // With band "34" and channel 10054, this gives "QC_TDS_34_TX_PCDP_CH10054".
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_TX_PCDP_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  peakCdmResult, testItem, -100));

                // #fetch Adjacent Channel Leakage Ratio Lower
                quaOutMatchString = "Adj Lower";
                Result aclrResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out aclrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // The offsets in the ACLR names are fixed text tied to the output tag: "Adj Lower"
                // becomes -1.6MHz, "Adj Upper" +1.6MHz, "Alt Lower" -3.2MHz and "Alt Upper"
                // +3.2MHz. No value from the data feeds them.
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_ACLR_-1.6MHz_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  aclrResult, testItem, -100));

                // #fetch Adjacent Channel Leakage Ratio Upper
                quaOutMatchString = "Adj Upper";
                // aclrResult is reused for each leakage output; each item is added before the next
                // fetch overwrites it.
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out aclrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_ACLR_+1.6MHz_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  aclrResult, testItem, -100));

                // #fetch Alt Channel Leakage Ratio Lower
                quaOutMatchString = "Alt Lower";
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out aclrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_ACLR_-3.2MHz_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  aclrResult, testItem, -100));

                // #fetch Alt Channel Leakage Ratio Upper
                quaOutMatchString = "Alt Upper";
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out aclrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_ACLR_+3.2MHz_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  aclrResult, testItem, -100));

                // #fetch OBW
                quaOutMatchString = "OBW";
                Result obwResult;
                if (! TryGetOutputResult(dataSetCollectionName, j, quaOutMatchString, out obwResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // The channel is set again from the same TestItem, so it is unchanged from the
                // value used for the PCDP name.
                channel = testItem.Channel;
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_TDS_{0}_OBW_CH{1}", band, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel, obwResult, testItem, 0));
            }// every dataSet

            // The overall name uses the last band and channel, for example
            // "QC_TDS_34_TX_QUALITY_CH10054".
            overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile = string.Format("QC_TDS_{0}_TX_QUALITY_CH{1}", band, channel);
            string thisTestOverallStatusMessage;
            resultItemList.Add(GetOverallResult(dataSetCollectionName, out thisTestOverallStatusMessage, overallFreqErrorResultNameWhichIsCheckableInTestCfgAndSpecFile));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            return resultItemList;
        }
        #endregion TD-SCDMA tests

        #region WCDMA Tests
        /// <summary>
        /// Parse results for a WCDMA ACLR test
        /// </summary>
        /// <param name="errorMessage">Output error message.</param>
        /// <returns>List of measurements</returns>
        public List<ResultItem> WcdmaAclrTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = string.Empty;

            // Unlike the TD-SCDMA handlers, this collection is addressed by a BuildTag tag made
            // from "WCDMA_ACLR".
            string dataSetCollectionTag = DalbeVan.DataSetCollection.BuildTag("WCDMA_ACLR");
            int dataSetColCount = NumDataCollections(dataSetCollectionTag);

            // we exit the method if we don't get the expected # of dataSetCollections
            if (dataSetColCount == 0)
            {
                return NoData(out errorMessage);
            }

            if (dataSetColCount != 1)
            {
                errorMessage = "Unexpected number of \"" + dataSetCollectionTag + "\" DataSetCollections in WCDMA_ACLR test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // we will collect overall pass/fail for this dataset
            int dataSetCount = DataSetCollectionDictionary[dataSetCollectionTag].DataSet.Length;

            // the overall ACLR result should have the ACLR channel name, #channel number
            int channel = -1;//-1 as it should be populated valid at some point, and if not we need to keep this unique.

            // helper variables
            string resultNameUniqueToMeasurementAndChannel = "";
            string overallAclrResultNameWhichIsCheckableInTestCfgAndSpecFile = "";

            for (int j = 0; j < dataSetCount; j++)
            {
                // get common test data
                TestItem testItem;
                ResultItem OverallResultItem;
                if (! GatherCommonTestData(dataSetCollectionTag, 0, out testItem, out OverallResultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // sometimes we get an unsuccessful test result
                if (OverallResultItem != null)
                {
                    resultItemList.Add(OverallResultItem);
                    // we bail in the unsuccessful test result case
                    return resultItemList;
                }

                // #fetch OFFSET input
                int Offset;
                // OFFSET is read as an int from data set j and becomes part of the item name.
                if (! this.tryGetInputItem(dataSetCollectionTag, j, "OFFSET", out Offset, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // #fetch aclr output
                string ShortMatchString = "ACLR";
                // The ACLR value is read from the output tagged "ACLR".
                Result aclrResult;
                if (! TryGetOutputResult(dataSetCollectionTag, j, ShortMatchString, out aclrResult, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                channel = testItem.Channel;
                // With offset 5 and channel 9750, this gives "QC_WCDMA_ACLR_5Mhz_CH9750"; offset
                // -5 gives "QC_WCDMA_ACLR_-5Mhz_CH9750".
                resultNameUniqueToMeasurementAndChannel = string.Format("QC_WCDMA_ACLR_{0}Mhz_CH{1}", Offset, channel);
                resultItemList.Add(new ResultItem(this.UniqueName, resultNameUniqueToMeasurementAndChannel,
                                                  aclrResult, testItem, -100));
            }// every dataSet

            // The overall name has no CH prefix, so channel 9750 gives "QC_WCDMA_ACLR_9750", and
            // no data sets give "QC_WCDMA_ACLR_-1".
            overallAclrResultNameWhichIsCheckableInTestCfgAndSpecFile = string.Format("QC_WCDMA_ACLR_{0}", channel);
            string thisTestOverallStatusMessage;
            resultItemList.Add(GetOverallResult(dataSetCollectionTag, out thisTestOverallStatusMessage, overallAclrResultNameWhichIsCheckableInTestCfgAndSpecFile));
            if (!string.IsNullOrEmpty(thisTestOverallStatusMessage))
            {
                // add error to anything built up by called functions
                errorMessage = util.errorBuilder(errorMessage, thisTestOverallStatusMessage);
            }

            // The ACLR items come first, in data set order, with the overall item last.
            return resultItemList;
        }
        #endregion
    }

}
