/*
 * Checks WCDMA non-signaling Tx quality and Rx sensitivity one channel pair at a time, measuring
 * Tx power, frequency error, EVM, ACLR and BER at a single downlink level. TestRun first calls the
 * virtual WCDMA_Delta_Parameters_Setting, which loads the paired channel lists, creates the
 * parameters object and sets the band and measurement level. For each pair it then fills in the
 * remaining shared parameters, fixed Tx power and BER limits and the measurement-process settings,
 * and runs a new non-signaling executor. A failing pair is logged and not retried, and subclasses
 * change only the band, channel keys, fallback pairs and default level.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using Calc;
using System.Threading;
using System.Management;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
		public class NonSigWcdma_2100_TxQuality_RxSensitivity_Test : RfTest
		{
			/// <summary>
			/// Created in WCDMA_Delta_Parameters_Setting before the loop and reused for every pair;
			/// DownlinkPowersForMeasurements set there stays, while the other fields are rewritten
			/// on each pass.
			/// </summary>
			protected QualcommWcdmaNonsignalingParameters parameters;
			/// <summary>
			/// Paired with downlinkChannels by index; its length sets how many pairs run.
			/// </summary>
			protected int[] uplinkChannels;
			protected int[] downlinkChannels;

			/// <summary>
			/// Runtime type name, so log lines from a band subclass carry that subclass's name.
			/// </summary>
			protected string TAG
			{
				get
				{
					return this.GetType().FullName;
				}
			}
			/// <summary>
			/// Returns Failed if any pair's Execute throws, and Passed otherwise; unlike the
			/// channel-by-channel RSSI test, a failing pair is not run again and the loop moves on.
			/// </summary>
			protected override StepResult TestRun(IDevice device, ICache cache)
      {
        StepResult stepResult = StepResult.Passed;

        WCDMA_Delta_Parameters_Setting(device);

				// downlinkChannels is read with the same ch_idx, so it needs at least as many
				// entries as uplinkChannels.
				for (int ch_idx = 0; ch_idx < uplinkChannels.Length; ch_idx++) {

					parameters.DownlinkChannels = new ushort[1];
					parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[ch_idx]);
					parameters.UplinkChannels = new ushort[1];
					parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[ch_idx]);

					parameters.Ber95PctConfidenceState = OnOffState.On;
					parameters.BerBitsToMeasure = 10000;
					parameters.BerCoordination = EventCoordination.Synchronous;
					parameters.BetaC = 8;
					parameters.BetaD = 15;
					parameters.CpichLevel = -3.3;
					parameters.DownlinkPowerForConnection = -65.0;
					parameters.DpchChannelCode = 9;
					parameters.DpchLevel = -10.3;
					parameters.DpchType = WcdmaDpchType.P1A16Ksps;
					parameters.EnableVfs = YesNoParameter.No;
					// EstablishConnection and TerminateConnection are both No, so Execute neither
					// sets up nor drops a call; the Connect classes in this program set
					// EstablishConnection Yes and TerminateConnection No.
					parameters.EstablishConnection = YesNoParameter.No;
					parameters.EvaluateAndLogResults = YesNoParameter.Yes;
					parameters.ExpectedUplinkPower = 24.0;
					// Tx power, ACLR, EVM, frequency error and BER are measured here; RSSI,
					// inner-loop power, IQ and phase-error measurements are off.
					parameters.MeasureAclr = YesNoParameter.Yes;
					parameters.MeasureBer = YesNoParameter.Yes;
					parameters.MeasureEvm = YesNoParameter.Yes;
					parameters.MeasureFreqError = YesNoParameter.Yes;
					parameters.MeasureInnerLoopPower = YesNoParameter.No;
					parameters.MeasureIqImbalance = YesNoParameter.No;
					parameters.MeasureIqOriginOffset = YesNoParameter.No;
					parameters.MeasurePhaseError = YesNoParameter.No;
					parameters.MeasureRssi = YesNoParameter.No;
					parameters.MeasureTxPower = YesNoParameter.Yes;
					parameters.PccpchLevel = -8.3;
					parameters.PichLevel = -8.3;
					parameters.PowerControlAlgorithm = WcdmaPowerControlAlgorithm.Closed;
					parameters.PowerControlStepSize = WcdmaPowerControlStepSize.OneDecibel;
					parameters.ReceiverPath = ReceiverPath.Main;
					parameters.SccpchLevel = -5.3;
					parameters.SchLevel = -8.3;
					parameters.TerminateConnection = YesNoParameter.No;
					parameters.UplinkPowerControl = PowerControlBitsPattern.Normal;
					parameters.UplinkPowerControlState = OnOffState.On;
					parameters.AdditionalWaitTimeSec = Convert.ToDouble(GetDefault(device, "Wcdma_Test_Additional_Wait_Time_Sec", "0"));

					//Tx target power
					TestSpec TxPowerSpec = new TestSpec();
					// Same argument order as GetUSL, GetLSL in the channel-by-channel test: upper
					// limit 35, lower limit -55.
					TxPowerSpec.AddLimits(35, -55);
					parameters.TxPowerSpec = new TestSpec[1];
					parameters.TxPowerSpec[0] = TxPowerSpec;

					//Rx target power
					TestSpec testSpec = new TestSpec();
					// The lower limit is Double.MinValue, the most negative double, so in practice
					// only the 0.1 upper bound can fail the BER result.
					testSpec.AddLimits(0.1, Double.MinValue);
					parameters.BerSpec = new TestSpec[1];
					parameters.BerSpec[0] = testSpec;

					MeasureProcessing.MeasureProcessParameters txPowerMeasParams = new MeasureProcessing.MeasureProcessParameters();
					MeasureProcessing.MeasureProcessParameters freqErrorMeasParams = new MeasureProcessing.MeasureProcessParameters();
					MeasureProcessing.MeasureProcessParameters evmMeasParams = new MeasureProcessing.MeasureProcessParameters();
					MeasureProcessing.MeasureProcessParameters alcrMeasParams = new MeasureProcessing.MeasureProcessParameters();
					MeasureProcessing.MeasureProcessParameters RssiMeasParams = new MeasureProcessing.MeasureProcessParameters();
					//[050100] Modify for CMBPro3 equipmente support, AT#8010 and AT#8011.
					//AT#8010 - TX Power
					txPowerMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
					txPowerMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
					txPowerMeasParams.ProcessName = "TX_POWER";
					// Tx power needs 3 readings within 0.4 of each other and has a 10-second
					// timeout, compared with 2 readings and Timeout -1 in the channel-by-channel
					// test.
					txPowerMeasParams.ReadingsToMeetCriteria = 3;
					txPowerMeasParams.Resolution = 0.1;
					txPowerMeasParams.StabilityMaxDeltaAllowed = 0.4;
					txPowerMeasParams.Timeout = 10;		//the maximum allotted time in seconds to meet criteria		
					txPowerMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

					//AT#8011 - Power Frequency Error
					freqErrorMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
					freqErrorMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
					freqErrorMeasParams.ProcessName = "FREQ_ERR";
					freqErrorMeasParams.ReadingsToMeetCriteria = 3;
					freqErrorMeasParams.Resolution = 1;
					freqErrorMeasParams.StabilityMaxDeltaAllowed = 100;
					freqErrorMeasParams.Timeout = 10;		//the maximum allotted time in seconds to meet criteria		
					freqErrorMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


					//AT#8004
					evmMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
					evmMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
					evmMeasParams.ProcessName = "EVM";
					evmMeasParams.ReadingsToMeetCriteria = 3;
					evmMeasParams.Resolution = 1;
					evmMeasParams.StabilityMaxDeltaAllowed = 2;
					evmMeasParams.Timeout = 10;
					evmMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


					//AT#8007 
                    //Note: The ACLR setting needs 10s wait + 3 readings, need to increase test time.
					alcrMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
					alcrMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
					alcrMeasParams.ProcessName = "ACLR";
					alcrMeasParams.ReadingsToMeetCriteria = 3;
					alcrMeasParams.Resolution = 0.1;
					alcrMeasParams.StabilityMaxDeltaAllowed = 1;
					alcrMeasParams.Timeout = 10;
					alcrMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


					//AT#8003 
                    //note: E5515C does not support InSpec philosophy, it only supports stable.
					RssiMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
					RssiMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
					RssiMeasParams.ProcessName = "RSSI";
					RssiMeasParams.ReadingsToMeetCriteria = 3;
					RssiMeasParams.Resolution = 0.1;
					RssiMeasParams.StabilityMaxDeltaAllowed = 1;
					RssiMeasParams.Timeout = 10;
					RssiMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


					//-----TX
					parameters.TxPowerMeasureProcess = txPowerMeasParams;
					parameters.FreqErrorMeasureProcess = freqErrorMeasParams;
					parameters.EvmMeasureProcess = evmMeasParams;
					parameters.AlcrMeasureProcess = alcrMeasParams;

					//-----RX
					parameters.RssiMeasureProcess = RssiMeasParams;

					QualcommWcdmaNonsignaling wcdmaNonsignaling;
					try {
						// One executor per pair, all fed the same shared parameters object; every
						// setter runs before Execute.
						wcdmaNonsignaling = new QualcommWcdmaNonsignaling(parameters);
						wcdmaNonsignaling.SetCalTable(rfCalTable);
						wcdmaNonsignaling.SetTestSet(testSet);
						wcdmaNonsignaling.SetModel(device.Model);
						wcdmaNonsignaling.SetLog(Moto.Log);
                        wcdmaNonsignaling.SetDevice(device);
                        wcdmaNonsignaling.SetRfTest(this);


						wcdmaNonsignaling.Execute();
					}
					catch (Exception ex) {
						// Once set, Failed is never cleared, so a later passing pair does not
						// restore Passed.
						stepResult = StepResult.Failed;
						Moto.Log.Error(TAG, String.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[ch_idx], downlinkChannels[ch_idx]));
					}
				}

				return stepResult;
			}

			/// <summary>
			/// If either channel lookup throws, both lists fall back to three built-in pairs. The
			/// method then creates a fresh parameters object, sets the band and stores one
			/// measurement level read from the defaults.
			/// </summary>
			protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device) {
				try {
					GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
					GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out downlinkChannels);
				} catch (Exception) {
					Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					uplinkChannels = new int[]{ 9750, 9612, 9888 };

					// Each built-in downlink value is its uplink partner plus 950.
					downlinkChannels = new int[] { 10700, 10562, 10838 }; 
				}

				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC1;

				// The key is the band enum member's name plus _DownlinkPowerForMeasurements, so
				// renaming that member changes the key; -106.7 is passed as the default text.
				double downlinkPowerForMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-106.7");
				// Only one level, so sensitivity is checked at a single downlink power for each
				// pair.
				double[] downlinkPowersForMeasurements = new double[1] { downlinkPowerForMeasurements };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Differs from the base only in band BC2, the channel keys, the fallback pairs (downlink
		/// 400 above uplink) and the default level -104.7.
		/// </summary>
		public class NonSigWcdma_1900_TxQuality_RxSensitivity_Test : NonSigWcdma_2100_TxQuality_RxSensitivity_Test {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				try {
					GetDefault(device, "Wcdma_1900_Uplink_TestChannels", out uplinkChannels);
					GetDefault(device, "Wcdma_1900_Downlink_TestChannels", out downlinkChannels);
				} catch (Exception) {
					Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					uplinkChannels = new int[] {  9538, 9271, 9400 };  
					downlinkChannels = new int[] { 9938, 9671, 9800 };  

				}

				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC2;

                double downlinkPowerForMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-104.7");
				double[] downlinkPowersForMeasurements = new double[1] { downlinkPowerForMeasurements };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Band BC4 variant: fallback downlink values are 225 above uplink, and the default level
		/// is -106.7.
		/// </summary>
		public class NonSigWcdma_1700_TxQuality_RxSensitivity_Test : NonSigWcdma_2100_TxQuality_RxSensitivity_Test {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				try {
					GetDefault(device, "Wcdma_1700_Uplink_TestChannels", out uplinkChannels);
					GetDefault(device, "Wcdma_1700_Downlink_TestChannels", out downlinkChannels);
				} catch (Exception) {
					Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					uplinkChannels = new int[] { 1312, 1412, 1513 };   
					downlinkChannels = new int[] { 1537, 1637, 1738 }; 

				}

				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC4;

				double downlinkPowerForMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-106.7");
				double[] downlinkPowersForMeasurements = new double[1] { downlinkPowerForMeasurements };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

		/// <summary>
		/// Band BC8 variant: fallback downlink values are 225 above uplink, and the default level
		/// is -103.7.
		/// </summary>
		public class NonSigWcdma_900_TxQuality_RxSensitivity_Test : NonSigWcdma_2100_TxQuality_RxSensitivity_Test {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				try {
					GetDefault(device, "Wcdma_900_Uplink_TestChannels", out uplinkChannels);
					GetDefault(device, "Wcdma_900_Downlink_TestChannels", out downlinkChannels);
				} catch (Exception) {
					Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					uplinkChannels = new int[] { 2787, 2712, 2863};
					downlinkChannels = new int[] { 3012, 2937, 3088 };

				}

				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC8;
                double downlinkPowerForMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-103.7");
				double[] downlinkPowersForMeasurements = new double[1] { downlinkPowerForMeasurements };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

        /// <summary>
        /// Band BC5 variant: fallback downlink values are 225 above uplink, and the default level
        /// is -104.7.
        /// </summary>
        public class NonSigWcdma_850_TxQuality_RxSensitivity_Test : NonSigWcdma_2100_TxQuality_RxSensitivity_Test {
			protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
				try {
					GetDefault(device, "Wcdma_850_Uplink_TestChannels", out uplinkChannels);
					GetDefault(device, "Wcdma_850_Downlink_TestChannels", out downlinkChannels);
				} catch (Exception) {
					Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					uplinkChannels = new int[] {4233, 4133, 4184};
					downlinkChannels = new int[] {4458, 4358, 4409 }; 

				}

				parameters = new QualcommWcdmaNonsignalingParameters();

				//Band Setting
				parameters.Band = RfBand.WCDMA_BC5;

				double downlinkPowerForMeasurements = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", "-104.7");
				double[] downlinkPowersForMeasurements = new double[1] { downlinkPowerForMeasurements };
				parameters.DownlinkPowersForMeasurements = downlinkPowersForMeasurements;
			}
		}

	}
