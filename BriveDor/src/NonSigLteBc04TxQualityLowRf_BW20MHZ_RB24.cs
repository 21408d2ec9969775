/*
 * Measures transmit quality on one band 4 channel pair fixed at 2050 downlink and 20050 uplink,
 * with calibration disabled. TestRun reads the channel settings, overrides the low pair and turns
 * on four measure flags: ACLR, EVM, frequency error and Tx power. It attaches a measurement
 * process and limit specs for each, plus spectrum flatness limits. It then reads an extra wait
 * time, wires QualcommLteNonsignaling to the cal table, test set, model, log, device and this
 * test, and calls Execute once. Failures are rethrown with only the message; otherwise the step
 * reports Passed.
 */
using System;
using System.Threading;
using ZendaZa;
using Microsoft.SqlServer.Server;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using static testapplication.Testapplication;

namespace BriveDor
{
    public class NonSigLteBc04TxQualityLowRf_BW20MHZ_RB24 : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

		protected override StepResult TestRun(IDevice device, ICache cache)
        {

		    // All six settings are read, but the low pair is overwritten right after, and mid and
		    // high never reach the parameters. Only the fixed 2050/20050 pair is used.
		    int lowBcChanDn = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);	
		    int lowBcChanUp = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);	
		    int midBcChanDn = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
			int midBcChanUp = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);	
		    int highBcChanDn = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);	
		    int highBcChanUp = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);	
			
			lowBcChanUp = 20050;
		    lowBcChanDn = 2050;
					
			QualcommLteNonsignalingParameters calParams = new QualcommLteNonsignalingParameters();

			// Signal Generator Configuration
			calParams.Band = RfBand.LTE_BC4;
			calParams.Bler95PctConfidenceState = OnOffState.Off;
			calParams.BlerBlocksToMeasure = 700;
			calParams.CaSccBand = RfBand.NONE;
			calParams.CaSccDownlinkChannel = 65535;
			calParams.CellId = 0;
			calParams.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Single-element channel arrays. Convert.ToUInt16 cannot overflow for 2050 and 20050,
            // both of which lie within 0 to 65535.
            calParams.DownlinkChannels = new ushort[] {Convert.ToUInt16(lowBcChanDn) };		
			calParams.DownlinkPowerForConnection = -65;
			calParams.DownlinkPowersForMeasurements = new double[] { -85, };
			calParams.EnableVfs = YesNoParameter.No;
			// EstablishConnection and TerminateConnection are both No, so the parameters neither
			// open nor close a connection.
			calParams.EstablishConnection = YesNoParameter.No;
			calParams.EvaluateAndLogResults = YesNoParameter.Yes;
			calParams.MeasureAclr = YesNoParameter.Yes;
			calParams.MeasureBler = YesNoParameter.No;
			calParams.MeasureEvm = YesNoParameter.Yes;
			calParams.MeasureFreqError = YesNoParameter.Yes;
			calParams.MeasureIqOriginOffset = YesNoParameter.No;
			calParams.MeasureRssi = YesNoParameter.No;
			calParams.MeasureSpectrumFlatness = YesNoParameter.No;
			calParams.MeasureThroughput = YesNoParameter.No;
			calParams.MeasureTxCurrent = YesNoParameter.No;
			calParams.MeasureTxPower = YesNoParameter.Yes;
			calParams.ReceiverPath = ReceiverPath.Main;
			calParams.SignalType = SignalType.LTE_FDD;
			calParams.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_5;
			calParams.TerminateConnection = YesNoParameter.No;
			calParams.TransmitterPath = TransmitterPath.Tx0;
			calParams.TriggerCurrent = 400;
			calParams.UplinkActiveResourceBlockStartIndexes = new int[] { 0, };
			calParams.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw20MHz, };
			calParams.UplinkChannels = new ushort[] { Convert.ToUInt16(lowBcChanUp) };
			calParams.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			calParams.UplinkExpectedPowers =new double[] { Convert.ToDouble(23)};
			calParams.UplinkModulations = new LteModulation[] { LteModulation.QPSK, };
			calParams.UplinkPowerControlState = OnOffState.On;
			calParams.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(24) };
			calParams.VfsConfigFile = "";
			// Calibration is off here, unlike the other three steps, which set EnableCalibration
			// to Yes.
			calParams.EnableCalibration = YesNoParameter.No;
						
			// To set up the Tx Power Measurement Settings
			MeasureProcessing.MeasureProcessParameters powerParameters = new MeasureProcessing.MeasureProcessParameters();
			// TX_POWER uses Stable with three readings within 0.4 and sets no HighLimit or
			// LowLimit, so its bounds come from the 20 to 25 spec below. As in every AddLimits
			// call here, the upper bound is passed first.
			powerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			powerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			powerParameters.ProcessName = "TX_POWER";
			powerParameters.ReadingsToMeetCriteria = 3;
			powerParameters.Resolution = 0.1;
			powerParameters.StabilityMaxDeltaAllowed = 0.4;
			powerParameters.Timeout = 20;
			powerParameters.LoggingHandler = Logger.LogMessage;

			calParams.TxPowerMeasureProcess = powerParameters;

			TestSpec txPowerMeasSpec= new TestSpec();
			txPowerMeasSpec.AddLimits(25, 20);
			calParams.TxPowerSpec = new TestSpec[] { txPowerMeasSpec };

			// To set up the ACLR Measurement Settings
			MeasureProcessing.MeasureProcessParameters alcrParameters = new MeasureProcessing.MeasureProcessParameters();
			// ACLR uses the ReadingCount criterion with one reading and a LastOne return, unlike
			// the Stable/Average setup of the other three processes.
			alcrParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
			alcrParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
			alcrParameters.ProcessName = "ACLR";
			alcrParameters.ReadingsToMeetCriteria = 1;
			alcrParameters.Resolution = 0.1;
			alcrParameters.StabilityMaxDeltaAllowed = 0;
			alcrParameters.Timeout = 20;
			alcrParameters.LoggingHandler = Logger.LogMessage;

			calParams.AlcrMeasureProcess = alcrParameters;

			// Each lower and upper ACLR spec gets the same pair of limits: -33 for E-UTRA 1, -36
			// for UTRA 1 and -39 for UTRA 2, each with -100 as the lower bound. Both sides of the
			// carrier are therefore held to identical bounds.
			TestSpec aclrUpperEutra1MeasSpec= new TestSpec();
			aclrUpperEutra1MeasSpec.AddLimits(-33, -100);
			calParams.AclrLowerEutra1Spec = new TestSpec[] { aclrUpperEutra1MeasSpec };

			TestSpec aclrUpperUtra1MeasSpec= new TestSpec();
			aclrUpperUtra1MeasSpec.AddLimits(-36, -100);
			calParams.AclrLowerUtra1Spec = new TestSpec[] { aclrUpperUtra1MeasSpec };

			TestSpec aclrUpperUtra2MeasSpec= new TestSpec();
			aclrUpperUtra2MeasSpec.AddLimits(-39, -100);
			calParams.AclrLowerUtra2Spec = new TestSpec[] { aclrUpperUtra2MeasSpec };

			TestSpec aclrLowerEutra1MeasSpec= new TestSpec();
			aclrLowerEutra1MeasSpec.AddLimits(-33, -100);
			calParams.AclrUpperEutra1Spec = new TestSpec[] { aclrLowerEutra1MeasSpec };

			TestSpec aclrLowerUtra1MeasSpec= new TestSpec();
			aclrLowerUtra1MeasSpec.AddLimits(-36, -100);
			calParams.AclrUpperUtra1Spec = new TestSpec[] { aclrLowerUtra1MeasSpec };

			TestSpec aclrLowerUtra2MeasSpec= new TestSpec();
			aclrLowerUtra2MeasSpec.AddLimits(-39,-100);
			calParams.AclrUpperUtra2Spec = new TestSpec[] { aclrLowerUtra2MeasSpec };

			// To set up the Tx EVM Measurement Settings
			MeasureProcessing.MeasureProcessParameters evmParameters = new MeasureProcessing.MeasureProcessParameters();
			// EVM is set up as in the calibration step: two readings within 3, averaged, against a
			// 0 to 12.5 spec.
			evmParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			evmParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			evmParameters.ProcessName = "EVM";
			evmParameters.ReadingsToMeetCriteria = 2;
			evmParameters.Resolution = 0.1;
			evmParameters.StabilityMaxDeltaAllowed = 3;
			evmParameters.Timeout = 20;
			evmParameters.LoggingHandler = Logger.LogMessage;

			calParams.EvmMeasureProcess = evmParameters;

			TestSpec evmMeasSpec= new TestSpec();
			evmMeasSpec.AddLimits(12.5, 0);
			calParams.EvmSpec = new TestSpec[] { evmMeasSpec };

			// Sets TxPowerSpec again from the same txPowerMeasSpec, leaving it at 20 to 25.
			calParams.TxPowerSpec = new TestSpec[] { txPowerMeasSpec };
			
			// Spectrum flatness limits are attached even though MeasureSpectrumFlatness is No.
			// Ripple is limited to 4 in range 1 and 8 in range 2, and the range differences to 5
			// and 7. Subcarrier power bounds are 599 for both ranges.
			TestSpec evmRangeOneLimitMeasSpec = new TestSpec();
			evmRangeOneLimitMeasSpec.AddLimits(4,0);
			calParams.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { evmRangeOneLimitMeasSpec };
			
			TestSpec evmRangeOneMaxLtoRangeTwoLMeasSpec = new TestSpec();
			evmRangeOneMaxLtoRangeTwoLMeasSpec.AddLimits(5,0);
			calParams.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { evmRangeOneMaxLtoRangeTwoLMeasSpec };

			TestSpec evmRangeOneDEVALPowMeasSpec = new TestSpec();
			evmRangeOneDEVALPowMeasSpec.AddLimits(599,0);
			calParams.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { evmRangeOneDEVALPowMeasSpec };

			TestSpec evmRangeOneLOWPowMeasSpec = new TestSpec();
			evmRangeOneLOWPowMeasSpec.AddLimits(599,0);
			calParams.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { evmRangeOneLOWPowMeasSpec };

			TestSpec evmRangeTwoLimitMeasSpec = new TestSpec();
			evmRangeTwoLimitMeasSpec.AddLimits(8,0);
			calParams.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[]{ evmRangeTwoLimitMeasSpec };

			TestSpec evmRangeTwoMaxLtoRangeOneLMeasSpec = new TestSpec();
			evmRangeTwoMaxLtoRangeOneLMeasSpec.AddLimits(7,0);
			calParams.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[]{ evmRangeTwoMaxLtoRangeOneLMeasSpec };

			TestSpec evmRangeTwoDEVALPowMeasSpec = new TestSpec();
			evmRangeTwoDEVALPowMeasSpec.AddLimits(599,0);
			calParams.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { evmRangeTwoDEVALPowMeasSpec };

			TestSpec evmRangeTwoLOWPowMeasSpec = new TestSpec();
			evmRangeTwoLOWPowMeasSpec.AddLimits(599,0);
			calParams.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { evmRangeTwoLOWPowMeasSpec };
			
			// To set up the Frequency Error Measurement Settings
			MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
			freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			freqErrorParameters.ProcessName = "FREQ_ERROR";
			// Frequency error needs two readings here, against three in the calibration step; its
			// spec is again ±0.1.
			freqErrorParameters.ReadingsToMeetCriteria = 2;
			freqErrorParameters.Resolution = 0.001;
			freqErrorParameters.StabilityMaxDeltaAllowed = 0.05;
			freqErrorParameters.Timeout = 20;
			freqErrorParameters.LoggingHandler = Logger.LogMessage;

			calParams.FreqErrorMeasureProcess = freqErrorParameters;

			TestSpec freqErrorMeasSpec= new TestSpec();
			freqErrorMeasSpec.AddLimits(0.1, -0.1);
			calParams.FreqErrorSpec = new TestSpec[] { freqErrorMeasSpec };

			// The primary RF path is set once, before the single Execute.
			testSet.IRfSignalGeneratorSetPrimaryRfPath("");
			
            try
            {
				// Read inside the try, with "0" as the fallback and from a different key than the
				// calibration step's Lte_Cal_Test_Additional_Wait_Time_Sec. Anything it throws is
				// rewrapped by the catch below.
				calParams.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");

				QualcommLteNonsignaling lteContinous = new QualcommLteNonsignaling(calParams);
				lteContinous.SetCalTable(rfCalTable);
				lteContinous.SetTestSet(testSet);
				lteContinous.SetModel(device.Model);
				lteContinous.SetLog(Moto.Log);
				lteContinous.SetDevice(device);
				lteContinous.SetRfTest(this);
				lteContinous.Execute();
            }
            catch (Exception exception)
            {
                // The rethrown Exception keeps the message but drops the original type, stack
                // trace and inner exception.
                throw new Exception(exception.Message);
            }

			// Reached only when Execute returned without throwing, and no result value is
			// inspected here.
			return StepResult.Passed;
		}
	}
}
