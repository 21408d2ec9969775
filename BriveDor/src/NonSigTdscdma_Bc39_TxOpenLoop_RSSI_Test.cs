using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// The open-loop and RSSI test on Band 39. The level steps and their configuration keys are
    /// shared with Band 34, because the keys carry no band name.
    /// </summary>
    public class NonSigTdscdma_Bc39_TxOpenLoop_RSSI_Test : NonSigTdscdma_Bc34_TxOpenLoop_RSSI_Test
    {
        protected override void Tdscdma_Delta_Parameters_Setting(ZendaZa.IDevice device)
        {
            uplinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#35 defines frequency  in uplink channels
            downlinkChannels = new int[] { 9404, 9500, 9596 };//Mot_TD_SCDMA#36 defines frequency  in downlink channels

            // Must stay before Tdscdma_Limit_Setting in the base class, which fills this object.
            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC39;
        }

    }
}
