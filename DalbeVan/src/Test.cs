/*
 * Turns parsed CDMA test records into lists of ResultItem, with one handler for each kind of test.
 * Each row handler first checks that the setup DataSetCollection exists exactly once. It then
 * walks the setup rows: GatherCommonTestData builds the shared TestItem and may return an early
 * exception item, the BAND text is folded to 800, 1900 or BC10, and named outputs become
 * parameters named from band and channel. Most handlers finish with GetOverallResult, which turns
 * the PassFail and ErrorCode nodes into a summary item and keeps
 * MyTestCollection.FailedResultDictionary in step across retries. A lookup failure in a row
 * handler is added to ParseErrorList, and the handler then returns an empty list.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Passed as the first argument of the exception items that GatherCommonTestData builds.
        /// </summary>
        [XmlElement("Name")]
        public string Name;

        [XmlAttribute("index")]
        public int I;

        /// <summary>
        /// Labels every ParseError raised here. When GetOverallResult gets no name, it is the base
        /// of the generated name, and it is also the key checked for an earlier failure.
        /// </summary>
        [XmlElement("ExtendedName")]
        public string ExtendedName;

        /// <summary>
        /// IsNullable makes XmlSerializer write an xsi:nil element for a null value rather than
        /// leaving the element out.
        /// </summary>
        [XmlElement("NodeName", IsNullable = true)]
        public string NodeName;

        [XmlElement("Time")]
        public Time Time;

        [XmlElement("Date")]
        public Date Date;

        /// <summary>
        /// May be null, in which case GetOverallResult treats the test as passed. Its Status is
        /// compared with PASS ignoring case.
        /// </summary>
        [XmlElement("PassFail", IsNullable = true)]
        public PassFail PassFail;

        /// <summary>
        /// Optional. When present it supplies the test description in every TestItem and, on
        /// failure, the message and numeric code of the overall result.
        /// </summary>
        [XmlElement("ErrorCode", IsNullable = true)]
        public ErrorCode ErrorCode;

        /// <summary>
        /// These are the raw collections from the XML; the handlers look them up by tag through
        /// DataSetCollectionDictionary and count them with NumDataCollections.
        /// </summary>
        [XmlElement("DataSetCollection")]
        public DataSetCollection[] DataSetCollection;

        [XmlIgnore]
        private getTestResultsDelegate getTestResults;

        /// <summary>
        /// Emits one sensitivity item per pairing of a setup row with an Rx Measurements row, then
        /// one overall item. Setup rows give the band and channel, and Rx rows give RX Chain and
        /// Sensitivity. The whole Rx collection is revisited for each setup row, so 2 setup rows
        /// and 3 Rx rows give 6 items plus the overall one.
        /// </summary>
        public List<ResultItem> CdmaEstimatedSensitivityTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            ResultItem resultItem;
            string testDescrYpe;
            TestItem item;

            errorMessage = string.Empty;

            // Tag of the setup collection, from which the per-row inputs such as BAND and CHANNEL
            // are read.
            string SETUPDCT = "Unnamed DataSetCollection";

            //////////////Defining SETUP DataSetCollection
            int numSetupDataSetCollection = NumDataCollections(SETUPDCT);

            // A missing setup collection is not logged as a parse error: NoData supplies both the
            // returned list and the message.
            if (numSetupDataSetCollection == 0)
            {
                return NoData(out errorMessage);
            }

            // Two or more collections with the same tag are ambiguous, so the handler logs an
            // error instead of picking one.
            if (numSetupDataSetCollection != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CdmaEstimatedSensitivity Test test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }

            //// Defining RX Measurements DataSetCollection
            string RXDCT = DalbeVan.DataSetCollection.BuildTag("Rx Measurements", null);

            // This count is taken on RXDCT, so the Rx Measurements collection is checked for
            // existence and uniqueness before it is indexed below.
            int numRxMeasureDataSetCollection = NumDataCollections(RXDCT);
            if (numRxMeasureDataSetCollection == 0)
            {
                return NoData(out errorMessage);
            }

            if (numRxMeasureDataSetCollection != 1)
            {
                errorMessage = "Unexpected number of \"" + RXDCT + "\" DataSetCollections in GsmEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }

            // Both collections were just shown to exist exactly once, so these dictionary lookups
            // hit a single entry. numRows drives the outer loop and numCells the inner one.
            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;
            int numCells = DataSetCollectionDictionary[RXDCT].DataSet.Length;

            //Band
            string band = "";

            // Starts at -1, so with no setup rows the overall name built after the loop ends in
            // CH-1 and has an empty band.
            int channel = -1;
            string paramName = "";

            for (int r = 0; r < numRows; r++)
            {
                // Every pass of this loop reads the shared fields from row r. So item.Channel, and
                // every channel in the names built below, follows the current row.
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    // Returning a fresh empty list discards the items already collected from
                    // earlier rows.
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }

                // A non-null item means GatherCommonTestData found a recorded exception for this
                // row. It is returned together with the items from earlier rows, and no overall
                // result is added.
                if (resultItem != null)
                {
                    list.Add(resultItem);
                    return list;
                }

                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                // Folds the free-text band to a short code. The 800 check runs first, so text
                // containing both 800 and 1900 becomes 800, and text containing neither becomes
                // BC10.
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }

                // The Rx Measurements rows are read again for each setup row, so each one is
                // labelled with the current row's band and channel.
                for (int c = 0; c < numCells; c++)
                {
                    // Defining RX chains
                    string rxChain;
                    if (!tryGetInputItem(RXDCT, c, "RX Chain", out rxChain, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem> { };
                    }

                    //Sensitivity
                    Result result;
                    if (!TryGetOutputResult(RXDCT, c, "Sensitivity", out result, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem> { };
                    }

                    channel = item.Channel;
                    // For example, band 800, RX Chain 0 and channel 384 give
                    // QC_CDMA800_0_SENSITIVITY_CH384.
                    paramName = string.Format(@"QC_CDMA{0}_{1}_SENSITIVITY_CH{2}", band, rxChain, channel);
                    list.Add(new ResultItem(UniqueName, paramName, result, item, -120));
                }
            }

            // Uses the band and channel of the last setup row only, although GetOverallResult
            // reads its own inputs from row 0. For example, band 800 and channel 384 give
            // QC_CDMA800_SENSITIVITY_CH384.
            paramName = string.Format(@"QC_CDMA{0}_SENSITIVITY_CH{1}", band, channel);
            ResultItem overallResult = GetOverallResult(SETUPDCT, out testDescrYpe, paramName);
            list.Add(overallResult);

            // The overall result's message is appended, through util.errorBuilder, to whatever the
            // last lookups left in errorMessage.
            if (!(string.IsNullOrEmpty(testDescrYpe)))
            {
                errorMessage = util.errorBuilder(errorMessage, testDescrYpe);
            }

            return list;
        }

        /// <summary>
        /// Emits one item per setup row from its Maximum Output Power Measured output, named by
        /// band and channel, followed by an overall item.
        /// </summary>
        public List<ResultItem> CdmaMaxPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            errorMessage = string.Empty;
            string SETUPDCT = "Unnamed DataSetCollection";

            int n0 = NumDataCollections(SETUPDCT);
            if (n0 == 0)
            {
                return NoData(out errorMessage);
            }
            if (n0 != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CdmaMaxPower Test test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }
            ResultItem resultItem;
            string errorMsg;
            TestItem item;

            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;
            string band = "";
            int channel = -1;
            // After the loop this holds the last row's name, which is also used as the overall
            // result's name. With no rows it stays an empty string, which is not null, so
            // GetOverallResult uses it as is instead of generating a name.
            string ParamName = "";
            for (int r = 0; r < numRows; r++)
            {
                // As in the sensitivity handler, the shared data comes from the current row.
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (resultItem != null)
                {
                    list.Add(resultItem);
                    return list;
                }
                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }
                // The lower-case paramName is the output column read from the data set; the
                // upper-case ParamName is the reported parameter.
                string paramName = "Maximum Output Power Measured";
                Result result;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    // Rows of one band on the same channel produce the same parameter name more
                    // than once.
                    ParamName = string.Format(@"QC_CDMA{0}_MAX_POWER_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item));
                }
            }
            ResultItem overallResult = GetOverallResult(SETUPDCT, out errorMsg, ParamName);
            list.Add(overallResult);

            // The message from GetOverallResult is merged in only when it is non-empty; otherwise
            // the last row's lookup message is what the caller gets.
            if (!(string.IsNullOrEmpty(errorMsg)))
            {
                errorMessage = util.errorBuilder(errorMessage, errorMsg);
            }
            return list;
        }

        /// <summary>
        /// Follows the same flow as the max-power handler, reading Minimum Output Power Measured
        /// and naming items with MIN_POWER.
        /// </summary>
        public List<ResultItem> CdmaMinPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            errorMessage = string.Empty;
            string SETUPDCT = "Unnamed DataSetCollection";

            int n0 = NumDataCollections(SETUPDCT);
            if (n0 == 0)
            {
                return NoData(out errorMessage);
            }
            if (n0 != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CdmaMinPower Test test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }
            ResultItem resultItem;
            string errorMsg;
            TestItem item;

            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;
            string band = "";
            int channel = -1;
            string ParamName = "";
            for (int r = 0; r < numRows; r++)
            {
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }

                if (resultItem != null)
                {
                    list.Add(resultItem);
                    return list;
                }
                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }
                string paramName = "Minimum Output Power Measured";
                Result result;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_MIN_POWER_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item));
                }
            }
            // As in the max-power handler, the last row's item name (or an empty string when there
            // are no rows) becomes the overall name.
            ResultItem overallResult = GetOverallResult(SETUPDCT, out errorMsg, ParamName);
            list.Add(overallResult);

            if (!(string.IsNullOrEmpty(errorMsg)))
            {
                errorMessage = util.errorBuilder(errorMessage, errorMsg);
            }
            return list;
        }

        /// <summary>
        /// Emits two items per setup row, AGC value error and gain-control error, each moved to
        /// absolute levels by adding a reference power. No overall item is produced.
        /// </summary>
        public List<ResultItem> CdmaRFCalVerificationTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            errorMessage = string.Empty;
            string SETUPDCT = "Unnamed DataSetCollection";

            int n0 = NumDataCollections(SETUPDCT);
            if (n0 == 0)
            {
                return NoData(out errorMessage);
            }
            if (n0 != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CDMARFCalVerificationTest test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }
            ResultItem resultItem;
            TestItem item;

            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;
            string band = "";
            int channel = -1;
            string ParamName = "";
            for (int r = 0; r < numRows; r++)
            {
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }
                double cellPower;
                // Cell Power is read as a double through the numeric overload. It serves both as
                // part of the name and as the offset added below.
                if (!tryGetInputItem(SETUPDCT, r, "Cell Power", out cellPower, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                string paramName = "AGC_VALUE_ERROR";
                Result result;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                channel = item.Channel;
                // string.Format writes the double in the current culture's default format. For
                // example, cell power -60 on band 800, channel 384 gives
                // QC_CDMA800_CELLPOWER-60_AGC_VALUE_ERROR_CH384.
                ParamName = string.Format(@"QC_CDMA{0}_CELLPOWER{1}_AGC_VALUE_ERROR_CH{2}", band, cellPower, channel);
                // Adding the cell power turns error terms into absolute levels: with cell power
                // -60, LL -2, UL 2 and value 0.5, the item gets -62 and -58 as bounds and -59.5 as
                // its value.
                list.Add(new ResultItem(UniqueName, ParamName, result, item, cellPower + result.LL, cellPower + result.UL, result.Value + cellPower));

                paramName = "TX_GAIN_CTL_ERROR";
                // result is reused from here on to hold TX_GAIN_CTL_ERROR; the AGC item above has
                // already taken its values.
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                paramName = "TX_GAIN_CTL_POWER";
                Result TX_GAIN_CTL_POWER;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out TX_GAIN_CTL_POWER, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }

                // The measured gain-control power goes into the name, so a value of 10 gives
                // QC_CDMA800_TX_GAIN_CTL_POWER10_AGC_VALUE_ERROR_CH384.
                ParamName = string.Format(@"QC_CDMA{0}_TX_GAIN_CTL_POWER{1}_AGC_VALUE_ERROR_CH{2}", band, TX_GAIN_CTL_POWER.Value, channel);
                // The same shift as for the AGC item, using the measured power as the offset:
                // power 10, LL -1, UL 1 and value 0.2 give 9 and 11 as bounds and 10.2 as the
                // value.
                list.Add(new ResultItem(UniqueName, ParamName, result, item, TX_GAIN_CTL_POWER.Value + result.LL, TX_GAIN_CTL_POWER.Value + result.UL, result.Value + TX_GAIN_CTL_POWER.Value));

            }
            // Only per-row items are returned. Because GetOverallResult is not called,
            // FailedResultDictionary is left untouched for this test.
            return list;
        }

        /// <summary>
        /// Emits an upper and a lower adjacent channel power item per setup row, both passed -100
        /// after the test item, then an overall item named from the last row's band and channel.
        /// </summary>
        public List<ResultItem> CdmaSpuriousEmissionsTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            errorMessage = string.Empty;
            string SETUPDCT = "Unnamed DataSetCollection";

            int n0 = NumDataCollections(SETUPDCT);
            if (n0 == 0)
            {
                return NoData(out errorMessage);
            }
            if (n0 != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CdmaSpuriousEmissionsTest test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }
            ResultItem resultItem;
            string errorMsg;
            TestItem item;

            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;
            string band = "";
            int channel = -1;
            string ParamName = "";
            for (int r = 0; r < numRows; r++)
            {
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }

                if (resultItem != null)
                {
                    list.Add(resultItem);
                    return list;

                }
                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }
                string paramName = "Upper Adjacent Channel Power";
                Result result;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_SPURIOUS_EMISSIONS_UPPER_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, -100));
                }

                paramName = "Lower Adjacent channel Power";
                Result result1;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result1, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_SPURIOUS_EMISSIONS_LOWER_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result1, item, -100));
                }
            }
            // For example, band 1900 and a last channel of 600 give
            // QC_CDMA1900_SPURIOUS_EMISSIONS_CH600.
            ParamName = string.Format(@"QC_CDMA{0}_SPURIOUS_EMISSIONS_CH{1}", band, channel);
            ResultItem overallResult = GetOverallResult(SETUPDCT, out errorMsg, ParamName);
            list.Add(overallResult);

            if (!(string.IsNullOrEmpty(errorMsg)))
            {
                errorMessage = util.errorBuilder(errorMessage, errorMsg);
            }
            return list;
        }

        /// <summary>
        /// Collects Tx linearizer results in two passes, full-bias first and then APT. Both passes
        /// share the same run-info descriptor, which supplies the band. Each DscData names a
        /// collection, whose LUT names end in a \d+ pattern for the frequency number, and lists
        /// inputs and outputs with short aliases. GenericTxLinearizerV2Results turns these
        /// descriptors into items.
        /// </summary>
        private List<ResultItem> CdmaUnconnectedCalV2(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            DscData bandInfoData = new DscData("Tx Linearizer: Run Info");
            bandInfoData.Inputs.Add(new DsItemName("Band", "B"));

            // This is a verbatim string, so \d+ reaches DscData as written; the APT descriptor
            // below gets the same text through an escaped normal string.
            DscData lutData = new DscData(@"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for Frequency \d+");
            lutData.Inputs.Add(new DsItemName("PA State", "PA"));
            lutData.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
            lutData.Outputs.Add(new DsItemName("Power (Full Bias)", "PWR_FULL_BIAS", -100, 40));
            lutData.Outputs.Add(new DsItemName("RGI Delta Power", "RGI_DELTA_PWR"));

            results.AddRange(GenericTxLinearizerV2Results("CDMA", bandInfoData, lutData, out errorMessage));

            // An error from the full-bias pass drops its results, logs a ParseError and skips the
            // APT pass.
            if (!(string.IsNullOrEmpty(errorMessage)))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // A new DscData replaces the full-bias one, while bandInfoData is reused unchanged.
            lutData = new DscData("MEASUREMENTS: APT Tx Linearizer Sweep for Frequency \\d+");
            lutData.Inputs.Add(new DsItemName("PA State", "PA"));
            lutData.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
            lutData.Outputs.Add(new DsItemName("AptPower", "APT_PWR", -100, 40));
            lutData.Outputs.Add(new DsItemName("APT RGI Delta Power", "RGI_DELTA_PWR"));

            // Any error message from the APT pass is passed back to the caller in errorMessage. It
            // is not added to ParseErrorList, and the results gathered so far are kept.
            results.AddRange(GenericTxLinearizerV2Results("CDMA", bandInfoData, lutData, out errorMessage));

            return results;
        }

        /// <summary>
        /// Emits six items per setup row (rho, frequency error, carrier feed, phase error,
        /// magnitude error and EVM), then an overall item named from the last row. If any one of
        /// these outputs is missing, the handler ends with an empty list.
        /// </summary>
        public List<ResultItem> CdmaWaveFormQualityTestHandler(out string errorMessage)
        {
            List<ResultItem> list = new List<ResultItem>();
            errorMessage = string.Empty;
            string SETUPDCT = "Unnamed DataSetCollection";

            int n0 = NumDataCollections(SETUPDCT);
            if (n0 == 0)
            {
                return NoData(out errorMessage);
            }
            if (n0 != 1)
            {
                errorMessage = "Unexpected number of \"" + SETUPDCT + "\" DataSetCollections in CdmaWaveFormQuality Test test";
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem> { };
            }
            ResultItem resultItem;
            string errorMsg;
            TestItem item;

            int numRows = DataSetCollectionDictionary[SETUPDCT].DataSet.Length;

            string band = "";
            int channel = -1;
            string ParamName = "";
            for (int r = 0; r < numRows; r++)
            {
                if (!GatherCommonTestData(SETUPDCT, r, out item, out resultItem, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }

                if (resultItem != null)
                {
                    list.Add(resultItem);
                    return list;
                }
                if (!tryGetInputItem(SETUPDCT, r, "BAND", out band, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                if (band.Contains("800"))
                {
                    band = "800";
                }
                else if (band.Contains("1900"))
                {
                    band = "1900";
                }
                else
                {
                    band = "BC10";
                }

                string paramName = "Rho Average";
                Result result;
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    // channel is set again from the same item before each output; it only changes
                    // from one row to the next.
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_RHO_CH{1}", band, channel);
                    // Rho is given null and 1 as extra arguments; the other outputs pass no extra
                    // argument, -999 or 0.
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, null, 1));
                }

                paramName = "Frequency Error Average";
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_FREQ_ERROR_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item));
                }

                paramName = "Carrier Feed Average";
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_CARR_FEED_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, -999));
                }

                paramName = "Phase Error Average";
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_PHASE_ERROR_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, 0));
                }

                paramName = "Magnitude Error Average";
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_MAGNITUDE_ERROR_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, 0));
                }

                paramName = "EVM Average";
                if (!TryGetOutputResult(SETUPDCT, r, paramName, out result, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem> { };
                }
                else
                {
                    channel = item.Channel;
                    ParamName = string.Format(@"QC_CDMA{0}_EVM_CH{1}", band, channel);
                    list.Add(new ResultItem(UniqueName, ParamName, result, item, 0));
                }
            }
            // For example, band 1900 and a last channel of 600 give
            // QC_CDMA1900_WAVEFORM_QUALITY_CH600.
            ParamName = string.Format(@"QC_CDMA{0}_WAVEFORM_QUALITY_CH{1}", band, channel);
            ResultItem overallResult = GetOverallResult(SETUPDCT, out errorMsg, ParamName);
            list.Add(overallResult);

            if (!(string.IsNullOrEmpty(errorMsg)))
            {
                errorMessage = util.errorBuilder(errorMessage, errorMsg);
            }
            return list;
        }

        /// <summary>
        /// Builds the TestItem shared by every item of one row, from collection-wide data in
        /// MyTestCollection and per-row inputs. A recorded exception for the row is reported as a
        /// ready FAIL item in exceptionResult. Every path returns true, so callers see problems
        /// through exceptionResult.
        /// </summary>
        private bool GatherCommonTestData(string dscName, int dsIndex, out TestItem testItem, out ResultItem exceptionResult, out string errorMessage)
        {
            exceptionResult = null;
            errorMessage = string.Empty;

            // ErrorCode is optional, so the description falls back to an empty string.
            string testDescr = (ErrorCode != null) ? ErrorCode.Name : "";
            string trackId = MyTestCollection.TrackId;
            string softwareBuildId = MyTestCollection.SWBuildID;
            string startTime = MyTestCollection.StartTime;
            string stopTime = MyTestCollection.StopTime;

            int channel;
            // The return values of these lookups are ignored. Each call overwrites errorMessage,
            // so only the last lookup's message remains, and TryGetExceptions then replaces it.
            tryGetInputItem(dscName, dsIndex, "CHANNEL", out channel, out errorMessage);

            double frequency;
            tryGetInputItem(dscName, dsIndex, "FREQUENCY", out frequency, out errorMessage);

            double cellpower;
            tryGetInputItem(dscName, dsIndex, "VOLTAGE", out cellpower, out errorMessage);

            int AFC;
            tryGetInputItem(dscName, dsIndex, "UL Center Channel ARFCN", out AFC, out errorMessage);

            int startRB;
            tryGetInputItem(dscName, dsIndex, "UL StartRB", out startRB, out errorMessage);

            int numRB;
            tryGetInputItem(dscName, dsIndex, "UL NumRB", out numRB, out errorMessage);

            // DateTime and Duration are members of this object rather than parameters, so every
            // row's TestItem carries the same time data; only the inputs read above change from
            // row to row.
            testItem = new TestItem(trackId, DateTime, Duration, channel, frequency, cellpower, startTime, stopTime, testDescr, softwareBuildId, AFC, startRB, numRB);

            Exception[] exceptions;
            // Only the first exception's Description becomes the message. The -999.0 sits in the
            // argument position where GetOverallResult passes its error code value.
            if (TryGetExceptions(dscName, dsIndex, out exceptions, out errorMessage))
            {
                if (exceptions.Length > 0)
                {
                    exceptionResult = new ResultItem(Name, ExtendedName, 0.0, 0.0, -999.0, "FAIL", exceptions[0].Description, testItem);
                }
            }
            else
            {
                string status = "";
                if ((PassFail != null) && (PassFail.Status.Equals("PASS", StringComparison.OrdinalIgnoreCase)))
                {
                    status = PassFail.Status;
                }


                string message = "Unknown error";
                if (ErrorCode != null)
                {
                    message = ErrorCode.ToString();
                }

                if (status == "FAIL")
                {
                    errorMessage = string.Empty;
                    exceptionResult = new ResultItem(Name, ExtendedName, 0.0, 0.0, -1.0, "FAIL", message, testItem);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the test-level summary item from the PassFail and ErrorCode nodes, using row 0 of
        /// the setup collection. It records or clears failures in FailedResultDictionary so that a
        /// later passing retry can update the earlier failed item. An exception found on row 0 is
        /// returned as is and skips the dictionary handling.
        /// </summary>
        private ResultItem GetOverallResult(string setupDcName, out string errorMessage, string paramName = null)
        {
            errorMessage = string.Empty;

            double errorCodeValue;
            string message, status;
            TestItem testItem;

            ResultItem exception;
            string callErrorMessage;
            // Any lookup message from row 0 lands in callErrorMessage and is not passed back to
            // the caller.
            GatherCommonTestData(setupDcName, 0, out testItem, out exception, out callErrorMessage);

            if (exception != null)
            {
                return exception;
            }

            int band;
            // BAND is read here as an int, not as the string the handlers read. The value only
            // matters when paramName is null.
            tryGetInputItem(setupDcName, 0, "BAND", out band, out callErrorMessage);

            // Status is chosen in this order. A missing PassFail counts as PASS with code 0. A
            // PASS status in any casing gives code 0 and no message. Otherwise ErrorCode supplies
            // the message and code, and without it the code is -1 and a note is added to
            // errorMessage.
            if (PassFail == null)
            {
                message = "Qualcomm XML did not provide a Pass/Fail element. Treating as PASS";
                status = "PASS";
                errorCodeValue = 0;
            }
            else if (PassFail.Status.Equals("PASS", StringComparison.OrdinalIgnoreCase))
            {
                message = string.Empty;
                status = PassFail.Status;
                errorCodeValue = 0;
            }
            else if (ErrorCode != null)
            {
                message = ErrorCode.Name;
                status = PassFail.Status;
                errorCodeValue = ErrorCode.Value;
            }
            else
            {
                errorMessage = util.errorBuilder(errorMessage, string.Format("PassFail node indicated fail but ErrorNode not present in {0}", UniqueName));
                message = "Unspecified failure occurred";
                status = PassFail.Status;
                errorCodeValue = -1;
            }

            ResultItem overallResult;

            // A null name is replaced by one derived from TestCollection.Technology and
            // ExtendedName, with the technology prefix stripped and then added back in a fixed
            // form.
            if (paramName == null)
            {
                string technology = TestCollection.Technology;
                string tmpName = "";

                if (technology == "NR5GSUB6")
                {
                    // Substring(0, 4) throws ArgumentOutOfRangeException when ExtendedName is
                    // shorter than four characters, and each branch below has the same limit for
                    // its own prefix length. Here NR5G_TxPower loses five characters and becomes
                    // NR5G_TxPower again.
                    tmpName = ExtendedName.Substring(0, 4) == "NR5G" ? tmpName = ExtendedName.Substring(5) : ExtendedName;
                    paramName = "NR5G_" + tmpName;
                }
                else if (technology == "LTE")
                {
                    // A band or channel of 0 is left out. Band 3, channel 1300 and ExtendedName
                    // LTE_TxPower give QC_LTE_B3_TxPower_1300, while band 0 and channel 0 give
                    // QC_LTE_TxPower.
                    string bandString = band == 0 ? "" : string.Format("_B{0}", band);
                    string channelString = testItem.Channel == 0 ? "" : string.Format("_{0}", testItem.Channel);

                    tmpName = ExtendedName.Substring(0, 4) == "LTE_" ? tmpName = ExtendedName.Substring(4) : ExtendedName;
                    paramName = "QC_LTE" + bandString + "_" + tmpName + channelString;
                }
                else if (technology == "WCDMA")
                {
                    string bandString = band == 0 ? "" : string.Format("_B{0}", band);
                    string channelString = testItem.Channel == 0 ? "" : string.Format("_{0}", testItem.Channel);

                    tmpName = ExtendedName.Substring(0, 6) == "WCDMA_" ? tmpName = ExtendedName.Substring(6) : ExtendedName;
                    paramName = "QC_WCDMA" + bandString + "_" + tmpName + channelString;
                }
                else if (technology == "TDSCDMA")
                {
                    string bandString = band == 0 ? "" : string.Format("_B{0}", band);
                    string channelString = testItem.Channel == 0 ? "" : string.Format("_{0}", testItem.Channel);

                    // The TDS and GSM prefixes are matched with a trailing space; the other
                    // technologies use an underscore.
                    tmpName = ExtendedName.Substring(0, 4) == "TDS " ? tmpName = ExtendedName.Substring(4) : ExtendedName;
                    paramName = "QC_TDS" + bandString + "_" + tmpName + channelString;
                }
                else if (technology == "GSM")
                {
                    string bandString = band == 0 ? "" : string.Format("_B{0}", band);
                    string channelString = testItem.Channel == 0 ? "" : string.Format("_{0}", testItem.Channel);

                    tmpName = ExtendedName.Substring(0, 4) == "GSM " ? tmpName = ExtendedName.Substring(4) : ExtendedName;
                    paramName = "QC_GSM" + bandString + "_" + tmpName + channelString;
                }
                else if (technology == "CDMA")
                {
                    string bandString = band == 0 ? "" : string.Format("_B{0}", band);
                    string channelString = testItem.Channel == 0 ? "" : string.Format("_{0}", testItem.Channel);

                    tmpName = ExtendedName.Substring(0, 5) == "CDMA_" ? tmpName = ExtendedName.Substring(5) : ExtendedName;
                    paramName = "QC_CDMA" + bandString + "_" + tmpName + channelString;
                }
                else
                {
                    // An unrecognised technology uses ExtendedName unchanged, with no band or
                    // channel parts.
                    paramName = ExtendedName;
                }
            }

            overallResult = new ResultItem(UniqueName, paramName, 0.0, 0.0, errorCodeValue, status, message, testItem, true);
            // A pass clears an earlier failure stored under the same name. The stored item's
            // Status becomes PASS, its Result becomes 0 and its message is prefixed with Retry
            // succeeded, and then the entry is removed so it is not updated twice.
            if (overallResult.Status == "PASS")
            {
                // if this test previously failed, it passed on retry
                if (MyTestCollection.FailedResultDictionary.ContainsKey(paramName))
                {
                    var result = MyTestCollection.FailedResultDictionary[paramName];
                    result.Status = "PASS";
                    result.Result = 0.0;
                    if (string.IsNullOrEmpty(result.Message))
                    {
                        result.Message = "Retry succeeded";
                    }
                    else
                    {
                        result.Message = "Retry succeeded: " + result.Message;
                    }

                    MyTestCollection.FailedResultDictionary.Remove(paramName);
                }
            }
            else
            {
                // When QsprExceptionMessage is set, it replaces the message chosen above.
                if (!string.IsNullOrEmpty(QsprExceptionMessage))
                {
                    overallResult.Message = QsprExceptionMessage;
                }

                // If an entry keyed by ExtendedName already exists, the message is prefixed with
                // Retry and nothing is stored. Otherwise this failure is stored under paramName so
                // that a later pass with the same name can find it.
                if (MyTestCollection.FailedResultDictionary.ContainsKey(ExtendedName))
                {
                    if (string.IsNullOrEmpty(overallResult.Message))
                    {
                        overallResult.Message = "Retry";
                    }
                    else
                    {
                        overallResult.Message = "Retry: " + overallResult.Message;
                    }
                }
                else
                {
                    MyTestCollection.FailedResultDictionary[paramName] = overallResult;
                }
            }
            return overallResult;
        }
    }
}
