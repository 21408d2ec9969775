/*
 * Runs the same non-signaling LTE band 4 transmit-quality check at the low channel pair.
 * Everything happens within TestRun: it reads the channel defaults, builds a local parameter
 * object with the flags, the measurement processes and the limit specs, and sets the primary RF
 * path. It then passes the parameters to a QualcommLteNonsignaling runner, wires the runner's
 * collaborators and calls Execute. The configuration lives in a local variable, so a subclass
 * cannot change it without overriding TestRun as a whole.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using System;

namespace BriveDor
{
	/// <summary>
	/// The low channel step; its measurement settings and limits match the high channel step and
	/// only the selected channel keys differ.
	/// </summary>
	public class NonSigLteBc04TxQualityLowRf : RfTest
	{

		/// <summary>
		/// Resolves to the runtime type's full name.
		/// </summary>
		private string TAG { get { return GetType().FullName; } }
		/// <summary>
		/// Parameter setup happens before the try, so a conversion failure here propagates
		/// unchanged instead of being rewrapped below.
		/// </summary>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			#region Initialize Parameters
            // Low channel defaults of 2000 for downlink and 20000 for uplink; only these two
            // values are passed on, and the mid and high values are only read.
            int lteBc04LowChannelDownlink = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int lteBc04LowChannelUplink = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            int lteBc04MidChannelDownlink = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int lteBc04MidChannelUplink = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            int lteBc04HighChannelDownlink = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int lteBc04HighChannelUplink = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);

			// A local variable built anew on each run, so no state is kept between runs or shared
			// with other instances.
			var parameters = new QualcommLteNonsignalingParameters();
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
			// Convert.ToUInt16 throws OverflowException when a device default falls outside 0 to
			// 65535. The default 2000 converts directly.
			parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(lteBc04LowChannelDownlink) };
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
			// The default uplink value of 20000 fits in a ushort and converts without loss.
			parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(lteBc04LowChannelUplink) };
			parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
			parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
			parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
			//VFS------------------------------------------------------------------------------------------------
			parameters.VfsConfigFile = "";
			//UPLINK---------------------------------------------------------------------------------------------
			parameters.EnableCalibration = YesNoParameter.No;

			// Set before the runner is created, so the runner receives the wait time with the rest
			// of the parameters. The string "0" is the fallback value.
			parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");

			//TEST SPEC------------------------------------------------------------------------------------------
			MeasureProcessParameters mProcessParameters;

			// Each measurement kind gets its own MeasureProcessParameters object; the variable is
			// reassigned and never mutated after its object has been stored.
			mProcessParameters = new MeasureProcessParameters();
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
			// The TX power window of 20 to 25 brackets the expected uplink power of 23.
			ts.AddLimits(25, 20);
			parameters.TxPowerSpec = new TestSpec[] { ts };

			mProcessParameters = new MeasureProcessParameters();
			// ACLR takes a single reading by count and returns the last one, with a zero stability
			// delta.
			mProcessParameters.MeasureCriteria = MeasureCriteria.ReadingCount;
			mProcessParameters.MeasureReturnType = MeasureReturnType.LastOne;
			mProcessParameters.ProcessName = "ACLR";
			mProcessParameters.ReadingsToMeetCriteria = 1;
			mProcessParameters.Resolution = 0.1;
			mProcessParameters.StabilityMaxDeltaAllowed = 0;
			mProcessParameters.Timeout = 20;
			mProcessParameters.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

			parameters.AlcrMeasureProcess = mProcessParameters;

			ts = new TestSpec();
			// A fresh TestSpec for each ACLR limit keeps every spec array independent. The values
			// run from -33 to -39 as the upper figure, each with -100 as the lower.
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
			// EVM is accepted from 0 up to 12.5.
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
			// Frequency error must fall within ±0.1, which is coarser than its 0.001 resolution.
			ts.AddLimits(.1, -.1);
			parameters.FreqErrorSpec = new TestSpec[] { ts };
			#endregion 

			((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");

			try
			{
				// The runner is built only after every parameter has been assigned above.
				QualcommLteNonsignaling nonsig = new QualcommLteNonsignaling(parameters);

				nonsig.SetCalTable(rfCalTable);
				nonsig.SetTestSet(testSet);
				nonsig.SetModel(device.Model);
				nonsig.SetLog(Moto.Log);
				nonsig.SetDevice(device);
				nonsig.SetRfTest(this);
				// All collaborators are set before this call, which performs the measurements.
				nonsig.Execute();


			}
			catch (Exception ex)
			{
				// Only the message text survives; callers lose the original exception type and its
				// inner exception.
				throw new Exception(ex.Message);
			}

			// Returned whenever Execute finishes without throwing.
			return StepResult.Passed;

		}
	}
}
