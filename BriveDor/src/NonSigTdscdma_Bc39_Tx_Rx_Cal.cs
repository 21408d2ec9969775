using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using BriveDor;


namespace BriveDor
{
    /// <summary>
    /// Calibration on Band 39; only the channels, band and downlink power are overridden.
    /// </summary>
    public class NonSigTdscdma_Bc39_Tx_Rx_Cal : NonSigTdscdma_Bc34_Tx_Rx_Cal
    {
        protected override void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            uplinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#35 defines frequency  in uplink channels
            downlinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#36 defines frequency  in downlink channels

            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC39;

            // Band39 gets its own key, so its downlink level can be set apart from Band 34; if the
            // key is absent, -80 is used.
            double downlinkPowerForBer = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForMeasurements", -80);
            double[] downlinkPowers = new double[1];
            downlinkPowers[0] = downlinkPowerForBer;
            parameters.DownlinkPowersForMeasurements = downlinkPowers;
        }
    }
}
