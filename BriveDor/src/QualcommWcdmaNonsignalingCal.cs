/*
 * Turns WCDMA non-signaling measurements into stored path-loss calibration factors and checks the
 * other results against limits. EvaluateAndLogResults first reads the existing uplink and downlink
 * factors from rfCalTable. For each Measure flag set in parameters, it either adjusts a factor by
 * the difference between measured and expected power, or passes a measured value to
 * rfTest.CheckLimits. A new factor is written back only after its own limit check passes. Every
 * check writes the shared retStatus, so each store decision reads it immediately after its own
 * check.
 */
using System;
using System.Xml.Schema;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
namespace BriveDor
{
	/// <summary>
	/// This component performs a Wcdma measurement on the base station and stores the resulting calibration factors.
	/// </summary>
	public class QualcommWcdmaNonsignalingCal : QualcommWcdmaNonsignaling
	{
		/// <summary>
		/// The tag is the runtime type's full name, so any subclass logs under its own name.
		/// </summary>
		private string TAG { get { return this.GetType().FullName; } }

		/// <summary>
		/// The constructor forwards the parameters unchanged to QualcommWcdmaNonsignaling.
		/// </summary>
		public QualcommWcdmaNonsignalingCal(QualcommWcdmaNonsignalingParameters inputParameters) : base(inputParameters) { }

