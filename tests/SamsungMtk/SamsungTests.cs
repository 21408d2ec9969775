using BriveDor;
using testcommandsharp;
using Xunit;
using ZendaZa;

namespace Tests.SamsungMtk
{
    /// <summary>
    /// Samsung radiated steps through the SMTM library (GarteRel.QuavilorRFLibrary) on the
    /// SMTM_API stand-in: object create and init, then the LTE band 1 and WCDMA 2100 Tx tests.
    /// </summary>
    [Collection("Phone stand-in")]
    public class SamsungTests : IClassFixture<SamsungMtkFixture>
    {
        private readonly SamsungMtkFixture station;

        public SamsungTests(SamsungMtkFixture station)
        {
            this.station = station;
            testcommandclass.MyManager.PortNumberToMonitor = station.Phone.PortNumber;
            Testapplication_NSFT.ParamFilepath = station.ParamFolder;
        }

        private StepResult Run(RfTest step)
        {
            return step.Run(station.Phone, station.NewCache());
        }

        [Fact]
        public void RadiatedTxTestsPassOnTheStandInAndAnOutOfLimitPowerFails()
        {
            Assert.Equal(StepResult.Passed, Run(new Sam_Rad_Rf_Object_Create()));
            Assert.Equal(StepResult.Passed, Run(new Sam_Rad_Rf_Object_Init()));
            Assert.Equal(StepResult.Passed, Run(new Sam_Rad_Lte_Bc01_Tx_Test()));
            Assert.Equal(StepResult.Passed, Run(new Sam_Rad_Wcdma_2100_Tx_Base_Test()));

            station.SetPhoneOutput("LTE", "TX_POWER", "27.5");
            Assert.Equal(StepResult.Failed, Run(new Sam_Rad_Lte_Bc01_Tx_Test()));
            station.SetPhoneOutput("LTE", "TX_POWER", "23.0");
        }
    }
}
