using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace Pritatro.DraleBex.Conversions
{
    // What the LTE/NR radiated quality parameters ask of Conversion.
    public static partial class Conversion
    {
        /// <summary>The technology of a band (the test set's mapping of band names).</summary>
        public static SignalType ConvertRfBandToSignalType(RfBand band)
        {
            return BriveDor.TestSetCMW500.ConvertRfBandToSignalType(band.ToString());
        }

        /// <summary>Downlink channel less uplink channel of a band: LTE FDD bands -18000 (3GPP EARFCN plan); TDD and NR bands share the channel.</summary>
        public static int GetDuplexChannelSpacing(SignalType signal, RfBand band)
        {
            return signal == SignalType.LTE_FDD ? -18000 : 0;
        }
    }
}
