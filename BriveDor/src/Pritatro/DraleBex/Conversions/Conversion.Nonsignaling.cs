using Pritatro.NexTestEquipment.TestSet;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// Open loop power arithmetic of the non-signalling tests (CDMA2000 and WCDMA).
    /// </summary>
    public static partial class Conversion
    {
        /// <summary>
        /// The system information the non-signalling WCDMA connection works with: primary CPICH
        /// transmit power (dBm), uplink interference (dBm) and the constant value (dB) of the open
        /// loop power equation.
        /// </summary>
        public const double WcdmaPrimaryCpichTxPower = 33, WcdmaUplinkInterference = -100, WcdmaOpenLoopConstantValue = -10;

        /// <summary>
        /// CDMA2000 open loop: mean output power (dBm) = turn-around constant - mean input power (dBm).
        /// The constant is -73 dB for the 800 MHz band classes (0 and 10) and -76 dB for the PCS band.
        /// </summary>
        public static double GetCdmaOpenLoopTurnAroundConstant(RfBand band)
        {
            return band == RfBand.CELLULAR_BC0 || band == RfBand.CELLULAR_BC10 ? -73 : -76;
        }

        /// <summary>
        /// WCDMA open loop uplink power (dBm): CPICH transmit power - CPICH RSCP + uplink interference +
        /// constant value, where the RSCP is the downlink power plus the CPICH level (dB relative to it).
        /// </summary>
        public static double CalculateWcdmaOpenLoopUplinkPower(double downlinkPower, double cpichLevel)
        {
            return WcdmaPrimaryCpichTxPower - (downlinkPower + cpichLevel) + WcdmaUplinkInterference + WcdmaOpenLoopConstantValue;
        }

        /// <summary>
        /// WCDMA DPCCH power offset (dB) for a wanted initial uplink power: DPCCH initial power =
        /// power offset - CPICH RSCP, with the RSCP the downlink power plus the CPICH level.
        /// </summary>
        public static double CalculateWcdmaDpcchPowerOffset(double expectedMobilePower, double downlinkPower, double cpichLevel)
        {
            return expectedMobilePower + downlinkPower + cpichLevel;
        }
    }
}
