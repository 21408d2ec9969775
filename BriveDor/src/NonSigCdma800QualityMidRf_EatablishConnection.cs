/*
 * Sets up and launches a non-signaling CDMA transmit-quality test on one mid channel of the 800
 * band, following the same sequence as the 1900 test. TestRun fills the connection and measurement
 * parameters, builds and attaches six measurement processes and a SER spec, works out which pESN
 * to send, then configures a QualcommCdmaNonsignaling runner and calls Execute. Its settings match
 * the 1900 test except for the band, channel key and default, TX power and waveform-quality
 * tolerances, a splatter reading cap, and how the event-detection flag is read.
 */
namespace BriveDor
{
    using System;
    using System.Diagnostics;
    using Pritatro.NexTestEquipment.TestSet;
    using ZendaZa;
    using testapplication;

    using MotoCfc;

    /// <summary>
    /// Class to measure transmit quality at the mid channel in CDMA 800 non-signaling mode
    /// </summary>
    public class NonSigCdma800QualityMidRf_EatablishConnection : RfTest
    {
        #region Private Properties

        /// <summary>
        ///  TAG
        /// </summary>
        private string TAG
        {
            get
            {
                // Returns the full name of the runtime type, e.g.
                // "BriveDor.NonSigCdma800QualityMidRf_EatablishConnection" for this class.
                return GetType().FullName;
            }
        }
        #endregion Private Properties

        #region Protected Methods

        /// <summary>
        /// Execute the test.
        /// </summary>
        /// <param name="device">Currently connected device</param>
        /// <param name="cache">Cache</param>
        /// <returns>Passed on success; failures are thrown as exceptions.</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Declares and initializes test Mid channel 358 (Current Cal Mid Ch) //
            int targetChannel = GetDefault(device, "Cdma800_Mid_Channel", 358);

            // Sets the parameters for the test //
            QualcommCdmaNonsignalingParameters calParams = new QualcommCdmaNonsignalingParameters();

