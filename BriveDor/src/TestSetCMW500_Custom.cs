/*
 * Builds and sends remote-control command sets that set up the CMW tester: the GPRF power
 * measurement, the per-standard multi-evaluation measurements and list mode shutdown. It also
 * picks generator waveform names by setup scheme, checks the 10 MHz reference lock and reads
 * channel power with expected-power retries. The configure methods collect commands in a
 * CommandStack from the analyzer state fields (signal type, band, coordination, modulation),
 * compare it with the stack stored after their last run, and write it only when the comparison
 * reports a difference. Unsupported combinations throw before anything is written, so a failed
 * call leaves the instrument and the stored stacks as they were.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZendaZa;
using Moto;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
#endregion

namespace BriveDor
{
    public partial class TestSetCMW500 : TestSet, IPowerMeter, IRfSignalGenerator, IRfSignalAnalyzer
    {
        #region Methods

        private enum CmwModule
        {
            CMW_GPRF_Gen,
            CMW_GPRF_Meas,
            CMW_CDMA2000_Meas,
            CMW_GSM_Meas,
            CMW_WCDMA_Meas,
            CMW_LTE_Meas,
            CMW_TDSCDMA_Meas,
            CMW_1xEV_DO_Meas,
            CMW_BLUETOOTH_Meas,
            CMW_WLAN_Meas,
            CMW_FM_STEREO_Meas,
        }

        /// <summary>
        /// Maps a setup scheme and signal type to a generator waveform name. Only schemes 02, 04,
        /// 05 and 08 have entries. Within a scheme the first matching check wins, so a type
        /// accepted by the CDMA test is never tried against the later checks. Any pair without an
        /// entry leaves the name empty and ends in the exception below, so an empty string is never
        /// returned.
        /// </summary>
        protected string GetWaveformFromMeasurementSetupScheme(SignalType signalType, MeasurementSetupScheme setupScheme)
        {
            string waveformName = string.Empty;

            // Schemes 02 and 08 share one table: CDMA, WCDMA and GSM get calibration waveforms,
            // while LTE and TD-SCDMA both get the plain CW waveform.
            if (setupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup02
                || setupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup08)
            {
                //QC CDMA
                if (DoesSignalTypeHaveCdma(signalType))
                {
                    waveformName = "CDMA_calibration_QC";
                }

                //QC WCDMA
                else if (DoesSignalTypeHaveWcdma(signalType))
                {
                    waveformName = "WCDMA_calibration_QC";
                }

                //QC GSM
                else if (signalType == SignalType.GSM || signalType == SignalType.GSM)
                {
                    waveformName = "GSM_calibration_QC";
                }

                //QC LTE
                else if (DoesSignalTypeHaveLte(signalType))
                {
                    waveformName = "CW";
                }

                //QC TD-SCDMA
                else if (signalType == SignalType.TD_SCDMA)
                {
                    waveformName = "CW";
                }
            }
            else if (setupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup05)
            {
                //Gen/Meas - GSM characterization (bypass)
                if (signalType == SignalType.GSM || signalType == SignalType.GSM)
                    waveformName = "GSM_downlink_Framesweep_QC";
            }
            else if (setupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup04)
            {
                //Gen/Meas - CDMA
                if (DoesSignalTypeHaveCdma(signalType))
                {
                    waveformName = "CDMA_calibration_QC";
                }


                //Gen/Meas - WCDMA
                else if (DoesSignalTypeHaveWcdma(signalType))
                {
                    // Scheme 04 differs from the 02/08 table only here, giving WCDMA the waveform
                    // name with the NBEE suffix; the other standards map to the same names.
                    waveformName = "WCDMA_calibration_QC_with_NBEE";
                }

                //Gen/Meas - GSM characterization (bypass)
                else if (signalType == SignalType.GSM || signalType == SignalType.GSM)
                    waveformName = "GSM_calibration_QC";

                //Gen/Meas - LTE
                else if (DoesSignalTypeHaveLte(signalType))
                {
                    waveformName = "CW";
                }

                //Gen/Meas - TD-SCDMA
                else if (signalType == SignalType.TD_SCDMA)
                {
                    waveformName = "CW";
                }
            }

            // An empty name marks an unsupported pair, so every path that assigns nothing reaches
            // this throw. Examples are LTE with scheme 05, or any signal type with a scheme other
            // than 02, 04, 05 and 08.
            if (string.IsNullOrEmpty(waveformName))
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported,
                    string.Format("GetWaveformFromMeasurementSetupScheme error: Waveform is not defined for signal type '{0}' and measurement setup scheme '{1}'.", signalType, setupScheme), TraceEventType.Critical);

            return waveformName;
        }

        #region ListMeasurementIntegrityErrors

        private Dictionary<int, TestSetException> ListMeasurementIntegrityErrors
        {
            get
            {
                //
                //If the ListMeasurementManager is null, the other required properties most likely aren't
                //set yet. We'll just return null until the ListMeasurementManager has been properly initialized.
                //
                if (ListMeasurementManager != null)
                    return ListMeasurementManager.IntegrityErrors;
                else
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Asks the tester whether its base unit is locked to the 10 MHz frequency reference and
        /// throws when it is not. The reply is parsed as an integer: any nonzero value counts as
        /// locked, while zero or an empty reply counts as unlocked. A reply that is not an integer
        /// makes Convert.ToInt32 throw a FormatException instead of the TestSetException.
        /// </summary>
        private void Check10MHzReference()
        {
            // Starts at zero, so a null or empty reply falls through to the unlocked branch.
            int interRef = 0;
            string szRefQueryResult = Query("SENS:BASE:REF:FREQ:LOCK?", (int)TestSetErrorCode.TestEquipmentParameterSettingError);

            if (!string.IsNullOrEmpty(szRefQueryResult))
                interRef = Convert.ToInt32(szRefQueryResult);

            // The error is logged before the throw, so it reaches the log even if a caller catches
            // the exception.
            if (interRef == 0)
            {
                Moto.Log.Error("Error", "10MHz reference signal is unlocked." + TraceEventType.Critical);
                throw new TestSetException(TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue, "10MHz reference signal is unlocked.", TraceEventType.Error);
            }
        }

        /// <summary>
        /// Builds the multi-evaluation setup for the analyzer's current signal type and writes it
        /// with operation-complete verification. measureFlags is a bit set of
        /// MultiEvaluationMeasurementType values. The first command selects the measurements from
        /// it, and each per-standard branch adds trigger source, statistic counts and, for LTE, the
        /// subframe range taken from numberOfReadings. The error code passed to the write depends
        /// on the branch. For a type no branch handles, the code stays zero and only the
        /// measure-states command is sent. Every throw comes before the write.
        /// </summary>
        private void ConfigureMultiEvaluationMeasurement(int measureFlags, int numberOfReadings)
        {
            Moto.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name + " with measureFlags:" + measureFlags + " and numberOfReadings:" + numberOfReadings);

            // Starts at the enum's zero value. Only a request for exactly one particular flag
            // moves it to scheme 01, which changes the trigger source chosen below.
            MeasurementSetupScheme measSetupScheme = 0;
            CommandStack measureCommands = new CommandStack();
            TestSetErrorCode testSetErrorCode = 0;
            Moto.Log.Info(TAG, "rfSigAnlzStateSignalType:" + rfSigAnlzStateSignalType + ",measSetupScheme:" + measSetupScheme + ",measureFlags:" + measureFlags);

            //first command to configure which measurement to make
            measureCommands.Add(BuildConfigureMultiEvaluationMeasureStatesCommand(measureFlags));

            // Both LTE duplex modes share the statistic counts at the end of this branch; the
            // trigger source and subframe range differ between FDD and TDD.
            if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType))
            {
                testSetErrorCode = TestSetErrorCode.SetLteTxSignalQualityMeasurementFailed;
                
                // Only CCDF requested alone switches to scheme 01. CCDF combined with any other
                // flag fails the equality test and keeps the starting scheme.
                if (measureFlags == (int) MultiEvaluationMeasurementType.Ccdf)
                    measSetupScheme = MeasurementSetupScheme.ConfigureMeasurementPerSetup01;
                
                // Statistic count for modulation. Any of modulation, spectrum or flatness takes
                // 20. Power alone takes 1. Every other combination takes 2. POWer later gets
                // countVal / 2 by integer division, at least 1, so 20 gives 10, 2 and 1 give 1.
                int countVal = -1;
                if ((measureFlags & (int)MultiEvaluationMeasurementType.Modulation) == (int)MultiEvaluationMeasurementType.Modulation
                    || (measureFlags & (int)MultiEvaluationMeasurementType.Spectrum) == (int)MultiEvaluationMeasurementType.Spectrum
                    || (measureFlags & (int)MultiEvaluationMeasurementType.SpectrumFlatness) == (int)MultiEvaluationMeasurementType.SpectrumFlatness)
                {
                    countVal = 20;
                }
                else if (measureFlags == (int)MultiEvaluationMeasurementType.Power)
                {
                    countVal = 1;
                }
                else
                {
                    countVal = 2;
                }

                if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup00)
                {
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        // In the starting scheme the FDD trigger follows measurement coordination:
                        // asynchronous runs free with fast sync, and synchronous waits for
                        // generator marker 4. If coordination is neither value, no trigger command
                        // is added.
                        if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                        {
                            measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'Free Run (Fast Sync)'");
                        }
                        else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                        {
                            measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 4'");
                            measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 4'");
                        }

                        //multiple subframes
                        measureCommands.Add(string.Format("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,{0},0", numberOfReadings));
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        // LTE-TDD always triggers on generator marker 2 in this scheme, whatever
                        // the coordination, and its subframe range is added after this block
                        // instead of here.
                        measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 2'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup01)
                {
                    // Scheme 01 (CCDF alone) runs FDD free without sync regardless of
                    // coordination; with 5 readings the subframe command becomes MSUBframes 0,5,0.
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        //Free Run (No Sync)
                        measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'Free Run (No Sync)'");

                        //multiple subframes
                        measureCommands.Add(string.Format("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,{0},0", numberOfReadings));
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        measureCommands.Add("TRIGger:LTE:MEAS:MEValuation:SOURce 'GPRF Gen1: Waveform Marker 2'");
                    }
                }

                if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                {
                    //There are two cases:
                    //1. Single subframe case: It is needed as otherwise the CMW will return error -231,"Invalid setup or status"
                    //   it has been determined this is needed because of configuration_type_mismatch as seen in the LteTddUplinkDownlinkConfig test procedure.
                    //2. Multiple sub-frame are setup: If numberOfReadings(subframes) is more than 1, we need to ensure the CMW always start capturing the subframes
                    //starting from the first burst. For example if uplink=0 skip=1 is configured ie /U/S/D/D/D/U/U/S/D/D/D/..., numberOfreadings= 4( e.g capture all power measurement for equalizer calibration)
                    //the command will ensure we start capturing the bursts at subframe 2, 3, 7, 8. Readings spanning more
                    //than one frame are not supported so an exception will be thrown.
                    int totalUplinkSubframePerFrame = Conversion.GetLteTddTotalUplinkSubframesPerFrame(rfSigAnlzStateLteTddUplinkDownlinkConfig);
                    // Whole frames the readings would span, rounded up. With 4 uplink subframes
                    // per frame, 4 readings give 1 and pass, while 5 readings give 2 and throw.
                    int multiFrameCount = (int)Math.Ceiling((double) numberOfReadings / (double) totalUplinkSubframePerFrame);
                    if (multiFrameCount > 1)
                        throw new NotSupportedException(string.Format("ConfigureMultiEvaluationMeasurement currently does not support number of readings > total active uplink sub-frames in one frame for LTE-TDD.  LTE-TDD uplink/downlink config value is {0} which means there are {1} uplinks in one frame and number of readings is set to {2}.", rfSigAnlzStateLteTddUplinkDownlinkConfig, totalUplinkSubframePerFrame, numberOfReadings));
                    // numberOfReadings must be at least 1, since the list is indexed at
                    // numberOfReadings - 1; zero readings pass the frame check above but fail on
                    // that index. The command's second value is one past the last wanted uplink
                    // index and its third is the first index, so indexes 2,3,7,8 with 4 readings
                    // give MSUBframes 0,9,2.
                    List<int> idxList = Conversion.GetLteTddUplinkSubframeIndexes(rfSigAnlzStateLteTddUplinkDownlinkConfig);
                    measureCommands.Add(String.Format("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,{0},{1}", idxList[numberOfReadings - 1] + 1, idxList[0]));
                }


                //*NOTE: Count modulation above change, change these as well
                measureCommands.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:ACLR 2");
                // The ACLR and emission mask counts stay fixed at 2 and do not follow countVal.
                measureCommands.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:SEMask 2");
                measureCommands.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:MODulation " + countVal);
                // Integer half of the modulation count, at least 1 (the tester takes 1 to 1000), so
                // keep the two counts in step if either one changes.
                measureCommands.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:POWer " + Math.Max(countVal / 2, 1));
            }
            else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType))
            {
                // CDMA uses scheme 01 only when modulation is the sole flag requested; a
                // modulation request combined with ACLR keeps the starting scheme.
                testSetErrorCode = TestSetErrorCode.SetCdmaTxSignalQualityMeasurementFailed;

                if (measureFlags == (int)MultiEvaluationMeasurementType.Modulation)
                    measSetupScheme = MeasurementSetupScheme.ConfigureMeasurementPerSetup01;

                //*NOTE: Count modulation above change, change these as well
                measureCommands.Add("CONF:CDMA:MEAS:MEV:SCO:MOD 1");
                measureCommands.Add("CONF:CDMA:MEAS:MEV:SCO:SPEC 1");

                // The trigger choice matches LTE FDD. The starting scheme follows coordination,
                // free run or generator marker 4, and adds nothing for any other coordination
                // value; scheme 01 always runs free.
                if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup00)
                {
                    if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                    {
                        measureCommands.Add("TRIG:CDMA:MEAS:SOUR 'Free Run'");
                    }
                    else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                    {
                        measureCommands.Add("TRIG:CDMA:MEAS:SOUR 'GPRF Gen1: Waveform Marker 4'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup01)
                {
                    measureCommands.Add("TRIG:CDMA:MEAS:SOUR 'Free Run'");
                }

                // ACLR offsets are set only when the Aclr bit is present. The band state is a
                // string, so it is compared with each RfBand member's name. The cellular-class
                // bands get a first offset of 0.885 and the PCS-class and other listed bands 1.25,
                // each with 1.98 second and the remaining offsets off. An unlisted band throws
                // before any command is written.
                if ((measureFlags & (int)MultiEvaluationMeasurementType.Aclr) == (int)MultiEvaluationMeasurementType.Aclr)
                {
                    string foffValue = string.Empty;

                    if (rfSigAnlzStateBand == RfBand.Cellular.ToString() ||
                        rfSigAnlzStateBand == RfBand.CELLULAR_BC0.ToString() ||
                        rfSigAnlzStateBand == RfBand.BandClass18.ToString())
                    {
                        foffValue = "0.885,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
                    }
                    else if (rfSigAnlzStateBand == RfBand.Pcs.ToString() ||
                             rfSigAnlzStateBand == RfBand.CELLULAR_BC2.ToString() ||
                             rfSigAnlzStateBand == RfBand.CDMA2100.ToString() ||
                             rfSigAnlzStateBand == RfBand.BandClass15.ToString())
                    {
                        foffValue = "1.25,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
                    }
                    else
                        throw new TestSetException(TestSetErrorCode.SetCdmaTxSignalQualityMeasurementFailed, string.Format("RF band '{0}' is not a supported in MeasureAclr.", rfSigAnlzStateBand), TraceEventType.Critical);

                    measureCommands.Add("CONF:CDMA:MEAS:MEV:ACP:FOFFsets " + foffValue);
                }
            }
            else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType))
            {
                // WCDMA follows the CDMA scheme rule and fixed counts, but both its asynchronous
                // and scheme 01 triggers are free run with fast sync, and no ACLR offsets are set.
                testSetErrorCode = TestSetErrorCode.SetWcdmaTxSignalQualityMeasurementFailed;

                if (measureFlags == (int)MultiEvaluationMeasurementType.Modulation)
                    measSetupScheme = MeasurementSetupScheme.ConfigureMeasurementPerSetup01;

                //*NOTE: Count modulation above change, change these as well
                measureCommands.Add("CONF:WCDM:MEAS:MEV:SCO:MOD 1");
                measureCommands.Add("CONF:WCDM:MEAS:MEV:SCO:SPEC 1");

                if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup00)
                {
                    if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                    {
                        measureCommands.Add("TRIG:WCDM:MEAS:MEV:SOUR 'Free Run (Fast Sync)'");
                    }
                    else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                    {
                        measureCommands.Add("TRIG:WCDM:MEAS:MEV:SOUR 'GPRF Gen1: Waveform Marker 4'");
                    }
                }
                else if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup01)
                {
                    measureCommands.Add("TRIG:WCDM:MEAS:MEV:SOUR 'Free Run (Fast Sync)'");
                }
            }
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
            {
                testSetErrorCode = TestSetErrorCode.SetTdscdmaTxSignalQualityMeasurementFailed;

                if (measureFlags == (int)MultiEvaluationMeasurementType.Modulation)
                    measSetupScheme = MeasurementSetupScheme.ConfigureMeasurementPerSetup01;

                // All four TD-SCDMA statistic counts are fixed at 1, whatever the flags.
                measureCommands.Add("CONF:TDSC:MEAS:MEV:SCO:MOD 1");
                measureCommands.Add("CONF:TDSC:MEAS:MEV:SCO:SPEC 1");
                measureCommands.Add("CONF:TDSC:MEAS:MEV:SCO:PVT 1");
                measureCommands.Add("CONF:TDSC:MEAS:MEV:SCO:BER 1");

                // The TD-SCDMA trigger depends only on coordination and not on the setup scheme:
                // asynchronous uses the IF power trigger instead of free run, and synchronous uses
                // generator marker 4.
                if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Asynchronous)
                {
                    measureCommands.Add("TRIG:TDSC:MEAS:MEV:SOUR 'IF Power'");
                }
                else if (rfSigAnlzStateMeasurementCoordination == MeasurementCoordinationType.Synchronous)
                {
                    measureCommands.Add("TRIG:TDSC:MEAS:MEV:SOUR 'GPRF Gen1: Waveform Marker 4'");
                }

                // These three settings are sent with the same fixed values on every TD-SCDMA
                // configure.
                measureCommands.Add("CONF:TDSC:MEAS:MEV:NFR 1");
                measureCommands.Add("CONF:TDSC:MEAS:MEV:PSL 2");
                measureCommands.Add("CONF:TDSC:MEAS:MEV:SSL 2");

                // HSDPA linear alignment is enabled with fixed values only when its flag bit is
                // set. Otherwise an explicit OFF is sent, so a setting from an earlier setup is
                // not left in place.
                if ((measureFlags & (int)MultiEvaluationMeasurementType.HsdpaLinearALignment) == (int)MultiEvaluationMeasurementType.HsdpaLinearALignment)
                {
                    measureCommands.Add("CONF:TDSC:MEAS:MEV:HDAL -50");
                    measureCommands.Add("CONF:TDSC:MEAS:MEV:HDAL:DIFF 50");
                }
                else
                {
                    measureCommands.Add("CONF:TDSC:MEAS:MEV:HDAL OFF");
                }
            }



            // The new stack is compared with the one stored after the last successful write. Only
            // when they differ is it written, with OPC verification and the branch's error code,
            // and then stored. If the write throws, the stored stack is kept, so the next call
            // sends the setup again.
            if (measureCommands != rfSigAnlzStateMultiEvaluationSetupScheme)
            {
                WriteWithOpcVerify(measureCommands.ToString(), (int)testSetErrorCode);
                rfSigAnlzStateMultiEvaluationSetupScheme = measureCommands;
            }
        }

        /// <summary>
        /// Queries a result list and returns its value at channelPowerIndex, retrying while the
        /// integrity check reports the expected power as too high or too low. Element 0 of each
        /// reply is the integrity code passed to CheckSignalIntegrity together with the power and
        /// the current expected power. Each such miss calls AdjustExpectedPower with the attempt
        /// count before the next query. Any result other than NoError left after the loop,
        /// including a power miss once retries run out, is thrown as the exception
        /// CheckSignalIntegrity produced.
        /// </summary>
        private double MeasureChannelPower(string measPowerCommand, int channelPowerIndex)
        {
            string powerQueryResult = string.Empty;
            double channelPower = double.MinValue;

            int intTotalRetryCounter = 0;
            int intTotalRetries = 15;
            bool boolTryAgain = false;
            int iIntegrityErrorCode = int.MinValue;
            TestSetErrorCode integrityResult = TestSetErrorCode.NoError;
            TestSetException integrityTestSetException = null;
            rfSigAnlzStateExpectedPowersTried.Clear();

            do
            {
                boolTryAgain = false;
                powerQueryResult = Query(measPowerCommand, (int)TestSetErrorCode.ReadingChannelPowerMeasurementFailed);
                iIntegrityErrorCode = (int)ParseValueFromList(powerQueryResult, 0);
                channelPower = ParseValueFromList(powerQueryResult, channelPowerIndex);

                integrityResult = this.CheckSignalIntegrity(iIntegrityErrorCode, channelPower,
                    this.rfSigAnlzStateExpectedPower, false, out integrityTestSetException);

                if (integrityResult == TestSetErrorCode.MeasurementIntegrityExpectedPowerHigh
                || integrityResult == TestSetErrorCode.MeasurementIntegrityExpectedPowerLow)
                {
                    // The counter runs from 0 and the loop repeats while it is at most 15, so
                    // there are at most 16 queries. On the sixteenth a power miss still adjusts
                    // the expected power, but the loop then ends and that miss is thrown.
                    if (intTotalRetryCounter <= intTotalRetries)
                    {
                        this.AdjustExpectedPower(integrityResult, intTotalRetryCounter, intTotalRetries);
                        boolTryAgain = true;
                    }
                }
                intTotalRetryCounter += 1;
            } while (boolTryAgain && intTotalRetryCounter <= intTotalRetries);

            if (integrityResult != TestSetErrorCode.NoError)
            {
                throw integrityTestSetException;
            }

            return channelPower;
        }

        /// <summary>
        /// Turns off list mode on the analyzer and the generator where the stored state says it is
        /// on; the running GPRF power measurement is aborted before its list mode is disabled. When
        /// anything is written, both stored states are set to Off. When neither is on, nothing is
        /// written and both states are left as they are.
        /// </summary>
        private void TurnListModeOff()
        {
            CommandStack writeCommands = new CommandStack();

            if (rfSigAnlzStateListModeState == RfOutputState.On)
            {
                writeCommands.Add("ABORt:GPRF:MEAS:POW");
                writeCommands.Add("CONF:GPRF:MEAS:POW:LIST OFF");
            }

            if (rfSigGenStateListModeState == RfOutputState.On)
            {
                writeCommands.Add("SOUR:GPRF:GEN:LIST OFF");
            }

            if (!writeCommands.IsEmpty())
            {
                Write(writeCommands.ToString());

                rfSigAnlzStateListModeState = RfOutputState.Off;
                rfSigGenStateListModeState = RfOutputState.Off;
            }
        }

        /// <summary>
        /// Configures the GPRF power measurement: filter, step and measure lengths, trigger source,
        /// threshold, offset, extension gap and trigger mode, from the analyzer's signal type and
        /// the setup scheme. Scheme 00 replaces most passed timing with fixed per-standard values.
        /// Schemes 02, 04, 05 and 08 keep the passed threshold and offset, fill defaults for NaN
        /// ones, and derive the measure length only when it is NaN. Any other scheme uses the
        /// passed values unchanged. The lengths are then validated.
        /// </summary>
        private void ConfigureGprfMeasurement(MeasurementSetupScheme measSetupScheme, double stepLength = double.NaN,
            double measureLength = double.NaN, double triggerOffset = double.NaN, double triggerThreshold = double.NaN)
        {
            FilterType filterType = FilterType.BANDpass;
            string measureTriggerSource = "Free Run";
            string measurementTriggerMode = "PRESelect";
            double maxExtensionGap = double.NaN;

            SignalType signalType = (SignalType)UInt16.MaxValue;
            CommandStack gprfConfigureCommands = new CommandStack();

            // The analyzer type is reduced to one value per standard, except LTE, which keeps FDD
            // or TDD. DO_NOT_CARE takes the type implied by the current band, and a type matching
            // none of the checks becomes DO_NOT_CARE.
            if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType))
                signalType = rfSigAnlzStateSignalType;
            else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType))
                signalType = SignalType.CDMA;
            else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType))
                signalType = SignalType.WCDMA;
            else if (DoesSignalTypeHaveGsm(rfSigAnlzStateSignalType))
                signalType = SignalType.GSM;
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
                signalType = SignalType.TD_SCDMA;
            else if (rfSigAnlzStateSignalType == SignalType.DO_NOT_CARE)
            {
                //Default to the currently selected signal type
                signalType = TestSetCMW500.ConvertRfBandToSignalType(rfSigAnlzStateBand);
            }
            else
                signalType = SignalType.DO_NOT_CARE;

            //Characterization For Free Run
            if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup00)
            {
                // Step 1E-3 less twice the 20E-6 offset gives a measure length of 0.96E-3, and the
                // extension gap is half the step, 0.5E-3.
                if (signalType == SignalType.LTE_FDD || signalType == SignalType.LTE_TDD)
                {
                    filterType = FilterType.BANDpass;
                    measureTriggerSource = "Free Run";
                    stepLength = 1E-3;
                    triggerThreshold = -30;
                    triggerOffset = 20E-6;
                    measureLength = stepLength - (triggerOffset * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.CDMA)
                {
                    // Step 1.25E-3 less 2 x 25E-6 gives a measure length of 1.2E-3 and a gap of
                    // 0.625E-3.
                    filterType = FilterType.CDMA;
                    measureTriggerSource = "Free Run";
                    stepLength = 1.25E-3;
                    triggerThreshold = -30;
                    triggerOffset = 25E-6;
                    measureLength = stepLength - (triggerOffset * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.WCDMA)
                {
                    // Step 0.667E-3 less 2 x 25E-6 gives a measure length of 0.617E-3.
                    filterType = FilterType.BANDpass;
                    measureTriggerSource = "Free Run";
                    stepLength = 0.667E-3;
                    triggerThreshold = -30;
                    triggerOffset = 25E-6;
                    measureLength = stepLength - (triggerOffset * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.GSM)
                {
                    // GSM uses a fixed measure length instead of the step-minus-offsets rule, no
                    // extension gap and the single-shot trigger mode. The trigger source is IF
                    // power for any modulation other than the enum's default value.
                    filterType = FilterType.GAUSs;

                    if (rfSigAnlzStateModulation == default(Modulation))
                        measureTriggerSource = "Free Run";
                    else
                        measureTriggerSource = "IF Power";

                    stepLength = 0.923076923076923E-3;
                    measureLength = 0.516E-3;
                    triggerThreshold = -30;
                    triggerOffset = 30.44250E-6;
                    maxExtensionGap = 0;
                    measurementTriggerMode = "ONCE";
                }
                else if (signalType == SignalType.TD_SCDMA)
                {
                    // Step 0.675E-3 less 2 x 10E-6 gives a measure length of 0.655E-3.
                    filterType = FilterType.TDSCdma;
                    measureTriggerSource = "Free Run";
                    stepLength = 0.675E-3;
                    triggerThreshold = -30;
                    triggerOffset = 10E-6;
                    measureLength = stepLength - (triggerOffset * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.DO_NOT_CARE)
                {
                    // With a zero offset the measure length equals the whole 1E-3 step.
                    filterType = FilterType.BANDpass;
                    measureTriggerSource = "Free Run";
                    stepLength = 1E-3;
                    triggerThreshold = -30;
                    triggerOffset = 0;
                    measureLength = stepLength - (triggerOffset * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.Nr5g_A || signalType == SignalType.Nr5g_B)
                {
                    // For 5G NR only the filter, lengths and gap are set. The trigger source stays
                    // at its Free Run default, and the passed threshold and offset are kept. The
                    // offset is divided by 1,000,000 in the length, so a passed offset of 20 gives
                    // 1E-3 - 40E-6 = 0.96E-3.
                    filterType = FilterType.BANDpass;
                    stepLength = 1E-3;
                    measureLength = stepLength - (triggerOffset/1000000 * 2);
                    maxExtensionGap = stepLength / 2;
                }
                else
                    throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, string.Format("Signal type '{0}' is not supported in ConfigureGprfMeasurement function.", signalType), TraceEventType.Critical);
            }

            //Production trigger source - power ramp
            else if ((measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup02)
                    || (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup04)
                    || (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup05)
                    || (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup08))
            {
                //LTE and LTE-TDD

                if (signalType == SignalType.LTE_FDD || signalType == SignalType.LTE_TDD)
                {
                    // The production schemes trigger on IF power. Passed threshold and offset
                    // values win, and NaN ones default to -25 and 0.7E-3. The extension gap is
                    // half the passed step length.
                    filterType = FilterType.BANDpass;
                    measureTriggerSource = "IF Power";
                    if (double.IsNaN(triggerThreshold))
                        triggerThreshold = -25;
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 0.7E-3;
                    maxExtensionGap = stepLength / 2;
                }
                //WCDMA
                else if (signalType == SignalType.WCDMA)
                {
                    filterType = FilterType.BANDpass;

                    //Must use the IF power trigger source for measurement coordination to work
                    measureTriggerSource = "IF Power";
                    if (double.IsNaN(triggerThreshold))
                        triggerThreshold = -25;
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 0.7E-3;
                    maxExtensionGap = stepLength / 2;
                }
                //CDMA
                else if (signalType == SignalType.CDMA)
                {
                    // CDMA differs from the LTE and WCDMA settings here only in using the CDMA
                    // filter.
                    filterType = FilterType.CDMA;

                    //Must use the IF power trigger source for measurement coordination to work
                    measureTriggerSource = "IF Power";
                    if (double.IsNaN(triggerThreshold))
                        triggerThreshold = -25;
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 0.7E-3;
                    maxExtensionGap = stepLength / 2;
                }
                //GSM
                else if (signalType == SignalType.GSM)
                {
                    filterType = FilterType.GAUSs;
                    //Always use IF power for HPUE
                    measureTriggerSource = "IF Power";
                    if (double.IsNaN(triggerThreshold))
                    {
                        //Setup Scheme 5 is only used for bypass cals, which uses a group delay
                        //waveform with large power ramp. We need to use a larger threshold for these
                        //cals to avoid triggering on early unwanted noise. See RF_LRE-117
                        if (measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup05)
                            triggerThreshold = -40;
                        else
                            triggerThreshold = -26;
                    }

                    // The offset defaults to zero, and GSM again takes no extension gap and the
                    // single-shot trigger mode, as in scheme 00.
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 0E-3;
                    maxExtensionGap = 0;
                    measurementTriggerMode = "ONCE";
                }
                else if (signalType == SignalType.TD_SCDMA)
                {
                    // TD-SCDMA keeps its own filter with the common IF power trigger defaults.
                    filterType = FilterType.TDSCdma;
                    measureTriggerSource = "IF Power";
                    if (double.IsNaN(triggerThreshold))
                        triggerThreshold = -25;
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 0.7E-3;
                    maxExtensionGap = stepLength / 2;
                }
                else if (signalType == SignalType.Nr5g_A || signalType == SignalType.Nr5g_B)
                {
                    // No trigger source is set for 5G NR, so Free Run stays; the offset default
                    // here is 700.
                    filterType = FilterType.BANDpass;
                    if (double.IsNaN(triggerThreshold))
                        triggerThreshold = -25;
                    if (double.IsNaN(triggerOffset))
                        triggerOffset = 700;
                    maxExtensionGap = stepLength / 2;
                }
                else
                    throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, string.Format("Signal type '{0}' is not supported in ConfigureGprfMeasurement function.", signalType), TraceEventType.Critical);

                // The measure length is derived only when the caller gave none. A step of 1E-3 or
                // less forces the offset to 100E-6, so 1E-3 gives 1E-3 - 200E-6 = 0.8E-3. A longer
                // step keeps its offset, so 2E-3 with the 0.7E-3 default gives 0.6E-3. The forced
                // offset is also the trigger offset sent below.
                if (double.IsNaN(measureLength))
                {
                    if (stepLength <= 1E-03)
                        triggerOffset = 100E-6;

                    measureLength = stepLength - (triggerOffset * 2);
                }
            }

            //Bug WCEK00400221 Check step and measure lengths here. Otherwise lte step length of 0 will be accepted
            if (stepLength <= 0)
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, string.Format("ConfigureGprfMeasurement error: Step length of {0}msec is <= 0.", stepLength), TraceEventType.Critical);
            // Together with the step check, these checks stop a non-positive measure length, or
            // one longer than the step, before any command is sent. For example, a step of 2E-3
            // with an offset of 1.5E-3 derives -1E-3 and fails here.
            if (measureLength <= 0)
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, string.Format("ConfigureGprfMeasurement error: Measure length of {0}msec is <= 0.", measureLength), TraceEventType.Critical);
            if (measureLength > stepLength)
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, string.Format("ConfigureGprfMeasurement error: Measure length of {0}msec is > step length of {1}msec.", measureLength, stepLength), TraceEventType.Critical);

            // 1) Setup the GPRF FilterType
            // 2) Setup the GPRF measurement lengths
            // 3) Setup the GPRF IF Power Trigger
            gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POWer:SCOunt " + 1);
            gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POWer:SLENgth " + stepLength);   // Step length
            gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POWer:MLENgth " + measureLength);// Measurement length
            gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POW:FILTer:TYPE " + filterType); //Bandpass, GAUSS, TDSCDMA or CDMA

            // The Gaussian bandwidth is 500 kHz for scheme 05 and 100 kHz for every other Gaussian
            // setup; other filter types send no bandwidth command.
            if (filterType == FilterType.GAUSs && measSetupScheme == MeasurementSetupScheme.ConfigureMeasurementPerSetup05)
                gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POW:FILTer:GAUSs:BWIDth 500KHZ");
            else if (filterType == FilterType.GAUSs)
                gprfConfigureCommands.Add(@"CONF:GPRF:MEAS:POW:FILTer:GAUSs:BWIDth 100KHZ");

            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:SOUR '" + measureTriggerSource + "'");
            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:THReshold " + triggerThreshold);
            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:SLOPe " + "REDGe");

            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:OFFS " + triggerOffset);
            //test with prism > 10, it is not allowed. We cannot use half step legnth also, when step length is 1ms, failure for GsmQpskOndlMpar
            //So set to 10ms as max
            if (maxExtensionGap > 10)
            {
                maxExtensionGap = 10;
            }
            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:MGAP " + maxExtensionGap);
            gprfConfigureCommands.Add(@"TRIG:GPRF:MEAS:POW:MODE " + measurementTriggerMode);


            // The stack is stored even when the comparison finds no difference and nothing is
            // written. Unlike the multi-evaluation configure, this write has no OPC verification.
            if (gprfConfigureCommands != rfSigAnlzStateGprfSetupScheme)
            {
                Log.Info("ConfigureGprfMeasurement", string.Format("ConfigureGprfMeasurement parameters: signalType = {0} | measSetupScheme = {1} | stepLength = {2} | measureLength = {3} | triggerOffset = {4} | triggerThreshold = {5} | filterType = {6}", signalType, measSetupScheme, stepLength, measureLength, triggerOffset, triggerThreshold, filterType));
                Write(gprfConfigureCommands.ToString());
            }
            rfSigAnlzStateGprfSetupScheme = gprfConfigureCommands;
        }

        private enum OperationType
        {
            GprfPowerMeasurementRunning,
            GprfPowerMeasurementDone,
            GprfGeneratorTurnOn,
            GsmEvaluationMeasurementRunning,
            GsmEvaluationMeasurementDone,
            GprfIqMeasurementRunning,
            GprfIqMeasurementDone,
            WcdmaEvaluationMeasurementRunning,
            WcdmaEvaluationMeasurementDone,
            CdmaEvaluationMeasurementRunning,
            CdmaEvaluationMeasurementDone,
            LteEvaluationMeasurementRunning,
            LteEvaluationMeasurementDone
        };

        /// <summary>
        /// Member names are sent as written by ConfigureGprfMeasurement as the FILTer:TYPE value,
        /// so renaming a member changes the command text sent to the tester.
        /// </summary>
        internal enum FilterType
        {
            BANDpass,
            GAUSs,
            WCDMa,
            CDMA,
            TDSCdma
        }

        #endregion
    }
}
