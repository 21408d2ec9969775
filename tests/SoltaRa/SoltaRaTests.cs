using System.IO;
using SoltaRa;
using SolvaBex;
using Xunit;

namespace Tests.SoltaRa
{
    // The FTD2XX stand-in (stubs/Ftd2xx) holds one meter, serial 1234567, reading -10 dBm.
    public class SoltaRaTests
    {
        [Fact]
        public void ListsOpensQueriesAndClosesTheMeter()
        {
            AgilentV3500A pm = new AgilentV3500A();
            Assert.Equal("1234567", pm.FindUninitializedDevices());
            pm.SerialNumber = 1234567;
            pm.Initialize();
            try
            {
                Assert.StartsWith("Agilent Technologies,V3500A,1234567", pm.SendString("*IDN?\n"));
                Assert.Equal("-10.000", pm.SendString("Read?\n"));
            }
            finally
            {
                pm.Close();
            }
            Assert.Equal(1, pm.IsDeviceAvailable(1234567));
        }

        [Fact]
        public void MeterNotAttachedIsNotAvailable()
        {
            Assert.Equal(0, new AgilentV3500A().IsDeviceAvailable(7654321));
        }

        [Fact]
        public void MeterInUseIsUnavailable()
        {
            PMV3500A_InternalDriver pm = new PMV3500A_InternalDriver("1234567");
            try
            {
                Assert.True(pm.PortOpen);
                Assert.Equal(PortStatus.unavailable, new PMV3500A_InternalDriver().IsDeviceAvailable("1234567"));
            }
            finally
            {
                pm.Close();
            }
        }

        [Fact]
        public void ReadsAndProgramsTheChipEeprom()
        {
            PMV3500A_InternalDriver pm = new PMV3500A_InternalDriver("1234567");
            try
            {
                D2xx_Win32 e2 = new D2xx_Win32();
                Assert.Equal("OK", e2.LoadStructureFromDevice(pm.PortHandle));
                Assert.Equal("V3500A Power Meter", e2.GetDescription());
                Assert.Equal("1234567", e2.GetSerialNumber());
                int maxPower = e2.GetMaxPower();
                e2.SetMaxPower(maxPower + 10);
                Assert.Equal("OK", e2.StoreStructureToDevice(pm.PortHandle));

                D2xx_Win32 again = new D2xx_Win32();
                again.LoadStructureFromDevice(pm.PortHandle);
                Assert.Equal(maxPower + 10, again.GetMaxPower());
                Assert.Equal("V3500A Power Meter", again.GetDescription());
            }
            finally
            {
                pm.Close();
            }
        }

        [Fact]
        public void StoresASixtyFourCharacterDescriptionCutTo63()
        {
            PMV3500A_InternalDriver pm = new PMV3500A_InternalDriver("1234567");
            try
            {
                D2xx_Win32 e2 = new D2xx_Win32();
                e2.LoadStructureFromDevice(pm.PortHandle);
                e2.SetDescription(new string('D', 64));
                Assert.Equal("OK", e2.StoreStructureToDevice(pm.PortHandle));
                D2xx_Win32 again = new D2xx_Win32();
                again.LoadStructureFromDevice(pm.PortHandle);
                Assert.Equal(new string('D', 63), again.GetDescription());
                e2.SetDescription("V3500A Power Meter");
                e2.StoreStructureToDevice(pm.PortHandle);
            }
            finally
            {
                pm.Close();
            }
        }

        [Fact]
        public void ReadsSettingsFileValuesInOrder()
        {
            string dir = Path.GetTempPath();
            File.WriteAllLines(Path.Combine(dir, "soltara_settings.txt"), new[] {
                "! power meter settings", "", "  Serial Number:  1234567 ", "Offset dB: 1.5", "plain line" });
            Assert.Equal(new[] { "1234567", "1.5", "plain line" },
                DataStorage.ReadStringData(dir, "soltara_settings.txt"));
        }
        [Fact]
        public void ServesTheStationAsIPowerMeterV3500()
        {
            AgilentV3500A meter = new AgilentV3500A();
            ZendaZa.IPowerMeterV3500 pm = meter;
            pm.PowerMeterSerialNumber = "1234567";
            Assert.True(pm.IsEquipmentAvailable());
            try
            {
                pm.PowerMeterSetFrequency(2412);
                Assert.Equal("2412000000", meter.SendString("SENS:FREQ?\n"));
                pm.PowerMeterSetBandAndCalFactor("B1", "10700", ZendaZa.RfDirection.Uplink, -30);
                Assert.Equal(20.0, pm.PowerMeterReadPower());    // the sensor's -10 dBm less the -30 dB path loss
                pm.PowerMeterClearRfCorrections("", "Uplink");
                Assert.Equal(-10.0, pm.PowerMeterMeasureChannelPower());
            }
            finally
            {
                pm.ClosePM();
            }
        }
    }
}
