using System;
using System.Globalization;

namespace SoltaRa
{
    /// <summary>
    /// The station's side of the meter: ZendaZa.IPowerMeterV3500, which the loader serves to
    /// Moto.PowerMeterV3500. The port is opened on the first command and again after ClosePM.
    /// Frequencies come in MHz; the meter takes Hz. A cal factor is a path loss in the 8960 way
    /// (negative dB), so the meter's offset is its opposite: a reading is the sensor's power less the factor.
    /// </summary>
    public partial class AgilentV3500A : ZendaZa.IPowerMeterV3500
    {
        public string PowerMeterSerialNumber
        {
            get { return PM.ComPortName; }
            set
            {
                int Sn;
                if (int.TryParse(value, out Sn))
                    SerialNumber = Sn;
                else
                    PM.ComPortName = value;
            }
        }

        public bool IsEquipmentAvailable()
        {
            return PM.PortHandle != IntPtr.Zero || PM.IsDeviceAvailable(PM.ComPortName) == PortStatus.available;
        }

        private string Command(string Cmd)
        {
            if (PM.PortHandle == IntPtr.Zero)
                Initialize();
            return SendString(Cmd + "\n");
        }

        private static string Num(double Value)
        {
            return Value.ToString("R", CultureInfo.InvariantCulture);
        }

        public void PowerMeterSetFrequency(double freq)
        {
            Command("SENS:FREQ " + Num(freq * 1e6));
        }

        public double PowerMeterReadPower()
        {
            return double.Parse(Command("READ?"), CultureInfo.InvariantCulture);
        }

        public double PowerMeterMeasureChannelPower()
        {
            return PowerMeterReadPower();
        }

        public void PowerMeterSetBandAndCalFactor(string band, string channel, ZendaZa.RfDirection rfDirection, double factor)
        {
            Command("SENS:CORR:GAIN2 " + Num(-factor));
        }

        public void PowerMeterSetBandAndCalFactor(string technology, string band, string channel, ZendaZa.RfDirection rfDirection, double factor)
        {
            PowerMeterSetBandAndCalFactor(band, channel, rfDirection, factor);
        }

        public void PowerMeterClearRfCorrections(string rfPath, string rfDirection)
        {
            Command("SENS:CORR:GAIN2 0");
        }

        public void releasePM()
        {
            Close();
        }

        public void ClosePM()
        {
            Close();
        }

        // The meter reads the average power of whatever signal is on its input, over its full
        // range, so it has no signal type, modulation, expected level, trigger or burst settings.
        public void PowerMeterSetSignalType(string strSignalType) { }
        public void PowerMeterSetExpectedPower(double power) { }
        public void PowerMeterSetMeasurementCoordination(string measurementCoordination) { }
        public void PowerMeterSetModulation(string strModulation) { }
        public void PowerMeterSetSignalBurstingState(string burstingState) { }
    }
}
