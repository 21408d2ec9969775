/*
 * Measures the Bluetooth received signal level on channel 39 and judges it against spec limits.
 * TestRun builds measurement settings and a QualcommBluetoothRadiatedRxParameters, keeps the
 * latter in a field, and wires a QualcommBluetoothRadiatedRx step to the cached test set, cal
 * table, model, port and interface type. It then runs the step and passes its SignalLevelReading
 * to the virtual ProcessReadings. The base version only checks the BT_RX_RSSI limits; the
 * calibration subclass overrides it and reads the band, channel and technology fields kept here.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using PnPDeviceManagement;
using System.Diagnostics;
using System;

namespace BriveDor
{
    public class QC_BT_RadiatedRxQuality_CH39_Test : RfTest
    {
        protected ICitUser citUser;
        /// <summary>
        /// Kept as a field so a ProcessReadings override can read the band and channel used for the
        /// run.
        /// </summary>
        protected QualcommBluetoothRadiatedRxParameters btRxTestParameters;

        protected string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult retVal = default(StepResult);
            try
            {
                MeasureProcessParameters measureRxSignal;
                measureRxSignal = new MeasureProcessParameters();
                // Requests a stable, averaged reading: 3 readings to meet the criterion, a maximum
                // delta of 1 and a timeout of 10. The high and low limits are NaN, so pass/fail is
                // decided later by CheckLimits.
                measureRxSignal.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureRxSignal.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureRxSignal.ProcessName = "SIGNAL_LEVEL";
                measureRxSignal.ReadingsToMeetCriteria = 3;
                measureRxSignal.Resolution = 0;
                measureRxSignal.StabilityMaxDeltaAllowed = 1;
                measureRxSignal.Timeout = 10;
                measureRxSignal.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                measureRxSignal.HighLimit = double.NaN;
                measureRxSignal.LowLimit = double.NaN;
                measureRxSignal.MaxReadingsAllowed = 0;

                btRxTestParameters = new QualcommBluetoothRadiatedRxParameters();
                btRxTestParameters.MeasureProcessRxSignal = measureRxSignal;
                btRxTestParameters._band = RfBand.BLUETOOTH;
                btRxTestParameters._channel = 39;

                // The model-file key becomes Disable_BT_Module_CH39, with Yes passed as the
                // fallback value.
                btRxTestParameters.DisableModule = GetYesNoParameterFromModelFile(device, "Disable_BT_Module_CH" + btRxTestParameters._channel, "Yes");
                btRxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                btRxTestParameters.DownlinkLevel = -70;
                btRxTestParameters.MeasureBer = YesNoParameter.Yes;
                btRxTestParameters.OperatingMode = RadiatedRxParameters.operatingMode.Test;
                btRxTestParameters.PacketType = QualcommCommands.BluetoothRxBurst.BluetoothPacketType.PRBS9;
                TestSpec rxSignalSpec = new TestSpec();
                rxSignalSpec.AddLimits(measureRxSignal.HighLimit, measureRxSignal.LowLimit);
                btRxTestParameters.MeasuredSignalLevel = rxSignalSpec;

                QualcommBluetoothRadiatedRx testStep;
                testStep = new QualcommBluetoothRadiatedRx(btRxTestParameters);
                testStep.SetSignalGenerator(cache.Read<ITestSet>("testSet"));
                testStep.SetCalTable(rfCalTable);
                testStep.SetModel(device.Model);
                testStep.SetPortNumber(device.PortNumber);
                testStep.SetInterfaceType((PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE)deviceInterfaceType);
                testSet = cache.Read<ITestSet>("testSet");

                //initial cal values
                double initialCal = GetDefault(device, "BT_Cal_Initial_Level", "-30");

                // OperatingMode was set to Test above, so Execute runs on every pass through this
                // method.
                if (btRxTestParameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    testStep.Execute();

                // This is a virtual call: the calibration subclass replaces the plain limit check
                // with its cal-factor calculation and storage.
                retVal = ProcessReadings(testStep.SignalLevelReading, device);
            }
            catch (Exception ex)
            {
                // Exceptions from setup, measurement or ProcessReadings all end here; they are
                // logged at Debug level and reported as Failed.
                Log.Debug(TAG, " Exception found during BT Radiated Rx test " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                retVal = StepResult.Failed;
            }

            return retVal;
        }

        protected virtual StepResult ProcessReadings(double rssi, IDevice device)
        {
            StepResult retVal = CheckLimits(device, "BT_RX_RSSI", rssi);
            Log.Debug(TAG, "BT Rx RSSI:" + rssi);
            return retVal;
        }

        /// <summary>
        /// Used by the calibration subclass as the technology key when looking up the cal factor.
        /// </summary>
        protected SignalType technology = SignalType.BLUETOOTH;
    }
}
