/*
 * Adapts the open-loop base test to LTE band class 3. Only the band, FDD signal type, waveform
 * file and channel lists differ, and those lists drive the base TestRun's per-channel loop after
 * the common setup.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigLteBc03_OpenLoop_Test_ChByCh : NonSigLteBc04_OpenLoop_Test_ChByCh
    {
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            // Band
            parameters.Band = RfBand.LTE_BC3;

            // SignalType
            parameters.SignalType = SignalType.LTE_FDD;

            // DownlinkARBFile
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // TestChannel per band
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
