/*
 * Runs an LTE band 4 non-signaling connection step on the device at the mid channel pair. TestRun
 * first has the virtual Lte_Set_Parameters build the parameter set into the shared protected
 * field. It then passes an empty string to the signal generator's primary RF path setter. Next it
 * gives the parameters, cal table, test set, model, log, device and this test to a
 * QualcommLteNonsignaling runner and executes it. Errors from the runner come back as a plain
 * Exception; otherwise the step reports Passed.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigLteBc04MidConnectRf : RfTest
    {
        /// <summary>
        /// Stays null until Lte_Set_Parameters runs, so an override of that method must assign it
        /// before TestRun builds the runner.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters = null;

        private string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // This runs before the try block, so any exception from building the parameters
            // reaches the caller with its original type.
            Lte_Set_Parameters(device);

            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                QualcommLteNonsignaling NonsigLte = new QualcommLteNonsignaling(parameters);
                NonsigLte.SetCalTable(rfCalTable);
                NonsigLte.SetTestSet(testSet);
                NonsigLte.SetModel(device.Model);
                NonsigLte.SetLog(Moto.Log);
                NonsigLte.SetDevice(device);
                NonsigLte.SetRfTest(this);
                testapplication.Testapplication tm = new testapplication.Testapplication();
                NonsigLte.Execute();
            }
            catch (Exception e)
            {
                // Callers receive a base Exception that carries only the original message, without
                // the original type or an inner exception.
                throw new Exception(e.Message);
            }
            return ZendaZa.StepResult.Passed;
        }

        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is read per device through GetDefault, with the given fallback. Only
            // the mid pair is used below, so with no overrides the downlink is 2175 and the uplink
            // is 20175.
            int lowDownlinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int lowUplinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            int midDownlinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int midUplinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink",20175);
            int highDownlinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int highUplinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);
            // create parameters
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC4;                 //LteBand
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException for a configured value outside 0 to 65535,
            // such as -1.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(midDownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65.0;
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 };
            parameters.EnableVfs = YesNoParameter.No;
            // Connection is requested while every Measure flag below is No, so this configuration
            // connects without measuring.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            // The uplink arrays are parallel with one entry each: start index 0, 10 MHz bandwidth,
            // the mid channel, expected power 24, QPSK and 50 active resource blocks.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(midUplinkChannel) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(24) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
        }
    }
}
