/*
 * Declares a power meter with a settable serial number. Calls set frequency, signal type,
 * modulation, bursting, coordination, expected power and band calibration, and others clear RF
 * corrections, release or close the meter, and check equipment availability. Power reads and
 * channel-power measurements come back as doubles.
 */
namespace ZendaZa
{
    public interface IPowerMeter
    {
        string PowerMeterSerialNumber { get; set; }
        void PowerMeterSetFrequency(double freq);
        double PowerMeterReadPower();
        void releasePM();
        void ClosePM();
        void PowerMeterSetSignalType(string strSignalType);
        void PowerMeterSetBandAndCalFactor(string band, string channel, RfDirection rfDirection, double factor);
        /// <summary>
        /// Unlike the overload above, this one takes a technology string ahead of band, channel,
        /// direction and factor.
        /// </summary>
        void PowerMeterSetBandAndCalFactor(string technology, string band, string channel, RfDirection rfDirection, double factor);
        void PowerMeterSetExpectedPower(double power);
        double PowerMeterMeasureChannelPower();
        void PowerMeterSetMeasurementCoordination(string measurementCoordination);
        void PowerMeterSetModulation(string strModulation);
        void PowerMeterClearRfCorrections(string rfPath, string rfDirection);
        void PowerMeterSetSignalBurstingState(string burstingState);
        bool IsEquipmentAvailable();
    }
}
