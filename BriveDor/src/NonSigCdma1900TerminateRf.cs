/*
 * Closes the CDMA 1900 non-signaling connection on the channel from the Cdma1900_Mid_Channel
 * setting. It does this by running QualcommCdmaNonsignalingCal once, with every measurement flag
 * off and TerminateConnection set to Yes. Unlike the quality steps, it has no retry loop, always
 * uses the computed pESN, and signals failure by throwing rather than by returning Failed.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    /// <summary>
    /// Terminates the CDMA 1900 non-signaling connection on the mid
    /// channel without taking any measurements.
    /// </summary>
    public class NonSigCdma1900TerminateRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Same setting and fallback as NonSigCdma1900QualityMidRf, so the connection is ended
            // on the channel that step measured. A value outside 0 to 65535 makes Convert.ToUInt16
            // throw before the try block.
            int Cdma_1900_Channel =this.GetDefault(device, "Cdma1900_Mid_Channel", 650);            // Create instance of QualcommCdmaNonsignalingParameters
            QualcommCdmaNonsignalingParameters calPar = new QualcommCdmaNonsignalingParameters();
            // QualcommCdmaNonsignalingParameters Parameters
            calPar.AwgnState = OnOffState.Off;
            calPar.Band = RfBand.CELLULAR_BC2;
            calPar.Channels = new ushort[1];
            calPar.Channels[0] = Convert.ToUInt16(Cdma_1900_Channel);
            calPar.DownlinkPowerForConnection = -70;
            calPar.DownlinkPowersForMeasurements = new double[1];
            // The measurement power (-104) and expected uplink power (24) are fixed here, not read
            // from the settings the quality steps use.
            calPar.DownlinkPowersForMeasurements[0] = -104;
            calPar.EnableVfs = YesNoParameter.No;
            calPar.EstablishConnection = YesNoParameter.No;
            calPar.EvaluateAndLogResults = YesNoParameter.Yes;
            calPar.ExpectedUplinkPower = 24;
            calPar.Fer95PctConfidenceState = OnOffState.On;
            calPar.FerFramesToMeasure = 1000;
            calPar.OcnsWalshCode = 53;
            calPar.PagingChLevel = -12;
            calPar.PilotChLevel = -7;
            calPar.SyncChLevel = -16;
            calPar.TrafficChLevel = -15.6;
            calPar.TrafficChWalshCode = 10;
            calPar.MeasureCodeDomainPower = YesNoParameter.No;
            calPar.MeasureFer = YesNoParameter.No;
            calPar.MeasureFreqError = YesNoParameter.No;
            calPar.MeasureRssi = YesNoParameter.No;
            calPar.MeasureSer = YesNoParameter.No;
            calPar.MeasureSplatter = YesNoParameter.No;
            calPar.MeasureTimeError = YesNoParameter.No;
            calPar.MeasureTxCurrent = YesNoParameter.No;
            calPar.MeasureTxPower = YesNoParameter.No;
            calPar.MeasureWaveformQuality = YesNoParameter.No;
            calPar.RadioConfiguration = CdmaRadioConfiguration.RC3;
            calPar.ReceiverPath = ReceiverPath.Main;
            calPar.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                (Convert.ToString(this.GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"))));
            calPar.Ser95PctConfidenceState = OnOffState.On;
            calPar.SerFramesToMeasure = 1000;
            // All Measure flags above are No, so this run only ends the connection, with power
            // control bits set to all-down.
            calPar.TerminateConnection = YesNoParameter.Yes;
            calPar.UplinkPowerControl = PowerControlBitsPattern.AllDown;
            calPar.UplinkPowerControlOverride = YesNoParameter.Yes;
            calPar.ReversePowerControlState = OnOffState.On;
            calPar.EnableCalibration = YesNoParameter.No;
            calPar.DoCdmaEventDetection = this.GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);
            try
            {
                // The readpESN cache entry is not consulted; the pESN always comes from the serial
                // number.
                string pEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pEsn));
                QualcommCdmaNonsignalingCal qualcommCdmaNSCal = new QualcommCdmaNonsignalingCal(calPar);
                qualcommCdmaNSCal.SetCalTable(this.rfCalTable);
                qualcommCdmaNSCal.SetTestSet(testSet);
                qualcommCdmaNSCal.SetModel(device.Model);
                qualcommCdmaNSCal.SetESN(pEsn);
                // Only the cal table, test set, model and ESN are set before Execute; unlike the
                // quality steps, no log, device or test object is passed.
                qualcommCdmaNSCal.Execute();
            }
            catch(Exception e)
            {
                // Rethrows as a plain Exception carrying only the message, so the caller loses the
                // original exception type and stack trace.
                throw new Exception(e.Message);
            }
            // Reached only when Execute returned normally.
            return ZendaZa.StepResult.Passed;
        }
    }
}
