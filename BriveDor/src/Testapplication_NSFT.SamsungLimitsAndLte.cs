/*
 * Runs Samsung SDK LTE non-signaling receive and transmit tests and checks their results against
 * limits. Each test entry point maps the requested RfBand to the SDK band enum. It then fills and
 * loads an attenuation table for the channel, runs the SDK test, and hands the shared
 * TestItem_TestResult dictionary to an evaluation step before clearing it. For receive, evaluation
 * pulls RSSI and BLER entries, shortens their names with GetLimitNameAndValue and checks each one
 * against limits; when RunningCalibration is set, it instead turns the reference RSSI reading into
 * a stored downlink cal factor. Other than the early return for tests that should not run, every
 * path ends in EvalAndLogResults and a log footer.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace BriveDor
{
    using testapplication;

    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Logs every raw entry as "key:value" under this method's name, so the unprocessed SDK
        /// names and values are on record before any renaming or limit check.
        /// </summary>
        private static void PrintOriginalTestItemAndTestResult(Dictionary<string, double> testItem_TestResult)
        {
            foreach (KeyValuePair<string, double> tempPair in testItem_TestResult)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, System.Reflection.MethodBase.GetCurrentMethod().Name, tempPair.Key + ":" + tempPair.Value, System.Diagnostics.TraceEventType.Information);
            }
        }

        /// <summary>
        /// The first entry is the key word; the others, up to four, are the fields to remove.
        /// </summary>
        private static Dictionary<string, double> GetLimitNameAndValue(Dictionary<string, double> testItem_TestResult, string[] keyWordsAndFieldsToRemove)
        {
            // Five fixed slots are used, so missing entries stay null and anything past the fifth
            // is dropped. Null remover slots are skipped later by IsNullOrEmpty. Slot 0 is the
            // keyword and goes to string.Contains, so the array needs a non-null first entry.
            string[] fields = new string[5];
            Array.Copy(keyWordsAndFieldsToRemove, fields, Math.Min(keyWordsAndFieldsToRemove.Length, fields.Length));
            return GetLimitNameAndValue(testItem_TestResult, fields[0], fields[1], fields[2], fields[3], fields[4]);
        }

        private static Dictionary<string, double> GetLimitNameAndValue(Dictionary<string, double> testItem_TestResult, string keyWords, string unecessaryFiledToBeRemoved, string secondUnecessaryFiledToBeRemoved)
        {
            // Passing null disables the third remover, because IsNullOrEmpty short-circuits its
            // test in the core overload.
            return GetLimitNameAndValue(testItem_TestResult, keyWords, unecessaryFiledToBeRemoved, secondUnecessaryFiledToBeRemoved, null);
        }

        private static Dictionary<string, double> GetLimitNameAndValue(Dictionary<string, double> testItem_TestResult, string keyWords, string unecessaryFiledToBeRemoved, string secondUnecessaryFiledToBeRemoved, string thirdUnecessaryFiledToBeRemoved)
        {
            // Passing null disables the fourth remover in the same way.
            return GetLimitNameAndValue(testItem_TestResult, keyWords, unecessaryFiledToBeRemoved, secondUnecessaryFiledToBeRemoved, thirdUnecessaryFiledToBeRemoved, null);
        }

        /// <summary>
        /// Returns a new dictionary, so the caller's dictionary is never changed. Only keys
        /// containing the keyword are kept, each renamed by dropping every underscore-separated
        /// part that contains any non-empty remover.
        /// </summary>
        private static Dictionary<string, double> GetLimitNameAndValue(Dictionary<string, double> testItem_TestResult, string keyWords, string unecessaryFiledToBeRemoved, string secondUnecessaryFiledToBeRemoved, string thirdUnecessaryFiledToBeRemoved, string fourthUnecessaryFiledToBeRemoved)
        {
            Dictionary<string, double> limitNameAndValue = new Dictionary<string, double>();
            string originalKey = string.Empty;

            // Iteration follows the dictionary's enumeration order, which decides which entry wins
            // when two keys shorten to the same name.
            foreach (KeyValuePair<string, double> item in testItem_TestResult)
            {
                // The key is upper-cased but keyWords is not, so a keyword holding lowercase
                // letters never matches. Callers pass uppercase words such as "RSSI" and "BLER".
                if (item.Key.ToUpper().Contains(keyWords))
                {
                    //Remove some fileds from the limit name.
                    originalKey = string.Empty;
                    // Example with removers "LTE", "CH" and "NS": "LTE_CH1_RSSI_AT_-57DBM" splits
                    // into LTE, CH1, RSSI, AT and -57DBM. LTE and CH1 are dropped, which leaves
                    // "RSSI_AT_-57DBM".
                    foreach (string qItem in item.Key.ToUpper().Split('_'))
                    {
                        // Matching is a case-insensitive substring test, not equality, so the
                        // remover "CH" drops any part containing those letters, not only channel
                        // parts such as "CH1".
                        if (!string.IsNullOrEmpty(unecessaryFiledToBeRemoved) && qItem.ToUpper().Contains(unecessaryFiledToBeRemoved.ToUpper()) ||
                            !string.IsNullOrEmpty(secondUnecessaryFiledToBeRemoved) && qItem.ToUpper().Contains(secondUnecessaryFiledToBeRemoved.ToUpper()) ||
                            !string.IsNullOrEmpty(thirdUnecessaryFiledToBeRemoved) && qItem.ToUpper().Contains(thirdUnecessaryFiledToBeRemoved.ToUpper()) ||
                            !string.IsNullOrEmpty(fourthUnecessaryFiledToBeRemoved) && qItem.ToUpper().Contains(fourthUnecessaryFiledToBeRemoved.ToUpper()))
                        {
                            continue;
                        }
                        else
                        {
                            // The first kept part starts the name, and later parts are joined with
                            // '_'. If every part is removed, the name stays empty and "" becomes a
                            // key.
                            if (originalKey.Length == 0)
                            {
                                originalKey = qItem;
                            }
                            else
                            {
                                originalKey = originalKey + '_' + qItem;
                            }
                        }
                    }

                    // When two source keys shorten to the same name, only the first one met is
                    // kept and later values are silently ignored.
                    if (!limitNameAndValue.ContainsKey(originalKey))
                    {
                        limitNameAndValue.Add(originalKey, item.Value);
                    }
                }
            }
            // The result may be empty when no key contains the keyword. Callers treat that as a
            // missing measurement.
            return limitNameAndValue;
        }

        /// <summary>
        /// This function takes a Samsung LTE Non-signaling Rx parameter and then run a RF test with SDK and then evaluate and log the results.
        /// </summary>
        public int SamsungNonsignalingLteRx_TEST(SamsungNonsignalingLteRxParameters parameters)
        {
            // Stays 0 unless a failure branch, the evaluation or the exception handler overwrites
            // it, and it is then passed through EvalAndLogResults.
            int retCode = 0;
            string retString = String.Empty;
            string hintMessage = string.Empty;

            // Created here but filled by BuildSamsungAttenTable through ref before it is sent to
            // the SDK.
            SMTM_SHARP_DEMO.atten_set_table my_atten = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // This return happens inside the try, so it skips EvalAndLogResults and LogFooter,
                // and the header logged above gets no footer.
                if (!parameters.CheckIfTestShouldRun())
                    return 777777773;

                // Without the SDK object no test is run, and the fixed error code below goes
                // through the normal status evaluation.
                if (SamsungRfObject != null)
                {
                    // BAND1 is only a placeholder: every supported branch below overwrites it, and
                    // unsupported bands never reach the SDK call.
                    SMTM_SHARP_DEMO.LTE_BAND SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND1;
                    SMTM_SHARP_DEMO.RAT rat = SMTM_SHARP_DEMO.RAT.LTE;
                    bool unSupported = false;
                    // The explicit band checks come before the B1–B32 range test, so these bands
                    // use their named SDK values whatever their position in RfBand.
                    if (parameters.Band == RfBand.LTE_BC66)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND66;
                    }
                    else if (parameters.Band == RfBand.LTE_BC71)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND71;
                    }
                    else if (parameters.Band == RfBand.LTE_BC38)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND38;
                    }
                    else if (parameters.Band == RfBand.LTE_BC39)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND39;
                    }
                    else if (parameters.Band == RfBand.LTE_BC40)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND40;
                    }
                    else if (parameters.Band == RfBand.LTE_BC41)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND41;
                    }
                    else if ((parameters.Band >= RfBand.LTE_BC1) && (parameters.Band <= RfBand.LTE_BC32))
                    {
                        // Bands 1 to 32 map by offset, so RfBand.LTE_BC1 becomes library value 1 and B3
                        // becomes 3. This relies on B1 to B32 being contiguous in RfBand.
                        SamsungBand = (SMTM_SHARP_DEMO.LTE_BAND)(1 + ((int)parameters.Band - (int)RfBand.LTE_BC1));
                    }
                    else
                    {
                        // Any band not matched above, for example one past LTE_BC32 without an
                        // explicit case, ends up here and leads to the invalid-band code instead
                        // of a test.
                        unSupported = true;
                    }

                    if (unSupported == false)
                    {
                        // Receive uses the downlink direction with the Rx channel, so the
                        // attenuation comes from the downlink cal entries for that band and
                        // channel.
                        BuildSamsungAttenTable(SignalType.LTE_FDD, parameters.Band, parameters.RxChannel, RfDirection.Downlink, ref my_atten);

                        // The SDK reports success as 1. A failure is only logged at information
                        // level, and the test still runs with whatever attenuation the tester
                        // holds.
                        if (SamsungRfObject.RF_Set_Atten_Table(rat, my_atten) == 1)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);
                        }
                        SMTM_SHARP_DEMO.lte_rx_quality myRxQuality;
                        myRxQuality = new SMTM_SHARP_DEMO.lte_rx_quality();
                        // This shared static limit-fail flag is reset before each run so that a
                        // failure from an earlier test is not carried into this one.
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int SamsungTestReturnValue = 0;
                        // Each boolean argument enables one measurement, and the evaluation below
                        // only looks for RSSI when b_looprssi is set and for BLER when b_Fer is
                        // set.
                        SamsungTestReturnValue = SamsungRfObject.NS_LTE_RX_Test(SamsungBand, parameters.RxFrequence,
                                                     ref myRxQuality,
                                                     parameters.b_RSRP,
                                                     parameters.b_RSSI,
                                                     parameters.b_Fer,
                                                     parameters.b_CINR,
                                                     parameters.b_RSRQ,
                                                     parameters.b_RSRP2,
                                                     parameters.b_RSSI2,
                                                     parameters.b_Fer2,
                                                     parameters.b_CINR2,
                                                     parameters.b_RSRQ2,

                                                     parameters.b_RSRP3,//DIV RSRP
                                                     parameters.b_RSRP4,
                                                     parameters.b_RSRP5,
                                                     parameters.b_RSRP6,

                                                     parameters.b_CINR3,//DIV CINR
                                                     parameters.b_CINR4,
                                                     parameters.b_CINR5,
                                                     parameters.b_CINR6,

                                                     parameters.b_Fer3,//DIV FER
                                                     parameters.b_Fer4,
                                                     parameters.b_Fer5,
                                                     parameters.b_Fer6,
                                                     parameters.b_looprssi
                                                     );
                        // The SDK return value is only logged. Pass or fail is decided from the
                        // collected result entries, not from this status.
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.lTestRXByParam test status:" + SamsungTestReturnValue, System.Diagnostics.TraceEventType.Information);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", System.Diagnostics.TraceEventType.Information);
                        // TestItem_TestResult is shared instance state holding the result entries
                        // read after the SDK run, and it is evaluated here.
                        retCode = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        // Clearing after evaluation makes the next test start with an empty result
                        // set, so stale entries cannot be checked twice.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        // Unsupported bands give this fixed code, which EvalAndLogResults then
                        // evaluates like any other return code.
                        retCode = -9039967;
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    retCode = -9039357;
                }
            }
            catch (Exception Ex)
            {
                // The shared results are also cleared on an exception, so partial entries from a
                // failed run do not reach the next test.
                TestItem_TestResult.Clear();
                // ExceptionHandler turns the exception into a return code and a message. The
                // message is passed on to EvalAndLogResults.
                retCode = ExceptionHandler(Ex, out retString);
            }

            if (parameters != null)
            {
                // Evaluates retCode against the test's StatusSpec and writes the final code back
                // into retCode through the out parameter, and that code is what gets returned.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec,
                    retCode, out retCode, null, retString, null);
            }

            // The footer records the final code after status evaluation, not the raw code from the
            // test.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, retCode.ToString());
            return retCode;
        }


        /// <summary>
        /// Returns 0 only when every enabled check passes. RSSI limits are checked when b_looprssi
        /// is set and BLER limits when b_Fer is set, and with neither flag set it returns 0 after
        /// logging the raw entries. In calibration mode it returns 0 right after storing a cal
        /// factor.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingLteRxParameters parameters, Dictionary<string, double> testItem_TestResult)
        {
            ZendaZa.StepResult stepResult = ZendaZa.StepResult.Passed;
            ZendaZa.StepResult retResult = ZendaZa.StepResult.Passed;
            // If nothing there, tell us & drop a hint:
            if (testItem_TestResult.Count == 0)
            {
                // An empty result set means the SDK produced nothing to judge, so the method fails
                // at once with -1 and runs no limit checks.
                string hintMessage = "There is no test item returned by SMTM API!";
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, hintMessage, System.Diagnostics.TraceEventType.Error);
                // Returning here skips the raw-value log and all limit checks.
                return -1;
            }

            PrintOriginalTestItemAndTestResult(testItem_TestResult);

            // The same dictionary variable is later reassigned to the BLER entries. Each
            // GetLimitNameAndValue call returns a fresh dictionary, so the Clear calls only empty
            // the previous one.
            Dictionary<string, double> rssiLimitNameAndValue = new Dictionary<string, double>();
            // "NS" is removed only for RSSI names, so parts containing NS are stripped from RSSI
            // limit names but kept in BLER names.
            if (parameters.b_looprssi)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Check Test limit for RSSI.", System.Diagnostics.TraceEventType.Information);

                // Clear/empty/blank all values in rssiLimitNameAndValue just in case
                rssiLimitNameAndValue.Clear();

                // extract all RSSI limt names/values into a new dictionary (use GetLimitNameAndValue(....) function above);
                rssiLimitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "RSSI", "LTE", "CH", "NS");

                // check if the RSSI limit values extracted are valid:
                if (rssiLimitNameAndValue.Count == 0)
                {

                    // A requested RSSI measurement with no matching entries counts as a failure,
                    // but evaluation goes on to the BLER check.
                    string hintMessage = "There is no Rssi Loop value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, hintMessage, System.Diagnostics.TraceEventType.Error);

                    // The failure is recorded in retResult, not returned, so later checks still
                    // run and are logged.
                    retResult = ZendaZa.StepResult.Failed;
                }
                else
                    // else we have RSSI values & we can begin:
                {
                    // for each rssiLimitNameAndValue:
                    foreach (KeyValuePair<string, double> item in rssiLimitNameAndValue)
                    {
                        // In calibration mode, limits are not checked and only the reference RSSI
                        // entry is used to derive a path loss.
                        if (RunningCalibration)
                        {
                            //processrx base!
                            const string key_to_match = "RSSI_AT_-57";
                            // Because the names were upper-cased by GetLimitNameAndValue, this
                            // matches a shortened name such as "RSSI_AT_-57DBM".
                            if (!item.Key.Contains(key_to_match))
                            {
                                //skip all other keys except our reference RSSI AT -57 [Key]
                                continue;
                            }

                            // Removes the unit so the text after the last underscore is a plain
                            // number. Only the uppercase "DBM" form can occur after upper-casing.
                            string calibrateTarget = item.Key.Replace("DBM", "").Replace("dBm", "").Replace("dbm", "");
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Expected RSSI value to be used to calibrate the pathloss:" + calibrateTarget.ToString(), System.Diagnostics.TraceEventType.Information);
                            double calibrateTheoryNum = Convert.ToDouble(calibrateTarget.Substring(calibrateTarget.LastIndexOf('_') + 1));
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Calibrate-Target = " + calibrateTheoryNum.ToString(), System.Diagnostics.TraceEventType.Information);
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL RX Meas = " + item.Value, System.Diagnostics.TraceEventType.Information);
                            // Example: a measured value of -60.5 against a target of -57 gives a
                            // loss of -3.5 dB.
                            double finalpathloss = item.Value - calibrateTheoryNum;
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "RX Calibrate-Calculated loss = " + finalpathloss, System.Diagnostics.TraceEventType.Information);
                            double existingpathloss;
                            // The stored factor for this band and channel has already been applied
                            // through the attenuation table, so the new offset is added to it
                            // rather than replacing it.
                            LoadCalFactorForCurrentChannel(SignalType.LTE_FDD, parameters.Band.ToString(), parameters.RxChannel.ToString(), RfDirection.Downlink, out existingpathloss);
                            // Example: -3.5 plus an existing 10.0 gives 6.5, which is stored as
                            // "6.50".
                            finalpathloss += existingpathloss;
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL RX Cal Factor to be stored= " + finalpathloss, System.Diagnostics.TraceEventType.Information);
                          
                            // The record is a comma-separated line: model, band name, the word
                            // Downlink, Rx channel and the factor with two decimals.
                            string fileContentToStore = device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + "," + string.Format("{0:0.00}", finalpathloss);
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, fileContentToStore, System.Diagnostics.TraceEventType.Information);
                            // The same line as logged above is passed to the cal table store.
                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.RxChannel + "," + string.Format("{0:0.00}", finalpathloss));
                            // Returns after the first matching reference entry, so other RSSI
                            // entries and the BLER check are skipped in calibration mode.
                            return 0;
                        }
                        else
                        {
                            //processrx NOT cal only normal RX test
                            stepResult = rfTest.CheckLimits(device, "LTE_" + item.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), item.Value);
                            // The "LTE_" prefix is added back because GetLimitNameAndValue
                            // stripped it, and the limit name must match the limit table.
                            // retResult keeps the latest non-passing result, so one failure fails
                            // the whole step.
                            if (stepResult != ZendaZa.StepResult.Passed)
                            {
                                retResult = stepResult;
                            }
                        }
                    }
                }
            }
            // BLER names are shortened by removing only the LTE and CH parts.
            if (parameters.b_Fer)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Check Test limit for BLER.", System.Diagnostics.TraceEventType.Information);

                // Clear/empty/blank all values in rssiLimitNameAndValue just in case
                rssiLimitNameAndValue.Clear();

                // The keyword "BLER" selects the block-error entries from the same raw results
                // used for RSSI.
                rssiLimitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "BLER", "LTE", "CH");

                // A requested BLER measurement with no entries is recorded as a failure, as with
                // RSSI.
                if (rssiLimitNameAndValue.Count == 0)
                {
                    string hintMessage = "There is no BER value returned by SMTM API!";
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, hintMessage, System.Diagnostics.TraceEventType.Error);
                    retResult = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> item in rssiLimitNameAndValue)
                    {
                        // Each BLER entry is checked with the same naming rule and the same result
                        // handling as the RSSI checks.
                        stepResult = rfTest.CheckLimits(device, "LTE_" + item.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), item.Value);
                        if (stepResult != ZendaZa.StepResult.Passed)
                        {
                            retResult = stepResult;
                        }
                    }
                }
            }
            // The overall status is logged before it is reduced to 0 or -1.
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults", "All limit check done. OverallStatus:" + retResult.ToString(), System.Diagnostics.TraceEventType.Information);
            // Any result other than Passed, such as Failed, maps to -1.
            return retResult == ZendaZa.StepResult.Passed ? 0 : -1;
        }

        /// <summary>
        /// This function takes a Samsung LTE Non-signaling Tx parameter and then run a RF test with SDK and then evaluate and log the results.
        /// </summary>
        public int SamsungNonsignalingLteTx_TEST(SamsungNonsignalingLteTxParameters parameters)
        {
            // Follows the receive flow, but for transmit measurements and the uplink path.
            int retCode = 0;
            string retString = String.Empty;
            string hintMessage = string.Empty;


            // Filled by BuildSamsungAttenTable through ref before it is loaded into the SDK.
            SMTM_SHARP_DEMO.atten_set_table my_atten = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // As in receive, this return skips status evaluation and the log footer.
                if (!parameters.CheckIfTestShouldRun())
                    return 777777773;

                // A null SDK object gives the fixed error code below with no test run.
                if (SamsungRfObject != null)
                {
                    SMTM_SHARP_DEMO.LTE_BAND SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND1;
                    SMTM_SHARP_DEMO.RAT rat = SMTM_SHARP_DEMO.RAT.LTE;
                    bool unSupported = false;
                    // The explicit bands take precedence over the B1–B32 offset mapping below, in
                    // the same order as the receive test.
                    if (parameters.Band == RfBand.LTE_BC66)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND66;
                    }
                    else if (parameters.Band == RfBand.LTE_BC71)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND71;
                    }
                    else if (parameters.Band == RfBand.LTE_BC38)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND38;
                    }
                    else if (parameters.Band == RfBand.LTE_BC39)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND39;
                    }
                    else if (parameters.Band == RfBand.LTE_BC40)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND40;
                    }
                    else if (parameters.Band == RfBand.LTE_BC41)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.LTE_BAND.BAND41;
                    }
                    else if ((parameters.Band >= RfBand.LTE_BC1) && (parameters.Band <= RfBand.LTE_BC32))
                    {
                        // Offset mapping as in receive: RfBand.LTE_BC1 becomes SDK value 1, and so
                        // on up to LTE_BC32.
                        SamsungBand = (SMTM_SHARP_DEMO.LTE_BAND)(1 + ((int)parameters.Band - (int)RfBand.LTE_BC1));
                    }
                    else
                    {
                        unSupported = true;
                    }

                    if (unSupported == false)
                    {
                        // Transmit uses the uplink direction with the Tx channel, so the
                        // attenuation comes from the uplink cal entries.
                        BuildSamsungAttenTable(SignalType.LTE_FDD, parameters.Band, parameters.TxChannel, RfDirection.Uplink, ref my_atten);

                        // A return of 1 means success. A failure is only logged and the test still
                        // runs.
                        if (SamsungRfObject.RF_Set_Atten_Table(rat, my_atten) == 1)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);
                        }

                        SMTM_SHARP_DEMO.lte_tx_quality myTxQuality;
                        myTxQuality = new SMTM_SHARP_DEMO.lte_tx_quality();
                        // The shared static limit-fail flag is reset before the run, as in
                        // receive.
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int SamsungTestReturnValue = 0;
                        // Each boolean argument enables one transmit measurement.
                        SamsungTestReturnValue = SamsungRfObject.NS_LTE_TX_Test(SamsungBand, parameters.TxFrequence,
                                                     ref myTxQuality,
                                                     parameters.b_maxpower,
                                                     parameters.b_EVM,
                                                     parameters.b_FreqErr,
                                                     parameters.b_IQ,
                                                     parameters.b_ACLR,
                                                     parameters.b_SpectrumFlatness,
                                                     parameters.b_SpecturmEmission,
                                                     parameters.b_SEM,
                                                     parameters.b_MagErr,
                                                     parameters.b_PhaseErr,
                                                     parameters.b_maxpowercurrent,
                                                     parameters.b_loopPower
                                                    );
                        // The SDK status is only logged and does not decide pass or fail.
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.lTestTXByParam test status:" + SamsungTestReturnValue, System.Diagnostics.TraceEventType.Information);
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", System.Diagnostics.TraceEventType.Information);
                        // Passes the shared results to the EvaluateAndLogResults overload that
                        // takes Tx parameters.
                        retCode = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        // Cleared after evaluation so the next test starts empty.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        // Unsupported bands give this fixed code, which is then evaluated against
                        // StatusSpec.
                        retCode = -9039967;
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    retCode = -9039357;
                }
            }
            catch (Exception Ex)
            {
                // Partial results are dropped on an exception so they do not carry over.
                TestItem_TestResult.Clear();
                retCode = ExceptionHandler(Ex, out retString);
            }

            if (parameters != null)
            {
                // Maps retCode through StatusSpec and writes the final code back before the footer
                // logs it and the method returns it.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec,
                    retCode, out retCode, null, retString, null);
            }

            // Logs the final, post-evaluation code as the footer of this test.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, retCode.ToString());
            return retCode;
        }
    }
}
