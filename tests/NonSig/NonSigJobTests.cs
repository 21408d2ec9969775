using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.NonSig
{
    /// <summary>
    /// The non-signalling steps as a recipe runs them (DetectTestEquipment and CalFileLoadRf first), on the
    /// CMW500 stand-in and the two stand-in phones of NonSigFixture (receiver in and out of limits).
    /// </summary>
    [Collection("Phone stand-in")]
    public class NonSigJobTests : IClassFixture<NonSigFixture>
    {
        private const string LteLimits = "LTE_TX_POWER LTE_FREQ_ERROR LTE_EVM LTE_SF_R1_RIPPLE LTE_SF_R1MAX_SUBCARRIER LTE_SF_R1MIN_SUBCARRIER " +
            "LTE_ACLR_UPPER_UTRA_1 LTE_ACLR_UPPER_UTRA_2 LTE_ACLR_UPPER_EUTRA_1 LTE_ACLR_LOWER_UTRA_1 LTE_ACLR_LOWER_UTRA_2 LTE_ACLR_LOWER_EUTRA_1 LTE_BLER";
        private const string WcdmaLimits = "WCDMA_RSSI_-90 WCDMA_RSSI_-80 WCDMA_RSSI_-70 WCDMA_RSSI_-60 WCDMA_RSSI_-50 " +
            "WCDMA_OPEN_LOOP_POWER_11dBm WCDMA_OPEN_LOOP_POWER_1dBm WCDMA_OPEN_LOOP_POWER_-9dBm WCDMA_OPEN_LOOP_POWER_-19dBm WCDMA_OPEN_LOOP_POWER_-29dBm";
        private const string CdmaLimits = "TX_POWER RSSI_-45 RSSI_-65 RSSI_-85 RSSI_-95 OPEN_LOOP_POWER_-28dBm OPEN_LOOP_POWER_-8dBm OPEN_LOOP_POWER_12dBm OPEN_LOOP_POWER_22dBm";
        private const string TdscdmaLimits = "TDSCDMA_MAX_POWER TDSCDMA_FREQ_ERROR TDSCDMA_EVM TDSCDMA_ACLR_+3.2MHz TDSCDMA_ACLR_+1.6MHZ TDSCDMA_ACLR_-1.6MHZ TDSCDMA_ACLR_-3.2MHZ TDSCDMA_BER";
        private readonly NonSigFixture phones;
        private readonly string ini = Path.Combine(Path.GetTempPath(), "nonsig-instruments.ini");

        public NonSigJobTests(NonSigFixture phones)
        {
            this.phones = phones;
        }

        /// <summary>The tester's settings, its uplink measurements reading the phone's power as <paramref name="power"/> dBm.</summary>
        private void Tester(double power)
        {
            string p = power.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string[] waveforms = { "LTE_ProductionTest_1_v01", "LTE_ProductionTest_TDD_1_OCNG_CRNTI100", "WCDMA_downlink_RMC12_2_CLP_Normal_QC", "WCDMA_downlink_RMC12_2_CLP_UpArrowsCommand_QC", "RMC12_2_MultiSegment_0_9_A02",
                "CDMA_downlink_RC1_CLP__11_0_QC", "C2K_Ch387_RC1_L15p6_L16p3_multisegm01", "TDSCDMA_onlyDTCH_PN9_TFCI3_MultiSegmentB" };
            File.WriteAllText(ini, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini"))
                .Replace("FETC:GPRF:MEAS:POW:CURR? = 0,-10.2", "FETC:GPRF:MEAS:POW:CURR? = 0," + p).Replace("CONFigure:FDCorrection:USAGe? RF1C = \"\",\"\"",
                string.Join("\n", "CONFigure:FDCorrection:USAGe? RF1C = \"\",\"\"", "CONFigure:FDCorrection:USAGe? RF3C = \"\",\"\"",
                    "MMEM:CAT? 'D:\\Rohde-Schwarz\\CMW\\Data\\waveform' = 0,0," + string.Join(",", waveforms.Select(w => "\"" + w + ".wv,BIN,1000\"")),
                    // LTE modulation: reliability, EVM rms/peak (2, 3), ..., power (12), IQ offset (14), frequency error (15), power (16, 17).
                    "FETC:LTE:MEAS:MEV:MOD:AVER? = 0,0,2.1,3.5,0,QPSK,50,1,2,5,20,22," + p + ",0,-40,10.0," + p + "," + p,
                    "FETC:LTE:MEAS:MEV:TRAC:PMON? = 0," + p,
                    "FETC:LTE:MEAS:MEV:ACLR:AVER? = 0,-50,-45,-40," + p + ",-40,-45,-50",
                    "FETC:LTE:MEAS:MEV:TRAC:ESFL? = 0,-1.0,-1.2,-0.8",
                    "FETC:LTE:MEAS:MEV:ESFL:AVER? = 0,0,2.0,NCAP,0,0",
                    "FETC:LTE:MEAS:MEV:ESFL:CURR:SCIN? = 0,0,10,20",
                    "FETC:WCDM:MEAS:MEV:MOD:AVER? = 0,3.0,8.0,0,0,1.5,0,-40,-40,10,0," + p + ",0,-30",
                    // CDMA modulation: frequency error (9), time error (10), power (11), waveform quality (13).
                    "FETC:CDMA:MEAS:MEV:MOD:AVER? = 0,0,0,0,0,0,0,0,0,10,0.1," + p + ",0,0.99",
                    // TD-SCDMA modulation: EVM rms/peak (1, 2), frequency error (10), power (11); spectrum: power, then the adjacent channels.
                    "FETC:TDSC:MEAS:MEV:MOD:AVER? = 0,3.0,8.0,0,0,1.5,0,-40,-40,0,10," + p + ",0,-30",
                    "FETC:TDSC:MEAS:MEV:SPEC:AVER? = 0," + p + ",-40,-35,-35,-40")));
        }

        private IDevice Phone(string serial, string limits, out ICache cache, params string[] model)
        {
            IDevice phone = phones.Phone(serial);
            Model(phone, limits, model);
            cache = ZendaZa.Moto.NewCache();
            cache.Store("RfTestSetType", "CMW500");
            cache.Store("RfTestSetAddress", "127.0.0.1");
            cache.Store("RfTestSetControlInterface", "LAN");
            cache.Store("Use_Tcpip_Direct_Connection", true);
            cache.Store<ITestCommand>("tcmd", ((BelreLio.Device)phone).TestCommand());
            Assert.Equal(StepResult.Passed, Run("DetectTestEquipment", phone, cache));
            Assert.Equal(StepResult.Passed, Run("CalFileLoadRf", phone, cache));
            return phone;
        }

        /// <summary>The model file's limits: each named one wide open, then the given keys and values.</summary>
        private static void Model(IDevice phone, string limits, params string[] model)
        {
            var details = new SortedList<string, string>();
            foreach (string limit in limits.Split(' '))
            {
                details["Limit_" + limit + "_Min"] = "-100";
                details["Limit_" + limit + "_Max"] = "100";
            }
            for (int i = 0; i < model.Length; i += 2)
                details[model[i]] = model[i + 1];
            ((BelreLio.Device)phone).UpdateModel("DEFAULT", "Carrier", details);
        }

        private static RfTest Step(string name, ICache cache)
        {
            return (RfTest)new RfRecipeCreator().CreateStep(name, cache);
        }

        private static StepResult Run(string name, IDevice phone, ICache cache)
        {
            return Step(name, cache).Run(phone, cache);
        }

        [Fact]
        public void LteTxQualityStepsThroughItsChannelsAndFailsOutOfLimits()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, LteLimits, out cache, "Limit_LTE_TX_POWER_Min", "18", "Limit_LTE_TX_POWER_Max", "25");
                RfTest step = Step("NonSigLteBc04_TxQuality_Test_ChByCh", cache);
                Assert.Equal(StepResult.Passed, step.Run(phone, cache));
                Assert.Equal(new[] { "CH20175", "CH20000", "CH20350" }, step.SubResults.Select(r => r.Key.StepName).Where(n => n.Contains("LTE_TX_POWER"))
                    .Select(n => n.Substring(n.LastIndexOf('_') + 1)));

                Tester(10.0);
                step = Step("NonSigLteBc04TxQualityMidRf", cache);
                Assert.ThrowsAny<Exception>(() => step.Run(phone, cache));
                Assert.Equal(StepResult.Failed, step.SubResults.Single(r => r.Key.StepName.Contains("LTE_TX_POWER")).Value);
            }
        }

        [Fact]
        public void LteRxSensitivityPassesOnAGoodReceiverAndFailsOnABadOne()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                string[] bler = { "Limit_LTE_BLER_Min", "0", "Limit_LTE_BLER_Max", "5" };
                IDevice good = Phone(NonSigFixture.Good, LteLimits, out cache, bler);
                Assert.Equal(StepResult.Passed, Run("NonSigLteBc04RxSensitivityMidRf", good, cache));

                IDevice bad = Phone(NonSigFixture.Bad, LteLimits, out cache, bler);
                RfTest step = Step("NonSigLteBc04RxSensitivityMidRf", cache);
                Assert.ThrowsAny<Exception>(() => step.Run(bad, cache));
                Assert.Equal(StepResult.Failed, step.SubResults.Single().Value);
            }
        }

        [Fact]
        public void LteStepsSetTheTesterToTheBandAndDuplexOfTheirName()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, LteLimits, out cache);
                TestSetCMW500 tester = (TestSetCMW500)cache.Read<ITestSet>("testSet");
                Func<string> bandAndDuplex = () => tester.Query("CONF:LTE:MEAS:BAND?").Trim() + " " + tester.Query("CONF:LTE:MEAS:MEV:DMOD?").Trim();
                Assert.Equal(StepResult.Passed, Run("NonSigLteBc17CalRf", phone, cache));
                Assert.Equal("OB17 FDD", bandAndDuplex());
                Assert.Equal(StepResult.Passed, Run("NonSigLteBc39CalRf", phone, cache));
                Assert.Equal(StepResult.Passed, Run("NonSigLteBc39TxQualityRf", phone, cache));
                Assert.Equal("OB39 TDD", bandAndDuplex());
            }
        }

        [Fact]
        public void WcdmaCalibrationStoresThePathLossAndTheOpenLoopTestChecksIt()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, WcdmaLimits, out cache);
                Assert.Equal(StepResult.Passed, Run("NonSigWcdma_2100_Tx_Rx_Cal_ChByCh", phone, cache));
                // Worked out from the tester's 21.5 dBm reading of the phone's uplink.
                double loss = 0;
                cache.Read<RFCalTable>("rfCalTable").GetCalFactor("DEFAULT", "WCDMA", "WCDMA_BC1", 9750, "Uplink", ref loss);
                Assert.Equal(-22.5, loss, 2);

                Assert.Equal(StepResult.Passed, Run("NonSigWcdma_2100_TxOpenLoop_RSSI_Test", phone, cache));
                Model(phone, WcdmaLimits, "Limit_WCDMA_OPEN_LOOP_POWER_11dBm_Max", "5");
                RfTest step = Step("NonSigWcdma_2100_TxOpenLoop_RSSI_Test", cache);
                Assert.Equal(StepResult.Failed, step.Run(phone, cache));
                Assert.Equal(StepResult.Failed, step.SubResults.First(r => r.Key.StepName.Contains("OPEN_LOOP_POWER_11dBm")).Value);
            }
        }

        [Fact]
        public void CdmaOpenLoopAfterCalibrationPassesInLimitsAndFailsOutOfThem()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, CdmaLimits, out cache);
                Assert.Equal(StepResult.Passed, Run("NonSigCdma800CalRf", phone, cache));
                Assert.Equal(StepResult.Passed, Run("NonSigCdma800OpenLoopRf", phone, cache));

                Model(phone, CdmaLimits, "Limit_OPEN_LOOP_POWER_-28dBm_Max", "5");
                RfTest step = Step("NonSigCdma800OpenLoopRf", cache);
                Assert.Equal(StepResult.Failed, step.Run(phone, cache));
                Assert.Equal(StepResult.Failed, step.SubResults.First().Value);
            }
        }

        [Fact]
        public void CdmaOpenLoopWithNoAttemptsConfiguredDoesNotPass()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, CdmaLimits, out cache, "Default_RetryTimes_On_Cdma_Failure", "0");
                Assert.Equal(StepResult.Failed, Run("NonSigCdma1900OpenLoopRf_LowCh50", phone, cache));
            }
        }

        /// <summary>The LTE quality step with Tx current asked for, which the tester does not measure.</summary>
        private class LteTxQualityWithTxCurrent : NonSigLteBc04TxQualityMidRf
        {
            protected override void Lte_Set_Parameters(IDevice device)
            {
                base.Lte_Set_Parameters(device);
                parameters.MeasureTxCurrent = YesNoParameter.Yes;
            }
        }

        /// <summary>Runs the step on the good phone: it passes within a minute, on the tester's readings alone.</summary>
        private void EndsOnTheTestersReadings(Func<RfTest> step, string limits, params string[] model)
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, limits, out cache, model);
                Task<StepResult> run = Task.Run(() => step().Run(phone, cache));
                Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the step waits for a Tx current reading that nothing takes");
                Assert.Equal(StepResult.Passed, run.Result);
            }
        }

        [Fact]
        public void LteTxQualityWithTxCurrentAskedForEndsOnTheTestersReadings()
        {
            EndsOnTheTestersReadings(() => new LteTxQualityWithTxCurrent(), LteLimits, "Limit_LTE_TX_POWER_Min", "18", "Limit_LTE_TX_POWER_Max", "25");
        }

        /// <summary>The CDMA open loop step with Tx current asked for, which the tester does not measure.</summary>
        private class CdmaOpenLoopWithTxCurrent : NonSigCdma800_OpenLoop_Test_ChByCh
        {
            protected override void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
            {
                base.Cdma_Set_Unique_Parameters(device, isRunningCalibration);
                parameters.MeasureTxCurrent = YesNoParameter.Yes;
            }
        }

        [Fact]
        public void CdmaOpenLoopWithTxCurrentAskedForEndsOnTheTestersReadings()
        {
            EndsOnTheTestersReadings(() => new CdmaOpenLoopWithTxCurrent(), CdmaLimits);
        }

        [Fact]
        public void TdscdmaCalibrationStoresThePathLossAndTheQualityTestFailsOutOfLimits()
        {
            Tester(21.5);
            using (InstrumentStandIn.Program.Start(ini))
            {
                ICache cache;
                IDevice phone = Phone(NonSigFixture.Good, TdscdmaLimits, out cache);
                Assert.Equal(StepResult.Passed, Run("NonSigTdscdma_Bc34_Tx_Rx_Cal", phone, cache));
                // The tester's 21.5 dBm reading of the phone's 24 dBm uplink, through the -30 dB loss the cal starts from.
                double loss = 0;
                cache.Read<RFCalTable>("rfCalTable").GetCalFactor("DEFAULT", "TD_SCDMA", "TDSCDMA_BC34", 10054, "Uplink", ref loss);
                Assert.Equal(-32.5, loss, 2);

                Assert.Equal(StepResult.Passed, Run("NonSigTdscdma_Bc34_TxQuality_RxSensitivity_Test", phone, cache));
                Model(phone, TdscdmaLimits, "Limit_TDSCDMA_MAX_POWER_Max", "5");
                RfTest step = Step("NonSigTdscdma_Bc34_TxQuality_RxSensitivity_Test", cache);
                Assert.Equal(StepResult.Failed, step.Run(phone, cache));
                Assert.Equal(StepResult.Failed, step.SubResults.First(r => r.Key.StepName.Contains("TDSCDMA_MAX_POWER")).Value);
            }
        }
    }
}
