/*
 * Runs a radiated WCDMA transmit test on an MTK device: an external power meter measures the
 * uplink signal that the device sends through the MTK META driver. InitRfAnalyzer turns the
 * selected channel into an uplink frequency and loads a calibration factor from the RF cal table,
 * first writing a default entry if the lookup throws. It then programs the meter with the signal
 * type, band, factor, frequency and expected power. EnableModule enters Ubin mode, TxOn runs a
 * low-power cal and then starts transmitting, MeasurePower reads the meter until a MeasureProcess
 * is satisfied, and TxOff stops the test and leaves Ubin mode. Each device call uses the shared
 * META handle, and TxOn may write the AFC DAC it reads from the unit back into the parameters.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using CSharpMtkMeta;
using ZendaZa;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using System.Collections.Generic;
using System.Threading;
using testapplication;
using static testapplication.Testapplication;
using MeasureProcessing;


namespace BriveDor
{
	public class MtkRadiatedWCDMATxV2 : RadiatedTx
	{
		/// <summary>
		/// Typed as the MTK-specific parameter class so band, channel, DAC and timeout are
		/// reachable; only the first constructor assigns it.
		/// </summary>
		protected MtkRadiatedWCDMATxV2Parameters parameters;
		/// <summary>
		/// Becomes true only at the very end of InitRfAnalyzer, after every meter setting
		/// succeeded; nothing in this class reads it.
		/// </summary>
		protected bool TestSetInitiated;

		public MtkRadiatedWCDMATxV2(MtkRadiatedWCDMATxV2Parameters inputParameters)
			: base(inputParameters)
		{
			this.parameters = inputParameters;
			this.TestSetInitiated = false;
		}

		/// <summary>
		/// Passes the base parameters on but assigns neither parameters nor TestSetInitiated.
		/// </summary>
		public MtkRadiatedWCDMATxV2(RadiatedTxParameters inputParameters)
			: base(inputParameters)
		{
		}

		public override void InitRfAnalyzer()
		{
			string errorMessage = string.Empty;
			double newFrequencyKHz = double.MinValue;

			Logger.LogMessage(this.logEquipName, "InitRfAnalyzer for WCDMA radiated tx.", "Initializing RF Analyzer", System.Diagnostics.TraceEventType.Information);

			// The conversion reports failure through errorMessage rather than by throwing, so a
			// non-empty message aborts before the meter is touched.
			newFrequencyKHz = Conversion.ChannelToFrequency(ZendaZa.SignalType.WCDMA.ToString(), parameters.MtkSelectedBand.ToString(),
			   parameters.MtkSelectedChannel, ZendaZa.RfDirection.Uplink, out errorMessage);

			if (!string.IsNullOrEmpty(errorMessage))
			{
				throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errorMessage, System.Diagnostics.TraceEventType.Error);
			}
			PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WCDMA.ToString());

			double currentCorrectionFactor = double.MinValue;
			// The factor comes back through the ref argument and replaces the MinValue sentinel
			// before it is sent to the meter together with band and channel.
			LoadCalFactorForCurrentChannel(this.parameters.Signal, parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, ref currentCorrectionFactor);
			this.PowerMeter.PowerMeterSetBandAndCalFactor(parameters.MtkSelectedBand.ToString(), parameters.MtkSelectedChannel.ToString(), ZendaZa.RfDirection.Uplink, currentCorrectionFactor);

			Logger.LogMessage(this.logEquipName, "Channel parameter = ", parameters.MtkSelectedChannel.ToString(), TraceEventType.Information);
			Logger.LogMessage(this.logEquipName, "Signal = ", ZendaZa.SignalType.WCDMA.ToString(), TraceEventType.Information);
			Logger.LogMessage(this.logEquipName, "Calculated Freq = ", newFrequencyKHz.ToString(), TraceEventType.Information);
			PowerMeter.PowerMeterSetFrequency(newFrequencyKHz);
			// The high limit of the measured power is used as the expected level, so the meter is
			// ranged for the largest power the test accepts.
			Logger.LogMessage(this.logEquipName, "Expected power box setting = ", parameters.MeasuredPower.HighLimit.ToString(), TraceEventType.Information);
			PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
			this.TestSetInitiated = true;

		}
		/// <summary>
		/// The channel is passed as a string and turned back into an int here, so a non-numeric
		/// channel makes Convert.ToInt32 throw FormatException.
		/// </summary>
		private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band,  string channel, ZendaZa.RfDirection rfDirection, ref double factor)
		{
			factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));

			Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
		}

		/// <summary>
		/// A first table lookup runs inside try. If it throws for any reason, a default row for
		/// this model, band, channel and direction is stored. A second lookup then runs outside
		/// try, so an exception from it reaches the caller. The result is the second
		/// comma-separated field of the first entry returned.
		/// </summary>
		private double loadRfCorrections(string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel)
		{
			List<string> allLoadedCalFactors = new List<string>();
			try
			{
				allLoadedCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
			}
			catch (Exception ex)
			{
				// Both defaults are -30, and BuildInitCalFactorForCurrentChannelAndSaveToCalFile
				// stores only the one that matches the direction.
				double defaultTxCalFactor = -30;
				double defaultRxCalFactor = -30;
				Moto.Log.Error(TAG, ex.Message);
				Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
				BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
			}

			// The list is cleared and queried again even when the first lookup succeeded, so the
			// value always comes from the second query.
			allLoadedCalFactors.Clear();
			allLoadedCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
			foreach (string singleResult in allLoadedCalFactors)
			{
				
				Moto.Log.Info(TAG,"Loaded cal factors from cal table for " + band +" "+ channel + " is " + singleResult);
			}
			
			// Example: an entry "A,-28.50" splits into "A" and "-28.50", giving -28.5. An empty
			// list throws ArgumentOutOfRangeException, and an entry without a comma throws
			// IndexOutOfRangeException.
			double finalLoadedCalFactor = Convert.ToDouble(allLoadedCalFactors[0].Split(new Char[]{','})[1]);
			Moto.Log.Info(TAG, "First loaded cal factor is "+finalLoadedCalFactor);
			return finalLoadedCalFactor;
		}

		/// <summary>
		/// Builds the record as model, band, direction, channel and factor with two decimals. For
		/// example, band B1, channel 9750, Uplink and -30 give "model,B1,Uplink,9750,-30.00". The
		/// technology argument is not part of the record, and a direction other than Uplink or
		/// Downlink stores nothing.
		/// </summary>
		private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel,
			string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
		{
			Moto.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name);
			if (rfDirection == ZendaZa.RfDirection.Downlink)
			{
				Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor), System.Diagnostics.TraceEventType.Information);
				rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
			}
			else if (rfDirection == ZendaZa.RfDirection.Uplink)
			{
				Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + ",Uplink," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor), System.Diagnostics.TraceEventType.Information);
				rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
			}
			Moto.Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
		}
		/// <summary>
		/// Feeds meter readings one by one into a fresh MeasureProcess until it reports done, then
		/// returns its final value. If the process marks the readings unstable, it throws instead
		/// of returning that value.
		/// </summary>
		public override double MeasurePower()
		{
			double newPowerReading = double.NaN;

			// The following configuration is optional and meant to measure in GSM.            
			GsmEdgeMeasurementConfiguration conf = new GsmEdgeMeasurementConfiguration();
			conf.ModulationType = Modulation.GMSK;
			conf.NumberOfSlots = 1;

			conf.NumberOfBurst = 50;
			conf.SwitchNumberOfBurst = 50;
			conf.ModNumberOfBurst = 50;

			Logger.LogMessage(logEquipName, "SetMeasurementFlag", "Flag set for WCDMA power", TraceEventType.Stop);

			// A new process is created on each call from the MeasureProcessTxPower settings and
			// cleared before the first reading, so no readings carry over between calls.
			MeasureProcess powerProcess = new MeasureProcess(parameters.MeasureProcessTxPower);
			powerProcess.ClearMeasurement();
			Logger.LogMessage(logEquipName, "create process", "measurement process created", TraceEventType.Stop);
			// The do-while takes at least one reading, and only MeasurementDone ends the loop.
			do
			{
				newPowerReading = PowerMeter.PowerMeterMeasureChannelPower();
				powerProcess.ProcessNextReading(newPowerReading);
			} while (!powerProcess.MeasurementDone);
			newPowerReading = powerProcess.FinalMeasurement;
			if (powerProcess.ReadingsUnstable)
				throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", System.Diagnostics.TraceEventType.Error);
			return newPowerReading;

		}
		// Device Control
		// ************************************

		// ===== EnableModule() =====
		// Enables the device in RF mode.
		public override void EnableModule()
		{
			// The mode byte 1 enters Ubin mode; TxOff passes 0 to leave it.
			CSharpMtkMeta.MtkMetaDriver.META_RESULT metaStatus = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
			metaStatus = CSharpMtkMeta.MtkMetaDriver.META_3Grf_UbinModeSetup_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, (uint)this.parameters.MtkTimeOut, (byte)1);
			if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
				throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("WCDMA Ubin init Error: {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
			}
		}

		// ===== DisableModule() =====
		// Disables the device.
		public override void DisableModule()
		{
			// De Initialize works in a separate way.
		}

		// ===== TxOn() =====
		// Turns on the transmit feature of the RF generator.
		public override void TxOn()
		{
			CSharpMtkMeta.MtkMetaDriver.META_RESULT metaStatus = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
            CSharpMtkMeta.MtkMetaDriver.METAAPP_WCDMA_TX_REQ_T tx_request;
			CSharpMtkMeta.MtkMetaDriver.URfTestCmdLowPowerCal lpcal_request;
            


			RfBand mtkBand = parameters.MtkSelectedBand;

            uint timeoutMs = (uint)parameters.MtkTimeOut;
			byte wcdma_band = 0;
            int currentChannel = parameters.MtkSelectedChannel;
			// Maps the band enum to the driver's band index; for example, WCDMA_BC5 sends 7. Any
			// band not listed keeps 0, the same index as WCDMA_BC2.
			switch (mtkBand)
			{
				case RfBand.WCDMA_BC6:
					wcdma_band = 4;
					break;
				case RfBand.WCDMA_BC5:
					wcdma_band = 7;
					break;
				case RfBand.WCDMA_BC19:
					wcdma_band = 10;
					break;
				case RfBand.WCDMA_BC8:
					wcdma_band = 3;
					break;
				case RfBand.WCDMA_BC11:
					wcdma_band = 2;
					break;
				case RfBand.WCDMA_BC3:
					wcdma_band = 1;
					break;
				case RfBand.WCDMA_BC2:
					wcdma_band = 0;
					break;
				default:
					break;
			}

			// A DAC of 0 means none was configured, so it is read from the unit with a fixed 1000
			// ms timeout. The value is written back into parameters, so later TxOn calls with the
			// same parameters skip the read.
			if (parameters.MtkDac == 0)
			{
				Logger.LogMessage(logEquipName, "", "Getting DAC value from unit.", System.Diagnostics.TraceEventType.Information);
				CSharpMtkMeta.MtkMetaDriver.MMRfTestResultGetAfcSetting afc_req = new CSharpMtkMeta.MtkMetaDriver.MMRfTestResultGetAfcSetting();

				metaStatus = CSharpMtkMeta.MtkMetaDriver.META_MMRf_GetAfcSetting_r(
					Testapplication_NSFT.MtkMetaDrivers.m_hMeta, 1000, ref afc_req);
				if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
				{
					throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error get AFC_DAC from nv : {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
				}
				parameters.MtkDac = afc_req.AfcDac;
				Logger.LogMessage(logEquipName, "", "DAC value from unit: " + parameters.MtkDac, System.Diagnostics.TraceEventType.Information);

			}

            tx_request = new CSharpMtkMeta.MtkMetaDriver.METAAPP_WCDMA_TX_REQ_T();
            // The channel is cast to ushort, so values outside 0 to 65535 wrap instead of failing.
            tx_request.uarfcn = (ushort)currentChannel;
            tx_request.afc_dac = parameters.MtkDac;
            tx_request.band = wcdma_band;


            Logger.LogMessage(logEquipName, "", "Starting WCDMA Transmition.", System.Diagnostics.TraceEventType.Information);


            // The low-power cal request uses a fixed 5000 ms timeout and must succeed before the
            // transmit request is sent; on failure no transmission is started.
            lpcal_request = new CSharpMtkMeta.MtkMetaDriver.URfTestCmdLowPowerCal();
            lpcal_request.fix_pga_gain = 0;
            lpcal_request.is_calibrated = 1;

            metaStatus = CSharpMtkMeta.MtkMetaDriver.META_3Grf_LowPowerCalV3_r(
                Testapplication_NSFT.MtkMetaDrivers.m_hMeta, //HANDLE driver
                5000, //unsigned int time_out_ms
                ref lpcal_request); //URfTestCmdLowPowerCal_t* req


            if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error starting WCDMA: {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
            }



            // Unlike the cal step, the transmit request uses the configured MtkTimeOut.
            metaStatus = CSharpMtkMeta.MtkMetaDriver.METAAPP_3Grf_Tx(
                Testapplication_NSFT.MtkMetaDrivers.m_hMeta,
                timeoutMs, //request->wTimeOut
                ref tx_request);

            if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Error starting WCDMA: {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
            }

            Logger.LogMessage(logEquipName, "", "Started WCDMA Transmition.", System.Diagnostics.TraceEventType.Information);
            // Waits 500 ms after a successful start before returning, so anything the caller does
            // next begins at least that long after transmission started.
            Thread.Sleep(500);
        }

		// ===== TxOff() =====
		// Turns off the transmit feature of the RF generator.
		public override void TxOff()
		{
			// Stops the transmission first and then leaves Ubin mode. If the stop call fails, it
			// throws before the mode call, so the device stays in Ubin mode.
			CSharpMtkMeta.MtkMetaDriver.META_RESULT metaStatus = CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS;
			metaStatus = CSharpMtkMeta.MtkMetaDriver.METAAPP_3Grf_StopTest(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, (uint)parameters.MtkTimeOut);

			if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
				throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("Stop WCDMA RF Error: {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
			}

			metaStatus = CSharpMtkMeta.MtkMetaDriver.META_3Grf_UbinModeSetup_r(Testapplication_NSFT.MtkMetaDrivers.m_hMeta, (uint)parameters.MtkTimeOut, (byte)0);
			if (metaStatus != CSharpMtkMeta.MtkMetaDriver.META_RESULT.META_SUCCESS)
			{
				throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error, string.Format("WCDMA Ubin de-init Error: {0}", metaStatus), System.Diagnostics.TraceEventType.Error);
			}
			Logger.LogMessage(logEquipName, "", "WCDMA Signal Stopped successfully.", System.Diagnostics.TraceEventType.Information);

		}


		// ===== TxPathUutString() =====
		// Accepts the RfPath as a number and returns a string that is the
		// type of RfPath that matches the number.
		public override string TxPathUutString()
		{
			// Maps the RfPath setting to a path code from C0 to C3; any other value returns
			// "NOT_DEFINED".
			string uutPath;
			if (this.parameters.RfPath == MtkRadiatedWCDMATxV2Parameters.RxPath.Main)
				uutPath = "C0";
			else if (this.parameters.RfPath == MtkRadiatedWCDMATxV2Parameters.RxPath.Diversity)
				uutPath = "C1";
			else if (this.parameters.RfPath == MtkRadiatedWCDMATxV2Parameters.RxPath.SimultaneousVoice)
				uutPath = "C2";
			else if (this.parameters.RfPath == MtkRadiatedWCDMATxV2Parameters.RxPath.SimultaneousVoiceDiversity)
				uutPath = "C3";
			else
				uutPath = "NOT_DEFINED";

			return uutPath;
		}
		// ************************************
	}
}
