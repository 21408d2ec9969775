using System;
using System.IO;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.SamsungMtk
{
    /// <summary>
    /// MediaTek steps through CSharpMtkMeta's MtkMetaDriver on the META stand-in phone: connect in META mode
    /// over the phone's kernel port, then the calibration library on that connection.
    /// </summary>
    [Collection("Station")]
    public class MtkTests : IClassFixture<SamsungMtkFixture>
    {
        private readonly SamsungMtkFixture station;

        public MtkTests(SamsungMtkFixture station)
        {
            this.station = station;
        }

        /// <summary>
        /// The phone connected in META mode with the library set up, and the tester (the
        /// instrument stand-in, until disposed) found through the cache.
        /// </summary>
        private IDisposable ConnectedToTheTester(ICache cache)
        {
            Assert.Equal(StepResult.Passed, new Mtk_Meta_Dut_Connect_ATM().Run(station.Phone, station.NewCache()));
            Assert.Equal(StepResult.Passed, new Mtk_Meta_Share_Library_Init().Run(station.Phone, station.NewCache()));
            IDisposable instruments = InstrumentStandIn.Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini"));
            try
            {
                cache.Store("RfTestSetAddress", "127.0.0.1");
                cache.Store("RfTestSetControlInterface", "LAN");
                cache.Store("Use_Tcpip_Direct_Connection", true);
                Assert.Equal(StepResult.Passed, new RfRecipeCreator().CreateStep("DetectTestEquipment", cache).Run(station.Phone, cache));
                return instruments;
            }
            catch
            {
                instruments.Dispose();
                throw;
            }
        }

        [Fact]
        public void ConnectThenTheRadiatedLteTxTestMeasuresThePhone()
        {
            Assert.Equal(StepResult.Passed, new Mtk_Meta_Dut_Connect_ATM().Run(station.Phone, station.NewCache()));
            Assert.True(Testapplication_NSFT.MtkMetaDrivers.m_bMetaConnected);
            Assert.Equal(StepResult.Passed, new Mtk_Meta_Share_Library_Init().Run(station.Phone, station.NewCache()));

            global::SoltaRa.AgilentV3500A meter = new global::SoltaRa.AgilentV3500A();
            IPowerMeterV3500 pm = meter;
            pm.PowerMeterSerialNumber = "1234567";
            Assert.True(pm.IsEquipmentAvailable());
            try
            {
                ICache cache = station.NewCache();
                cache.Store<IPowerMeter>("powerMeter", pm);
                Assert.Equal(StepResult.Passed, new Mtk_Rad_Lte_Bc03_Tx_Test().Run(station.Phone, cache));
            }
            finally
            {
                // The step left its cal factor on the meter (as a real meter keeps it until reset).
                meter.SendString("*RST\n");
                pm.ClosePM();
            }
        }

        [Fact]
        public void TheRadiatedWcdmaRxTestReadsTheRssiOnEachChannel()
        {
            ICache cache = station.NewCache();
            using (ConnectedToTheTester(cache))
            {
                // The step reads the RSSI without setting the UBIN mode up, and releases it after each channel.
                Assert.Equal(StepResult.Passed, new Mtk_Rad_Wcdma_900_Rx_Test().Run(station.Phone, cache));
            }
        }

        [Fact]
        public void GpsCalibrationWithTheLossOutOfItsRangeFails()
        {
            ICache cache = station.NewCache();
            cache.Store("FinalUseCase", UseCase.Cal_Radiated);
            using (ConnectedToTheTester(cache))
            {
                // The phone reports CN0 40.5 dB-Hz: loss = -64 - (78 - 40.5) = -101.5, below the step's -95.
                cache.Read<RFCalTable>("rfCalTable").StoreCalFactor(station.Phone.Model + ",GPS,Downlink,1,-64");

                Assert.Equal(StepResult.Failed, new Mtk_Rad_Gps_Rx_Test().Run(station.Phone, cache));
            }
        }
    }
}
