/*
 * Adds nothing to the channel 36 Atheros test; whether a run calibrates or only checks power is
 * decided in the base ProcessReadings from IsRunningCalibration.
 */
using System.Windows.Forms;

using ZendaZa;
using MeasLogging = MeasureProcessing.MeasLoggingHandler;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using Moto;
using PnPDeviceManagement;

using testcommandsharp;
using QualcommCommands;
using System.Timers;
using testapplication;

namespace BriveDor
{
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Cal : QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Test
    {
        public QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Cal() : base() { }                       
    }
}
