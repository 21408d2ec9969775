using Xunit;
using QuadaRio;
using UutDriverStub;

namespace Tests.MtkMeta
{
    // UUT_Driver created the way the station does (new on the coclass), served by stubs/UutDriver.
    public class UutDriverTests
    {
        [Fact]
        public void WlanTxOffAndErrorInfoThroughTheComWrapper()
        {
            UutDriverServer.Start();
            UUT_Driver driver = new UUT_Driver();
            Assert.Equal(UutDriverServer.NoError, driver.SPMetaWlanTxOff());
            Assert.Equal("No error", driver.GetErrorInfo(UutDriverServer.NoError));
            Assert.Equal("Unknown error code 7", driver.GetErrorInfo(7));
        }

    }
}
