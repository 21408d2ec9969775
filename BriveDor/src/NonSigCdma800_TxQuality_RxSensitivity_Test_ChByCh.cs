/*
 * Runs a non-signaling CDMA Tx-quality and Rx-sensitivity test on band CELLULAR_BC0, one Tx
 * channel at a time. TestRun builds a fresh parameters object and fills it first through
 * Cdma_Set_Common_Parameters, then through the virtual Cdma_Set_Unique_Parameters, which
 * subclasses override to change the band, powers and channel lists. For each channel it writes the
 * channel number into the shared parameters, builds a QualcommCdmaNonsignaling runner with the
 * calibration table, test set, device and pESN, and executes it, with up to two attempts. A
 * channel that fails both attempts makes the whole step fail, but later channels still run.
 */
using System;
using System.Diagnostics;
using System.Web;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    public class NonSigCdma800_TxQuality_RxSensitivity_Test_ChByCh : RfTest
    {
        /// <summary>
        /// Recreated at the start of every TestRun and then changed in place: each attempt
        /// overwrites Channels[0] before the runner reads it.
        /// </summary>
        protected QualcommCdmaNonsignalingParameters parameters;

        /// <summary>
        /// Filled through the out arguments of GetDefaultTxRxTestChannel inside
        /// Cdma_Set_Unique_Parameters; TestRun iterates only txTestChannels, one run per entry.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;

        protected string TAG
        {
            get
            {
                // Uses the runtime type's full name, so a 1900 subclass logs under its own name
                // rather than this class's.
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult ret = StepResult.Passed, result = StepResult.Passed;

            // A new object on every run, so values set by an earlier run cannot carry over.
            parameters = new QualcommCdmaNonsignalingParameters();

            // Order matters: the common setup allocates the one-element Channels and
            // DownlinkPowersForMeasurements arrays that the unique setup and the loop write at
            // index 0. Reversed, those writes would hit null arrays.
            Cdma_Set_Common_Parameters(device);
            Cdma_Set_Unique_Parameters(device, true);

            // RF spectrum analyzer uses same RF path
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

            // Example: with three Tx channels where the second throws on both attempts, the first
            // and third still run and ret ends as Failed.
            for (int channel = 0; channel < txTestChannels.Length; channel++)
            {
                // Two attempts at most per channel: a success reaches the break below, and an
                // exception logs and continues to the next attempt.
                for (int retryN = 0; retryN < 2; retryN++)
                {
                    try
                    {
                        parameters.Channels[0] = Convert.ToUInt16(txTestChannels[channel]);

                        // Both pESN values are recomputed and logged on every attempt.
                        String computedPEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                        Moto.Log.Debug("ESN", "Computed pESN (from MEID): " + computedPEsn);
                        // When the cache holds no value, the default "00000000" comes back, and
                        // the check below replaces it with the pESN computed from the serial
                        // number.
                        String readpESN = cache.Read<string>("readpESN", "00000000");
                        Moto.Log.Debug("ESN", "Read pESN (from unit): " + readpESN);
                        //It means there is no read pesn from DUT, using the computed one.
                        if (readpESN.Equals("00000000"))
                            readpESN = computedPEsn;

                        // A fresh runner per attempt shares the same parameters object, so it sees
                        // the channel just written.
                        QualcommCdmaNonsignaling qcn = new QualcommCdmaNonsignaling(parameters);
                        qcn.SetCalTable(rfCalTable);
                        qcn.SetTestSet(testSet);
                        qcn.SetModel(device.Model);
                        qcn.SetESN(readpESN);
                        qcn.SetLog(Moto.Log);
                        qcn.SetDevice(device);
                        qcn.SetRfTest(this);
                        qcn.Execute();
                        result = StepResult.Passed;
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the pESN steps, runner setup or Execute counts as a
                        // failure of this attempt; the message and stack trace go to the error
                        // log.
                        Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                        result = StepResult.Failed;
                        if (retryN < 1)
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.Channels[0]},Rx Channel {parameters.Channels[0]} fail, retry************************");
                        }
                        else
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.Channels[0]},Rx Channel {parameters.Channels[0]} retry 2 times still fail.************************");
                        }
                        continue;
                    }
                    //break out the loop, if come to here.
                    break;
                }

                // Only a failing channel changes ret, so a pass on a later channel cannot clear an
                // earlier failure.
                if (result != StepResult.Passed)
                    ret = result;
            }

            return ret;
        }

        /// <summary>
        /// Set common parameters
        /// </summary>
        /// <param name="device"></param>
        protected virtual void Cdma_Set_Common_Parameters(IDevice device)
        {
            // These settings are shared by every band. Frequency error, time error, SER, splatter,
            // Tx power and waveform quality are measured, while FER, RSSI, code domain power and
            // Tx current stay off.
            parameters.AwgnState = OnOffState.Off;
            parameters.Channels = new ushort[1];
            parameters.DownlinkPowerForConnection = -70.0;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // Enum.Parse throws on a string that is not a member name. Because this setup runs
            // before TestRun's try block, such an exception leaves TestRun instead of counting as
            // a channel failure; the same holds for ReceiverPathControl below.
            parameters.DutReportLogging = (OnOffState)Enum.Parse(typeof(OnOffState), GetDefaultString(device, "DUT_Report_Log_On_Off", "Off"));
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.Fer95PctConfidenceState = OnOffState.On;
            parameters.FerFramesToMeasure = 1000;
            parameters.OcnsWalshCode = 53;
            parameters.PagingChLevel = -12.0;
            parameters.PilotChLevel = -7.0;
            parameters.SyncChLevel = -16.0;
            parameters.TrafficChLevel = -15.6;
            parameters.TrafficChWalshCode = 10;
            parameters.MeasureCodeDomainPower = YesNoParameter.No;
            parameters.MeasureFer = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSer = YesNoParameter.Yes;
            parameters.MeasureSplatter = YesNoParameter.Yes;
            parameters.MeasureTimeError = YesNoParameter.Yes;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.MeasureWaveformQuality = YesNoParameter.Yes;
            parameters.RadioConfiguration = CdmaRadioConfiguration.RC1;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.ReceiverPathControl =
                (ReceiverPathControlType)
                    Enum.Parse(typeof (ReceiverPathControlType),
                        GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parameters.Ser95PctConfidenceState = OnOffState.On;
            parameters.SerFramesToMeasure = 1000;
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.UplinkPowerControl = PowerControlBitsPattern.Off;
            parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
            parameters.ReversePowerControlState = OnOffState.On;
            parameters.EnableCalibration = YesNoParameter.No;
            // Read through GetDefault with the device and a named key; "0.2" and true are the
            // values passed as fallbacks.
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0.2");
            parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            // Each measured quantity gets its own measure-process settings: Stable criterion,
            // averaged result, three readings to meet the criterion and a 5.0 timeout. They differ
            // only in name, resolution and allowed stability delta.
            MeasureProcessing.MeasureProcessParameters txPowerParameters = new MeasureProcessing.MeasureProcessParameters();
            txPowerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParameters.ProcessName = "TX_POWER";
            txPowerParameters.ReadingsToMeetCriteria = 3;
            txPowerParameters.Resolution = 0.1;
            // Tolerances differ by quantity: 0.4 here, against 15 for frequency error, 0.5 for
            // time error, waveform quality and RSSI, and 3 for splatter.
            txPowerParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerParameters.Timeout = 5.0;
            txPowerParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
            freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorParameters.ProcessName = "FREQ_ERR";
            freqErrorParameters.ReadingsToMeetCriteria = 3;
            freqErrorParameters.Resolution = 1;
            freqErrorParameters.StabilityMaxDeltaAllowed = 15;
            freqErrorParameters.Timeout = 5.0;
            freqErrorParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            MeasureProcessing.MeasureProcessParameters timeErrorParameters = new MeasureProcessing.MeasureProcessParameters();
            timeErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            timeErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            timeErrorParameters.ProcessName = "TIME_ERR";
            timeErrorParameters.ReadingsToMeetCriteria = 3;
            timeErrorParameters.Resolution = 0.1;
            timeErrorParameters.StabilityMaxDeltaAllowed = 0.5;
            timeErrorParameters.Timeout = 5.0;
            timeErrorParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            MeasureProcessing.MeasureProcessParameters waveformQualityParameters = new MeasureProcessing.MeasureProcessParameters();
            waveformQualityParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            waveformQualityParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            waveformQualityParameters.ProcessName = "WAVEFORM_QUALITY";
            waveformQualityParameters.ReadingsToMeetCriteria = 3;
            waveformQualityParameters.Resolution = 0.1;
            waveformQualityParameters.StabilityMaxDeltaAllowed = 0.5;
            waveformQualityParameters.Timeout = 5.0;
            waveformQualityParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            MeasureProcessing.MeasureProcessParameters splatterParameters = new MeasureProcessing.MeasureProcessParameters();
            splatterParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            splatterParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            splatterParameters.ProcessName = "SPLATTER";
            splatterParameters.ReadingsToMeetCriteria = 3;
            splatterParameters.Resolution = 0.1;
            splatterParameters.StabilityMaxDeltaAllowed = 3;
            splatterParameters.Timeout = 5.0;
            splatterParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            // Splatter is the only process given a cap on readings, at 25.
            splatterParameters.MaxReadingsAllowed = 25;

            MeasureProcessing.MeasureProcessParameters rssiParameters = new MeasureProcessing.MeasureProcessParameters();
            rssiParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            rssiParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParameters.ProcessName = "RSSI";
            rssiParameters.ReadingsToMeetCriteria = 3;
            rssiParameters.Resolution = 0.1;
            rssiParameters.StabilityMaxDeltaAllowed = 0.5;
            rssiParameters.Timeout = 5.0;
            rssiParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            // Until here these are locals; these assignments hand them to the runner through
            // parameters.
            parameters.TxPowerMeasureProcess = txPowerParameters;
            parameters.FreqErrorMeasureProcess = freqErrorParameters;
            parameters.TimeErrorMeasureProcess = timeErrorParameters;
            parameters.WaveformQualityMeasureProcess = waveformQualityParameters;
            parameters.SplatterMeasureProcess = splatterParameters;
            parameters.RssiMeasureProcess = rssiParameters;

            // One SER spec with limits 10.5 and 0.0, stored in a one-element array like the other
            // per-measurement arrays.
            TestSpec serSpec = new TestSpec();
            serSpec.AddLimits(10.5, 0.0);
            parameters.SerSpec = new TestSpec[1];
            parameters.SerSpec[0] = serSpec;
        }

        /// <summary>
        /// Sets unique parameters for band
        /// </summary>
        /// <param name="device"></param>
        /// <param name="isRunningCalibration"></param>
        protected virtual void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            // The band is set first because GetDefaultTxRxTestChannel below looks up channels for
            // parameters.Band.
            parameters.Band = RfBand.CELLULAR_BC0;
            parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");
            // Only index 0 exists, as allocated by Cdma_Set_Common_Parameters. The key names the
            // band, so the 1900 variant reads its own key.
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0");

            // An override replaces this whole method, so it must also set the band, powers and
            // channels itself, as the 1900 variant does.
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
