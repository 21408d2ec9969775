using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZendaZa;

namespace Tests.Instruments
{
    /// <summary>
    /// The instrument stand-ins (stubs/Instruments, instruments.ini) listening on 127.0.0.1 while
    /// the tests run; the drivers reach them through visa.map and the raw SCPI socket.
    /// </summary>
    public sealed class InstrumentBench : IDisposable
    {
        readonly IDisposable instruments;

        public InstrumentBench()
        {
            instruments = InstrumentStandIn.Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini"));
        }

        public void Dispose()
        {
            instruments.Dispose();
        }
    }

    /// <summary>
    /// The instrument steps as a recipe runs them: brivedor's step creator, a station cache with
    /// the instrument settings (all addresses on this machine) and a phone.
    /// </summary>
    [Collection("Instrument stand-ins")]
    public class InstrumentTests : IClassFixture<InstrumentBench>, IDisposable
    {
        readonly BelreLio.Loader loader;
        readonly ICache cache;
        readonly IDevice device = new BelreLio.Device("INSTR0001", "1-1", 1, "Instruments");

        public InstrumentTests()
        {
            // A fresh loader per test: the facade then hands out new driver objects.
            loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory);
            loader.SetStatics();
            cache = ZendaZa.Moto.NewCache();
            cache.Store("RfTestSetType", "CMW500");
            cache.Store("RfTestSetAddress", "127.0.0.1");
            cache.Store("RfTestSetControlInterface", "LAN");
            cache.Store("Use_Tcpip_Direct_Connection", true);
        }

        public void Dispose()
        {
            loader.Dispose();
        }

        StepResult Run(string step)
        {
            IRecipeCreator creator = loader.LoadInterfaces<IRecipeCreator>(new List<string> { "brivedor" })[0];
            return creator.CreateStep(step, cache).Run(device, cache);
        }

        [Fact]
        public void DetectTestEquipmentFindsTheTesterAndKeepsIt()
        {
            Assert.Equal(StepResult.Passed, Run("DetectTestEquipment"));

            ITestSet testSet = cache.Read<ITestSet>("testSet");
            Assert.Same(ZendaZa.Moto.TestSetCMW500, testSet);
            Assert.Equal(TestSetType.CMW500, cache.Read<TestSetType>("testSetType"));
            Assert.StartsWith("Rohde&Schwarz,CMW", testSet.Read("*IDN?"));
        }

        [Fact]
        public void AutoDetectTakesTheTesterAsPowerMeterWhenItHasThe6GHzOption()
        {
            Assert.Equal(StepResult.Passed, Run("AutoDetectTestEquipment"));

            Assert.Same(cache.Read<ITestSet>("testSet"), cache.Read<IPowerMeter>("powerMeter"));
            Assert.Equal("CMW500_6GHZ", cache.Read<object>("PowerMeterType").ToString());
        }

        [Fact]
        public void AutoDetectWithNoTesterTypeStillTakesTheV3500()
        {
            cache.Store("RfTestSetType", "");
            cache.Store("RfPowerMeterV3500SerialNumber", "MY1234567");

            Assert.Equal(StepResult.Passed, Run("AutoDetectTestEquipment"));
            Assert.Null(cache.Read<ITestSet>("testSet"));
            Assert.Equal("AGILENT_V3500", cache.Read<object>("PowerMeterType").ToString());
        }

        [Fact]
        public void DetectionFailsWhenTheTesterDoesNotAnswer()
        {
            // 127.0.0.2 answers a ping (loopback) but no tester listens there.
            cache.Store("RfTestSetAddress", "127.0.0.2");

            Assert.Equal(StepResult.Failed, Run("DetectTestEquipment"));
            Assert.Null(cache.Read<ITestSet>("testSet"));
        }

        [Fact]
        public void PowerMeterInitRfSetsUpTheV3500WithTheConfiguredSerialNumber()
        {
            cache.Store("RfPowerMeterV3500SerialNumber", "MY1234567");

            Assert.Equal(StepResult.Passed, Run("PowerMeterInitRf"));
            IPowerMeter meter = cache.Read<IPowerMeter>("powerMeter");
            Assert.Equal("1234567", meter.PowerMeterSerialNumber);
            Assert.True(meter.IsEquipmentAvailable());
        }

        [Fact]
        public void InitDigitalMultiMeterPresetsTheMeterAndItsScanChecksTheOffCurrent()
        {
            cache.Store("DMMType", "KeySight34972A_34901A");
            cache.Store("DMMControlInterface", "GPIB");
            cache.Store("DMMAddress", "9");

            Assert.Equal(StepResult.Passed, Run("InitDigitalMultiMeter"));
            Assert.Contains("34972A", cache.Read<IDMM>("dmm").QueryCmd("*IDN?"));

            // Two channels, two sweeps with channel numbers: each reads 25 uA (instruments.ini).
            device.ModelDetails["Default_34972A_CurrentTest_ScanList"] = "121:122";
            device.ModelDetails["Default_34972A_CurrentTest_SweepCount"] = "2";
            device.ModelDetails["Default_34972A_CurrentTest_ReadingFormat_ChannelON"] = "ON";
            device.ModelDetails["Limit_PCB_Off_Current_uA_Min"] = "20";
            device.ModelDetails["Limit_PCB_Off_Current_uA_Max"] = "30";
            Assert.Equal(StepResult.Passed, Run("MeasureOffCurrentVia34972A"));
            device.ModelDetails["Limit_PCB_Off_Current_uA_Max"] = "24";
            Assert.Equal(StepResult.Failed, Run("MeasureOffCurrentVia34972A"));
        }

