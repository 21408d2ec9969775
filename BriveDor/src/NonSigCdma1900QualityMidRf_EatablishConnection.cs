/*
 * Configures and runs a non-signaling CDMA transmit-quality test on one mid channel of the 1900
 * band. TestRun fills a QualcommCdmaNonsignalingParameters object with fixed downlink levels,
 * per-device defaults and flags that select TX power, frequency error, time error, waveform
 * quality, splatter and SER. It then builds one MeasureProcessParameters per reading and attaches
 * each to that object. Finally it resolves the pESN, gives everything to a
 * QualcommCdmaNonsignaling runner and calls Execute last, so the step returns Passed only when
 * nothing throws.
 */
namespace BriveDor
{
    using System;
    using System.Diagnostics;
    using Pritatro.NexTestEquipment.TestSet;
    using ZendaZa;
    using MotoCfc;
    using testapplication;

    /// <summary>
    /// Class to measure transmit quality at the mid channel in CDMA 1900 non-signaling mode
    /// </summary>
    public class NonSigCdma1900QualityMidRf_EatablishConnection : RfTest
    {
        #region Private Properties

        /// <summary>
        ///  TAG
        /// </summary>
        private string TAG
        {
            get
            {
                // GetType returns the runtime type, so a subclass would report its own full name;
                // here it yields "BriveDor.NonSigCdma1900QualityMidRf_EatablishConnection".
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
            // Declares and initializes test Mid channel 650 (Cal Mid ch) //
            int targetChannel = GetDefault(device, "Cdma1900_Mid_Channel", 650);

            // Sets the parameters for the test //
            QualcommCdmaNonsignalingParameters calParams = new QualcommCdmaNonsignalingParameters();

            calParams.AwgnState = OnOffState.Off;
            calParams.Band = RfBand.CELLULAR_BC2;
            // Convert.ToUInt16 throws OverflowException for a configured channel below 0 or above
            // 65535, so a bad "Cdma1900_Mid_Channel" setting fails the step before the runner is
            // built.
            calParams.Channels = new ushort[] { Convert.ToUInt16(targetChannel) };
            calParams.DownlinkPowerForConnection = -70.0;
            // A one-element array, so exactly one downlink level is passed for measurements; its
            // fallback is given as the string "-100.0", while the connection level above is a
            // fixed -70.0.
            calParams.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_1900_DownlinkPowerForBerMeasurements", "-100.0") };
            calParams.EnableVfs = YesNoParameter.No;
            calParams.EstablishConnection = YesNoParameter.Yes;
            calParams.EvaluateAndLogResults = YesNoParameter.Yes;
            // The Cal_V2 runner in this document treats this as a target: it adds measured TX
            // power minus ExpectedUplinkPower to the uplink factor, e.g. 27.1 measured gives +0.6.
            // This step builds the base runner, not Cal_V2.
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
            // Enum.Parse is case-sensitive and throws ArgumentException when the configured text
            // names no ReceiverPathControlType member; this line runs before the try block, so
            // that exception escapes with its own type.
            calParams.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                                            GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            calParams.Ser95PctConfidenceState = OnOffState.On; 
            calParams.SerFramesToMeasure = 1000;
            calParams.TerminateConnection = YesNoParameter.No;
            calParams.UplinkPowerControl = PowerControlBitsPattern.AllUp;
            calParams.UplinkPowerControlOverride = YesNoParameter.Yes;
            calParams.ReversePowerControlState = OnOffState.On;
            calParams.EnableCalibration = YesNoParameter.No;
            // The fallback here is the bool true, while the 800 MHz test reads the same key as a
            // string and converts it.
            calParams.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);


            // Initializes all the measurement parameters //
            MeasureProcessing.MeasureProcessParameters paramTxPower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramFreqError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramTimeError = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramWaveformQuality = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramSplatter = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters paramRssi = new MeasureProcessing.MeasureProcessParameters();


            // Sets TX Power Parameters // 

            paramTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramTxPower.ProcessName = "TX_POWER"; 
            paramTxPower.ReadingsToMeetCriteria = 3;
            paramTxPower.Resolution = 0.1;
            // Qcom spec for Tx power stability is 1.0 dB. Keeping it 0.75 for QCat overhead.
            paramTxPower.StabilityMaxDeltaAllowed = 0.75;
            paramTxPower.Timeout = 5; //exp meas completes in 1.1+0.TBD (Tx power+Host power compute) //
            paramTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Sets Freqerror Measure parameter //
            paramFreqError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramFreqError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramFreqError.ProcessName = "FREQ_ERR";
            paramFreqError.ReadingsToMeetCriteria = 3;
            // Frequency error uses a whole-unit resolution and a 15.0 allowed delta, far coarser
            // than the 0.1 resolution of the other five processes.
            paramFreqError.Resolution = 1.0;
            paramFreqError.StabilityMaxDeltaAllowed = 15.0;
            paramFreqError.Timeout = 5;  // exp meas=(<60Hz - 0.72, >60Hz-1.1) //
            paramFreqError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            // Sets Time Error Parameters // 
            paramTimeError.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramTimeError.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramTimeError.ProcessName = "TIME_ERR"; 
            paramTimeError.ReadingsToMeetCriteria = 3;
            paramTimeError.Resolution = 0.1;
            paramTimeError.StabilityMaxDeltaAllowed = 0.5;
            paramTimeError.Timeout = 5; //exp meas = 1.75 //
            paramTimeError.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            // Sets parameters to process Waveform quality parameters //
            paramWaveformQuality.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramWaveformQuality.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramWaveformQuality.ProcessName = "WAVEFORM_QUALITY";
            paramWaveformQuality.ReadingsToMeetCriteria = 3;
            paramWaveformQuality.Resolution = 0.1;
            paramWaveformQuality.StabilityMaxDeltaAllowed = 1.0;
            paramWaveformQuality.Timeout = 5;
            paramWaveformQuality.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            // Sets Splatter Processing Measure parameters //
            paramSplatter.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramSplatter.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramSplatter.ProcessName = "SPLATTER";
            paramSplatter.ReadingsToMeetCriteria = 3;
            paramSplatter.Resolution = 0.1;
            // No MaxReadingsAllowed is set here, unlike the 800 MHz splatter process, so it keeps
            // whatever MeasureProcessParameters initializes it to.
            paramSplatter.StabilityMaxDeltaAllowed = 3.0;
            paramSplatter.Timeout = 5;  // exp meas 1.31 // or 2.4 for Half band edge //
            paramSplatter.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            // Sets Rssi Processing Measure parameters //
            paramRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            paramRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            paramRssi.ProcessName = "RSSI";
            paramRssi.ReadingsToMeetCriteria = 3;
            paramRssi.Resolution = 0.1;
            paramRssi.StabilityMaxDeltaAllowed = 0.5;
            paramRssi.Timeout = 5;   // exp meas (0.05sec for IBLAST Only, <60sec existng Mdms //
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
            // SER gets a single spec holding the two limits 10.5 and 0.0; the frame count and 95%
            // confidence state it works with were set earlier in calParams.
            serTestSpec.AddLimits(10.5, 0.0);
            // Sets  Ser Spec units  //
            calParams.SerSpec = new TestSpec[] { serTestSpec };


            // Launch the test (Qcat) //
            try
            {
               
                    // The pESN work sits inside the try, so a failing conversion or cache read is
                    // rethrown below as a plain Exception carrying its message.
                    string computedpEsn = Moto.Convert.ToPEsn(device.SerialNumber);

                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpEsn));

                    // When Read yields "00000000", whether as its default or as a stored value,
                    // the check below replaces it with the pESN computed from device.SerialNumber;
                    // any other value read from the unit is kept.
                    string retrievedpESNFromUnit = cache.Read<string>("readpESN", "00000000");

                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", retrievedpESNFromUnit));

                    if (retrievedpESNFromUnit.Equals("00000000"))
                    {
                        retrievedpESNFromUnit = computedpEsn;

                    }
                 
                
                // The runner takes calParams at construction and its other inputs through seven
                // setters; Execute is called only after all of them.
                QualcommCdmaNonsignaling qnonsig = new QualcommCdmaNonsignaling(calParams);
                // rfCalTable and testSet are not declared in this class; they are inherited from
                // RfTest.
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
                // Only the message is carried into the new Exception, so callers see the generic
                // Exception type whatever Execute or the pESN code threw.
                throw new Exception(e.Message);
            }
            // Reached only when Execute returns normally; this method itself checks no measured
            // value.
            return StepResult.Passed;
        }
        #endregion Protected Methods
    }
}