		public override void EvaluateAndLogResults()
		{
            Torlalio.Log.Info(TAG, "In EvaluateAndLogResults to store Cal factor.");
			StepResult retStatus = StepResult.Passed;

			// Both values need an initial value because they are passed by ref.
			double prevRxCalFactor = double.MinValue, prevTxCalFactor = double.MinValue;

			// Each lookup key combines strModel, "WCDMA", the band name, the channel as an int and
			// the direction name.
			rfCalTable.GetCalFactor(strModel, SignalType.WCDMA.ToString(), parameters.Band.ToString(), (int)parameters.UplinkChannel, RfDirection.Uplink.ToString(), ref prevTxCalFactor);
			rfCalTable.GetCalFactor(strModel, SignalType.WCDMA.ToString(), parameters.Band.ToString(), (int)parameters.DownlinkChannel, RfDirection.Downlink.ToString(), ref prevRxCalFactor);

			testapplication.Testapplication.Logger.LogMessage(logEquipName, "Original Tx Cal factor= " + prevTxCalFactor, System.Diagnostics.TraceEventType.Information);
			testapplication.Testapplication.Logger.LogMessage(logEquipName, "Original Rx Cal factor= " + prevRxCalFactor, System.Diagnostics.TraceEventType.Information);

				// Short-circuit evaluation means TxPowerMeasureProcess is read only when
				// MeasureTxPower is Yes. The process name must equal "TX_POWER" exactly, including
				// case.
				if (parameters.MeasureTxPower == YesNoParameter.Yes && parameters.TxPowerMeasureProcess.ProcessName == "TX_POWER")
				{
					string direction = "Uplink";

                    Torlalio.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for TX_POWER");
                    Torlalio.Log.Debug(TAG, "Calibrate-Target = " + parameters.ExpectedUplinkPower);
                    Torlalio.Log.Debug(TAG, "FINAL TX Meas = " + MeasurementResults.CarrierChannelPower);

					// The new factor is measured minus expected, plus the previous factor. For
					// example, measuring 21.5 against an expected 23 with a previous factor of
					// -0.8 gives -1.5 + -0.8 = -2.3.
					double newTxCalFactor = MeasurementResults.CarrierChannelPower - parameters.ExpectedUplinkPower;
                    Torlalio.Log.Debug(TAG, "FINAL TX Calibrate-Calculated loss = " + newTxCalFactor);
					newTxCalFactor = newTxCalFactor + prevTxCalFactor;
                    Torlalio.Log.Debug(TAG, "FINAL TX Cal Factor = " + newTxCalFactor);


                    // The record has the form model,band,Uplink,channel,factor, with the factor
                    // formatted to two decimals using the current culture, for example
                    // "...,Uplink,9612,-2.30".
                    Torlalio.Log.Debug(TAG, device.Model + "," + parameters.Band + ",Uplink," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", newTxCalFactor));

                    // The factor is stored only when it passes the limit check, and the check
                    // result is kept in retStatus.
                    retStatus = rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band + "_" + direction + "_" + parameters.UplinkChannel, newTxCalFactor, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
					if (retStatus == StepResult.Passed)
						rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Uplink," + parameters.UplinkChannel + "," + String.Format("{0:0.00}",newTxCalFactor));
				}

                if (parameters.MeasureFreqError == YesNoParameter.Yes)
                {
                    // This check and each one after it overwrite retStatus, so its final value
                    // reflects only the last check that ran.
                    retStatus = rfTest.CheckLimits(device, "WWQ_FREQ_OFFSET", parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.FrequencyErrorInHz);
                }

                if (parameters.MeasureEvm == YesNoParameter.Yes)
				{
					retStatus = rfTest.CheckLimits(device, "WWQ_EVM", parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.RmsEvm);
				}

				if (parameters.MeasureAclr == YesNoParameter.Yes)
				{
					// Index 1 is checked as the ±10 MHz channel and index 0 as the ±5 MHz channel.
					// Both ACLR arrays need at least two entries.
					retStatus = rfTest.CheckLimits(device, "WACLR_+10MHZ",  parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[1]);
					retStatus = rfTest.CheckLimits(device, "WACLR_+5MHZ",  parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrUpperUtraChannels[0]);
					retStatus = rfTest.CheckLimits(device, "WACLR_-5MHZ",  parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[0]);
					retStatus = rfTest.CheckLimits(device, "WACLR_-10MHZ",  parameters.Band.ToString(), parameters.UplinkChannel.ToString(), MeasurementResults.Aclr.AclrLowerUtraChannels[1]);
				}

				if (parameters.MeasureRssi == YesNoParameter.Yes)
				{
					string direction = "Downlink";

                    Torlalio.Log.Debug(TAG, "RX Calibrate-Target = " + parameters.DownlinkPowerForMeasurements);
                    Torlalio.Log.Debug(TAG, "RX Meas = " + MeasurementResults.Rssi);

					// The formula mirrors the TX case. A target of -60 with RSSI -61.2 and a
					// previous factor of 0.5 gives -1.2 + 0.5 = -0.7.
					double newRxCalFactor = MeasurementResults.Rssi - parameters.DownlinkPowerForMeasurements;
                    Torlalio.Log.Debug(TAG, "RX Calibrate-Calculated loss = " + newRxCalFactor);
					newRxCalFactor = newRxCalFactor + prevRxCalFactor;
                    Torlalio.Log.Debug(TAG, "FINAL RX Cal Factor = " + newRxCalFactor);


                    Torlalio.Log.Debug(TAG, device.Model + "," + parameters.Band + ",Downlink," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", newRxCalFactor));
                    // The downlink limit name and the stored record use DownlinkChannel, matching
                    // the downlink lookup above.
                    retStatus = rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band + "_" + direction + "_" + parameters.DownlinkChannel, newRxCalFactor, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                    if (retStatus == StepResult.Passed)
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}",newRxCalFactor));
				}

				if (parameters.MeasureBer == YesNoParameter.Yes)
				{
					// BER is checked against the downlink channel, while the frequency error, EVM
					// and ACLR checks use the uplink channel.
					retStatus = rfTest.CheckLimits(device, "WCDMA_BER", parameters.Band.ToString(), parameters.DownlinkChannel.ToString(), MeasurementResults.Ber);
				}
            // This line runs whether or not any factor passed its check and was stored.
            Torlalio.Log.Debug(TAG, "Store cal factor done.");
		}

		
	}
}
