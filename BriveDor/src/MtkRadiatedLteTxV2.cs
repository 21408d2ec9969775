/*
 * Defines the settings of a radiated LTE transmit test and the test itself. The phone is put into
 * an MTK META single-tone transmission on the selected band's uplink. A power meter is tuned to
 * the same uplink frequency, with a calibration factor from the cal table, and read until a
 * MeasureProcess reports a result. The parameter class exposes the base Signal, Band and Channel
 * under MTK names and accepts only bands whose name contains BAND. A cal entry whose lookup throws
 * is written with a default value and read back before use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using CSharpMtkMeta;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using MeasureProcessing;
using System.Threading;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Setting names, units and defaults come from the TestParameter attributes. The MTK-named
    /// properties below store nothing of their own; they read and write the base Signal, Band and
    /// Channel.
    /// </summary>
    [Serializable]
    public class MtkRadiatedLteTxV2Parameters : RadiatedTxParameters
    {
        #region Parameters
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "", DependentParameters = "", Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        [TestParameter(Name = "MTK_LTE_TECHNOLOGY", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "LTE technology.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public SignalType MtkLteTechnology
        {
            get { return base.Signal; }
            set { base.Signal = value; }
        }

        [TestParameter(Name = "MTK_BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "LTE Band.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public RfBand MtkSelectedBand
        {
            get { return base.Band; }
            set { base.Band = value; }
        }
        [TestParameter(Name = "MTK_LTE_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "LTE Channel.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkSelectedChannel
        {
            get { return Channel; }
            set { Channel = value; }
        }
        [TestParameter(Name = "MTK_LTE_POWER", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "LTE Power control level.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkPcl { get; set; }
        /// <summary>
        /// Added to the computed uplink frequency in InitRfAnalyzer before the power meter is
        /// tuned; the default is 0.09.
        /// </summary>
        [TestParameter(Name = "UPLINK_FREQUENCY_OFFSET", Units = "Mhz", DefaultValue = "0.09", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Downlink frequency offset.")]
        public double UplinkFreqOffset { get; set; }
        [TestParameter(Name = "MTK_LTE_TIMEOUT", Units = "ms", DefaultValue = "2000", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Timeout.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkTimeOut { get; set; }

        /// <summary>
        /// Chooses the label TxPathUutString returns; SimultaneousVoiceForCall has no case there
        /// and yields NOT_DEFINED.
        /// </summary>
        [TestParameter(Name = "UUT_RF_PATH", Units = "", DefaultValue = "Main", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Path selector on PCB... for C0, C1, C2, etc.")]
        public RxPath RfPath { get; set; }
        #endregion
    
        /// <summary>
        /// The plain constructor and the serialization constructor both run CustomInitialize, so a
        /// setup step placed there applies however the object is created.
        /// </summary>
        public MtkRadiatedLteTxV2Parameters()
        {
            CustomInitialize();
        }

        public MtkRadiatedLteTxV2Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// To make an initialization.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        /// <summary>
        /// To check if the selected band is an LTE band.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            // Returns Yes only when the band's enum name contains BAND, compared case-sensitively.
            // Any other name returns No, with a message saying only LTE bands are supported.
            ParametersValid returnValue = ParametersValid.No;
            errorMessage = string.Empty;

            if (MtkSelectedBand.ToString().Contains("BAND"))
            {
                errorMessage = string.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a LTE related band is compatible";
            }

            if (errorMessage.Equals(string.Empty))
            {
                returnValue = ParametersValid.Yes;
            }
            return returnValue;
        }

        /// <summary>
        /// Values 0 to 3 map to C0 to C3 in TxPathUutString, while 99 has no mapping there.
        /// </summary>
        public enum RxPath : int
        {
            Main = 0,
            Diversity = 1,
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            SimultaneousVoiceForCall = 99,
        }
    }

    /// <summary>
    /// MeasurePower reads only the meter, so its value is meaningful after InitRfAnalyzer has tuned
    /// the meter and TxOn has started the phone's tone.
    /// </summary>
    public class MtkRadiatedLteTxV2 : RadiatedTx
    {
        #region Private parameters
        /// <summary>
        /// The same object as the base parameters, kept with its derived type so the MTK settings
        /// can be read.
        /// </summary>
        protected MtkRadiatedLteTxV2Parameters parameters;
        protected bool TestSetInitiated;
        #endregion
        
        #region Public Methods
        public MtkRadiatedLteTxV2(MtkRadiatedLteTxV2Parameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
        }

        /// <summary>
        /// To initialize RF analyzer
        /// </summary>
        public override void InitRfAnalyzer()
        {
            // The cal factor is loaded and applied before the frequency is computed. The frequency
            // error is checked only after the values are logged. So a bad band or channel still
            // leaves a logged frequency and an applied cal factor before the exception.
            string errorStr = String.Empty;
            double calculatedFrequency = double.MinValue;
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated tx.", "Initializing RF Analyzer", TraceEventType.Information);
            // The meter is set to CW whatever parameters.Signal holds; Signal is used only for the
            // frequency conversion and the cal lookup.
            PowerMeter.PowerMeterSetSignalType(SignalType.CW.ToString());
            double factor = double.MinValue;
            // Loads the uplink cal entry for the MTK band and channel, writing a -30 entry first
            // if the table lookup throws.
            LoadCalFactorForCurrentChannel(parameters.Signal, parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, ref factor);
            PowerMeter.PowerMeterSetBandAndCalFactor(parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, factor);
            
            calculatedFrequency = Conversion.ChannelToFrequency(
                parameters.Signal.ToString(), 
                parameters.MtkSelectedBand.ToString(), 
                parameters.MtkSelectedChannel, 
                ZendaZa.RfDirection.Uplink, 
                out errorStr);

            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Initializing RF Generator", TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Signal = " + parameters.Signal.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Band = " + parameters.MtkSelectedBand.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Channel = " + parameters.MtkSelectedChannel.ToString(), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated Rx.", "Frequency = " + calculatedFrequency.ToString(), TraceEventType.Information);
            // A non-empty conversion message aborts before the meter frequency is set.
            if (!string.IsNullOrEmpty(errorStr))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errorStr, TraceEventType.Error);
            }
            // Example: a computed 2535.0 plus the default 0.09 gives 2535.09.
            PowerMeter.PowerMeterSetFrequency(calculatedFrequency + parameters.UplinkFreqOffset);

            Testapplication.Logger.LogMessage(logEquipName, "Expected power box setting = ", parameters.MeasuredPower.HighLimit.ToString(), TraceEventType.Information);

            // The expected power is the upper limit of the measured-power spec.
            PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated tx.", "Completed InitRfAnalyzer for raduated tx dbm.", TraceEventType.Stop);
        }

        /// <summary>
        /// Parses the channel text back to int; a non-numeric value throws FormatException before
        /// any cal lookup.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));

            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Returns the second comma-separated field of the first matching cal entry as a double. If
        /// the first lookup throws, a default entry is stored and the lookup repeats unguarded, so
        /// its errors reach the caller. An empty result without an exception makes
        /// availableBands[0] throw ArgumentOutOfRangeException.
        /// </summary>
        private double loadRfCorrections(String technology, String band, String rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> availableBands = new List<string>();
            double factor;

            try
            {
                availableBands = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
            }
            catch (Exception ex)
            {
                //if no cal element available in cal file, build it temporary for init cal purpose
                double defaultTxCalFactor = -30; //default Tx Cal factor
                double defaultRxCalFactor = -30; //default Rx Cal factor

                Torlalio.Log.Error(TAG, ex.Message);
                Torlalio.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                // Only Uplink and Downlink write an entry, and both defaults are -30 here.
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            // The list is cleared and then replaced, so the result always comes from the second
            // lookup.
            availableBands.Clear();

            availableBands = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);

            foreach (string item in availableBands)
            {
                Torlalio.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + item);
            }

            // Example: fields splitting as [a, -30.00, ...] give -30. Parsing follows the current
            // culture, like the string.Format that wrote stored values.
            factor = Convert.ToDouble(availableBands[0].Split(',')[1]);

            Torlalio.Log.Info(TAG, "First loaded cal factor is " + factor);

            return factor;
        }

        /// <summary>
        /// Stores model,band,direction,channel,value with the value to two decimals, so -30 is
        /// written as -30.00, and logs the same line under RF_CAL. Downlink takes the Rx default
        /// and its enum name. Uplink takes the Tx default and writes the literal Uplink in the
        /// direction field.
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
        /// To measure power
        /// </summary>
        /// <returns>Measurement value</returns>
        public override double MeasurePower()
        {
            // NaN is only a starting value; the loop runs at least once, and the final measurement
            // replaces it.
            double measuredPower = double.NaN;

            MeasureProcess mp = new MeasureProcess(parameters.MeasureProcessTxPower);
            mp.ClearMeasurement();
            // The loop has no time limit and ends only when MeasureProcess reports done.
            do
            {
                measuredPower = this.PowerMeter.PowerMeterMeasureChannelPower();
                mp.ProcessNextReading(measuredPower);
            }while(!mp.MeasurementDone);

            measuredPower = mp.FinalMeasurement;

            // Stability is checked after completion, so an unstable run throws instead of
            // returning its final value.
            if (mp.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            }

            return measuredPower;
        }

        /// <summary>
        /// To enable LTE module
        /// </summary>
        public override void EnableModule()
        {

        }

        /// <summary>
        /// To disable LTE module
        /// </summary>
        public override void DisableModule()
        {

        }

        /// <summary>
        /// To start LTE tx
        /// </summary>
		public override void TxOn()
		{
			// Starts a single-tone transmission on the phone. The uplink frequency and band number
			// are encoded for the driver, and the transmit route comes from the phone's CA config
			// table. The power level is scaled by 256 before the request is sent with a 5000
			// timeout.
			MtkMetaDriver.META_RESULT result = MtkMetaDriver.META_RESULT.META_SUCCESS;
			uint band = 0;
			UInt16 channel = 0;
			string errorStr = string.Empty;
			byte channel_index = 0;

			Testapplication.Logger.LogMessage(logEquipName, "MTK Radiated TX", "Setting TX ON", TraceEventType.Information);

			Testapplication.Logger.LogMessage(logEquipName, "MTK Radiated TX", "Setting RF Mode , Band = " + parameters.MtkSelectedBand + ", Channel = " + parameters.MtkSelectedChannel + ", Power Target = " + parameters.MtkPcl, TraceEventType.Information);

            //Get UL channel corresponding to each DL channel
            channel = (UInt16)(Conversion.ChannelToFrequency(
                parameters.Signal.ToString(), 
                parameters.MtkSelectedBand.ToString(), 
                parameters.MtkSelectedChannel, ZendaZa.RfDirection.Uplink, out errorStr) * 10);

            //Convert band to LTE number.
            band = (ushort)Convert.ToInt32(parameters.MtkSelectedBand.ToString().Substring(6, parameters.MtkSelectedBand.ToString().Length - 6));
			// The uplink frequency is stored as ten times its value in a UInt16, so 2535.0 gives
			// 25350. The band number is the enum name from its seventh character on, parsed and
			// narrowed to ushort. Only a parse result of 0 reaches this check; non-numeric text
			// throws in Convert first.
			if (band == 0)
			{
				throw new TestApplicationException(TestAppErrorCode.Set_Mtk_Meta_Mode_Error, "Setup LTE Mode Error. Could not convert band number", TraceEventType.Error);
			}

            //Get Tx Route - Comp route
            MtkMetaDriver.ERfTestCmdCaConfig_V3 rfCaConfig = new MtkMetaDriver.ERfTestCmdCaConfig_V3();
			// The CA query uses a 3000 timeout, and any non-success result stops before a tone is
			// requested.
			result = MtkMetaDriver.META_ERf_QueryCaConfigTableV3_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 3000u, ref rfCaConfig);
			if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
				throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error get route from phone: {0}", result), TraceEventType.Error);
			}

            //Get Tx Route based on band - Comp route
            for (byte index = 0; index < rfCaConfig.trx_ca_info.tx_type1_ca_info.Length; index++)
			{
				// The first slot whose band matches wins; with no match, channel_index stays 0 and
				// slot 0's route is used.
				if (rfCaConfig.trx_ca_info.tx_type1_ca_info[index].band == band)
				{
					channel_index = index;
					break;
				}
			}

			// Logs the first compensation route of the chosen slot, which is the route sent as
			// txRoute below.
			Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Get route from phone success:{0}", rfCaConfig.trx_ca_info.tx_type1_ca_info[channel_index].comp_route_idx[0]), TraceEventType.Information);
			// Start TPC single tone for Tx, 
			
			double factor = (Convert.ToDouble(256.00));
			// The factor of 256 above scales MtkPcl into txPowerValue.
			MtkMetaDriver.ERfTestCmdTpcSingleToneTxV2 tpcsingletonetx = new MtkMetaDriver.ERfTestCmdTpcSingleToneTxV2();
				
			tpcsingletonetx.afcdac = 0;
			tpcsingletonetx.afcDataType = MtkMetaDriver.ERfTestAfcDataTypeE.ERF_AFC_DATA_TYPE_USE_CAL_RESULT;
			// One component carrier is requested: the frequency and bandwidth arrays hold two
			// slots, and only slot 0 is filled.
			tpcsingletonetx.cc_num = 1;
			tpcsingletonetx.pga_mode = MtkMetaDriver.ERfTestPgaModeE.ERF_PGAMODE_NORMAL;
			tpcsingletonetx.ulFrequency = new ushort[2];
			tpcsingletonetx.ulFrequency[0] = channel;
			tpcsingletonetx.ulFrequencyOffset = MtkMetaDriver.ERfTestFreqOffsetE.ERF_FREQ_OFFSET_ZERO;
			// Unlike the receive test's RSSI request, the band is sent as its number without
			// subtracting one.
			tpcsingletonetx.band = (ushort)band;
			tpcsingletonetx.txRoute = rfCaConfig.trx_ca_info.tx_type1_ca_info[channel_index].comp_route_idx[0];
			tpcsingletonetx.tx_path_sel_bitmap = 0;
			// Example: MtkPcl 23 gives 23 × 256 = 5888, plus 0.5 = 5888.5, which the cast
			// truncates to 5888.
			tpcsingletonetx.txPowerValue = (ushort)((parameters.MtkPcl * factor) + (((parameters.MtkPcl) >= 0) ? 0.5 : -0.5));
			tpcsingletonetx.tx_bw = new MtkMetaDriver.ERfTestBwE[2];
			tpcsingletonetx.tx_bw[0] = MtkMetaDriver.ERfTestBwE.ERF_BW_25RB;
			// A non-success result throws, so the success message below is logged only after the
			// driver accepted the tone.
			result = MtkMetaDriver.META_ERf_TpcSingleToneTx_V2_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000u, ref tpcsingletonetx);
			if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error starting LTE: {0}", result), TraceEventType.Error);
			}

			Testapplication.Logger.LogMessage(logEquipName, "", "Started LTE Transmition.", TraceEventType.Information);
		}

        /// <summary>
        /// LTE module tx off
        /// </summary>
        public override void TxOff()
        {
            // Ends the phone's RF test mode with a 5000 timeout, the same driver call the receive
            // test's EnableModule makes; a non-success result throws before the stop is logged.
            MtkMetaDriver.META_RESULT result = MtkMetaDriver.META_RESULT.META_SUCCESS;
            result = MtkMetaDriver.META_ERf_StopTestMode_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 5000u);
            if (result != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Stop LTE RF Error: {0}", result), TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(logEquipName, "", "LTE Signal Stopped successfully.", TraceEventType.Information);
        }

        /// <summary>
        /// To make tx path
        /// </summary>
        public override string TxPathUutString()
        {
            // Labels follow the RxPath values, and SimultaneousVoiceForCall (99) or any other
            // value gives NOT_DEFINED.
            string pathStr = "";
            switch (parameters.RfPath)
            {
                case MtkRadiatedLteTxV2Parameters.RxPath.Main:
                    pathStr = "C0";
                    break;
                case MtkRadiatedLteTxV2Parameters.RxPath.Diversity:
                    pathStr = "C1";
                    break;
                case MtkRadiatedLteTxV2Parameters.RxPath.SimultaneousVoice:
                    pathStr = "C2";
                    break;
                case MtkRadiatedLteTxV2Parameters.RxPath.SimultaneousVoiceDiversity:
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
