/*
 * Runs the WCDMA 2100 disconnect-RF test flow but overrides the delta-parameter step, so the test
 * uses band WCDMA_BC8 with its own channels and power.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigWcdma900DisConnectRf : NonSigWcdma2100DisConnectRf
    {
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device)
        {
            // Replaces any earlier parameters object, so only the band, one downlink channel, one
            // uplink channel and one measurement power are set; every other setting keeps the new
            // object's defaults.
            parameters = new QualcommWcdmaNonsignalingParameters();
            parameters.Band = RfBand.WCDMA_BC8;
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = System.Convert.ToUInt16(3088);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = System.Convert.ToUInt16(2863);
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -65;
        }
    }
}
