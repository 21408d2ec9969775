/*
 * Brings up a band 4 connection on the mid channel pair only, with every measurement flag off.
 * TestRun reads the six channel settings, keeps just the mid downlink and uplink, sets
 * EstablishConnection to Yes and TerminateConnection to No, and runs one Execute. That Execute is
 * on QualcommLteNonsignaling, which takes the same setter sequence as the calibration step's
 * class. Failures are rethrown as a plain Exception carrying only the message; otherwise the step
 * reports Passed.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
	public class NonSigLteBc04MidConnectRf_BW20MHZ_RB24 : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

		protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Low and high settings are still read, but their results are dropped; only the mid
            // values feed the parameters.
            GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);	
            GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);	
		    int midBcChanDn = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);	
		    int midBcChanUp = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);	
            GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);	
            GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);
		
			QualcommLteNonsignalingParameters calParams = new QualcommLteNonsignalingParameters();

			// Signal Generator Configuration
			calParams.Band = RfBand.LTE_BC4;
			calParams.Bler95PctConfidenceState = OnOffState.Off;
			calParams.BlerBlocksToMeasure = 700;
			calParams.CaSccBand = RfBand.NONE;
			calParams.CaSccDownlinkChannel = 65535;
			calParams.CellId = 0;
			calParams.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
			// One-element channel arrays: with defaults, downlink 2175 and uplink 20175. The
			// conversion runs outside the try, so an out-of-range setting throws OverflowException
			// unwrapped.
			calParams.DownlinkChannels = new ushort[] {Convert.ToUInt16(midBcChanDn) };	
			calParams.DownlinkPowerForConnection = -65;
			calParams.DownlinkPowersForMeasurements = new double[] { -85, };
			calParams.EnableVfs = YesNoParameter.No;
			// The parameters ask for a connection to be opened, while TerminateConnection stays
			// No.
			calParams.EstablishConnection = YesNoParameter.Yes;
			calParams.EvaluateAndLogResults = YesNoParameter.Yes;
			calParams.MeasureAclr = YesNoParameter.No;
			calParams.MeasureBler = YesNoParameter.No;
			calParams.MeasureEvm = YesNoParameter.No;
			calParams.MeasureFreqError = YesNoParameter.No;
			calParams.MeasureIqOriginOffset = YesNoParameter.No;
			calParams.MeasureRssi = YesNoParameter.No;
			calParams.MeasureSpectrumFlatness = YesNoParameter.No;
			calParams.MeasureThroughput = YesNoParameter.No;
			calParams.MeasureTxCurrent = YesNoParameter.No;
			calParams.MeasureTxPower = YesNoParameter.No;
			calParams.ReceiverPath = ReceiverPath.Main;
			calParams.SignalType = SignalType.LTE_FDD;
			calParams.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_5;
			calParams.TerminateConnection = YesNoParameter.No;
			calParams.TransmitterPath = TransmitterPath.Tx0;
			calParams.TriggerCurrent = 400;
			calParams.UplinkActiveResourceBlockStartIndexes = new int[] { 0, };
			calParams.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw20MHz, };
			calParams.UplinkChannels = new ushort[] { Convert.ToUInt16(midBcChanUp) };
			calParams.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			// Expected uplink power is 24 here, against 23 in the calibration step's final
			// setting, the terminate step and the Tx quality step.
			calParams.UplinkExpectedPowers =new double[] { Convert.ToDouble(24)};
			calParams.UplinkModulations = new LteModulation[] { LteModulation.QPSK, };
			calParams.UplinkPowerControlState = OnOffState.On;
			calParams.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(24) };
			calParams.VfsConfigFile = "";
			calParams.EnableCalibration = YesNoParameter.Yes;
			
			testSet.IRfSignalGeneratorSetPrimaryRfPath("");
			
            try
            {
				// No measure process or spec is attached, which fits every Measure flag being No.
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
                throw new Exception(exception.Message);
            }

			// Reached only when Execute returned without throwing.
			return StepResult.Passed;
		}
	}
}