            calParams.AwgnState = OnOffState.Off;
            calParams.Band = RfBand.CELLULAR_BC0;
            // With the default 358 this becomes a one-element array { 358 }; a configured value
            // outside 0..65535 makes Convert.ToUInt16 throw OverflowException.
            calParams.Channels = new ushort[] { Convert.ToUInt16(targetChannel) };
            calParams.DownlinkPowerForConnection = -70.0;
            // Reads its own key, "CDMA_800_DownlinkPowerForBerMeasurements", with a "-100.0"
            // fallback, separate from the 1900 key.
            calParams.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0") };
            calParams.EnableVfs = YesNoParameter.No;
            calParams.EstablishConnection = YesNoParameter.Yes;
            calParams.EvaluateAndLogResults = YesNoParameter.Yes;
            // The Cal_V2 runner shown in this document would adjust the uplink factor by measured
            // power minus this 26.5; this step constructs the base runner.
            calParams.ExpectedUplinkPower = 26.5;
            calParams.Fer95PctConfidenceState = OnOffState.On;
            calParams.FerFramesToMeasure = 1000;
            calParams.OcnsWalshCode = 53;
            calParams.PagingChLevel = -12.0;
            calParams.PilotChLevel = -7.0;
            calParams.SyncChLevel = -16.0;
            calParams.TrafficChLevel = -15.6;
            calParams.TrafficChWalshCode = 10;
            calParams.MeasureCodeDomainPower = YesNoParameter.No;
            calParams.MeasureFer = YesNoParameter.No;
            calParams.MeasureFreqError = YesNoParameter.Yes;
            calParams.MeasureRssi = YesNoParameter.No;
            calParams.MeasureSer = YesNoParameter.Yes;
            calParams.MeasureSplatter = YesNoParameter.Yes;
            calParams.MeasureTimeError = YesNoParameter.Yes;
            calParams.MeasureTxCurrent = YesNoParameter.No;
            calParams.MeasureTxPower = YesNoParameter.Yes;
            calParams.MeasureWaveformQuality = YesNoParameter.Yes;
            calParams.RadioConfiguration = CdmaRadioConfiguration.RC3;
            //If TxDiversity Cal needed on this platform, set ReceiverPath to Diversity.
            calParams.ReceiverPath = ReceiverPath.Main;
            // Shares the "CDMA_ReceiverPathControl" key with the 1900 test; an unrecognized name
            // makes Enum.Parse throw ArgumentException outside the try block.
            calParams.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                                            GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            calParams.Ser95PctConfidenceState = OnOffState.On;
            calParams.SerFramesToMeasure = 1000;
            calParams.TerminateConnection = YesNoParameter.No;
            calParams.UplinkPowerControl = PowerControlBitsPattern.AllUp;
            calParams.UplinkPowerControlOverride = YesNoParameter.Yes;
            calParams.ReversePowerControlState = OnOffState.On;
            calParams.EnableCalibration = YesNoParameter.No;
            // Convert.ToBoolean accepts "true" or "false" in any letter case, surrounding
            // whitespace allowed, and throws FormatException for other text such as "yes" or "1".
            calParams.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));

            // Initializes all the measurement parameters //
            MeasureProcessing.MeasureProcessParameters paramTxPower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramFreqError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramTimeError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramWaveformQuality = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramSplatter = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramRssi = new MeasureProcessing.MeasureProcessParameters();

            // Sets TX Power Parameters //
            paramTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            // Same Stable, three-reading, averaged setup as the other five processes; only
            // ProcessName, Resolution, StabilityMaxDeltaAllowed and, for splatter, the reading cap
            // differ.
            paramTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramTxPower.ProcessName = "TX_POWER"; // exp meas=(1.1+Tbd) //
            paramTxPower.ReadingsToMeetCriteria = 3;
            paramTxPower.Resolution = 0.1;
            // Qcom spec for Tx power stability is 1.0 dB. Keeping it 0.4 for QCat overhead.
            paramTxPower.StabilityMaxDeltaAllowed = 0.4;
            // Five seconds for every process, as in the 1900 test.
            paramTxPower.Timeout = 5;
            paramTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Sets Freqerror Measure parameter //
            paramFreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramFreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramFreqError.ProcessName = "FREQ_ERR"; // exp meas=(<60Hz - 0.72, >60Hz-1.1) //
            paramFreqError.ReadingsToMeetCriteria = 3;
            paramFreqError.Resolution = 1.0;
            paramFreqError.StabilityMaxDeltaAllowed = 15.0;
            paramFreqError.Timeout = 5;
            paramFreqError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            //Sets Time Error Parameters//
            paramTimeError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramTimeError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramTimeError.ProcessName = "TIME_ERR"; // exp meas = 1.75 //
            paramTimeError.ReadingsToMeetCriteria = 3;
            paramTimeError.Resolution = 0.1;
            paramTimeError.StabilityMaxDeltaAllowed = 0.5;
            paramTimeError.Timeout = 5;
            paramTimeError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            // Sets parameters to process Waveform quality parameters //
            paramWaveformQuality.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramWaveformQuality.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramWaveformQuality.ProcessName = "WAVEFORM_QUALITY";
            paramWaveformQuality.ReadingsToMeetCriteria = 3;
            paramWaveformQuality.Resolution = 0.1;
            // Half the 1.0 allowed in the 1900 test, so waveform-quality readings must agree more
            // closely here before they count as stable.
            paramWaveformQuality.StabilityMaxDeltaAllowed = 0.5;
            paramWaveformQuality.Timeout = 5;
            paramWaveformQuality.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Sets Splatter Processing Measure parameters //
            paramSplatter.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramSplatter.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramSplatter.ProcessName = "SPLATTER"; // exp meas 1.31 // or 2.4 for Half band edge  //
            paramSplatter.ReadingsToMeetCriteria = 3;
            paramSplatter.Resolution = 0.1;
            paramSplatter.StabilityMaxDeltaAllowed = 3.0;
            paramSplatter.Timeout = 5;
            paramSplatter.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // Set only for splatter, and only in this file; every other process keeps the
            // MeasureProcessParameters default.
            paramSplatter.MaxReadingsAllowed = 25;

            // Sets Rssi Processing Measure parameters//
            paramRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramRssi.ProcessName = "RSSI";  // exp meas (0.05sec for IBLAST Only, <60sec existng Mdms //
            paramRssi.ReadingsToMeetCriteria = 3;
            paramRssi.Resolution = 0.1;
            paramRssi.StabilityMaxDeltaAllowed = 0.5;
            paramRssi.Timeout = 5;
            paramRssi.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            //Initializing the Parameters for Measurements //  
            calParams.TxPowerMeasureProcess = paramTxPower;
            calParams.FreqErrorMeasureProcess = paramFreqError;
            calParams.TimeErrorMeasureProcess = paramTimeError;
            calParams.WaveformQualityMeasureProcess = paramWaveformQuality;
            calParams.SplatterMeasureProcess = paramSplatter;
            calParams.RssiMeasureProcess = paramRssi;


            // Initializes Spec for Ser Measurement //
            TestSpec serTestSpec = new TestSpec();
            // Same single SER spec, limits 10.5 and 0.0, as the 1900 test.
            serTestSpec.AddLimits(10.5, 0.0);

            //  Sets  Ser Spec units  //
            calParams.SerSpec = new TestSpec[] { serTestSpec };


            // Launch the test (Qcat) //
            try
            {
               
                    // Computed from device.SerialNumber every time, even when the unit's own pESN
                    // is later kept.
                    string computedpEsn = Moto.Convert.ToPEsn(device.SerialNumber);

                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpEsn));

                    // "00000000" is both the fallback and the value that triggers substitution
                    // below, so a stored value of "00000000" is also replaced by the computed
                    // pESN.
                    string retrievedpESNFromUnit = cache.Read<string>("readpESN", "00000000");

                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", retrievedpESNFromUnit));

                    if (retrievedpESNFromUnit.Equals("00000000"))
                    {
                        retrievedpESNFromUnit = computedpEsn;

                    }
                
                // Constructed with the fully filled calParams; the seven setters below follow, and
                // Execute is called after all of them.
                QualcommCdmaNonsignaling qnonsig = new QualcommCdmaNonsignaling(calParams);
                qnonsig.SetCalTable(rfCalTable);
                qnonsig.SetTestSet(testSet);
                qnonsig.SetModel(device.Model);
                qnonsig.SetESN(retrievedpESNFromUnit);

                qnonsig.SetLog(Moto.Log);
                qnonsig.SetDevice(device);
                qnonsig.SetRfTest(this);

                qnonsig.Execute();


            }
            catch (Exception e)
            {
                // The rethrown Exception carries only the original message, whatever its source
                // inside the try.
                throw new Exception(e.Message);
            }
            // Returned only when no exception escaped; no measured result is inspected in this
            // method.
            return StepResult.Passed;
        }

        #endregion Protected Methods
    }
}
