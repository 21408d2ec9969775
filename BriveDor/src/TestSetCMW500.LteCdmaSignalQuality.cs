/*
 * Configures, starts and reads multi-evaluation measurements on the instrument, and turns the
 * comma-separated replies into LTE and CDMA signal-quality result structs.
 * ConfigureMultiEvaluationMeasurement builds a SCPI command stack from the current rfSigAnlzState*
 * fields and the measureFlags bits, and sends it only when it differs from the stack cached in
 * rfSigAnlzStateMultiEvaluationSetupScheme. measureLteSignalQuality and
 * measureCdmaSignalQualityCMW500 run that configuration and INIT for Initiate or Read, then query
 * and parse for Fetch or Read. The public MeasureCdmaSignalQuality overloads map an action string
 * onto these steps and call AdjustExpectedPower when an integrity error is reported.
 */
using ZendaZa;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Log = Moto.Log;
using AclrResults = ZendaZa_WCDMA.AclrResults;

namespace BriveDor
{
    public partial class TestSetCMW500 : TestSet, IPowerMeter, IRfSignalGenerator, IRfSignalAnalyzer
    {
        /// <summary>
        /// In this LTE path the measureFlags bits mean: 1 RMS EVM, 4 IQ origin offset, 8 carrier
        /// channel power, 16 frequency error, 32 ACLR, 64 EVM spectrum flatness. Initiate only
        /// configures and starts, Fetch only queries and parses, and Read does both in one call.
        /// Setup passes the support check and then returns a struct with no results, as does
        /// Initiate. Any field whose bit is clear keeps its default value.
        /// </summary>
        private LteSignalQualityResultsStruct measureLteSignalQuality(MeasureAction measureAction, Int32 measureFlags)
        {           
                LteSignalQualityResultsStruct lteSignalQualityResults = new LteSignalQualityResultsStruct();
                string generalMeasuermentResult = string.Empty;
                string eVMSpectrumFlatnessRange = string.Empty;
                string subcarrierNumber = string.Empty;
                string subcarrierPower = string.Empty;
                string aclrResult = string.Empty;

                // Check to see if the signal type is supported by the test set
                if (!IsTestingSupported(rfSigAnlzStateSignalType))
                {
                    // Thrown before any command reaches the instrument, so an unsupported signal
                    // type leaves the cached setup untouched.
                    throw new TestSetException(TestSetErrorCode.SignalTypeIsNotSupportedInTestSetEquipment,
                        "Signal type '" + rfSigAnlzStateSignalType + "' is not supported in this R&S CMW500.  "
                        + "Please check that this test set has correct software licenses, valid software and hardware installed.", TraceEventType.Critical);
                }

                if (measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
                {
                    // The configuration is written before INIT so the capture counts and trigger
                    // source apply to the run that INIT starts.
                    ConfigureMultiEvaluationMeasurement(measureFlags);
                    Write("INIT:LTE:MEAS:MEV");
                }

                if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
                {
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        // This is exact equality. Carrier power uses the PMON trace only when it
                        // is the only bit requested on FDD. For example, flags 8 reads PMON, while
                        // flags 9 (EVM plus power) falls to the averaged modulation query below.
                        if (measureFlags == 8)
                        {
                            //00 SC Start Index
                            //01 RB Average Power (dBm)
                            //02 RMS EVM (%)
                            //03 Peak EVM (%)
                            //04 SC Number Peak EVM
                            //05 LTE Modulation Scheme
                            //06 Number of PCRBs
                            //07 PCRB Statistical EVM 5% ECDF
                            //08 PCRB Statistical EVM 95% ECDF
                            //09 EVM Window (us)
                            //10 PCRB Statistical Power 5% ECDF (dBm)
                            //11 PCRB Statistical Power 95% ECDF (dBm)
                            //12 Tx Power (dBm)
                            //13 SRS EVM (%)
                            //14 IQ Origin Offset (dBc)
                            //15 Frequency Error (Hz)
                            //16 Tx Power Including Z-Correction (dBm)
                            //17 Carrier Channel Power (dBm)
                            generalMeasuermentResult = Read("FETC:LTE:MEAS:MEV:TRAC:PMON?");
                        }
                        else if ((((measureFlags & 1) == 1)
                             || ((measureFlags & 4) == 4)
                             || ((measureFlags & 16) == 16)
                             || ((measureFlags & 8) == 8))
                             && measureFlags != 8)
                        {
                            // The indexes parsed below (2, 3, 14, 15, 17) follow the column order
                            // listed for the TDD query.
                            generalMeasuermentResult = Read("FETC:LTE:MEAS:MEV:MOD:AVER?");
                        }
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        // TDD never uses the PMON trace, so even flags 8 reads the modulation
                        // average and later takes carrier power from index 17.
                        if ((measureFlags & 1) == 1
                                || (measureFlags & 4) == 4
                                || (measureFlags & 16) == 16
                                || (measureFlags & 8) == 8)
                        {
                            //00 SC Start Index
                            //01 RB Average Power [dBm]
                            //02 RMS EVM [%]
                            //03 Peak EVM [%]
                            //04 Subcarrier Number
                            //05 Modulation Scheme
                            //06 Number of PRCBs
                            //07 PRCB Statistical EVM 5% ECDF
                            //08 PRCB Statistical EVM 95% ECDF
                            //09 EVM Window
                            //10 PRCB Statistical Power 5% ECDF [dBm]
                            //11 PRCB Statistical Power 95% ECDF [dBm]
                            //12 Tx Power - Average Through Frames [dBm]
                            //13 Not Used - SRS EVM [%]
                            //14 IQ Origin Offset [dBc]
                            //15 Frequency Error [Hz]
                            //16 Tx Power - No Averaging
                            //17 Carrier Channel Power [dBm]
                            generalMeasuermentResult = Read("FETC:LTE:MEAS:MEV:MOD:AVER?");
                        }
                    }

                    if ((measureFlags & 32) == 32)
                    {
                        // The ACLR reply is fetched separately from the modulation query and is
                        // checked against its own element 0 when it is parsed.
                        aclrResult = Read("FETC:LTE:MEAS:MEV:ACLR:AVER?");
                    }  
                    
                    if ((measureFlags & 64) == 64)
                    {
                        // Bit 64 needs three replies: the per-subcarrier power trace (logged
                        // only), the averaged ripple and power-difference values listed below, and
                        // the subcarrier indexes of the maximum and minimum power per range.
                        subcarrierPower = Read("FETC:LTE:MEAS:MEV:TRAC:ESFL?");
                        eVMSpectrumFlatnessRange = Read("FETC:LTE:MEAS:MEV:ESFL:AVER?");

                        //00 SC Start Index
                        //01 Reserved
                        //02 Range 1 SCaight ESF Ripple [dBpp]
                        //03 Range 2 SCaight ESF Ripple [dBpp]
                        //04 Range 1 Max Power - Range 2 Min Power [dB]
                        //05 Range 2 Max Power - Range 1 Min Power [dB]
                        //06 Range 3 ESF Ripple [dBpp]
                        //07 Range 1 Max Power - Range 3 Min Power [dB]
                        //08 Range 3 Max Power - Range 1 Min Power[dB]
                        //09 Range 4 ESF Ripple [dBpp]
                        //10 Range 1 Max Power - Range 4 Min Power [dB]
                        //11 Range 4 Max Power - Range 1 Min Power [dB]
                        subcarrierNumber = Read("FETC:LTE:MEAS:MEV:ESFL:CURR:SCIN?");
                    }                  
                }

                
                if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
                {
                    if ((measureFlags & 1) == 1
                        || (measureFlags & 4) == 4
                        || (measureFlags & 16) == 16
                        || (measureFlags & 8) == 8)
                    {
                        // Element 0 of the general reply is cast to int and passed to
                        // CheckSignalIntegrity before any field is parsed. The check runs once,
                        // whichever of the four bits caused the general query.
                        CheckSignalIntegrity((int)ParseValueFromList(generalMeasuermentResult, 0), true);                        
                    }                   

                    if ((measureFlags & 1) == 1)
                    {                        
                        // Indexes 2 and 3 are the RMS EVM at the low and high EVM window
                        // positions; the larger of the two is stored as RmsEvm.
                        if (ParseValueFromList(generalMeasuermentResult, 2) > ParseValueFromList(generalMeasuermentResult, 3))
                        {
                            // The larger of the two values wins, and a tie takes index 3. For
                            // example, 2.1 and 3.4 give RmsEvm 3.4.
                            lteSignalQualityResults.RmsEvm = ParseValueFromList(generalMeasuermentResult, 2);
                        }
                        else
                        {
                            lteSignalQualityResults.RmsEvm = ParseValueFromList(generalMeasuermentResult, 3);
                        }
                    }

                    if ((measureFlags & 4) == 4)
                    {
                        // IQ origin offset is taken as reported, in dBc, from index 14.
                        lteSignalQualityResults.IqOriginOffset = ParseValueFromList(generalMeasuermentResult, 14);                                               
                    }

                    if ((measureFlags & 16) == 16)
                    {
                        lteSignalQualityResults.FrequencyErrorInHz = ParseValueFromList(generalMeasuermentResult, 15);
                        // The ppm value is the Hz error divided by rfSigAnlzStateFrequency as
                        // stored. For example, 50 Hz against a stored frequency of 2500 gives
                        // 0.02. It is a true ppm figure only if that field holds MHz.
                        lteSignalQualityResults.FrequencyErrorInPpm = lteSignalQualityResults.FrequencyErrorInHz / rfSigAnlzStateFrequency;                                             
                    }

                    if ((measureFlags & 8) == 8)
                    {
                        if (measureFlags == 8 && rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                        {
                            // Index 1 of the PMON trace. This branch mirrors the exact-equality
                            // test that chose the PMON query above.
                            lteSignalQualityResults.CarrierChannelPower = ParseValueFromList(generalMeasuermentResult, 1);                                                     
                        }
                        else
                        {
                            // Index 17 of the modulation average. This covers TDD and every FDD
                            // combination where bit 8 is set together with other bits.
                            lteSignalQualityResults.CarrierChannelPower = ParseValueFromList(generalMeasuermentResult, 17);                            
                        }
                    }

                    //Spectrum Flatness EVM
                    if ((measureFlags & 64) == 64)
                    {
                        // The flatness reply has its own integrity check on element 0. Range 1
                        // fields are always filled, while range 2 depends on the availability test
                        // below.
                        CheckSignalIntegrity((int)ParseValueFromList(eVMSpectrumFlatnessRange, 0), true);
                        
                        // Range 1 Power Ripple (dBpp)
                        lteSignalQualityResults.EvmSpectrumFlatnessRange1SubcarrierPowerRipple = ParseValueFromList(eVMSpectrumFlatnessRange, 2);
                        // Range 1 Max Power Subcarrier
                        lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerSubcarrier = (int)ParseValueFromList(subcarrierNumber, 2);
                        // Range 1 Min Power Subcarrier
                        lteSignalQualityResults.EvmSpectrumFlatnessRange1MinPowerSubcarrier = (int)ParseValueFromList(subcarrierNumber, 3);
                        // Check if Range 2 is available
                        if (ParseStringFromList(eVMSpectrumFlatnessRange, 3) == "NCAP")
                        {
                            // NCAP at index 3 marks range 2 as not available. All range 2 fields
                            // then keep their defaults.
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2Available = false;
                        }
                        else
                        {
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2Available = true;
                        }
                        // Range 2 values come from the same two replies as range 1: ripple and
                        // power differences from the average reply, and max/min subcarriers from
                        // indexes 4 and 5 of the subcarrier reply.
                        if (lteSignalQualityResults.EvmSpectrumFlatnessRange2Available)
                        {
                            // Range 2 Power Ripple (dBpp)
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2SubcarrierPowerRipple = ParseValueFromList(eVMSpectrumFlatnessRange, 3);
                            // Range 2 Max Power Subcarrier
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerSubcarrier = (int)ParseValueFromList(subcarrierNumber, 4);
                            // Range 2 Min Power Subcarrier
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2MinPowerSubcarrier = (int)ParseValueFromList(subcarrierNumber, 5);
                            // Range 1 Max Pwr - Range 2 Min Pwr (dB)
                            lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference = ParseValueFromList(eVMSpectrumFlatnessRange, 4);
                            // Range 2 Max Pwr - Range 1 Min Pwr (dB)
                            lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference = ParseValueFromList(eVMSpectrumFlatnessRange, 5);
                        }

                        // Log subcarrier number, frequency, range, and power

                        string[] powerResults = subcarrierPower.Split(',');
                        Log.Debug("EVM Spectrum Flatness", "SubCarrier#\tFrequency(MHz)\tRange\tPower(dB)" + TraceEventType.Verbose);
                        // Trace element 0 is skipped, and subcarrier i is paired with element i+1,
                        // so n elements log n-1 rows. For example, "0,-1.2,-0.8" logs subcarriers
                        // 0 and 1. An empty trace splits into one element and logs no rows.
                        for (int i = 0; i < powerResults.Length - 1; i++)
                        {
                            // Each row's frequency is derived from the subcarrier index,
                            // rfSigAnlzStateFrequency and rfSigAnlzStateBandwidth. The range is
                            // looked up from the band and that frequency. Both values are used
                            // only for logging and are not stored in the results.
                            double subCarrierFreqMHz = Conversion.CalculateLteSubcarrierFrequency(i, rfSigAnlzStateFrequency, rfSigAnlzStateBandwidth);
                            int range = Conversion.GetLteEvmSpectrumFlatnessRange(rfSigAnlzStateBand, subCarrierFreqMHz);
                            Log.Debug("EVM Spectrum Flatness", i + "\t" + subCarrierFreqMHz + "\t" + range + "\t" + powerResults[i + 1] + TraceEventType.Verbose);
                        }
                        // The summary lines repeat the parsed struct values after the
                        // per-subcarrier table, and range 2 lines appear only when range 2 is
                        // available.
                        Log.Debug("EVM Spectrum Flatness", "Range 1 Power Ripple (dBpp) = " + lteSignalQualityResults.EvmSpectrumFlatnessRange1SubcarrierPowerRipple + TraceEventType.Information);
                        Log.Debug("EVM Spectrum Flatness", "Range 1 Max Power Subcarrier = " + lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerSubcarrier + TraceEventType.Information);
                        Log.Debug("EVM Spectrum Flatness", "Range 1 Min Power Subcarrier = " + lteSignalQualityResults.EvmSpectrumFlatnessRange1MinPowerSubcarrier + TraceEventType.Information);
                        if (lteSignalQualityResults.EvmSpectrumFlatnessRange2Available)
                        {
                            Log.Debug("EVM Spectrum Flatness", "Range 2 Power Ripple (dBpp) = " + lteSignalQualityResults.EvmSpectrumFlatnessRange2SubcarrierPowerRipple + TraceEventType.Information);
                            Log.Debug("EVM Spectrum Flatness", "Range 2 Max Power Subcarrier = " + lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerSubcarrier + TraceEventType.Information);
                            Log.Debug("EVM Spectrum Flatness", "Range 2 Min Power Subcarrier = " + lteSignalQualityResults.EvmSpectrumFlatnessRange2MinPowerSubcarrier + TraceEventType.Information);
                            Log.Debug("EVM Spectrum Flatness", "Range 1 Max Pwr - Range 2 Min Pwr (dB) = " + lteSignalQualityResults.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference + TraceEventType.Information);
                            Log.Debug("EVM Spectrum Flatness", "Range 2 Max Pwr - Range 1 Min Pwr (dB) = " + lteSignalQualityResults.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference + TraceEventType.Information);
                        }
                    }

                    if ((measureFlags & 32) == 32)
                    {
                        // Element 0 of the ACLR reply goes through the same integrity check. The
                        // new struct is then replaced by what AclrResultsInitialize(3, 2) returns,
                        // and the array slots written below come from that call.
                        CheckSignalIntegrity((int)ParseValueFromList(aclrResult, 0), true);
                        lteSignalQualityResults.Aclr = new AclrResults();
                        lteSignalQualityResults.Aclr = lteSignalQualityResults.Aclr.AclrResultsInitialize(3, 2);
                        // Every ACLR value is stored with its sign flipped, so a reported -45.3
                        // becomes 45.3. The upper side reads indexes 6 then 7, the lower side
                        // reads 2 then 1, and the E-UTRA slots take 3 (lower) and 5 (upper). Index
                        // 4 is not read.
                        lteSignalQualityResults.Aclr.AclrUpperUtraChannels[0] = -ParseValueFromList(aclrResult, 6);
                        lteSignalQualityResults.Aclr.AclrUpperUtraChannels[1] = -ParseValueFromList(aclrResult, 7);
                        lteSignalQualityResults.Aclr.AclrLowerUtraChannels[0] = -ParseValueFromList(aclrResult, 2);
                        lteSignalQualityResults.Aclr.AclrLowerUtraChannels[1] = -ParseValueFromList(aclrResult, 1);
                        lteSignalQualityResults.Aclr.AclrLowerEutraChannels[0] = -ParseValueFromList(aclrResult, 3);
                        lteSignalQualityResults.Aclr.AclrUpperEutraChannels[0] = -ParseValueFromList(aclrResult, 5);
                    }
                }              

            // For Initiate or Setup, nothing above fills the struct, so it comes back with default
            // values.
            return lteSignalQualityResults;
        }

        /// <summary>
        /// Gathers numberOfReadings CDMA results into a list. The first reading uses the requested
        /// action, and every later one uses a fresh Read. Initiate and Setup produce no list, so
        /// the caller gets null.
        /// </summary>
        public override List<CdmaSignalQualityResultsStruct> MeasureCdmaSignalQuality(string strMeasureAction, Int32 measureFlags, Int32 numberOfReadings)
        {
            MeasureAction measureAction = MeasureAction.Fetch;

            int attemptCount = 0;
            int attemptLimit = 10;

            // The match is exact and case-sensitive. Any other string, including "fetch", leaves
            // the default Fetch. The single-result overload and measureCdmaSignalQualityCMW500 use
            // the same mapping.
            if (strMeasureAction.Equals("Fetch"))
            {
                measureAction = MeasureAction.Fetch;
            }
            else if (strMeasureAction.Equals("Initiate"))
            {
                measureAction = MeasureAction.Initiate;
            }
            else if (strMeasureAction.Equals("Read"))
            {
                measureAction = MeasureAction.Read;
            }
            else if (strMeasureAction.Equals("Setup"))
            {
                measureAction = MeasureAction.Setup;
            }           
            
            List<CdmaSignalQualityResultsStruct> cdmaSignalQualityResultsList = null;
            CdmaSignalQualityResultsStruct cdmaSignalQualityResults = new CdmaSignalQualityResultsStruct();

            if (measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
            {
                // For Read this is a full measurement whose result is overwritten by the next call
                // and never added to the list. For Initiate it starts the capture that a later
                // Fetch call reads.
                cdmaSignalQualityResults = measureCdmaSignalQualityCMW500(measureAction.ToString(), measureFlags);
            }

            if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
            {
                // The list is created inside the try, so a negative numberOfReadings raises the
                // List constructor's ArgumentOutOfRangeException, which is not caught here. For
                // Read, the call below configures and initiates again before fetching.
                try
                {
                    //Fetch first to clear buffer
                    cdmaSignalQualityResultsList = new List<CdmaSignalQualityResultsStruct>(numberOfReadings);
                    cdmaSignalQualityResults = measureCdmaSignalQualityCMW500(measureAction.ToString(), measureFlags);
                    cdmaSignalQualityResultsList.Add(cdmaSignalQualityResults);
                }
                catch (TestSetException ex)
                {
                    if (ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorFrequencyOutOfRange
                        || ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven
                        || ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven)
                    {
                        // attemptCount is never incremented in this overload, so this test always
                        // passes for the three integrity codes. The expected power is adjusted and
                        // the failed reading is skipped, not repeated, which means the list can
                        // end up shorter than numberOfReadings.
                        if (attemptCount <= attemptLimit)
                        {
                            AdjustExpectedPower(ex.ErrorCode, attemptCount, attemptLimit);
                        }
                        else
                        {
                            // Every TestSetException that escapes here is rethrown as a plain
                            // Exception carrying only its message, so callers cannot filter on
                            // ErrorCode.
                            throw new Exception(ex.Message);
                        }
                    }
                    else
                    {
                        throw new Exception(ex.Message);
                    }
                }

                // The count starts at 1 because the first reading was taken above. For example,
                // numberOfReadings 3 adds two Read results, and 0 or 1 adds none, leaving only the
                // first reading.
                for (int i = 1; i < numberOfReadings; i++)
                {
                    try
                    {
                        // A Read here configures and initiates each time, so every entry after the
                        // first comes from its own capture.
                        cdmaSignalQualityResults = measureCdmaSignalQualityCMW500("Read", measureFlags);
                        cdmaSignalQualityResultsList.Add(cdmaSignalQualityResults);
                    }
                    catch (TestSetException ex)
                    {
                        if (ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorFrequencyOutOfRange
                            || ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven
                            || ex.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven)
                        {
                            if (attemptCount <= attemptLimit)
                            {
                                // The same handling as for the first reading: adjust the power,
                                // skip this index, and continue the loop with the next reading.
                                AdjustExpectedPower(ex.ErrorCode, attemptCount, attemptLimit);
                            }
                            else
                            {
                                throw new Exception(ex.Message);
                            }
                        }
                        else
                        {
                            throw new Exception(ex.Message);
                        }
                    }
                }
            }
            return cdmaSignalQualityResultsList;
        }

        /// <summary>
        /// Returns one CDMA result and retries after integrity errors, adjusting the expected power
        /// between attempts. Other TestSetExceptions are rethrown at once as plain Exceptions, and
        /// exceptions of any other type pass through unchanged.
        /// </summary>
        public override CdmaSignalQualityResultsStruct MeasureCdmaSignalQuality(string strMeasureAction, Int32 measureFlags)
        {
            MeasureAction measureAction = MeasureAction.Fetch;

            if (strMeasureAction.Equals("Fetch"))
            {
                measureAction = MeasureAction.Fetch;
            }
            else if (strMeasureAction.Equals("Initiate"))
            {
                measureAction = MeasureAction.Initiate;
            }
            else if (strMeasureAction.Equals("Read"))
            {
                measureAction = MeasureAction.Read;
            }
            else if (strMeasureAction.Equals("Setup"))
            {
                measureAction = MeasureAction.Setup;
            }

            CdmaSignalQualityResultsStruct cdmaSignalQualityResults = new CdmaSignalQualityResultsStruct();
            int attemptCount = 0;
            int attemptLimit = 10;

            bool doneMeasurement = false;
            // Cleared before the first attempt, so expected powers tried in an earlier call do not
            // carry into this retry sequence.
            rfSigAnlzStateExpectedPowersTried.Clear();
            while (!doneMeasurement)
            {
                try
                {
                    if (attemptCount == 0)
                    {
                        // Only the first attempt uses the requested action. An Initiate or Setup
                        // request therefore ends after one pass with a default struct.
                        cdmaSignalQualityResults = measureCdmaSignalQualityCMW500(measureAction.ToString(), measureFlags);
                    }
                    else
                    {
                        // A retry always starts a new capture and then fetches it, even when the
                        // caller asked only for Fetch, because the expected power has just
                        // changed.
                        measureCdmaSignalQualityCMW500(MeasureAction.Initiate.ToString(), measureFlags);
                        cdmaSignalQualityResults = measureCdmaSignalQualityCMW500(MeasureAction.Fetch.ToString(), measureFlags);
                    }
                    doneMeasurement = true;
                }
                catch (TestSetException e)
                {
                    if (e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorFrequencyOutOfRange
                        || e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven
                        || e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven)
                    {
                        if (attemptCount <= attemptLimit)
                        {
                            // The count runs from 0 to 10 within the limit. Failures on attempts 0
                            // through 10 each adjust the power, and a failure on attempt 11
                            // throws, so at most 12 measurements are tried.
                            AdjustExpectedPower(e.ErrorCode, attemptCount, attemptLimit);
                        }
                        else
                        {
                            throw new Exception(e.Message);
                        }
                    }
                    else
                    {
                        throw new Exception(e.Message);
                    }
                }
                // Incremented after success as well, but the loop then exits, so the count only
                // matters on the retry path.
                attemptCount++;
            }

            return cdmaSignalQualityResults;
        }

        /// <summary>
        /// Runs one CDMA step. The bits here differ from LTE: 8 waveform quality, 1 carrier channel
        /// power, 2 frequency error, 4 time error, 32 spectral splatter. It parses the same action
        /// strings as the public overloads, with Fetch as the default.
        /// </summary>
        private CdmaSignalQualityResultsStruct measureCdmaSignalQualityCMW500(string strMeasureAction, Int32 measureFlags)
        {        
                MeasureAction measureAction = MeasureAction.Fetch;

                if (strMeasureAction.Equals("Fetch"))
                {
                    measureAction = MeasureAction.Fetch;
                }
                else if (strMeasureAction.Equals("Initiate"))
                {
                    measureAction = MeasureAction.Initiate;
                }
                else if (strMeasureAction.Equals("Read"))
                {
                    measureAction = MeasureAction.Read;
                }
                else if (strMeasureAction.Equals("Setup"))
                {
                    measureAction = MeasureAction.Setup;
                }

                CdmaSignalQualityResultsStruct cdmaSignalQualityResults = new CdmaSignalQualityResultsStruct();
                string generalMeasuermentResult = string.Empty;
                string aclrResult = string.Empty;

                // Check to see if the signal type is supported by the test set
                if (!IsTestingSupported(SignalType.CDMA))
                {
                    // Checked for CDMA explicitly rather than for rfSigAnlzStateSignalType. The
                    // throw happens before any configuration is written.
                    throw new TestSetException(TestSetErrorCode.SignalTypeIsNotSupportedInTestSetEquipment,
                        "Signal type CDMA is not supported in this R&S CMW500.  "
                        + "Please check that this test set has correct software licenses, valid software and hardware installed.", TraceEventType.Critical);
                }

                if (measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
                {
                    ConfigureMultiEvaluationMeasurement(measureFlags);
                    Write("INIT:CDMA:MEAS:MEV");
                    // Unlike the LTE path, the CDMA INIT is followed by ReadOPC before the fetch
                    // queries below.
                    ReadOPC();
                }

                if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
                {
                    // Waveform Quality, Carrier Channel Power, Frequency Error, and Time Error are returned in General measurement
                    if ((measureFlags & 8) == 8
                        || (measureFlags & 1) == 1
                        || (measureFlags & 2) == 2
                        || (measureFlags & 4) == 4)
                    {
                        // A single averaged modulation reply serves all four general bits, and
                        // each is read from its own index below.
                        generalMeasuermentResult = Read("FETC:CDMA:MEAS:MEV:MOD:AVER?");
                    }

                    if ((measureFlags & 32) == 32)
                    {
                        aclrResult = Read("FETC:CDMA:MEAS:MEV:TRAC:ACP:AVER?");
                    }
                }

                if (measureAction == MeasureAction.Read || measureAction == MeasureAction.Fetch)
                {
                    if ((measureFlags & 8) == 8
                        || (measureFlags & 1) == 1
                        || (measureFlags & 2) == 2
                        || (measureFlags & 4) == 4)
                    {
                        // Element 0 of the general reply is checked once before any of the four
                        // values is parsed.
                        CheckSignalIntegrity((int)ParseValueFromList(generalMeasuermentResult, 0), true);                        
                    }

                    if ((measureFlags & 8) == 8)
                    {
                        // EVM (rootMeanSquare) is returned between 0 and 1, but need to convert to 0-100
                        cdmaSignalQualityResults.WaveformQuality = ParseValueFromList(generalMeasuermentResult, 13); //getEvm
                        // The fraction at index 13 is scaled to percent, so 0.031 becomes 3.1.
                        cdmaSignalQualityResults.WaveformQuality = cdmaSignalQualityResults.WaveformQuality * 100;
                    }

                    if ((measureFlags & 1) == 1)
                    {                        
                        cdmaSignalQualityResults.CarrierChannelPower = ParseValueFromList(generalMeasuermentResult, 11);
                    }

                    if ((measureFlags & 2) == 2)
                    {
                        cdmaSignalQualityResults.FrequencyErrorInHz = ParseValueFromList(generalMeasuermentResult, 9);
                        // The same ppm derivation as the LTE path, dividing by
                        // rfSigAnlzStateFrequency as stored.
                        cdmaSignalQualityResults.FrequencyErrorInPpm = cdmaSignalQualityResults.FrequencyErrorInHz / rfSigAnlzStateFrequency;                       
                    }

                    if ((measureFlags & 4) == 4)
                    {
                        // Time error comes from index 10 of the same general reply.
                        cdmaSignalQualityResults.TimeError = ParseValueFromList(generalMeasuermentResult, 10);                       
                    }

                    if ((measureFlags & 32) == 32)
                    {
                        CheckSignalIntegrity((int)ParseValueFromList(aclrResult, 0), true);
                        // The splatter values come from indexes 10 and 12 of the ACP trace, after
                        // that reply's own integrity check on element 0.
                        cdmaSignalQualityResults.SplatterLowSide = ParseValueFromList(aclrResult, 10);
                        cdmaSignalQualityResults.SplatterHighSide = ParseValueFromList(aclrResult, 12);                         
                    }                    
                }


            return cdmaSignalQualityResults;
        }        

        /// <summary>
        /// Builds the whole command stack on every call and writes it only when it differs from the
        /// cached stack. Signal types that match none of the branches still get the
        /// measurement-states command.
        /// </summary>
        private void ConfigureMultiEvaluationMeasurement(Int32 measureFlags)
        {
            Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name + " with measureFlags:" + measureFlags);

            // The default scheme changes to OtherMeasurementsFrxm only when measureFlags equals
            // exactly 8 for LTE, or exactly 1 for CDMA, WCDMA and TD-SCDMA.
            MeasurementSetupScheme measSetupScheme = MeasurementSetupScheme.GerfenFast;
            CommandStack commandStack = new CommandStack();

            Log.Info(TAG, "rfSigAnlzStateSignalType:" + rfSigAnlzStateSignalType + ",measSetupScheme:" + measSetupScheme + ",measureFlags:" + measureFlags);

            // The states command is added first, for every signal type, before any type-specific
            // commands.
            commandStack.Add(BuildConfigureMultiEvaluationMeasureStatesCommand(measureFlags));

            if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType))
            {
                if (measureFlags == 8)
                {
                    measSetupScheme = MeasurementSetupScheme.OtherMeasurementsFrxm;
                }

                // For Measurement Sequential Capture Count field, need to set value to the number of states that will be measured
                int numStatesMeasured = -1;
                // Any of EVM, IQ offset or flatness needs 20 captures. Frequency error alone needs
                // 1, and every other mix needs 2. For example, flags 16 gives 1, flags 48 gives 2,
                // and flags 65 gives 20.
                if ((measureFlags & 1) == 1
                    || (measureFlags & 4) == 4
                    || (measureFlags & 64) == 64)
                {
                    numStatesMeasured = 20;
                }
                else if (measureFlags == 16)
                {
                    numStatesMeasured = 1;
                }
                else
                {
                    numStatesMeasured = 2;                    
                }
                
                if (measSetupScheme == MeasurementSetupScheme.GerfenFast)
                {
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        // If the coordination is neither asynchronous nor synchronous, no trigger
                        // source command is added for FDD.
                        if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                        {
                            commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'Free Run (Fast Sync)'");
                        }
                        else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                        {
                            // The same trigger command is added twice in the synchronous case.
                            commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 4'");
                            commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 4'");
                        }
                        // Both FDD schemes set MSUBframes to 0,1,0. TDD gets its own value after
                        // the scheme branches.
                        commandStack.Add("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,1,0");
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 2'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.OtherMeasurementsFrxm)
                {
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'Free Run (No Sync)'");
                        commandStack.Add("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,1,0");
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        commandStack.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 2'");
                    }
                }

                // For multi-cap states to work, CONFigure:LTE:MEAS:MEValuation:MSUBframes needs to be set up -- see above
                if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                {
                    // Added after the TDD trigger source, so TDD always measures with MSUBframes
                    // 0,10,2 in either scheme.
                    commandStack.Add("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,10,2");
                }

                commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:ACLR 2");
                commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:SEMask 2");
                commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:MODulation " + numStatesMeasured);
                // The power count is half the modulation count and never below 1. For example, 20
                // gives 10, 2 gives 1, and 1 gives 0, which is raised to 1.
                commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:POWer " + Math.Max(numStatesMeasured / 2, 1));
            }
            else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType))
            {
                if (measureFlags == 1)
                {
                    measSetupScheme = MeasurementSetupScheme.OtherMeasurementsFrxm;
                }

                // The CDMA modulation and spectrum capture counts are fixed at 1, whatever flags
                // are set.
                commandStack.Add("CONF:CDMA:MEAS:MEV:SCO:MOD 1");
                commandStack.Add("CONF:CDMA:MEAS:MEV:SCO:SPEC 1");

                if (measSetupScheme == MeasurementSetupScheme.GerfenFast)
                {
                    if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                    {
                        commandStack.Add("TRIG:CDMA:MEAS:SOUR 'Free Run'");
                    }
                    else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                    {
                        commandStack.Add("TRIG:CDMA:MEAS:SOUR 'GPRF Gen1: Waveform Marker 4'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.OtherMeasurementsFrxm)
                {
                    commandStack.Add("TRIG:CDMA:MEAS:SOUR 'Free Run'");
                }

                if ((measureFlags & 32) == 32)
                {
                    string aclrValues = string.Empty;
                    // The band is compared as a string against each enum name, so
                    // rfSigAnlzStateBand must hold exactly those names.
                    if (rfSigAnlzStateBand == RfBand.CELLULAR_BC0.ToString()
                        || rfSigAnlzStateBand == RfBand.JAPAN.ToString()
                        || rfSigAnlzStateBand == RfBand.KOREA.ToString())
                    {
                        // The first band group and the second group each get their own fixed
                        // offset list, and all remaining entries are switched off.
                        aclrValues = "0.885,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
                    }
                    else if (rfSigAnlzStateBand == RfBand.CELLULAR_BC2.ToString()
                        || rfSigAnlzStateBand == RfBand.AWS1700.ToString()
                        || rfSigAnlzStateBand == RfBand.EUROPE.ToString()
                        || rfSigAnlzStateBand == RfBand.CHINA.ToString())
                    {
                        aclrValues = "1.25,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
                    }
                    else
                    {
                        // Thrown before the stack is written, so no command reaches the instrument
                        // and the cached stack is unchanged.
                        throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing,
                            "RF band '" + rfSigAnlzStateBand + "' is not a supported in MeasureAclr.", TraceEventType.Critical);
                    }
                    // Added only when bit 32 is set. Without it, the offsets already on the
                    // instrument stay as they were.
                    commandStack.Add("CONF:CDMA:MEAS:MEV:ACP:FOFFsets " + aclrValues);
                }

            }
            else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType))
            {
                if (measureFlags == 1)
                {
                    measSetupScheme = MeasurementSetupScheme.OtherMeasurementsFrxm;
                }

                // WCDMA uses fixed capture counts of 1, like CDMA, and adds no band-dependent ACLR
                // setup.
                commandStack.Add("CONF:WCDM:MEAS:MEV:SCO:MOD 1");
                commandStack.Add("CONF:WCDM:MEAS:MEV:SCO:SPEC 1");

                if (measSetupScheme == MeasurementSetupScheme.GerfenFast)
                {
                    if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                    {
                        commandStack.Add("TRIG:WCDM:MEAS:MEV:SOUR 'Free Run (Fast Sync)'");
                    }
                    else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                    {
                        commandStack.Add("TRIG:WCDM:MEAS:MEV:SOUR 'GPRF Gen1: Waveform Marker 4'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.OtherMeasurementsFrxm)
                {
                    // Both WCDMA schemes use the fast-sync free-run trigger, but here it does not
                    // depend on coordination.
                    commandStack.Add("TRIG:WCDM:MEAS:MEV:SOUR 'Free Run (Fast Sync)'");
                }

            }
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
            {
                // TD-SCDMA is matched by direct equality, not through a DoesSignalTypeHave helper.
                if (measureFlags == 1)
                {
                    measSetupScheme = MeasurementSetupScheme.OtherMeasurementsFrxm;
                }

                //TD-SCDMA measurement activation states are always set to one to keep pattern measurment consistency
                commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:MOD 1");
                commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:SPEC 1");
                commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:PVT 1");
                commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:BER 1");

                if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                {
                    // TD-SCDMA triggers on IF power when asynchronous, not on a free-run source.
                    commandStack.Add("TRIG:TDSC:MEAS:MEV:SOUR 'IF Power'");
                }
                else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                {
                    commandStack.Add("TRIG:TDSC:MEAS:MEV:SOUR 'GPRF Gen1: Waveform Marker 4'");
                }

                // The frame count and the slot settings are fixed values sent on every TD-SCDMA
                // configuration.
                commandStack.Add("CONF:TDSC:MEAS:MEV:NFR 1");
                commandStack.Add("CONF:TDSC:MEAS:MEV:PSL 2");
                commandStack.Add("CONF:TDSC:MEAS:MEV:SSL 2");

                if ((measureFlags & 256) == 256)
                {
                    // Bit 256 affects only TD-SCDMA in this method. It sets both HDAL values, and
                    // without it HDAL is switched off.
                    commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL -30");
                    commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL:DIFF 30");
                }
                else
                {
                    commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL OFF");
                }

            }

            //Only configure command stack if it is different from last time
            if (commandStack != rfSigAnlzStateMultiEvaluationSetupScheme)
            {
                // The whole stack is sent as one string. The cache is updated only after Write and
                // ReadOPC both return, so if either throws, the old stack stays cached and the
                // next call sends the new one again.
                Write(commandStack.ToString());
                ReadOPC();

                //Remember new settings
                rfSigAnlzStateMultiEvaluationSetupScheme = commandStack;
            }

            // The end of the method is logged whether or not anything was written.
            Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
        }
    }
}
