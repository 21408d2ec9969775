/*
 * Runs a radiated WLAN transmit power test for a Qualcomm device on 2.4 GHz channel 1. It sends
 * CCK at 5.5 Mbps in TX99 mode at an output power of 15, with 1500-byte packets. TestRun fills a
 * QualcommWlanRadiatedTxAtherosParameters object and hands it to a QualcommWlanRadiatedTxAtheros
 * test. It then attaches the power meter, cal table, model, port and interface before calling
 * Execute. The resulting power reading goes through ProcessReadings, which checks it against the
 * WLAN_2.4GHZ limits. Any exception along the way is logged and turns the step into Failed.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;

using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Qualcomm based WLAN FTM TX Test.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH1_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;

        #region Properties

        /// <summary>
        /// The Wlan Tx Tests testParameters object
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosParameters wlanTxTestParameters;

        /// <summary>
        /// Uses the runtime type name, so a subclass logs under its own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        #endregion


        #region Methods
        /// <summary>
        /// Sub Class Run Method
        /// </summary>
        /// <param name="device">The IDevice object that represents the DUT.</param>
        /// <param name="cache">The ICache object that represents the Infrastructure Cache.</param>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult stepResult = ZendaZa.StepResult.Passed;

            try
            {
                // MeasurePower in QualcommWlanRadiatedTxAtheros keeps reading the power meter
                // until this process reports done, and it throws if the readings stay unstable.
                MeasureProcessing.MeasureProcessParameters measureProcess = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "TX_POWER",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.4,
                    Timeout = 5.0,
                    LoggingHandler = testapplication.Testapplication.Logger.LogMessage
                };


                wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosParameters();

                wlanTxTestParameters.MeasureProcessTxPower = measureProcess;
                wlanTxTestParameters.WlanBand = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
                // TxFrequency is computed on each read from Band and Channel, so both must be set
                // before the test uses it.
                wlanTxTestParameters.WlanChannel = 1;
                wlanTxTestParameters.DisableModule = BriveDor.YesNoParameter.Yes;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // The same value is sent as the expected power on the meter and, cast to ushort,
                // as TxPower0 in the Tx command.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.PacketSize = 1500;
                wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.TX99;
                wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;
                wlanTxTestParameters.UseP2kTestCommandRouter = true;
                wlanTxTestParameters.DataRate = Pritatro.NexTestEquipment.TestSet.WlanDataRateType._5p5Mbps_S;
                // With CCK, the Standard property resolves to 802.11b whatever the band.
                wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.CCK;  

                QualcommWlanRadiatedTxAtheros wlanTxTest = new QualcommWlanRadiatedTxAtheros(wlanTxTestParameters);

                // Setup the test
                wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                // The cal table and model together select the cal factor that InitRfAnalyzer loads
                // for this band and channel.
                wlanTxTest.SetCalTable(base.rfCalTable);
                wlanTxTest.SetModel(device.Model);
                // TxOn and TxOff send their commands to this port and interface type.
                wlanTxTest.SetPortNumber(device.PortNumber);
                wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCOM);
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");

                // Set the initial gain factor
                GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");

                // Execute the test
                wlanTxTest.Execute();
                // ProcessReadings is virtual, so a subclass can change how the reading is judged.
                stepResult = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception exc)
            {
                Torlalio.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + exc.Message);
                // Every error reports the same Failed result, and only the exception message is
                // kept in the log.
                stepResult = ZendaZa.StepResult.Failed;
            }
            return stepResult;
        }

        /// <summary>
        /// Procecess the TX RF power meter readings using anritsu 8800 and TIU 
        /// </summary>
        /// <param name="TxPower"> TX power reference for anritsu 8800 and TIU</param>
        /// <returns>True or False</returns>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult stepResult = CheckLimits(device, "WLAN_2.4GHZ", TxPower);
            Torlalio.Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            return stepResult;
        }
        #endregion
    }
}
