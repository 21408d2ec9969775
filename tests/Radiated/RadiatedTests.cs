using System.Collections.Generic;
using System.Linq;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using Xunit;
using ZendaZa;

namespace Tests.Radiated
{
    /// <summary>
    /// The radiated steps as a recipe runs them, on the phone stand-in, the V3500 power meter
    /// stand-in (-10 dBm at its sensor) and the CMW500 stand-in as signal generator.
    /// </summary>
    [Collection("Phone stand-in")]
    public class RadiatedTests : IClassFixture<RadiatedBench>
    {
        private const string Wlan24 = "QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_Init_And_Test";
        private readonly RadiatedBench bench;

        public RadiatedTests(RadiatedBench bench)
        {
            this.bench = bench;
        }

        private static SortedList<string, string> Model(params string[] keysAndValues)
        {
            var model = new SortedList<string, string>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                model[keysAndValues[i]] = keysAndValues[i + 1];
            return model;
        }

        private RfTest Step(string name, ICache cache)
        {
            return (RfTest)new RfRecipeCreator().CreateStep(name, cache);
        }

        [Fact]
        public void WlanChannelListRunsEachChannelAgainstTheBandLimits()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Default_WLAN_80211_2_4G_TestChannels", "1,6,11", "Limit_WLAN_2.4GHZ_Min", "10", "Limit_WLAN_2.4GHZ_Max", "30"), out cache);
            cache.Store("FinalUseCase", ZendaZa.UseCase.GPS_Wifi);
            RfTest step = Step(Wlan24, cache);

            Assert.Equal(StepResult.Passed, step.Run(phone, cache));
            string[] checks = step.SubResults.Select(r => r.Key.StepName).ToArray();
            Assert.Equal(new[] { "_CH1", "_CH6", "_CH11" }, checks.Select(c => c.Substring(c.LastIndexOf('_'))));
        }

        [Fact]
        public void WlanReadingOutOfTheBandLimitsFailsTheStep()
        {
            ICache cache;
            // The meter reads -10 dBm less the default -30 dB loss: 20 dBm, above the band's 10.
            IDevice phone = bench.Phone(Model("Default_WLAN_80211_2_4G_TestChannels", "6", "Limit_WLAN_2.4GHZ_Min", "-35", "Limit_WLAN_2.4GHZ_Max", "10"), out cache);
            cache.Store("FinalUseCase", ZendaZa.UseCase.GPS_Wifi);

            Assert.Equal(StepResult.Failed, bench.Run(Wlan24, phone, cache));
        }

        [Fact]
        public void WlanBlankChannelFailsAndNoRetriesStillMeasureOnce()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Default_WLAN_80211_2_4G_TestChannels", "1,,11", "Limit_WLAN_2.4GHZ_Min", "10", "Limit_WLAN_2.4GHZ_Max", "30"), out cache);
            cache.Store("FinalUseCase", ZendaZa.UseCase.GPS_Wifi);
            RfTest step = Step(Wlan24, cache);

            Assert.Equal(StepResult.Failed, step.Run(phone, cache));
            Assert.Equal(2, step.SubResults.Count);    // channels 1 and 11 measured