        [Fact]
        public void OffCurrentFailsWhenTheSupplyStopsAnsweringDuringTheMeasurement()
        {
            cache.Store<IPowerSupply>("powerSupply", new SupplyThatStopsAnswering());
            device.ModelDetails["Limit_PCB_Off_Current_uA_Min"] = "0";
            device.ModelDetails["Limit_PCB_Off_Current_uA_Max"] = "100";
            device.ModelDetails["Default_Loop_Count_For_Current_Test"] = "1";

            Assert.Equal(StepResult.Failed, Run("MeasureOffCurrent"));
        }

        [Fact]
        public void SetPSOnSetsUpTheSupplyAndTurnsTheBatteryOutputOn()
        {
            cache.Store("PowerSupplyAddress", "5");
            cache.Store("PowerSupplyControlInterface", "GPIB");

            Assert.Equal(StepResult.Passed, Run("SetPSOn"));
            // The phone draws 0.25 A (instruments.ini); the driver reads mA.
            Assert.Equal(250, cache.Read<IPowerSupply>("powerSupply").MeasureCurrent(), 6);
        }

        [Fact]
        public void TempTestResetsTheTester()
        {
            Assert.Equal(StepResult.Passed, Run("DetectTestEquipment"));
            ITestSet testSet = cache.Read<ITestSet>("testSet");
            testSet.Write("CONF:LTE:MEAS:RFS:ENP 5");

            // What the Debug tab's TestBelreLio button runs (Moto.RunTempTest("brivedor", ...)).
            loader.LoadInterface<ITempTest>("brivedor").Testing("TestEquipment");

            // *RST dropped the 5 dBm; the reset then leaves the LTE expected power at its minimum (KM500 installed).
            Assert.Equal("-47", testSet.Read("CONF:LTE:MEAS:RFS:ENP?").Trim());
        }

        [Fact]
        public void LteChannelPowerAloneAsksTheTesterForAtLeastOnePowerStatistic()
        {
            Assert.Equal(StepResult.Passed, Run("DetectTestEquipment"));
            ITestSet testSet = cache.Read<ITestSet>("testSet");
            IPowerMeter meter = (IPowerMeter)testSet;
            meter.PowerMeterSetSignalType("LTE_FDD");
            meter.PowerMeterMeasureChannelPower();

            // The tester takes statistic counts of 1 to 1000; 0 is refused.
            Assert.Equal("1", testSet.Read("CONF:LTE:MEAS:MEV:SCO:POW?").Trim());
        }

        [Fact]
        public void AnAnalyzerSetToCdmaWithEvdoTakesTheCdmaSetup()
        {
            Assert.Equal(StepResult.Passed, Run("DetectTestEquipment"));
            ITestSet testSet = cache.Read<ITestSet>("testSet");
            IRfSignalAnalyzer analyzer = (IRfSignalAnalyzer)testSet;
            analyzer.IRfSignalAnalyzerSetSignalType("MultimodeCdmaEvdo");
            analyzer.IRfSignalAnalyzerSetExpectedPower(10);

            Assert.Equal("10", testSet.Read("CONF:CDMA:MEAS:RFS:ENP?").Trim());
        }
    }

    /// <summary>A supply that gives one current reading (0.05 mA) and then no longer answers.</summary>
    class SupplyThatStopsAnswering : IPowerSupply
    {
        int readings;
        public string psAddress { get; set; }
        public TestSetControlInterfaceType psControlInterfaceType { get; set; }
        public VISATYPE visaType { get; set; }
        public int PowerSupplyChannel { get; set; }
        public void Reset() { }
        public void Write(string output) { }
        public string Read(string output) { return string.Empty; }
        public string ReadOPC() { return "1"; }
        public void SetVoltage(double volt) { }
        public void SetCurrent(double current) { }
        public void SetOutputOn() { }
        public void SetOutputOff() { }
        public double ReadCurrent() { return MeasureCurrent(); }
        public void SetCurrentLimit(double currentLimit) { }
        public void SetCurrentLimitType(string currentLimiType) { }
        public void SetOutputResponseMode(string outputResponseMode) { }
        public void SetOutputState(string outputState) { }
        public double MeasureCurrent()
        {
            if (readings++ > 0)
                throw new IOException("The supply does not answer");
            return 0.05;
        }
        public void SetCurrentMeasureRange(string currentMeasureRange) { }
        public void SetLoadCapacitanceCompensation(string capacitanceCompensation) { }
    }
}
