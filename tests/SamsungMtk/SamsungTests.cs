using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.SamsungMtk
{
    /// <summary>
    /// Samsung radiated steps, by name as the recipe names them, through the SMTM library
    /// (GarteRel.QuavilorRFLibrary) on the SMTM_API stand-in: the model's default package
    /// unpacked, the phone connected, object create and init, then the LTE band 1 and WCDMA 2100 Tx tests.
    /// </summary>
    [Collection("Station")]
    public class SamsungTests : IClassFixture<SamsungMtkFixture>
    {
        private readonly SamsungMtkFixture station;

        public SamsungTests(SamsungMtkFixture station)
        {
            this.station = station;
        }

        private StepResult Run(string step)
        {
            ICache cache = station.NewCache();
            return new RfRecipeCreator().CreateStep(step, cache).Run(station.Phone, cache);
        }

        [Fact]
        public void RadiatedTxTestsPassOnTheStandInAndAnOutOfLimitPowerFails()
        {
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Rf_Param_Manager"));
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Connect_To_Device"));
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Rf_Object_Create"));
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Rf_Object_Init"));
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Lte_Bc01_Tx_Test"));
            Assert.Equal(StepResult.Passed, Run("Sam_Rad_Wcdma_2100_Tx_Base_Test"));

            station.SetPhoneOutput("LTE", "TX_POWER", "27.5");
            Assert.Equal(StepResult.Failed, Run("Sam_Rad_Lte_Bc01_Tx_Test"));
            station.SetPhoneOutput("LTE", "TX_POWER", "23.0");
        }
    }
}
