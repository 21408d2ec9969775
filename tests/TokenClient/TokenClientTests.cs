using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BELVENIA.SDK.TLSClient;
using BELVENIA.SDK.TLSClient.Managed;
using Seltalin.FieldApps.PKCS11;
using Seltalin.FieldApps.TokenUpdateHandler;
using Xunit;

namespace Tests.TokenClient
{
    public class TokenClientTests
    {
        [Fact]
        public void Probe()
        {
            SoftToken.Put("TLS_TOKEN_Certificate", SoftToken.MakeCert("CN=otherhost_MARKER_1", 40, SoftToken.Ca));
            Assert.InRange(new Upgrader().GetDaysUntilExpiry(), 39, 40);
        }
    }
}
