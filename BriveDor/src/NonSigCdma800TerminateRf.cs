/*
 * Performs a single non-signaling CDMA step on the mid channel of cellular band BC0 with
 * TerminateConnection set and every measurement switched off, using a QualcommCdmaNonsignalingCal
 * runner. Unlike the quality steps, it has no retry loop and uses the pESN computed from the
 * serial number without consulting the cache. Any failure inside the try block is re-thrown, so
 * the step either returns Passed or throws.
 */
using System;
using System.Linq;
using ZendaZa;
using System.Windows.Forms;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
namespace BriveDor
{
    public class NonSigCdma800TerminateRf : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        
        protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
        {
            ZendaZa.StepResult result = StepResult.Unknown;

            // Same channel key and fallback, 358, as the mid quality step. A channel outside 0 to
            // 65535 makes Convert.ToUInt16 below throw OverflowException.
            int chan = GetDefault(device, "Cdma800_Mid_Channel", 358);
                 
            QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();

            parameters.AwgnState = OnOffState.Off;
            parameters.Band = RfBand.CELLULAR_BC0;
            parameters.Channels = new ushort[] { Convert.ToUInt16(chan) };
            parameters.DownlinkPowerForConnection = -70.0;
            // The downlink measurement power and expected uplink power are fixed here, not read
            // from device defaults.
            parameters.DownlinkPowersForMeasurements = new double[] { -104 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.ExpectedUplinkPower = 24;
            parameters.Fer95PctConfidenceState = OnOffState.On;
            parameters.FerFramesToMeasure = 1000;
            parameters.OcnsWalshCode = 53;
            parameters.PagingChLevel = -12.0;
            parameters.PilotChLevel = -7.0;
            parameters.SyncChLevel = -16.0;
            parameters.TrafficChLevel = -15.6;
            parameters.TrafficChWalshCode = 10;
            parameters.MeasureCodeDomainPower = YesNoParameter.No;
            parameters.MeasureFer = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSer = YesNoParameter.No;
            parameters.MeasureSplatter = YesNoParameter.No;
            parameters.MeasureTimeError = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.MeasureWaveformQuality = YesNoParameter.No;
            parameters.RadioConfiguration = CdmaRadioConfiguration.RC3;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parameters.Ser95PctConfidenceState = OnOffState.On;
            parameters.SerFramesToMeasure = 1000;
            // Every measurement flag above is No. The run exists to terminate the connection,
            // using power-control pattern Bit2 instead of Bit0.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.UplinkPowerControl = PowerControlBitsPattern.Bit2;
            parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
            parameters.ReversePowerControlState = OnOffState.On;
            parameters.EnableCalibration = YesNoParameter.No;
            parameters.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));
            
            try
            {
                string PEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", String.Format("Computed pESN (from MEID): {0}", PEsn));
                // Only the cal table, test set, model and pESN are set on this runner before
                // Execute.
                QualcommCdmaNonsignalingCal CdmaSig = new QualcommCdmaNonsignalingCal(parameters);
                CdmaSig.SetCalTable(rfCalTable);
                CdmaSig.SetTestSet(testSet);
                CdmaSig.SetModel(device.Model);
                CdmaSig.SetESN(PEsn);

                CdmaSig.Execute();
                result = StepResult.Passed;
            }
            catch (System.Exception ex)
            {
                // The new exception carries only the original message, so callers do not receive
                // the original exception type or stack trace.
                throw new Exception(ex.Message);
            }
            
            return result;
        }

    }
}
