/*
 * Runs an LTE band 4 calibration pass on three channel pairs through QualcommLteNonsignalingCal.
 * TestRun reads channel numbers from device settings and fills one
 * QualcommLteNonsignalingParameters object with signal, power and measurement settings. It
 * attaches measurement-process settings and limit specs for Tx power, RSSI, frequency error and
 * EVM. It then wires the cal object to the cal table, test set, model, log, device and this test.
 * Execute runs twice on that same object and parameters, with the primary RF path set before each
 * run, and the step reports Passed unless something throws.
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
    public class NonSigLteBc04CalRf_BW20MHZ_RB24 : RfTest
    {
        /// <summary>
        /// Evaluates to the full name of the runtime type, so a subclass reports its own name
        /// rather than this class's.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

		protected override StepResult TestRun(IDevice device, ICache cache)
        {
		    // GetDefault reads each channel from the device's settings by key and falls back to
		    // the third argument. Each uplink default is its downlink default plus 18000, for
		    // example 2175 and 20175.
		    int lowBcChanDn = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);	
		    int lowBcChanUp = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);	
		    int midBcChanDn = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);	
		    int midBcChanUp = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);	
		    int highBcChanDn = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);	
		    int highBcChanUp = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);

		    // The low pair is then pinned to 2050/20050, so whatever the Lte_Bc04_Low_* settings
		    // return is replaced before use. Mid and high still follow the settings.
		    lowBcChanDn = 2050;
		    lowBcChanUp = 20050;

			QualcommLteNonsignalingParameters calParams = new QualcommLteNonsignalingParameters();
			// Signal Generator Configuration
			calParams.Band = RfBand.LTE_BC4;
			calParams.Bler95PctConfidenceState = OnOffState.Off;
			calParams.BlerBlocksToMeasure = 700;
			calParams.CaSccBand = RfBand.NONE;
			calParams.CaSccDownlinkChannel = 65535;
			calParams.CellId = 0;
			calParams.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
			// Channels go in the order mid, low, high, and UplinkChannels below uses the same
			// order, so entries pair up by index: with defaults, 2175/20175, 2050/20050,
			// 2350/20350. Convert.ToUInt16 throws OverflowException for a setting outside 0 to
			// 65535, and that happens outside the try, so it is not rewrapped.
			calParams.DownlinkChannels = new ushort[] {Convert.ToUInt16(midBcChanDn), 
				Convert.ToUInt16(lowBcChanDn), 
				Convert.ToUInt16(highBcChanDn), };
			calParams.DownlinkPowerForConnection = -65;
			calParams.DownlinkPowersForMeasurements = new double[] { -70, };
			calParams.EnableVfs = YesNoParameter.No;
			// EstablishConnection here and TerminateConnection below are both No, so these
			// parameters ask neither to open nor to close a connection.
			calParams.EstablishConnection = YesNoParameter.No;
			calParams.EvaluateAndLogResults = YesNoParameter.Yes;
			calParams.MeasureAclr = YesNoParameter.No;
			calParams.MeasureBler = YesNoParameter.No;
			// Only four measure flags are Yes (EVM, frequency error, RSSI and Tx power), matching
			// the four process and spec groups attached further down.
			calParams.MeasureEvm = YesNoParameter.Yes;
			calParams.MeasureFreqError = YesNoParameter.Yes;
			calParams.MeasureIqOriginOffset = YesNoParameter.No;
			calParams.MeasureRssi = YesNoParameter.Yes;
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
			calParams.UplinkChannels = new ushort[] { Convert.ToUInt16(midBcChanUp),
				 Convert.ToUInt16(lowBcChanUp),
				Convert.ToUInt16(highBcChanUp) };
				
			calParams.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			calParams.UplinkExpectedPowers =new double[] { Convert.ToDouble(20.5)};
			calParams.UplinkModulations = new LteModulation[] { LteModulation.QPSK, };
			calParams.UplinkPowerControlState = OnOffState.Off;
			calParams.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(24) };
			calParams.VfsConfigFile = "";
			calParams.EnableCalibration = YesNoParameter.Yes;
			
			// Read from the Lte_Cal_Test_Additional_Wait_Time_Sec setting with "1.5" as the
			// fallback.
			calParams.AdditionalWaitTimeSec = GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.5");
			
			// These assignments replace earlier ones, and the last write is what the cal object
			// receives. Downlink measurement power goes from -70 to -85, expected uplink power
			// from 20.5 to 23, and power control from Off to On. The RB count 24 and start index 0
			// are set again to the same values.
			calParams.DownlinkPowersForMeasurements = new double[] { -85, };
			calParams.UplinkExpectedPowers = new double[] { Convert.ToDouble(23)};
			calParams.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(24) };
			calParams.UplinkActiveResourceBlockStartIndexes = new int[] { 0, };
			calParams.UplinkPowerControlState = OnOffState.On;
						
			// To set up the Tx Power Measurement Settings
			MeasureProcessing.MeasureProcessParameters powerParameters = new MeasureProcessing.MeasureProcessParameters();
			// OPEN_LOOP_POWER uses a -70 to 40 window, far wider than the 15 to 26 Tx power spec
			// below. It needs three readings within 0.3 and returns their average, with a timeout
			// of 5 against 20 for frequency error and EVM.
			powerParameters.HighLimit = 40;
			powerParameters.LowLimit = -70;
			powerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
			powerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			powerParameters.ProcessName = "OPEN_LOOP_POWER";
			powerParameters.ReadingsToMeetCriteria = 3;
			powerParameters.Resolution = 0.1;
			powerParameters.StabilityMaxDeltaAllowed = 0.3;
			powerParameters.Timeout = 5;
			powerParameters.LoggingHandler = Logger.LogMessage;
			
			// To set up the RSSI Measurement Settings
			MeasureProcessing.MeasureProcessParameters rssiParameters = new MeasureProcessing.MeasureProcessParameters();
			// RSSI uses a -110 to -10 window and tolerates a delta of 1, looser than the 0.3 used
			// for power.
			rssiParameters.HighLimit = -10;
			rssiParameters.LowLimit = -110;
			rssiParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
			rssiParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			rssiParameters.ProcessName = "RSSI";
			rssiParameters.ReadingsToMeetCriteria = 3;
			rssiParameters.Resolution = 0.1;
			rssiParameters.StabilityMaxDeltaAllowed = 1;
			rssiParameters.Timeout = 5;
			rssiParameters.LoggingHandler = Logger.LogMessage;

			calParams.TxPowerMeasureProcess = powerParameters;
			calParams.RssiMeasureProcess = rssiParameters;

			TestSpec rssiMeasSpec= new TestSpec();
			// AddLimits receives the larger bound first in every call in this file, so the RSSI
			// spec spans -73 to -67, a band 6 wide centred on -70.
			rssiMeasSpec.AddLimits(-67, -73);
			calParams.RssiSpec = new TestSpec[] { rssiMeasSpec };

			TestSpec txPowerMeasSpec= new TestSpec();
			txPowerMeasSpec.AddLimits(26, 15);
			calParams.TxPowerSpec = new TestSpec[] { txPowerMeasSpec };
			
			// To set up the Frequency Error Measurement Settings
			MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
			// Frequency error and EVM set no HighLimit or LowLimit and use Stable rather than
			// StableInSpec, so their bounds come only from the specs: ±0.1 for frequency error and
			// 0 to 12.5 for EVM.
			freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			freqErrorParameters.ProcessName = "FREQ_ERROR";
			freqErrorParameters.ReadingsToMeetCriteria = 3;
			freqErrorParameters.Resolution = 0.001;
			freqErrorParameters.StabilityMaxDeltaAllowed = 0.05;
			freqErrorParameters.Timeout = 20;
			freqErrorParameters.LoggingHandler = Logger.LogMessage;

			calParams.FreqErrorMeasureProcess = freqErrorParameters;

			TestSpec freqErrorMeasSpec= new TestSpec();
			freqErrorMeasSpec.AddLimits(0.1, -0.1);
			calParams.FreqErrorSpec = new TestSpec[] { freqErrorMeasSpec };

			// To set up the Tx EVM Measurement Settings
			MeasureProcessing.MeasureProcessParameters evmParameters = new MeasureProcessing.MeasureProcessParameters();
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
			// Sets TxPowerSpec again from the same txPowerMeasSpec, so it stays at 15 to 26.
			calParams.TxPowerSpec = new TestSpec[] { txPowerMeasSpec };
			
			testSet.IRfSignalGeneratorSetPrimaryRfPath(""); 

			try
            {
				// All setters run before Execute, and nothing in calParams changes between the two
				// runs below, so both use identical channels, powers and limits.
				QualcommLteNonsignalingCal lteContinous = new QualcommLteNonsignalingCal(calParams);
				lteContinous.SetCalTable(rfCalTable);
				lteContinous.SetTestSet(testSet);
				lteContinous.SetModel(device.Model);
				lteContinous.SetLog(Moto.Log);
				lteContinous.SetDevice(device);
				lteContinous.SetRfTest(this);

				Moto.Log.Debug("RF_CAL", "************************");
				Moto.Log.Debug("RF_CAL", "************************");
				Moto.Log.Debug("RF_CAL", "Starting First Iteration");
				Moto.Log.Debug("RF_CAL", "************************");
				lteContinous.Execute();
				
				// Repeats the path call made before the first run, so the second run starts from
				// the same call sequence.
				testSet.IRfSignalGeneratorSetPrimaryRfPath("");
				
				Moto.Log.Debug("RF_CAL", "************************");
				Moto.Log.Debug("RF_CAL", "************************");
				Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
				Moto.Log.Debug("RF_CAL", "************************");
				// The second Execute repeats the pass over all three channel pairs. An exception
				// from either run skips the rest and reaches the catch.
				lteContinous.Execute();
				
            }
            catch (Exception exception)
            {
                // Only the message is carried over. The new Exception has neither the original
                // type nor its stack trace nor an inner exception.
                throw new Exception(exception.Message);
            }

			// Reached only when both Execute calls returned without throwing, and no result value
			// is inspected here.
			return StepResult.Passed;
		}
	}
}
