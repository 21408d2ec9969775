using System;
using System.IO;
using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.Ports
{
    /// <summary>The audio and wireless charger steps run by name on the phone stand-in, the sound card and relay stand-ins.</summary>
    [Collection("Ports phone stand-in")]
    public class AudioWirelessTests
    {
        private readonly PortsFixture fixture;

        public AudioWirelessTests(PortsFixture fixture)
        {
            this.fixture = fixture;
        }

        private StepResult Run(string step, ICache cache)
        {
            cache.Store<ITestCommand>("tcmd", fixture.Phone.TestCommand());
            return new RfRecipeCreator().CreateStep(step, cache).Run(fixture.Phone, cache);
        }

        /// <summary>The microphone's response to the chirp, 300 to 3400 Hz, checked bin by bin against the model's limits.</summary>
        [Fact]
        public void MicrophoneResponseIsCheckedAgainstItsLimits()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            fixture.Phone.ModelDetails["Limit_Audio_Primary_Mic_Min"] = "-50";
            fixture.Phone.ModelDetails["Limit_Audio_Primary_Mic_Max"] = "-30";
            Assert.Equal(StepResult.Passed, Run("AudioTestInitAudioCalFileRf", cache));
            Assert.Equal(StepResult.Passed, Run("AudioTestRf", cache));
            fixture.Phone.ModelDetails["Limit_Audio_Primary_Mic_Max"] = "-45";
            Assert.Equal(StepResult.Failed, Run("AudioTestRf", cache));
        }

        /// <summary>Fuel gauge batch and battery ADC with the supply off and on; the USB_ID relay is engaged again at the end.</summary>
        [Fact]
        public void WirelessChargerReadsFuelGaugeAndAdcAndRestoresTheRelay()
        {
            using (InstrumentStandIn.Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini")))
            {
                IDevice phone = fixture.Phone;
                // The VISA wrapper keeps one session for the process, and the supply is the facade's one
                // instance, opened by an earlier test: point the session at this bench's supply.
                VisaCommInterface.VisaCommInterface.OpenSession("GPIB0::5::INSTR");
                ICache cache = ZendaZa.Moto.NewCache();
                cache.Store("PowerSupplyAddress", "5");
                cache.Store("PowerSupplyControlInterface", "GPIB");
                Assert.Equal(StepResult.Passed, Run("SetPSOn", cache));
                string[] limits = { "FUEL_GAUGE_VOLTAGE", "3.4", "4.4", "FUEL_GAUGE_CURRENT", "-600", "-400", "FUEL_GAUGE_TEMPERATURE", "20", "30",
                    "WC_ADC_NOT_CHARGING", "1000", "1100", "WC_ADC_IS_CHARGING", "1000", "1100", "WC_ADC_DELTA", "-10", "10", "WC_CURRENT_PS_IS_CHARGING", "0", "3000" };
                for (int i = 0; i < limits.Length; i += 3)
                {
                    phone.ModelDetails["Limit_" + limits[i] + "_Min"] = limits[i + 1];
                    phone.ModelDetails["Limit_" + limits[i] + "_Max"] = limits[i + 2];
                }
                testcommandsharp.testcommandclass.InitializePNPManager(phone.PortNumber);
                Assert.Equal(StepResult.Passed, Run("WirelessChargerRf", cache));
                Assert.False(jwRelay.gControl.States["JW000001/1"]);
            }
        }
    }
}
