/*
 * Runs three non-signalling RF tests through SamsungRfObject: CDMA receive, CDMA transmit and
 * GSM/EDGE receive. Each public test method logs a header, checks whether it should run, maps the
 * requested band to the device's band enum, loads an attenuation table for the band, channel and
 * direction, runs the device test and then reports a final status through EvalAndLogResults and a
 * log footer. The two CDMA tests then hand the shared TestItem_TestResult dictionary to an
 * EvaluateAndLogResults overload and clear it afterwards. That overload either checks each reading
 * against model limits or, while RunningCalibration is set, stores a new path-loss factor through
 * rfCalTable.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using static testapplication.Testapplication;



namespace BriveDor
{
    public partial class Testapplication_NSFT

    {
        /// <summary>
        /// Runs the CDMA receive test and returns a status code. It returns 0 when every checked
        /// limit passes, and -1 from evaluation when any limit fails or no results are present. It
        /// returns -9039967 for a band with no mapping and -9039357 when SamsungRfObject is null.
        /// Any exception is mapped through ExceptionHandler. The final value is whatever
        /// EvalAndLogResults writes back through its out parameter.
        /// </summary>
        public int SamsungNonsignalingCdmaRx_TEST(SamsungNonsignalingCdmaRxParameters parameters)
        {
            int retVal = 0;
            string errMsg = String.Empty;
            string debugMsg = String.Empty;
            // The attenuation table is sized 64 by 64 here and is filled in place by
            // BuildSamsungAttenTable before it is sent to the device.
            SMTM_SHARP_DEMO.atten_set_table _table = new SMTM_SHARP_DEMO.atten_set_table(64,64);
            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // A skipped test returns 777777773 from inside the try block, so neither
                // EvalAndLogResults nor the log footer below runs for it.
                if (!parameters.CheckIfTestShouldRun())
                {
                    return 777777773;
                }
                if (SamsungRfObject != null)
                {
                    SMTM_SHARP_DEMO.CDMA_BAND _band = SMTM_SHARP_DEMO.CDMA_BAND.BC0;
                    SMTM_SHARP_DEMO.RAT _rat = SMTM_SHARP_DEMO.RAT.CDMA;
                    bool repTestScript = false;

                    // Only three test-set bands have a CDMA_BAND mapping. Any other band sets
                    // repTestScript, which skips the hardware calls and yields -9039967.
                    switch (parameters.Band)
                    {
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC0: _band = SMTM_SHARP_DEMO.CDMA_BAND.BC0; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC2: _band = SMTM_SHARP_DEMO.CDMA_BAND.BC1; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC10: _band = SMTM_SHARP_DEMO.CDMA_BAND.B10; break;
                        default: repTestScript = true; break;
                    }
                    if (!repTestScript)
                    {

                        // The table is built for downlink on the receive channel, so the
                        // attenuation matches the path the received signal takes.
                        BuildSamsungAttenTable(ZendaZa.SignalType.CDMA, parameters.Band, parameters.RxChannel, ZendaZa.RfDirection.Downlink,ref _table);
                        int aiterRet;
                        // The device returns 1 when it accepts the table. A failure is only logged
                        // at Information level, and the test still goes on to run.
                        aiterRet = SamsungRfObject.RF_Set_Atten_Table(_rat, _table);

                        if (aiterRet == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", TraceEventType.Information);

                        SMTM_SHARP_DEMO.cdma_rx_quality result = new SMTM_SHARP_DEMO.cdma_rx_quality(); 
                        // The shared bLimitFail flag is reset to false before every CDMA run in
                        // this file.
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int int_avg_numer = 0;
                        // The integer the device returns is only logged. Pass or fail comes
                        // entirely from the evaluation of TestItem_TestResult below.
                        int_avg_numer = SamsungRfObject.NS_CDMA_RX_Test((int)_band, parameters.TxChannel, ref result, parameters.b_rssi1, parameters.b_rssi2, parameters.b_fer, parameters.b_loopRssi);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.cTestRXByParam test status:" + int_avg_numer, TraceEventType.Information);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", TraceEventType.Information);
                        // Resolves to the receive overload of EvaluateAndLogResults because
                        // parameters is SamsungNonsignalingCdmaRxParameters.
                        retVal = EvaluateAndLogResults(parameters, TestItem_TestResult);

                        // Clearing here, and also in the catch block, keeps readings from this run
                        // from being evaluated again by the next test that uses the shared
                        // dictionary.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", TraceEventType.Information);
                        retVal = -9039967;
                    }
                }
                else
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    retVal = -9039357;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown during evaluation reaches this point too. That includes a
                // failed parse of the calibration target, or a duplicate key from ToDictionary,
                // which throws on duplicates.
                TestItem_TestResult.Clear();
                retVal = ExceptionHandler(ex, out errMsg);
            }

            // EvalAndLogResults receives the provisional retVal and overwrites it through its out
            // argument, so the value returned is the one it decides against StatusSpec.
            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, retVal, out retVal, null, errMsg, null);
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, retVal.ToString());
            return retVal;
        }




        /// <summary>
        /// Evaluates CDMA receive readings. The RSSI group is checked when b_loopRssi is set, and
        /// the FER group is handled when b_fer is set. With FER, RunningCalibration chooses between
        /// storing a downlink cal factor and checking SER and RSSI_AT limits. Within each group,
        /// overallStatus keeps the last non-passed status it sees. It returns 0 for pass and -1 for
        /// fail or empty input, and it returns 0 as soon as a calibration factor is stored.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingCdmaRxParameters parameters, Dictionary<string, double> testItem_TestResult)
        {
            ZendaZa.StepResult overallStatus = ZendaZa.StepResult.Passed;

            // Indicate the test defualt result status is ".pass";
            ZendaZa.StepResult iStatus = ZendaZa.StepResult.Passed;

            string msg; 
            // With no results at all, it returns -1 at once, without logging the final overall
            // status line.
            if (testItem_TestResult.Count == 0)
            {
                msg = "There is no test item returned by SMTM API!";
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                return -1;
            }
            // Prints the raw readings before any filtering or key renaming.
            PrintOriginalTestItemAndTestResult(testItem_TestResult);

            Dictionary<string, double> _tminfDic = new Dictionary<string, double>();

            //RSSIs
            if (parameters.b_loopRssi)
            {
                _tminfDic.Clear();
                // Collects the RSSI entries picked by GetLimitNameAndValue for these name
                // fragments. Its result replaces the empty dictionary created above.
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "RSSI" ,"NS","CH","AT"});
                // Unit suffixes are removed in both cases so the key matches a limit name. If two
                // keys become equal after stripping, ToDictionary throws and the caller's catch
                // handles it.
                _tminfDic = _tminfDic.ToDictionary(x => x.Key.Replace("dBm", ""), x => x.Value);
                _tminfDic = _tminfDic.ToDictionary(x => x.Key.Replace("DBM", ""), x => x.Value);
                

                // A missing group counts as a failure rather than being skipped.
                if (_tminfDic.Count == 0)
                {
                    msg = "There is no RSSI value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        // Each RSSI key, with its unit stripped, is used as its own limit name.
                        // The band and the transmit channel are passed as strings for the limit
                        // lookup.
                        iStatus = rfTest.CheckLimits(device,k.Key, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
            }
            if (parameters.b_fer)
            {
                // Calibration mode measures downlink path loss instead of checking limits.
                if (RunningCalibration)
                {
                    _tminfDic = new Dictionary<string, double>();
                    // Only the first key containing RSSI_AT is taken. The break keeps any later
                    // matches out of the calibration.
                    foreach (var key in testItem_TestResult.Keys)
                    {
                        if (key.Contains("RSSI_AT"))
                        {
                            _tminfDic.Add(key, testItem_TestResult[key]);
                            break;
                        }
                    }
                    if (_tminfDic.Count == 0)
                    {
                        msg = "There is no RSSI value returned by SMTM API! Can't calibrate pathloss.";
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                        // Calibration cannot go on without a reading, so this throws. The caller's
                        // catch then clears the results and maps the exception.
                        throw new Exception(msg);
                    }
                    double calTarget = Double.NaN;
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        calTarget = Convert.ToDouble(k.Key.Split('_')[3].Replace("DBM", ""));
                        break;
                    }
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Calibrate-Target = "
                            + calTarget.ToString(), TraceEventType.Information);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL RSSI Meas = "
                            + k.Value, TraceEventType.Information);
                        // Loss is the measured minus the target. For example, a measurement of
                        // -88.5 against a target of -90 gives 1.5.
                        double calValue = k.Value - calTarget;
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "RX Calibrate-Calculated loss = "
                            + calValue, TraceEventType.Information);
                        double localCalValue;
                        // The factor already stored for this CDMA band, receive channel and
                        // downlink direction is added. The new factor therefore builds on the loss
                        // that was in place during the measurement. For example, 1.5 plus a stored
                        // 2.0 gives 3.5.
                        LoadCalFactorForCurrentChannel(ZendaZa.SignalType.CDMA, parameters.Band.ToString(),
                            parameters.RxChannel.ToString(), ZendaZa.RfDirection.Downlink, out localCalValue);
                        calValue += localCalValue;
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Cal Factor to be stored= "
                            + calValue, TraceEventType.Information);
                        string msg1 = device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + "," + String.Format("{0:0.00}", calValue);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg1, TraceEventType.Information);
                        // The record is comma-separated as model, band, Downlink, receive channel,
                        // and the factor with two decimals.
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + "," + String.Format("{0:0.00}", calValue));
                        // Returns 0 after the single entry. The SER checks and the final status
                        // log are skipped, and any RSSI failure recorded above is ignored.
                        return 0;
                    }
                    
                }
                else
                {
                    // SER limit
                    String SERname = "SER";

                    _tminfDic.Clear();
                    // Every SER entry is checked against the single limit named SER, whatever its
                    // own key is.
                    _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "SER_WITH_AWGN", "NS", "CH" });

                    if (_tminfDic.Count == 0)
                    {
                        msg = "There is no SER value returned by SMTM API!";
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                        overallStatus = ZendaZa.StepResult.Failed;
                    }
                    else
                    {
                        foreach (KeyValuePair<string, double> k in _tminfDic)
                        {

                            iStatus = rfTest.CheckLimits(device, SERname, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                            if (iStatus != ZendaZa.StepResult.Passed)
                            {
                                overallStatus = iStatus;
                            }

                        }
                    }


                    // AT_ at limit
                    _tminfDic.Clear();
                    // RSSI_AT entries are checked after SER. Each one uses its key, with DBM
                    // removed, as the limit name.
                    _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "RSSI_AT", "NS", "CH","AT" });

                    if (_tminfDic.Count == 0)
                    {
                        msg = "There is no RSSI value returned by SMTM API!";
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                        overallStatus = ZendaZa.StepResult.Failed;
                    }
                    else
                    {
                        foreach (KeyValuePair<string, double> k in _tminfDic)
                        {
                            SERname = k.Key.Replace("DBM", "");
                            iStatus = rfTest.CheckLimits(device, SERname, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                            if (iStatus != ZendaZa.StepResult.Passed)
                            {
                                overallStatus = iStatus;
                            }

                        }
                    }
                }
            }
            // Reached only when no calibration factor was stored.
            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults", "All limit check done. OverallStatus:" + overallStatus.ToString(), TraceEventType.Information);
            // return overall result
            if (overallStatus == ZendaZa.StepResult.Passed)
            {
                // Any status other than Passed, not just Failed, maps to -1.
                return 0;
            }
            else
            {
                return -1;
            }

        }







        /// <summary>
        /// Runs the CDMA transmit test. It follows the same flow and status codes as the receive
        /// test, but builds the attenuation table for uplink on the transmit channel. It passes the
        /// ten transmit measurement flags to NS_CDMA_TX_Test.
        /// </summary>
        public int SamsungNonsignalingCdmaTx_TEST(SamsungNonsignalingCdmaTxParameters parameters)
        {
            int retVal = 0;
            string errMsg = String.Empty;
            string debugMsg = String.Empty;
            SMTM_SHARP_DEMO.atten_set_table _table = new SMTM_SHARP_DEMO.atten_set_table(64,64);
            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // As in the receive test, a skipped test returns 777777773 before the footer is
                // logged.
                if (!parameters.CheckIfTestShouldRun())
                {
                    return 777777773;
                }
                if (SamsungRfObject != null)
                {
                    SMTM_SHARP_DEMO.CDMA_BAND _band = SMTM_SHARP_DEMO.CDMA_BAND.BC0;
                    SMTM_SHARP_DEMO.RAT _rat = SMTM_SHARP_DEMO.RAT.CDMA;
                    bool repTestScript = false;

                    switch (parameters.Band)
                    {
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC0: _band = SMTM_SHARP_DEMO.CDMA_BAND.BC0; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC2: _band = SMTM_SHARP_DEMO.CDMA_BAND.BC1; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC10: _band = SMTM_SHARP_DEMO.CDMA_BAND.B10; break;
                        default: repTestScript = true; break;
                    }
                    if (!repTestScript)
                    {

                        // Uplink direction and the transmit channel are used, which is the reverse
                        // of the receive test's table.
                        BuildSamsungAttenTable(ZendaZa.SignalType.CDMA, parameters.Band, parameters.TxChannel, ZendaZa.RfDirection.Uplink, ref _table);
                        int aiterRet;
                        aiterRet = SamsungRfObject.RF_Set_Atten_Table(_rat, _table);
                        if (aiterRet == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", TraceEventType.Information);

                        SMTM_SHARP_DEMO.cdma_tx_meas result = new SMTM_SHARP_DEMO.cdma_tx_meas(); 
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int int_avg_numer = 0;
                        // Only the reported status is logged from this call. Limits are judged
                        // from TestItem_TestResult below.
                        int_avg_numer = SamsungRfObject.NS_CDMA_TX_Test((int)_band, parameters.TxChannel, ref result, parameters.b_TimingErr, parameters.b_minpower, parameters.b_maxpower, parameters.b_evm, parameters.b_rho,
                            parameters.b_FreqErr, parameters.b_SpuriousEmmision, parameters.b_maxpowercurrent, parameters.b_looppower,parameters.b_Splatter);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.cTestTXByParam test status:" + int_avg_numer, TraceEventType.Information);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", TraceEventType.Information);
                        // Resolves to the transmit overload because parameters is
                        // SamsungNonsignalingCdmaTxParameters.
                        retVal = EvaluateAndLogResults(parameters, TestItem_TestResult);

                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", TraceEventType.Information);
                        retVal = -9039967;
                    }
                }
                else
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    retVal = -9039357;
                }
            }
            catch (Exception ex)
            {
                TestItem_TestResult.Clear();
                retVal = ExceptionHandler(ex, out errMsg);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, retVal, out retVal, null, errMsg, null);
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, retVal.ToString());
            return retVal;
        }




        /// <summary>
        /// Evaluates the CDMA transmit readings for max power, frequency error, high and low
        /// splatter, and open-loop power, each group guarded by its own flag. The other measurement
        /// flags passed to the device have no checks here. In calibration mode, the first max-power
        /// reading is turned into an uplink cal factor and the method returns 0 at once.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingCdmaTxParameters parameters, Dictionary<string, double> testItem_TestResult)
        {
            ZendaZa.StepResult overallStatus = ZendaZa.StepResult.Passed;

            // Indicate the test defualt result status is ".pass";
            ZendaZa.StepResult iStatus = ZendaZa.StepResult.Passed;

            if (testItem_TestResult.Count == 0)
            {
                String msg = "There is no test item returned by SMTM API!";
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                return -1;
            }
            PrintOriginalTestItemAndTestResult(testItem_TestResult);

            Dictionary<string, double> _tminfDic = new Dictionary<string, double>();

            //Max Power (Used TX_POWER)
            if (parameters.b_maxpower)
            {
                _tminfDic.Clear();
                // Max-power readings are found by the MAX_POWER fragment but are judged against
                // the TX_POWER limit.
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "MAX_POWER","NS","CH" });
                if (_tminfDic.Count == 0)
                {
                    string msg = "There is no Max Power value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        var name = "TX_POWER";
                        if (RunningCalibration)
                        {
                            // The calibration target is the midpoint of the TX_POWER limits. For
                            // example, LSL 23 and USL 25 give (25 - 23) / 2 + 23 = 24.
                            double tgt = (rfTest.GetUSL(device, name) - rfTest.GetLSL(device, name)) / 2.0 + rfTest.GetLSL(device, name);
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Calibrate-Target = "
                                + tgt.ToString(), TraceEventType.Information);
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Meas = "
                                + k.Value, TraceEventType.Information);
                            // For example, a measurement of 22.7 against a target of 24 gives a
                            // loss of -1.3. The stored uplink factor for the transmit channel is
                            // then added to it.
                            double calValue = k.Value - tgt;
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "TX Calibrate-Calculated loss = "
                                + calValue, TraceEventType.Information);
                            double localCalValue;
                            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.CDMA, parameters.Band.ToString(),
                                parameters.TxChannel.ToString(), ZendaZa.RfDirection.Uplink, out localCalValue);
                            calValue += localCalValue;
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Cal Factor to be stored= "
                                + calValue, TraceEventType.Information);
                            string msg = device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.TxChannel + "," + String.Format("{0:0.00}", calValue);
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Information);
                            // The record is comma-separated as model, band, Uplink, transmit
                            // channel, and the factor with two decimals.
                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.TxChannel + "," + String.Format("{0:0.00}", calValue));
                            // Returns on the first max-power entry, so the frequency error,
                            // splatter and open-loop checks never run while calibrating.
                            return 0;
                        }
                        else
                        {
                            iStatus = rfTest.CheckLimits(device, name, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        }
                        // In normal mode iStatus holds this entry's CheckLimits result. Only a
                        // non-passed value replaces overallStatus.
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
            }

            if (parameters.b_FreqErr)
            {
                string _freqErrName = "FREQ_ERROR";
                
                _tminfDic.Clear();
                // Every matching reading is judged against the single FREQ_ERROR limit.
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "FREQ_ERR","NS","CH" });

                if (_tminfDic.Count == 0)
                {
                    string msg = "There is no Freq Error value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        iStatus = rfTest.CheckLimits(device, _freqErrName, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
            }

            if (parameters.b_Splatter)
            {
                //High
                string SplatterHighName = "SPLATTER_HIGH";

                _tminfDic.Clear();
                // High and low splatter are two separate lookups, and either one missing marks the
                // test failed.
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "SPLATTER_HIGH","NS","CH" });

                if (_tminfDic.Count == 0)
                {
                    String msg = "There is no SPLATTER value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        iStatus = rfTest.CheckLimits(device, SplatterHighName, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
                //Low
                SplatterHighName = "SPLATTER_LOW";

                _tminfDic.Clear();
                // The same variable is set to SPLATTER_LOW, so these readings are judged against
                // the low limit.
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "SPLATTER_LOW","NS","CH" });

                if (_tminfDic.Count == 0)
                {
                    String msg = "There is no SPLATTER value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {
                        iStatus = rfTest.CheckLimits(device, SplatterHighName, parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
            }

            //OLP
            if (parameters.b_looppower)
            {
                _tminfDic.Clear();
                _tminfDic = GetLimitNameAndValue(testItem_TestResult, new string[] { "OPEN_LOOP_POWER", "NS", "CH","AT" });
                // Double underscores are collapsed so the key can match a limit name. Replace
                // works left to right, so a run of three underscores becomes two.
                _tminfDic = _tminfDic.ToDictionary(x => x.Key.Replace("__", "_"), x => x.Value);
                // Logs the open-loop entries after renaming, which helps when a key fails to match
                // a limit.
                PrintOriginalTestItemAndTestResult(_tminfDic);
                
                if (_tminfDic.Count == 0)
                {
                    String msg = "There is no CDMA Open Loop Power value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, msg, TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> k in _tminfDic)
                    {

                        // The renamed key, in upper case, is used as the limit name for each
                        // open-loop reading.
                        iStatus = rfTest.CheckLimits(device, k.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), k.Value);
                        if (iStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = iStatus;
                        }
                    }
                }
            }  
            // Reached only when no calibration factor was stored.
            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults", "All limit check done. OverallStatus:" + overallStatus.ToString(), TraceEventType.Information);
            // return overall result
            if (overallStatus == ZendaZa.StepResult.Passed)
            {
                return 0;
            }
            else
            {
                return -1;
            }

        }

        /// <summary>
        /// Runs the GSM receive test in EDGE mode through NS_EDGE_RX_Test. Unlike the CDMA tests,
        /// it has no evaluation step and does not clear TestItem_TestResult. The result is 0 unless
        /// the device returns 0 (-9039345), the band is unmapped (-9039967), SamsungRfObject is
        /// null (-9039357) or an exception occurs.
        /// </summary>
        public int SamsungNonsignalingGsmRx_TEST(SamsungNonsignalingGsmRxParameters parameters)
        {
            int retVal = 0;
            string errMsg = String.Empty;
            string debugMsg = String.Empty;
            SMTM_SHARP_DEMO.atten_set_table _table = new SMTM_SHARP_DEMO.atten_set_table(64,64);
            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                if (!parameters.CheckIfTestShouldRun())
                {
                    return 777777773;
                }
                if (SamsungRfObject != null)
                {
                    SMTM_SHARP_DEMO.GSM_BAND _band = SMTM_SHARP_DEMO.GSM_BAND.GSM900;
                    // The RAT is EDGE for every GSM band. The GSM900 default is replaced by the
                    // mapped band, or the run is skipped.
                    SMTM_SHARP_DEMO.RAT _rat = SMTM_SHARP_DEMO.RAT.EDGE;
                    
                    bool repTestScript = false;

                    // Four GSM bands are mapped. Any other band is rejected with -9039967.
                    switch (parameters.Band)
                    {
                        case Pritatro.NexTestEquipment.TestSet.RfBand.GSM_850: _band = SMTM_SHARP_DEMO.GSM_BAND.GSM850; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.GSM_900: _band = SMTM_SHARP_DEMO.GSM_BAND.GSM900; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.GSM_1800: _band = SMTM_SHARP_DEMO.GSM_BAND.GSM1800; break;
                        case Pritatro.NexTestEquipment.TestSet.RfBand.GSM_1900: _band = SMTM_SHARP_DEMO.GSM_BAND.GSM1900; break;
                        default: repTestScript = true; break;
                    }
                    if (!repTestScript)
                    {

                        // The attenuation table is built on RxChannel, while the device test below
                        // is given parameters.Channel.
                        BuildSamsungAttenTable(ZendaZa.SignalType.GSM, parameters.Band, parameters.RxChannel, ZendaZa.RfDirection.Downlink, ref _table);
                        int aiterRet;
                        aiterRet = SamsungRfObject.RF_Set_Atten_Table(_rat, _table);

                        if (aiterRet == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", TraceEventType.Information);

                        SMTM_SHARP_DEMO.edge_rx_quality result = new SMTM_SHARP_DEMO.edge_rx_quality(); 
                        // The filled result structure is not read here. Only the return code
                        // decides the outcome.
                        int ret = SamsungRfObject.NS_EDGE_RX_Test(_band, parameters.Channel, ref result, parameters.b_rxlevel, parameters.b_rxber, parameters.b_rxrssi);
                        // A return of 0 from the device is treated as failure. Any other value
                        // leaves retVal at 0.
                        if (ret == 0)
                        {
                            retVal = -9039345;
                        }
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", TraceEventType.Information);
                        retVal = -9039967;
                    }
                }
                else
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    retVal = -9039357;
                }
            }
            catch (Exception ex)
            {
                // No results are cleared in this catch, unlike in the CDMA tests.
                retVal = ExceptionHandler(ex, out errMsg);
            }

            // As in the CDMA tests, the final code is the one EvalAndLogResults writes back.
            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, retVal, out retVal, null, errMsg, null);
            Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, retVal.ToString());
            return retVal;
        }

    }


}
