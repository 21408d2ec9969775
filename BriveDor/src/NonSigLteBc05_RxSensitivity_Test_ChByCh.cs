/*
 * Adapts the inherited receive-sensitivity base class to LTE band class 5 by overriding its
 * band-specific setup hook.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigLteBc05_RxSensitivity_Test_ChByCh : NonSigLteBc04_RxSensitivity_Test_ChByCh
    {
        /// <summary>
        /// Overwrites only index 0 of the uplink and downlink power arrays, so both must already
        /// exist. The downlink level comes from GetDefault under a key that includes the band name.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            // Band
            parameters.Band = RfBand.LTE_BC5;
            // SignalType
            parameters.SignalType = SignalType.LTE_FDD;

            // UplinkExpectedPowers
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);

            // DownlinkPowersForMeasurements
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0");

            // DownlinkARBFile
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // TestChannel per band
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
