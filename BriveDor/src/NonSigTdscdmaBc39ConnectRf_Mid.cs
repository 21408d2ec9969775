namespace BriveDor
{
    using System;
    using Pritatro.NexTestEquipment.TestSet;
    using ZendaZa;

    /// <summary>
    /// This step should be used for BC39 Mid chamber pass.
    /// Primary test: Nonsignal
    /// Test station fixture: RF Lab Nonsignal for Mid channel
    /// Note: BC39 reused BC34 testcases
    /// </summary>
    public class NonSigTdscdmaBc39ConnectRf_Mid : NonSigTdscdmaBc34ConnectRf_Mid
    {
        /// <summary>
        /// Only the band and channel differ from BC34; every other step setting comes from the base
        /// TestRun.
        /// </summary>
        protected override void Tdscdma_Delta_Parameters_Setting(IDevice device)
        {
            parameters = new QualcommTdscdmaNonsignalingParameters();
            parameters.Band = RfBand.TDSCDMA_BC39;
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(9500);
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(9500);
            parameters.DownlinkPowersForMeasurements = new double[1] { -65 };
        }
    }
}
