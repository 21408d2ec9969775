/*
 * Reuses the 800 channel-by-channel calibration flow and changes only the band-specific hook: band
 * class 2, the downlink power from its own 1900 default key, and the Tx/Rx channels chosen for
 * that band.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using Calc;

namespace BriveDor
{
    public class NonSigCdma1900_TxRx_Cal_ChByCh : NonSigCdma800_TxRx_Cal_ChByCh
    {
        protected override void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            parameters.Band = RfBand.CELLULAR_BC2;
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_1900_DownlinkPowerForPathlossCalibration", "-85.0");
            parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");

            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
