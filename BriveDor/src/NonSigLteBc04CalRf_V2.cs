/*
 * Sets up and runs an LTE band 4 RF path calibration on three downlink/uplink channel pairs: mid
 * first, then low, then high. TestRun first calls the virtual Lte_Set_Parameters, which builds a
 * fresh parameters object in the protected field. It then adds a wait time and hands the
 * parameters, cal table, test set, model, log, device and this step to a _V2 cal instance. Finally
 * it calls Execute on that instance twice. The _V2 subclass overrides EvaluateAndLogResults to
 * turn the final RSSI and TX power readings into per-channel path-loss factors, check them against
 * the cal table's allowed range, and store them as comma-separated lines.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
	public class NonSigLteBc04CalRf_V2 : RfTest
    {
		#region Constants and Enums

		#endregion
		#region Private Data Members
        /// <summary>
        /// Filled by Lte_Set_Parameters and then modified and read in TestRun, so it is null until
        /// that method has run. Because it is protected, a subclass override of Lte_Set_Parameters
        /// can build or adjust it.
        /// </summary>
        protected QualcommLteNonsignalingParameters  parameters;
		/// <summary>
		/// Computed from GetType() on every read, so in a derived step it yields the derived
		/// class's full name rather than this one's.
		/// </summary>
		private string TAG
		{
			get { return GetType().FullName; }
		}

		#endregion

		#region IAutoMethod Members

		/// <summary>
		/// Order matters here: the parameters must be built before the wait time is written into
		/// them, and every setter must run before the first Execute.
		/// </summary>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
            // This call sits outside the try, so a failure while building parameters, such as a
            // channel too large for UInt16, propagates unchanged. Because the method is virtual, a
            // subclass can replace the whole parameter set, but any AdditionalWaitTimeSec it sets
            // is overwritten just below.
            Lte_Set_Parameters(device);
			// Run through the test case twice: it's possible to get through the first iteration
			// with a bad cal if the cal was off by slightly less than the hard coded limits
			// that determine whether to reset the power meter. The second iteration catches
			// this and allows the board to be programmed with probably better cal.
			testSet.IRfSignalGeneratorSetPrimaryRfPath(""); // Default Secondary Path for connection
			try
			{
                // The default is supplied as the string "1.5". It is written after
                // Lte_Set_Parameters, so it takes effect regardless of what that method set.
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.5");
                // EvaluateAndLogResults uses a cal table, the device's Model and an rfTest for
                // CheckLimits. The setters below hand in this step's table, the device and this
                // step before any Execute call.
                QualcommLteNonsignalingCal_V2 qualcommLteNonsignalingCal = new QualcommLteNonsignalingCal_V2(parameters);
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
				// This is the first pass; the second pass below reuses the same object and
				// parameters.
				qualcommLteNonsignalingCal.Execute();
				// Repeats the same primary-path call made before the first pass, so both passes
				// start from the same path call.
				testSet.IRfSignalGeneratorSetPrimaryRfPath(""); // Default Secondary Path for connection

				Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
				Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
				Torlalio.Log.Debug(DiagLogSection.RF_CAL, "Starting Second Iteration");
				Torlalio.Log.Debug(DiagLogSection.RF_CAL, "************************");
				// Runs the second pass with the same cal object; nothing between the two passes
				// alters the parameters.
				qualcommLteNonsignalingCal.Execute();
			}
			catch (System.Exception ex)
			{
				// A failure in setup of the cal object or in either pass is rethrown as a new
				// Exception carrying only the original message. The caller therefore gets the text
				// but neither the original exception type nor its stack trace.
				throw new System.Exception(ex.Message);
			}

			// Reached only when both passes returned without throwing; this method itself inspects
			// no measurement result.
			return StepResult.Passed;
		}

		#endregion

        // Set Parameters for LTE to cal.
        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            // Each channel comes from GetDefault under the shown key, with the literal as its
            // default. In each default pair the uplink is the downlink plus 18000 (2000/20000,
            // 2175/20175, 2350/20350). Every value must fit in 0 to 65535, or Convert.ToUInt16
            // below throws OverflowException.
            int iLowChanneldownlink = GetDefault(device,"Lte_Bc04_Low_Channel_Downlink",2000);
            int iLowChanneluplink = GetDefault(device,"Lte_Bc04_Low_Channel_Uplink",20000);
            int iMidChanneldownlink = GetDefault(device,"Lte_Bc04_Mid_Channel_Downlink",2175);
            int iMidChanneluplink = GetDefault(device,"Lte_Bc04_Mid_Channel_Uplink",20175);
            int iHighChanneldownlink = GetDefault(device,"Lte_Bc04_High_Channel_Downlink",2350);
            int iHighChanneluplink = GetDefault(device,"Lte_Bc04_High_Channel_Uplink",20350);

            // A new object is created on every call, so nothing from an earlier run carries over.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC4;
			parameters.Bler95PctConfidenceState = OnOffState.Off;
			parameters.BlerBlocksToMeasure = 700;
			parameters.CaSccBand = RfBand.NONE;
			parameters.CaSccDownlinkChannel = 65535;
			parameters.CellId = 0;
			parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
			parameters.DownlinkPowerForConnection = -65.0; // dBm;
			parameters.DownlinkPowersForMeasurements = new double[] { -70.0 }; // dBm;
			parameters.EnableVfs = YesNoParameter.No;
			parameters.EstablishConnection = YesNoParameter.No;
			parameters.EvaluateAndLogResults = YesNoParameter.Yes;
			parameters.MeasureAclr = YesNoParameter.No;
			parameters.MeasureBler = YesNoParameter.No;
			parameters.MeasureEvm = YesNoParameter.Yes;
			parameters.MeasureFreqError = YesNoParameter.Yes;
			parameters.MeasureIqOriginOffset = YesNoParameter.No;
			parameters.MeasureRssi = YesNoParameter.Yes;
			parameters.MeasureSpectrumFlatness = YesNoParameter.No;
			parameters.MeasureThroughput = YesNoParameter.No;
			parameters.MeasureTxCurrent = YesNoParameter.No;
			parameters.MeasureTxPower = YesNoParameter.Yes;
			parameters.ReceiverPath = ReceiverPath.Main;
			parameters.SignalType = SignalType.LTE_FDD;
			parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
			parameters.TerminateConnection = YesNoParameter.No;
			parameters.TransmitterPath = TransmitterPath.Tx0;
			parameters.TriggerCurrent = 400.0; // mA
			// These one-element arrays fix a single uplink configuration, and the [0] writes
			// further down depend on these lengths.
			parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
			parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
			parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			parameters.UplinkExpectedPowers = new double[] { 20.5 }; // dBm
			parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
			parameters.UplinkPowerControlState = OnOffState.Off;
			parameters.UplinkTotalActiveResourceBlocksArray = new int[] { 1 };
			parameters.VfsConfigFile = "";

			// From here on, earlier values are overwritten for the calibration run, and later
			// assignments win. The uplink expectation in effect is 23.0 dBm, not 20.5, and power
			// control ends up On rather than Off. EnableCalibration set to Yes is what lets
			// EvaluateAndLogResults compute and store factors.
			parameters.EnableCalibration = YesNoParameter.Yes;
			parameters.DownlinkPowersForMeasurements[0] = -70.0; // dBm;
			parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0); // dBm;
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
			parameters.UplinkPowerControlState = OnOffState.On;

			// Index 0 is mid, 1 is low and 2 is high, and the uplink array repeats that order.
			// Index i of both arrays therefore forms one pair, for example 2175 with 20175 by
			// default.
			parameters.DownlinkChannels = new UInt16[3];
			parameters.DownlinkChannels[0] = Convert.ToUInt16(iMidChanneldownlink);
			parameters.DownlinkChannels[1] = Convert.ToUInt16(iLowChanneldownlink);
			parameters.DownlinkChannels[2] = Convert.ToUInt16(iHighChanneldownlink);
			
			parameters.UplinkChannels = new UInt16[3];
			parameters.UplinkChannels[0] = Convert.ToUInt16(iMidChanneluplink);
			parameters.UplinkChannels[1] = Convert.ToUInt16(iLowChanneluplink);
			parameters.UplinkChannels[2] = Convert.ToUInt16(iHighChanneluplink);

			#region Cal Verify Limits - Optional
			// Calibration limits
			// After the cal routine for a given band completes, the stored cal factor values are checked to verify them.
			// It is expected to result in zero over the air path loss because the same source is used for the calibration measurement and the final measurement.
			parameters.CalLimitsAndTarget.CalibrationTolerance = 1.0;	// Desired calibration accuracy in dB
			parameters.CalLimitsAndTarget.DownlinkPowerForScpi = "ON";	// Turn on for Downlink calibration
			parameters.CalLimitsAndTarget.DesiredRxPower = 0.0;	// Desired RF power as measured by cmw500 receiver
			parameters.CalLimitsAndTarget.UplinkPowerForScpi = "ON";	// Turn on for Uplink calibration.
			#endregion

			//Add the additional test specs here defined as:
			MeasureProcessing.MeasureProcessParameters openLoopPowerMeasureProcesses = new MeasureProcessing.MeasureProcessParameters();
			MeasureProcessing.MeasureProcessParameters rssiMeasureProcesses = new MeasureProcessing.MeasureProcessParameters();
			MeasureProcessing.MeasureProcessParameters txFreqErrorMeasProcesses = new MeasureProcessing.MeasureProcessParameters();
			MeasureProcessing.MeasureProcessParameters evmMeasProcesses = new MeasureProcessing.MeasureProcessParameters();

			#region OpenLoopMeasureProcess
			// This process window of -70 to 40 is wider than the 15 to 26 TX power spec below. The
			// process is set to average, with 3 readings required, a 0.3 stability delta and a 5 s
			// timeout.
			openLoopPowerMeasureProcesses.HighLimit = 40.0;
			openLoopPowerMeasureProcesses.LowLimit = -70.0;
			openLoopPowerMeasureProcesses.MeasureCriteria = MeasureCriteria.StableInSpec;
			openLoopPowerMeasureProcesses.MeasureReturnType = MeasureReturnType.Average;
			openLoopPowerMeasureProcesses.ProcessName = "OPEN_LOOP_POWER";
			openLoopPowerMeasureProcesses.ReadingsToMeetCriteria = 3;
			openLoopPowerMeasureProcesses.Resolution = 0.1;
			openLoopPowerMeasureProcesses.StabilityMaxDeltaAllowed = 0.3;
			openLoopPowerMeasureProcesses.Timeout = 5.0;
			// Measurement log lines go to the application logger through this delegate, and each
			// of the four processes gets the same handler.
			openLoopPowerMeasureProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
			#endregion

			#region RSSI Measure Process
			// RSSI is bounded to -110 to -10 here, which is again looser than the spec below, with
			// a 1.0 stability delta.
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

			parameters.TxPowerMeasureProcess = openLoopPowerMeasureProcesses;
			parameters.RssiMeasureProcess = rssiMeasureProcesses;

			TestSpec rssiSpec0 = new TestSpec();
			// Every AddLimits call here passes the high limit first. The range -67 to -73 is the
			// -70 dBm downlink measurement power plus or minus 3.
			rssiSpec0.AddLimits(-67.0, -73.0);
			parameters.RssiSpec = new TestSpec[] {
				rssiSpec0
			};

			TestSpec txPowerSpec0 = new TestSpec();
			// Against the 23.0 dBm expected uplink power, this window allows 3 dB above and 8 dB
			// below.
			txPowerSpec0.AddLimits(26.0, 15.0);
			parameters.TxPowerSpec = new TestSpec[] {
                txPowerSpec0
            };
			#endregion

			#region Tx Quality Measure process
			// Uses Stable rather than StableInSpec and, unlike the two processes above, sets no
			// HighLimit or LowLimit. Resolution is 0.001 with a 20 s timeout.
			txFreqErrorMeasProcesses.MeasureCriteria = MeasureCriteria.Stable;
			txFreqErrorMeasProcesses.MeasureReturnType = MeasureReturnType.Average;
			txFreqErrorMeasProcesses.ProcessName = "FREQ_ERROR";
			txFreqErrorMeasProcesses.ReadingsToMeetCriteria = 3;
			txFreqErrorMeasProcesses.Resolution = 0.001;
			txFreqErrorMeasProcesses.StabilityMaxDeltaAllowed = 0.05;
			txFreqErrorMeasProcesses.Timeout = 20.0;
			txFreqErrorMeasProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

			parameters.FreqErrorMeasureProcess = txFreqErrorMeasProcesses;

			TestSpec freqErrorSpec0 = new TestSpec();
			// A window of 0.1 either side of zero.
			freqErrorSpec0.AddLimits(0.1, -0.1);
			parameters.FreqErrorSpec = new TestSpec[] {
				freqErrorSpec0
			};

			// EVM needs only 2 readings, with a loose 3.0 stability delta and a 20 s timeout.
			evmMeasProcesses.MeasureCriteria = MeasureCriteria.Stable;
			evmMeasProcesses.MeasureReturnType = MeasureReturnType.Average;
			evmMeasProcesses.ProcessName = "EVM";
			evmMeasProcesses.ReadingsToMeetCriteria = 2;
			evmMeasProcesses.Resolution = 0.1;
			evmMeasProcesses.StabilityMaxDeltaAllowed = 3.0;
			evmMeasProcesses.Timeout = 20.0;
			evmMeasProcesses.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

			parameters.EvmMeasureProcess = evmMeasProcesses;

			TestSpec evmSpec0 = new TestSpec();
			// EVM must lie between 0.0 and an upper limit of 12.5.
			evmSpec0.AddLimits(12.5, 0.0);
			parameters.EvmSpec = new TestSpec[] {
				evmSpec0
			};
			#endregion
		}		
    }

    /// <summary>
    /// The subclass's only change to its base is the EvaluateAndLogResults override; both
    /// calibration steps in this namespace construct it.
    /// </summary>
    class QualcommLteNonsignalingCal_V2 : QualcommLteNonsignaling
    {
        public QualcommLteNonsignalingCal_V2(QualcommLteNonsignalingParameters inputParameters) : base(inputParameters)
        {
        }

      
        public override void EvaluateAndLogResults()
        {
            Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "In EvaluateAndLogResults to store Cal factor.");
            // The block runs only if at least one direction is being measured and calibration is
            // enabled. Once inside, both the downlink and the uplink factors are computed, checked
            // and stored.
            if ( parameters.IsDownlinkBeingMeasured || parameters.IsUplinkBeingMeasured )
            {
                if ( parameters.EnableCalibration == YesNoParameter.Yes )
                {
                    double actualRxPower = Convert.ToDouble(RssiMeasureProcess.FinalMeasurement);
                    double actualTxPower = Convert.ToDouble(TxPowerMeasProcess.FinalMeasurement);
                    double downlinkExpectedPower = parameters.DownlinkPowerForMeasurements;
					
					// For example, a final RSSI of -71.2 dBm against the -70.0 dBm target gives
					// -1.2 dB.
					double calRxPathLoss = actualRxPower- downlinkExpectedPower; // Amount of loss in the RF cal path at this frequency
                    testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL RX Calibrate-Target = " + downlinkExpectedPower, TraceEventType.Information);
					testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL RX Meas = " + actualRxPower, TraceEventType.Information);
					testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL RX Calibrate-Calculated loss = " + calRxPathLoss, TraceEventType.Information);

					double uplinkExpectedPower = double.MinValue;
					double calTxPathLoss = double.MinValue;
                    uplinkExpectedPower = parameters.UplinkExpectedPower;	// dBm
                    // For example, 22.4 dBm measured against the 23.0 dBm target gives -0.6 dB.
                    calTxPathLoss = actualTxPower - uplinkExpectedPower;
                    testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL TX Calibrate-Target = " + uplinkExpectedPower, TraceEventType.Information);
                    testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL TX Meas = " + actualTxPower, TraceEventType.Information);
					testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, "FINAL TX Calibrate-Calculated loss = " + calTxPathLoss, TraceEventType.Information);
                    
                    double uplinkRfPath = double.MinValue;
                    double downlinkRfPath = double.MinValue;
                    // The lookups are not checked. If no factor is found, the ref value
                    // stays double.MinValue and is added into the sum below.
                    rfCalTable.GetCalFactor(strModel, SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), (int)parameters.DownlinkChannel, RfDirection.Downlink.ToString(), ref downlinkRfPath);
                    // The lookups use strModel, while the stored lines below are keyed with
                    // device.Model.
                    rfCalTable.GetCalFactor(strModel, SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), (int)parameters.UplinkChannel, RfDirection.Uplink.ToString(), ref uplinkRfPath);
                    // Each new factor is the existing table factor plus the fresh offset. With 0.5
                    // in the table and -1.2 measured, calInsss2 is -0.7; calInss2 is the uplink
                    // equivalent.
                    double calInsss2 = downlinkRfPath + calRxPathLoss;
                    double calInss2 = uplinkRfPath + calTxPathLoss;
                    testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, device.Model + "," + parameters.Band.ToString() + "," + "Downlink" + "," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", calInsss2), TraceEventType.Information);
                    // The unrounded value is checked under a name such as
                    // "Pathloss_For_LTE_BC4_Downlink_2175", and this check is made before the
                    // value is stored.
                    this.rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band.ToString() + "_" + "Downlink" + "_" + parameters.DownlinkChannel, calInsss2, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                    // Stores a line of model, band, direction, channel and the value rounded to
                    // two places, for example "<model>,LTE_BC4,Downlink,2175,-0.70".
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + "," + "Downlink" + "," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", calInsss2));

                    testapplication.Testapplication.Logger.LogMessage(logEquipName, DiagLogSection.RF_CAL, device.Model + "," + parameters.Band.ToString() + "," + "Uplink" + "," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", calInss2), TraceEventType.Information);
                    // Applies the same check to the uplink under a name such as
                    // "Pathloss_For_LTE_BC4_Uplink_20175", then stores the value in the same
                    // five-field form.
                    this.rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band.ToString() + "_" + "Uplink" + "_" + parameters.UplinkChannel, calInss2, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + "," + "Uplink" + "," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", calInss2));
			
                }
            }
        }

    }
}
