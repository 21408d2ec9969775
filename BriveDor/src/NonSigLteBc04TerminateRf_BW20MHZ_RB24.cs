/*
 * Closes out a band 4 session on the mid channel pair. The parameters mirror the connect step, but
 * with EstablishConnection No, TerminateConnection Yes and expected uplink power 23. TestRun reads
 * all six channel settings, uses only the mid pair and runs one Execute on
 * QualcommLteNonsignaling. After Execute succeeds it sets the cleanupTasks entry "unsuspend" to
 * null and reports Passed. A thrown failure is rewrapped as a plain Exception holding only the
 * message, and the cleanup entry is then left untouched.
 */
using System;
using ZendaZa;
using Microsoft.SqlServer.Server;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    public class NonSigLteBc04TerminateRf_BW20MHZ_RB24 : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

		protected override StepResult TestRun(IDevice device, ICache cache)
        {
		    // Only the mid pair of these six values reaches the parameters; with defaults, 2175
		    // downlink and 20175 uplink.
		    int lowBcChanDn = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);	
		    int lowBcChanUp = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);	
			int midBcChanDn = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
			int midBcChanUp = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);	
		    int highBcChanDn = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);	
		    int highBcChanUp = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);	

			QualcommLteNonsignalingParameters calParams = new QualcommLteNonsignalingParameters();

			// Signal Generator Configuration
			calParams.Band = RfBand.LTE_BC4;
			calParams.Bler95PctConfidenceState = OnOffState.Off;
			calParams.BlerBlocksToMeasure = 700;
			calParams.CaSccBand = RfBand.NONE;
			calParams.CaSccDownlinkChannel = 65535;
			calParams.CellId = 0;
			calParams.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
			calParams.DownlinkChannels = new ushort[] {Convert.ToUInt16(midBcChanDn) };
			calParams.DownlinkPowerForConnection = -65;
			calParams.DownlinkPowersForMeasurements = new double[] { -85, };
			calParams.EnableVfs = YesNoParameter.No;
			// The connection flags are the reverse of the connect step's: no new connection is
			// requested, and TerminateConnection below is Yes.
			calParams.EstablishConnection = YesNoParameter.No;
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
			// Every Measure flag is No, and no measure process or spec is attached.
			calParams.MeasureTxPower = YesNoParameter.No;
			calParams.ReceiverPath = ReceiverPath.Main;
			calParams.SignalType = SignalType.LTE_FDD;
			calParams.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_5;
			calParams.TerminateConnection = YesNoParameter.Yes;
			calParams.TransmitterPath = TransmitterPath.Tx0;
			calParams.TriggerCurrent = 400;
			calParams.UplinkActiveResourceBlockStartIndexes = new int[] { 0, };
			calParams.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw20MHz, };
			calParams.UplinkChannels = new ushort[] { Convert.ToUInt16(midBcChanUp) };
			calParams.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
			calParams.UplinkExpectedPowers =new double[] { Convert.ToDouble(23)};
			calParams.UplinkModulations = new LteModulation[] { LteModulation.QPSK, };
			calParams.UplinkPowerControlState = OnOffState.On;
			calParams.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(24) };
			calParams.VfsConfigFile = "";

			// Calibration is enabled here, as in the connect and calibration steps.
			calParams.EnableCalibration = YesNoParameter.Yes;

			testSet.IRfSignalGeneratorSetPrimaryRfPath("");
			
            try
            {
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

			// Runs only after Execute returned normally and assigns null under the "unsuspend" key
			// of the inherited cleanupTasks.
			cleanupTasks["unsuspend"] = null;

			return StepResult.Passed;
		}
	}
	
}