            phone.ModelDetails["Default_WLAN_80211_2_4G_TestChannels"] = "6";
            phone.ModelDetails["Default_RetryTimes_On_Wlan_Failure"] = "0";
            step = Step(Wlan24, cache);
            Assert.Equal(StepResult.Passed, step.Run(phone, cache));
            Assert.Single(step.SubResults);    // channel 6 measured once
        }

        [Fact]
        public void WlanCalibrationStoresTheWorkedOutPathLoss()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Default_WLAN_80211_2_4G_TestChannels", "6", "Limit_WLAN_2.4GHZ_Min", "-45", "Limit_WLAN_2.4GHZ_Max", "10",
                "Limit_WLAN_2.4GHZ_Cal_Min", "-100", "Limit_WLAN_2.4GHZ_Cal_Max", "0"), out cache);
            cache.Store("FinalUseCase", UseCase.Cal_Radiated);
            RFCalTable table = cache.Read<RFCalTable>("rfCalTable");
            table.StoreCalFactor("DEFAULT,WLAN_80211_2_4G,Uplink,6,-5");

            Assert.Equal(StepResult.Passed, bench.Run(Wlan24, phone, cache));
            // The meter reads -10 dBm less the -5 dB factor: -5 dBm. Loss = factor - (target 15 dBm - reading) = -25.
            double loss = 0;
            table.GetCalFactor("DEFAULT", "WLAN", "WLAN_80211_2_4G", 6, "Uplink", ref loss);
            Assert.Equal(-25, loss, 2);
        }

        [Fact]
        public void WlanCwStepTakesItsBandAndChecksTheReading()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Limit_WLAN_2.4GHZ_Min", "10", "Limit_WLAN_2.4GHZ_Max", "30", "Limit_WLAN_2.4GHZ_Cal_Min", "-100", "Limit_WLAN_2.4GHZ_Cal_Max", "0"), out cache);
            cache.Read<RFCalTable>("rfCalTable").StoreCalFactor("DEFAULT,WLAN_80211_2_4G,Uplink,1,-25");
            // The meter reads -10 dBm less the -25 dB loss: 15 dBm. The calibration moves the loss to -30, so the
            // test step then reads the target in the middle of the limits, 20 dBm.
            Assert.Equal(StepResult.Passed, bench.Run("QC_WlanRadiatedFtm_TxCW_2_4GHz_CH1_Cal", phone, cache));
            RfTest step = Step("QC_WlanRadiatedFtm_TxCW_2_4GHz_CH1_Test", cache);

            Assert.Equal(StepResult.Passed, step.Run(phone, cache));
            Assert.Equal(20, step.SubResults.Single().Key.TestValue, 1);
        }

        [Fact]
        public void Wlan5GhzChannel36CalibrationsReadAndStoreTheFactorOfThe5GhzBand()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Limit_WLAN_5GHZ_Min", "0", "Limit_WLAN_5GHZ_Max", "30", "Limit_WLAN_5GHZ_Cal_Min", "-100", "Limit_WLAN_5GHZ_Cal_Max", "0"), out cache);
            cache.Store("FinalUseCase", UseCase.Cal_Radiated);
            RFCalTable table = cache.Read<RFCalTable>("rfCalTable");
            double loss = 0;
            // The meter reads -10 dBm less the -20 dB factor: 10 dBm. The 8X26 step targets 19 dBm: -20 - (19 - 10) = -29.
            table.StoreCalFactor("DEFAULT,WLAN_80211_5G,Uplink,36,-20");
            Assert.Equal(StepResult.Passed, bench.Run("QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH36_Cal_NoInit", phone, cache));
            table.GetCalFactor("DEFAULT", "WLAN", "WLAN_80211_5G", 36, "Uplink", ref loss);
            Assert.Equal(-29, loss, 2);
            // The Atheros step targets 15 dBm: -20 - (15 - 10) = -25.
            table.StoreCalFactor("DEFAULT,WLAN_80211_5G,Uplink,36,-20");
            Assert.Equal(StepResult.Passed, bench.Run("QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Cal", phone, cache));
            table.GetCalFactor("DEFAULT", "WLAN", "WLAN_80211_5G", 36, "Uplink", ref loss);
            Assert.Equal(-25, loss, 2);
        }

        [Fact]
        public void AtherosLegacyOfdmIsReportedAsTheStandardOfItsBand()
        {
            var parameters = new QualcommWlanRadiatedTxAtherosParameters { WlanBand = RfBand.WLAN_80211_2_4G, WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.LEGACYOFDM };
            Assert.Equal(WlanStandardType.WLAN_80211_G, parameters.Standard);
            parameters.WlanBand = RfBand.WLAN_80211_5G;
            Assert.Equal(WlanStandardType.WLAN_80211_A, parameters.Standard);
            parameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.HT20;
            Assert.Equal(WlanStandardType.WLAN_80211_N, parameters.Standard);
        }

        [Fact]
        public void BluetoothTransmitterTestChecksThePowerAndCalibrationStoresTheLoss()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Limit_BT_TX_PWR_Min", "0", "Limit_BT_TX_PWR_Max", "20", "Limit_BT_TX_PWR_Cal_Min", "-60", "Limit_BT_TX_PWR_Cal_Max", "0",
                "Limit_BT_RX_RSSI_Min", "-80", "Limit_BT_RX_RSSI_Max", "-60"), out cache);
            RFCalTable table = cache.Read<RFCalTable>("rfCalTable");
            table.StoreCalFactor("DEFAULT,BLUETOOTH,Uplink,39,-25");

            Assert.Equal(StepResult.Passed, bench.Run("QC_BT_Cw_RadiatedTxPro_CH39_Test", phone, cache));
            Assert.Equal(StepResult.Passed, bench.Run("QC_BT_Cw_RadiatedTxPro_CH39_Cal", phone, cache));
            // Reading -10 dBm less -25 dB: 15 dBm, target the middle of the limits (10 dBm): loss = -25 - (10 - 15) = -20.
            double loss = 0;
            table.GetCalFactor("DEFAULT", "BLUETOOTH", "BLUETOOTH", 39, "Uplink", ref loss);
            Assert.Equal(-20, loss, 2);
            // The receiver test: the tester sends the step's Bluetooth_PRBS9 waveform, the phone reports -70 dBm.
            Assert.Equal(StepResult.Passed, bench.Run("QC_BT_RadiatedRxQuality_CH39_Test", phone, cache));
        }

        [Fact]
        public void WlanFirmwareDownloadAnsweredWithAFailureStatusFails()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model(), out cache);

            // The phone answers every download (0C1F 00010000) with the status 01, without a failed command.
            Assert.Equal(StepResult.Failed, bench.Run("WlanDownloadFirmwareRf", phone, cache));
        }

        [Fact]
        public void GpsCarrierToNoiseIsCheckedAgainstItsLimits()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Default_QC_Rad_Gps_CN0_Init_And_Test_Retry_Times", "1", "Default_QC_Rad_Gps_CN0_Test_No_Init_Retry_Times", "1",
                "Limit_GPS_CN0_Min", "38", "Limit_GPS_CN0_Max", "50", "Limit_GPS_FREQ_OFFSET_Min", "-5", "Limit_GPS_FREQ_OFFSET_Max", "5"), out cache);
            cache.Store("FinalUseCase", ZendaZa.UseCase.GPS_Wifi);

            Assert.Equal(StepResult.Passed, bench.Run("QC_Rad_Gps_CN0_Init_And_Test", phone, cache));
            // The phone reports 41 dB-Hz: below a 42 dB-Hz limit on every attempt the step fails, with or without the device init.
            phone.ModelDetails["Limit_GPS_CN0_Min"] = "42";
            Assert.Equal(StepResult.Failed, bench.Run("QC_Rad_Gps_CN0_Init_And_Test", phone, cache));
            Assert.Equal(StepResult.Failed, bench.Run("QC_Rad_Gps_CN0_Test_No_Init", phone, cache));
        }

        [Fact]
        public void GpsInitKeepsTheVerifyModeTimerUnderTheUnitItRunsOn()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model(), out cache);
            testapplication.Testapplication.UnitTrackId = "PREVIOUS01";    // the unit tested before

            Assert.Equal(StepResult.Passed, bench.Run("QC_Rad_Gps_CN0_Init", phone, cache));
            Assert.True(testapplication.Testapplication.GlobalDataBank.ContainsKey("EnterGpsVerifyModeTimer_" + RadiatedBench.Serial));
        }

        [Fact]
        public void LteTransmitterAndNrReceiverQualityRunEachChannelAgainstTheirLimits()
        {
            ICache cache;
            IDevice phone = bench.Phone(Model("Default_Lte_Bc03_Uplink_TestChannels", "19300,19575", "Limit_LTE_TX_POWER_Min", "10", "Limit_LTE_TX_POWER_Max", "30",
                "Default_NR5GFR1_n41_Downlink_TestChannels", "518598", "Default_NR5GFR1_RxTest_DlLevel", "-60",
                "Limit_NR5GFR1_RSSI_-60_Min", "-75", "Limit_NR5GFR1_RSSI_-60_Max", "-65"), out cache);
            cache.Store("FinalUseCase", ZendaZa.UseCase.GPS_Wifi);
            RfTest tx = Step("QC_LTE_BC03_RADIATED_TX_QUALITY", cache);

            Assert.Equal(StepResult.Passed, tx.Run(phone, cache));
            Assert.Equal(2, tx.SubResults.Count);
            // The phone reports its receiver level (-70 dBm) through the FTM RF test commands.
            Assert.Equal(StepResult.Passed, bench.Run("QC_NS_N41_RADIATED_RX_C0_QUALITY", phone, cache));
            phone.ModelDetails["Limit_NR5GFR1_RSSI_-60_Min"] = "-68";
            Assert.Equal(StepResult.Failed, bench.Run("QC_NS_N41_RADIATED_RX_C0_QUALITY", phone, cache));
        }
    }
}
