/*
 * Sets up and runs an LTE band 13 RF path calibration on one downlink/uplink channel pair, by
 * default 5230/23230. Unlike the band 4 step, TestRun builds the parameters object as a local,
 * including the wait time, so no subclass hook can change it. It then hands the parameters, cal
 * table, test set, model, log, device and this step to the _V2 cal class and calls Execute twice.
 * That class's EvaluateAndLogResults override computes, checks and stores the downlink and uplink
 * path-loss factors.
 */
using System;
using ZendaZa;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc13CalRf_V2 : RfTest
    {
	    #region Constants and Enums

	    #endregion
	    #region Private Data Members

	    /// <summary>
	    /// Reads GetType() on each access, so a derived class gets its own full name.
	    /// </summary>
	    private string TAG
	    {
		    get { return GetType().FullName; }
	    }

	    #endregion

	    #region IAutoMethod Members

	    /// <summary>
	    /// All parameter setup runs before the try, so a failure there propagates unchanged, while
	    /// failures from the cal object are rewrapped. One example is a channel too large for
	    /// UInt16.
	    /// </summary>
	    protected override StepResult TestRun(IDevice device, ICache cache)
	    {
		    //Add the testvariants here
		    int MidChanneldownlink = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
		    // The uplink default is the downlink plus 18000. Whatever GetDefault returns must fit
		    // in 0 to 65535 for the UInt16 conversion below.
		    int MidChanneluplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);

		    // A local built fresh on each run, so nothing outside this method can adjust it before
		    // Execute.
		    QualcommLteNonsignalingParameters qualcommLteNonsignalingParameters = new QualcommLteNonsignalingParameters();
		    qualcommLteNonsignalingParameters.Band = RfBand.LTE_BC13;
		    qualcommLteNonsignalingParameters.Bler95PctConfidenceState = OnOffState.Off;
		    qualcommLteNonsignalingParameters.BlerBlocksToMeasure = 700;
		    qualcommLteNonsignalingParameters.CaSccBand = RfBand.NONE;
		    qualcommLteNonsignalingParameters.CaSccDownlinkChannel = 65535;
		    qualcommLteNonsignalingParameters.CellId = 0;
		    qualcommLteNonsignalingParameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
		    qualcommLteNonsignalingParameters.DownlinkPowerForConnection = -65.0; // dBm;
		    qualcommLteNonsignalingParameters.DownlinkPowersForMeasurements = new double[] { -70.0 }; // dBm;
		    qualcommLteNonsignalingParameters.EnableVfs = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.EstablishConnection = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.EvaluateAndLogResults = YesNoParameter.Yes;
		    qualcommLteNonsignalingParameters.MeasureAclr = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureBler = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureEvm = YesNoParameter.Yes;
		    qualcommLteNonsignalingParameters.MeasureFreqError = YesNoParameter.Yes;
		    qualcommLteNonsignalingParameters.MeasureIqOriginOffset = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureRssi = YesNoParameter.Yes;
		    qualcommLteNonsignalingParameters.MeasureSpectrumFlatness = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureThroughput = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureTxCurrent = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.MeasureTxPower = YesNoParameter.Yes;
		    qualcommLteNonsignalingParameters.ReceiverPath = ReceiverPath.Main;
		    qualcommLteNonsignalingParameters.SignalType = SignalType.LTE_FDD;
		    qualcommLteNonsignalingParameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
		    qualcommLteNonsignalingParameters.TerminateConnection = YesNoParameter.No;
		    qualcommLteNonsignalingParameters.TransmitterPath = TransmitterPath.Tx0;
		    qualcommLteNonsignalingParameters.TriggerCurrent = 400.0; // mA
		    qualcommLteNonsignalingParameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
		    qualcommLteNonsignalingParameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
		    qualcommLteNonsignalingParameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
		    // These arrays are allocated with length 1 and default zeros, and the [0] writes below
		    // fill them. The expected uplink power stays 0.0 until it is set to 23.0, and the
		    // resource-block count stays 0 until it is set to 50.
		    qualcommLteNonsignalingParameters.UplinkExpectedPowers = new double[1];
		    qualcommLteNonsignalingParameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
		    qualcommLteNonsignalingParameters.UplinkTotalActiveResourceBlocksArray = new int[1];
		    qualcommLteNonsignalingParameters.VfsConfigFile = "";

		    qualcommLteNonsignalingParameters.EnableCalibration = YesNoParameter.Yes;
		    // Set here as part of the parameter build, with "1.5" passed as a string default, so
		    // it is in place before the cal object exists.
		    qualcommLteNonsignalingParameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.5");
		    qualcommLteNonsignalingParameters.DownlinkPowersForMeasurements[0] = -70.0; // dBm;
		    qualcommLteNonsignalingParameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
		    qualcommLteNonsignalingParameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
		    qualcommLteNonsignalingParameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
		    // Power control is set On only here, with no earlier Off assignment.
		    qualcommLteNonsignalingParameters.UplinkPowerControlState = OnOffState.On;

		    // These are one-element arrays, so each pass covers only the mid channel pair, with
		    // index 0 of both arrays forming that pair.
		    qualcommLteNonsignalingParameters.DownlinkChannels = new UInt16[1];
		    qualcommLteNonsignalingParameters.DownlinkChannels[0] = Convert.ToUInt16(MidChanneldownlink);
		    qualcommLteNonsignalingParameters.UplinkChannels = new UInt16[1];
		    qualcommLteNonsignalingParameters.UplinkChannels[0] = Convert.ToUInt16(MidChanneluplink);

		    #region Cal Verify Limits - Optional
		    // Calibration limits
		    // After the cal routine for a given band completes, the stored cal factor values are checked to verify them.
		    // It is expected to result in zero over the air path loss because the same source is used for the calibration measurement and the final measurement.
		    qualcommLteNonsignalingParameters.CalLimitsAndTarget.CalibrationTolerance = 1.0;    // Desired calibration accuracy in dB
		    qualcommLteNonsignalingParameters.CalLimitsAndTarget.DownlinkPowerForScpi = "ON";   // Turn on for Downlink calibration
		    qualcommLteNonsignalingParameters.CalLimitsAndTarget.DesiredRxPower = 0.0;  // Desired RF power as measured by cmw500 receiver
		    qualcommLteNonsignalingParameters.CalLimitsAndTarget.UplinkPowerForScpi = "ON"; // Turn on for Uplink calibration.
		    #endregion

		    //Add the additional test specs here defined as:
		    MeasureProcessing.MeasureProcessParameters openLoopPowerMeasureProcesses = new MeasureProcessing.MeasureProcessParameters();
		    MeasureProcessing.MeasureProcessParameters rssiMeasureProcesses = new MeasureProcessing.MeasureProcessParameters();
		    MeasureProcessing.MeasureProcessParameters txFreqErrorMeasProcesses = new MeasureProcessing.MeasureProcessParameters();
		    MeasureProcessing.MeasureProcessParameters evmMeasProcesses = new MeasureProcessing.MeasureProcessParameters();

		    #region OpenLoopMeasureProcess
		    // This process window of -70 to 40 is wider than the 15 to 26 TX power spec below. The
		    // process averages, with 3 readings required, a 0.3 stability delta and a 5 s timeout.
		    openLoopPowerMeasureProcesses.HighLimit = 40.0;
		    openLoopPowerMeasureProcesses.LowLimit = -70.0;
		    openLoopPowerMeasureProcesses.MeasureCriteria = MeasureCriteria.StableInSpec;
		    openLoopPowerMeasureProcesses.MeasureReturnType = MeasureReturnType.Average;
		    openLoopPowerMeasureProcesses.ProcessName = "OPEN_LOOP_POWER";
		    openLoopPowerMeasureProcesses.ReadingsToMeetCriteria = 3;
		    openLoopPowerMeasureProcesses.Resolution = 0.1;
		    openLoopPowerMeasureProcesses.StabilityMaxDeltaAllowed = 0.3;
		    openLoopPowerMeasureProcesses.Timeout = 5.0;
		    // Logging from each measure process is routed to the application logger through this
		    // delegate.
		    openLoopPowerMeasureProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
		    #endregion

		    #region RSSI Measure Process
		    // RSSI is bounded to -110 to -10, with a 1.0 stability delta.
		    rssiMeasureProcesses.HighLimit = -10.0;
		    rssiMeasureProcesses.LowLimit = -110.0;
		    rssiMeasureProcesses.MeasureCriteria = MeasureCriteria.StableInSpec;
		    rssiMeasureProcesses.MeasureReturnType = MeasureReturnType.Average;
		    rssiMeasureProcesses.ProcessName = "RSSI";
		    rssiMeasureProcesses.ReadingsToMeetCriteria = 3;
		    rssiMeasureProcesses.Resolution = 0.1;
		    rssiMeasureProcesses.StabilityMaxDeltaAllowed = 1.0;
		    rssiMeasureProcesses.Timeout = 5.0;
		    rssiMeasureProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

		    qualcommLteNonsignalingParameters.TxPowerMeasureProcess = openLoopPowerMeasureProcesses;
		    qualcommLteNonsignalingParameters.RssiMeasureProcess = rssiMeasureProcesses;

		    TestSpec rssiSpec0 = new TestSpec();
		    // The high limit comes first: -67 to -73 is the -70 dBm measurement power plus or
		    // minus 3.
		    rssiSpec0.AddLimits(-67.0, -73.0);
		    qualcommLteNonsignalingParameters.RssiSpec = new TestSpec[] {
			    rssiSpec0
		    };

		    TestSpec txPowerSpec0 = new TestSpec();
		    // Against the 23.0 dBm expected uplink power, this allows 3 dB above and 8 dB below.
		    txPowerSpec0.AddLimits(26.0, 15.0);
		    qualcommLteNonsignalingParameters.TxPowerSpec = new TestSpec[] {
			    txPowerSpec0
		    };
		    #endregion

		    #region Tx Quality Measure process
		    // Uses Stable rather than StableInSpec and sets no HighLimit or LowLimit. Resolution
		    // is 0.001 with a 20 s timeout.
		    txFreqErrorMeasProcesses.MeasureCriteria = MeasureCriteria.Stable;
		    txFreqErrorMeasProcesses.MeasureReturnType = MeasureReturnType.Average;
		    txFreqErrorMeasProcesses.ProcessName = "FREQ_ERROR";
		    txFreqErrorMeasProcesses.ReadingsToMeetCriteria = 3;
		    txFreqErrorMeasProcesses.Resolution = 0.001;
		    txFreqErrorMeasProcesses.StabilityMaxDeltaAllowed = 0.05;
		    txFreqErrorMeasProcesses.Timeout = 20.0;
		    txFreqErrorMeasProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

		    qualcommLteNonsignalingParameters.FreqErrorMeasureProcess = txFreqErrorMeasProcesses;

		    TestSpec freqErrorSpec0 = new TestSpec();
		    // A window of 0.1 either side of zero.
		    freqErrorSpec0.AddLimits(0.1, -0.1);
		    qualcommLteNonsignalingParameters.FreqErrorSpec = new TestSpec[] {
			    freqErrorSpec0
		    };

		    evmMeasProcesses.MeasureCriteria = MeasureCriteria.Stable;
		    evmMeasProcesses.MeasureReturnType = MeasureReturnType.Average;
		    evmMeasProcesses.ProcessName = "EVM";
		    // Two readings with a stability delta of 3.0.
		    evmMeasProcesses.ReadingsToMeetCriteria = 2;
		    evmMeasProcesses.Resolution = 0.1;
		    evmMeasProcesses.StabilityMaxDeltaAllowed = 3.0;
		    evmMeasProcesses.Timeout = 20.0;
		    evmMeasProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

		    qualcommLteNonsignalingParameters.EvmMeasureProcess = evmMeasProcesses;

		    TestSpec evmSpec0 = new TestSpec();
		    // EVM must lie between 0.0 and 12.5.
		    evmSpec0.AddLimits(12.5, 0.0);
		    qualcommLteNonsignalingParameters.EvmSpec = new TestSpec[] {
			    evmSpec0
		    };
		    #endregion

		    // Run through the test case twice: it's possible to get through the first iteration
		    // with a bad cal if the cal was off by slightly less than the hard coded limits
		    // that determine whether to reset the power meter. The second iteration catches
		    // this and allows the board to be programmed with probably better cal.
		    testSet.IRfSignalGeneratorSetPrimaryRfPath(""); // Default Secondary Path for connection
		    try
		    {
				// The cal object receives the finished parameters. Every setter below runs before
				// the first Execute, supplying the cal table, the device and this step, which
				// EvaluateAndLogResults uses.
				QualcommLteNonsignalingCal_V2 qualcommLteNonsignalingCal = new QualcommLteNonsignalingCal_V2(qualcommLteNonsignalingParameters);
				qualcommLteNonsignalingCal.SetCalTable(rfCalTable);
				qualcommLteNonsignalingCal.SetTestSet(testSet);
				qualcommLteNonsignalingCal.SetModel(device.Model);
				qualcommLteNonsignalingCal.SetLog(Torlalio.Log);
				qualcommLteNonsignalingCal.SetDevice(device);
			    qualcommLteNonsignalingCal.SetRfTest(this);

			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "Starting First Iteration");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    qualcommLteNonsignalingCal.Execute();
			    // Repeats the path call made before the first pass, so both passes start from the
			    // same call.
			    testSet.IRfSignalGeneratorSetPrimaryRfPath(""); // Default Secondary Path for connection

			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "Starting Second Iteration");
			    Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
			    // Runs the second pass on the same object with unchanged parameters.
			    qualcommLteNonsignalingCal.Execute();
		    }
		    catch (System.Exception ex)
		    {
			    // Rethrown as a new Exception carrying only the message, so the original type and
			    // stack trace are not passed on.
			    throw new System.Exception(ex.Message);
		    }

		    // Returned only when both passes completed without throwing; no measurement result is
		    // inspected here.
		    return StepResult.Passed;
	    }

	    #endregion

    }	
}
