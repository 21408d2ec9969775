/*
 * Sets up a band 13 connection on the mid channel pair and takes no measurement. TestRun reads the
 * two channels from device settings and fills one parameter set with connection on and every
 * measurement flag off. It points the signal generator at its primary path, then hands the
 * parameters to the plain runner, which gets its cal table, instrument, model, log, device and
 * this step before a single Execute. Exceptions from the runner come back as plain Exceptions
 * carrying only the message; otherwise the step returns Passed.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Band 13 step that only sets up a connection. Every measurement flag is off, so it passes
    /// when the runner completes without an exception.
    /// </summary>
    public class NonSigLteBc13ConnectRf : RfTest
    {
        /// <summary>
        /// Returns the full name of the runtime type, so a subclass gets its own name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Unlike the calibration step, this sets neither EnableCalibration nor
        /// AdditionalWaitTimeSec, so both keep whatever value a new parameter object starts with.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
             
            int channelm = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            int channelmuplink = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
                  
            QualcommLteNonsignalingParameters parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC13;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[1];
            // This conversion is outside the try, so an out-of-range channel setting throws
            // OverflowException without being rewrapped.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(channelm);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The -85 measurement power matches the transmit-quality step. The calibration step
            // uses -70.
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            // This is the only step of the three that establishes a connection.
            // TerminateConnection is No, so the connection is left up once the step ends.
            parameters.EstablishConnection = YesNoParameter.Yes;
            // Results evaluation is on even though every measurement flag below is off.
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
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(channelmuplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // The expected power of 24 is not checked against any limit here, because Tx power
            // measurement is off.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(24);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // Power control on, with 50 blocks from index 0, matches the values the calibration
            // step ends up with.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);            
            parameters.VfsConfigFile = "";
                       
            //Set TestSet to Main
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                                             
                 // This uses the plain runner, not the calibrating one, and it runs once.
                 QualcommLteNonsignaling myRf = new QualcommLteNonsignaling(parameters);
                 myRf.SetCalTable(rfCalTable);
                 myRf.SetTestSet(testSet);
                 myRf.SetModel(device.Model);
                 myRf.SetLog(Moto.Log);
                 myRf.SetDevice(device);
                 myRf.SetRfTest(this);

                 // Passed is returned only if this single Execute finishes without an exception.
                 myRf.Execute();
            }
            catch (Exception ex)
            {
                // Like the other two steps, this rethrows with the message alone.
                throw new Exception(ex.Message);
            }
                      
                      
            return ZendaZa.StepResult.Passed;
        }
    }
}
