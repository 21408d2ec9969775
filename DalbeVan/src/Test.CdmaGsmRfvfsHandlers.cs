/*
 * Builds data-set descriptions for CDMA, GSM/EDGE and LTE RF verification tests and turns the
 * matching measurement data into ResultItem lists. Each handler creates a DscData that names a
 * data set, lists the input items used to build result names, and lists the output items that
 * carry measured values. Most handlers pass it to GenericRfvfsHandler with a technology tag. The
 * ACPR and ORFS handlers pair a summary data set with a detail data set themselves, using
 * GetDataSetCount, GetInputs and GetOutputs, then name each result through ParamName and append it
 * with Report. Failures come back through the out errorMessage, and some handlers also add a
 * ParseError under ExtendedName to the shared ParseErrorList and return an empty list.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Only describes the PhaseError data set and delegates to GenericRfvfsHandler under
        /// "CDMA". The errorMessage returned is whatever that call produced, and this handler adds
        /// nothing to ParseErrorList itself, so logging a failure is left to the caller.
        /// </summary>
        public System.Collections.Generic.List<ResultItem> CdmaRfvfsPhaseErrorTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            DscData dsPhaseError = new DscData("PhaseError");
            dsPhaseError.Inputs.Add(new DsItemName("Band", ""));
            dsPhaseError.Inputs.Add(new DsItemName("Channel", "CH"));
            dsPhaseError.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));
            dsPhaseError.Outputs.Add(new DsItemName("Phase Error Average", "PHASE_ERROR", 0));
            returnlist.AddRange(GenericRfvfsHandler("CDMA", dsPhaseError, out errorMessage));

            return returnlist;
        }

        /// <summary>
        /// Same shape as the phase-error handler, but reads the MagError data set and its
        /// magnitude-error average. Errors are passed out without being recorded here.
        /// </summary>
        public List<ResultItem> CdmaRfvfsMagErrorTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            DscData pemag = new DscData("MagError");
            pemag.Inputs.Add(new DsItemName("Band", ""));
            pemag.Inputs.Add(new DsItemName("Channel", "CH"));
            pemag.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));
            pemag.Outputs.Add(new DsItemName("Magnitude Error Average", "MAGNITUDE_ERROR", 0));            
            returnlist.AddRange(GenericRfvfsHandler("CDMA", pemag, out errorMessage));

            return returnlist;
        }

        /// <summary>
        /// Same shape again for the EVM data set, with its EVM average as the single output.
        /// </summary>
        public List<ResultItem> CdmaRfvfsEVMTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            DscData emavg = new DscData("EVM");
            emavg.Inputs.Add(new DsItemName("Band", ""));
            emavg.Inputs.Add(new DsItemName("Channel", "CH"));
            emavg.Inputs.Add(new DsItemName("Tx Power Expected", "TX_PWR_EXPECTED"));
            emavg.Outputs.Add(new DsItemName("EVM Average", "EVM", 0)); 
            returnlist.AddRange(GenericRfvfsHandler("CDMA", emavg, out errorMessage));

            return returnlist;
        }

        /// <summary>
        /// ACPR values are split across two data sets. ACPR_Summary supplies the band, channel and
        /// cell-power inputs used for naming, and ACPR_Detail supplies the four channel-power
        /// outputs. Data set N of one is paired with data set N of the other, so both must hold the
        /// same number of data sets.
        /// </summary>
        public List<ResultItem> CdmaRfvfsACPRTestHandler(out string errorMessage)
        {
            errorMessage = "";
            var returnlist = new List<ResultItem>();

            // This summary DscData has inputs only. It is read with GetInputs and never with
            // GetOutputs.
            DscData acpr_summary = new DscData("ACPR_Summary");
            acpr_summary.Inputs.Add(new DsItemName("Band", ""));
            acpr_summary.Inputs.Add(new DsItemName("Channel", "CH"));
            acpr_summary.Inputs.Add(new DsItemName("Cell Power", "CELL_PWR"));

            // This detail DscData has outputs only. Its values are read with GetOutputs, and the
            // names come from the summary inputs.
            DscData acpr_detail = new DscData("ACPR_Detail");
            acpr_detail.Outputs.Add(new DsItemName("Lower Alternate channel power", "LOWER_ALT_CH_PWR", -999));
            acpr_detail.Outputs.Add(new DsItemName("Lower Adjacent channel Power", "LOWER_ADJ_CH_PWR", -999));
            acpr_detail.Outputs.Add(new DsItemName("Upper Adjacent Channel Power", "UPPER_ADJ_CH_PWR", -999));
            acpr_detail.Outputs.Add(new DsItemName("Upper Alternate channel Power", "UPPER_ALT_CH_PWR", -999));

            errorMessage = "";
            // Both counts are read before either is checked. Each call overwrites errorMessage, so
            // after these two lines it holds the message from the detail lookup.
            int dataSetCountSummary = GetDataSetCount(acpr_summary.Name, out errorMessage);
            int dataSetCountDetail = GetDataSetCount(acpr_detail.Name, out errorMessage);
            // A negative count signals that the lookup failed. In that case the error is recorded
            // and no results are returned.
            if (dataSetCountSummary < 0) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
            // For example, 3 summary data sets and 2 detail data sets fail here with "(3) ...
            // (2)". If the summary count is valid and the detail lookup fails, the negative detail
            // count also ends up here.
            if (dataSetCountSummary != dataSetCountDetail)
            {
                errorMessage = string.Format("ACPR_SUMMARY dataSetCount ({0}) does not equal ACPR_DETAIL dataSetCount({1})", dataSetCountSummary, dataSetCountDetail);
                ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            // One pass per data-set index. A count of 0 skips the loop and returns an empty list
            // without recording any error.
            for (int dsn = 0; dsn < dataSetCountSummary; dsn++)
            {
                // The summary inputs must be loaded for this index before MakeName below reads
                // acpr_summary.Inputs. Any failure in the loop drops every result gathered from
                // earlier indices as well.
                GetInputs(acpr_summary, dsn, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                GetOutputs(acpr_detail, dsn, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                // Each pass reports one result per detail output. With 3 data sets and 4 outputs
                // that gives 12 items.
                foreach (DsItemName cl in acpr_detail.Outputs)
                {
                    // The name combines the summary inputs of this index with the output item, so
                    // results for different channels or bands get different names.
                    string cName = ParamName.MakeName("CDMA", "RFVFS", acpr_summary.Inputs, cl, "");
                    Report(returnlist, UniqueName, cName, cl.XmlResult, null, cl.LowerLimitOverride, cl.UpperLimitOverride);
                }
            }

            return returnlist;
        }

        /// <summary>
        /// Unlike the other CDMA handlers, a failure here is recorded in ParseErrorList and the
        /// partial results are discarded. The errorMessage is still passed out as well.
        /// </summary>
        public List<ResultItem> CdmaRfvfsCalVerificationTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            //Get RX Level
            DscData cu = new DscData("CDMA2000FTMRFCalVerification");
            cu.Inputs.Add(new DsItemName("Band", ""));
            cu.Inputs.Add(new DsItemName("Channel", "CH"));
            cu.Inputs.Add(new DsItemName("RX Chain", "RX_CHAIN_"));        
            cu.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL", null));
            returnlist.AddRange(GenericRfvfsHandler("CDMA", cu, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
                        
            return returnlist;
        }

        /// <summary>
        /// mod analysis
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> EdgeRfvfsModulationAnalysisTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();
            
            // Reads the same GSMPhaseAndFreqErr data set as GsmRfvfsPhaseAndFreqErrTestHandler,
            // but asks for EVM, origin offset and magnitude error instead of RMS phase error. Both
            // ask for average power and maximum frequency error.
            DscData gsmmod = new DscData("GSMPhaseAndFreqErr");
            gsmmod.Inputs.Add(new DsItemName("Mode", ""));
            gsmmod.Inputs.Add(new DsItemName("Band", ""));
            gsmmod.Inputs.Add(new DsItemName("Channel", "CH"));
            gsmmod.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL"));
            gsmmod.Outputs.Add(new DsItemName("avgTxPwr", "AVG_TX_PWR", null, null));
            gsmmod.Outputs.Add(new DsItemName("avgEVM", "EVM", 0));
            gsmmod.Outputs.Add(new DsItemName("avgOrigOffset", "OrigOffset", null, 1000));
            gsmmod.Outputs.Add(new DsItemName("maxFreqErr", "FREQ_ERROR", 0));
            gsmmod.Outputs.Add(new DsItemName("avgMagErr", "MAG_ERROR", -100, null));
            returnlist.AddRange(GenericRfvfsHandler("GSM", gsmmod, out errorMessage));

            return returnlist;
        }

        /// <summary>
        /// Reads BER per data set through GenericRfvfsHandler, then rewrites failing zero results
        /// whose source data shows no bits measured, so they are not mistaken for a perfect
        /// measurement.
        /// </summary>
        public List<ResultItem> EdgeRfvfsReferenceSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnList = new List<ResultItem>();

            DscData ser = new DscData("SER");
            ser.Inputs.Add(new DsItemName("Mode", ""));
            ser.Inputs.Add(new DsItemName("Band", ""));
            ser.Inputs.Add(new DsItemName("Channel", "CH"));
            ser.Inputs.Add(new DsItemName("Coding Scheme", ""));
            ser.Inputs.Add(new DsItemName("Fwd Link Power", "FWD_LINK_PWR"));
            ser.Outputs.Add(new DsItemName("BER", "BER", null, null));

            // The errorMessage from this call is not checked before the loop. If the call returns
            // nothing, the loop does nothing and that message is passed out unchanged.
            returnList.AddRange(GenericRfvfsHandler("GSM", ser, out errorMessage));

            //A system with no measurement at all returns a fail result with value 0, so it is reported as -9999 instead.
            //We check specifically in the source data that the number of bits received is 0.
            foreach (var v in returnList)
            {
                // Only items that both failed and carry exactly 0 are checked. A passing 0, or a
                // failing nonzero BER, is left untouched.
                if (v.Status == "FAIL" && v.Result == 0)
                {
                    Result result;
                    // The bit count is read from the BER data set of the item being checked (one
                    // item per data set). If it cannot be read, the parse error is recorded and
                    // every item from this test is dropped, not just the one being checked.
                    if (!TryGetOutputResult("BER", returnList.IndexOf(v), "Total Bits", out result, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    
                    // For example, with three items where item 1 is FAIL with 0, "Total Bits" is
                    // read from BER data set 1. If it is 0, the item becomes -9999 with the
                    // message. If it is nonzero, the item stays a failing 0.
                    if (result.Value == 0)
                    {
                        v.Result = -9999;
                        v.Message = "No BER measurement is available because DUT is not reporting any bits measured";
                    }
                }
            }
            return returnList;
        }
        
        /// <summary>
        /// Test Method for:
        /// VarFreq_GSM_Tx_Phase_Error_M30G_testplancase.txt
        /// VarFreq_GSM_Tx_Phase_Error_M70G_testplancase.txt
        /// VarFreq_GSM_Tx_Phase_Error_M90G_testplancase.txt
        /// VarFreq_GSM_Tx_Phase_Error_P30G_testplancase.txt  
        /// Since they are identical
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> GsmRfvfsPhaseAndFreqErrTestHandler(out string errorMessage)
        {   
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            // Reads average power, RMS phase error and maximum frequency error from
            // GSMPhaseAndFreqErr under the "GSM" tag.
            DscData gsmpfe = new DscData("GSMPhaseAndFreqErr");
            gsmpfe.Inputs.Add(new DsItemName("Mode", ""));
            gsmpfe.Inputs.Add(new DsItemName("Band", ""));
            gsmpfe.Inputs.Add(new DsItemName("Channel", "CH"));
            gsmpfe.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL"));            
            gsmpfe.Outputs.Add(new DsItemName("avgTxPwr", "AVG_TX_PWR", null, null));
            gsmpfe.Outputs.Add(new DsItemName("avgRMSPhErr", "RMS_ERROR", 0));
            gsmpfe.Outputs.Add(new DsItemName("maxFreqErr", "FREQ_ERROR", 0));
            returnlist.AddRange(GenericRfvfsHandler("GSM", gsmpfe, out errorMessage));
           
            return returnlist;
        }

        /// <summary> 
        /// Test Method for:
        /// VarFreq_GSM_RF_Cal_Verification_M30G_testplancase
        /// VarFreq_GSM_RF_Cal_Verification_M70G_testplancase
        /// VarFreq_GSM_RF_Cal_Verification_M90G_testplancase
        /// VarFreq_GSM_RF_Cal_Verification_P30G_testplancase
        /// Since they are identical
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> GsmRfvfsRfCalVerificationTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            // The receiver number comes from the test name and is added to the output item names.
            // An empty value stops the handler before any data set is read.
            string receiverMarker = GetRxNumberFromTestName();
            if (receiverMarker == "") { errorMessage = "Unable to find Rx number from Test " + ExtendedName; ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

            DscData rxcalver = new DscData("RxCalVerification");
            rxcalver.Inputs.Add(new DsItemName("Mode", ""));
            rxcalver.Inputs.Add(new DsItemName("Band", ""));
            rxcalver.Inputs.Add(new DsItemName("Channel", "CH"));
            rxcalver.Inputs.Add(new DsItemName("Fwd Link Power", "FWD_LINK_PWR"));
            // With a receiver marker of "2", the outputs are RX_LEVEL_RX2 and RX_ERROR_RX2, so
            // each receiver's results get their own names.
            rxcalver.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL_RX"+receiverMarker, null));
            rxcalver.Outputs.Add(new DsItemName("Rx Error", "RX_ERROR_RX" + receiverMarker, null));
            returnlist.AddRange(GenericRfvfsHandler("GSM", rxcalver, out errorMessage));
            
            return returnlist;
        }

        /// <summary>
        /// Test Method for:
        /// VarFreq_GSM_Tx_BurstTiming_M30G_testplancase
        /// VarFreq_GSM_Tx_BurstTiming_M70G_testplancase
        /// VarFreq_GSM_Tx_BurstTiming_M90G_testplancase       
        /// Since they are identical
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> GsmRfvfsBurstTimingTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();
            
            // Reads the time-mask judgement from GSMBurstTiming. If the first output item name
            // cannot be read, the handler tries a second one.
            DscData gsmburst = new DscData("GSMBurstTiming");
            gsmburst.Inputs.Add(new DsItemName("Mode", ""));
            gsmburst.Inputs.Add(new DsItemName("Band", ""));
            gsmburst.Inputs.Add(new DsItemName("Channel", "CH"));
            gsmburst.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL"));                
            gsmburst.Outputs.Add(new DsItemName("tempJudge_PVT", "TIME_MASK", 1, 1));
            returnlist.AddRange(GenericRfvfsHandler("GSM", gsmburst, out errorMessage));
            // Any error from the first attempt triggers the retry. A new DscData is built that
            // differs only in the output item name "tempJudge", and it still reports under
            // TIME_MASK.
            if (errorMessage != "")
            {
                //fall back to the older output name
                gsmburst = new DscData("GSMBurstTiming");
                gsmburst.Inputs.Add(new DsItemName("Mode", ""));
                gsmburst.Inputs.Add(new DsItemName("Band", ""));
                gsmburst.Inputs.Add(new DsItemName("Channel", "CH"));
                gsmburst.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL"));                
                gsmburst.Outputs.Add(new DsItemName("tempJudge", "TIME_MASK", 1, 1));
                // Results from the first attempt stay in returnlist, and these are appended after
                // them. The errorMessage passed out is the one from this second attempt.
                returnlist.AddRange(GenericRfvfsHandler("GSM", gsmburst, out errorMessage));
            } 
            return returnlist;
        }

        /// <summary>
        /// Test method for:
        /// VarFreq_GSM_Tx_PVT_Mod_M30G_testplancase
        /// VarFreq_GSM_Tx_PVT_Mod_M70G_testplancase
        /// VarFreq_GSM_Tx_PVT_Mod_M90G_testplancase
        /// VarFreq_GSM_Tx_PVT_Mod_P30G_testplancase        
        /// Since they are identical
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> GsmRfvfsORFSModTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            // The summary data set supplies mode, band, channel and Tx level for naming.
            // ORFS_Mod_Detail supplies one offset and one ORFS value per data set.
            DscData gsmmod = new DscData("ORFS_Mod_Summary");
            gsmmod.Inputs.Add(new DsItemName("Mode", ""));
            gsmmod.Inputs.Add(new DsItemName("Band", ""));
            gsmmod.Inputs.Add(new DsItemName("Channel", "CH"));
            gsmmod.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL_"));

            // The summary is read only at index 0. Every detail data set is therefore named with
            // that first summary's inputs.
            GetInputs(gsmmod, 0, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

            DscData gsmMods = new DscData("ORFS_Mod_Detail");
            gsmMods.Inputs.Add(new DsItemName("Offset", "OFFSET"));
            gsmMods.Outputs.Add(new DsItemName("ORFS_Mod", "ORFS_MOD", -100, null));
            // The loop count comes only from the detail data set. A count of 0 returns an empty
            // list with no parse error.
            int dataSetCount = GetDataSetCount(gsmMods.Name, out errorMessage);
            if (dataSetCount < 0) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
            for (int i = 0; i < dataSetCount; i++)
            {
                GetInputs(gsmMods, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                GetOutputs(gsmMods, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                // The name list is rebuilt on each pass: the summary inputs first, then the offset
                // input of the current detail data set. This way each offset produces a distinct
                // name from MakeGsmName.
                List<DsItemName> list = new List<DsItemName>();
                list.AddRange(gsmmod.Inputs); //add the level Input as we need it for the name
                list.AddRange(gsmMods.Inputs); //add the offset Input as we need it for the name
                foreach (DsItemName ri in gsmMods.Outputs)
                {
                    string name = ParamName.MakeGsmName(list, ri);
                    // Any failure in an earlier step of this pass has already returned an empty
                    // list. That discards results reported on previous passes too.
                    Report(returnlist, UniqueName, name, ri.XmlResult, null, ri.LowerLimitOverride, ri.UpperLimitOverride);                        
                }
            }
            return returnlist;
        }

        /// <summary>
        /// Test method for:
        /// VarFreq_GSM_Tx_PVT_Switch_M30G_testplancase
        /// VarFreq_GSM_Tx_PVT_Switch_M70G_testplancase
        /// VarFreq_GSM_Tx_PVT_Switch_M90G_testplancase
        /// VarFreq_GSM_Tx_PVT_Switch_P30G_testplancase        
        /// Since they are identical
        /// </summary>
        /// <returns></returns>
        public List<ResultItem> GsmRfvfsORFSSwTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            // Same summary/detail pairing as the modulation ORFS handler, but uses the
            // ORFS_Sw_Summary and ORFS_Sw_Detail data sets and their ORFS_SW outputs.
            DscData gsmmod = new DscData("ORFS_Sw_Summary");
            gsmmod.Inputs.Add(new DsItemName("Mode", ""));
            gsmmod.Inputs.Add(new DsItemName("Band", ""));
            gsmmod.Inputs.Add(new DsItemName("Channel", "CH"));
            gsmmod.Inputs.Add(new DsItemName("Tx Level", "TX_LEVEL"));                
            // Only summary data set 0 is read. Its mode, band, channel and Tx level name every
            // switching result below.
            GetInputs(gsmmod, 0, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

            DscData gsmMods = new DscData("ORFS_Sw_Detail");
            gsmMods.Inputs.Add(new DsItemName("Offset", "OFFSET"));
            gsmMods.Outputs.Add(new DsItemName("ORFS_Sw", "ORFS_SW", -100, null));
            // The loop count comes from the detail data set. A missing detail data set is
            // recorded as a parse error.
            int dataSetCount = GetDataSetCount(gsmMods.Name, out errorMessage);
            if (dataSetCount < 0) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
            for (int i = 0; i < dataSetCount; i++)
            {
                // The offset input is reloaded for each detail index, and the outputs for that
                // index are then read with GetOutputs.
                GetInputs(gsmMods, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                GetOutputs(gsmMods, i, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

                // As in the modulation handler, the summary inputs come first and the current
                // offset second, so results differ only by offset within one summary.
                List<DsItemName> list = new List<DsItemName>();
                list.AddRange(gsmmod.Inputs); //add the level Input as we need it for the name
                list.AddRange(gsmMods.Inputs); //add the offset Input as we need it for the name
                foreach (DsItemName ri in gsmMods.Outputs)
                {
                    string name = ParamName.MakeGsmName(list, ri);
                    Report(returnlist, UniqueName, name, ri.XmlResult, null, ri.LowerLimitOverride, ri.UpperLimitOverride);
                }
            }
            return returnlist;
        }

        /*****************************************************************************/
        /***************************** LTE ******************************************/
        /*******************************************************************************/
        [Obsolete("This method is obsolete - see New/Handlers/LteRfvfsMaxPowerHandler.cs",false)]
        List<ResultItem> LteRfvfsMaxPowerTestHandler(out string errorMessage)
        {
            // Reads average Tx power from LTE_MaxPower. On error it records a parse error and
            // returns an empty list.
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();
            DscData LTE_MaxPower = new DscData("LTE_MaxPower");
            LTE_MaxPower.Inputs.Add(new DsItemName("Band", "B"));
            LTE_MaxPower.Inputs.Add(new DsItemName("Channel", "CH"));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Mod", ""));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Start_RB", "RB"));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Num_RB", ""));
            LTE_MaxPower.Outputs.Add(new DsItemName("AvgTxPwr", "AVG_TX_PWR", null, null));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LTE_MaxPower, out errorMessage));
            if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
            
            return returnlist;
        }

        /// <summary>
        /// Reads UTRA ACLR and then E-UTRA ACLR from the same data set. Only a failure of the first
        /// read is recorded.
        /// </summary>
        [Obsolete("This method is obsolete - see New/Handlers/LteRfvfsAclrHandler.cs", false)]
        List<ResultItem> LteRfvfsAclrHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();
            DscData LTE_MaxPower = new DscData("UTRA ACLR");
            LTE_MaxPower.Inputs.Add(new DsItemName("Band", "B"));
            LTE_MaxPower.Inputs.Add(new DsItemName("Channel", "CH"));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Mod", ""));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Start_RB", "RB"));
            LTE_MaxPower.Inputs.Add(new DsItemName("UL_Num_RB", ""));
            LTE_MaxPower.Inputs.Add(new DsItemName("Offset", "OFFSET"));
            LTE_MaxPower.Outputs.Add(new DsItemName("UTRA ACLR", "UTRA_ACLR", null, 400));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LTE_MaxPower, out errorMessage));
            // If the UTRA read fails, the handler returns before the E-UTRA read is attempted.
            if (!string.IsNullOrEmpty(errorMessage)) { ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }
            // Only the outputs are replaced. The data set name and the six inputs are kept, so the
            // second call reads E_UTRA_ACLR from the same "UTRA ACLR" data set.
            LTE_MaxPower.Outputs = new List<DsItemName>();
            LTE_MaxPower.Outputs.Add(new DsItemName("E-UTRA ACLR", "E_UTRA_ACLR", null, 400));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LTE_MaxPower, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately
            return returnlist;
        }

        /// <summary>
        /// Reads five LTE Tx-quality data sets in turn. Each is keyed only by UL_Desc, and each has
        /// its error cleared, so a missing data set does not stop the remaining ones.
        /// </summary>
        [Obsolete("This method is obsolete - see New/Handlers/LteRfvfsTxQualityHandler.cs", false)]
        List<ResultItem> LteRfvfsTxQualityHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();
            // Frequency error is read first. The errorMessage is reset after every block, so this
            // handler always passes out an empty errorMessage.
            DscData LteRfvfsTxQuality = new DscData("Freq Error");
            LteRfvfsTxQuality.Inputs.Add(new DsItemName("UL_Desc", ""));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("AvgFreqErr", "AVG_FREQ_ERR", null, null));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LteRfvfsTxQuality, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately

            LteRfvfsTxQuality = new DscData("EVM");
            LteRfvfsTxQuality.Inputs.Add(new DsItemName("UL_Desc", ""));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("AvgEVM", "AVG_EVM", 0, null));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LteRfvfsTxQuality, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately

            LteRfvfsTxQuality = new DscData("Origin Offset");
            LteRfvfsTxQuality.Inputs.Add(new DsItemName("UL_Desc", ""));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("AvgOrigOffset", "AVG_ORIGIN_OFFSET", -200, null));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LteRfvfsTxQuality, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately

            // Spectrum flatness has four outputs, one per range pair, all read from the same data
            // sets.
            LteRfvfsTxQuality = new DscData("Spectrum Flatness");
            LteRfvfsTxQuality.Inputs.Add(new DsItemName("UL_Desc", ""));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("Spec Flat R1", "SPEC_FLAT_R1", -200, null));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("Spec Flat R2", "SPEC_FLAT_R2", -200, null));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("Spec Flat R12", "SPEC_FLAT_R12", -200, null));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("Spec Flat R21", "SPEC_FLAT_R21", -200, null));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LteRfvfsTxQuality, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately

            // Inband emissions is the last block, and the reset that follows it sets the
            // errorMessage this handler passes out.
            LteRfvfsTxQuality = new DscData("Inband Emissions");
            LteRfvfsTxQuality.Inputs.Add(new DsItemName("UL_Desc", ""));
            LteRfvfsTxQuality.Outputs.Add(new DsItemName("IBE_Worst_Margin", "IBE_WORST_MARGIN", null, 200));
            returnlist.AddRange(GenericRfvfsHandler("LTE", LteRfvfsTxQuality, out errorMessage));
            errorMessage = ""; //we squash this error here, because some tests will fail to find this item (in the TRA Test) legitimately

            return returnlist;
        }

        /// <summary>
        /// Reads the estimated-sensitivity outputs for one receiver. The receiver is chosen from
        /// the test name, and its marker is added to every output name.
        /// </summary>
        [Obsolete("This method is obsolete - see New/Handlers/LteRfvfsEstimatedSensitivityHandler.cs", false)]
        List<ResultItem> LteRfvfsEstimatedSensitivityTestHandler(out string errorMessage)
        {
            errorMessage = "";
            List<ResultItem> returnlist = new List<ResultItem>();

            //find receiver # (1,2,3,4,etc)
            string receiverMarker = GetRxNumberFromTestName();
            if (receiverMarker == "") { errorMessage = "Unable to find Rx number from Test " + ExtendedName; ParseErrorList.Add(new ParseError(ExtendedName, errorMessage)); return new List<ResultItem>(); }

            DscData LTE_EstimatedSensitivity = new DscData("LTE_EstimatedSensitivity");
            LTE_EstimatedSensitivity.Inputs.Add(new DsItemName("Band", "B"));
            LTE_EstimatedSensitivity.Inputs.Add(new DsItemName("Channel", "CH"));
            LTE_EstimatedSensitivity.Inputs.Add(new DsItemName("DL_Mod", ""));
            LTE_EstimatedSensitivity.Inputs.Add(new DsItemName("UL_Start_RB", "RB"));
            LTE_EstimatedSensitivity.Inputs.Add(new DsItemName("UL_Num_RB", ""));
            // Here the marker follows "_Rx", so a marker of "1" gives RX_LEVEL_Rx1, CTON_Rx1,
            // CTON_DELTA_Rx1 and SENSITIVITY_Rx1.
            LTE_EstimatedSensitivity.Outputs.Add(new DsItemName("Rx Level", "RX_LEVEL_Rx" + receiverMarker, null));
            LTE_EstimatedSensitivity.Outputs.Add(new DsItemName("CtoN ", "CTON_Rx" + receiverMarker, null, 100));
            LTE_EstimatedSensitivity.Outputs.Add(new DsItemName("CtoN_MaxtoMin_Delta", "CTON_DELTA_Rx" + receiverMarker, 0, null));
            LTE_EstimatedSensitivity.Outputs.Add(new DsItemName("Sensitivity", "SENSITIVITY_Rx" + receiverMarker, -200, null));
            // An error from this call is passed out but not added to ParseErrorList, and the
            // results are returned as they are.
            returnlist.AddRange(GenericRfvfsHandler("LTE", LTE_EstimatedSensitivity, out errorMessage));
            return returnlist;
        }
    }
}
