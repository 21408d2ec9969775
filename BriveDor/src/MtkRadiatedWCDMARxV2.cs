/*
 * Sets up and runs a radiated WCDMA receive measurement on an MTK-based unit. A signal generator
 * is configured with a channel-derived downlink frequency and a calibration factor, and the unit
 * is driven through MTK META driver calls to read RSSI. InitRfGenerator converts the channel to a
 * frequency, loads a cal factor (creating a default table row when the lookup throws) and leaves
 * the generator output off. MeasureSignal checks the band, enables both receive paths, asks the
 * driver for gains, then polls RSSI into a MeasureProcess until it is done or TestTimeout expires.
 * DisableModule restores the gain table and releases the META mode; all settings come from the
 * shared parameters object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;


using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;

using testapplication;

namespace BriveDor
{
    using CSharpMtkMeta;
    using MeasureProcessing;
    using System.Reflection;
    using ZendaZa;
    using Pritatro.DraleBex.Conversions;

    public class MtkRadiatedWCDMARxV2 : RadiatedRx
    {
        #region Members

        /// <summary>
        /// Holds the same object handed to the base constructor, typed so that the MTK-specific
        /// properties can be read without casts.
        /// </summary>
        protected MtkRadiatedWCDMARxV2Parameters parameters;

        #endregion

        #region Properties

        /// <summary>
        /// Built from the runtime type, so a derived class logs under its own full name.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        #endregion Properties

        #region Constructors

        public MtkRadiatedWCDMARxV2(MtkRadiatedWCDMARxV2Parameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
        }

        #endregion

        #region Methods

        public override void InitRfGenerator()
        {
            var errorMessage = string.Empty;
            // Frequency comes from Signal, MtkSelectedBand and MtkSelectedChannel for the downlink
            // direction; the conversion's error text in errorMessage is not read later in this
            // method.
            double frequency = Conversion.ChannelToFrequency(parameters.Signal.ToString(), parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel, global::ZendaZa.RfDirection.Downlink, out errorMessage);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Initializing RF Generator", TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Signal = " + parameters.Signal.ToString(), TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Band = " + parameters.MtkSelectedBand.ToString(), TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Channel = " + parameters.MtkSelectedChannel.ToString(), TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Frequency = " + frequency.ToString(), TraceEventType.Information);
            try
            {
                RfSignalGenerator.IRfSignalGeneratorSetSignalType(SignalType.GSM.ToString());
                double loadedCalFactor = Double.MinValue;
                // The Double.MinValue start value is always overwritten through the ref argument.
                // Band and Channel are the same storage as MtkSelectedBand and MtkSelectedChannel,
                // because those parameter properties forward to them.
                LoadCalFactorForCurrentChannel(SignalType.WCDMA, parameters.Band.ToString(), parameters.Channel.ToString(), global::ZendaZa.RfDirection.Downlink, ref loadedCalFactor);
                RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(), parameters.Channel.ToString(), global::ZendaZa.RfDirection.Downlink, loadedCalFactor);
                // The applied frequency is the converted value plus DownlinkFreqOffset; for
                // example, 2140.0 with the default 0.5 offset gives 2140.5.
                RfSignalGenerator.IRfSignalGeneratorSetFrequency(frequency + parameters.DownlinkFreqOffset);
                // The generator is left fully configured but with its RF output off;
                // SetDownlinkLevel only sets the amplitude.
                RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, MethodBase.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                // The full stack trace is logged first because rethrowing with throw e restarts
                // the exception's trace at this method.
                throw e;
            }
        }

        /// <summary>
        /// Channel must parse as an Int32, or Convert throws FormatException; the RF path is passed
        /// as an empty string.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, global::ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }
        /// <summary>
        /// load the rf factor from the rf cal table.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, RfDirection rfDirection, int channel)
        {
            // Looks the channel up twice. The first lookup only probes, and its result is
            // discarded; if it throws, a default row is stored so that the second lookup can find
            // one.
            List<string> allCalFactors = new List<string>();

            double rfCorrection;
            try
            {
                // The direction is converted by name into global::ZendaZa.RfDirection, so the two
                // enums must share member names or Enum.Parse throws.
                allCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (global::ZendaZa.RfDirection)Enum.Parse(typeof(global::ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            }
            catch (Exception ex)
            {
                // Both defaults are -30.0, but only the one that matches the direction is written
                // to the table.
                double defaultTxCalFactor = -30.0;
                double defaultRxCalFactor = -30.0;
                Moto.Log.Error(TAG, ex.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }
            // The second lookup is not guarded, so a table that still has no matching row makes
            // the exception propagate to the caller.
            allCalFactors.Clear();
            allCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (global::ZendaZa.RfDirection)Enum.Parse(typeof(global::ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            foreach (var calFactor in allCalFactors)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + calFactor);
            }
            // The first entry is split on commas and field index 1 is parsed. An empty list throws
            // ArgumentOutOfRangeException, and a non-numeric field throws FormatException.
            rfCorrection = Convert.ToDouble(allCalFactors[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + rfCorrection);
            return rfCorrection;
        }
        /// <summary>
        /// Writes one row as model,band,direction,channel,value, with the value formatted to two
        /// decimals (-30 becomes "-30.00"). The row is logged under RF_CAL and then stored.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name);
            // Downlink stores the Rx default and Uplink stores the Tx default; any other direction
            // stores nothing.
            if (rfDirection == RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + "Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + "Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
        }


        public override void DisableRfGenerator()
        {
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "MTK Radiated RX", "Disabling RF Generator", TraceEventType.Information);
            // Only switches the output off; frequency, band and cal factor stay as InitRfGenerator
            // set them.
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        public override void SetDownlinkLevel()
        {
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        public override double MeasureSignal()
        {
            // The Double.MinValue start is replaced by 0 before setup begins.
            double results = Double.MinValue;
            var errorMessage = string.Empty;
            uint boardNumber = 0;
            // Accepts only the seven listed WCDMA bands, mapping each to its band-class number
            // (BC5 gives 5). Any other band leaves 0 and throws below.
            switch (parameters.MtkSelectedBand)
            {
                case RfBand.WCDMA_BC5:
                    boardNumber = 5;
                    break;
                case RfBand.WCDMA_BC8:
                    boardNumber = 8;
                    break;
                case RfBand.WCDMA_BC11:
                    boardNumber = 11;
                    break;
                case RfBand.WCDMA_BC4:
                    boardNumber = 4;
                    break;
                case RfBand.WCDMA_BC3:
                    boardNumber = 3;
                    break;
                case RfBand.WCDMA_BC2:
                    boardNumber = 2;
                    break;
                case RfBand.WCDMA_BC1:
                    boardNumber = 1;
                    break;
            }
            if (boardNumber == 0)
            {
                throw new TestApplicationException(TestAppErrorCode.Set_Mtk_Meta_Mode_Error, "Setup WCDMA Mode Error. Could not convert band number", TraceEventType.Error);
            }
            Stopwatch stepWatch = new Stopwatch();
            // MeasureProcess decides from MeasureProcessRxSignal when enough readings have been
            // taken and what the final value is.
            var measureProcess = new MeasureProcess(parameters.MeasureProcessRxSignal);
            results = 0;
            // The stopwatch starts before driver setup, so setup time counts against TestTimeout.
            stepWatch.Start();
            #region Setup to RX on Main antenna
            MtkMetaDriver.META_RESULT meta_result = default(MtkMetaDriver.META_RESULT);
            // Enables both the main and diversity paths, so the RSSI result carries both rx_rssi
            // and rxd_rssi, and MtkAntenna picks one later.
            meta_result = CSharpMtkMeta.MtkMetaDriver.META_3Grf_SetRxAntenna_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta,
                                  3000,
                                  MtkMetaDriver.RF_RX_PATH_T.RX_PATH_BOTH);
            if (meta_result != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Set WCDMA RF path Error: {0}", meta_result), TraceEventType.Error);
            }
            #endregion
            #region Ensure RX attenuator is _OFF_
            MtkMetaDriver.URfTestCmdPwrToGainV3 InPara;
            InPara = new MtkMetaDriver.URfTestCmdPwrToGainV3();
            InPara.rx_elna_bypass = 1;	// 1=disable eLNA_by_pass
            InPara.rxd_elna_bypass = 1;	// 1=disable eLNA_by_pass
            InPara.antenna_path = 3;	// automatically take care by driver
            InPara.lpm_mode = 0;		// automatically take care by driver
            InPara.rx_cal_sequency = 5; //Low lin, Low Expand, High lin, Mid lin, High Expand
            InPara.rx_elna_mode = 0;
            InPara.rxd_elna_mode = 0;
            // The requested downlink power is -96 scaled by 20, which is -1920.
            InPara.rx_dl_power = -96 * 20;
            MtkMetaDriver.URfTestResultPwrToGainV3 OutData;
            OutData = new MtkMetaDriver.URfTestResultPwrToGainV3();
            // Must run before the RSSI command is filled, because its four returned gain values
            // are copied into rssiAGCmd.
            meta_result = CSharpMtkMeta.MtkMetaDriver.META_3Grf_GainSelectFromPowerV3_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta,
                                  100000,
                                  ref InPara,
                                  ref OutData);
            if (meta_result != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Get WCDMA GAIN Error: {0}", meta_result), TraceEventType.Error);
            }
            // The channel is cast to ushort for uarfcn, so only its low 16 bits reach the driver.
            MtkMetaDriver.URfTestCmdGetRssiV3 rssiAGCmd;
            rssiAGCmd = new MtkMetaDriver.URfTestCmdGetRssiV3();
            rssiAGCmd.rx_gain = OutData.rx_rf_gain;
            rssiAGCmd.rxd_gain = OutData.rxd_rf_gain;
            rssiAGCmd.rx_digital_gain = OutData.rx_digital_gain;
            rssiAGCmd.rxd_digital_gain = OutData.rxd_digital_gain;
            rssiAGCmd.hwAGC = false;
            rssiAGCmd.conti_rssi = false;
            rssiAGCmd.rx_elna_bypass = 1;
            rssiAGCmd.rxd_elna_bypass = 1;
            rssiAGCmd.rx_elna_mode = 0;
            rssiAGCmd.rxd_elna_mode = 0;
            rssiAGCmd.temperature = 255; //No compensation, use the same as AUTO meta mode.
            rssiAGCmd.antenna_path = 3; // Automatic selection
            rssiAGCmd.lpm_mode = 0; //Set to 0 for normal LNA settings... only used for testing LPM; otherwise automatically controlled by Meta driver
            //Setup the channel
            rssiAGCmd.uarfcn = (ushort)parameters.MtkSelectedChannel;
            MtkMetaDriver.URfTestResultGetRssiV3 Rssi_Result;
            Rssi_Result = new MtkMetaDriver.URfTestResultGetRssiV3();
            #endregion
            try
            {
                // A do-while, so at least one reading is always taken even if TestTimeout has
                // already passed. The loop ends when MeasureProcess reports done or the elapsed
                // time reaches TestTimeout.
                do
                {
                    //Issue the command to actually take the Rx readings

                    meta_result = CSharpMtkMeta.MtkMetaDriver.META_3Grf_GetRssiV3_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta,
                              20000,
                              ref rssiAGCmd,
                              ref Rssi_Result);
                    // Either a failed driver result or ok set to false aborts the whole
                    // measurement; no retry is made inside the loop.
                    if (meta_result != MtkMetaDriver.META_RESULT.META_SUCCESS || Rssi_Result.ok == false)
                    {
                        throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error setting GPS: {0}", meta_result), TraceEventType.Error);
                    }
                    // The "expected" return should be in units of 1/32 dB... need to convert to a dB reading       
                    if (parameters.MtkAntenna > 0)
                    {
                        // Any positive MtkAntenna selects the diversity reading. Multiplying by
                        // 1.0 forces floating division, so a raw -2881 gives -90.03125 instead of
                        // -90.
                        results = 1.0 * Rssi_Result.rxd_rssi / 32;
                    }
                    else
                    {
                        results = 1.0 * Rssi_Result.rx_rssi / 32;
                    }
                    measureProcess.ProcessNextReading(results);

                } while (!measureProcess.MeasurementDone && stepWatch.ElapsedMilliseconds < parameters.TestTimeout);
                // On timeout the result is 0, not the last partial reading.
                if (measureProcess.MeasurementDone)
                {
                    results = measureProcess.FinalMeasurement;
                }
                else
                {
                    results = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
                return results;
        }

        public override void EnableModule()
        {
            CSharpMtkMeta.MtkMetaDriver.META_RESULT meta_result = default(CSharpMtkMeta.MtkMetaDriver.META_RESULT);

            // Stops any running 3G RF test with TestTimeout as the driver timeout; a non-success
            // result is thrown as a setup error.
            meta_result = CSharpMtkMeta.MtkMetaDriver.METAAPP_3Grf_StopTest(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, parameters.TestTimeout);
            if (meta_result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Stop WCDMA RF Error: {0}", meta_result), TraceEventType.Error);
            }
        }
        public override void DisableModule()
        {
            CSharpMtkMeta.MtkMetaDriver.META_RESULT meta_result = default(CSharpMtkMeta.MtkMetaDriver.META_RESULT);

            // Both values are passed by reference with a fixed 3000 timeout, which is 0x0BB8.
            byte fixed_selection = 2;
            byte replace_onoff = (byte)0;
            meta_result = CSharpMtkMeta.MtkMetaDriver.META_3Grf_ReplaceGainTableforCal_r(
              Testapplication_NSFT.MtkMetaDrivers.m_hMeta,
              0x00000BB8, //3 second timeout
              ref fixed_selection,
              ref replace_onoff
              );

            if (meta_result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Set WCDMA RF path Error: {0}", meta_result), TraceEventType.Error);
            }

            #region Now kill the Meta session so that the unit can move on... and without this, we will remain in a state
            //   where calls do not come up..."VOICE CALL UNAVAILABLE" message shows up on the unit.
            meta_result = CSharpMtkMeta.MtkMetaDriver.META_3Grf_UbinModeSetup_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, parameters.TestTimeout, 0); // Setting to mode 0 effectively releases the port
            if (meta_result != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("WCDMA Ubin de-init Error: {0}", meta_result), TraceEventType.Error);
            }
            #endregion
        }
        /// <summary>
        /// Maps RfPath values 0 to 3 to "C0" to "C3". SimultaneousVoiceForCall and any unlisted
        /// value give "NOT_DEFINED".
        /// </summary>
        public override string RxPathUutString()
        {
            string rxPathString;
            if (parameters.RfPath == MtkRadiatedWCDMARxV2Parameters.RxPath.Main)
                rxPathString = "C0";
            else if (parameters.RfPath == MtkRadiatedWCDMARxV2Parameters.RxPath.Diversity)
                rxPathString = "C1";
            else if (parameters.RfPath == MtkRadiatedWCDMARxV2Parameters.RxPath.SimultaneousVoice)
                rxPathString = "C2";
            else if (parameters.RfPath == MtkRadiatedWCDMARxV2Parameters.RxPath.SimultaneousVoiceDiversity)
                rxPathString = "C3";
            else
                rxPathString = "NOT_DEFINED";

            return rxPathString;
        }

        #endregion
    }
}
