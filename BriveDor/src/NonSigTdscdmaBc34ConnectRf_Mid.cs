/*
 * Runs one non-signaling TD-SCDMA connect step for band BC34 on a single channel. TestRun first
 * calls the overridable delta method, which builds a fresh parameter set holding the band, the
 * channels and the downlink power. It then adds the shared connection settings and passes those
 * parameters, the cal table, the test set, the model, the log and the device to a Qualcomm
 * non-signaling test object, which it executes. A subclass can change the band and channel by
 * overriding only the delta method.
 */
namespace BriveDor
{
    using System;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;

    /// <summary>
    /// This step should be used for BC34 chamber pass.
    /// Primary test: Nonsignal
    /// Test station fixture: RF Lab Nonsignal for Mid channel
    /// </summary>
    public class NonSigTdscdmaBc34ConnectRf_Mid : RfTest
    {
        /// <summary>
        /// Replaced on every run by the delta method, so it holds no values from an earlier step.
        /// </summary>
        protected QualcommTdscdmaNonsignalingParameters parameters;

        private string TAG
        {
            get 
            {
                // Uses the runtime type, so a subclass instance reports the subclass name.
                return GetType().FullName;
            }
        }

        /// <summary>
        /// This function will run for each step
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Must come first because it creates a new parameter object; any settings made before
            // this call would be lost.
            Tdscdma_Delta_Parameters_Setting(device);

            parameters.Ber95PctConfidenceState = OnOffState.On;
            parameters.BerBitsToMeasure = 10000;
            parameters.BerCoordination = EventCoordination.Asynchronous;
            parameters.ClpcPowerSegment = TdscdmaClosedLoopPowerSegment.Both;
            parameters.ClpcStartPower = 0;
            parameters.ClpcStopPower = 0;
            parameters.DoRxSensitivityLevelSearch = YesNoParameter.No;
            parameters.DownlinkPowerForConnection = -65; //Just do nominal
            parameters.DownlinkTimeslot = TdscdmaTimeslot.Ts4;
            // TestLoop1 is mapped to the RMC TestLoop1 type when the physical channel is set up.
            parameters.DpchType = TdscdmaChannelType.TestLoop1;
            parameters.DuplexSwitchPointTimeslot = TdscdmaTimeslot.Ts2;
            parameters.DutReportLogging = OnOffState.Off;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.ExpectedUplinkPowers = new double[1] { 24 }; //Give plenty of power differential for ACLR measurement
            // MeasureRssi and MeasureBer are both No, so MeasureDownlinkRxQuality runs neither
            // RSSI nor BER.
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBer = YesNoParameter.No;
            parameters.MeasureClosedLoopPower = YesNoParameter.No;
            parameters.MeasureCodeDomainPower = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqImbalance = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasurePhaseError = YesNoParameter.No;
            parameters.MeasurePowerVsTime = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.PowerControlStepSize = TdscdmaPowerControlStepSize.OneDb;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.TerminateConnection = YesNoParameter.No;
            // With the state Off and AllUpCommands, ConfigureUplinkPower selects open-loop mode
            // with a power level of 30.
            parameters.UplinkPowerControl = PowerControlBitsPattern.AllUpCommands; // With open loop, this sets mode at 30dBm
            parameters.UplinkPowerControlState = OnOffState.Off;
            // Both timeslots are cast to byte for the RMC setup command.
            parameters.UplinkTimeslot = TdscdmaTimeslot.Ts2;

            try
            {
                // Create and init the QualcommTdscdmaNonsignaling test with the TDSCDMA equipment and parameters
                QualcommTdscdmaNonsignaling testClass = new QualcommTdscdmaNonsignaling(parameters);
                testClass.SetCalTable(rfCalTable);

                testClass.SetTestSet(testSet);
                testClass.SetModel(device.Model);
                testClass.SetLog(Moto.Log);
                testClass.SetDevice(device);

                testClass.SetRfTest(this);
                testClass.Execute();
            }
            catch (Exception ex)
            {
                // Only the message is passed on; the inner exception's type and stack trace are
                // not kept.
                throw new Exception(ex.Message);
            }
            // Returned whenever Execute completes without throwing.
            return StepResult.Passed;
        }

        protected virtual void Tdscdma_Delta_Parameters_Setting(IDevice device)
        {
            parameters = new QualcommTdscdmaNonsignalingParameters();
            parameters.Band = RfBand.TDSCDMA_BC34;
            parameters.DownlinkChannels = new ushort[1];
            // Convert.ToUInt16 throws for values outside 0–65535. 10088 is in range, and the
            // uplink uses the same single channel.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(10088);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(10088);
            parameters.DownlinkPowersForMeasurements = new double[1] { -65 };
        }
    }
}
