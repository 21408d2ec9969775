using System;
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
    /// The instruments as the program hands them out (the loader over the program folder and the
    /// facade), set up the way the detection and init steps set them up.
    /// </summary>
    [Collection("Instrument stand-ins")]
    public class InstrumentTests : IClassFixture<InstrumentBench>, IDisposable
    {
        readonly BelreLio.Loader loader;

        public InstrumentTests()
        {
            // A fresh loader per test: the facade then hands out new driver objects.
            loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory);
            loader.SetStatics();
        }

        public void Dispose()
        {
            loader.Dispose();
        }

        static ITestSet Tester(string address)
        {
            // As DetectTestEquipment does with the settings RfTestSetAddress and Use_Tcpip_Direct_Connection.
            ITestSet testSet = ZendaZa.Moto.TestSetCMW500;
            testSet.InstrumentAddress = address;
            testSet.TestSetControlInterfaceType = TestSetControlInterfaceType.LAN;
            testSet.bUseTcpipDirectConnection = true;
            return testSet;
        }

        [Fact]
        public void TheTesterAnswersItsIdentityAndResets()
        {
            ITestSet testSet = Tester("127.0.0.1");
            Assert.StartsWith("Rohde&Schwarz,CMW", testSet.Read("*IDN?"));

            testSet.Write("CONF:LTE:MEAS:RFS:ENP 5");
            testSet.ResetTestSet();
            // *RST dropped the 5 dBm; the reset then leaves the LTE expected power at its minimum (KM500 installed).
            Assert.Equal("-47", testSet.Read("CONF:LTE:MEAS:RFS:ENP?").Trim());
        }

        [Fact]
        public void TheTesterAsPowerMeterReadsThePowerAtItsInput()
        {
            // AutoDetectTestEquipment hands the CMW500 out as the power meter when it has KB036.
            Tester("127.0.0.1").ResetTestSet();
            IPowerMeter meter = ZendaZa.Moto.TestSetCMW500;
            meter.PowerMeterSetFrequency(2441);

            // instruments.ini: READ:GPRF:MEAS:POW:AVER? = 0,-10.2 (reliability, dBm).
            Assert.Equal(-10.2, meter.PowerMeterMeasureChannelPower());
        }

        [Fact]
        public void ATesterThatDoesNotAnswerFailsAndIsTriedAgain()
        {
            // 127.0.0.2 answers a ping (loopback) but no tester listens there.
            ITestSet testSet = Tester("127.0.0.2");
            Assert.Throws<ApplicationException>(() => testSet.Read("*IDN?"));

            testSet.InstrumentAddress = "127.0.0.1";
            Assert.StartsWith("Rohde&Schwarz,CMW", testSet.Read("*IDN?"));
        }

        [Fact]
        public void TempTestResetsTheTester()
        {
            ITestSet testSet = Tester("127.0.0.1");
            testSet.Write("CONF:LTE:MEAS:RFS:ENP 5");

            // What the Debug tab's TestBelreLio button runs (Moto.RunTempTest("brivedor", ...)).
            loader.LoadInterface<ITempTest>("brivedor").Testing("TestEquipment");

            Assert.Equal("-47", testSet.Read("CONF:LTE:MEAS:RFS:ENP?").Trim());
        }

        [Fact]
        public void DmmPresetReachesTheMeterAtItsGpibAddress()
        {
            // As InitDigitalMultiMeter does with DMMAddress and DMMControlInterface.
            IDMM dmm = ZendaZa.Moto.DMM_34972A_34901A;
            dmm.Address = "9";
            dmm.ControlInterfaceType = TestSetControlInterfaceType.GPIB;
            dmm.Preset();

            Assert.StartsWith("Agilent Technologies,34972A", dmm.QueryCmd("*IDN?"));
        }

        [Fact]
        public void PowerSupplyOutputOnDrawsTheLoadCurrentWithinTheLimit()
        {
            IPowerSupply supply = ZendaZa.Moto.PowerSupplyAgilent;
            supply.psAddress = "5";
            supply.psControlInterfaceType = TestSetControlInterfaceType.GPIB;
            supply.PowerSupplyChannel = 1;
            supply.Reset();
            supply.SetVoltage(3.8);
            supply.SetCurrentLimit(0.2);
            Assert.Equal(0, supply.MeasureCurrent());

            // The driver reads in mA: the phone draws 0.25 A, the limit holds it at 0.2 A.
            supply.SetOutputState("On");
            Assert.Equal(200, supply.MeasureCurrent(), 6);
        }
    }
}
