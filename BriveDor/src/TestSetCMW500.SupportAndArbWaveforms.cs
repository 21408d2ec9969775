/*
 * Turns RF band names into signal types, records which technologies the test set's installed
 * options allow, and polls instrument status queries until a measurement or the generator reaches
 * an expected state. It also checks the instrument's waveform folder for an ARB file, fills
 * ArbWaveformMap with the table of virtual waveform names, and loads a one-point power correction
 * for a channel. IsTestingSupported only reads the flags that DetermineWhatTestingIsSupported
 * sets, so its answers for those technologies reflect the last options scan.
 * PowerMeterSetBandAndCalFactor turns a channel into a frequency, builds an 8960-style correction
 * and converts it before writing it to the instrument.
 */
using ZendaZa;
namespace BriveDor
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using Pritatro.NexTestEquipment.TestSet;
    using Pritatro.DraleBex.Conversions;

    public partial class TestSetCMW500 : TestSet, ZendaZa.IPowerMeter, ZendaZa.IRfSignalGenerator, ZendaZa.IRfSignalAnalyzer
    {
        /// <summary>
        /// Tests the band name against a fixed series of checks, and the first one that matches
        /// decides the result. The checks down to WLAN are case-sensitive substring tests, so
        /// "GSM850" gives GSM. The rest are exact comparisons with RfBand names. A null rfBand
        /// throws NullReferenceException at the first Contains call.
        /// </summary>
        public static SignalType ConvertRfBandToSignalType(string rfBand)
        {
            // Stays DO_NOT_CARE when no branch matches, so an unrecognised name is not an error
            // here.
            SignalType signalType = SignalType.DO_NOT_CARE;
            // "WCDMA" and "TDSCDMA" both contain "CDMA", so they must be tested before the CDMA
            // branch. Otherwise they would map to CDMA2000.
            if (rfBand.Contains("WCDMA"))
            {
                signalType = SignalType.WCDMA;
            }
            else if (rfBand.Contains("TDSCDMA"))
            {
                signalType = SignalType.TD_SCDMA;
            }
            else if (rfBand.Contains("CDMA"))
            {
                signalType = SignalType.CDMA2000;
            }
            else if (rfBand.Contains("GSM"))
            {
                signalType = SignalType.GSM;
            }
            else if (rfBand.Contains("LTE_BC"))
            {
                // Replace removes every "LTE_BC" wherever it appears, and the remaining text is
                // parsed. "LTE_BC40" leaves "40", which falls in the 33 to 44 range and gives
                // LTE_TDD. "XLTE_BC3" leaves "X3", which does not parse.
                int band;
                // The band number follows LTE_BC, as in "LTE_BC3" giving 3. A name with nothing
                // numeric after it returns UNKNOWN rather than throwing.
                if (Int32.TryParse(rfBand.Replace("LTE_BC", ""), out band) == false)
                {
                    // A remainder that does not parse returns DO_NOT_CARE, the same result as a
                    // name that matches no branch.
                    return SignalType.DO_NOT_CARE;
                }
                // Bands 1 to 32 are LTE-FDD and 33 to 44 are LTE-TDD. Zero, negatives such as
                // "LTE_BC-3" and anything above 44 throw, unlike unparsable names, which return
                // UNKNOWN.
                if ( (band >= 1) &&(band <= 32) )
                {
                    signalType = SignalType.LTE_FDD;
                }
                else if ( (band >= 33) && (band <= 44) )
                {
                    signalType = SignalType.LTE_TDD;
                }
                else
                {
                    // Thrown as a plain Exception, so callers have to catch Exception to handle an
                    // out-of-range band number.
                    throw new Exception("Invalid band sent to ConvertRfBandToSignalType (in Pritatro.NextestEquipment solution, RfCorrection.cs), Please check for supported band");
                }
            }
            else if (rfBand.Contains("WLAN"))
            {
                signalType = SignalType.WLAN;
            }
            else if (rfBand == RfBand.DOCSIS31LL.ToString())
            {
                signalType = SignalType.DOCSIS31;
            }
            else if (rfBand == RfBand.DOCSIS30.ToString())
            {
                signalType = SignalType.DOCSIS30;
            }
            else if (rfBand == RfBand.NONE.ToString())
            {
                signalType = SignalType.LAND;
            }
            else if (rfBand == RfBand.DAB.ToString())
            {
                // DAB, TERRIL, CMMB_T and CMMB_I all give CMMB_T, and SATELLITE_I and SATELLITE_S
                // both give SATELLITE_I below, so more than one band shares a signal type.
                signalType = SignalType.CMMB_T;
            }
            else if (rfBand == RfBand.TERRIL.ToString())
            {
                signalType = SignalType.CMMB_T;
            }
            else if (rfBand == RfBand.CMMB_T.ToString())
            {
                signalType = SignalType.CMMB_T;
            }
            else if (rfBand == RfBand.CMMB_I.ToString())
            {
                signalType = SignalType.CMMB_T;
            }
            else if (rfBand == RfBand.SATELLITE_I.ToString())
            {
                signalType = SignalType.SATELLITE_I;
            }
            else if (rfBand == RfBand.SATELLITE_S.ToString())
            {
                signalType = SignalType.SATELLITE_I;
            }

            return signalType;
        }

        /// <summary>
        /// Rebuilds all eight capability flags from the installed option list. Each flag is first
        /// cleared, so a second call never keeps a flag left over from an earlier scan.
        /// </summary>
        private void DetermineWhatTestingIsSupported()
        {
            IsCdmaTestingSupported = false;
            IsWcdmaTestingSupported = false;
            IsGsmTestingSupported = false;
            IsLteFddTestingSupported = false;
            IsLteTddTestingSupported = false;
            IsWimaxTestingSupported = false;
            IsTdscdmaTestingSupported = false;
            IsTdscdmaHspaTestingSupported = false;

            // Each option string has its newlines removed and is then compared exactly with the
            // option codes. Any other difference in case or spacing leaves the flag false.
            // Duplicate entries only set the same flag again.
            foreach (var capability in GetOptions())
            {
                var tempHolder = capability.Replace("\n", "");
                if (tempHolder == "KM800") { IsCdmaTestingSupported = true; }
                if (tempHolder == "KM500") { IsLteFddTestingSupported = true; }
                if (tempHolder == "KM550") { IsLteTddTestingSupported = true; }
                if (tempHolder == "KM400") { IsWcdmaTestingSupported = true; }
                if (tempHolder == "KM200") { IsGsmTestingSupported = true; }
                if (tempHolder == "KM700") { IsWimaxTestingSupported = true; }
                if (tempHolder == "KM750") { IsTdscdmaTestingSupported = true; }
                if (tempHolder == "KM751") { IsTdscdmaHspaTestingSupported = true; }
            }
            // An LTE-FDD option also turns on LTE-TDD support, even when the LTE-TDD code is
            // absent from the list.
            if (IsLteFddTestingSupported)
            {
                IsLteTddTestingSupported = true;
            }

            // These log lines report each flag after the scan. The TraceEventType name is joined
            // onto the message text itself.
            Torlalio.Log.Debug("Startup", "Status of testing capability on this R&S CMW500 test set based on CMW licensed options, loaded CMW firmware, installed CMW hardware and NexTest driver version:" + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("CDMA testing capability on this R&S CMW500 = {0}", IsCdmaTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("WCDMA testing capability on this R&S CMW500 = {0}", IsWcdmaTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("GSM testing capability on this R&S CMW500 = {0}", IsGsmTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("LTE-FDD testing capability on this R&S CMW500 = {0}", IsLteFddTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("LTE-TDD testing capability on this R&S CMW500 = {0}", IsLteTddTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("TD-SCDMA testing capability on this R&S CMW500 = {0}", IsTdscdmaTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("TD-SCDMA HSPA testing capability on this R&S CMW500 = {0}", IsTdscdmaHspaTestingSupported) + TraceEventType.Start.ToString());
            Torlalio.Log.Debug("Startup", string.Format("WIMAX testing capability on this R&S CMW500 = {0}", IsWimaxTestingSupported) + TraceEventType.Start.ToString());
        }

        /// <summary>
        /// Answers from the option flags for licensed technologies and with a fixed true for the
        /// listed non-licensed types. Any type that reaches the end returns false. The order
        /// matters: LTE is settled first, then the three Conversion family checks in CDMA, WCDMA,
        /// GSM order, then the explicit list.
        /// </summary>
        private bool IsTestingSupported(SignalType signalType)
        {
            switch (signalType)
            {
                case SignalType.LTE_FDD:
                    return IsLteFddTestingSupported;
                case SignalType.LTE_TDD:
                    return IsLteTddTestingSupported;
            }
            // A type that more than one family check accepts gets the flag of the first family
            // that matches, in the order CDMA, WCDMA, GSM.
            if (Conversion.DoesSignalTypeHaveCdma(signalType))
                return IsCdmaTestingSupported;
            if (Conversion.DoesSignalTypeHaveWcdma(signalType))
                return IsWcdmaTestingSupported;
            if (Conversion.DoesSignalTypeHaveGsm(signalType))
                return IsGsmTestingSupported;
            switch (signalType)
            {
                // Of the TD-SCDMA flags, only IsTdscdmaTestingSupported is read.
                // IsTdscdmaHspaTestingSupported and IsWimaxTestingSupported are set by the options
                // scan but not consulted in this method.
                case SignalType.TD_SCDMA:
                    return IsTdscdmaTestingSupported;
                // These types return true whatever options are installed.
                case SignalType.DOCSIS30:
                    return true;
                case SignalType.DOCSIS31:
                    return true;
                case SignalType.WLAN:
                    return true; // Required to do CW QC corr. cal.
                case SignalType.MEDSonly:
                    return true; // Required to do CW QC corr. cal.
                case SignalType.DO_NOT_CARE:
                    return true; // Required to do CW QC corr. cal.
                case SignalType.LAND:
                    return true;
                case SignalType.MEDSdata:
                    return true; // Required to do CW QC corr. cal.
            }
            return false;
        }

        // True if the expected state was detected before the timeout
        private bool WaitForOperation(OperationType operation, int timeout)
        {
            // Polls one status query until its reply equals the expected text or the timeout in
            // milliseconds runs out. It returns false on timeout rather than throwing, so callers
            // must check the result.
            string strQuery = string.Empty;
            string strExpectedResponse = string.Empty;
            string strResponse = string.Empty;
            Boolean success = false;
            var sw = new Stopwatch();

            // The Running and Done variants of each measurement send the same query. Only the
            // expected reply set in the next switch tells them apart.
            switch (operation)
            {
                case OperationType.GprfPowerMeasurementRunning:
                    strQuery = "FETC:GPRF:MEAS:POWer:STAT?";
                    break;
                case OperationType.GprfPowerMeasurementDone:
                    strQuery = "FETC:GPRF:MEAS:POWer:STAT?";
                    break;
                case OperationType.GprfGeneratorTurnOn:
                    strQuery = "SOUR:GPRF:GEN1:STAT?";
                    break;
                case OperationType.GsmEvaluationMeasurementRunning:
                    strQuery = "FETC:GSM:MEAS:MEV:STAT?";
                    break;
                case OperationType.GsmEvaluationMeasurementDone:
                    strQuery = "FETC:GSM:MEAS:MEV:STAT?";
                    break;
                case OperationType.WcdmaEvaluationMeasurementRunning:
                    strQuery = "FETC:WCDM:MEAS:MEV:STAT?";
                    break;
                case OperationType.WcdmaEvaluationMeasurementDone:
                    strQuery = "FETC:WCDM:MEAS:MEV:STAT?";
                    break;
                case OperationType.CdmaEvaluationMeasurementRunning:
                    strQuery = "FETC:CDMA:MEAS:MEV:STAT?";
                    break;
                case OperationType.CdmaEvaluationMeasurementDone:
                    strQuery = "FETC:CDMA:MEAS:MEV:STAT?";
                    break;
                case OperationType.LteEvaluationMeasurementRunning:
                    strQuery = "FETC:LTE:MEAS:MEV:STAT?";
                    break;
                case OperationType.LteEvaluationMeasurementDone:
                    strQuery = "FETC:LTE:MEAS:MEV:STAT?";
                    break;
                case OperationType.GprfIqMeasurementRunning:
                    strQuery = "FETC:GPRF:MEAS:IQR:STAT?";
                    break;
                case OperationType.GprfIqMeasurementDone:
                    strQuery = "FETC:GPRF:MEAS:IQR:STAT?";
                    break;
            }

            // Expected replies include the trailing newline because the raw Read result is
            // compared exactly and case-sensitively, with no trimming.
            switch (operation)
            {
                case OperationType.GprfPowerMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.GprfPowerMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
                case OperationType.GprfGeneratorTurnOn:
                    strExpectedResponse = "ON\n";
                    break;
                case OperationType.GsmEvaluationMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.GsmEvaluationMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
                case OperationType.WcdmaEvaluationMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.CdmaEvaluationMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.LteEvaluationMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.WcdmaEvaluationMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
                case OperationType.CdmaEvaluationMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
                case OperationType.LteEvaluationMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
                case OperationType.GprfIqMeasurementRunning:
                    strExpectedResponse = "RUN\n";
                    break;
                case OperationType.GprfIqMeasurementDone:
                    strExpectedResponse = "RDY\n";
                    break;
            }

            Torlalio.Log.Debug("Wait for Op", string.Format("Waiting for operation '{0}' with timeout of {1}msec...",
                operation, timeout) + TraceEventType.Information);
            // The stopwatch starts after the log call, so the logging time does not count against
            // the timeout.
            sw.Start();

            // A do-while sends at least one query even when timeout is zero or negative. The
            // elapsed time is checked only after each sleep, so the wait can run past the timeout
            // by up to one 50 ms sleep plus one query. With a timeout of 1000 and fast replies,
            // that comes to roughly twenty polls.
            do
            {
                    strResponse = Read(strQuery);
                    if (strResponse == strExpectedResponse)
                {
                    success = true;
                }
                else
                {
                    // The sleep happens only on a mismatch, so a match ends the loop at once
                    // without an extra delay.
                    Thread.Sleep(50);
                }
            } while ((!success) && (sw.ElapsedMilliseconds < timeout));

            if(success)
                Torlalio.Log.Debug("Wait for Op", string.Format("Operation '{0}' has been detected.", operation) + TraceEventType.Information);
            else
                Torlalio.Log.Debug("Wait for Op", string.Format("Timed out waiting for operation '{0}'.", operation) + TraceEventType.Warning);

            return success;
        }

        /// <summary>
        /// Reads the catalog of the fixed waveform folder and looks for the file name between a
        /// double quote and ".wv,". For "CDMA_DL" the search text is "\"CDMA_DL.wv,". The name is
        /// passed without its extension.
        /// </summary>
        private bool IsArbFileLoadedOnHardDrive(string arbWaveformFile)
        {
            string cat = Read("MMEM:CAT? 'D:\\Rohde-Schwarz\\CMW\\Data\\waveform'");
            if (!cat.Contains('"' + arbWaveformFile + ".wv,"))
            {
                string e = "Arb file " + arbWaveformFile + ".wv not on hard drive D:\\Rohde-Schwarz\\CMW\\Data\\waveform, can't start test!";
                Torlalio.Log.Error("ARB", e);
                // When the entry is missing, the error is logged and an exception is thrown, so
                // the method never returns false.
                throw new Exception(e);
            }
            // This line is reached only when the longer search text matched, and that text
            // contains the bare name, so the result here is always true.
            return cat.Contains(arbWaveformFile);
        }

        /// <summary>
        /// Fills ArbWaveformMap with entries keyed by their virtual name. Each entry takes the
        /// virtual name, the file name on the instrument, the file type, a description text, the
        /// AWGN flag and a segment number, in that order. Several virtual names point to the same
        /// file and differ only in segment or description.
        /// </summary>
        private void AssignArbWaveformMap()
        {
            // This is the same folder that IsArbFileLoadedOnHardDrive lists, written with a
            // trailing backslash so a file name can be appended to it directly.
            ArbWaveformDirectory = @"D:\Rohde-Schwarz\CMW\Data\waveform\";

            ArbWaveform arb = null;
            // A placeholder with empty names, Unknown type, no AWGN and segment -1. It lets the
            // RC2 to RC5 CDMA names below resolve to an entry that points to no real file.
            ArbWaveform nullArb = new ArbWaveform("", "", ArbWaveformFileType.Unknown, "", false, -1);

            // LTE ARb Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP",     "LTE_ProductionTest_1_v01",                     ArbWaveformFileType.RohdeSchwarz,    "Qualcomm LTE-FDD Verification Tests",  false,  -1);
            // LteCrnti is set after construction because the constructor has no parameter for it.
            // The FDD and TDD entries use different values, 14 and 100.
            arb.LteCrnti = 14;
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("LTETDD_downlink_BW10MHz_50RB_ALLUP_QC",       "LTE_ProductionTest_TDD_1_OCNG_CRNTI100",       ArbWaveformFileType.RohdeSchwarz,    "Qualcomm LTE-TDD Verification Tests",  false,  -1);
            arb.LteCrnti = 100;
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            //// CDMA ARB Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("CDMA_calibration_QC",                        "CDMA_DL",                                      ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Calibration Tests",      false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            // The five RC1 CDMA verification names all use the same multi-segment file with AWGN
            // on and segment 0. Only the AWGN variant below uses segment 1 and sets a level.
            arb = new ArbWaveform("CDMA_downlink_RC1_CLP_AllUp_QC",             "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Verification Tests",     true ,   0);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("CDMA_downlink_RC1_CLP_AllDown_QC",           "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Verification Tests",     true ,   0);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("CDMA_downlink_RC1_CLP_Active_QC",            "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Verification Tests",     true ,   0);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("CDMA_downlink_RC1_CLP_Hold_QC",              "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Verification Tests",     true ,   0);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("CDMA_downlink_RC1_OLP_QC",                   "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA Verification Tests",     true ,   0);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("CDMA_downlink_RC1_CLP_AllDown_AWGN_QC",      "C2K_Ch387_RC1_L15p6_L16p3_multisegm01",        ArbWaveformFileType.RohdeSchwarz,   "Qualcomm CDMA AWGN Verification Tests",true,    1);
            // AwgnLevel is set only on this entry, so other AWGN-enabled entries keep whatever
            // default the ArbWaveform type gives them.
            arb.AwgnLevel = 1.0;
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // Every RC2 to RC5 name is added with the same placeholder object.
            ArbWaveformMap.Add("CDMA_downlink_RC2_CLP_AllUp_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC2_CLP_AllDown_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC2_CLP_Active_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC2_CLP_Hold_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC2_OLP_QC", nullArb);

            ArbWaveformMap.Add("CDMA_downlink_RC3_CLP_AllUp_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC3_CLP_AllDown_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC3_CLP_Active_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC3_CLP_Hold_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC3_OLP_QC", nullArb);

            ArbWaveformMap.Add("CDMA_downlink_RC4_CLP_AllUp_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC4_CLP_AllDown_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC4_CLP_Active_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC4_CLP_Hold_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC4_OLP_QC", nullArb);

            ArbWaveformMap.Add("CDMA_downlink_RC5_CLP_AllUp_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC5_CLP_AllDown_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC5_CLP_Active_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC5_CLP_Hold_QC", nullArb);
            ArbWaveformMap.Add("CDMA_downlink_RC5_OLP_QC", nullArb);

            // WCDMA ARB Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("WCDMA_calibration_QC",                       "WCDMA_DL",                                     ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Calibration Tests",     false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_calibration_QC_with_NBEE",             "WCDMA_CPICH_only_04",                          ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Calibration Tests with Narrow Band Engery Estimator (NBEE): Only has CPICH on to minimize receiver calibration interference", false, -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            // The WCDMA verification names share one multi-segment file. The two ILPC names select
            // segment 3 and the rest select segment 1.
            arb = new ArbWaveform("WCDMA_downlink_RMC12_2_CLP_AllUp_QC",        "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Closed Loop Verification Tests", true ,   1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_downlink_RMC12_2_CLP_AllDown_QC",      "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Closed Loop Verification Tests", true ,   1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_downlink_RMC12_2_OLP_QC",              "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Open Loop Verification Tests", true ,   1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_downlink_RMC12_2_CLP_ILPCSegE_QC",     "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA ILPC Segment E Verification Tests", true ,   3);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_downlink_RMC12_2_CLP_ILPCSegF_QC",     "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA ILPC Segment F Verification Tests", true ,   3);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("WCDMA_Verification_Sweep_QC",                "RMC12_2_MultiSegment_0_9_A02",                 ArbWaveformFileType.RohdeSchwarz,      "Qualcomm WCDMA Verification Sweep Tests", true ,   1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // GSM ARB Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("GSM_downlink_Framesweep_QC",                 "gmskdigmod",                                   ArbWaveformFileType.RohdeSchwarz,        "Qualcomm GSM frame Sweep calibration", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("GSM_downlink_SE-BER_LoopC_QC",               "wav10_20032_624",                              ArbWaveformFileType.RohdeSchwarz,        "Qualcomm GSM non-signaling tests", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("EDGE_downlink_SE-BER_QC",                    "wav11_20032_624",                              ArbWaveformFileType.RohdeSchwarz,        "Qualcomm GSM EDGE non-signaling tests", false, -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // TD-SCDMA ARB Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("TD-SCDMA_calibration_QC",                    "TDSCDMA_onlyDTCH_PN9_TFCI3_4Frames_Max",       ArbWaveformFileType.RohdeSchwarz,   "Qualcomm TD-SCDMA Calibration Tests",  false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("TD-SCDMA_downlink_RMC12_2_CLP_AllUp_QC",     "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB",     ArbWaveformFileType.RohdeSchwarz,   "Qualcomm TD-SCDMA Closed Loop Verification Tests", true ,    1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("TD-SCDMA_downlink_RMC12_2_OLP_QC",           "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB",     ArbWaveformFileType.RohdeSchwarz,   "Qualcomm TD-SCDMA Open Loop Verification Tests", true ,    1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("TD-SCDMA_downlink_RMC12_2_CLP_Active_QC",    "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB",     ArbWaveformFileType.RohdeSchwarz,    "Qualcomm TD-SCDMA Closed Loop Verification Tests", true ,    1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            // The segment B and C tests both select segment 9 of the same file as the other
            // TD-SCDMA verification entries.
            arb = new ArbWaveform("TD-SCDMA_downlink_RMC12_2_CLP_SegB_QC",      "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB",     ArbWaveformFileType.RohdeSchwarz,    "Qualcomm TD-SCDMA Closed Loop Power Segment B Verification Test.", true , 9);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            arb = new ArbWaveform("TD-SCDMA_downlink_RMC12_2_CLP_SegC_QC",      "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB",     ArbWaveformFileType.RohdeSchwarz,    "Qualcomm TD-SCDMA Closed Loop Power Segment C Verification Test.", true , 9);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // FM ARB Files
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber

            arb = new ArbWaveform("FM_75000HzDev_1000HzMod",                    "SingleToneFM75kHzdev-1kHzmod",                 ArbWaveformFileType.RohdeSchwarz,         "FM Radio Tests", false,    -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            //CMMB_ISDB-Tb ARB File
            //CMMB Handles ISDB-Tb
            arb = new ArbWaveform("ISDB-Tb",                                    "ISDB-Tb_Digital_TV",                           ArbWaveformFileType.RohdeSchwarz,    "ISDB-Tb digital TV Tests", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // GNSS ARB File
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber
            arb = new ArbWaveform("GNSS_GPS_SV_ID_1",                           "GNSS_GPS_SV_ID_1.wfm",                         ArbWaveformFileType.RohdeSchwarz,       "GPS verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("GNSS_GLONASS_CH_0",                          "GNSS_GLONASS_CH_0.wfm",                        ArbWaveformFileType.RohdeSchwarz,       "GLONASS verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("GNSS_Galileo_SV_ID_1",                       "GNSS_Galileo_SV_ID_1.wfm",                     ArbWaveformFileType.RohdeSchwarz,       "Galileo verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("GNSS_BeiDou_SV_ID_1",                        "GNSS_BeiDou_SV_ID_1.wfm",                      ArbWaveformFileType.RohdeSchwarz,       "BeiDou verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // WLAN ARB File
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber
            arb = new ArbWaveform("WLAN_80211a_54Mbps",                         "WLAN_80211a_54Mbps.wv",                        ArbWaveformFileType.RohdeSchwarz,       "WLAN 802.11a 54Mbps verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("WLAN_80211b_11Mbps",                         "WLAN_80211b_11Mbps.wv",                        ArbWaveformFileType.RohdeSchwarz,       "WLAN 802.11b 11Mbps verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("WLAN_80211g_54Mbps",                         "WLAN_80211g_54Mbps.wv",                        ArbWaveformFileType.RohdeSchwarz,       "WLAN 802.11g 54Mbps verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            arb = new ArbWaveform("WLAN_80211n_140Mbps",                        "WLAN_80211n_140Mbps.wv",                       ArbWaveformFileType.RohdeSchwarz,       "WLAN 802.11n 140Mbps verification", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // WLAN ARB File for Qualcomm Atheros 
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber
            arb = new ArbWaveform("WLAN_80211a_54Mbps_QC_Atheros",              "WLAN_11a_RATE54_LEN1000.wv",                   ArbWaveformFileType.RohdeSchwarz,       "WLAN 802.11a 54Mbps verification for Qualcomm Atheros chipset", false,  -1);
            ArbWaveformMap.Add(arb.VirtualFileName, arb);

            // Bluetooth ARB File
            //VirtualFileName                         ActualFileName                           Type                          UseAWGN  SegmentNumber
            arb = new ArbWaveform("Bluetooth_DH5",                              "BT_DH5_BD359CBD359C",                          ArbWaveformFileType.RohdeSchwarz,  "Bluetooth DH5 Rx quality tests", false,    -1);
            // The address set here is the same hex text that appears in the file name.
            arb.BluetoothMacAddress = "BD359CBD359C";
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
            // The radiated Rx steps ask for the waveform by the phone's payload type (Bluetooth_PRBS9):
            // the DH5 packets of the same file carry that payload to the same address.
            arb = new ArbWaveform("Bluetooth_PRBS9",                            "BT_DH5_BD359CBD359C",                          ArbWaveformFileType.RohdeSchwarz,  "Bluetooth PRBS9 Rx quality tests", false,    -1);
            arb.BluetoothMacAddress = "BD359CBD359C";
            ArbWaveformMap.Add(arb.VirtualFileName, arb);
        }

        /// <summary>
        /// A private auto-property holding the list-measurement manager, with no extra logic in its
        /// get or set.
        /// </summary>
        private ListMeasurementManagement ListMeasurementManager
        {
            get;
            set;
        }

        /// <summary>
        /// Forwards to the analyzer's signal-type setter, so the power meter and the analyzer share
        /// one signal-type setting.
        /// </summary>
        public override void PowerMeterSetSignalType(string strSignalType)
        {
            IRfSignalAnalyzerSetSignalType(strSignalType);
        }

        /// <summary>
        /// Writes a single-frequency correction for the given channel to the test set, then records
        /// the band as the analyzer's current band.
        /// </summary>
        public void PowerMeterSetBandAndCalFactor(string technology, string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start PowerMeterSetBandAndCalFactor with rfBand = {0}", rfBand), TraceEventType.Information);

            ToRfBand(rfBand);

            // Get frequency for current channel
            string strFrequencyUnits;
            // Convert.ToInt32 throws FormatException for a non-numeric channel. The direction is
            // turned into the other RfDirection enum by its name through Enum.Parse, so the two
            // enums must share member names, otherwise ArgumentException is thrown. The frequency
            // units come back through strFrequencyUnits, but the correction text below does not
            // use them.
            double freqForBand = Conversion.ChannelToFrequency(technology, rfBand, Convert.ToInt32(channel), (RfDirection)Enum.Parse(typeof(RfDirection), rfDirection.ToString()), out strFrequencyUnits);

            // Create cal data in 8960 format
            List<string> rfCalDataList = new List<string>();
            // Builds one "frequency,factor" pair with the invariant culture, so the decimal
            // separator is always a dot. A frequency of 1950 and a factor of 0.5 give "1950,0.5".
            rfCalDataList.Add(freqForBand.ToString(CultureInfo.InvariantCulture) + ',' + calFactorForCurrentChannel.ToString(CultureInfo.InvariantCulture));

            // Convert cal data to CMW format
            rfCalDataList = Convert8960CalFactorToCMWCalFactor(rfCalDataList);

            // Convert cal data to string in CMW format
            string rfCalData = string.Join(",", rfCalDataList.ToArray());
            Torlalio.Log.Info(TAG, "loaded corrections:" + rfCalData);

            // The direction is parsed again by name in the same way as for the frequency lookup.
            // The empty first argument is passed as it stands.
            WriteRfCorrectionsToTestSetForSpecifiedRfPath("", (RfDirection)Enum.Parse(typeof(RfDirection), rfDirection.ToString()), rfCalData);

            // The band is stored only after the corrections are written. If any earlier step
            // throws, rfSigAnlzStateBand keeps its previous value.
            rfSigAnlzStateBand = rfBand;

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzerSetBand", TraceEventType.Information);
        }
    }
}
