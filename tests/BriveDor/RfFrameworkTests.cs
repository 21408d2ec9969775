using System;
using System.Collections.Generic;
using System.Linq;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.BriveDor
{
    /// <summary>
    /// The RF step framework as the program joins it: the loader's facade, its cache and device.
    /// </summary>
    public class RfFrameworkTests
    {
        private static BelreLio.Device Device(SortedList<string, string> modelFile)
        {
            var device = new BelreLio.Device(null, string.Empty, 1, BelreLio.Device.FakeInterfaceName);
            device.UpdateModel("DEFAULT", "Carrier", modelFile);
            return device;
        }

        [Fact]
        public void CreatorListsConcreteStepsAndMakesThemByName()
        {
            var creator = new RfRecipeCreator();
            Assert.Contains("CalFileLoadRf", creator.SupportedSteps);
            Assert.DoesNotContain("RfTest", creator.SupportedSteps);
            Assert.IsType<CalFileLoadRf>(creator.CreateStep("calfileloadrf", null));
            Assert.Throws<NotSupportedException>(() => creator.CreateStep("RfTest", null));      // abstract
            Assert.Throws<NotSupportedException>(() => creator.CreateStep("NoSuchStep", null));
        }

        [Fact]
        public void CalFileLoadRfCachesTheProgramsLossTable()
        {
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                ICache cache = ZendaZa.Moto.NewCache();
                IRecipeStep step = new RfRecipeCreator().CreateStep("CalFileLoadRf", cache);

                Assert.Equal(StepResult.Passed, step.Run(Device(new SortedList<string, string>()), cache));

                string channels = string.Empty, losses = string.Empty;
                cache.Read<RFCalTable>("rfCalTable").GetCalFactor("DEFAULT", "LTE", "LTE_BC4", "Uplink", ref channels, ref losses);
                Assert.Equal("20175", channels);
                Assert.Equal("25.5", losses);
            }
        }

        [Fact]
        public void AWrittenLossTableReadsBackWithItsFirstRow()
        {
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "losses-" + Guid.NewGuid() + ".txt");
                var written = new RFCalTable();
                written.StoreCalFactor("XT2201-1,LTE_BC4,Uplink,20175,-25.5");
                written.StoreCalFactor("XT2201-1,LTE_BC4,Uplink,20300,-26");
                written.WriteCalFile(path);

                var read = new RFCalTable();
                read.ReadCalFile(path);
                string channels = string.Empty, losses = string.Empty;
                read.GetCalFactor("XT2201-1", "LTE", "LTE_BC4", "Uplink", ref channels, ref losses);
                Assert.Equal("20175,20300", channels);
                Assert.Equal("25.5,26", losses);
            }
        }

        [Fact]
        public void LimitsAndDefaultsComeFromTheModelFile()
        {
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                var device = Device(new SortedList<string, string> { { "Limit_TxPower_Min", "20" }, { "Limit_TxPower_Max", "25" }, { "Default_Lte_Bc04_Mid_Channel_Uplink", "20100" } });
                var step = new CalFileLoadRf();

                TestSpec spec = step.GetTestSpecFromModelDetailFile(device, "TxPower");
                Assert.NotNull(spec);
                Assert.Equal(20100, step.GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175));
                Assert.Equal(20175, step.GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20175));
                Assert.Equal(StepResult.Passed, step.CheckLimits(device, "TxPower", 23.0, step.GetLSL(device, "TxPower"), step.GetUSL(device, "TxPower")));
                Assert.Equal(StepResult.Failed, step.CheckLimits(device, "TxPower", 25.1, 20, 25));
                Assert.Throws<NotSupportedException>(() => step.GetUSL(device, "Evm"));
                Assert.Equal(StepResult.Failed, step.SubResults.Single(r => r.Key.StepName == "CalFileLoadRf-LimitCheckTxPower").Value);
            }
        }

        /// <summary>An index in the upper half of the spectrum reads its mirror bin: a 50 Hz tone shows at bin 1024 - 50 too.</summary>
        [Fact]
        public void DftAmplitudeAtAnUpperHalfIndexIsItsMirrorBin()
        {
            var tone = Enumerable.Range(0, 1024).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1024)).ToList();
            var dft = new global::Calc.DiscreteFourierTransform<double>(tone, 1024, global::Calc.WindowFunction.NONE);
            Assert.Equal(Math.Sqrt(0.5), dft.AmplitudeAtIndex(50), 9);
            Assert.Equal(Math.Sqrt(0.5), dft.AmplitudeAtIndex(1024 - 50), 9);
        }
    }
}
