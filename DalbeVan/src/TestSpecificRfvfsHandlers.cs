/*
 * Builds lists of ResultItem from named data sets in a parsed test, one handler per LTE, NR5GSUB6
 * or TDSCDMA verification test. Most handlers describe one data set as a DscData, with the input
 * columns that identify a row and the output columns to report, and hand it to
 * GenericRfvfsHandler. The OBW, max-power, min-power and Tx cal verification handlers, and the
 * NSVFS max-power handler, walk the rows themselves. For each row index they call GetInputs, then
 * GetOutputs, build a name with ParamName.MakeName and call Report with the first output. Failures
 * come back through the errorMessage out parameter; several handlers also add a ParseError to
 * ParseErrorList and return an empty list. Rx-specific handlers first read an Rx number from the
 * test name and put it into output column names and second strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Reads LTE_RFCalVerification for a single receiver, and the Rx number from the test name
        /// selects the output columns. For example, Rx number 2 gives RxError2 paired with
        /// RX_ERROR1_Rx2 and RxAGC2 paired with RxAGC1_Rx2. An error from GenericRfvfsHandler is
        /// logged and all results are discarded.
        /// </summary>
        [Obsolete("This method is obsolete - see New/Handlers/LteRfvfsRFCalVerificationHandler.cs")]
        private List<ResultItem> LteRfvfsRFCalVerificationHandler(out string errorMessage)
        {
            // errorMessage starts empty so a caller sees an empty string on success; the checks
            // below treat any non-empty text as failure.
            errorMessage = "";
            String tech = "LTE";
            List<ResultItem> OutputList = new List<ResultItem>();

            // An empty Rx number means the test name carried none; without it the output columns
            // can't be named, so the handler logs a ParseError and returns no results.
            string rXNumber = GetRxNumberFromTestName();
            if (rXNumber == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Each DsItemName pairs a column name with, where given, a second string; only the
            // outputs vary with the Rx number, so each receiver maps to its own columns while the
            // inputs stay the same.
            DscData DscData = new DscData("LTE_RFCalVerification");
            DscData.Inputs.Add(new DsItemName("Band", "B"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("DL_Mod"));
            DscData.Inputs.Add(new DsItemName("UL_Start_RB", "RB"));
            DscData.Inputs.Add(new DsItemName("UL_Num_RB"));
            DscData.Inputs.Add(new DsItemName("Ior", "IOR"));
            DscData.Outputs.Add(new DsItemName("RxError" + rXNumber, "RX_ERROR1_Rx" + rXNumber));
            DscData.Outputs.Add(new DsItemName("RxAGC" + rXNumber, "RxAGC1_Rx" + rXNumber));

            // On error a fresh empty list is returned instead of OutputList, so whatever
            // GenericRfvfsHandler did produce is dropped.
            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            return OutputList;
        }

        /// <summary>
        /// Combines two data sets. LTE_MaxPower goes through GenericRfvfsHandler first. Then every
        /// row of the Tx Power data set is reported under the NSVFS label, with a name built from
        /// the LTE_MaxPower inputs followed by that row's Tx Power inputs.
        /// </summary>
        public List<ResultItem> LteNsvfsMaxPwrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "LTE";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("LTE_MaxPower");
            DscData.Inputs.Add(new DsItemName("Band", "B"));

            // The errorMessage set by this call is not checked; the first GetInputs call below
            // overwrites it, and if Tx Power has no rows it reaches the caller unchanged.
            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));

            DscData TxPowerData = new DscData("Tx Power");
            TxPowerData.Inputs.Add(new DsItemName("UL_Desc"));
            TxPowerData.Outputs.Add(new DsItemName("AvgTxPwr", "AVG_PWR"));

            // The row count comes from the Tx Power entry of DataSetCollectionDictionary, indexed
            // without a ContainsKey check; zero rows leaves only the LTE_MaxPower results.
            int IndexOfMaxBufferSize = DataSetCollectionDictionary[TxPowerData.Name].DataSet.Count();
            for (int lngIndex = 0; lngIndex < IndexOfMaxBufferSize; lngIndex++)
            {
                // AllInputs is rebuilt on every row so inputs from earlier rows don't pile up; it
                // always starts with the LTE_MaxPower inputs.
                List<DsItemName> AllInputs = new List<DsItemName>();
                AllInputs.AddRange(DscData.Inputs);

                GetInputs(TxPowerData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // The Tx Power inputs are appended only after GetInputs has run for this row
                // index, so the name is built from the current row.
                AllInputs.AddRange(TxPowerData.Inputs);

                GetOutputs(TxPowerData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // Only the first output, AvgTxPwr, is reported per row.
                DsItemName Outputs = TxPowerData.Outputs[0];

                string TREName = ParamName.MakeName("LTE", "NSVFS", AllInputs, Outputs);
                // Limits come from the output's overrides, else from the XML limits.
                Report(OutputList, UniqueName, TREName, Outputs.XmlResult, null, Outputs.LowerLimitOverride, Outputs.UpperLimitOverride);
            }

            return OutputList;
        }

        /// <summary>
        /// Reports per-receiver Rx error for NR5GSUB6 cal verification. With Rx number 1, the
        /// inputs include the column SigPath Rx1 and the output is RxError1 paired with RX_ERROR_1.
        /// Errors from GenericRfvfsHandler are returned along with its results and are not added to
        /// ParseErrorList.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsRfCalVerificationRxTesthandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            string rXNumber = GetRxNumberFromTestName();
            if (rXNumber == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            DscData DscData = new DscData("SUB6_RFCalVerification");
            DscData.Inputs.Add(new DsItemName("Band", "n"));
            DscData.Inputs.Add(new DsItemName("UL Center Channel ARFCN", "ARFCN"));
            DscData.Inputs.Add(new DsItemName("Ior", "IOR"));
            string SigPathName = "SigPath Rx" + rXNumber;
            // The SigPath column name changes with the Rx number, while its second string stays
            // SIGPATH_Rx_ for every receiver.
            DscData.Inputs.Add(new DsItemName(SigPathName, "SIGPATH_Rx_"));
            DscData.Outputs.Add(new DsItemName("RxError" + rXNumber, "RX_ERROR_" + rXNumber));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            return OutputList;
        }

        /// <summary>
        /// Reads the Tx ACLR data set keyed by UL Desc and Offset, with a single Tx ACLR output;
        /// any error is returned through errorMessage together with whatever GenericRfvfsHandler
        /// produced, without a ParseError.
        /// </summary>
        private List<ResultItem> NR5GSUB6RfvfsTxAclrTesthandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("Tx ACLR");
            DscData.Inputs.Add(new DsItemName("UL Desc"));
            DscData.Inputs.Add(new DsItemName("Offset", "OFFSET"));
            DscData.Outputs.Add(new DsItemName("Tx ACLR", "TX_ACLR", null, 100));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            return OutputList;
        }

        /// <summary>
        /// Walks the OBW rows itself instead of calling GenericRfvfsHandler. For each row it fills
        /// the inputs, then the outputs, and reports the first output under a name made from
        /// NR5GSUB6, RFVFS, the row's inputs and that output.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsTxOBWTesthandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("OBW");
            DscData.Inputs.Add(new DsItemName("Band", "n"));
            DscData.Inputs.Add(new DsItemName("UplinkCenterChannelList", "CH"));
            DscData.Inputs.Add(new DsItemName("UL OFDM"));
            DscData.Inputs.Add(new DsItemName("UL_ModulationType"));
            DscData.Inputs.Add(new DsItemName("UL StartRB", "RB"));
            DscData.Inputs.Add(new DsItemName("UL NumRB"));
            DscData.Outputs.Add(new DsItemName("OBW", "TX_OBW"));

            // Indexes the OBW data set directly. The loop covers indexes 0 through Count minus 1,
            // so an empty data set yields an empty list with errorMessage still empty.
            int IndexOfMaxBufferSize = DataSetCollectionDictionary[DscData.Name].DataSet.Count();
            for (int lngIndex = 0; lngIndex < IndexOfMaxBufferSize; lngIndex++)
            {
                // GetInputs runs before GetOutputs for the same index; either one failing logs a
                // ParseError and drops every row reported so far.
                GetInputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                GetOutputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                DsItemName Outputs = DscData.Outputs[0];

                string TREName = ParamName.MakeName("NR5GSUB6", "RFVFS", DscData.Inputs, Outputs);
                Report(OutputList, UniqueName, TREName, Outputs.XmlResult, null, Outputs.LowerLimitOverride, Outputs.UpperLimitOverride);
            }

            return OutputList;
        }

        /// <summary>
        /// Reads up to five optional data sets in a fixed order: Freq Error, EVM, Origin Offset,
        /// Inband Emissions, Spectrum Flatness. Each is handled only if its name is a key in
        /// DataSetCollectionDictionary, so a test missing some of them still reports the rest. If
        /// none is present, the list is empty and errorMessage stays empty.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsTxModTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            // DscData is reassigned in each block; only OutputList and errorMessage carry over
            // from one block to the next.
            DscData DscData;

            if (DataSetCollectionDictionary.ContainsKey("Freq Error"))
            {
                DscData = new DscData("Freq Error");
                DscData.Inputs.Add(new DsItemName("UL Desc"));
                DscData.Outputs.Add(new DsItemName("Tx Frequency Error", "TX_FREQ_ERROR"));
                DscData.Outputs.Add(new DsItemName("ExtremeFreqErr", "EXTREME_FREQ_ERROR"));

                // A failure in any block returns a new empty list, which discards the results
                // already gathered from earlier blocks too.
                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
            }

            if (DataSetCollectionDictionary.ContainsKey("EVM"))
            {
                DscData = new DscData("EVM");
                DscData.Inputs.Add(new DsItemName("UL Desc"));
                DscData.Outputs.Add(new DsItemName("Tx Data EVM", "TX_DATA_EVM", 0, null));
                DscData.Outputs.Add(new DsItemName("Tx DMRS EVM", "TX_DMRS_EVM", 0, null));
                
                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
            }

            if (DataSetCollectionDictionary.ContainsKey("Origin Offset"))
            {
                DscData = new DscData("Origin Offset");
                DscData.Inputs.Add(new DsItemName("UL Desc"));
                DscData.Outputs.Add(new DsItemName("Tx IQ Offset", "TX_IQ_OFFSET", -100, null));

                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
            }

            if (DataSetCollectionDictionary.ContainsKey("Inband Emissions"))
            {
                DscData = new DscData("Inband Emissions");
                DscData.Inputs.Add(new DsItemName("UL Desc"));
                DscData.Outputs.Add(new DsItemName("IBE Worst Margin", "IBE_WORST_MARGIN", null, 100));

                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
            }

            if (DataSetCollectionDictionary.ContainsKey("Spectrum Flatness"))
            {
                DscData = new DscData("Spectrum Flatness");
                DscData.Inputs.Add(new DsItemName("UL Desc"));
                DscData.Outputs.Add(new DsItemName("Ripple_Range_1", "RIPPLE_1", -999, null));
                DscData.Outputs.Add(new DsItemName("Ripple_Range_2", "RIPPLE_2", -999, null));

                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
            }
            return OutputList;
        }

        /// <summary>
        /// Estimated sensitivity for one receiver. With Rx number 3, the SigPath column is SigPath
        /// Rx3 and the output is Est Sensitivity RX 3 paired with EST_SENSITIVITY_RX3. The column
        /// name has a space before the number; the second string does not.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsEstSensitivityTesthandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            string rXNumber = GetRxNumberFromTestName();
            if (rXNumber == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            DscData DscData = new DscData("NR5G_EstimatedSensitivity");
            DscData.Inputs.Add(new DsItemName("Band", "n"));
            DscData.Inputs.Add(new DsItemName("UL Center Channel ARFCN", "ARFCN"));
            DscData.Inputs.Add(new DsItemName("Ior", "IOR"));
            string SigPathName = "SigPath Rx" + rXNumber;
            DscData.Inputs.Add(new DsItemName(SigPathName, "SIGPATH_Rx_"));
            DscData.Outputs.Add(new DsItemName("Est Sensitivity RX " + rXNumber, "EST_SENSITIVITY_RX" + rXNumber, -1000, null));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            return OutputList;
        }

        /// <summary>
        /// Same row walk as the OBW handler, over NR5G_MaxPower with the TX_MAX_POWER output.
        /// Unlike the min-power handler, Band is given no second string. A failed row returns an
        /// empty list with the message only in errorMessage; nothing is added to ParseErrorList.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsMaxPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("NR5G_MaxPower");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("UplinkCenterChannelList", "CH"));
            DscData.Inputs.Add(new DsItemName("UL Waveform"));
            DscData.Inputs.Add(new DsItemName("UL_ModulationType"));
            DscData.Inputs.Add(new DsItemName("UL StartRB", "RB"));
            DscData.Inputs.Add(new DsItemName("UL NumRB"));
            DscData.Inputs.Add(new DsItemName("SigPath Tx", "SIGPATH_Tx_"));
            DscData.Outputs.Add(new DsItemName("Tx Power", "TX_MAX_POWER"));
            // Outputs holds two identical Tx Power entries, and only the first of them is reported
            // per row.
            DscData.Outputs.Add(new DsItemName("Tx Power", "TX_MAX_POWER"));

            int IndexOfMaxBufferSize = DataSetCollectionDictionary[DscData.Name].DataSet.Count();
            for (int lngIndex = 0; lngIndex < IndexOfMaxBufferSize; lngIndex++)
            {
                GetInputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return new List<ResultItem>();
                }
                GetOutputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return new List<ResultItem>();
                }

                DsItemName Outputs = DscData.Outputs[0];

                string TREName = ParamName.MakeName("NR5GSUB6", "RFVFS", DscData.Inputs, Outputs);
                Report(OutputList, UniqueName, TREName, Outputs.XmlResult, null, Outputs.LowerLimitOverride, Outputs.UpperLimitOverride);
            }

            return OutputList;
        }

        /// <summary>
        /// Row walk over NR5G_MinPower, reporting TX_MIN_POWER per row; a failed row logs a
        /// ParseError and returns an empty list.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsMinPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("NR5G_MinPower");
            DscData.Inputs.Add(new DsItemName("Band", "n"));
            DscData.Inputs.Add(new DsItemName("UplinkCenterChannelList", "CH"));
            DscData.Inputs.Add(new DsItemName("UL Waveform"));
            DscData.Inputs.Add(new DsItemName("UL_ModulationType"));
            DscData.Inputs.Add(new DsItemName("UL StartRB", "RB"));
            DscData.Inputs.Add(new DsItemName("UL NumRB"));
            DscData.Inputs.Add(new DsItemName("SigPath Tx", "SIGPATH_Tx_"));
            DscData.Outputs.Add(new DsItemName("Tx Power", "TX_MIN_POWER"));

            int IndexOfMaxBufferSize = DataSetCollectionDictionary[DscData.Name].DataSet.Count();
            for (int lngIndex = 0; lngIndex < IndexOfMaxBufferSize; lngIndex++)
            {
                GetInputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                GetOutputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                DsItemName Outputs = DscData.Outputs[0];

                string TREName = ParamName.MakeName("NR5GSUB6", "RFVFS", DscData.Inputs, Outputs);
                Report(OutputList, UniqueName, TREName, Outputs.XmlResult, null, Outputs.LowerLimitOverride, Outputs.UpperLimitOverride);
            }

            return OutputList;
        }

        /// <summary>
        /// Row walk over NR5G_TxCalVerification, reporting Tx Error per row. Its inputs match the
        /// max-power handler's, including Band with no second string.
        /// </summary>
        public List<ResultItem> NR5GSUB6RfvfsRfCalVerificationTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "NR5GSUB6";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("NR5G_TxCalVerification");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("UplinkCenterChannelList", "CH"));
            DscData.Inputs.Add(new DsItemName("UL Waveform"));
            DscData.Inputs.Add(new DsItemName("UL_ModulationType"));
            DscData.Inputs.Add(new DsItemName("UL StartRB", "RB"));
            DscData.Inputs.Add(new DsItemName("UL NumRB"));
            DscData.Inputs.Add(new DsItemName("SigPath Tx", "SIGPATH_Tx_"));
            DscData.Outputs.Add(new DsItemName("Tx Error", "TX_ERROR"));

            int IndexOfMaxBufferSize = DataSetCollectionDictionary[DscData.Name].DataSet.Count();
            for (int lngIndex = 0; lngIndex < IndexOfMaxBufferSize; lngIndex++)
            {
                GetInputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                GetOutputs(DscData, lngIndex, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                DsItemName Outputs = DscData.Outputs[0];

                string TREName = ParamName.MakeName("NR5GSUB6", "RFVFS", DscData.Inputs, Outputs);
                Report(OutputList, UniqueName, TREName, Outputs.XmlResult, null, Outputs.LowerLimitOverride, Outputs.UpperLimitOverride);
            }

            return OutputList;
        }

        /// <summary>
        /// Produces exactly one QSEQ_Exception result, with both limits 0. When PassFail.DI.N
        /// equals Status, a PassFail.DI.V of PASS gives TestValue 0 and status PASS. Any other
        /// value gives TestValue 1, status FAIL and the description of the first exception.
        /// errorMessage is always empty on return.
        /// </summary>
        public List<ResultItem> Nr5gQseqExceptionHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> OutputList = new List<ResultItem>();

            // These defaults are what gets reported when PassFail.DI.N is anything other than
            // Status: TestValue 99, status FAIL and the message Parse error.
            double LowerLimit = 0, UpperLimit = 0, TestValue = 99;
            string Status = "FAIL", ErrorMessage = "Parse error";

            if (PassFail.DI.N == "Status")
            {
                if (PassFail.DI.V == "PASS")
                {
                    TestValue = 0;
                    ErrorMessage = "";
                    Status = "PASS";
                }
                else
                {
                    TestValue = 1;
                    // Takes position 0 at each level: first data set, first row, first exception.
                    // The code does no count check before indexing.
                    ErrorMessage = DataSetCollection[0].DataSet[0].Exceptions.Exception[0].Description;
                }
            }

            OutputList.Add(new ResultItem("QSEQ_Exception", "Exception", LowerLimit, UpperLimit,
                TestValue, Status, ErrorMessage));

            return OutputList;
        }

        /// <summary>
        /// Reports TDSCDMA minimum Tx power from TDS MinPwr. Any error from GenericRfvfsHandler is
        /// passed back through errorMessage without a ParseError.
        /// </summary>
        public List<ResultItem> TdsRfvfsMinPwrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "TDSCDMA";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("TDS MinPwr");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("UL_Mod"));
            DscData.Outputs.Add(new DsItemName("Tx Pwr", "TX_PWR"));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));

            return OutputList;
        }

        /// <summary>
        /// Tries two data set layouts in turn. TDS MaxPwr, with Band, Channel, UL_Mod and UL_Pwr
        /// inputs, comes first. Only when that leaves a non-empty errorMessage is TDSCDMA_MaxPwr
        /// read, with just Band and Channel. Results from the first attempt stay in OutputList, and
        /// the caller sees the second attempt's errorMessage.
        /// </summary>
        public List<ResultItem> TdsRfvfsMaxPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "TDSCDMA";
            List<ResultItem> OutputList = new List<ResultItem>();

            // First try the TDS MaxPwr test
            DscData DscData = new DscData("TDS MaxPwr");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("UL_Mod"));
            DscData.Inputs.Add(new DsItemName("UL_Pwr", "UL_PWR"));
            DscData.Outputs.Add(new DsItemName("Tx Pwr", "TX_PWR"));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));

            // If that failed, try the TDSCDMA_MaxPwr test
            if (errorMessage != "")
            {
                DscData = new DscData("TDSCDMA_MaxPwr");
                DscData.Inputs.Add(new DsItemName("Band"));
                DscData.Inputs.Add(new DsItemName("Channel", "CH"));
                DscData.Outputs.Add(new DsItemName("Tx Pwr", "TX_PWR"));

                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            }

            return OutputList;
        }
        
        /// <summary>
        /// Tries the ACLR data set with a UL_Mod input and five outputs, then on error retries the
        /// same data set name without UL_Mod. Results from both attempts are kept, and the retry's
        /// errorMessage is what the caller receives.
        /// </summary>
        public List<ResultItem> TdsRfvfsAclrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "TDSCDMA";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("ACLR");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("UL_Mod"));
            DscData.Outputs.Add(new DsItemName("Tx Power", "TX_PWR"));
            DscData.Outputs.Add(new DsItemName("Adj Lower", "ADJ_LOWER"));
            DscData.Outputs.Add(new DsItemName("Adj Upper", "ADJ_UPPER"));
            DscData.Outputs.Add(new DsItemName("Alt Lower", "ALT_LOWER"));
            DscData.Outputs.Add(new DsItemName("Alt Upper", "ALT_UPPER"));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));

            // If that failed, retry without the UL_Mod parameter
            if (errorMessage != "")
            {
                // A new DscData with the same name is built rather than editing the first one, so
                // the UL_Mod input and the earlier outputs are left out. This layout reads Tx Pwr
                // instead of Tx Power.
                DscData = new DscData("ACLR");
                DscData.Inputs.Add(new DsItemName("Band"));
                DscData.Inputs.Add(new DsItemName("Channel", "CH"));
                DscData.Outputs.Add(new DsItemName("Tx Pwr", "TX_PWR"));
                DscData.Outputs.Add(new DsItemName("Adj Lower", "ADJ_LOWER", -100, null));
                DscData.Outputs.Add(new DsItemName("Adj Upper", "ADJ_UPPER", -100, null));
                DscData.Outputs.Add(new DsItemName("Alt Lower", "ALT_LOWER", -100, null));
                DscData.Outputs.Add(new DsItemName("Alt Upper", "ALT_UPPER", -100, null));

                OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            }
            return OutputList;
        }

        /// <summary>
        /// The Rx number chooses between two layouts rather than causing a failure. With none, the
        /// data set name switches to TDSCDMA_RFCalVerification and RxError and Rx Level are read.
        /// With Rx number 2, the TDS RFCalVerification name stays and the single output is RxErr2
        /// paired with RX_ERR2.
        /// </summary>
        public List<ResultItem> TdsRfvfsRFCalVerificationTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "TDSCDMA";
            List<ResultItem> OutputList = new List<ResultItem>();

            DscData DscData = new DscData("TDS RFCalVerification");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("DL Pwr", "DL_PWR"));

            string rXNumber = GetRxNumberFromTestName();
            if (rXNumber == "")
            {
                // Name is changed after the inputs were added, so both layouts share the Band,
                // Channel and DL Pwr inputs.
                DscData.Name = "TDSCDMA_RFCalVerification";
                DscData.Outputs.Add(new DsItemName("RxError", "RX_ERR"));
                DscData.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL"));
            }
            else
            {
                DscData.Outputs.Add(new DsItemName("RxErr" + rXNumber, "RX_ERR" + rXNumber));
            }

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));

            return OutputList;
        }

        /// <summary>
        /// Needs an Rx number. With 1, the outputs are Rx Level paired with RX_LEVEL_Rx1 and
        /// Sensitivity paired with Sensitivity_Rx1, so only the second strings vary per receiver. A
        /// missing number is logged as a ParseError, while errors from GenericRfvfsHandler are only
        /// returned.
        /// </summary>
        public List<ResultItem> TdsRfvfsEstSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            String tech = "TDSCDMA";
            List<ResultItem> OutputList = new List<ResultItem>();

            string rXNumber = GetRxNumberFromTestName();
            if (rXNumber == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            DscData DscData = new DscData("TDSCDMA_EstimatedSensitivity");
            DscData.Inputs.Add(new DsItemName("Band"));
            DscData.Inputs.Add(new DsItemName("Channel", "CH"));
            DscData.Inputs.Add(new DsItemName("DL Pwr", "DL_PWR"));
            DscData.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL_Rx" + rXNumber));
            DscData.Outputs.Add(new DsItemName("Sensitivity", "Sensitivity_Rx" + rXNumber));

            OutputList.AddRange(GenericRfvfsHandler(tech, DscData, out errorMessage));
            return OutputList;
        }
    }
}
