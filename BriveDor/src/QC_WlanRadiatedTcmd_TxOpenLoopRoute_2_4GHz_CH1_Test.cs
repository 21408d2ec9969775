/*
 * Runs a radiated WLAN transmit power test on 2.4 GHz channel 1 and turns the reading into a step
 * result. TestRun fills a measurement-settings object and a route-parameters object and hands them
 * to a QualcommWlanRadiatedTxOpenLoopTCMDRoute. It also passes in the cached power meter, cal
 * table, model, port and bulk interface, then calls Execute and reads powerReading.
 * ProcessReadings, which subclasses can override, checks that reading against the "WLAN_2.4GHZ"
 * limits. Any exception along the way is logged and the step fails.
 */
using System;
using System.Linq;
using ZendaZa;


namespace BriveDor
{
    public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH1_Test : RfTest
    {
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN;

        protected ZendaZa.ICitUser citUser;
        protected QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters wlanTxTestParameters;
        private string TAG { get { return this.GetType().FullName; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Starts at Failed, so the step passes only when ProcessReadings returns a pass. An
            // exception anywhere in the try block is caught below and also yields Failed, for
            // example from a cache read or a limit lookup.
            StepResult stepResult = StepResult.Failed;
            try
            {
                MeasureProcessing.MeasureProcessParameters processParameters = new MeasureProcessing.MeasureProcessParameters();
                // These settings are passed unchanged to the MeasureProcess that MeasurePower
                // builds, which decides when the reading loop stops and what final value it
                // returns.
                processParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                processParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                processParameters.ProcessName = "TX_POWER";
                processParameters.ReadingsToMeetCriteria = 3;
                processParameters.Resolution = 0.1;
                processParameters.StabilityMaxDeltaAllowed = 0.4;
                processParameters.Timeout = 5;    // seconds.
                processParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                wlanTxTestParameters = new QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters();
                wlanTxTestParameters.MeasureProcessTxPower = processParameters;
                wlanTxTestParameters.WlanBand = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanChannel = 1;
                wlanTxTestParameters.DataRate = 0x05;
                wlanTxTestParameters.DisableModule = YesNoParameter.No;         // set to Yes to disable after measurement for debug only
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // Used twice: as the power meter's expected level, and, doubled, inside the
                // transmit command, so 15 goes out as 30, hex "1E".
                wlanTxTestParameters.OutputPower = 15;
                // Written byte-swapped into the transmit command: 1500 is 0x05DC and goes out as
                // "DC05".
                wlanTxTestParameters.packetSize = 1500;
                wlanTxTestParameters.modeOfTx = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.txMode.CCK;
                wlanTxTestParameters.Path = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.TxPath.Primary;
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");   //Get from model detail file


                QualcommWlanRadiatedTxOpenLoopTCMDRoute wlanTxTest = new QualcommWlanRadiatedTxOpenLoopTCMDRoute(wlanTxTestParameters);
                // The route object and this test both read the same "powerMeter" cache entry.
                wlanTxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                wlanTxTest.SetCalTable(this.rfCalTable);
                wlanTxTest.SetModel(device.Model);
                wlanTxTest.SetPortNumber((int)device.PortNumber);
                wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.BULK);

                this.powerMeter = cache.Read<IPowerMeter>("powerMeter");
                //Get parameters from model detail file
                double calibrationPowerdBm = GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");//2.4GHZ CH1

                wlanTxTest.Execute();
                
                //Record the reading and limit check the values
                stepResult = ProcessReadings(wlanTxTest.powerReading, device);
                
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                stepResult = StepResult.Failed;
            }
            return stepResult;
        }
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult stepResult = StepResult.Failed;

            // The pass or fail outcome comes only from CheckLimits; the log line after it does not
            // change it.
            stepResult = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return stepResult;
        }
    }
}
