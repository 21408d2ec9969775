/*
 * Sets up and runs a TDSCDMA band 34 non-signaling step whose only action is to end a connection.
 * Every measurement flag is off, no connection is established, and termination is on. TestRun
 * first calls the band hook to build a fresh parameter set, then adds the shared settings. It
 * hands the result to the non-signaling runner and reports Passed if the runner returns.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    public class NonSigTdscdmaBc34DisConnectRf : NonSigTdscdmaBc34ConnectRf_Mid
    {
        /// <summary>
        /// Reads the runtime type, so a subclass instance gives the subclass's full name rather
        /// than this class's.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            //设置结构体参数
            Tdscdma_Delta_Parameters_Setting(device);

            parameters.Ber95PctConfidenceState = OnOffState.On;

            parameters.BerBitsToMeasure = 10000;

            parameters.BerCoordination = EventCoordination.Asynchronous;

            parameters.ClpcPowerSegment = TdscdmaClosedLoopPowerSegment.Segment1;

            parameters.ClpcStartPower = 0;

            parameters.ClpcStopPower = 0;

            parameters.DoRxSensitivityLevelSearch = YesNoParameter.No;

            parameters.DownlinkPowerForConnection = -65;

            parameters.DownlinkTimeslot = TdscdmaTimeslot.Ts4;

            parameters.DpchType = TdscdmaChannelType.Ts6;

            parameters.DuplexSwitchPointTimeslot = TdscdmaTimeslot.Ts2;

            parameters.DutReportLogging = OnOffState.Off;

            parameters.EnableVfs = YesNoParameter.No;

            // With TerminateConnection set to Yes further down, this makes the run tear down a
            // connection instead of opening one.
            parameters.EstablishConnection = YesNoParameter.No;

            // Holds one entry, like the single-element channel arrays the band hook builds.
            parameters.ExpectedUplinkPowers = new double[] { 24 };

            parameters.MeasureAclr = YesNoParameter.No;

            // All Measure flags in this block are No, so the runner takes no measurements.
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

            parameters.TerminateConnection = YesNoParameter.Yes;

            parameters.UplinkPowerControl = PowerControlBitsPattern.None;

            parameters.UplinkPowerControlState = OnOffState.Off;

            parameters.UplinkTimeslot = TdscdmaTimeslot.Ts2;

            try
            {
                // Each collaborator is passed in through a setter before Execute is called:
                // parameters, calibration table, test set, model, log, device and this step.
                QualcommTdscdmaNonsignaling m_Ns = new QualcommTdscdmaNonsignaling(parameters as QualcommTdscdmaNonsignalingParameters);
                m_Ns.SetCalTable(rfCalTable);
                m_Ns.SetTestSet(testSet);
                m_Ns.SetModel(device.Model);
                m_Ns.SetLog(Torlalio.Log);
                m_Ns.SetDevice(device);
                m_Ns.SetRfTest(this);
                m_Ns.Execute();
            }
            catch (Exception ex)
            {
                // A failure reaches the caller as a plain Exception carrying only the original
                // message, so this method never returns a failed result itself.
                throw new Exception(ex.Message);
            }

            // Reached only when Execute returns without throwing.
            return StepResult.Passed;
        }
        /// <summary>
        /// Band hook that creates a new parameter object for band 34, with downlink and uplink both
        /// on channel 10088 and one downlink measurement power of -65. Subclasses override it to
        /// change the band and channels.
        /// </summary>
        protected override void Tdscdma_Delta_Parameters_Setting(IDevice device)
        {
            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC34;

            parameters.DownlinkChannels = new ushort[1];

            parameters.UplinkChannels = new ushort[1];

            parameters.DownlinkChannels[0] = Convert.ToUInt16(10088);

            parameters.UplinkChannels[0] = Convert.ToUInt16(10088);

            parameters.DownlinkPowersForMeasurements = new double[1] { -65 };
        }
    }
}
