/*
 * Runs a WCDMA nonsignaling transmit test through SamsungRfObject, then either checks each
 * returned measurement against the model's limits or, during calibration, turns a measurement into
 * a path-loss factor and stores it. The test method sets the band and attenuation table, starts
 * the measurement and passes the shared static TestItem_TestResult dictionary to
 * EvaluateAndLogResults. It then maps the returned code through EvalAndLogResults into a final 0/1
 * status. The rfTest, device and TestItem_TestResult statics, plus rfCalTable and
 * RunningCalibration, must be set through the setters before a test runs, because evaluation and
 * calibration read them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Runtime.Remoting.Messaging;
using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using testapplication;
using GarteRel;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        #region Property
        /// <summary>
        /// Evaluates receive-side results: RSSI loop values and BER values are limit-checked, or
        /// with RunningCalibration set the RSSI value becomes a downlink cal factor. Returns 0 when
        /// every check passed or a factor was stored, and -1 otherwise.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingWcdmaRxParameters parameters, Dictionary<string, double> testItem_TestResult)
        {
            // overallStatus starts as Passed and is overwritten by each non-Passed check, so after
            // several failures it holds the last failing status, not the first.
            ZendaZa.StepResult overallStatus = ZendaZa.StepResult.Passed, curStepStatus = ZendaZa.StepResult.Passed;
            Dictionary<string, double> limitNameAndValue;

            // An empty dictionary means nothing came back for this test, so the method returns -1
            // at once without logging the final OverallStatus line.
            if (testItem_TestResult.Count == 0)
            {
                string message = "There is no test item returned by SMTM API!";
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                     message, System.Diagnostics.TraceEventType.Error);
                return -1;
            }
            else
                PrintOriginalTestItemAndTestResult(testItem_TestResult);

            // Created up front so the Clear calls below have an object to act on; each
            // GetLimitNameAndValue call then replaces the reference with its own result.
            limitNameAndValue = new Dictionary<string, double>();

            if (parameters.b_rssiloop)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    "Check Test limit for WCDMA RSSI.", System.Diagnostics.TraceEventType.Information);
                limitNameAndValue.Clear();
                // The second call works on the first call's output rather than on the full
                // results, so only entries that got through both calls are checked.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "LOOP_RSSI", "NS", "CH", "dBm");
                limitNameAndValue = GetLimitNameAndValue(limitNameAndValue, "RSSI", "NS", "CH", "LOOP");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no Rssi Loop value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    // Each limit name is the entry's key with a WCDMA_ prefix, looked up for this
                    // band and TxChannel; keys are used with their case unchanged here, unlike the
                    // transmit checks below.
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key, parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            if (parameters.b_BER)
            {
                // Calibration and limit verification are exclusive: in calibration the BER limits
                // are not checked at all, and the RSSI reading is used instead to derive a
                // downlink loss.
                if (RunningCalibration == true)
                {
                    //BER Calibration
                    limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "RSSI", "NS", "CH", "AT");
                    // Removes the text dBm from each key; only the values are used in the
                    // calibration loop below.
                    limitNameAndValue = limitNameAndValue.ToDictionary(x => x.Key.Replace("dBm", ""), x => x.Value);
                    // Receives the RSSI_Level value read from hspa_final_param.txt in
                    // ParamFilepath, with a 255-character limit passed to GetPrivateProfileString.
                    StringBuilder RSSIValue = new StringBuilder(255);

                    // Only bands 1, 2, 5 and 8 have a section in the parameter file; any other
                    // band, band 4 included, ends the method with -1 before any reading is used.
                    if (parameters.Band == RfBand.WCDMA_BC1)
                        GetPrivateProfileString("HSPA_BAND1_TEST_PARAM", "RSSI_Level ", "", RSSIValue, 255, Path.Combine(ParamFilepath, "hspa_final_param.txt"));
                    else if (parameters.Band == RfBand.WCDMA_BC2)
                        GetPrivateProfileString("HSPA_BAND2_TEST_PARAM", "RSSI_Level ", "", RSSIValue, 255, Path.Combine(ParamFilepath, "hspa_final_param.txt"));
                    else if (parameters.Band == RfBand.WCDMA_BC5)
                        GetPrivateProfileString("HSPA_BAND5_TEST_PARAM", "RSSI_Level ", "", RSSIValue, 255, Path.Combine(ParamFilepath, "hspa_final_param.txt"));
                    else if (parameters.Band == RfBand.WCDMA_BC8)
                        GetPrivateProfileString("HSPA_BAND8_TEST_PARAM", "RSSI_Level ", "", RSSIValue, 255, Path.Combine(ParamFilepath, "hspa_final_param.txt"));
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    "CDMA Band " + parameters.Band + " not support to test RSSI", System.Diagnostics.TraceEventType.Error);
                        overallStatus = ZendaZa.StepResult.Failed;
                        return -1;
                    }

                    double calibrateLimit = Convert.ToDouble(RSSIValue.ToString());

                    // With no RSSI entry the loop below does not run, so execution falls through
                    // to the final status check and returns -1.
                    if (limitNameAndValue.Count == 0)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "There is no Rssi value returned by SMTM API!", System.Diagnostics.TraceEventType.Error);
                        overallStatus = ZendaZa.StepResult.Failed;
                    }

                    // The loop returns 0 after storing the factor, so only the first RSSI entry in
                    // enumeration order is used.
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "Calibrate-Target = " + calibrateLimit.ToString(), System.Diagnostics.TraceEventType.Information);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "FINAL RX Meas = " + pair.Value, System.Diagnostics.TraceEventType.Information);
                        // Example: a file target of -60 and a measured -61.5 give a loss of -1.5;
                        // with a stored downlink loss of 2.0, the loaded factor is -2.0 and the
                        // stored factor becomes -3.5.
                        double NewRxFactor = pair.Value - calibrateLimit;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "RX Calibrate-Calculated loss = " + NewRxFactor, System.Diagnostics.TraceEventType.Information);
                        double factor;
                        // The stored loss for this band and RxChannel is loaded negated, so adding
                        // it below subtracts the loss already in the table from the newly measured
                        // difference.
                        LoadCalFactorForCurrentChannel(SignalType.WCDMA, parameters.Band.ToString(),
                            parameters.RxChannel.ToString(), RfDirection.Downlink, out factor);
                        NewRxFactor = NewRxFactor + factor;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "FINAL RX Cal Factor to be stored= " + NewRxFactor, System.Diagnostics.TraceEventType.Information);
                        string message = device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + ","
                            + string.Format("{0:0.00}", NewRxFactor);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            message, System.Diagnostics.TraceEventType.Information);
                        // The record is model, band enum name, Downlink, channel and factor to two
                        // decimals, for example Model,WCDMA_BC1,Downlink,<RxChannel>,-3.50.
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + ","
                            + string.Format("{0:0.00}", NewRxFactor));
                        return 0;
                    }
                }
                else
                {
                    //BER Limit Verification
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        "Check Test limit for BLER.", System.Diagnostics.TraceEventType.Information);
                    // The BER check reads the full results with the 12.2K token; it does not
                    // depend on anything the RSSI block left in the dictionary.
                    limitNameAndValue.Clear();
                    limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "BER", "NS", "CH", "12.2K");
                    if (limitNameAndValue.Count == 0)
                    {
                        string message = "There is no BER value returned by SMTM API!";
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                             message, System.Diagnostics.TraceEventType.Error);

                        overallStatus = ZendaZa.StepResult.Failed;
                    }
                    else
                    {
                        foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                        {
                            // Uses TxChannel for the limit lookup, the same as the RSSI loop check
                            // above.
                            curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key, parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                            if (curStepStatus != ZendaZa.StepResult.Passed)
                                overallStatus = curStepStatus;
                        }
                    }
                }
            }

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults",
                "All limit check done. OverallStatus:" + overallStatus.ToString(), System.Diagnostics.TraceEventType.Information);

            // Any non-Passed status maps to -1; the caller passes this code on as the result value
            // for EvalAndLogResults.
            if (overallStatus != ZendaZa.StepResult.Passed)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Runs one transmit test: it maps the band, loads the uplink attenuation table, starts the
        /// measurement, evaluates the shared results and then converts the code into a final status
        /// through the status spec. When CheckIfTestShouldRun is false, the return happens inside
        /// the try block, so the header is written but no result or footer line is.
        /// </summary>
        public int SamsungNonsignalingWcdmaTx_TEST(SamsungNonsignalingWcdmaTxParameters parameters)
        {
            int testStatus = 0;
            string logMessage = string.Empty;

            // Built once per call and passed by ref, so BuildSamsungAttenTable can fill its
            // frequency and loss arrays before it is sent to the SMTM library.
            SMTM_SHARP_DEMO.atten_set_table atten = new SMTM_SHARP_DEMO.atten_set_table(64, 64);

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                if (!parameters.CheckIfTestShouldRun())
                {
                    return 777777773;
                }

                if (SamsungRfObject != null)
                {
                    SMTM_SHARP_DEMO.HSPA_BAND SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND1;
                    SMTM_SHARP_DEMO.RAT SMTM_RAT = SMTM_SHARP_DEMO.RAT.HSPA;
                    bool paramError = false;

                    SMTM_RAT = SMTM_SHARP_DEMO.RAT.HSPA;
                    // Bands 1, 2, 4, 5 and 8 map to SMTM band values; any other band sets
                    // paramError, and the test is then reported with its own negative code without
                    // touching the instrument.
                    if (parameters.Band == RfBand.WCDMA_BC1)
                        SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND1;
                    else if (parameters.Band == RfBand.WCDMA_BC2)
                        SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND2;
                    else if (parameters.Band == RfBand.WCDMA_BC4)
                        SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND4;
                    else if (parameters.Band == RfBand.WCDMA_BC5)
                        SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND5;
                    else if (parameters.Band == RfBand.WCDMA_BC8)
                        SMTM_HSPA_BAND = SMTM_SHARP_DEMO.HSPA_BAND.WBAND8;
                    else
                        paramError = true;

                    if (!paramError)
                    {
                        // The table is built from the uplink cal channels for the band; TxChannel
                        // is used only in the builder's log line.
                        BuildSamsungAttenTable(SignalType.WCDMA, parameters.Band, parameters.TxChannel, RfDirection.Uplink, ref atten);

                        // A return value other than 1 is only logged, and the test goes on with
                        // whatever attenuation the instrument already holds.
                        if (SamsungRfObject.RF_Set_Atten_Table(SMTM_RAT, atten) == 1)
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        else
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                    "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);

                        SMTM_SHARP_DEMO.hspa_tx_quality hspa_result = new SMTM_SHARP_DEMO.hspa_tx_quality();
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            string.Format("Set Band {0}, Channel {1} to HSPA Tx Test", SMTM_HSPA_BAND.ToString(), parameters.Channel),
                            System.Diagnostics.TraceEventType.Information);

                        //Test
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int iResult = 0;

                        // The boolean flags pick which measurements the SMTM call performs; the
                        // same flags decide below which results are limit-checked.
                        iResult = SamsungRfObject.NS_HSPA_TX_Test(SMTM_HSPA_BAND, parameters.Channel, ref hspa_result,
                            parameters.b_minpower, parameters.b_maxpower, parameters.b_EVM, parameters.b_FreqErr, parameters.b_SEM,
                            parameters.b_ACLR, parameters.b_OBW, parameters.b_PCDE, parameters.b_maxpowercurrent,parameters.b_powerloop,parameters.b_ILPC);

                        // iResult is only logged; the pass/fail outcome comes entirely from the
                        // limit checks on the result dictionary.
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "smtmAPI.hTestTxByParam test status:" + iResult, System.Diagnostics.TraceEventType.Information);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", System.Diagnostics.TraceEventType.Information);

                        // Reads the static dictionary shared by all instances; it must have been
                        // created beforehand, for example by ClearTestItem_TestResult_Dictionary,
                        // or Count would throw.
                        testStatus = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        // Clearing after evaluation keeps these entries from being evaluated again
                        // by the next test that reads the same dictionary.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        testStatus = -9039967;
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    testStatus = -9039357;
                }
            }
            catch (Exception ex)
            {
                // Also cleared on failure, so partial results from an aborted run cannot reach the
                // next test's evaluation.
                TestItem_TestResult.Clear();
                // Replaces testStatus with the handler's fixed negative code, and logMessage
                // carries the exception text into the result line below.
                testStatus = ExceptionHandler(ex, out logMessage);
            }
            if (parameters != null)
            {
                // testStatus goes in as the measured result and is overwritten with the status:
                // with limits of 0 to 0, a 0 from evaluation gives status 0 and a -1 gives status
                // 1.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, testStatus, out testStatus,
                    null, logMessage, null);
            }
            // Logs the status after EvalAndLogResults has replaced it, so the footer shows 0 or 1
            // instead of the raw evaluation code.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, testStatus.ToString());

            return testStatus;
        }

        /// <summary>
        /// Evaluates transmit results for the six flags checked below, in a fixed order. In
        /// calibration, the first max-power entry becomes an uplink cal factor and the method
        /// returns 0 without running any other check.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingWcdmaTxParameters parameters, Dictionary<string, double> testItem_TestResult)
        {
            ZendaZa.StepResult overallStatus = ZendaZa.StepResult.Passed, curStepStatus = ZendaZa.StepResult.Passed;
            Dictionary<string, double> limitNameAndValue;

            if (testItem_TestResult.Count == 0)
            {
                string message = "There is no test item returned by SMTM API!";
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                     message, System.Diagnostics.TraceEventType.Error);
                return -1;
            }
            else
                PrintOriginalTestItemAndTestResult(testItem_TestResult);

            limitNameAndValue = new Dictionary<string, double>();

            if (parameters.b_maxpower)
            {
                limitNameAndValue.Clear();
                // Keys are upper-cased before the WCDMA_ prefix is added, so a lower-case key and
                // its upper-case form map to the same limit name.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "MAX_POWER", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no Max Power value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        // The calibration branch is inside the loop and returns, so only the first
                        // max-power entry is used, and the power-loop, EVM, ACLR, frequency-error
                        // and min-power checks are skipped.
                        if (RunningCalibration == true)
                        {
                            // The target is the midpoint of the limit window: USL 24 and LSL 22
                            // give (24-22)/2+22 = 23.
                            double calibrateLimit = (rfTest.GetUSL(device, "WCDMA_" + pair.Key.ToUpper()) - rfTest.GetLSL(device, "WCDMA_" + pair.Key.ToUpper())) / 2 + rfTest.GetLSL(device, "WCDMA_" + pair.Key.ToUpper());
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "Calibrate-Target = " + calibrateLimit.ToString(), System.Diagnostics.TraceEventType.Information);
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "FINAL TX Meas = " + pair.Value, System.Diagnostics.TraceEventType.Information);
                            // Example: measured 23.5 against target 23 gives 0.5; with a stored
                            // uplink loss of 1.2 the loaded factor is -1.2, so 0.5 + -1.2 = -0.7
                            // is stored.
                            double NewTxFactor = pair.Value - calibrateLimit;
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "TX Calibrate-Calculated loss = " + NewTxFactor, System.Diagnostics.TraceEventType.Information);

                            double factor;
                            // Uses TxChannel for the uplink loss, matching the channel written
                            // into the stored record below.
                            LoadCalFactorForCurrentChannel(SignalType.WCDMA, parameters.Band.ToString(),
                                parameters.TxChannel.ToString(), RfDirection.Uplink, out factor);
                            NewTxFactor = NewTxFactor + factor;
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "FINAL TX Cal Factor to be stored= " + NewTxFactor, System.Diagnostics.TraceEventType.Information);
                            string message = device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.TxChannel + ","
                                + string.Format("{0:0.00}", NewTxFactor);

                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                message, System.Diagnostics.TraceEventType.Information);
                            // The record has the same layout as the downlink one, with Uplink and
                            // TxChannel, for example Model,WCDMA_BC1,Uplink,<TxChannel>,-0.70.
                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.TxChannel + ","
                                + string.Format("{0:0.00}", NewTxFactor));

                            return 0;
                        }

                        // This line is reached only outside calibration, so in a normal run every
                        // max-power entry is limit-checked against the band and TxChannel.
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            // This and the later blocks each read the full results afresh; a missing entry marks
            // the run Failed but does not stop the remaining checks.
            if (parameters.b_powerloop)
            {
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "OPEN_LOOP_POWER", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no Open Loop Power value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            if (parameters.b_EVM)
            {
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "EVM", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no EVM value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            if (parameters.b_ACLR)
            {
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "ACLR", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no ACLR value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            if (parameters.b_FreqErr)
            {
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "FREQ_ERR", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no Freq Error value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            if (parameters.b_minpower)
            {
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "MIN_POWER", "NS", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    string message = "There is no Min Power value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                         message, System.Diagnostics.TraceEventType.Error);

                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> pair in limitNameAndValue)
                    {
                        curStepStatus = rfTest.CheckLimits(device, "WCDMA_" + pair.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), pair.Value);
                        if (curStepStatus != ZendaZa.StepResult.Passed)
                            overallStatus = curStepStatus;
                    }
                }
            }

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults",
                "All limit check done. OverallStatus:" + overallStatus.ToString(), System.Diagnostics.TraceEventType.Information);

            // Returns -1 if any enabled check failed or any enabled measurement was missing, and 0
            // otherwise, including when no flag was set.
            if (overallStatus != ZendaZa.StepResult.Passed)
                return -1;
            else
                return 0;
        }
        #endregion
        #region Property
        /// <summary>
        /// Static, so one folder of parameter files is shared by all instances; the receive
        /// calibration reads hspa_final_param.txt from it.
        /// </summary>
        public static string ParamFilepath { get; set; }
        /// <summary>
        /// Must be set through SetCalTable before calibration, since loading and storing factors
        /// both call it.
        /// </summary>
        public RFCalTable rfCalTable { get; set; }
        /// <summary>
        /// Copied from the device by SetDevice; used as the model key when looking up cal losses
        /// and channel lists.
        /// </summary>
        public string strModel { get; set; }
        #endregion
        #region Private Field
        /// <summary>
        /// Switches both evaluators from limit checking to factor calculation; set by the caller,
        /// for example from IsRunningCalibration.
        /// </summary>
        public bool RunningCalibration { get; set; }

        #endregion

        #region Static Field
        /// <summary>
        /// Shared by every instance; the test methods read and clear it after each run.
        /// </summary>
        public static Dictionary<string, double> TestItem_TestResult { get; set; }
        #endregion

        #region Protected Property
        /// <summary>
        /// Static limit source used by both evaluators; replaced for all instances by SetRfTest.
        /// </summary>
        protected static RfTest rfTest { get; set; }
        /// <summary>
        /// Static, so SetDevice on one instance changes the device used by every instance.
        /// </summary>
        protected static ZendaZa.IDevice device { get; set; }
        #endregion

        #region Public Method
        public void SetRfTest(RfTest newrfTest)
        {
            rfTest = newrfTest;
        }

        public void SetDevice(ZendaZa.IDevice newDevice)
        {
            device = newDevice;
            // Reads Model right away, so a null device throws here instead of later during
            // evaluation.
            strModel = device.Model;
        }

        /// <summary>
        /// Decides from cached use-case values whether a calibration run is requested. A
        /// CIT_Analyzer use case is replaced by the recipe type the user selected and written back
        /// to the cache, and a missing or None use case throws so that no test starts.
        /// </summary>
        public bool IsRunningCalibration(ICache cache)
        {
            UseCase finalUseCase = cache.Read<UseCase>("FinalUseCase", UseCase.None);
            if (finalUseCase == UseCase.CIT_Analyzer)
            {
                string userSelectedRecipeType = cache.Read<string>("UserSelectedRecipeType", string.Empty);
                if (userSelectedRecipeType.Trim() != string.Empty)
                {
                    // Enum.Parse throws an ArgumentException when the text is not a UseCase name,
                    // so an unknown recipe type also stops the run.
                    finalUseCase = (UseCase)Enum.Parse(typeof(UseCase), userSelectedRecipeType);
                    // Later reads of FinalUseCase get the resolved use case instead of
                    // CIT_Analyzer, so the recipe lookup happens only once.
                    cache.Store<UseCase>("FinalUseCase", finalUseCase); //writing back to cache so that it can be used by other places
                }
                else
                {
                    finalUseCase = UseCase.None;
                    throw new Exception("Use Case is CIT_Analyzer, but User Selected Recipe Type is empty, can't start test!");
                }
            }
            if (finalUseCase == UseCase.None)
            {
                throw new Exception("Use Case is None, can't start test!");
            }
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                string.Format("Final Use Case:{0}.", finalUseCase.ToString()), TraceEventType.Information);

            // Only Cal_Radiated counts as calibration; every other use case returns false and runs
            // limit checks.
            if (finalUseCase == UseCase.Cal_Radiated || finalUseCase == UseCase.Cal_Radiated)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                    "Running Calibration test for " + finalUseCase.ToString(), TraceEventType.Information);
                return true;
            }
            else
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                    "Running regular test for " + finalUseCase.ToString(), TraceEventType.Information);
                return false;
            }
        }

        /// <summary>
        /// Returns true for any test, device and cache; none of its arguments are read.
        /// </summary>
        public bool IsTestShouldRun(string currentTestName, ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            return true;
        }

        /// <summary>
        /// Runs the preset test again with the given RAT and pattern so that the test settings are
        /// applied once more; any failure is logged with its stack trace and rethrown to the
        /// caller.
        /// </summary>
        public void ReloadTestParameters(string testName, SMTM_SHARP_DEMO.RAT rAT, SMTM_SHARP_DEMO.Pattern pattern)
        {
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                "Need to reload test parameters...", System.Diagnostics.TraceEventType.Information);

            try
            {
                SamsungRfPreSetParameters parameters = new SamsungRfPreSetParameters()
                {
                    rfPattern = pattern,
                    Signal = rAT,
                };
                // The spec gets limits of 0 and 0, which SamsungRfPreSet_TEST receives as its
                // StatusSpec.
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                parameters.StatusSpec = testSpec;
                // The name comes from the running method, so the preset run is logged under
                // ReloadTestParameters.
                parameters.TestName = MethodBase.GetCurrentMethod().Name;

                SamsungRfPreSet_TEST(parameters);
            }
            catch (Exception ex)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                     "Reload test parameters error." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace, System.Diagnostics.TraceEventType.Error);
                throw ex;
            }

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                    "Reload test parameters done.", System.Diagnostics.TraceEventType.Information);
        }

        public void SetCalTable(RFCalTable newRfCalTable)
        {
            rfCalTable = newRfCalTable;
        }

        /// <summary>
        /// Creates the shared dictionary on first use and empties it afterwards, so the test
        /// methods can read Count and call Clear on it without a null check.
        /// </summary>
        public void ClearTestItem_TestResult_Dictionary()
        {
            if (TestItem_TestResult == null)
                TestItem_TestResult = new Dictionary<string, double>();
            else
                TestItem_TestResult.Clear();
        }
        #endregion
        #region Exception Handling
        /// <summary>
        /// This is the Common Function Used by the Sofware to Handle Exceptions (in RF Part)!
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="logMessage"></param>
        /// <returns></returns>
        public static int ExceptionHandler(Exception ex, out string logMessage)
        {
            // Every exception maps to this one status code; the exception's message is passed back
            // through logMessage.
            int status = 0;
            status = -9039858;
            logMessage = ex.Message;

            // Writes a footer with the message and stack trace; a test method that calls this
            // still writes its own footer later, so one exception yields two footer lines.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING,
                ex.Message + Environment.NewLine + ex.StackTrace, status.ToString());
            return status;
        }
        #endregion
        #region Common Approach
        /// <summary>
        /// This method was used by the Client RF DLL to evaluate the test result according to the test limit!
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="spec"></param>
        /// <param name="result"></param>
        /// <param name="status"></param>
        /// <param name="szTestTime"></param>
        /// <param name="message1"></param>
        /// <param name="message2"></param>
        /// <returns></returns>
        public static int EvalAndLogResults(string testName, TestSpec spec, double result, out int status,
            string szTestTime = null, string message1 = null, string message2 = null)
        {
            // retValue is never changed, so callers get 0 back; the outcome is returned only
            // through status.
            int retValue = 0;
            //Verify if the input is Infinity of undefined.
            if (Double.IsPositiveInfinity(result) || Double.IsNegativeInfinity(result))
            {
                // An infinite result is replaced by a fixed finite code before the range check,
                // and the status set here is then overwritten by that check.
                result = -9039598;
                status = -9039598;
                if (string.IsNullOrEmpty(message1))
                {
                    message1 = "Attempting to log an infinite (invalid) result.";
                }
            }
            // A NaN result is handled the same way with a different code; both replacement values
            // stay in the logged result column.
            if (Double.IsNaN(result))
            {
                result = -9039485;
                status = -9039485;
                if (string.IsNullOrEmpty(message1))
                {
                    message1 = "Result is not a number (NaN).";
                }
            }
            // Status is 0 when the result lies inside the spec limits, ends included, and 1
            // otherwise.
            if (EvaluateResults(spec, result))
            {
                status = 0;
            }
            else
            {
                status = 1;
            }
            LogResults(testName, spec, result, status, message1, message2);
            return retValue;
        }

        private static void LogResults(string testName, TestSpec spec, double result, int status, string message1, string message2)
        {
            // Writes one tab-separated line: test name, measurement code, description, low and
            // high limits, result, status and the two messages.
            string logMsg = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}", new object[]  { testName, spec.MeasCode, 
                        spec.MeasCodeDescription, spec.LowLimit, spec.HighLimit, result, status, message1, message2 });
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING,
                    "EvalAndLogResults", logMsg, System.Diagnostics.TraceEventType.Information);
        }

        /// <summary>
        /// Range check with both limits inclusive: with limits 0 and 0 only an exact 0 passes;
        /// infinities and NaN always fail.
        /// </summary>
        private static bool EvaluateResults(TestSpec spec, double result)
        {
            //Verify if the input is Infinity of undefined.
            if (Double.IsPositiveInfinity(result) || Double.IsNegativeInfinity(result))
            {
                return false;
            }
            if (Double.IsNaN(result))
            {
                return false;
            }
            if (result >= spec.LowLimit && result <= spec.HighLimit)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Cal Fcator
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, RfDirection rfDirection, out double factor)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            // Loads the stored loss for the model, signal type, band, direction and channel, with
            // the channel text converted back to an integer.
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), null);
            Log.Info(methodName, string.Format("Path loss in local file for channel {0} is {1}", channel, factor.ToString()));
            // Negated so that callers can add it: a stored loss of 1.5 comes back as -1.5.
            factor = 0 - factor;
        }

        /// <summary>
        /// Fills the attenuation table the SMTM library corrects its readings by: the band's cal
        /// channels (or their defaults) as frequencies in MHz with their losses, on the transmit
        /// side for the uplink and on the receive side for the downlink.
        /// </summary>
        private void BuildSamsungAttenTable(SignalType signalType, RfBand band, int channel, RfDirection rfDirection, ref SMTM_SHARP_DEMO.atten_set_table table)
        {
            string strChannels, strLosses, unit;
            // Supplies two comma-separated lists: the cal channels for the band and direction, and
            // their losses in matching order.
            GetChannelArray(strModel, signalType, band, rfDirection, out strChannels, out strLosses);
            // RemoveEmptyEntries drops empty items, so a trailing or doubled comma does not create
            // a zero-length channel or loss entry.
            string[] chs = strChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] losses = strLosses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            bool uplink = rfDirection == RfDirection.Uplink;
            float[] freqs = uplink ? table.tx_freqmhz : table.rx_freqmhz;
            float[] values = uplink ? table.tx_lossvalue : table.rx_lossvalue;
            // Pairs are written only up to the shortest of the two lists and the table array: 3
            // channels and 2 losses give 2 entries, and longer lists are cut to the array length.
            int count = Math.Min(Math.Min(chs.Length, losses.Length), freqs.Length);
            for (int i = 0; i < count; i++)
            {
                // Each channel number is converted to its frequency for this signal type, band and
                // direction; the unit text returned is not used.
                freqs[i] = (float)Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(signalType.ToString(), band.ToString(), Convert.ToInt32(chs[i]), rfDirection, out unit);
                values[i] = (float)Convert.ToDouble(losses[i]);
            }
            // Sets only the count for the direction being filled, so the other direction's entries
            // and count stay as they were.
            if (uplink)
                table.num_loss_tx = count;
            else
                table.num_loss_rx = count;
            Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0} {1} channel {2}: losses {3} at channels {4}", band, rfDirection, channel, strLosses, strChannels));
        }
        #endregion
    }
}
