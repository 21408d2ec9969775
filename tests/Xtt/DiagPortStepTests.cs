using BriveDor;
using Xunit;
using ZendaZa;

namespace Tests.Xtt
{
    /// <summary>The Qualcomm diag-port steps by name through the RF recipe creator, on the phone stand-in of tests/Ports.</summary>
    [Collection("Ports phone stand-in")]
    public class DiagPortStepTests
    {
        private readonly Tests.Ports.PortsFixture fixture;

        public DiagPortStepTests(Tests.Ports.PortsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void DiagPortConnectedToQpstThenReleasedFromBoth()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            foreach (string step in new[] { "CONNECT_TO_QCOM_DIAG_PORT_DEVICE_1", "QC_QPST_CONNECT_MSM_DIAG_DEVICE", "QC_Disconnect_BLAN_Software_Download", "DISCONNECT_FROM_QCOM_DIAG_PORT_DEVICE_1" })
                Assert.Equal(StepResult.Passed, new RfRecipeCreator().CreateStep(step, cache).Run(fixture.Phone, cache));
            // The QPST client is released here, while the test domain still runs its finalizers.
            Testapplication_NSFT.QPSTAutomation = null;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
    }
}
