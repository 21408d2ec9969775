/*
 * Runs non-signaling RF tests through an RF test object: EDGE transmit on GSM bands, TD-SCDMA
 * receive and transmit, and WCDMA receive over the HSPA path. Each public test method follows the
 * same steps. It logs a header and checks whether the test should run. It maps the framework band
 * to the RF API band enum, giving an error code if the band is unsupported. It then builds an
 * attenuation table for the band, channel and direction, loads it into the RF object and runs the
 * measurement, with boolean flags choosing the items. The TD-SCDMA and WCDMA methods take pass or
 * fail from the shared TestItem_TestResult dictionary and clear it afterwards, on both the normal
 * and the exception path. Every path that reaches the end passes the code through
 * EvalAndLogResults and logs a footer.
 */
using System;
using testapplication;

namespace BriveDor
{
    partial class Testapplication_NSFT : Testapplication// Class to implement the Non-signaling Samsung test templates.
	{
        #region GSM TEST Function
        /// <summary>
        /// Runs the EDGE transmit test on a GSM band. The outcome depends only on the RF object's
        /// return value: a result of 0 from NS_EDGE_TX_Test gives -9039346, and any other result
        /// leaves 0. No per-item limit checks happen in this method.
        /// </summary>
        public int SamsungNonsignalingGsmTx_TEST( SamsungNonsignalingGsmTxParameters parameters)
		{
			// Only ExceptionHandler fills this, in the catch block; on the normal path it stays
			// empty and is still handed to EvalAndLogResults.
			string strErrorMsg = "";
            bool BandSupported = true;
            // The header is written before the run check, so a skipped test leaves a header with
            // no footer, because the early return below bypasses the footer.
            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            // Filled in place by BuildSamsungAttenTable through ref before it is sent to the RF
            // object.
            SMTM_SHARP_DEMO.atten_set_table atten_table = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            // This default matters only if the mapping below falls through, and in that case
            // BandSupported is false and the band is never used.
            SMTM_SHARP_DEMO.GSM_BAND SamsungBand = SMTM_SHARP_DEMO.GSM_BAND.GSM900;
            SMTM_SHARP_DEMO.RAT GsmRAT = SMTM_SHARP_DEMO.RAT.EDGE;
            // Stays 0 unless a check or the measurement sets an error code, or ExceptionHandler
            // maps an exception.
            int nLogicalReturnCode = 0;
            try
            {
                // Returning from inside the try skips EvalAndLogResults and LogFooter below, so a
                // skipped test is reported only by this fixed code.
                if (parameters.CheckIfTestShouldRun() == false)
                    return 777777773;

                // Without an RF object no attenuation or measurement is attempted, but the error
                // code still flows through EvalAndLogResults and the footer.
                if (SamsungRfObject == null)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    nLogicalReturnCode = -9039357;
                }
                else
                {
                    // Maps the framework band to the RF API's GSM band; any other band clears
                    // BandSupported and leads to -9039967.
                    if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.GSM_850)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.GSM_BAND.GSM850;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.GSM_900)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.GSM_BAND.GSM900;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.GSM_1800)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.GSM_BAND.GSM1800;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.GSM_1900)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.GSM_BAND.GSM1900;
                    }
                    else
                    {
                        BandSupported = false;
                    }

                    if (BandSupported == true)
                    {
                        // Built for the uplink at TxChannel, so the attenuation matches the path
                        // the device transmits on.
                        BuildSamsungAttenTable(ZendaZa.SignalType.EDGE, parameters.Band, parameters.TxChannel, ZendaZa.RfDirection.Uplink, ref atten_table);
                        GsmRAT = SMTM_SHARP_DEMO.RAT.EDGE;
                        // A failed table load is only logged and the measurement still runs; it
                        // does not change the return code.
                        if (SamsungRfObject.RF_Set_Atten_Table(GsmRAT, atten_table) == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);

                        SMTM_SHARP_DEMO.edge_tx_quality TX_Quality = new SMTM_SHARP_DEMO.edge_tx_quality();
                    
                        // Each b_ flag selects one measurement item, passed in the order the RF
                        // API expects. A return of 0 is treated as failure.
                        if(SamsungRfObject.NS_EDGE_TX_Test(SamsungBand, parameters.Channel, ref TX_Quality,
                                parameters.b_minpower, parameters.b_maxpower, parameters.b_burstMatch, 
                                parameters.b_switchSpectrum, parameters.b_moulationSpectrum, parameters.b_freqErr, 
                                parameters.b_phaseErr, parameters.b_EVM,parameters.b_maxpowercurr)== 0)
                        {
                            nLogicalReturnCode = -9039346;
                        }
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        nLogicalReturnCode = -9039967;
                    }
                }
			}
			catch(Exception ex)
			{
				// ExceptionHandler turns the exception into a return code and fills strErrorMsg,
				// which is passed on to the result logging below.
				nLogicalReturnCode = ExceptionHandler(ex, out strErrorMsg);
			}
			if(parameters != null)
			{
				// EvalAndLogResults takes the raw code and the status spec and writes the final
				// code back into nLogicalReturnCode through out, so the method returns the
				// evaluated value rather than the raw one.
				EvalAndLogResults(parameters.TestName, parameters.StatusSpec, nLogicalReturnCode, out nLogicalReturnCode, null, strErrorMsg, null);	
			}
			// The footer records the final code; together with the header it brackets this test in
			// the log.
			Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, nLogicalReturnCode.ToString());
			return nLogicalReturnCode;
		}

        private int EvaluateAndLogResults(SamsungNonsignalingGsmTxParameters 
                parameters, System.Collections.Generic.Dictionary<string, double>
                testItem_TestResult)
        {
          throw new Exception("Not implemented.");
        }
        #endregion

        #region TDS RX TEST Function
        /// <summary>
        /// Runs the TD-SCDMA receive test on band 34 or 39. The RF call's status is only logged,
        /// and the return code comes from evaluating the shared TestItem_TestResult dictionary.
        /// </summary>
        public int SamsungNonsignalingTdscdmaRx_TEST(SamsungNonsignalingTdscdmaRxParameters parameters)
        {
			string strErrorMsg = "";
            bool BandSupported = true;
            
            // As in the GSM test, a skipped run returns before the footer, leaving only this
            // header in the log.
            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            SMTM_SHARP_DEMO.atten_set_table atten_table = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            SMTM_SHARP_DEMO.TDSCDMA_BAND SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND34;
            SMTM_SHARP_DEMO.RAT TdscdmaRAT = SMTM_SHARP_DEMO.RAT.TDSCDMA;
            int nLogicalReturnCode = 0;
            try
            {
                if (parameters.CheckIfTestShouldRun() == false)
                    return 777777773;

                if (SamsungRfObject == null)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    nLogicalReturnCode = -9039357;
                }
                else
                {
                    // Only bands 34 and 39 map; any other value clears BandSupported and yields
                    // -9039967.
                    if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.TDSCDMA_BC34)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND34;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.TDSCDMA_BC39)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND39;
                    }
                    else
                    {
                        BandSupported = false;
                    }
                

                    if (BandSupported == true)
                    {                   
                        // Built for the downlink at RxChannel, because a receive test attenuates
                        // the signal sent to the device.
                        BuildSamsungAttenTable(ZendaZa.SignalType.TD_SCDMA, parameters.Band, parameters.RxChannel, ZendaZa.RfDirection.Downlink, ref atten_table);
                        TdscdmaRAT = SMTM_SHARP_DEMO.RAT.TDSCDMA;
                        if(SamsungRfObject.RF_Set_Atten_Table(TdscdmaRAT, atten_table) == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);
     
                        SMTM_SHARP_DEMO.tdscdma_rx_quality RX_Quality = new SMTM_SHARP_DEMO.tdscdma_rx_quality();

                        // Clears the shared limit-fail flag on the library class before measuring,
                        // so a value left by an earlier test cannot carry into this run.
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int TestStatus = 0;
                        // The status returned here is only written to the log and does not decide
                        // pass or fail.
                        TestStatus = SamsungRfObject.NS_TDS_RX_Test(SamsungBand ,parameters.TxChannel, 
                            ref RX_Quality, parameters.b_ber, parameters.b_rssi_loop);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.tTestRXByParam test status:" + TestStatus, System.Diagnostics.TraceEventType.Information);

                        nLogicalReturnCode = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        // Clearing after evaluation keeps this test's items out of the next test
                        // that reads the same dictionary.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        nLogicalReturnCode = -9039967;
                    }
                }
			}
			catch(Exception ex)
			{
                // Cleared on the exception path too, so partial results from a failed run are not
                // evaluated by a later test.
                TestItem_TestResult.Clear();
				nLogicalReturnCode = ExceptionHandler(ex, out strErrorMsg);
			}
			
			if(parameters != null)
			{
				EvalAndLogResults(parameters.TestName, parameters.StatusSpec, nLogicalReturnCode, out nLogicalReturnCode, null, strErrorMsg, null);	
			}
			Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, nLogicalReturnCode.ToString());
			return nLogicalReturnCode;
        }

        private int EvaluateAndLogResults(SamsungNonsignalingTdscdmaRxParameters
                parameters, System.Collections.Generic.Dictionary<string, double>
                testItem_TestResult)
        {
            throw new Exception("Not implemented.");
        }
        #endregion
        
        #region TDS TX TEST Function
        /// <summary>
        /// Runs the TD-SCDMA transmit test. Its evaluator also serves calibration: when
        /// RunningCalibration is set, it stores a cal factor instead of checking limits.
        /// </summary>
        public int SamsungNonsignalingTdscdmaTx_TEST(SamsungNonsignalingTdscdmaTxParameters parameters)
        {
			string strErrorMsg = "";
            bool BandSupported = true;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            SMTM_SHARP_DEMO.atten_set_table atten_table = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            SMTM_SHARP_DEMO.TDSCDMA_BAND SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND34;
            SMTM_SHARP_DEMO.RAT TdscdmaRAT = SMTM_SHARP_DEMO.RAT.TDSCDMA;
            int nLogicalReturnCode = 0;
            try
            {
                if (parameters.CheckIfTestShouldRun() == false)
                    return 777777773;

                if (SamsungRfObject == null)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    nLogicalReturnCode = -9039357;
                }
                else
                {
                    if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.TDSCDMA_BC34)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND34;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.TDSCDMA_BC39)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.TDSCDMA_BAND.TDDBAND39;
                    }
                    else
                    {
                        BandSupported = false;
                    }
                

                    if (BandSupported == true)
                    {                   
                        // Uplink at TxChannel for the transmit path. The evaluator later uses the
                        // same band and channel to look up limits and the existing cal factor.
                        BuildSamsungAttenTable(ZendaZa.SignalType.TD_SCDMA, parameters.Band, parameters.TxChannel, ZendaZa.RfDirection.Uplink, ref atten_table);
                        TdscdmaRAT = SMTM_SHARP_DEMO.RAT.TDSCDMA;
                        if(SamsungRfObject.RF_Set_Atten_Table(TdscdmaRAT, atten_table) == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);
     
                        SMTM_SHARP_DEMO.tdscdma_tx_quality TX_Quality = new SMTM_SHARP_DEMO.tdscdma_tx_quality();
                        // Reset before measuring for the same reason as in the receive test, so
                        // only this run can set it.
                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        int TestStatus = 0;
                        // The flags choose which TX items the RF object measures. The evaluator
                        // below checks only max power and frequency error.
                        TestStatus = SamsungRfObject.NS_TDS_TX_Test(SamsungBand, 
                            parameters.TxChannel, ref TX_Quality,
                            parameters.b_maxpower, parameters.b_EVM,parameters.b_FreqErr,
                            parameters.b_Sem, parameters.b_ACLR, parameters.b_OBW,
                            parameters.b_maxpowercurr, parameters.b_loop_power,
                            parameters.b_CLPC, parameters.b_PVT);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.tTestTXByParam test status:" + TestStatus, System.Diagnostics.TraceEventType.Information);

                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", System.Diagnostics.TraceEventType.Information);
                        // Gives 0 when every checked item passes or a cal factor was stored, and
                        // -1 when a check fails or no items came back.
                        nLogicalReturnCode = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        nLogicalReturnCode = -9039967;
                    }
                }
			}
			catch(Exception ex)
			{
                // Cleared here as well, so results from a run that threw are not left for the next
                // test.
                TestItem_TestResult.Clear();
				nLogicalReturnCode = ExceptionHandler(ex, out strErrorMsg);
			}
			// print result
			if (parameters != null)
			{
				EvalAndLogResults(parameters.TestName, parameters.StatusSpec, nLogicalReturnCode, out nLogicalReturnCode, null, strErrorMsg, null);
			}
			Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, nLogicalReturnCode.ToString());
			return nLogicalReturnCode;
        }

        /// <summary>
        /// Evaluates TD-SCDMA TX results. It starts from Passed, and each non-passing check
        /// overwrites overallStatus, so one failing item is enough to return -1. Once lowered, the
        /// status is never set back to Passed.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingTdscdmaTxParameters 
                parameters, System.Collections.Generic.Dictionary<string, double>
                testItem_TestResult)
        {
            ZendaZa.StepResult overallStatus = ZendaZa.StepResult.Passed;
            ZendaZa.StepResult stepStatus = ZendaZa.StepResult.Passed;
            string strMessage;
            System.Collections.Generic.Dictionary<string, double> limitNameAndValue;

            // An empty dictionary means the RF object reported nothing, so the method fails at
            // once without printing or checking limits.
            if (testItem_TestResult.Count == 0)
            {
                strMessage = "There is no test item returned by SMTM API!";
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, 
                            strMessage, System.Diagnostics.TraceEventType.Error);
                return -1;
            }

            // here will print original testresult list, to print every test item in the dictionary
            PrintOriginalTestItemAndTestResult(testItem_TestResult);

            //Check MAX Power
            limitNameAndValue = new System.Collections.Generic.Dictionary<string, double>();
            // Max power is checked only when it was also requested from the RF object, so an item
            // that was not requested is never reported as missing.
            if (parameters.b_maxpower == true)
            {
                string testLimitName;
                limitNameAndValue.Clear();
                // GetLimitNameAndValue returns the result entries selected by these name parts,
                // and the assignment replaces the dictionary created above.
                limitNameAndValue = GetLimitNameAndValue(
                    testItem_TestResult, "MAX_POWER", "NS",
                    "CH");
                // A requested item with no matching entry counts as a failure, not a skip, but the
                // remaining checks still run.
                if (limitNameAndValue.Count == 0)
                {
                    strMessage = "There is no Max Power value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, 
                            strMessage, System.Diagnostics.TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (System.Collections.Generic.KeyValuePair<
                        string, double> keyValuePair in limitNameAndValue)
                    {
                        double X, TX_LOSS = 0;
                        // Every matching entry is checked against the single TX_POWER limit for
                        // the current band and channel.
                        testLimitName = "TX_POWER";

                        // In calibration mode the first entry produces a cal factor and the method
                        // returns at once, so no limit check and no frequency-error check runs.
                        if (RunningCalibration)
                        {
                            // The target is the midpoint of the limits. With USL 24 and LSL 20, X
                            // = (24 - 20) / 2 + 20 = 22.
                            X = ((rfTest.GetUSL(device, testLimitName) - rfTest.GetLSL(device, testLimitName)) / 2) +
                                rfTest.GetLSL(device, testLimitName);

                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                "Calibrate-Target = " + X.ToString(), System.Diagnostics.TraceEventType.Information);

                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Meas = " + keyValuePair.Value, System.Diagnostics.TraceEventType.Information);

                            // The loss is the measured value minus the target: a reading of 21.5
                            // against 22 gives -0.5.
                            TX_LOSS = keyValuePair.Value - X;
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "TX Calibrate-Calculated loss = " + TX_LOSS, System.Diagnostics.TraceEventType.Information);

                            double TxCalFactor;
                            // Adds the cal factor already loaded for this band and channel, so the
                            // stored value corrects the current one. For example, -0.5 plus an
                            // existing 1.2 stores 0.7.
                            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.TD_SCDMA, parameters.Band.ToString(), parameters.TxChannel.ToString(), ZendaZa.RfDirection.Uplink, out TxCalFactor);
                            TX_LOSS = TX_LOSS + TxCalFactor;

                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Cal Factor to be stored= " + TX_LOSS, System.Diagnostics.TraceEventType.Information);
                            // Fields are model, band, Uplink, channel, and the factor with two
                            // decimals, for example 0.70. The same text is stored on the next
                            // call.
                            string outputData = device.Model + "," + parameters.Band.ToString() + ",Uplink" + "," + parameters.TxChannel + "," + String.Format("{0:0.00}", TX_LOSS);
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, outputData, System.Diagnostics.TraceEventType.Information);

                            // Store the cal factor LAST instead of inside the collection
                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Uplink" + "," + parameters.TxChannel + "," + String.Format("{0:0.00}", TX_LOSS));
                            // Returning 0 marks the calibration step as passed no matter how far
                            // the reading was from the target.
                            return 0;
                        }
                        
                        // CheckLimits compares the value with the named limit for this device,
                        // band and channel and returns the step result.
                        stepStatus = rfTest.CheckLimits(device, testLimitName, parameters.Band.ToString(),
                        parameters.TxChannel.ToString(), keyValuePair.Value);

                        // Only non-passing results are copied, so a later pass cannot hide an
                        // earlier failure; with several failures, the last one is kept.
                        if (stepStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = stepStatus;
                        }
                    }
                }
            }

            // Check Frequency Error
            if (parameters.b_FreqErr == true)
            {
                // Follows the same pattern as max power, using the FREQ_ERROR limit, and is
                // skipped entirely when the flag is off.
                string testLimitName = "FREQ_ERROR";
                limitNameAndValue.Clear();
                limitNameAndValue = GetLimitNameAndValue(
                    testItem_TestResult, "FREQ_ERR",
                    "NS", "CH");
                // With no frequency-error entry, the result fails even if max power passed.
                if (limitNameAndValue.Count == 0)
                {
                    strMessage = "There is no Freq Error value returned by SMTM API!";
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, 
                            strMessage, System.Diagnostics.TraceEventType.Error);
                    overallStatus = ZendaZa.StepResult.Failed;
                }
                else
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, 
                                                double> keyValuePair in limitNameAndValue)
                    {
                        // There is no calibration branch here, because the calibration path has
                        // already returned during the max-power check.
                        stepStatus = rfTest.CheckLimits(device, testLimitName, parameters.Band.ToString(),
                        parameters.TxChannel.ToString(), keyValuePair.Value);

                        if (stepStatus != ZendaZa.StepResult.Passed)
                        {
                            overallStatus = stepStatus;
                        }
                    }           
                }
            }

            // Logs the combined status once, after both checks, so the log shows the step result
            // that decides the return value below.
            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults", 
                "All limit check done. OverallStatus:" + overallStatus.ToString(), 
                System.Diagnostics.TraceEventType.Information);
            // Reduces the step result to 0 or -1; any status other than Passed gives -1.
            if (overallStatus == ZendaZa.StepResult.Passed)
                return 0;
            else
                return -1;
        }
        #endregion

        #region WCDMA RX TEST Function
        /// <summary>
        /// Runs the WCDMA receive test through the HSPA path on bands 1, 2, 4, 5 or 8. As in the
        /// TD-SCDMA tests, pass or fail comes from the shared result dictionary, not from the RF
        /// call's status.
        /// </summary>
        public int SamsungNonsignalingWcdmaRx_TEST(SamsungNonsignalingWcdmaRxParameters parameters)
        {
            string strErrorMsg = "";
            bool BandSupported = true;

            Logger.LogHeader(TestParameters.pCDM, EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            
            SMTM_SHARP_DEMO.atten_set_table atten_table = new SMTM_SHARP_DEMO.atten_set_table(64, 64);
            SMTM_SHARP_DEMO.HSPA_BAND SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND1;
            SMTM_SHARP_DEMO.RAT HSPA_RAT = SMTM_SHARP_DEMO.RAT.HSPA;
            int nLogicalReturnCode = 0;

            try
            {               
                if (parameters.CheckIfTestShouldRun() == false)
                    return 777777773;

                if (SamsungRfObject == null)
                {
                    Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", System.Diagnostics.TraceEventType.Information);
                    nLogicalReturnCode = -9039357;
                }
                else
                {
                    // HSPA is the RAT for every WCDMA band, so the attenuation table is always
                    // loaded under HSPA.
                    HSPA_RAT = SMTM_SHARP_DEMO.RAT.HSPA;

                    // Bands other than 1, 2, 4, 5 and 8 clear BandSupported and yield -9039967.
                    if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC1)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND1;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC2)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND2;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC4)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND4;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC5)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND5;
                    }
                    else if (parameters.Band == Pritatro.NexTestEquipment.TestSet.RfBand.WCDMA_BC8)
                    {
                        SamsungBand = SMTM_SHARP_DEMO.HSPA_BAND.WBAND8;
                    }
                    else
                    {
                        BandSupported = false;
                    }

                    if (BandSupported == true)
                    {                   
                        // Built for the downlink at RxChannel, because the receive path attenuates
                        // the signal sent to the device.
                        BuildSamsungAttenTable(ZendaZa.SignalType.WCDMA, parameters.Band, parameters.RxChannel, ZendaZa.RfDirection.Downlink, 
                                               ref atten_table);
                        if(SamsungRfObject.RF_Set_Atten_Table(HSPA_RAT, atten_table) == 1)
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Success", System.Diagnostics.TraceEventType.Information);
                        else
                            Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Set RF Attenuation Value Failed", System.Diagnostics.TraceEventType.Information);
     
                        SMTM_SHARP_DEMO.hspa_rx_quality RX_Quality = new SMTM_SHARP_DEMO.hspa_rx_quality();

                        GarteRel.QuavilorRFLibrary.bLimitFail = false;
                        // Logs the band and channel that the measurement call below actually uses.
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, string.Format("Set Band {0}, Channel {1} to HSPA Rx Test",SamsungBand.ToString(), parameters.Channel), System.Diagnostics.TraceEventType.Information);
                        // The RSSI1, RSSI2, RSCP1, BER and RSSI loop flags choose the items. The
                        // returned status is only logged on the next line.
                        int nTestStatus = SamsungRfObject.NS_HSPA_RX_Test(SamsungBand ,parameters.Channel, ref RX_Quality,
                                           parameters.b_RSSI1, parameters.b_RSSI2, parameters.b_RSCP1, parameters.b_BER, parameters.b_rssiloop);
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "smtmAPI.hTestRxByParam test status:" + nTestStatus, System.Diagnostics.TraceEventType.Information);

                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "All Test Done, Start Evaluate And Log Results Using Local Model Info Limit...", System.Diagnostics.TraceEventType.Information);
                        // The overload is chosen by the WCDMA receive parameter type and reads the
                        // dictionary filled during the measurement.
                        nLogicalReturnCode = EvaluateAndLogResults(parameters, TestItem_TestResult);
                        // Cleared after evaluation so the next test starts with no entries from
                        // this one.
                        TestItem_TestResult.Clear();
                    }
                    else
                    {
                        Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Invalid Band Parameter Input", System.Diagnostics.TraceEventType.Information);
                        nLogicalReturnCode = -9039967;
                    }
                }
			}
			catch (Exception ex)
			{
                // Cleared before handling the exception, so a failed run leaves nothing for a
                // later evaluation.
                TestItem_TestResult.Clear();
				nLogicalReturnCode = ExceptionHandler(ex, out strErrorMsg);
                // Unlike the other tests, this exception path also logs the handler's message and
                // the stack trace as an error.
                Logger.LogMessage(EQUIP_NAME_FOR_LOGGING, parameters.TestName, strErrorMsg + "\r\n" + ex.StackTrace, System.Diagnostics.TraceEventType.Error);
            }
			// print result
			if(parameters != null)
			{
				// As in the other tests, the evaluated code replaces the raw one before the footer
				// and the return.
				EvalAndLogResults(parameters.TestName, parameters.StatusSpec, nLogicalReturnCode, out nLogicalReturnCode, null, strErrorMsg, null);	
			}
			Logger.LogFooter(EQUIP_NAME_FOR_LOGGING, parameters.TestName, nLogicalReturnCode.ToString());
			return nLogicalReturnCode;
        }
        #endregion
    }
}
