/*
 * Measures radiated 2.4 GHz WLAN transmit power on channel 6 with the Atheros-style transmit tool
 * and grades the reading against the WLAN_2.4GHZ limits. TestRun builds a stability-based
 * measurement setup and a parameter object for continuous HT20 transmission on the primary path.
 * It wires the tool to the cached power meter, cal table, model and port, then executes it and
 * passes powerReading to the virtual ProcessReadings. Errors make the step Failed.
 */
using System;
using testcommandsharp;
using System.Media;

namespace BriveDor
{
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Kept as a field so a ProcessReadings override can read the band and channel.
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosParameters wlanTxTestParameters;


        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult retValue = ZendaZa.StepResult.Unknown;

            try
            {
                MeasureProcessing.MeasureProcessParameters measurePowerParams = new MeasureProcessing.MeasureProcessParameters();
                measurePowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measurePowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measurePowerParams.ProcessName = "TX_POWER";
                // Stable mode averages 3 consecutive readings that agree within 0.4 at 0.1
                // resolution, with a timeout of 5.
                measurePowerParams.ReadingsToMeetCriteria = 3;
                measurePowerParams.Resolution = 0.1;
                measurePowerParams.StabilityMaxDeltaAllowed = 0.4;
                measurePowerParams.Timeout = 5;
                measurePowerParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

								// PARAMETERS
								wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosParameters();
								wlanTxTestParameters.MeasureProcessTxPower = measurePowerParams;
								wlanTxTestParameters.WlanBand = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
								wlanTxTestParameters.WlanChannel = 6;
								// DisableModule is No here, and commands go through the P2K
								// test-command router.
								wlanTxTestParameters.DisableModule = YesNoParameter.No;
								wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
								wlanTxTestParameters.OutputPower = 15;
								wlanTxTestParameters.PacketSize = 1500;
								// Continuous transmit at 15 output power, with 1500-byte packets,
								// the HT20 mode and the HT20 MCS12 data-rate value set below.
								wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.Continuous;
								wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;
								wlanTxTestParameters.UseP2kTestCommandRouter = true;
								wlanTxTestParameters.DataRate = Pritatro.NexTestEquipment.TestSet.WlanDataRateType.HT20_MCS12R1C1IREP;
								wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.HT20;

                // TEST
                QualcommWlanRadiatedTxAtheros wlanTxTest = new QualcommWlanRadiatedTxAtheros(wlanTxTestParameters);

								wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
								wlanTxTest.SetCalTable(rfCalTable);
								wlanTxTest.SetModel(device.Model);
								wlanTxTest.SetPortNumber(device.PortNumber);
								wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
								// The same cached meter is both given to the tool and stored in
								// the inherited powerMeter field.
								powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
								GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");
								// Execute runs after every Set call.
								wlanTxTest.Execute();

                // Virtual dispatch lets a subclass replace the grading step.
                retValue = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception ex)
            {
                // Unlike the message-only logging elsewhere, this also logs the stack trace before
                // failing the step.
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message + Environment.NewLine + ex.StackTrace);
                retValue = ZendaZa.StepResult.Failed;
            }


            return retValue;
        }
        /// <summary>
        /// A ProcessReadings override can use this as the technology key for cal-table lookups.
        /// </summary>
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN;

        /// <summary>
        /// The default checks the raw power against WLAN_2.4GHZ and logs it.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult retValue = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return retValue;
        }
    }
}
