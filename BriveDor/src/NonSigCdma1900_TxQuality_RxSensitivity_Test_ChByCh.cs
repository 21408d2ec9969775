/*
 * Reuses the inherited Tx-quality and Rx-sensitivity test on band CELLULAR_BC2, with its own
 * configurable downlink measurement power and the channels looked up for that band.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigCdma1900_TxQuality_RxSensitivity_Test_ChByCh : NonSigCdma800_TxQuality_RxSensitivity_Test_ChByCh
    {
        protected override void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = RfBand.CELLULAR_BC2;
            parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_1900_DownlinkPowerForBerMeasurements", "-100.0");

            // Runs after the band is set, because the channel lookup is keyed on parameters.Band.
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
