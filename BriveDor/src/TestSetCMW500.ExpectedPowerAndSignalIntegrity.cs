/*
 * Turns analyzer requests into CMW command strings and keeps the analyzer's expected power tuned
 * to the signal. A measurement-result flag word becomes an ordered ON/OFF list for the active
 * standard. Setting an expected power sends a GPRF value plus at most one standard-specific value,
 * and caches what was asked for in rfSigAnlzStateExpectedPower. After an over-range, under-range
 * or sync error, AdjustExpectedPower records the failing power in
 * rfSigAnlzStateExpectedPowersTried and picks a new one from that history. The history survives
 * only while retries call the private setter with false; the public setter clears it. Integrity
 * codes and reading-state strings are mapped to error codes, and bands and ports are mapped to
 * instrument tokens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;

namespace BriveDor {
    public partial class TestSetCMW500 : TestSet, IPowerMeter, IRfSignalGenerator, IRfSignalAnalyzer {
        #region IRfSigAnalyzer

        /// <summary>
        /// Each bit of measureFlags switches one fixed position in the comma-separated list, and
        /// positions with no matching bit are always OFF. The list length depends on the standard:
        /// 14 entries for LTE_FDD or LTE_TDD, 12 for CDMA, 18 for WCDMA and 11 for TD-SCDMA. A bit
        /// not used by the current standard is ignored. For example, LTE_FDD with flags 1 gives
        /// "ON" followed by thirteen "OFF" entries.
        /// </summary>
        private string BuildConfigureMultiEvaluationMeasureStatesCommand(int measureFlags) {
            // Every branch below either overwrites this value or throws, so the empty string is
            // never returned.
            string command = string.Empty;

            // Note - there are specific order for the CONF:LTE:MEAS:MEV:RES command params - because of that
            // the measureFlags param is check for each character we expect for that bit with a non-existant bit being added
            // as an 'OFF' string which is appended to the command.
            if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType)) {
                command = "CONF:LTE:MEAS:MEV:RES ";

                // Bit 1 controls the first LTE entry.
                if ((measureFlags & 1) == 1)
                    command += "ON";
                else
                    command += "OFF";

                // Entries two to six are always OFF for LTE.
                command += ",OFF,OFF,OFF,OFF,OFF";

                // Bit 64 controls the seventh entry.
                if ((measureFlags & 64) == 64)
                    command += ",ON";
                else
                    command += ",OFF";

                // For FDD the eighth entry is ON when bit 4, 16 or 8 is set, except when
                // measureFlags is exactly 8. That case turns on the twelfth entry instead. Flags 8
                // gives eighth OFF and twelfth ON, while flags 12 gives eighth ON and twelfth OFF.
                if (rfSigAnlzStateSignalType == SignalType.LTE_FDD) {
                    if (((measureFlags & 4) == 4) ||
                        ((measureFlags & 16) == 16) ||
                        ((measureFlags & 8) == 8)) {
                        // Only the exact value 8 is excluded here. Any combination that includes
                        // bit 8 together with another bit still turns this entry on.
                        if (measureFlags != 8)
                            command += ",ON";
                        else
                            command += ",OFF";
                    }
                    else {
                        command += ",OFF";
                    }

                }
                else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD) {
                    // For TDD, bit 8 alone also turns on the eighth entry, because the twelfth
                    // entry is always OFF for TDD.
                    if (((measureFlags & 4) == 4) ||
                        ((measureFlags & 16) == 16) ||
                        ((measureFlags & 8) == 8)) {
                        command += ",ON";
                    }
                    else {
                        command += ",OFF";
                    }
                }

                // The ninth entry is always OFF.
                command += ",OFF";

                // Bit 32 controls the tenth entry.
                if ((measureFlags & 32) == 32)
                    command += ",ON";
                else
                    command += ",OFF";

                // The eleventh entry is always OFF.
                command += ",OFF";

                if (rfSigAnlzStateSignalType == SignalType.LTE_FDD) {
                    // This is the other half of the exact-8 rule above: FDD with only bit 8 set
                    // moves the result to this twelfth entry.
                    if (measureFlags == 8) {
                        command += ",ON";
                    }
                    else {
                        command += ",OFF";
                    }
                }
                else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD) {
                    command += ",OFF";
                }

                // The last two LTE entries are always OFF.
                command += ",OFF,OFF";
            }
            else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType)) {
                command = "CONF:CDMA:MEAS:MEV:RES ";

                // The first three CDMA entries are always OFF.
                command += "OFF,OFF,OFF";

                // Bit 32 controls the fourth entry and bit 64 the fifth.
                if ((measureFlags & 32) == 32)
                    command += ",ON";
                else
                    command += ",OFF";

                if ((measureFlags & 64) == 64)
                    command += ",ON";
                else
                    command += ",OFF";

                command += ",OFF";

                // The seventh entry is ON only when measureFlags is exactly 1.
                if (measureFlags == 1)
                    command += ",ON";
                else
                    command += ",OFF";

                // The eighth entry is ON for any of bits 1, 2, 4 or 8, unless the flags are
                // exactly 1. Flags 1 gives seventh ON and eighth OFF, and flags 3 gives seventh
                // OFF and eighth ON.
                if (((measureFlags & 1) == 1) || ((measureFlags & 8) == 8) ||
                    ((measureFlags & 2) == 2) || ((measureFlags & 4) == 4)) {
                    if (measureFlags != 1)
                        command += ",ON";
                    else
                        command += ",OFF";
                }
                else {
                    command += ",OFF";
                }

                // The last four CDMA entries are always OFF.
                command += ",OFF,OFF,OFF,OFF";
            }
            else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType)) {
                command = "CONF:WCDM:MEAS:MEV:RES ";
                // For WCDMA, any of bits 4, 16 or 32 turns on the first entry.
                if (((measureFlags & 4) == 4) ||
                    ((measureFlags & 16) == 16) ||
                    ((measureFlags & 32) == 32)) {
                    command += "ON";
                }
                else {
                    command += "OFF";
                }

                command += ",OFF";

                // Bit 64 controls the third entry and bit 8 the fourth.
                if ((measureFlags & 64) == 64)
                    command += ",ON";
                else
                    command += ",OFF";

                if ((measureFlags & 8) == 8)
                    command += ",ON";
                else
                    command += ",OFF";

                // Entries five to eleven are always OFF.
                command += ",OFF,OFF,OFF,OFF,OFF,OFF,OFF";

                // Bit 1 controls the twelfth entry and bit 2 the thirteenth. The five entries
                // after them are fixed OFF.
                if ((measureFlags & 1) == 1)
                    command += ",ON";
                else
                    command += ",OFF";

                if ((measureFlags & 2) == 2)
                    command += ",ON";
                else
                    command += ",OFF";

                command += ",OFF,OFF,OFF,OFF,OFF";

            }
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA) {
                // TD-SCDMA uses the ":ALL" form of the command and is the only standard here that
                // reads bit 256.
                command = "CONF:TDSC:MEAS:MEV:RES:ALL ";

                command += "OFF,OFF,OFF,OFF,OFF,OFF";

                // Bit 256 controls the seventh entry and bit 8 the eighth.
                if ((measureFlags & 256) == 256)
                    command += ",ON";
                else
                    command += ",OFF";

                if ((measureFlags & 8) == 8)
                    command += ",ON";
                else
                    command += ",OFF";

                command += ",OFF";

                // The tenth entry is ON for any of bits 1, 2, 4, 16, 32 or 64. Bits 8 and 256 have
                // their own entries above.
                if ((measureFlags & 4) == 4 || (measureFlags & 16) == 16 ||
                     (measureFlags & 32) == 32 || (measureFlags & 1) == 1 ||
                     (measureFlags & 64) == 64 || (measureFlags & 2) == 2) {
                    command += ",ON";
                }
                else {
                    command += ",OFF";
                }

                command += ",OFF";

            }
            else {
                // Any signal type outside LTE, CDMA, WCDMA and TD_SCDMA cannot produce a result
                // list, so the caller gets a critical TestSetException instead of a command.
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, String.Format("Signal type '{0}' is not supported in BuildConfigureMultiEvaluationMeasureStatesCommand function.", rfSigAnlzStateSignalType), TraceEventType.Critical);
            }

            return command;
        }

        /// <summary>
        /// Picks the next expected power after an integrity error and sets it. The setter is called
        /// with false, so the tried-power history is kept across retries. Over range moves the
        /// power 7 dB up and under range or sync error moves it 7 dB down, each clamped. Once both
        /// over- and under-range powers are on record, the step is recomputed from the window
        /// between them. measurementCount and maxRetriesAllowed are used only in the log line.
        /// </summary>
        private void AdjustExpectedPower(TestSetErrorCode integrityError, int measurementCount, int maxRetriesAllowed) {
            double newExpectedPower = double.MinValue;
            double expectedPowerRetryAdjustRange = 7.0;
            // The ±55 dBm limits are shifted down by the user margin. With a margin of 5 the
            // allowed range is -60 to 50 dBm.
            double maxAllowableExpectedPower = 55.0 - UserMarginForExpectedPower;
            double minAllowableExpectedPower = -55.0 - UserMarginForExpectedPower;
            string adjReason = null;

            // Only the first error seen at a given expected power is recorded; a later error at
            // the same power does not replace it.
            if (!rfSigAnlzStateExpectedPowersTried.ContainsKey(rfSigAnlzStateExpectedPower)) {
                rfSigAnlzStateExpectedPowersTried.Add(rfSigAnlzStateExpectedPower, integrityError);
            }

            if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) {
                newExpectedPower = rfSigAnlzStateExpectedPower + expectedPowerRetryAdjustRange;

                if (newExpectedPower > maxAllowableExpectedPower) {
                    newExpectedPower = maxAllowableExpectedPower;
                }

                adjReason = "signal is over range";

            }
            else if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven) {
                // Under range lowers the expected power so the analyzer range becomes more
                // sensitive.
                newExpectedPower = rfSigAnlzStateExpectedPower - expectedPowerRetryAdjustRange;

                if (newExpectedPower < minAllowableExpectedPower) {
                    newExpectedPower = minAllowableExpectedPower;
                }

                adjReason = "signal is under range";
            }
            else if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSyncError) {

                // A sync error is treated like under range and lowers the expected power by the
                // same step.
                newExpectedPower = rfSigAnlzStateExpectedPower - expectedPowerRetryAdjustRange;

                if (newExpectedPower < minAllowableExpectedPower) {
                    newExpectedPower = minAllowableExpectedPower;
                }

                adjReason = "signal sync error occurred";
            }

            // Also check for over/under and use these to narrow expected power down as much as possible before looking
            double minExpectedPowerToTry = Double.NaN;
            // NaN means no history entry of that kind exists yet. Every later comparison against
            // NaN is false, so those checks are skipped until a bound is known.
            double maxExpectedPowerToTry = Double.NaN;
            // Only under-range, sync and over-range entries form bounds; other error codes in the
            // history are ignored.
            foreach (KeyValuePair<double, TestSetErrorCode> expectedPowerTry in rfSigAnlzStateExpectedPowersTried) {
                if (expectedPowerTry.Value == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven || expectedPowerTry.Value == TestSetErrorCode.MeasurementIntegrityErrorSyncError) {
                    // use the lowest power that had an error
                    if (expectedPowerTry.Key < minExpectedPowerToTry || Double.IsNaN(minExpectedPowerToTry)) {
                        minExpectedPowerToTry = expectedPowerTry.Key;
                    }
                }
                else if (expectedPowerTry.Value == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) {
                    // use the highest power that had an error
                    if (expectedPowerTry.Key > maxExpectedPowerToTry || Double.IsNaN(maxExpectedPowerToTry)) {
                        maxExpectedPowerToTry = expectedPowerTry.Key;
                    }
                }
            }

            // Worked example: over range at 0 dBm and an earlier under range at 14 dBm give min 14
            // and max 0. The step is (0 - 14) * 0.2 = -2.8, so the new power is 0 - (-2.8) = 2.8
            // dBm. This result replaces the 7 dB move chosen above.
            if (!Double.IsNaN(minExpectedPowerToTry) && !Double.IsNaN(maxExpectedPowerToTry)) {
                // attempt to keep expected power within last min and max tried so we can find a good expected power
                expectedPowerRetryAdjustRange = (maxExpectedPowerToTry - minExpectedPowerToTry) * 0.2;
                newExpectedPower = rfSigAnlzStateExpectedPower - expectedPowerRetryAdjustRange;
                Logger.LogMessage("AdjustExpectedPower", String.Format("Max expected power with over range is {0:0.00}dBm and min expected power with under range is {1:0.00}dBm.  Will keep expected power within this window.  Using new adjustment factor of {2:0.00}dB.", maxExpectedPowerToTry, minExpectedPowerToTry, expectedPowerRetryAdjustRange), TraceEventType.Error);
            }

            // This comparison is skipped while no over-range power is known. Otherwise a value
            // below the highest over-range power is moved just above it, using 75% of the current
            // step.
            if (newExpectedPower < maxExpectedPowerToTry) {
                // check that the new expected power would not generate another over range, if it will then reduce amount of
                // adjustment to keep it within this min to max range found

                expectedPowerRetryAdjustRange = expectedPowerRetryAdjustRange * 0.75f;

                Logger.LogMessage("AdjustExpectedPower", String.Format("Calculated expected power of {0:0.00}dBm is below the max expected power with over range of {1:0.00}dBm found in early measurement try.  Using new adjustment factor of {2:0.00}dB.", newExpectedPower, maxExpectedPowerToTry, expectedPowerRetryAdjustRange), TraceEventType.Error);
                newExpectedPower = maxExpectedPowerToTry + expectedPowerRetryAdjustRange;
            }

            // This check runs after the one above, so a value pushed up there can be pulled back
            // below the lowest under-range power by a further 75% step.
            if (newExpectedPower > minExpectedPowerToTry) {
                // check that the new expected power would not generate another under range, if it will then reduce amount of
                // adjustment to keep it within this min to max range found

                expectedPowerRetryAdjustRange = expectedPowerRetryAdjustRange * 0.75f;

                Logger.LogMessage("AdjustExpectedPower", String.Format("Calculated expected power of {0:0.00}dBm is above the min expected power with under range of {1:0.00}dBm found in early measurement try.  Using new adjustment factor of {2:0.00}dB.", newExpectedPower, minExpectedPowerToTry, expectedPowerRetryAdjustRange), TraceEventType.Error);
                newExpectedPower = minExpectedPowerToTry - expectedPowerRetryAdjustRange;
            }

            // lets make sure we have not tried this expected power before and if so then adjust by just 1dB down or up to try something different
            while (rfSigAnlzStateExpectedPowersTried.ContainsKey(newExpectedPower)) {
                Logger.LogMessage("AdjustExpectedPower", String.Format("Calculated expected power of {0:0.00}dBm was already used.  Changing to a new expected power value.", newExpectedPower), TraceEventType.Error);
                if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) {
                    newExpectedPower += 1;
                }
                else {
                    newExpectedPower -= 1;
                }
            }

            // measurementCount + 1 is reported because the retry about to run is the next
            // measurement.
            Logger.LogMessage("AdjustExpectedPower",
               String.Format("Measure error: Integrity value indicates {0}.  Expected power will be adjusted from {1:0.00}dBm to {2:0.00}dBm and re-measurement will be done; measurement count = {3}, max retries = {4}.", adjReason, rfSigAnlzStateExpectedPower, newExpectedPower, measurementCount + 1, maxRetriesAllowed),
               TraceEventType.Error);

            // Passing false keeps the history and skips the TDD downlink offset, which only
            // applies to the first setting of a measurement.
            IRfSignalAnalyzerSetExpectedPower(newExpectedPower, false);
        }

        /// <summary>
        /// Sends the expected power to the instrument only when it differs from the cached
        /// rfSigAnlzStateExpectedPower. The comparison happens after any TDD offset, so repeating
        /// the same request sends nothing. One GPRF pair and at most one standard-specific pair are
        /// batched into a single verified write.
        /// </summary>
        private void IRfSignalAnalyzerSetExpectedPower(double expectedPower, bool isFirstSettingForNewMeasurement) {
            CommandStack commandStack = new CommandStack();
            // setValueToInstrument is replaced by the clamped value in each branch below, while
            // expectedPower itself stays unclamped.
            double setValueToInstrument = expectedPower;
            Logger.LogMessage("MethodStart", String.Format("Start {0} with expectedPower = {1} dBm", "IRfSignalAnalyzer.IRfSigAnalyzerSetExpectedPower", expectedPower), TraceEventType.Information);

            // A new measurement starts with an empty history, so AdjustExpectedPower only learns
            // from retries of the current measurement.
            if (isFirstSettingForNewMeasurement) {
                //reset the expected powers list
                rfSigAnlzStateExpectedPowersTried.Clear();
            }

            // Some signal types, for example TDD-LTE, may have a downlink tx power level that is greater than the
            // uplink power level read by the analyzer.  This occurs in TDD-LTE during Receive (downlink) slots when the downlink
            // power is greater than the uplink TDD-LTE power, thus checking expected power with downlink tx power level set can
            // generate an implicit over/under range error when in this situation.  Therefore on the first setting for a new measurement
            // adjust the expected power accordingly.  For other retry attempts do not do this since expected power is likely already adjusted
            // correctly in those.
            if ((rfSigAnlzStateSignalType == SignalType.LTE_TDD || rfSigAnlzStateSignalType == SignalType.TD_SCDMA) && isFirstSettingForNewMeasurement) {
                // so lets compare current downlink power level to expected power and add an offset to expectedPower variable so the eventual
                // settings to the CMW are adjusted accordingly - this value is calculated by testing.
                double EXPECTED_POWER_OFFSET_FOR_TDD_LTE_DL = 43;
                // Example: a generator amplitude of -50 dBm gives -50 + 43 = -7 dBm. A requested
                // -20 dBm is raised to -7, while a requested 0 dBm is left unchanged.
                double expectedPowerFromDl = rfSigGenStateRfOutputAmplitude + EXPECTED_POWER_OFFSET_FOR_TDD_LTE_DL;
                if (expectedPowerFromDl > expectedPower) {
                    Logger.LogMessage("ExpectedPower", String.Format("Increasing expected power from {0:0.00}dBm to {1:0.00}dBm which is the predicated power the analyzer will read from the downlink power slots because downlink level is at {2:0.00} and observe about {3}dB from this level at the analyzer.  This offset is needed in a TDD signal type system since CMW over/under range detection is processing over uplink and downlink slots so need to compensate for this increase in energy seen by the analyzer on the downlink slots.", expectedPower, expectedPowerFromDl, rfSigGenStateRfOutputAmplitude, EXPECTED_POWER_OFFSET_FOR_TDD_LTE_DL), TraceEventType.Information);
                    expectedPower = expectedPowerFromDl;
                    setValueToInstrument = expectedPower;
                }
            }

            // Equality is exact on doubles. The offset above can make a first setting differ from
            // the cache even when the caller passes the cached value.
            if (rfSigAnlzStateExpectedPower != expectedPower) {

                // GPRF is handled in its own if, not in the else-if chain below, so it is set
                // together with whichever standard matches.
                if (IsTestingSupported(SignalType.GENERAL_PURPOSE)) {
                    // Note - we always set the expected power for GPRF since this global state can cover the whole power range
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGprf, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGprf);

                    // Each standard gets two commands: the clamped expected power (ENP) and the
                    // user margin (UMAR).
                    commandStack.Add(String.Format("{0} {1}", "CONF:GPRF:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:GPRF:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }

                // The chain stops at the first matching standard that is also supported for
                // testing, so at most one standard-specific pair is queued.
                if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType) && (IsTestingSupported(SignalType.LTE_FDD) || IsTestingSupported(SignalType.LTE_TDD))) {
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForLte, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForLte);

                    commandStack.Add(String.Format("{0} {1}", "CONF:LTE:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:LTE:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }
                else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.CDMA)) {
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForCdma, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForCdma);

                    commandStack.Add(String.Format("{0} {1}", "CONF:CDMA:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:CDMA:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }
                else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.WCDMA)) {
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForWcdma, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForWcdma);

                    commandStack.Add(String.Format("{0} {1}", "CONF:WCDM:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:WCDM:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }
                else if (DoesSignalTypeHaveGsm(rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.GSM)) {
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGsm, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGsm);

                    commandStack.Add(String.Format("{0} {1}", "CONF:GSM:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:GSM:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }
                else if (DoesSignalTypeHaveEdge(rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.EDGE)) {
                    // EDGE uses the GSM limits and the GSM command path.
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGsm, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGsm);

                    commandStack.Add(String.Format("{0} {1}", "CONF:GSM:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:GSM:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }
                else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA && IsTestingSupported(SignalType.TD_SCDMA)) {
                    setValueToInstrument = EnsureExpectedPowerIsWithinAllowableRange(expectedPower, rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForTdscdma, rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForTdscdma);

                    commandStack.Add(String.Format("{0} {1}", "CONF:TDSC:MEAS:RFS:ENP", setValueToInstrument));
                    commandStack.Add(String.Format("{0} {1}", "CONF:TDSC:MEAS:RFS:UMAR", UserMarginForExpectedPower));
                }

                // All queued commands are sent as one string, and a failed operation-complete
                // check is reported with SetExpectedPowerFailed.
                if (!commandStack.IsEmpty())
                    WriteWithOpcVerify(commandStack.ToString(), (int)TestSetErrorCode.SetExpectedPowerFailed);

                // The cache keeps the unclamped, offset-adjusted value, not what was sent. It is
                // updated even when no command was queued, and AdjustExpectedPower uses these
                // cached values as history keys.
                rfSigAnlzStateExpectedPower = expectedPower;
            }

            Logger.LogMessage("MethodEnd", "End " + "IRfSignalAnalyzer.IRfSigAnalyzerSetExpectedPower", TraceEventType.Information);
        }

        /// <summary>
        /// Sets the expected power of signal that will be received by RF signal analyzer.
        /// </summary>
        /// <param name="expectedPower">Must be a double value. Valid range is -55.0 to +55.0 DBM.</param>
        public override void IRfSignalAnalyzerSetExpectedPower(double expectedPower) {
            // Public calls always count as the first setting of a new measurement: the tried-power
            // history is cleared and the TDD/TD-SCDMA downlink offset may apply.
            IRfSignalAnalyzerSetExpectedPower(expectedPower, true);
        }

        private TestSetErrorCode CheckSignalIntegrity(int integrity, bool throwExceptionOnFail) {
            TestSetException integrityException = null;
            // Double.MinValue as the reading fails the "> Int32.MinValue" test in the main
            // overload, so this form never runs the noise-floor check.
            return CheckSignalIntegrity(integrity, Double.MinValue, rfSigAnlzStateExpectedPower, throwExceptionOnFail, out integrityException);
        }
        private TestSetErrorCode CheckSignalIntegrity(int integrity, double powerReading, double expectedPower, bool throwExceptionOnFail) {
            TestSetException integrityException = null;

            // Same as the main overload, but the built exception is discarded and only the code
            // reaches the caller.
            return CheckSignalIntegrity(integrity, powerReading, expectedPower, throwExceptionOnFail, out integrityException);
        }

        /// <summary>
        /// Maps an instrument integrity number to a TestSetErrorCode and message; 0 is returned
        /// when everything passes. When the instrument reports 0 and a real reading is given, the
        /// reading must also sit far enough above the estimated noise floor. On failure the
        /// exception is always built and returned through integrityException; it is thrown only
        /// when throwExceptionOnFail is true.
        /// </summary>
        private TestSetErrorCode CheckSignalIntegrity(int integrity, double powerReading, double expectedPower, bool throwExceptionOnFail, out TestSetException integrityException) {
            TestSetErrorCode integrityErrorCode = 0;
            integrityException = null;
            string integrityMessage = string.Empty;

            double minimumPowerReadingDbAbovePowerFloor = 30.0;
            string otherDetailsString = string.Empty;

            // The boundary is inclusive, so an expected power of exactly 5 dBm already uses the 15
            // dB requirement.
            if (expectedPower <= 5) {
                //If expected power is only 5, then we need to lower the amount db above power floor we ask for from 30 to 15
                //30db above noose floor is too high to guarantee a good measurement for us.
                minimumPowerReadingDbAbovePowerFloor = 15.0;  //15dB (50% of 30dB)
            }

            switch (integrity) {
                case 1:
                    integrityMessage = "Measurement signal integrity error: Measurement has timed out.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut;
                    break;

                case 3:
                    integrityMessage = "Measurement signal integrity error: Signal is over-driven.  Expected power is set to " + expectedPower.ToString() + "dBm.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven;
                    break;

                case 4:
                    integrityMessage = "Measurement signal integrity error: Signal is under-driven.  Expected power is set to " + expectedPower.ToString() + "dBm.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven;
                    break;

                case 6:
                    integrityMessage = "Measurement signal integrity error: Timed out looking for signal trigger.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorTriggerTimeout;
                    break;

                case 7:
                    integrityMessage = "Measurement signal integrity error: Signal acquistition error.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorAcquisitionError;
                    break;

                // With CW modulation this case does not match, so a value of 8 falls to the
                // default branch and is reported as an unrecognized integrity value.
                case 8 when rfSigAnlzStateModulation != Modulation.CW:
                    integrityMessage = "Measurement signal integrity error: Signal sync error.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorSyncError;
                    break;

                case 9:
                    integrityMessage = "Measurement signal integrity error: Due to an inappropriate configuration of resolution bandwidth, " +
                        "video bandwidth or sweep time, the measurement results are not within the specified data sheet limits.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorFrequencyOutOfRange;
                    break;

                case 15:
                    integrityMessage = "Measurement signal integrity error: 10MHz reference frequency is unlocked.";
                    // Reference unlock (15) and firmware error (101) both map to the same firmware
                    // error code and differ only in the message.
                    integrityErrorCode = TestSetErrorCode.TestEquipmentFirmwareError;
                    break;

                case 16:
                    integrityMessage = "Measurement signal integrity error: The measurement could not be started because no RF available due to the configured RF input path was not active.";
                    integrityErrorCode = TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed;
                    break;

                case 17:
                    integrityMessage = "Measurement signal integrity error: The measurement could not be started because the R&S CMW was not yet ready to deliver stable results after a change of the input signal power / the input signal frequency.";
                    integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorRfLevelOrFrequencyNotSettled;
                    break;

                case 101:
                    integrityMessage = "Measurement signal integrity error: R&S CMW firmware error.  Re-start the CMW500 and restore the factory defaults.  Refer to the reliability error codes in the CMW500 GPRF manual for more details on reliability error 101.";
                    integrityErrorCode = TestSetErrorCode.TestEquipmentFirmwareError;
                    break;

                default:
                    // A weighting is added to the detection of a signal not existing.  In this case if
                    // the measured power and the expected power are within 30+dB of the noise floor, the signal is still under range.
                    if (integrity != 0) {
                        integrityMessage = "Measurement signal integrity error: Unrecognized integrity error value.  Integrity error value is '" + integrity.ToString() + "'.";
                        integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue;
                    }
                    else if (powerReading > Int32.MinValue && !double.IsNaN(expectedPower)) {
                        // lets check if signal is too close to noise floor - only do check if no integrity error at this point in processing

                        double noiseFloor = CalculateNoiseFloor(expectedPower);

                        // Example: a floor of -60 dBm with the 15 dB requirement needs a reading
                        // of at least -45 dBm, so -50 dBm is reported as under range.
                        if (powerReading - noiseFloor < minimumPowerReadingDbAbovePowerFloor) {
                            integrityMessage = "Measurement signal integrity error: Signal is under-driven due to signal power of " + powerReading.ToString() + "dBm is less than " + minimumPowerReadingDbAbovePowerFloor.ToString() + "dB from noise floor value of " + noiseFloor.ToString() + "dBm.  Expected power is set to " + expectedPower.ToString() + "dBm.";
                            integrityErrorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven;
                        }
                        else {
                            // On success this text is appended to the debug message so the passing
                            // reading and expected power are logged.
                            otherDetailsString = String.Format(" for power reading {0}dBm with expected power at {1}dBm", powerReading, expectedPower);
                        }

                    }
                    break;

            }

            if (integrityErrorCode == 0) {
                Torlalio.Log.Debug("Measurement Integrity", "Measurement signal integrity is good " + otherDetailsString + " " + TraceEventType.Information.ToString());
            }
            else {
                Torlalio.Log.Debug("Measurement Integrity", "integrity:" + integrity + ",errorMessage:" + integrityMessage + ",errorCode:" + integrityErrorCode.ToString());
                // The exception object is created even when not thrown, so callers using the out
                // overload can throw or log it later.
                integrityException = new TestSetException(integrityErrorCode, integrityMessage, TraceEventType.Error);

                if (throwExceptionOnFail) {
                    // Upon request, throw an exception containing the reason of this error to its caller.
                    throw integrityException;
                }
            }

            return integrityErrorCode;
        }

        /// <summary>
        /// Converts a textual reading state into an integrity number and uses the integer overload.
        /// "OFL" becomes 3, the over-range case. "INV" and "NAV" become the numeric values of their
        /// error-code members and go through the same switch as any integrity number. Null, empty
        /// or any other text gives 0, so the noise-floor check decides.
        /// </summary>
        private TestSetErrorCode CheckSignalIntegrity(string powerReadingState, double powerReading, double expectedPower, bool throwExceptionOnFail, out TestSetException integrityException) {
            int integrity = 0;
            integrityException = null;

            if (!String.IsNullOrEmpty(powerReadingState)) {
                if (powerReadingState == "OFL") {
                    integrity = 3;
                }
                else if (powerReadingState == "INV") {
                    integrity = (int)TestSetErrorCode.MeasurementIntegrityErrorInvalidReading;
                }
                else if (powerReadingState == "NAV") {
                    integrity = (int)TestSetErrorCode.MeasurementIntegrityErrorReadingNotAvailable;
                }
            }

            return CheckSignalIntegrity(integrity, powerReading, expectedPower, throwExceptionOnFail, out integrityException);
        }

        /// <summary>
        /// The floor is expected power plus user margin minus an offset of 130 dB minus 10*log10 of
        /// the bandwidth times 1,000,000. With a bandwidth of 10 the log term is 70, so the offset
        /// is 60. An expected power of 0 with a margin of 0 then gives a floor of -60 dBm. Results
        /// below -85 dBm are raised to -85.
        /// </summary>
        private double CalculateNoiseFloor(double expectedPower) {
            //Our signal must be at least 30dB above the noise floor!
            double bandwidthOffset = 130.0 - (10.0 * Math.Log10(rfSigAnlzStateBandwidth * 1000000.0));
            double noiseFloor = expectedPower + UserMarginForExpectedPower - bandwidthOffset;
            if (noiseFloor < -85.0) {
                noiseFloor = -85.0;
            }

            Torlalio.Log.Debug("Noise Floor", "Noise floor is currently at " + noiseFloor.ToString() + "dBm." + TraceEventType.Information.ToString());

            return noiseFloor;
        }

        /// <summary>
        /// Maps a band to the token the instrument expects. Tokens repeat across standards:
        /// WCDMA_BC1 and TDSCDMA_BC34 both become "OB1", so the same token names different bands
        /// depending on the command it is used in.
        /// </summary>
        private string ToCommandString(RfBand band) {
            string bandAsString = string.Empty;

            switch (band) {
                case RfBand.CELLULAR_BC0:
                    bandAsString = "USC";
                    break;

                case RfBand.CELLULAR_BC2:
                    bandAsString = "NAPC";
                    break;

                case RfBand.JAWS:
                    bandAsString = "AWS";
                    break;

                case RfBand.JNA8:
                    bandAsString = "NA8S";
                    break;

                case RfBand.JNAMSR:
                    bandAsString = "USPC";
                    break;

                case RfBand.N45T:
                    bandAsString = "N45T";
                    break;

                case RfBand.WCDMA_BC1:
                    bandAsString = "OB1";
                    break;

                case RfBand.WCDMA_BC2:
                    bandAsString = "OB2";
                    break;

                case RfBand.WCDMA_BC3:
                    bandAsString = "OB3";
                    break;

                case RfBand.WCDMA_BC4:
                    bandAsString = "OB4";
                    break;

                case RfBand.WCDMA_BC5:
                    bandAsString = "OB5";
                    break;

                case RfBand.WCDMA_BC8:
                    bandAsString = "OB8";
                    break;

                case RfBand.GSM_850:
                    bandAsString = "G085";
                    break;

                case RfBand.GSM_900:
                    bandAsString = "G09";
                    break;

                case RfBand.GSM_1800:
                    bandAsString = "G18";
                    break;

                case RfBand.GSM_1900:
                    bandAsString = "G19";
                    break;

                case RfBand.B2:
                    bandAsString = "B2";
                    break;

                case RfBand.B1:
                    bandAsString = "B1";
                    break;

                case RfBand.B3:
                    bandAsString = "B3";
                    break;

                // TD-SCDMA operating bands 1 to 3: A (2010-2025 MHz), F (1880-1920 MHz), E (2300-2400 MHz).
                case RfBand.TDSCDMA_BC34:
                    bandAsString = "OB1";
                    break;

                case RfBand.TDSCDMA_BC39:
                    bandAsString = "OB2";
                    break;

                case RfBand.TDSCDMA_BC40:
                    bandAsString = "OB3";
                    break;

                default:
                    // Any LTE band maps to OB plus its number, for example LTE_BC7 to OB7. Any
                    // other band that is not listed throws.
                    if (band.ToString().Contains("LTE_BC")) {
                        bandAsString = "OB" + band.ToString().Replace("LTE_BC", "");
                    }
                    else {
                        throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, String.Format("RF band '{0}' is not a supported band in {1} method.", band, "ToCommandString"), TraceEventType.Critical);
                    }
                    break;
            }

            return bandAsString;
        }

        /// <summary>
        /// Maps an analyzer input port to a connector token from the box's instrument count and
        /// this instrument's number. RF_OUT and RF_IO_2 exist only on boxes with at most two
        /// instruments, while RF_IO_1 covers instruments 0 to 3. Any other combination returns an
        /// empty string. Example: instrument 1 with RF_IO_1 gives "RF3C".
        /// </summary>
        private string ToCommandString(RxRfPort rfPort) {
            string commandString = "";

            int totalInstrumentsSupported = GetTotalInstrumentsSupported();
            int instrumentNumber = GetInstrumentNumber();

            if (rfPort == RxRfPort.RF_OUT || rfPort == RxRfPort.RF_OUT) {
                if (totalInstrumentsSupported > 2) {
                    throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, String.Format("Cannot set RF signal generator RF port to '{0}' because this RF port is NOT supported with this CMW box since it supports {1} instruments in one box.", rfPort, totalInstrumentsSupported), TraceEventType.Critical);
                }
                else {
                    if (instrumentNumber == 0) {
                        commandString = "RF1O";
                    }
                    else if (instrumentNumber == 1) {
                        commandString = "RF3O";
                    }
                }
            }
            else if (rfPort == RxRfPort.RF_IO_1) {
                if (instrumentNumber == 0) {
                    commandString = "RF1C";
                }
                else if (instrumentNumber == 1) {
                    commandString = "RF3C";
                }
                else if (instrumentNumber == 2) {
                    commandString = "RF2C";
                }
                else if (instrumentNumber == 3) {
                    commandString = "RF4C";
                }
            }
            else if (rfPort == RxRfPort.RF_IO_2) {
                if (totalInstrumentsSupported > 2) {
                    throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, String.Format("Cannot set RF signal generator RF port to '{0}' because only one duplex RF port is supported with this CMW box since it supports {1} instruments in one box.", rfPort, totalInstrumentsSupported), TraceEventType.Critical);
                }
                else {
                    if (instrumentNumber == 0) {
                        commandString = "RF2C";
                    }
                    else if (instrumentNumber == 1) {
                        commandString = "RF4C";
                    }
                }
            }

            return commandString;
        }

        /// <summary>
        /// Maps a generator output port to a connector token. RF_IN always gives an empty string,
        /// and RF_IO_1 and RF_IO_2 follow the same instrument-number table as the input-port
        /// overload. On a box with more than two instruments, RF_IO_2 throws with
        /// MeasurementConfigurationIsNotSupported rather than the parameter error used for input
        /// ports.
        /// </summary>
        private string ToCommandString(TxRfPort rfPort) {
            string commandString = "";

            int totalInstrumentsSupported = GetTotalInstrumentsSupported();
            int instrumentNumber = GetInstrumentNumber();

            if (rfPort == TxRfPort.RF_IN) {
                commandString = "";
            }
            else if (rfPort == TxRfPort.RF_IO_1) {
                if (instrumentNumber == 0) {
                    commandString = "RF1C";
                }
                else if (instrumentNumber == 1) {
                    commandString = "RF3C";
                }
                else if (instrumentNumber == 2) {
                    commandString = "RF2C";
                }
                else if (instrumentNumber == 3) {
                    commandString = "RF4C";
                }
            }
            else if (rfPort == TxRfPort.RF_IO_2) {
                if (totalInstrumentsSupported > 2) {
                    throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, String.Format("Cannot set RF signal analyzer RF port to '{0}' because only one duplex RF port is supported with this CMW box since it supports {1} instruments in one box.", rfPort, totalInstrumentsSupported), TraceEventType.Critical);
                }
                else {
                    if (instrumentNumber == 0) {
                        commandString = "RF2C";
                    }
                    else if (instrumentNumber == 1) {
                        commandString = "RF4C";
                    }
                }
            }

            return commandString;
        }
        #endregion
    }
}
