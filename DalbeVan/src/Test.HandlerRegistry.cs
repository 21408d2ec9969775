/*
 * Chooses, for each test, which result handler supplies its results, and runs it.
 * registerResultHandler reads Name, the technology from getTechnology and the IsRFVFS and IsNSVFS
 * flags of MyTestCollection, and stores one handler in getTestResults. getResults later builds a
 * TestRunner and calls that stored delegate only when none of the runner's handlers matched, so
 * registerResultHandler has to run first or the fallback finds nothing. ParseErrorList,
 * customParams, the Tds fields and the patterns are static and shared by every Test instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DalbeVan
{
    public partial class Test
    {
        /// <summary>
        /// Static, so parse errors from every test's getResults accumulate in one list; nothing
        /// here clears it.
        /// </summary>
        [XmlIgnore]
        public static List<ParseError> ParseErrorList = new List<ParseError>();

        //Signify Regular expressions looking for Connected names
        private static Regex ConnectedPattern = new Regex(@"Sub6_N\d+_\d+_Connected$");
        /// <summary>
        /// Unanchored, so "Sub6_N78_1_UnConnected_100MHz" matches anywhere in a name, with any text
        /// allowed after MHz.
        /// </summary>
        private static Regex UnconnectedPattern = new Regex(@"Sub6_N\d+_\d+_UnConnected_\d+MHz");
        /// <summary>
        /// \D* allows letters after the band number, so both "LTE_B3_Connected_V2" and
        /// "LTE_B41C_Connected_V2_Rx" match.
        /// </summary>
        private static Regex ConnectedCalV2Pattern = new Regex(@"LTE_B\d+\D*_Connected_V2.*$");
        /// <summary>
        /// Anchored at both ends, so only this exact name matches.
        /// </summary>
        private static Regex XOCalPattern = new Regex(@"^RFCal_QSC_XO_Coarse_DC_Cal$");
        
        /// <summary>
        /// These two are anchored at the start, so a name must begin with, say,
        /// "CDMA_BC0_Connected_V2" or "WCDMA_B1_Connected_V2", and WCDMA names cannot match the
        /// CDMA pattern.
        /// </summary>
        private static Regex CdmaConnectedPattern = new Regex(@"^CDMA_BC\d+_Connected_V2");
        private static Regex WcdmaConnectedPattern = new Regex(@"^WCDMA_B\d+_Connected_V2");
        /// <summary>
        /// Matches "TDSCDMA_B34_Connected" anywhere in a name, while the next pattern accepts only
        /// a bare name such as "TDSCDMA_B34".
        /// </summary>
        private static Regex TdScdmaConnectedPattern = new Regex(@"TDSCDMA_B\d+_Connected");
        private static Regex TdScdmaUnconnectedPattern = new Regex(@"^TDSCDMA_B\d+$");

        /// <summary>
        /// Static, so a value set while handling one test stays visible to every later test.
        /// </summary>
        [XmlIgnore]
        public static string TdsClpcChan = "";
        [XmlIgnore]
        public static string TdsClpcSeg = "";

        /// <summary>
        /// One dictionary for all tests: keys written by one test are seen by all of them.
        /// </summary>
        public static Dictionary<string, string> customParams = new Dictionary<string, string>();

        /// <summary>
        /// Shape of the handler methods registered below: they return result items and report
        /// problem text through the out parameter.
        /// </summary>
        private delegate List<ResultItem> getTestResultsDelegate(out string errorMessage);
        /// <summary>
        /// Public delegate with the same shape as the one above.
        /// </summary>
        public delegate List<ResultItem> GetQscResultSubHandler(out string errorMessage);

        #region Technology Variables
        [XmlIgnore]
        private static Dictionary<string, string> techs = new Dictionary<string, string>
        {
            {"GSM","GSM"},{"CDMA","CDMA"},
            {"WCDMA","WCDMA"},
            {"LTE","LTE"},
            {"TDS","TDSCDMA"},
            {"NR5G","NR5G"}
        };
        #endregion

        

        #region Setters/Getters
        /// <summary>
        /// Groups three path numbers; -999 marks an unset value, so a fresh instance equals only
        /// another unset one.
        /// </summary>
        private class PathInfoData
        {
            public int SignalPath;
            public int TxDevice;
            public int AntennaPath;
            public PathInfoData()
            {
                this.SignalPath = -999;
                this.TxDevice = -999;
                this.AntennaPath = -999;
            }
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                // Runtime types must match exactly, so an instance of a derived type never equals
                // a PathInfoData.
                if (this.GetType() != obj.GetType())
                    return false;
                PathInfoData other = (PathInfoData)obj;
                return (this.SignalPath == other.SignalPath) && (this.TxDevice == other.TxDevice) && (this.AntennaPath == other.AntennaPath);
            }
        }
        #endregion

        /// <summary>
        /// Handler shape that takes a DataSetCollection instead of returning an error message.
        /// </summary>
        private delegate List<ResultItem> DscHandler(DataSetCollection dsc);

        public void registerResultHandler()
        {
            // Read once up front, although only the FTM_RF_IQ_CAPTURE and NR5G cases use it.
            string technology = getTechnology();

            // A case whose conditions all fail leaves getTestResults as it was, so that test gets
            // no new handler from this call; only the default case covers names not listed.
            switch (Name)
            {
                case "QSC":
                    // QSC and XO_Cal_Pulse_v2 register their handlers without checking any flag.
                    getTestResults = QscTestHandler;
                    break;
                case "XO_Cal_Pulse_v2":
                    getTestResults = XoCalPulseV2TestHandler;
                    break;
                // For any technology other than these three, getTestResults is left unchanged.
                case "NR5G_MaxPower":
                    switch (technology)
                    {
                        case "NR5GMMW":
                            getTestResults = NR5GMaxPowerHandler;
                            break;
                        case "NR5GSUB6":
                            getTestResults = NR5GSUB6MaxPowerTestHandler;
                            break;
                        case "NR5GSUB6_RFVFS":
                            getTestResults = NR5GSUB6RfvfsMaxPowerTestHandler;
                            break;
                    }
                    break;
                case "LTE_MaxPower":
                    // IsNSVFS is tested first, so a collection with both flags gets the NSVFS
                    // handler, and one with only IsRFVFS gets no new handler.
                    if (MyTestCollection.IsNSVFS)
                        getTestResults = LteNsvfsMaxPwrTestHandler;
                    else if (!MyTestCollection.IsRFVFS)
                        getTestResults = LteMaxPowerTestHandler;
                    break;
                case "LTE_TxQuality":
                    //Only NSVFS tests are in RFVFS file
                    if (!MyTestCollection.IsRFVFS)
                        getTestResults = LteTxQualityTestHandler;
                    break;
                case "LTE_ACLR":
                    // This case and LTE_RFCalVerification register only when neither flag is set.
                    if (!MyTestCollection.IsNSVFS && !MyTestCollection.IsRFVFS)
                        getTestResults = LteAclrTestHandler;
                    break;
                case "LTE_RFCalVerification":
                    if (!MyTestCollection.IsNSVFS && !MyTestCollection.IsRFVFS)
                        getTestResults = LteRFCalVerificationHandler;
                    break;
                case "QSEQ_Exception":
                    // QSEQ_Exception maps to the NR5G handler for every technology and flag.
                    getTestResults = Nr5gQseqExceptionHandler;
                    break;
                case "WCDMA_MinOutputPower":
                    // In most WCDMA cases either flag selects the RFVFS-side handler, and where
                    // there is no else branch, a run with neither flag gets no new handler.
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsMinPowerTestHandler;
                    else
                        getTestResults = WcdmaMinPowerTestHandler;
                    break;
                case "WCDMA_EVM":
                    // WCDMA_EVM, FTM_TxPower, Sensitivity and UplinkILPC have no handler for runs
                    // without either flag, so those runs keep the previous delegate.
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsEvmTestHandler;
                    break;
                case "WCDMA_FrequencyError":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsFreqErrorTestHandler;
                    else
                        getTestResults = WcdmaFreqErrorTestHandler;
                    break;
                case "WCDMA_ACLR":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsAclrTestHandler;
                    else
                        getTestResults = WcdmaAclrTestHandler;

                    break;
                case "WCDMA_MaxOutputPower":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsMaxPowerTestHandler;
                    else
                        getTestResults = WcdmaMaxPowerTestHandler;

                    break;
                case "WCDMA_PCDE":
                    // PCDE, spectrum emission mask and occupied bandwidth register only for NSVFS;
                    // IsRFVFS alone is not enough.
                    if (MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsPCDETestHandler;
                    break;
                case "WCDMA_SpectrumEmissionMask":
                    if (MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsSEMTestHandler;
                    break;
                case "WCDMA_OccupiedBandwidth":
                    if (MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsOBWTestHandler;
                    break;
                case "WCDMA_FTM_TxPower":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsFtmPowerTestHandler;

                    break;
                case "WCDMA_ModulationAnalysis":
                    // The reverse of the cases around it: modulation analysis registers only when
                    // neither flag is set.
                    if (!MyTestCollection.IsRFVFS && !MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaEvmTestHandler;

                    break;
                case "WCDMA_Sensitivity":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsSensitivityTestHandler;
          
                    break;
                case "WCDMA_RFCalVerification":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaRfvfsRFCalVerificationTestHandler;
                    else
                        getTestResults = WcdmaRFCalVerificationTestHandler;
                    break;
                case "WCDMA_UplinkILPC":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = WcdmaUplinkIlpcTestHandler;
                    break;
                case "FTM_RF_IQ_CAPTURE":
                    // The technology picks the handler family; WCDMA, CDMA and TDSCDMA look only
                    // at IsRFVFS, so an NSVFS-only run takes their other handler.
                    if (technology == "WCDMA")
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = WcdmaRfvfsEstimatedSensitivityTestHandler;
                        else
                            getTestResults = WcdmaEstimatedSensitivityTestHandler;
                    }
                    else if (technology == "CDMA")
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = CdmaRfvfsEstimatedSensitivityTestHandler;
                        else
                            getTestResults = CdmaEstimatedSensitivityTestHandler;
                    }
                    else if (technology == "GSM")
                    {
                        // GSM uses the same handler whatever the flags.
                        getTestResults = GsmEstimatedSensitivityTestHandler;
                    }
                    else if(technology == "LTE")
                    {
                        // An RFVFS LTE run gets no new handler here.
                        if (!MyTestCollection.IsRFVFS)
                            getTestResults = LteEstimatedSensitivity;
                    }
                    else if (technology == "TDSCDMA")
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = TdsRfvfsEstSensitivityTestHandler;
                        else
                            getTestResults = TdsEstimatedSensitivityTestHandler;
                    }
                    else
                    {
                        // Any other technology string, including the NR5G ones, falls back to the
                        // overall result.
                        getTestResults = OverallResultHandler;
                    }
                    break;
                case "CDMA2000MeasureOutputPower":
                    // Most CDMA names register only in RFVFS runs; NoLogs max power, min power and
                    // waveform quality register only outside RFVFS, and ACPR and cal verification
                    // register in both.
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsMaxPowerTestHandler;
                    break;
                case "CDMA_Rho":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsRhoTestHandler;
                    break;
                case "CDMA_FreqError":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsFreqErrorTestHandler;
                    break;
                case "CDMA_CarrierFT":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsCarrierFeedTestHandler;
                    break;
                case "CDMA_PhaseError":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsPhaseErrorTestHandler;
                    break;
                case "CDMA_MagError":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsMagErrorTestHandler;
                    break;
                case "CDMA_EVM":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsEVMTestHandler;
                    break;
                case "CDMA2000MaxPwrNoLogs":
                    if (!MyTestCollection.IsRFVFS)
                        getTestResults = CdmaMaxPowerTestHandler;
                    break;
                case "CDMA2000MinControlledOutputPower":
                    if (!MyTestCollection.IsRFVFS)
                        getTestResults = CdmaMinPowerTestHandler;
                    break;
                //CDMA Reciever Sensativity
                case "CDMA2000ReceiverSensitivity":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsReceiverSensitivityTestHandler;
                    break;
                case "CDMA2000WaveFormQuality":
                    if (!MyTestCollection.IsRFVFS)
                        getTestResults = CdmaWaveFormQualityTestHandler;
                    break;
                case "CDMA2000ACPR":
                    // Outside RFVFS, ACPR maps to the spurious emissions handler.
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsACPRTestHandler;
                    else
                        getTestResults = CdmaSpuriousEmissionsTestHandler;
                    break;
                case "CDMA2000FTMRFCalVerification":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = CdmaRfvfsCalVerificationTestHandler;
                    else
                        getTestResults = CdmaRFCalVerificationTestHandler;
                    break;
                case "TDSCDMA_MaxPwr":
                    // Every TDSCDMA case tests only IsRFVFS, never IsNSVFS.
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = TdsRfvfsMaxPowerTestHandler;
                    else
                        getTestResults = TdsMaxPwrTestHandler;
                    break;
                case "TDSCDMA_MinPwr":
                    if (!MyTestCollection.IsRFVFS)
                        getTestResults = TdsMinPwrTestHandler;
                    break;
                case "TDSCDMA_OriginOffset":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = TdsRfvfsTxOriginOffsetTestHandler;
                    break;
                case "TDSCDMA_RFCalVerification":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = TdsRfvfsRFCalVerificationTestHandler;
                    else
                        getTestResults = TdsRFCalVerificationTestHandler;
                    break;
                case "TDSCDMA_RxSens":
                    if (MyTestCollection.IsRFVFS)
                        getTestResults = TdsRfvfsRxSensTestHandler;
                    break;
               case "TDSCDMA_TxCLPC":
                   if (MyTestCollection.IsRFVFS)
                        getTestResults = TdsRfvfsUplinkClpcTestHandler;
                    break;
                case "TDSCDMA_TxQuality":
                    //TxFreqErr, TxPhaseErr, TxModAnalysis_EVM, TxACLR
                    if (ExtendedName.Contains("TDS TxFreqErr"))
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = TdsRfvfsTxFreqErrTestHandler;
                        else
                            getTestResults = TdsTxFreqErrTestHandler;
                    }
                    else if (ExtendedName.Contains("TDS TxPhaseErr"))
                    {
                        // Phase error and ACLR have only RFVFS handlers, so other runs keep the
                        // previous delegate.
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = TdsRfvfsTxPhaseErrTestHandler;
                    }
                    else if (ExtendedName.Contains("TDS TxModAnalysis_EVM"))
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = TdsRfvfsModAnalysisTestHandler;
                        else
                            getTestResults = TdsTxModAnalysisEVMTestHandler;
                    }
                    else if (ExtendedName.Contains("TDS TxACLR"))
                    {
                        if (MyTestCollection.IsRFVFS)
                            getTestResults = TdsRfvfsAclrTestHandler;
                    }
                    else
                    {
                        // Names matching none of the four markers use the generic TxQuality
                        // handler, and only outside RFVFS.
                        if (!MyTestCollection.IsRFVFS)
                            getTestResults = TdsTxQualityTestHandler;
                    }
                    break;
                case "EDGEReferenceSensitivity":
                    // EDGE reference sensitivity registers only when either flag is set.
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = EdgeRfvfsReferenceSensitivityTestHandler;
                    break;
                case "GSMPhaseAndFreqErr":
                         if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                         {
                                // An exact comparison, unlike the Contains checks above, so "EDGE
                                // Modulation Analysis v2" would take the GSM handler.
                                if(ExtendedName == "EDGE Modulation Analysis")
                                    getTestResults = EdgeRfvfsModulationAnalysisTestHandler;
                                else
                                    getTestResults = GsmRfvfsPhaseAndFreqErrTestHandler;
                         } 
                         else
                             getTestResults = GsmPhaseAndFreqErrTestHandler;
                         break;
                case "GSMBurstTiming":
                         if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                                getTestResults = GsmRfvfsBurstTimingTestHandler;
                         else
                                getTestResults = GsmBurstTimingTestHandler;
                        break;
                // The Rx0, Rx1 and plain names share the same pair of handlers.
                case "RFCalVerification_Rx0":
                case "RFCalVerification_Rx1":
                case "RFCalVerification":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = GsmRfvfsRfCalVerificationTestHandler;
                    else
                        getTestResults = GsmRFCalVerificationTestHandler;
                    break;
                case "GSMORFSSw":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = GsmRfvfsORFSSwTestHandler;
                    else
                        getTestResults = GsmORFSSwTestHandler;
                    break;
                case "GSMORFSMod":
                    if (MyTestCollection.IsRFVFS || MyTestCollection.IsNSVFS)
                        getTestResults = GsmRfvfsORFSModTestHandler;
                    else
                        getTestResults = GsmORFSModTestHandler;
                    break;
                case "GSM_Frame_Sweep_Cal":
                    // The three GSM calibration names register without checking either flag.
                    getTestResults = GsmV5CalC0FBRx;
                    break;
                case "GSM_Rx_Cal":
                    getTestResults = GsmRxCalHandler;
                    break;
                case "GSM_Linear_Tx_Cal":
                    getTestResults = GsmLinearTxCalHandler;
                    break;
                case "NR5G_MinPower":
                    // The NR5G names branch on the technology string rather than on the collection
                    // flags.
                    if (technology == "NR5GSUB6_RFVFS")
                        getTestResults = NR5GSUB6RfvfsMinPowerTestHandler;
                    else
                        getTestResults = NR5GSUB6MinPowerTestHandler;
                    break;
                case "NR5G_TxMod":
                    if (technology == "NR5GSUB6_RFVFS")
                        getTestResults = NR5GSUB6RfvfsTxModTestHandler;
                    else
                        getTestResults = NR5GSUB6TxModTestHandler;
                    break;
                case "NR5G_TxOBW":
                    // With the RFVFS technology, OBW and SEM fall back to the overall result.
                    if (technology == "NR5GSUB6_RFVFS")
                        getTestResults = OverallResultHandler;
                    else
                        getTestResults = NR5GSUB6OBWTestHandler;
                    break;
                case "NR5G_TxACLR":
                    // ACLR registers for every technology except NR5GSUB6_RFVFS.
                    if (technology != "NR5GSUB6_RFVFS")
                        getTestResults = NR5GSUB6AclrTestHandler;
                    break;
                case "NR5G_TxSEM":
                    if (technology == "NR5GSUB6_RFVFS")
                        getTestResults = OverallResultHandler;
                    else
                        getTestResults = NR5GSUB6TxSEMTestHandler;
                    break;
                case "NR5G_RFCalVerification":
                    if (technology == "NR5GSUB6_RFVFS")
                    {
                        // Any ExtendedName containing "_Rx", such as "NR5G_n78_Rx0", selects the
                        // receive-side handler.
                        if(ExtendedName.Contains("_Rx"))
                            getTestResults = NR5GSUB6RfvfsRfCalVerificationRxTesthandler;
                        else
                            getTestResults = NR5GSUB6RfvfsRfCalVerificationTestHandler;
                    }
                    else
                        getTestResults = NR5GRFCalVerificationTestHandler;
                    break;
                case "NR5G_EstimatedSensitivity":
                    if (technology == "NR5GSUB6_RFVFS")
                        getTestResults = NR5GSUB6RfvfsEstSensitivityTesthandler;
                    else
                        getTestResults = NR5GEstimatedSensitivityTestHandler;
                    break;
                default:
                    // Names not listed above report only the overall result.
                    getTestResults = OverallResultHandler;
                    break;
            }

        }
        /// <summary>
        /// Runs TestRunner's handlers first. The registered handler is invoked only when none of them
        /// matched. A QSPR exception message switches to the overall result. Handler results are appended
        /// after the ones Run returned.
        /// </summary>
        public List<ResultItem> getResults(out string errorMessage)
        {
            errorMessage = string.Empty;
            string xErrorMessage = string.Empty;
            List<ResultItem> results = new List<ResultItem>();
            TestRunner runner = new TestRunner(this);
            ParseError parseError = null;
            // Run assigns results through its out parameter, replacing the list created above, so
            // the handler branch appends to the list Run returned.
            bool handlerMatched = runner.Run(out results, out parseError);
            if(!handlerMatched)
            {
                // With no registered delegate, only the runner's results are returned and
                // errorMessage stays empty.
                if (getTestResults != null)
                {
                    // A non-empty QsprExceptionMessage routes to OverallResultHandler, whose error
                    // text is not copied into errorMessage.
                    if(string.IsNullOrEmpty(QsprExceptionMessage))
                    {
                        results.AddRange(getTestResults.Invoke(out xErrorMessage));

                        // errorMessage starts empty, so a handler message "bad" becomes
                        // Environment.NewLine + "bad".
                        if (xErrorMessage != string.Empty)
                            errorMessage = errorMessage + Environment.NewLine + xErrorMessage;
                    }
                    else
                    {
                        results.AddRange(OverallResultHandler(out xErrorMessage));
                    }
                }
            }
            else
            {
                // When a runner handler matched, its parse error, if any, goes into the shared
                // list and its message replaces errorMessage; the registered delegate is not
                // called.
                if(parseError != null)
                {
                    ParseErrorList.Add(parseError);
                    errorMessage = parseError.Message;
                }
            }

            return results;
        }
    }
}
