/*
 * Builds test results for TD-SCDMA and WCDMA RF verification tests. Each handler names a data-set
 * collection with DscData and lists its input and output columns as DsItemName items. Most
 * handlers pass that description to GenericRfvfsHandler and return the ResultItems it produces.
 * Some retry with a second collection layout when the first attempt leaves an error message, or
 * rewrite zero BER results whose record counted no bits. The CLPC and ILPC handlers build a single
 * pass/fail result instead, and the CLPC handler keeps TdsClpcChan and TdsClpcSeg between calls,
 * so the order of its calls matters. Errors come back through errorMessage, and several handlers
 * also add them to ParseErrorList and return an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace DalbeVan
{
    public partial class Test
    {
        #region TDSCDMA Handlers

        /// <summary>
        /// Reads TD-SCDMA transmit modulation quality. It tries collection "TDS TxModAnalysis_EVM"
        /// with seven outputs first. If that leaves a non-empty error message, it tries
        /// "TDSCDMA_TxQuality", which has four outputs and a UL Pwr input in place of UL_Mod. The
        /// caller sees only the message from the last attempt made.
        /// </summary>
        public List<ResultItem> TdsRfvfsModAnalysisTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            // Inputs identify a record. Outputs are the measured columns turned into results. The
            // second DsItemName argument is the label used for the column.
            DscData data = new DscData("TDS TxModAnalysis_EVM");
            data.Inputs.Add(new DsItemName("Band", "", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("UL_Mod", "", null, null));
            data.Outputs.Add(new DsItemName("Tx Pwr", "TX_PWR", null, null));
            data.Outputs.Add(new DsItemName("Rho", "RHO", null, null));
            data.Outputs.Add(new DsItemName("EVM", "EVM", null, null));
            data.Outputs.Add(new DsItemName("Phase Err", "PHASE_ERR", null, null));
            data.Outputs.Add(new DsItemName("Mag Err", "MAG_ERR", null, null));
            data.Outputs.Add(new DsItemName("Origin Offset", "ORIGIN_OFFSET", null, null));
            data.Outputs.Add(new DsItemName("IQ Imbalance", "IQ_IMBALANCE", null, null));

            // Items returned by this first attempt are kept in the list even when the fallback
            // below runs, so the list can hold items from both attempts.
            resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));

            if (errorMessage != "")
            {
                //MT8820 Rev 21 and earlier produce different DSC names.
                //if we can't find the samples in the usual place, then looking for them in the alernate place should find us
                //the proper number
                data = new DscData("TDSCDMA_TxQuality");
                // A new DscData replaces the first one, so no input or output values read in the
                // first attempt carry over into the fallback.
                data.Inputs.Add(new DsItemName("Band", "", null, null));
                data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
                data.Inputs.Add(new DsItemName("UL Pwr", "UL_PWR", null, null));
                data.Outputs.Add(new DsItemName("Tx Power", "TX_PWR", null, null));
                data.Outputs.Add(new DsItemName("EVM", "EVM", null, null));
                data.Outputs.Add(new DsItemName("Mag Err", "MAG_ERR", null, null));
                data.Outputs.Add(new DsItemName("Origin Offset", "ORIGIN_OFFSET",null, null));

                // The out argument replaces the first attempt's message, so the caller only learns
                // how the fallback went.
                resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));
            }

            return resultItemList;
        }

        /// <summary>
        /// Reads TD-SCDMA frequency error from "FreqError", keyed by Band, Channel and UL Pwr. The
        /// WCDMA handler reads the same collection name with the label FREQ_ERROR instead of
        /// FREQ_ERR.
        /// </summary>
        public List<ResultItem> TdsRfvfsTxFreqErrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("FreqError");
            data.Inputs.Add(new DsItemName("Band", "", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("UL Pwr", "UL_PWR", null, null));
            data.Outputs.Add(new DsItemName("Freq Err", "FREQ_ERR", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads TD-SCDMA origin offset from its own "OrigOffset" collection, keyed only by Band
        /// and Channel.
        /// </summary>
        public List<ResultItem> TdsRfvfsTxOriginOffsetTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("OrigOffset");
            data.Inputs.Add(new DsItemName("Band", "", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("Origin Offset", "ORIGIN_OFFSET", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reports only the minimum phase error column, labelled PHASE_ERR_MIN. It does not report
        /// a maximum or average.
        /// </summary>
        public List<ResultItem> TdsRfvfsTxPhaseErrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("PhaseError");
            data.Inputs.Add(new DsItemName("Band", "", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("UL Pwr", "UL_PWR", null, null));
            data.Outputs.Add(new DsItemName("Phase Err (Min)", "PHASE_ERR_MIN", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads TD-SCDMA receiver BER and then rewrites failing zero results whose record shows no
        /// bits counted. This keeps such rows from looking like a genuine BER of zero.
        /// </summary>
        public List<ResultItem> TdsRfvfsRxSensTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("BER");
            // Band gets label "B" here, while the other TD-SCDMA handlers in this file give it an
            // empty label.
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("DL_Mod", "", null, null));
            data.Inputs.Add(new DsItemName("DL Pwr", "DL_PWR", null, null));
            data.Outputs.Add(new DsItemName("BER", "BER", null, null));

            // The error message from this call is not checked before the loop below. Rows are
            // post-processed whatever the message holds, which differs from the WCDMA sensitivity
            // handler.
            resultItemList.AddRange(GenericRfvfsHandler("TDSCDMA", data, out errorMessage));

            // Only rows that are both FAIL and exactly 0 are looked at. A failing nonzero BER, or
            // a passing 0, is returned unchanged.
            foreach (var result in resultItemList)
            {
                if (result.Status == "FAIL" && result.Result == 0)
                {
                    // Determine if total bits == 0
                    // If so, then pathloss is likely bad, so don't allow measurement to be found as 
                    // a failure (because it can make system think the cal is bad)
                    DalbeVan.Result totalBitsResult;
                    // Total Bits is read from the record of the BER collection that gave the
                    // result row being checked. If it cannot be read, the whole
                    // handler gives up and returns an empty list, dropping results that were
                    // already built.
                    if (!TryGetOutputResult("BER", resultItemList.IndexOf(result), "Total Bits", out totalBitsResult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // Example: a row with Status FAIL and Result 0, whose BER record has Total
                    // Bits 0, becomes Result -9999 with the message below. If Total Bits were
                    // 2000, the row would stay 0 and FAIL.
                    if (totalBitsResult.Value == 0)
                    {
                        result.Result = -9999; //because 0 indicates an error, we'll send a bogus value here that's outside what would be considered a legit result.
                        result.Message = "No BER measurement is available because DUT is not reporting any bits measured";
                    }
                }                
            }

            return resultItemList;
        }

        /// <summary>
        /// Builds one pass/fail result for the TD-SCDMA uplink closed-loop power control test. The
        /// segment letter (E or F) comes from state kept across calls rather than from the record
        /// itself.
        /// </summary>
        public List<ResultItem> TdsRfvfsUplinkClpcTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("Conditions");
            data.Inputs.Add(new DsItemName("Band", "", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));

            // Only row 0 of "Conditions" is read. GetInputs writes the Value of the same
            // DsItemName objects held in data.Inputs, which is why the channel can be read
            // straight from the list afterwards.
            GetInputs(data, 0, out errorMessage);
            if(!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Index 1 is Channel because of the order of the Add calls above. Reordering those
            // calls changes which value lands here.
            string channel = data.Inputs[1].Value;

            // TdsClpcChan and TdsClpcSeg live on the object and persist between calls. The first
            // call, seen as an empty channel, starts at segment E and records the current channel.
            if (TdsClpcChan == "")
            {
                TdsClpcSeg = "E";
                TdsClpcChan = channel;
            }


            // Every change of channel flips the segment between E and F, and a repeated channel
            // keeps the current one. Example: channels 10055, 10055, 10121, 10055 give E, E, F, E.
            // Any segment value other than E or F, which this method never sets, aborts with an
            // error.
            if (TdsClpcChan != channel)
            {
                if (TdsClpcSeg == "E") TdsClpcSeg = "F";
                else if (TdsClpcSeg == "F") TdsClpcSeg = "E";
                else
                {
                    errorMessage = "Unexpected CLPC channel assumption: channel = " + TdsClpcChan;
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                TdsClpcChan = channel;
            }


            // Status stays FAIL unless PassFail, its DI and DI.N are all non-null and DI.N equals
            // "Status". In that case DI.V is used as given.
            string status = "FAIL";
            if (PassFail != null && PassFail.DI != null && PassFail.DI.N != null && PassFail.DI.N == "Status")
            {
                status = PassFail.DI.V;
            }
            // The segment letter becomes the label suffix, for example UPLINK_CLPC_F, so the E and
            // F runs give separate parameter names.
            DsItemName dsItemName = new DsItemName("UPLINK_CLPC", "UPLINK_CLPC_" + TdsClpcSeg, null, null);
            // PASS maps to 0 and any other status maps to 1, including the FAIL default used when
            // no status was found.
            double passed = (status == "PASS") ? 0 : 1;
            string paramName = ParamName.MakeName("TDSCDMA", "RFVFS",  data.Inputs, dsItemName, "");

            // Exactly one result comes out per call, no matter how many records "Conditions"
            // holds.
            resultItemList.Add(new ResultItem(UniqueName, paramName, 0, 0, passed, status, "", (TestItem)null, false));

            return resultItemList;
        }
  

        #endregion

        #region WCDMA Handlers

        /// <summary>
        /// Reads "UE_Power" with the label MAX_TX_PWR. The FTM and minimum power handlers read the
        /// same collection and "Tx Power" column, so the label is what tells the three apart.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsMaxPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("UE_Power");
            data.Inputs.Add(new DsItemName("Band","B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("Tx Power", "MAX_TX_PWR", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA PCDE keyed by Band and Channel. Its output passes -100 as the third
        /// DsItemName argument, where most outputs pass null.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsPCDETestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("PCDE");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("PCDE", "PCDE", -100, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads the "SEM Judge" column from "SEM_Summary" under the label SEM. This output passes
        /// 1 as the fourth DsItemName argument.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsSEMTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("SEM_Summary");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("SEM Judge", "SEM", null, 1));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA occupied bandwidth from "OBW", keyed by Band and Channel.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsOBWTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("OBW");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("OBW", "OBW", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA EVM from "EVM", with -100 as the third DsItemName argument of its output.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsEvmTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("EVM");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("EVM", "EVM", -100, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA frequency error. The set of inputs depends on the collection's NSVFS mode.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsFreqErrorTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("FreqError");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));

            // In NSVFS mode, Target Tx Power is read as a third input, so records at different
            // target powers are told apart. Otherwise only Band and Channel are used.
            if (MyTestCollection.IsNSVFS)
            {
                data.Inputs.Add(new DsItemName("Target Tx Power", "TARGET_PWR", null, null));
            }
            data.Outputs.Add(new DsItemName("Freq Err", "FREQ_ERROR", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA ACLR, first from a single "WCDMA_ACLR" collection and then, if that leaves
        /// an error message, from a split "ACLR_Summary" plus "ACLR_Detail" layout.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsAclrTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("WCDMA_ACLR");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("Offset", "OFFSET(MHz)", null, null));
            data.Outputs.Add(new DsItemName("ACLR", "ACLR", -100, null));

            // Any non-empty message here switches to the split layout. The message from this
            // attempt is then overwritten by the GetInputs calls below.
            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));

            // If we did not find a result, then try again with the new formatting
            if (errorMessage != "")
            {
                // In the split layout, Band and Channel come from row 0 of the summary only. They
                // are shared by every detail record.
                DscData dataSummary = new DscData("ACLR_Summary");
                dataSummary.Inputs.Add(new DsItemName("Band", "B", null, null));
                dataSummary.Inputs.Add(new DsItemName("Channel", "CH", null, null));


                DscData dataDetail = new DscData("ACLR_Detail");
                dataDetail.Inputs.Add(new DsItemName("Offset", "OFFSET(MHZ)", null, null));
                dataDetail.Outputs.Add(new DsItemName("ACLR", "ACLR", -100, null));

                GetInputs(dataSummary, 0, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }

                // The loop runs once per record of the detail collection. The summary's size plays
                // no part in the count.
                var count = DataSetCollectionDictionary[dataDetail.Name].DataSet.Length;
                for (int i = 0; i < count; i++)
                {
                    // A fresh list is built on each pass, so each parameter name carries the
                    // summary inputs followed by this row's Offset.
                    var inputs = new List<DsItemName>();
                    inputs.AddRange(dataSummary.Inputs);
                    // GetInputs and GetOutputs overwrite values on the same dataDetail items on
                    // each pass. The name and report must therefore be made inside this iteration,
                    // before the next row replaces them. Example: three detail records give three
                    // reports, each with the one summary Band and Channel.
                    GetInputs(dataDetail, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    inputs.AddRange(dataDetail.Inputs);

                    GetOutputs(dataDetail, i, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    // Outputs[0] is the single ACLR output added above.
                    var output = dataDetail.Outputs[0];
                    var paramName = ParamName.MakeName("WCDMA", "RFVFS", inputs, output, "");
                    // Report receives the output's XmlResult and its lower and upper limit
                    // overrides, with null as the fifth argument.
                    Report(resultItemList, UniqueName, paramName, output.XmlResult, null, output.LowerLimitOverride, output.UpperLimitOverride);
                }
            }
           


            // On the fallback path, any items returned by the first attempt are still in the list
            // alongside the detail reports.
            return resultItemList;
        }

        /// <summary>
        /// Reads transmit power in FTM from "UE_Power", with Target Tx Power as an extra input that
        /// keeps records at different targets apart.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsFtmPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("UE_Power");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("Target Tx Power", "TARGET_TX_PWR", null, null));
            data.Outputs.Add(new DsItemName("Tx Power", "FTM_TX_PWR", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads minimum transmit power from the same "UE_Power" column as the max and FTM
        /// handlers, labelled MIN_TX_PWR, with -100 as the third argument.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsMinPowerTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("UE_Power");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Outputs.Add(new DsItemName("Tx Power", "MIN_TX_PWR", -100, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA sensitivity BER. Like the TD-SCDMA BER handler, it rewrites failing zero
        /// results whose record counted no bits.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("BER");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            // In NSVFS mode, a "Diversity Test" input is read too, so main and diversity receiver
            // records give distinct names.
            if (MyTestCollection.IsNSVFS)
            {
                data.Inputs.Add(new DsItemName("Diversity Test", "C", null, null));
            }
            data.Outputs.Add(new DsItemName("SE BER", "SE_BER", null, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));
            // Here any error from the generic handler is logged and ends the method with an empty
            // list before the zero-bits check runs.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // The same zero-bits check as the TD-SCDMA handler. A row's position in the result
            // list is used as the record index into "BER".
            foreach (var result in resultItemList)
            {
                if (result.Status == "FAIL" && result.Result == 0)
                {
                    // Determine if total bits == 0
                    // If so, then pathloss is likely bad, so don't allow measurement to be found as 
                    // a failure (because it can make system think the cal is bad)
                    DalbeVan.Result totalBitsResult;
                    // If Total Bits cannot be read for any row, every result is dropped, including
                    // rows already checked.
                    if (!TryGetOutputResult("BER", resultItemList.IndexOf(result), "Total Bits", out totalBitsResult, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }

                    if (totalBitsResult.Value == 0)
                    {
                        result.Result = -9999; //because 0 indicates an error, we'll send a bogus value here that's outside what would be considered a legit result.
                        result.Message = "No BER measurement is available because DUT is not reporting any bits measured";
                    }
                }
            }

            return resultItemList;
        }

        /// <summary>
        /// Reads WCDMA receive-level verification from a collection literally named "Unnamed
        /// DataSetCollection", reporting Rx Level and Rx Error for each Band, Channel and BST
        /// Power.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsRFCalVerificationTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("Unnamed DataSetCollection");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("BST Power", "BST_PWR", null, null));
            if (MyTestCollection.IsNSVFS)
            {
                data.Inputs.Add(new DsItemName("Diversity Test", "C", null, null));
            }
            data.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL", null, null));
            data.Outputs.Add(new DsItemName("Rx Error", "RX_ERROR", -10, null));
            
            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));

            return resultItemList;
        }

        /// <summary>
        /// Builds one pass/fail result for the WCDMA inner-loop power control test. Unlike the CLPC
        /// handler, its segment letter comes from the record's ILPC Step value rather than from
        /// state kept across calls.
        /// </summary>
        public List<ResultItem> WcdmaUplinkIlpcTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            DscData data = new DscData("Conditions");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            // The step item is kept in a variable so its value can be read directly after
            // GetInputs fills the same object held in data.Inputs.
            var stepItem = new DsItemName("ILPC Step", "STEP", null, null);
            data.Inputs.Add(stepItem);

            GetInputs(data, 0, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            string step = "";
            // Only step "4" maps to E and only "5" maps to F. Any other value, such as "3" or an
            // empty value, logs an error and returns an empty list.
            if (stepItem.Value == "4") step = "E";
            else if (stepItem.Value == "5") step = "F";
            else
            {
                errorMessage = "Unexpected ILPC Step value " + stepItem.Value;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // Status is read the same way as in the CLPC handler, defaulting to FAIL.
            string status = "FAIL";
            if (PassFail != null && PassFail.DI != null && PassFail.DI.N != null && PassFail.DI.N == "Status")
            {
                status = PassFail.DI.V;
            }
            DsItemName dsItemName = new DsItemName("UPLINK_ILPC", "UPLINK_ILPC_" + step, null, null);
            // PASS maps to 0 and anything else maps to 1.
            double passed = (status == "PASS") ? 0 : 1;
            string paramName = ParamName.MakeName("WCDMA", "RFVFS", data.Inputs, dsItemName, "");

            resultItemList.Add(new ResultItem(UniqueName, paramName, 0, 0, passed, status, "", (TestItem)null, false));

            return resultItemList;
        }

        /// <summary>
        /// Reads estimated sensitivity for one receiver, chosen by a number taken from the test
        /// name, and reports AGC, carrier-to-noise and sensitivity values.
        /// </summary>
        public List<ResultItem> WcdmaRfvfsEstimatedSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> resultItemList = new List<ResultItem>();

            // An empty receiver number aborts before any data is read, because the output labels
            // below depend on it.
            string rx = GetRxNumberFromTestName();
            if (rx == "")
            {
                errorMessage = "Unable to find Rx number from Test " + ExtendedName;
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            DscData data = new DscData("Unnamed DataSetCollection");
            data.Inputs.Add(new DsItemName("Band", "B", null, null));
            data.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            data.Inputs.Add(new DsItemName("BST Power", "BST_PWR", null, null));
            data.Outputs.Add(new DsItemName("Rx AGC", "RX_AGC", null, null));
            // The receiver number is appended to three labels. Example: rx "2" gives CTON_Rx2,
            // CTON_DELTA_Rx2 and SENSITIVITY_Rx2, while RX_AGC gets no suffix.
            data.Outputs.Add(new DsItemName("CtoN ", "CTON_Rx" + rx, null, 100));
            data.Outputs.Add(new DsItemName("CtoN_MaxtoMin_Delta", "CTON_DELTA_Rx" + rx, 0, null));
            data.Outputs.Add(new DsItemName("Sensitivity", "SENSITIVITY_Rx" + rx, -200, null));

            resultItemList.AddRange(GenericRfvfsHandler("WCDMA", data, out errorMessage));

            return resultItemList;
        }

        #endregion

        #region TDSCDMA Handler using GenricTxLinearizerV2
        /// <summary>
        /// Reads TD-SCDMA Tx linearizer results in two passes, full-bias sweep first and APT sweep
        /// second, sharing one run-info description for the band. An error in either pass discards
        /// everything gathered so far.
        /// </summary>
        List<ResultItem> TdScdmaUnconnectedCalV2(out string errorMessage)
        {
            List<ResultItem> resultItemList = new List<ResultItem>();
            errorMessage = "";

            DscData dataRunInfo = new DscData("Tx Linearizer: Run Info");
            dataRunInfo.Inputs.Add(new DsItemName("Band", "B", null, null));

            // RGI information isn't always present, so the limits may not be enough to value on, but test plan should PASS, which is what we really want.
            DscData dataMeasurement = new DscData(@"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for Channel \d+");
            // The collection name above holds a \d+ in place of the channel number. That lets one
            // description cover sweeps for any channel.
            dataMeasurement.Inputs.Add(new DsItemName("PA State", "PA", null, null));
            dataMeasurement.Inputs.Add(new DsItemName("TxAGC", "TXAGC", null, null));
            dataMeasurement.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            dataMeasurement.Outputs.Add(new DsItemName("Power (Full Bias)", "PWR_FULL_BIAS", -100, 40));
            dataMeasurement.Outputs.Add(new DsItemName("RGI Delta Power", "RGI_DELTA_PWR", null, null));

            // dataRunInfo is reused unchanged by both passes, and both pass 0 as the final
            // argument.
            resultItemList.AddRange(GenericTxLinearizerV2Results("TDSCDMA", dataRunInfo, dataMeasurement, out errorMessage, 0));

            // A failed full-bias pass logs the error and returns an empty list, so the APT pass
            // never runs.
            if(!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // The APT pass uses a new measurement description. Its delta output reuses the label
            // RGI_DELTA_PWR from the full-bias pass.
            dataMeasurement = new DscData(@"MEASUREMENTS: APT Tx Linearizer Sweep for Channel \d+");
            dataMeasurement.Inputs.Add(new DsItemName("PA State", "PA", null, null));
            dataMeasurement.Inputs.Add(new DsItemName("TxAGC", "TXAGC", null, null));
            dataMeasurement.Inputs.Add(new DsItemName("Channel", "CH", null, null));
            dataMeasurement.Outputs.Add(new DsItemName("AptPower", "APT_PWR", -100, 40));
            dataMeasurement.Outputs.Add(new DsItemName("APT RGI Delta Power", "RGI_DELTA_PWR", null, null));

            resultItemList.AddRange(GenericTxLinearizerV2Results("TDSCDMA", dataRunInfo, dataMeasurement, out errorMessage,0));
            // An APT error also throws away the full-bias results already added to the list.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            return resultItemList;
        }
        #endregion
    }
}
