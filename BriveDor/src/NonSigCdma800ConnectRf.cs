/*
 * Sets up a nonsignaling CDMA connection on a single configurable channel and runs it once, with
 * every measurement and calibration switched off. The settings go into one parameter object. The
 * pESN handed to the runner is the value cached under readpESN; when the cache returns the default
 * string, the pESN computed from the serial number is used instead. Exceptions raised during the
 * run are rethrown as a plain Exception with only the message; otherwise Passed is returned.
 */
using System;
using System.Linq;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigCdma800ConnectRf : RfTest
    {
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The connection channel comes from device defaults with 1013 as the fallback, and it
            // becomes the only entry in Channels.
            int chnNum = GetDefault(device, "Cdma800_Connection_Channel", 1013);

            QualcommCdmaNonsignalingParameters foundryNonSigCDMAParams = new QualcommCdmaNonsignalingParameters();

            #region CDMA Mode Parameters
            foundryNonSigCDMAParams.AwgnState = OnOffState.Off;
            foundryNonSigCDMAParams.Band = RfBand.CELLULAR_BC0;
            // A channel outside 0..65535 makes Convert.ToUInt16 throw here, outside the try block,
            // so the exception is not rewrapped.
            foundryNonSigCDMAParams.Channels = new ushort[] { Convert.ToUInt16(chnNum) };
            foundryNonSigCDMAParams.DownlinkPowerForConnection = -70;
            foundryNonSigCDMAParams.DownlinkPowersForMeasurements = new double[1] { -104 };
            foundryNonSigCDMAParams.EnableVfs = YesNoParameter.No;
            // EstablishConnection is Yes here, whereas the calibration and open-loop steps set it
            // to No. TerminateConnection below stays No.
            foundryNonSigCDMAParams.EstablishConnection = YesNoParameter.Yes;
            foundryNonSigCDMAParams.EvaluateAndLogResults = YesNoParameter.Yes;
            foundryNonSigCDMAParams.ExpectedUplinkPower = 24;
            foundryNonSigCDMAParams.Fer95PctConfidenceState = OnOffState.On;
            foundryNonSigCDMAParams.FerFramesToMeasure = 1000;
            foundryNonSigCDMAParams.OcnsWalshCode = 53;
            foundryNonSigCDMAParams.PagingChLevel = -12;
            foundryNonSigCDMAParams.PilotChLevel = -7;
            foundryNonSigCDMAParams.SyncChLevel = -16;
            foundryNonSigCDMAParams.TrafficChLevel = -15.6;
            foundryNonSigCDMAParams.TrafficChWalshCode = 10;
            #endregion

            #region Measurements Parameters
            // All ten measurement flags in this block are No.
            foundryNonSigCDMAParams.MeasureCodeDomainPower = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureFer = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureFreqError = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureRssi = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureSer = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureSplatter = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTimeError = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTxCurrent = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTxPower = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureWaveformQuality = YesNoParameter.No;
            foundryNonSigCDMAParams.RadioConfiguration = CdmaRadioConfiguration.RC1;
            // The receiver path is SimultaneousVoice, while the other two steps use Main.
            foundryNonSigCDMAParams.ReceiverPath = ReceiverPath.SimultaneousVoice;

            //Update for B2B DX testing because MGC commands are required for OpenLoop Power 
            foundryNonSigCDMAParams.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            foundryNonSigCDMAParams.Ser95PctConfidenceState = OnOffState.On;
            foundryNonSigCDMAParams.SerFramesToMeasure = 1000;
            foundryNonSigCDMAParams.TerminateConnection = YesNoParameter.No;
            // Power control bits are forced to AllDown with the override on.
            foundryNonSigCDMAParams.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllDown;
            foundryNonSigCDMAParams.UplinkPowerControlOverride = YesNoParameter.Yes;
            foundryNonSigCDMAParams.ReversePowerControlState = OnOffState.On;
            #endregion

            #region Calibration Parameters
            // This step assigns no measurement processes and no specs.
            foundryNonSigCDMAParams.EnableCalibration = YesNoParameter.No;
            foundryNonSigCDMAParams.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            #endregion


            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");

            try
            {
                string computedpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpESN));

                // The default passed to Read is the same string tested below, so a read that
                // yields it falls back to the computed pESN.
                string readpESN = cache.Read<string>("readpESN", "00000000");
                Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));          

                if (readpESN.Equals("00000000"))
                {
                    readpESN = computedpESN;
                }

                QualcommCdmaNonsignaling qualcommCdmaNonsignaling = new QualcommCdmaNonsignaling(foundryNonSigCDMAParams);
                qualcommCdmaNonsignaling.SetCalTable(rfCalTable);
                qualcommCdmaNonsignaling.SetTestSet(testSet);
                qualcommCdmaNonsignaling.SetModel(device.Model);
                // The runner receives the chosen pESN, which is the cached one whenever the cache
                // returns something other than the default.
                qualcommCdmaNonsignaling.SetESN(readpESN);

                #region Testing Scenario
                //============ Execute Test ============
                qualcommCdmaNonsignaling.SetLog(Moto.Log);
                qualcommCdmaNonsignaling.SetDevice(device);
                qualcommCdmaNonsignaling.SetRfTest(this);
                qualcommCdmaNonsignaling.Execute();
                #endregion
            }
            catch (Exception x)
            {
                // As in the calibration step, the exception is rethrown with only the message.
                throw new Exception(x.Message);
            }

            // Passed here means only that Execute returned without throwing.
            return StepResult.Passed;
        }
    }
}
