/*
 * Adapts the inherited transmit-quality base class to LTE band class 17 by overriding its
 * band-specific setup hook.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigLteBc17_TxQuality_Test_ChByCh : NonSigLteBc04_TxQuality_Test_ChByCh
    {
        /// <summary>
        /// Overwrites only index 0 of both power arrays, 23 for uplink and a fixed -70 for
        /// downlink, so both arrays must already exist. Other indices keep their inherited values.
        /// </summary>
        protected override void Lte_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            // Band
            parameters.Band = RfBand.LTE_BC17;

            // SignalType
            parameters.SignalType = SignalType.LTE_FDD;

            // UplinkExpectedPowers
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);

            // DownlinkPowersForMeasurements
            parameters.DownlinkPowersForMeasurements[0] = -70;

            // DownlinkARBFile
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // TestChannel per band
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
