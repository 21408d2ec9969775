/*
 * Calibrates a CDMA device in non-signaling mode one Tx channel at a time, giving each channel up
 * to two attempts. TestRun fills the shared parameters field first with common settings, then with
 * band-specific ones from Cdma_Set_Unique_Parameters, which also fills the channel arrays.
 * Subclasses override only that hook to change band. For each channel, TestRun writes the channel
 * into the parameters, picks a pESN and runs a fresh calibration object. The step fails if any
 * channel fails both attempts, but the loop still goes on to the remaining channels.
 */
using System;
using System.Linq;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using Calc;

namespace BriveDor
{
    public class NonSigCdma800_TxRx_Cal_ChByCh : RfTest
    {
        /// <summary>
        /// Shared by TestRun and both setup hooks, and reused for every channel with only
        /// Channels[0] rewritten per pass.
        /// </summary>
        protected QualcommCdmaNonsignalingParameters parameters;
        /// <summary>
        /// Filled by GetDefaultTxRxTestChannel in Cdma_Set_Unique_Parameters; TestRun runs one
        /// calibration per entry, so the hook must set it before the loop.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;

        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // stepResult only ever moves from Passed to Failed, while stepResultTmp holds the
            // outcome of the latest attempt.
            StepResult stepResult = StepResult.Passed;
            StepResult stepResultTmp = StepResult.Passed;
            parameters = new QualcommCdmaNonsignalingParameters();

            // Order matters: the common setup allocates Channels and DownlinkPowersForMeasurements
            // as one-element arrays, which the unique hook then writes at index 0, and the hook
            // fills the txTestChannels array the loop below needs.
            Cdma_Set_Common_Parameters(device);
            Cdma_Set_Unique_Parameters(device, true);
            ((IRfSignalGenerator)this.testSet).IRfSignalGeneratorSetPrimaryRfPath("");

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                int j = 0;
                // 1+1 gives two attempts, and break leaves on the first pass, so a channel that
                // passes the first time runs once.
                for (j = 0; j < 1+1; j++)
                {
                    try
                    {
                        // Convert.ToUInt16 throws OverflowException for a channel outside 0 to
                        // 65535; since it is inside the try, that counts as a failed attempt.
                        parameters.Channels[0] = Convert.ToUInt16(txTestChannels[i]);

                        #region READ PESN VALUE

                        string computedpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                        Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpESN));

                        // read the pESN from the unit.  This allows us to test the Expected and the Actual peSN.
                        string pESN = cache.Read<string>("readpESN", "00000000");
                        Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", pESN));

                        // default back to the calculated pESN if the read one fails.
                        if (pESN.Equals("00000000"))
                        {
                            // Reached both when the cache has no readpESN entry, since the
                            // sentinel is also the read default, and when the unit reports that
                            // value.
                            pESN = computedpESN;
                        }

                        #endregion //READ PESN VALUE

                        // A new calibration object per attempt; the code treats a normal return
                        // from Execute as a pass and any exception as a failure.
                        QualcommCdmaNonsignalingCal_V2 cal = new QualcommCdmaNonsignalingCal_V2(parameters);
                        cal.SetCalTable(this.rfCalTable);
                        cal.SetTestSet(this.testSet);
                        cal.SetModel(device.Model);
                        cal.SetESN(pESN);
                        cal.SetLog(Moto.Log);
                        cal.SetDevice(device);
                        cal.SetRfTest(this);
                        cal.Execute();

                        stepResultTmp = StepResult.Passed;
                    }
                    catch (Exception e)
                    {
                        Moto.Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                        stepResultTmp = StepResult.Failed;
                        // j < 1 means the first attempt failed and another follows; otherwise both
                        // attempts are used up.
                        if (j < 1) { Moto.Log.Debug(TAG, String.Format("************************Test For Tx Channel {0},Rx Channel {1} fail, retry************************", parameters.Channels[0], parameters.Channels[0])); } else { Moto.Log.Debug(TAG, String.Format("************************Test For Tx Channel {0},Rx Channel {1} retry 2 times still fail.************************", parameters.Channels[0], parameters.Channels[0])); }
                    
                    }
                    if (stepResultTmp == StepResult.Passed) { break; }
                    
                }

                // Example: with channels A and B, A passes and B fails twice, so stepResult
                // becomes Failed and stays so even if later channels pass.
                if (stepResultTmp != StepResult.Passed) { stepResult = stepResultTmp; }
            }
            return stepResult;
        }
        
        protected virtual void Cdma_Set_Common_Parameters(IDevice device)
        {
            parameters.AwgnState = OnOffState.Off;
            parameters.Channels = new ushort[1];
            parameters.DownlinkPowerForConnection = -70;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // Parsed case-insensitively from the device default; a string that names no OnOffState
            // value makes Enum.Parse throw before any channel runs.
            parameters.DutReportLogging = (OnOffState)Enum.Parse(typeof(OnOffState),
                this.GetDefaultString(device, "DUT_Report_Log_On_Off", "Off"), true);
            parameters.EnableVfs = YesNoParameter.No;
            // Unlike NonSigCdma1900CalRf_V3, this flow sets up and tears down a connection and
            // enables calibration, measuring only Tx power and RSSI.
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
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSer = YesNoParameter.No;
            parameters.MeasureSplatter = YesNoParameter.No;
            parameters.MeasureTimeError = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.MeasureWaveformQuality = YesNoParameter.No;
            parameters.RadioConfiguration = CdmaRadioConfiguration.RC1;
            parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
            parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"), true);
            parameters.Ser95PctConfidenceState = OnOffState.On;
            parameters.SerFramesToMeasure = 1000;
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.UplinkPowerControl = PowerControlBitsPattern.PulseAndSteps;
            parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
            parameters.ReversePowerControlState = OnOffState.On;
            parameters.EnableCalibration = YesNoParameter.Yes;
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Cal_Test_Additional_Wait_Time_Sec", "0.2");
            parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            //
            // Measurement Process Parameters
            //                              
            MeasureProcessing.MeasureProcessParameters mpPwr = new MeasureProcessing.MeasureProcessParameters();
            // Both processes need three stable readings and return their average; Tx power here
            // allows a 0.4 delta, tighter than the 0.75 used in NonSigCdma1900CalRf_V3.
            mpPwr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            mpPwr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            mpPwr.ProcessName = "TX_POWER";
            mpPwr.ReadingsToMeetCriteria = 3;
            mpPwr.Resolution = 0.1;            
            mpPwr.StabilityMaxDeltaAllowed = 0.4;
            mpPwr.Timeout = 5;
            mpPwr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            MeasureProcessing.MeasureProcessParameters mpRssi = new MeasureProcessing.MeasureProcessParameters();
            mpRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            mpRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            mpRssi.ProcessName = "RSSI";
            mpRssi.ReadingsToMeetCriteria = 3;
            mpRssi.Resolution = 0.1;
            mpRssi.StabilityMaxDeltaAllowed = 0.5;
            mpRssi.Timeout = 5;
            mpRssi.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            
            parameters.TxPowerMeasureProcess = mpPwr;
            parameters.RssiMeasureProcess = mpRssi;
        }

        /// <summary>
        /// Virtual hook for band-specific values; an override must set Band before calling
        /// GetDefaultTxRxTestChannel and must fill txTestChannels, as the 1900 subclass does.
        /// </summary>
        protected virtual void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = RfBand.CELLULAR_BC0;
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_800_DownlinkPowerForPathlossCalibration", "-85.0");
            parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");

            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);

        }

    }
}
