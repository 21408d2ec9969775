/*
 * Reuses the band 34 disconnect step with only the band hook changed, so the same terminate-only
 * run targets TDSCDMA band 39.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    public class NonSigTdscdmaBc39DisConnectRf : NonSigTdscdmaBc34DisConnectRf
    {
        /// <summary>
        /// This hook must create the parameter object itself, because the inherited TestRun relies
        /// on it for a fresh instance. Both channels are set to 9500.
        /// </summary>
        protected override void Tdscdma_Delta_Parameters_Setting(IDevice device)
        {
            parameters = new QualcommTdscdmaNonsignalingParameters();

            parameters.Band = RfBand.TDSCDMA_BC39;

            parameters.DownlinkChannels = new ushort[1];

            parameters.UplinkChannels = new ushort[1];

            parameters.DownlinkChannels[0] = Convert.ToUInt16(9500);

            parameters.UplinkChannels[0] = Convert.ToUInt16(9500);

            parameters.DownlinkPowersForMeasurements = new double[1] { -65 };
        }
    }
}
