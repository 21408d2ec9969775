using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan
{
    public partial class Test
    {
        #region Utility Methods
        /// <summary>
        /// When the Qualcomm TestCollection.Test has no data,the resulting ResultItems don't have
        /// Testers info (i.e. device, etc.), so we make a TestItem, using default values where the
        /// usual info would have been, and stuff it into the ResultItem when there's no data. This
        /// makes CvsWriter.CheckInputs() pass so we don't have to change anything there.
        /// </summary>
        /// <param name="errorMessage">Message to log in the TYPE column of the debug CSV</param>
        /// <returns></returns>
        private List<ResultItem> NoData(out string errorMessage)
        {
            // errorMessage stays empty on the normal no-data path; it is only set when the
            // collection claims PASS, and then no ResultItem is produced at all.
            errorMessage = "";
            // Callers receive either an empty list (the PASS case) or exactly one FAIL placeholder
            // item, never more.
            List<ResultItem> results = new List<ResultItem>();

            //some quanta for TestItem...
            string device = MyTestCollection.UUT.ID.ToString();
            // UUT and its ID/SWBuildID are dereferenced without null checks, so a collection
            // lacking a UUT element throws here rather than producing a placeholder.
            string build = MyTestCollection.UUT.SWBuildID.ToString();
            // Empty strings stand in for any missing Date, Start or Stop, so a missing date still
            // yields times like " 10:02:03" with a leading space.
            string dateString = "";
            string beginTime = "";
            string endTime = "";

            // If TestCollection.Result is "PASS", record an error
            if (MyTestCollection.PassFail != null && MyTestCollection.PassFail.Status == "PASS")
            {
                // A PASS verdict with no data is treated as contradictory, so it is reported
                // through errorMessage instead of being masked by a placeholder FAIL row.
                errorMessage = "TestCollection result is PASS but test contains no data for " + ExtendedName + "!";
                // Returning the empty list here means no CSV row exists for this test; only the
                // error message records it.
                return results;
            }

            // Format a date if one exists
            if (MyTestCollection.Date != null)
            {
                dateString = MyTestCollection.Date.ToString();
            }

            // Format times if they exist
            if (MyTestCollection.Time != null)
            {
                // BeginTime (optional)
                if (MyTestCollection.Time.Start != null)
                {
                    // The start time is prefixed with the date string so the begin time reads as a
                    // single date-time value; it is empty when Start is absent.
                    beginTime = dateString + " " + MyTestCollection.Time.Start.ToString();
                }

                // EndTime (optional)
                if (MyTestCollection.Time.Stop != null)
                {
                    // Same composition as the begin time, using Stop; both share dateString, so a
                    // test crossing midnight would show the start date on both.
                    endTime = dateString + " " + MyTestCollection.Time.Stop.ToString();
                }
            }

            // Create our own target TestItem and fill in obviously bogus data and some given data
            TestItem testItem = new TestItem(
                device,        // Tester, UUT.ID       - From given TestCollection
                DateTime,      // DateTime,            - From this Test
                "0.0",         // Version              - phony but probably close
                0,             // UUT_Port             - Phony, we have no data
                0.0,           // Frequency            - Phony, we have no data
                0.0,           // Channel              - Phony, we have no data
                beginTime,     // BeginTime, UUT.Time  - From given TestCollection, guessed at
                endTime,       // EndTime, UUT.Time    - From given TestCollection, guessed at
                "UNKNOWN_ERROR", // IQ_Block
                build,         // ImageVer, UUT SWBuildID - From given TestCollection
                0,             // IQ_Ch              - Phony, we have no data
                0,             // MIMEZO_Row          - Phony, we have no data
                0              // MIMEZO_Col          - Phony, we have no data
            );

            // Create a ResultItem with the TestItem. This ResultItem will end up in the debug CSV
            results.Add(new ResultItem(Name, ExtendedName, 0.0, 0.0, -9999, "FAIL", "No data for test in xml file", testItem, false));
            // The placeholder carries result 0.0, a limit of -9999 and status FAIL so it is always
            // counted as a failure downstream.
            return results;
        }

        /// <summary>
        /// Find the DSC name that matches the given pattern
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="dscIndex">Which match to return, default is 0 => the first match</param>
        /// <param name="errorMessage">Error message or empty string</param>
        /// <returns>DSC name or null, errorMessage will be set if DSC not found</returns>
        private string FindDataSetCollectionName(Regex pattern, out string errorMessage, int dscIndex = 0)
        {
            // Successful lookups return with errorMessage empty; it is only set when fewer than
            // dscIndex + 1 keys match.
            errorMessage = "";
            int count = 0;

            // The answer depends on the key enumeration order of DataSetCollectionDictionary; for
            // a Dictionary that order is not guaranteed, so dscIndex > 0 is only meaningful if the
            // dictionary preserves insertion order.
            foreach (string dscName in DataSetCollectionDictionary.Keys)
            {
                if (pattern.IsMatch(dscName))
                {
                    // dscIndex counts matches only, not all keys: with keys A, B1, C, B2 and
                    // pattern "B", index 1 returns "B2".
                    if (count == dscIndex)
                    {
                        return dscName;
                    }

                    // The counter is incremented only after the comparison, so dscIndex 0 selects
                    // the first match.
                    count++;
                }
            }

            // Reached when there are no matches or dscIndex is past the last one, including a
            // negative dscIndex, which can never equal count.
            errorMessage = "Could not find DataSetCollection name that matches '" + pattern.ToString() + "'";
            return null;
        }
        #endregion Utility Methods

        #region Xml Data Accessor Methods

        /// <summary>
        /// Some meaning can be extracted from ExtendedName, to make things easier, we'll make
        /// a regular expression that matches "_RxN" at the end, where N is a single digit; we take N from
        /// the first matching group => groups[1] given successful match.
        /// </summary>
        /// <returns>Rx string or empty string if not found</returns>
        private string GetRxNumberFromTestName()
        {
            // Only a single trailing digit is captured: "Foo_Rx1" gives "1", while "Foo_Rx12" or
            // "Foo_Rx1_X" gives no match.
            Regex pattern = new Regex(@"_Rx(\d)$");
            // If both ExtendedName and Name are null, Regex.Match throws ArgumentNullException.
            Match match = pattern.Match(ExtendedName ?? Name); // Default to Name if needed

            // Groups[1] is the digit alone, without the "_Rx" prefix.
            return match.Success ? match.Groups[1].ToString() : "";
        }
        #endregion Xml Data Accessor Methods

        #region FBRx
        /// <summary>
        /// Pairs each FBRx params collection with the measurements collection of the same index,
        /// and produces one result per output per measurement DataSet.
        /// </summary>
        private List<ResultItem> GenericFBRxResults(string technology, DscData fbrxParams, DscData fbrxMeasurements, out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            // The collection counts come from the Name fields, so both DscData objects need their
            // Name set before the call.
            int paramsDSCs = NumDataCollections(fbrxParams.Name);
            int measurementsDSCs = NumDataCollections(fbrxMeasurements.Name);

            // We need the number of Params DataSetCollections to equal the number of Measurements DataSetCollections
            if (paramsDSCs != measurementsDSCs)
            {
                errorMessage = "Number of '" + fbrxParams.Name + "' " +
                    "DataSetCollections != number of '" + fbrxMeasurements.Name + "' DataSetCollections";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                // Any structural or parse error discards every result gathered so far, so a test
                // reports either all of its results or none.
                return new List<ResultItem>();
            }

            // When paramsDSCs is 0 the loop never runs and an empty list is returned without any
            // parse error.
            for (int dsc = 0; dsc < paramsDSCs; dsc++)
            {
                // FBRxParams are the same within a given FBRxMeasurements DSC so we'll
                // arbitrarily only look at j=0
                if (paramsDSCs > 1)
                {
                    // The index is switched only when there are several collections; with a single
                    // one, any index already set on the DscData is left as it was.
                    fbrxParams.SetDscIndex(dsc);
                }

                // Only DataSet 0 of the params collection is read, because its values are the same
                // across the paired measurements collection.
                GetInputs(fbrxParams, 0, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // Set the correct index for the FBRxMeasurements DSC list
                if (paramsDSCs > 1)
                {
                    fbrxMeasurements.SetDscIndex(dsc);
                }

                // The length is looked up by name in the dictionary, not through the DSC index set
                // above, so every dsc iteration sees the length of the same keyed collection.
                for (int i = 0; i < this.DataSetCollectionDictionary[fbrxMeasurements.Name].DataSet.Length; ++i)
                {
                    GetInputs(fbrxMeasurements, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // Params inputs come first so they lead in the generated parameter name; the
                    // list is rebuilt on every DataSet so each name uses that DataSet's input
                    // values.
                    List<DsItemName> inputs = new List<DsItemName>();
                    inputs.AddRange(fbrxParams.Inputs);
                    inputs.AddRange(fbrxMeasurements.Inputs);

                    GetOutputs(fbrxMeasurements, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    foreach (DsItemName output in fbrxMeasurements.Outputs)
                    {
                        string paramName = ParamName.MakeName(
                            "QSC_" + technology,
                            "FBRX",
                             inputs, // CH is already encoded in the XML as "Freq (MHz)" under two different inputs.
                             output
                         );

                        // Report also runs retry tracking, so a repeated parameter name in this
                        // test can turn an earlier failure into a pass.
                        Report(results, UniqueName, paramName, output.XmlResult, null, output.LowerLimitOverride,
                               output.UpperLimitOverride);
                    }
                }
            } // dsc loop

            return results;
        }
        #endregion FBRx

        #region RxLna
        /// <summary>
        /// Same pairing scheme as GenericFBRxResults, using the RXGAIN group; limit overrides are
        /// not passed, so only the limits carried by the XML results apply.
        /// </summary>
        private List<ResultItem> GenericRxLnaResults(string technology, DscData rxGainCalParams, DscData rxGainCalResults,
                                          out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            int paramsDSCs = NumDataCollections(rxGainCalParams.Name);
            int resultsDSCs = NumDataCollections(rxGainCalResults.Name);

            // We need the number of Params DataSetCollections to equal the number of Results DataSetCollections
            if (paramsDSCs != resultsDSCs)
            {
                errorMessage = "Number of '" + rxGainCalParams.Name + "' " +
                    "DataSetCollections != number of '" + rxGainCalResults.Name + "' DataSetCollections";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            for (int dsc = 0; dsc < paramsDSCs; dsc++)
            {
                // Params are the same within a given Results DSC so we'll
                // arbitrarily only look at j=0
                if (paramsDSCs > 1)
                {
                    rxGainCalParams.SetDscIndex(dsc);
                }

                // DataSet 0 again stands in for the whole params collection.
                GetInputs(rxGainCalParams, 0, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // Set the correct index for the Results DSC list
                if (paramsDSCs > 1)
                {
                    rxGainCalResults.SetDscIndex(dsc);
                }

                // As in the FBRx handler, the DataSet length comes from the dictionary entry for
                // the name, not from the selected DSC index.
                for (int i = 0; i < this.DataSetCollectionDictionary[rxGainCalResults.Name].DataSet.Length; ++i)
                {
                    // Prime the inputs with those for in the Params block before we move into the results DSC...
                    // ...so both Params and Results inputs are included in the list
                    List<DsItemName> inputs = new List<DsItemName>(rxGainCalParams.Inputs);

                    GetInputs(rxGainCalResults, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // Now we tack on the Results inputs
                    inputs.AddRange(rxGainCalResults.Inputs);

                    GetOutputs(rxGainCalResults, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    foreach (DsItemName output in rxGainCalResults.Outputs)
                    {
                        string paramName = ParamName.MakeName(
                            "QSC_" + technology,
                            "RXGAIN",
                            inputs, // CH is already encoded in the XML as "Freq (MHz)" under two different inputs.
                            output
                        );

                        // Unlike the other handlers, LowerLimitOverride and UpperLimitOverride are
                        // not forwarded here.
                        Report(results, UniqueName, paramName, output.XmlResult);
                    }
                }
            } // dsc loop

            return results;
        }
        #endregion RxLna

        #region RFVFS
        /// <summary>
        /// Regex Handler for "LTE_A_RFVFS" or "LTE_RFVFS" or "CDMA2000RFVFS" or "WCDMARFVFS" or "GSM_RFVFS"
        /// </summary>
        /// <param name="dsc">Result dataset collection</param>
        /// <param name="errorMessage">Error message or empty string</param>
        /// <returns>resultItems</returns>
        private List<ResultItem> GenericRfvfsHandler(string technology, DscData dsc, out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            // A negative count signals failure with errorMessage set; zero DataSets yields an
            // empty list with no error.
            int dsCount = GetDataSetCount(dsc.Name, out errorMessage);
            if (dsCount < 0)
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            for (int i = 0; i < dsCount; ++i)
            {
                GetInputs(dsc, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // An output failure here returns empty without adding a ParseError, so it shows
                // only through errorMessage, unlike an input failure.
                GetOutputs(dsc, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return new List<ResultItem>();
                }

                foreach (DsItemName output in dsc.Outputs)
                {
                    string paramName;

                    // GSM names come from a separate builder and get no technology or "RFVFS"
                    // prefix; every other technology goes through the common MakeName.
                    if (technology == "GSM") // GSM is different from the rest of the world :-/
                    {
                        paramName = ParamName.MakeGsmName(dsc.Inputs, output);
                    }
                    else
                    {
                        paramName = ParamName.MakeName(technology, "RFVFS", dsc.Inputs, output);
                    }

                    Report(results, UniqueName, paramName, output.XmlResult, null, output.LowerLimitOverride,
                           output.UpperLimitOverride);
                }
            }
            return results;
        }
        #endregion RFVFS

        #region TxLin
        /// <summary>
        /// Regex Handler for 10 Tx_Linearizer tests; 5 for v1 and 5 for v2 The difference is key names
        /// </summary>
        /// <param name="dsc">Result dataset collection</param>
        /// <param name="errorMessage">Error message or empty string</param>
        /// <returns>resultItems</returns>
        private List<ResultItem> GenericTxLinearizerV2Results(string technology, DscData runInfoData, DscData sweepData,
                                                              out string errorMessage, int dscIndex = 0)
        {
            // sweepData.Name is treated as a regex on entry and replaced with the concrete
            // matching name, so the caller's DscData is changed by this call.
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = "";

            // Get the runInfoData inputs
            GetInputs(runInfoData, 0, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Find the correct APT/NONAPT DSC name in the given XML Test node
            Regex pattern = new Regex(sweepData.Name);
            // This call overwrites errorMessage; any error from the runInfoData GetInputs call
            // above has already been logged.
            sweepData.Name = FindDataSetCollectionName(pattern, out errorMessage, dscIndex);

            if (sweepData.Name == null)
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Yes, there are two... "APT Tx Linearizer" and "Tx Linearizer"
            string aptFlag = sweepData.Name.Contains("APT Tx Linearizer") ? "APT" : "FULL_BIAS";

            // Tune many possible applications of loop to the single DataSetCollection we have
            int count = this.DataSetCollectionDictionary[sweepData.Name].DataSet.Length;
            // The count was taken after sweepData.Name was resolved, so it is the length of the
            // matched collection.
            for (int i = 0; i < count; ++i)
            {
                GetInputs(sweepData, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                GetOutputs(sweepData, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                List<DsItemName> inputs = new List<DsItemName>();
                inputs.AddRange(runInfoData.Inputs);
                inputs.AddRange(sweepData.Inputs);

                foreach (DsItemName output in sweepData.Outputs)
                {
                    // aptFlag is passed so that APT and full-bias sweeps with equal inputs still
                    // get distinct parameter names.
                    string paramName = ParamName.MakeName(
                        "QSC_" + technology,
                        "TX_LINEARIZER",
                        inputs,
                        output,
                        aptFlag
                    );

                    Report(results, UniqueName, paramName, output.XmlResult, null, output.LowerLimitOverride,
                           output.UpperLimitOverride);
                }
            }
            return results;
        }
        #endregion TxLin

        #region Misc Accessors
        /// <summary>
        /// Throws QcXmlDataException on the first missing input; items before that have already
        /// been updated in place.
        /// </summary>
        public void GetInputs(string dscName, int dsIndex, List<DsItemName> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                string value;
                string err;
                // The out parameter is declared per item, so each failure reports only its own
                // message.
                if (!this.tryGetInputItem<string>(dscName, dsIndex, items[i].XmlName, out value, out err))
                {
                    throw new QcXmlDataException(dscName, dsIndex, err);
                }

                items[i].Value = value;
            }
        }

        // For some tests, error messages are generated for harmless omissions that we don't want to track.
        public void GetInputs(DscData inputParams, int dsIndex, out string errorMessage)
        {
            // Stops at the first missing input and leaves errorMessage set; earlier inputs keep
            // their new values and later ones keep whatever they held before.
            errorMessage = "";

            for (int i = 0; i < inputParams.Inputs.Count; i++)
            {
                string value;
                if (!this.tryGetInputItem<string>(inputParams.Name, dsIndex, inputParams.Inputs[i].XmlName,
                                                  out value, out errorMessage))
                {
                    return;
                }

                inputParams.Inputs[i].Value = value;
            }
        }

        /// <summary>
        /// A missing output ends the loop silently: nothing is reported, and later items keep their
        /// previous XmlResult.
        /// </summary>
        public void GetOutputs(string dscName, int dsIndex, List<DsItemName> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                DsItemName item = items[i];
                Result result;
                string errorMsg;
                if (!TryGetOutputResult(dscName, dsIndex, item.XmlName, out result, out errorMsg))
                {
                    return;
                }

                item.XmlResult = result;
            }
        }

        // For some tests, error messages are generated for harmless omissions that we don't want to track.
        public void GetOutputs(DscData dscParams, int dsIndex, out string errorMessage)
        {
            // Returns at the first missing output with errorMessage set, leaving later outputs
            // unchanged, which can carry stale values from a prior DataSet.
            errorMessage = "";

            for (int i = 0; i < dscParams.Outputs.Count; i++)
            {
                Result result;
                if (!TryGetOutputResult(dscParams.Name, dsIndex, dscParams.Outputs[i].XmlName, out result,
                                                  out errorMessage))
                {
                    return;
                }

                dscParams.Outputs[i].XmlResult = result;
            }
        }

        #endregion Misc Accessors

        #region Connected MODE state tests version 2
        /// <summary>
        /// Regex Handler for:
        ///     "LTE_A_ConnectedVersion2" or
        ///     "LTE_ConnectedVersion2"   or
        ///     "WCDMAConnectedVersion2"  or
        ///     "CDMA2000ConnectedVersion2"
        /// </summary>
        /// <returns>resultItems</returns>
        private List<ResultItem> GenericConnectedV2Results(out string errorMessage, List<string> customFBRxParams = null)
        {
            // Make the mandatory FBRx params a combination of passed in customFBRxParams and the generic "FBRx_*"
            // if the customFBRxParams is empty or min is nonexistent, these will default to: "FBRx_*"
            customFBRxParams = customFBRxParams == null ? new List<string>() : customFBRxParams;

            // No results are produced yet; customFBRxParams is normalized but not otherwise used.
            errorMessage = "";
            return new List<ResultItem>( );
        }
        #endregion Connected MODE state tests version 2

        /// <summary>
        /// Return the retried failure that was repaired by current test
        /// </summary>
        [XmlIgnore]
        public ResultItem retriedFailure { get; private set; } = null;

        /// <summary>
        /// Tracks failures across tests of the same collection by parameter name, so a later pass
        /// of the same name marks the earlier failure as recovered.
        /// </summary>
        private void RetryWithinTest(ResultItem resultItem)
        {
            var paramName = resultItem.ParameterName;

            // Only parameters that have already failed once in this collection are affected; a
            // first-time failure is not recorded here.
            if (this.MyTestCollection.FailedResultDictionary.ContainsKey(paramName))
            {
                if (resultItem.Status == "PASS")
                {
                    // The stored failure object is changed in place, so every list that holds it
                    // now shows PASS with result 0.0.
                    retriedFailure = this.MyTestCollection.FailedResultDictionary[paramName];

                    retriedFailure.Status  = "PASS";
                    retriedFailure.Result  = 0.0;
                    retriedFailure.Message = "Retry succeeded (internal)";

                    // remove previous fail as the retry was successful
                    this.FailedResults.Remove(paramName);
                }
                else // retried failure for the first time
                {
                    // The "Retry (internal)" marker is prefixed without replacing any message from
                    // the measurement.
                    if (string.IsNullOrEmpty(resultItem.Message))
                    {
                        resultItem.Message = "Retry (internal)";
                    }
                    else
                    {
                        resultItem.Message = "Retry (internal): " + resultItem.Message;
                    }

                    // The newest failure replaces the stored one, so a later pass repairs the most
                    // recent attempt.
                    this.MyTestCollection.FailedResultDictionary[paramName] = resultItem;
                    this.FailedResults[paramName] = resultItem;
                }
            }
        }

        /// <summary>
        /// The testName argument is not used; UniqueName is always what is stored in the
        /// ResultItem.
        /// </summary>
        private void Report(List<ResultItem> results, string testName, string paramName, Result xmlResult,
                            TestItem testItem = null, double? ll = null, double? ul = null,
                            double? value = null, string status=null, string message = null,
                            bool defaultHandler = false)
        {
            // Report for normal cases
            ResultItem resultItem = new ResultItem(UniqueName, paramName, xmlResult, testItem, ll, ul, value, status, message, defaultHandler);
            results.Add(resultItem);

            // Retry tracking runs after the item is added, so a passing retry stays in results as
            // well as flipping the earlier failure.
            RetryWithinTest(resultItem);
        }

        #region GSM Burst Timing
        public List<ResultItem> GsmBurstTimingTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = String.Empty;
            string tag = DalbeVan.DataSetCollection.BuildTag("Conditions");

            // For some reason, RF Analyzer didn't give a name to this TDSC
            if (NumDataCollections(tag) == 0)
            {
                // When no tagged Conditions collection exists, the unnamed one is used instead;
                // the second count call's result is discarded.
                tag = "Unnamed DataSetCollection";
                NumDataCollections(tag);
            }

            // Fill a bunch of output items
            TestItem testItem;
            ResultItem noDataResult;
            // found false means a hard error; found true with noDataResult set means the test
            // legitimately had no data and that single placeholder is returned.
            bool found = GatherCommonTestData(tag, 0, out testItem, out noDataResult, out errorMessage);
            if (!found)
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            else if (noDataResult != null)
            {
                results.Add(noDataResult);
                return results;
            }

            string reason = String.Empty;

            // Inputs for this test include: Tx Level (PS Level), Time Delay (drop CC time(us))
            int txLevel;
            // This failure returns empty without adding a ParseError, so only errorMessage records
            // it.
            if (!tryGetInputItem<int>(tag, 0, "Tx Level", out txLevel, out errorMessage))
            {
                return new List<ResultItem>();      // Something went horribly wrong
            }

            string paramName;
            Result avgTxPwr;
            if (!TryGetOutputResult(tag, 0, "avgTxPwr", out avgTxPwr, out reason))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, reason));
                return new List<ResultItem>();
            }

            //Report test_name = QC_(WCDMA_)TX_POWER_PS(Power Step)_CH(Channel)
            int channel = testItem.Channel;
            // "EDGE" in the extended name switches the prefix from QC_GSM to QC_EDGE for all three
            // parameter names; e.g. txLevel 5 on channel 62 gives QC_EDGE_TX_POWER_PS5_CH62.
            if (ExtendedName.Contains("EDGE"))
            {
                paramName = String.Format("QC_EDGE_TX_POWER_PS{0}_CH{1}", txLevel, channel);
            }
            else
            {
                paramName = String.Format("QC_GSM_TX_POWER_PS{0}_CH{1}", txLevel, channel);
            }


            // These items bypass Report, so no retry tracking applies to the GSM burst timing
            // results.
            results.Add(new ResultItem(
                UniqueName,             // file
                paramName,              // testName
                avgTxPwr,               // xmlResult
                testItem,               // testItem
                null,                   // ll
                null,                   // ul
                null                    // value
            ));

            // Get my overall test result and report it, TDSC.Measurement(reason string etc.)
            // QC_TIME_MASK
            Result tempJudge;
            if (!TryGetOutputResult(tag, 0, "tempJudge", out tempJudge, out reason))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, reason));
                return new List<ResultItem>();
            }

            if (ExtendedName.Contains("EDGE"))
            {
                paramName = String.Format("QC_EDGE_TIME_MASK_PS{0}_CH{1}", txLevel, channel);
            }
            else
            {
                paramName = String.Format("QC_GSM_TIME_MASK_PS{0}_CH{1}", txLevel, channel);
            }

            results.Add(new ResultItem(
                 UniqueName,             // resultFile
                 paramName,              // testName
                 tempJudge,              // xmlResult
                 testItem,               // testItem
                 null,                   // ll
                 null,                   // ul
                 null                    // value
              ));

            // QC_GSM_BURST_TIMING_[txLevel]_CH[channel]
            if (ExtendedName.Contains("EDGE"))
            {
                paramName = String.Format("QC_EDGE_BURST_TIMING_{0}_CH{1}", txLevel, channel);
            }
            else
            {
                paramName = String.Format("QC_GSM_BURST_TIMING_{0}_CH{1}", txLevel, channel);
            }

            // The overall verdict is always appended; a reason from it is merged into errorMessage
            // rather than stopping the handler.
            ResultItem overallResult = GetOverallResult(tag, out reason, paramName);
            results.Add(overallResult);
            if (!String.IsNullOrEmpty(reason))
                errorMessage = util.errorBuilder(errorMessage, reason);

            return results;
        }
        #endregion GSM Burst Timing

        #region GSM/EDGE Estimated Sensitivity
        /// <summary>
        /// Returns per-chain sensitivity items for each Tx level, then one overall result named
        /// after the last Tx level and channel processed.
        /// </summary>
        public List<ResultItem> GsmEstimatedSensitivityTestHandler(out string errorMessage)
        {
            List<ResultItem> results = new List<ResultItem>();
            errorMessage = String.Empty;

            // we start with the DSC for the stages: BER_Only, Config
            string stageDsc = "Unnamed DataSetCollection";

            // Just 1 stageDsc expected, exception out if not 1. No data is a valid case.
            int numStageDsc = NumDataCollections(stageDsc);
            // Zero stage collections is handled as the no-data case and produces the NoData
            // placeholder.
            if (numStageDsc == 0)
            {
                // The bad data case
                return NoData(out errorMessage);
            }
            else if (numStageDsc != 1)
            {
                errorMessage = "Unexpected number of \"" + stageDsc + "\" DataSetCollections in GsmEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Turns out that there can be 1 or more Default/BER_Training/Channel_Conditions sections
            string tdsc = DalbeVan.DataSetCollection.BuildTag("Rx Measurements");

            // Just 1 tdsc expected, exception out if not 1. No data is a valid case.
            int numTdsc = NumDataCollections(tdsc);
            if (numTdsc == 0)
            {
                // The bad data case
                return NoData(out errorMessage);
            }
            else if (numTdsc != 1)
            {
                errorMessage = "Unexpected number of \"" + tdsc + "\" DataSetCollections in GsmEstimatedSensitivityTest test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int txTokenCount = this.DataSetCollectionDictionary[stageDsc].DataSet.Length;
            // The Rx Measurements tag is present here, since its count was checked above.
            int dsCount = this.DataSetCollectionDictionary[tdsc].DataSet.Length;
            int txLevel = -1;
            int channel = -1;

            string valueName = "";
            string reason = "";

            // Tune many possible applications of loop to the single DataSetCollection we have
            for (int i = 0; i < txTokenCount; ++i)
            {
                // Inputs
                TestItem testItem;
                ResultItem noDataResult;
                bool found = GatherCommonTestData(stageDsc, i, out testItem, out noDataResult, out errorMessage);
                if (!found)
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                else if (noDataResult != null)
                {
                    results.Add(noDataResult);
                    return results;
                }

                // txLevel and channel keep the last loop values, which name the overall result;
                // with zero DataSets they stay -1, giving "PS-1_CH-1".
                if (!tryGetInputItem<int>(stageDsc, i, "Tx Level", out txLevel, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                double rxPower;
                // rxPower is read so that a missing value fails the test, but it is not used in
                // any result.
                if (!tryGetInputItem<double>(stageDsc, i, "Rx Power", out rxPower, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // Yes there can be more than one of these :-/  We'll use the input from the DSC arg
                for (int j = 0; j < dsCount; j++)
                {
                    string rxChain;
                    if (!tryGetInputItem<string>(tdsc, j, "RX Chain", out rxChain, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    Result sensitivity;
                    if (!TryGetOutputResult(tdsc, j, "Sensitivity", out sensitivity, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    channel = testItem.Channel;
                    valueName = String.Format("QC_GSM_{0}_SENSITIVITY_PS{1}_CH{2}", rxChain, txLevel, channel);

                    // The upperBound is actually a lowerBound here...
                    results.Add(new ResultItem(
                        UniqueName,
                        valueName,
                        sensitivity,
                        testItem,
                        -120.0,   // LL
                        null      // UL
                    ));
                }
            }

            // We're done adding individual params, now add the overall fail
            valueName = String.Format("QC_GSM_SENSITIVITY_PS{0}_CH{1}", txLevel, channel);
            // The overall result is taken from the stage collection, not from the Rx Measurements
            // one.
            ResultItem overallResult = GetOverallResult(stageDsc, out reason, valueName);
            results.Add(overallResult);

            if (!String.IsNullOrEmpty(reason))
                errorMessage = util.errorBuilder(errorMessage, reason);

            return results;
        }
        #endregion GSM/EDGE Estimated Sensitivity
    }
}
