/*
 * Brings the device up on one channel with a non-signaling connection, with no measurements and no
 * calibration enabled, in a single QualcommCdmaNonsignaling run. TestRun builds numSlots with
 * EstablishConnection set and every Measure flag off, then clears the signal generator's primary
 * path. It picks the pESN to hand to the run, preferring a cached value over one computed from the
 * serial number, and calls Execute once. Failures inside the run are logged and rethrown;
 * otherwise the step reports Passed.
 */
using System;
using ZendaZa;
using MotoCfc;
using Calc;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor {
    public class NonSigCdma1900ConnectRf : RfTest {
        private string TAG { get { return GetType().FullName; } }
        
        protected override StepResult TestRun(IDevice device, ICache cache) {
            // Initialize non-signaling CDMA1900 measurement parameters
            int channel = GetDefault(device, "Cdma1900_Connection_Channel", 50);
            var numSlots = new QualcommCdmaNonsignalingParameters();
            numSlots.AwgnState = OnOffState.Off;
            numSlots.Band = RfBand.CELLULAR_BC2;
            // Convert.ToUInt16 throws for a configured channel outside 0 to 65535, and it does so
            // before the try.
            numSlots.Channels = new ushort[] { Convert.ToUInt16(channel) };
            numSlots.DownlinkPowerForConnection = -70;
            numSlots.DownlinkPowersForMeasurements = new double[] { -104 };
            numSlots.EnableVfs = YesNoParameter.No;
            numSlots.EstablishConnection = YesNoParameter.Yes;
            numSlots.EvaluateAndLogResults = YesNoParameter.Yes;
            numSlots.ExpectedUplinkPower = 24;
            numSlots.Fer95PctConfidenceState = OnOffState.On;
            numSlots.FerFramesToMeasure = 1000;
            numSlots.OcnsWalshCode = 53;
            numSlots.PagingChLevel = -12;
            numSlots.PilotChLevel = -7;
            numSlots.SyncChLevel = -16;
            numSlots.TrafficChLevel = -15.6;
            numSlots.TrafficChWalshCode = 10;
            // Every measurement is switched off, so no measure processes or specs are assigned to
            // numSlots in this step.
            numSlots.MeasureCodeDomainPower = YesNoParameter.No;
            numSlots.MeasureFer = YesNoParameter.No;
            numSlots.MeasureFreqError = YesNoParameter.No;
            numSlots.MeasureRssi = YesNoParameter.No;
            numSlots.MeasureSer = YesNoParameter.No;
            numSlots.MeasureSplatter = YesNoParameter.No;
            numSlots.MeasureTimeError = YesNoParameter.No;
            numSlots.MeasureTxCurrent = YesNoParameter.No;
            numSlots.MeasureTxPower = YesNoParameter.No;
            numSlots.MeasureWaveformQuality = YesNoParameter.No;
            numSlots.RadioConfiguration = CdmaRadioConfiguration.RC1;
            numSlots.ReceiverPath = ReceiverPath.SimultaneousVoice;
            // An unknown receiver path control name makes Enum.Parse throw here, outside the try.
            numSlots.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            numSlots.Ser95PctConfidenceState = OnOffState.On;
            numSlots.SerFramesToMeasure = 1000;
            numSlots.TerminateConnection = YesNoParameter.No;
            numSlots.UplinkPowerControl = PowerControlBitsPattern.AllOnes;
            numSlots.UplinkPowerControlOverride = YesNoParameter.Yes;
            numSlots.ReversePowerControlState = OnOffState.On;
            numSlots.EnableCalibration = YesNoParameter.No;
            numSlots.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            // set the primary path to None because the cal test will throw an error if the primary path is set. 
            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");

            try {
                string localpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", localpESN));

                // cache.Read is given "00000000" as its fallback for the readpESN key.
                string paneledpESN = cache.Read("readpESN", "00000000");
                Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", paneledpESN));

                // Both the fallback and a stored all-zero value land here, and in either case the
                // pESN computed from the serial number replaces it.
                if (paneledpESN.Equals("00000000")) {
                    paneledpESN = localpESN;
                }

                QualcommCdmaNonsignaling rfCDMA1900 = new QualcommCdmaNonsignaling(numSlots);
                rfCDMA1900.SetCalTable(rfCalTable);
                rfCDMA1900.SetTestSet(testSet);
                rfCDMA1900.SetModel(device.Model);
                // This is the chosen pESN: the cached one when it is not all zeros, otherwise the
                // computed one.
                rfCDMA1900.SetESN(paneledpESN);
                rfCDMA1900.SetLog(Moto.Log);
                rfCDMA1900.SetDevice(device);
                rfCDMA1900.SetRfTest(this);
                // A single run; there is no retry in this step.
                rfCDMA1900.Execute();
            }
            catch (Exception error) {
                Moto.Log.Error(TAG, error.Message + Environment.NewLine + error.StackTrace);
                // The rethrown exception carries only the message, so the original type and stack
                // trace remain only in the log line above.
                throw new Exception(error.Message);
            }
            // Reached only when Execute returns without throwing.
            return StepResult.Passed;
        }
    }
}
