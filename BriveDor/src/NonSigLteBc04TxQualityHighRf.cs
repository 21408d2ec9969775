/*
 * Runs a non-signaling LTE band 4 transmit-quality check at the high channel pair and returns
 * Passed once the measurement run completes. TestRun first calls the virtual Lte_Set_Parameters,
 * which builds a fresh parameter object with the channels, control flags, measurement-process
 * settings and limit specs. It then adds the extra wait time and passes that object to a
 * QualcommLteNonsignaling runner. The runner is wired to the cal table, test set, model, log,
 * device and this test before Execute is called. Subclasses can change the configuration by
 * overriding Lte_Set_Parameters, because it writes to the protected parameters field that TestRun
 * reads.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using System;

namespace BriveDor
{
	/// <summary>
	/// The test step for band 4 at the high channel; the high channel values are read from device
	/// defaults, so a device can move the tested channels without code changes.
	/// </summary>
	public class NonSigLteBc04TxQualityHighRf : RfTest
	{
		/// <summary>
		/// Filled by Lte_Set_Parameters and then read by TestRun, so it is null until
		/// Lte_Set_Parameters has run at least once.
		/// </summary>
		protected QualcommLteNonsignalingParameters parameters;
		
		/// <summary>
		/// Uses the runtime type, so a subclass reports its own full name rather than this class's.
		/// </summary>
		private string TAG { get { return GetType().FullName; } }
		/// <summary>
		/// Order matters: parameters must exist before AdditionalWaitTimeSec is written, and every
		/// Set call must precede Execute.
		/// </summary>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// Must run first; it replaces the parameters field with a new object, so an override
			// that never assigns it leaves parameters null and the next write inside the try
			// fails.
			Lte_Set_Parameters(device);
			
			((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");

			try
			{
				// Set after Lte_Set_Parameters, so an override cannot lose this value. The string
				// default "0" applies when the device has no entry for this key.
				parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");
				// The runner receives the parameter object as it stands at this point, including
				// the wait time set just above.
				QualcommLteNonsignaling nonsig = new QualcommLteNonsignaling(parameters);

				// Each collaborator the runner needs is injected here; Execute is the last call,
				// so all of these are in place before any measurement starts.
				nonsig.SetCalTable(rfCalTable);
				nonsig.SetTestSet(testSet);
				nonsig.SetModel(device.Model);
				nonsig.SetLog(Moto.Log);
				nonsig.SetDevice(device);
				nonsig.SetRfTest(this);
				// This call does the measuring; the result of this method depends only on whether
				// it throws.
				nonsig.Execute();


			}
			catch (Exception ex)
			{
				// Rethrows a new plain Exception built from the message text only, so callers see
				// neither the original exception type nor its inner exception.
				throw new Exception(ex.Message);
			}

			// Passed is returned whenever no exception escapes; this method has no other return
			// path.
			return StepResult.Passed;

		}

        /// <summary>
        /// Reads all six band 4 channel defaults, but only the high downlink and uplink values
        /// reach the parameters. Overrides must assign the parameters field.
        /// </summary>
        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            int lteBc04LowChannelDownlink = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int lteBc04LowChannelUplink = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            int lteBc04MidChannelDownlink = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int lteBc04MidChannelUplink = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            int lteBc04HighChannelDownlink = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int lteBc04HighChannelUplink = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);




            #region Initialize Parameters
            // A new object on each call, so settings from an earlier run cannot carry over.
            parameters = new QualcommLteNonsignalingParameters();
            //BASIC----------------------------------------------------------------------------------------------
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC4;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;				// 0 - 503
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            //CONTROL--------------------------------------------------------------------------------------------
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            //DOWNLINK-------------------------------------------------------------------------------------------
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException for values above 65535 or below zero. The
            // default 2350 becomes ushort 2350. This runs outside TestRun's try, so such a failure
            // is not rewrapped.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(lteBc04HighChannelDownlink) };
            parameters.DownlinkPowerForConnection = -65.00;
            parameters.DownlinkPowersForMeasurements = new double[] { -85.00 };
            //BLER MEASUREMENT-----------------------------------------------------------------------------------
            parameters.MeasureBler = YesNoParameter.No;
            parameters.BlerBlocksToMeasure = 700;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            //VFS------------------------------------------------------------------------------------------------
            parameters.EnableVfs = YesNoParameter.No;
            //UPLINK---------------------------------------------------------------------------------------------
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            // The uplink channel uses the same conversion. The default 20350 fits in a ushort.
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(lteBc04HighChannelUplink) };
            // An expected uplink power of 23.0, which lies inside the TX power limits of 20 and 25
            // set below.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            //VFS------------------------------------------------------------------------------------------------
            parameters.VfsConfigFile = "";
            //UPLINK---------------------------------------------------------------------------------------------
            parameters.EnableCalibration = YesNoParameter.No;

            //TEST SPEC------------------------------------------------------------------------------------------
            MeasureProcessParameters mProcessParameters;

            // A separate MeasureProcessParameters object is created for each measurement kind, so
            // the TX power, ACLR, EVM and frequency-error settings do not share state.
            mProcessParameters = new MeasureProcessParameters();
            // TX power uses the Stable criterion with 3 readings, a maximum delta of 0.4 and an
            // averaged result, within a 20 timeout.
            mProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            mProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            mProcessParameters.ProcessName = "TX_POWER";
            mProcessParameters.ReadingsToMeetCriteria = 3;
            mProcessParameters.Resolution = 0.1;
            mProcessParameters.StabilityMaxDeltaAllowed = 0.4;
            mProcessParameters.Timeout = 20;
            mProcessParameters.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = mProcessParameters;


            TestSpec ts;
            ts = new TestSpec();
            // In every AddLimits call in this file the first argument is the larger value; here 25
            // and 20 bracket the expected 23.
            ts.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[] { ts };

            mProcessParameters = new MeasureProcessParameters();
            // ACLR takes one reading by count and returns the last reading, so no stability delta
            // is needed and it is set to 0.
            mProcessParameters.MeasureCriteria = MeasureCriteria.ReadingCount;
            mProcessParameters.MeasureReturnType = MeasureReturnType.LastOne;
            mProcessParameters.ProcessName = "ACLR";
            mProcessParameters.ReadingsToMeetCriteria = 1;
            mProcessParameters.Resolution = 0.1;
            mProcessParameters.StabilityMaxDeltaAllowed = 0;
            mProcessParameters.Timeout = 20;
            mProcessParameters.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.AlcrMeasureProcess = mProcessParameters;

            // A new TestSpec is made before each AddLimits call. Reusing one instance would make
            // several spec arrays point to the same object, so later limits would change earlier
            // specs.
            ts = new TestSpec();
            ts.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { ts };

            mProcessParameters = new MeasureProcessParameters();
            // EVM uses the Stable criterion with 2 readings and allows a delta of 3, a looser
            // setting than TX power's 0.4.
            mProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            mProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            mProcessParameters.ProcessName = "EVM";
            mProcessParameters.ReadingsToMeetCriteria = 2;
            mProcessParameters.Resolution = 0.1;
            mProcessParameters.StabilityMaxDeltaAllowed = 3;
            mProcessParameters.Timeout = 20;
            mProcessParameters.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.EvmMeasureProcess = mProcessParameters;

            ts = new TestSpec();
            ts.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(4, 0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(5, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(8, 0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(7, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { ts };

            ts = new TestSpec();
            ts.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { ts };

            mProcessParameters = new MeasureProcessParameters();
            // Frequency error uses a resolution of 0.001 and a maximum delta of 0.05. Both are
            // finer than the ±0.1 limit window set below.
            mProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            mProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            mProcessParameters.ProcessName = "FREQ_ERROR";
            mProcessParameters.ReadingsToMeetCriteria = 2;
            mProcessParameters.Resolution = 0.001;
            mProcessParameters.StabilityMaxDeltaAllowed = 0.05;
            mProcessParameters.Timeout = 20;
            mProcessParameters.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.FreqErrorMeasureProcess = mProcessParameters;

            ts = new TestSpec();
            // The limits are symmetric around zero, from -0.1 to 0.1.
            ts.AddLimits(.1, -.1);
            parameters.FreqErrorSpec = new TestSpec[] { ts };
            #endregion 
        }
    }
}
