/*
 * Overrides result evaluation for a Qualcomm CDMA non-signaling test. It writes the final Tx power
 * and RSSI measurements of the current step to the debug log, labelled by band, channel and
 * downlink level.
 */
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    public class QualcommCdmaNonsignaling_RssiVadilate : QualcommCdmaNonsignaling
    {
        public QualcommCdmaNonsignaling_RssiVadilate(QualcommCdmaNonsignalingParameters inputParameters)
          : base(inputParameters)
        {

        }

        /// <summary>
        /// Each measurement is logged only when its Yes/No flag is set. The labels use the band and
        /// channel from the shared parameters, and the values come from the measurement processes'
        /// FinalMeasurement.
        /// </summary>
        public override void EvaluateAndLogResults()
        {
            ZendaZa.StepResult retVal = StepResult.Passed;

            int currentChannelInList = parameters.ChannelIndex;
            int totalDownlinkPowerLevelsBeingMeasured = parameters.DownlinkPowersForMeasurements.Length;
            int currentDownlinkPowerInList = parameters.DownlinkPowerIndex;


            if (parameters.MeasureTxPower == YesNoParameter.Yes)
            {
                // The open-loop process is labelled with a turnaround value rather than the raw
                // downlink level.
                if (parameters.TxPowerMeasureProcess.ProcessName == "OPEN_LOOP_POWER")
                {
                    // The band's open-loop constant minus the current downlink level. For example,
                    // if the constant were -70 and the level -60 dBm, the label would read 10dBm.
                    double turnAround = Conversion.GetCdmaOpenLoopTurnAroundConstant(parameters.Band) - parameters.DownlinkPowerForMeasurements;
                    Log.Debug("EvaluateAndLogResults", parameters.Band.ToString() + "_OPEN_LOOP_POWER_AT_" + turnAround.ToString() + "dBm_CH" + parameters.Channel.ToString() + " Measurement: " + this.TxPowerMeasProcess.FinalMeasurement.ToString());
                }
                else
                {
                    Log.Debug("EvaluateAndLogResults", parameters.Band.ToString() + "_TX_POWER_CH" + parameters.Channel.ToString() + " Measurement: " + this.TxPowerMeasProcess.FinalMeasurement.ToString());
                }

            }


            if (parameters.MeasureRssi == YesNoParameter.Yes)
            {
                // This reads the level at DownlinkPowerIndex, so an index past the end of the
                // array puts double.MinValue into the label.
                double downlinkPowerForMeasurement = parameters.DownlinkPowerForMeasurements;
                Log.Debug("EvaluateAndLogResults", parameters.Band.ToString() + "_RSSI_AT_" + downlinkPowerForMeasurement.ToString()
                   + "dBm_CH" + parameters.Channel.ToString() + " Measurement: " + this.RssiMeasureProcess.FinalMeasurement.ToString());
            }


            if (retVal != StepResult.Passed)
            {
                throw new TestApplicationException(TestAppErrorCode.UnhandledExceptionError, "Failed during Check Limits", System.Diagnostics.TraceEventType.Error);
            }
        }

    }
}
