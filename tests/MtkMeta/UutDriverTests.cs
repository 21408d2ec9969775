using Xunit;
using QuadaRio;

namespace Tests.MtkMeta
{
    public class UutDriverTests
    {
        [Fact]
        public void Probe()
        {
            UUT_Driver d = new UUT_Driver();
            Assert.Equal(0, d.SPMetaWlanTxOff());
        }
    }
}
