/*
 * Runs a radiated LTE receive test through the MTK META driver. A signal generator is tuned to the
 * downlink frequency of the selected band and channel, with a calibration factor read from the cal
 * table. The phone is then asked repeatedly for RSSI readings, and a MeasureProcess reduces them
 * to one result. A cal entry whose lookup throws is first stored with a default value and then
 * read back. Each MeasureSignal call queries the phone's CA config table for the receive route
 * before polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CSharpMtkMeta;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using MeasureProcessing;
using testapplication;


namespace BriveDor
{
    /// <summary>
    /// Overrides the RadiatedRx steps with generator setup on the bench side and RSSI reads on the
    /// phone side.
    /// </summary>
    public class MtkRadiatedLteRxV2 : RadiatedRx
    {
        #region Private parameters
        /// <summary>
        /// The same object is passed to the base constructor; it is kept here with its derived type
        /// so the MTK-specific settings can be read.
        /// </summary>
        protected MtkRadiatedLteRxV2Parameters parameters;
        #endregion

        #region Public Methods

        /// <summary>
        /// The logger tag comes from the runtime type, so a subclass logs under its own full name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        public MtkRadiatedLteRxV2(MtkRadiatedLteRxV2Parameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
        }

        /// <summary>
        /// To initialize RF generator.
        /// </summary>
        public override void InitRfGenerator()
        {
            string errorStr = String.Empty;
            // This is the downlink frequency for the MTK band and channel; it is logged below and,
            // plus DownlinkFreqOffset, becomes the generator frequency.
            double calculatedFrequency = Conversion.ChannelToFrequency(
                parameters.Signal.ToString(), 
                parameters.MtkSelectedBand.ToString(), 
                parameters.MtkSelectedChannel, 
                ZendaZa.RfDirection.Downlink, 
                out errorStr);

            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Initializing RF Generator", TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Signal = " + parameters.Signal.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Band = " + parameters.MtkSelectedBand.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Channel = " + parameters.MtkSelectedChannel.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Frequency = " + calculatedFrequency.ToString(), TraceEventType.Information);

            // The signal type is fixed to LTE FDD here, whatever parameters.Signal holds.
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(SignalType.LTE_FDD.ToString());

            // This is only a placeholder: LoadCalFactorForCurrentChannel assigns it through ref or
            // throws.
            double factor = double.MinValue;

            // Reads, or first creates, the downlink cal entry for this band and channel; the next
            // line applies it to the generator.
            LoadCalFactorForCurrentChannel(SignalType.LTE_FDD, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, ref factor);
    
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, factor);
    
            // Example: a computed 2655.0 plus an offset of 0.09 sets 2655.09.
            RfSignalGenerator.IRfSignalGeneratorSetFrequency(calculatedFrequency + parameters.DownlinkFreqOffset);

            // The method ends with RF output off, so initialization tunes the generator without
            // radiating.
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        /// <summary>
        /// Converts the channel text to int and delegates the lookup. A non-numeric channel makes
        /// Convert.ToInt32 throw FormatException. The rfPath argument is passed as an empty string.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));

            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Returns the second comma-separated field of the first cal entry for model, technology,
        /// band, direction and channel. If the first lookup throws, a default entry is stored and
        /// the lookup repeats outside the try, so a second failure reaches the caller. An empty
        /// list from a lookup that does not throw skips the default path, and availableBands[0]
        /// then throws ArgumentOutOfRangeException.
        /// </summary>
        private double loadRfCorrections(String technology, String band, String rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> availableBands = new List<string>();
            double factor;

            try
            {
                availableBands = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    strModel, 
                    technology.ToString(),
                    band, 
                    (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), 
                    rfDirection.ToString()), channel.ToString(), null);
            }
            catch (Exception ex)
            {
                //if no cal element available in cal file, build it temporary for init cal purpose
                double defaultTxCalFactor = -30; //default Tx Cal factor
                double defaultRxCalFactor = -30; //default Rx Cal factor

                Torlalio.Log.Error(TAG, ex.Message);
                Torlalio.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                // Writes a -30 entry for the requested direction so the repeated lookup can find
                // one; a direction other than Downlink or Uplink writes nothing.
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            availableBands.Clear();

            availableBands = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    strModel,
                    technology.ToString(),
                    band,
                    (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection),
                    rfDirection.ToString()), channel.ToString(), null);

            foreach (string item in availableBands)
            {
                Torlalio.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + item);
            }

            factor = Convert.ToDouble(availableBands[0].Split(',')[1]);

            Torlalio.Log.Info(TAG, "First loaded cal factor is " + factor);

            return factor;
        }

        /// <summary>
        /// Appends one cal line of the form model,band,direction,channel,value, with the value to
        /// two decimals; for example, -30 becomes -30.00. Downlink takes the Rx default and Uplink
        /// the Tx default. The same text is logged under RF_CAL before it is stored, and the
        /// technology argument is not part of it.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Torlalio.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            }   
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + "Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + "Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            }

            Torlalio.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }


        /// <summary>
        /// Only switches the generator output off; the frequency and cal factor set in
        /// InitRfGenerator are not touched here.
        /// </summary>
        public override void DisableRfGenerator()
        {
            Testapplication.Logger.LogMessage(logEquipName, "MTK Radiated RX", "Disabling RF Generator", System.Diagnostics.TraceEventType.Information);
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        /// <summary>
        /// To initialize downlink level to RF generator.
        /// </summary>
        public override void SetDownlinkLevel()
        {
            // DownlinkLevel goes straight to the generator amplitude; the cal factor was set on
            // the generator by InitRfGenerator, not here.
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }


        /// <summary>
        /// Polls the phone for RSSI until MeasureProcess reports a finished measurement or
        /// TestTimeout milliseconds pass. It returns the processed result, or 0 when time ran out
        /// first. Band and downlink frequency are encoded for the driver before the loop, and the
        /// receive route comes from the phone's CA config table.
        /// </summary>
        public override double MeasureSignal()
        {
            double receivedPower = double.MinValue;
            string errorStr = string.Empty;
            uint band = 0;
            UInt16 channel = 0;
            byte channel_index = 0;

            MtkMetaDriver.META_RESULT result = MtkMetaDriver.META_RESULT.META_SUCCESS;

            //Convert band to LTE number.
            band = Convert.ToUInt32(parameters.MtkSelectedBand.ToString().Substring(6, parameters.MtkSelectedBand.ToString().Length - 6));
            // The band is the enum name from its seventh character on, parsed as a number, so a
            // remainder of 7 gives band 7. Only a parsed 0 reaches this check. Non-numeric text
            // throws FormatException in Convert.ToUInt32, and a name shorter than six characters
            // throws in Substring.
            if (band == 0)
            {
                throw new TestApplicationException(TestAppErrorCode.Set_Mtk_Meta_Mode_Error, "Setup LTE Mode Error. Could not convert band number", TraceEventType.Error);
            }

            //Get DL frequency for the selected channel
            channel = (UInt16)(Conversion.ChannelToFrequency(parameters.Signal.ToString(), parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel, ZendaZa.RfDirection.Downlink, out errorStr) * 10);

            // Get Rx Route - Comp route
            MtkMetaDriver.ERfTestCmdCaConfig_V3 rfCaConfig = new MtkMetaDriver.ERfTestCmdCaConfig_V3();
            // The frequency above is stored as ten times its value in a UInt16, so 2655.0 becomes
            // 26550. The CA config query uses a 3000 timeout, and any non-success result aborts
            // the measurement.
            result = MtkMetaDriver.META_ERf_QueryCaConfigTableV3_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 3000u, ref rfCaConfig);
            if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error get route from phone: {0}", result), TraceEventType.Error);
            }

            //Get Rx Route based on band - Comp route
            for (byte index = 0; index < rfCaConfig.trx_ca_info.rx_type1_ca_info.Length; index++)
            {
                // Scans the table slots for the first one whose band matches. If none matches,
                // channel_index stays 0, and slot 0's route is used.
                if (rfCaConfig.trx_ca_info.rx_type1_ca_info[index].band == band)
                {
                    channel_index = index;
                    break;
                }
            }

            // Logs the first compensation route index of the chosen slot; the same index is sent
            // with every RSSI request.
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Get route from phone success:{0}", rfCaConfig.trx_ca_info.rx_type1_ca_info[channel_index].comp_route_idx[0]), TraceEventType.Information);

            // The stopwatch bounds the polling loop by TestTimeout and starts only after the setup
            // queries.
            Stopwatch sw = new Stopwatch();
            MeasureProcess mp = new MeasureProcess(parameters.MeasureProcessRxSignal);
            receivedPower = 0;

            sw.Start();    
            try
            {   
                // The body runs at least once, even with a TestTimeout of 0.
                do
                {

                    MtkMetaDriver.METAAPP_LTE_RX_CNF_T setRxLevel = new MtkMetaDriver.METAAPP_LTE_RX_CNF_T();
                    MtkMetaDriver.METAAPP_LTE_RX_REQ_T setRxLevelRequest = new MtkMetaDriver.METAAPP_LTE_RX_REQ_T();

                    // The request carries the band number minus one, so band 7 is sent as 6, along
                    // with the ×10 frequency computed above.
                    setRxLevelRequest.band = (ushort)(band - 1);
                    setRxLevelRequest.DlFrequency = channel;
                    setRxLevelRequest.usRouteNo = rfCaConfig.trx_ca_info.rx_type1_ca_info[channel_index].comp_route_idx[0];

                    // TestTimeout serves both as the per-request driver timeout and as the overall
                    // loop limit.
                    result = MtkMetaDriver.METAAPP_ERf_StartRssiV3(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, parameters.TestTimeout, ref setRxLevelRequest, ref setRxLevel);
                    if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
                    {
                        throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error setting GPS: {0}", result), TraceEventType.Error);
                    }

                    // Any MtkAntenna above 0 reads the diversity RSSI field; otherwise the main
                    // field is read. The raw value is divided by 32, so -2400 gives -75.0.
                    if (parameters.MtkAntenna > 0)
                    {
                        receivedPower = ((double)setRxLevel.iRxd_rssi) / 32;
                    }
                    else
                    {
                        receivedPower = ((double)setRxLevel.iMain_rssi) / 32;
                    }

                    // Each reading goes to MeasureProcess, which decides when enough readings are
                    // in and what final value they give.
                    mp.ProcessNextReading(receivedPower);


                } while (!mp.MeasurementDone && sw.ElapsedMilliseconds < parameters.TestTimeout);

                // A loop that ended on time rather than on completion returns 0, not a partial
                // result.
                if (mp.MeasurementDone)
                {
                    receivedPower = mp.FinalMeasurement;    
                }
                else
                {
                    receivedPower = 0;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }

            return receivedPower;
        }

        /// <summary>
        /// To enable LTE module
        /// </summary>
		public override void EnableModule()
		{
			// Ends the phone's RF test mode with a 5000 timeout and throws on any non-success
			// result; the transmit test's TxOff makes the same driver call.
			MtkMetaDriver.META_RESULT result = MtkMetaDriver.META_RESULT.META_SUCCESS;
            
			result = MtkMetaDriver.META_ERf_StopTestMode_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000u);
			if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Stop LTE RF Error: {0}", result), TraceEventType.Error);
			}
		}

        /// <summary>
        /// To disable LTE module
        /// </summary>
        public override void DisableModule()
        {
        }

        /// <summary>
        /// To make rx path
        /// </summary>
        public override string RxPathUutString()
        {
            // Any path value without a case here yields NOT_DEFINED rather than an exception.
            string pathStr = "";
            switch (parameters.RfPath)
            {
                case MtkRadiatedLteRxV2Parameters.RxPath.Main:
                    pathStr = "C0";
                    break;
                case MtkRadiatedLteRxV2Parameters.RxPath.Diversity:
                    pathStr = "C1";
                    break;
                case MtkRadiatedLteRxV2Parameters.RxPath.SimultaneousVoice:
                    pathStr = "C2";
                    break;
                case MtkRadiatedLteRxV2Parameters.RxPath.SimultaneousVoiceDiversity:
                    pathStr = "C3";
                    break;
                default:
                    pathStr = "NOT_DEFINED";
                    break;
            }
            return pathStr;
        }
    
        #endregion
    }
}
