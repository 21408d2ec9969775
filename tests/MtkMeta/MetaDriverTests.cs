using Xunit;
using CSharpMtkMeta;

namespace Tests.MtkMeta
{
    public class MetaDriverTests
    {
        [Fact]
        public void Probe()
        {
            var d = new MtkMetaDriver(0); System.Console.Error.WriteLine("LOC " + typeof(MtkMetaDriver).Assembly.Location);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_INVALID_HANDLE, MtkMetaDriver.META_CancelAllBlockingCall_r(d.m_hMeta));
        }
    }
}
