using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using BriveDor;


namespace BriveDor
{
    /// <summary>
    /// The same test on Band 39. Only the channels, band and BER downlink power are overridden.
    /// </summary>
    public class NonSigTdscdma_Bc39_TxQuality_RxSensitivity_Test : NonSigTdscdma_Bc34_TxQuality_RxSensitivity_Test
    {
        protected override void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            uplinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#35 defines frequency  in uplink channels
            downlinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#36 defines frequency  in downlink channels

            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC39;

            //Mot_TDSCDMA#41 & TD_SCDMA#42 defines downlink powers for BER&FER. -108 is the common figures of Band 39 and Band40.
            double downlinkPowerForBer = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", -108);
            double[] downlinkPowers = new double[1];
            downlinkPowers[0] = downlinkPowerForBer;
            parameters.DownlinkPowersForMeasurements = downlinkPowers;
        }
    }
}
