/*
 * Runs a radiated Bluetooth CW transmit-power test on channel 39. It builds averaging rules for
 * the power readings with limits of -20 to 20 and packs them into a
 * QualcommBluetoothCwRadiatedTxProParameters object. It then hands that object to
 * QualcommBluetoothCwRadiatedTxPro along with the cached power meter, cal table, model, port and
 * interface type, and executes it. The final power reading is checked against the "BT_TX_PWR"
 * limits, and any exception along the way turns the step into Failed.
 */
using System;
using System.Linq;
using System.Threading;
using ZendaZa;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    public class QC_BT_Cw_RadiatedTxPro_CH39_Test : RfTest
    {
        /// <summary>
        /// Built from the runtime type, so a derived test logs under its own class name.
        /// </summary>
        protected string TAG { get { return this.GetType().FullName; } }
        protected ZendaZa.SignalType technology = SignalType.BLUETOOTH;
        protected ICitUser citUser;
        protected QualcommBluetoothCwRadiatedTxProParameters btTxTestParameters;
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            var btCmds = new testcommandsharp.BT();

            try
            {
                //---Begin MeasureProcessParameters definition---
                MeasureProcessing.MeasureProcessParameters TXPowerProcess = new MeasureProcessing.MeasureProcessParameters();
                TXPowerProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                TXPowerProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                TXPowerProcess.ProcessName = "TX_POWER";
                // MeasurePower in the driver feeds readings into a MeasureProcess built from these
                // settings until it reports done, and throws if it flags the readings as unstable.
                TXPowerProcess.ReadingsToMeetCriteria = 3;
                TXPowerProcess.Resolution = 1;
                TXPowerProcess.StabilityMaxDeltaAllowed = 1;
                TXPowerProcess.Timeout = 10; //do not need to wait longer
                TXPowerProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                // These two limits are reused below for MeasuredPowerSpec, whose high limit the
                // driver passes to the power meter as the expected power (20 here).
                TXPowerProcess.HighLimit = 20;
                TXPowerProcess.LowLimit = -20;
                //---End MeasureProcessParameters definition---

                btTxTestParameters = new QualcommBluetoothCwRadiatedTxProParameters();

                btTxTestParameters.MeasureProcessTxPower = TXPowerProcess;

                btTxTestParameters.Band = RfBand.BLUETOOTH;
                // BluetoothChannel just wraps the base Channel value, so 39 is the channel the
                // driver uses for both the cal-factor lookup and the frequency conversion.
                btTxTestParameters.BluetoothChannel = 39;
                // The model-file key is built from the channel, here "Disable_BT_Module_CH39", and
                // "Yes" is used when the file has no entry.
                btTxTestParameters.DisableModule = GetYesNoParameterFromModelFile(device, "Disable_BT_Module_CH" + btTxTestParameters.BluetoothChannel, "Yes");
                btTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                btTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                btTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                // Execute below runs only in Test mode, so this setting is what lets the
                // measurement happen.
                btTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;

                //----- Estabish the measured power spec from the parameters ----
                TestSpec MeasuredPowerSpec = new TestSpec();
                MeasuredPowerSpec.AddLimits(TXPowerProcess.HighLimit, TXPowerProcess.LowLimit);
                btTxTestParameters.MeasuredPower = MeasuredPowerSpec;

                QualcommBluetoothCwRadiatedTxPro btCwTxPro = new QualcommBluetoothCwRadiatedTxPro(btTxTestParameters);
                // The same cached instance under key "powerMeter" is given to the driver and, at
                // the next lines, stored in this class's own powerMeter field.
                btCwTxPro.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                // The driver reads uplink cal factors from this table and writes a default one
                // when a lookup throws.
                btCwTxPro.SetCalTable(rfCalTable);
                btCwTxPro.SetModel(device.Model);
                btCwTxPro.SetPortNumber(device.PortNumber);
                btCwTxPro.SetInterfaceType(RfTest.deviceInterfaceType);
                powerMeter = cache.Read<IPowerMeter>("powerMeter");

                if (btTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                {
                   btCwTxPro.Execute();
                }
                // Reached only when Execute does not throw; an exception skips the limit check and
                // the step returns Failed.
                result = ProcessReadings(btCwTxPro.powerReading, device);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                result = StepResult.Failed;
            }
            return result;
        }

        /// <summary>
        /// Virtual so a derived test can replace how the reading is judged; here the single power
        /// value is checked against the "BT_TX_PWR" limits and logged.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = CheckLimits(device, "BT_TX_PWR", TxPower);
            Moto.Log.Debug(TAG, "BT test TX Power " + TxPower);
            return result;
        }
    }
}
