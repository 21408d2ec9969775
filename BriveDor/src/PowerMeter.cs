/*
 * Abstract base for power meter drivers that implements IPowerMeter with do-nothing virtual
 * members, so a subclass overrides only the operations its instrument supports. The two reading
 * methods fall back to double.MinValue, and IsEquipmentAvailable throws unless it is overridden.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Definition of the base class PowerMeter
    /// </summary>
    public abstract class PowerMeter : IPowerMeter
    {
        private string TAG
        {
            // Resolves to the runtime type's full name, so a subclass reports under its own name
            // rather than PowerMeter.
            get { return this.GetType().FullName; }
        }

        public string PowerMeterSerialNumber { get; set; }

        public virtual void PowerMeterSetFrequency(double freq) { }

        public virtual double PowerMeterReadPower()
        {
            // double.MinValue marks that no subclass supplied a reading, so a caller comparing
            // against it can tell the default ran.
            return double.MinValue;
        }

        

        public virtual void releasePM() { }

        public virtual void ClosePM() { }

        public virtual void PowerMeterSetSignalType(string strSignalType) { }

        public virtual void PowerMeterSetBand(string band) { }

        public virtual void PowerMeterSetBandAndCalFactor(string band, string channel, ZendaZa.RfDirection rfDirection, double factor) { }
        public virtual void PowerMeterSetBandAndCalFactor(string technology, string band, string channel, ZendaZa.RfDirection rfDirection, double factor) { }
        public virtual void PowerMeterSetExpectedPower(double power) { }
        public virtual double PowerMeterMeasureChannelPower()
        {
            return double.MinValue;
        }
        public virtual void PowerMeterSetMeasurementCoordination(string measurementCoordination) { }

        public virtual void PowerMeterSetModulation(string strModulation) { }

        public virtual void PowerMeterClearRfCorrections(string rfPath, string rfDirection) { }

        public virtual void PowerMeterSetSignalBurstingState(string burstingState) { }

        public virtual bool IsEquipmentAvailable()
        {
            // The only member with no usable default: a subclass that does not override it fails
            // here whenever availability is checked.
            throw new Exception("Method must be overwritten in derived calss.");
        }
    }
}
