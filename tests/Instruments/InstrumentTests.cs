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

    [Collection("Instrument stand-ins")]
    public class InstrumentTests : IClassFixture<InstrumentBench>, IDisposable
    {
        readonly BelreLio.Loader loader;
        readonly ICache cache;

        public InstrumentTests()
        {
            // A fresh loader per test: the facade then hands out new driver objects.
            loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory);
            loader.SetStatics();
            cache = ZendaZa.Moto.NewCache();
        }

        public void Dispose()
        {
            loader.Dispose();
        }

        [Fact]
        public void DmmPresetReachesTheMeterAtItsGpibAddress()
        {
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
