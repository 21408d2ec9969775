using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BELVENIA.SDK.TLSClient;
using Seltalin.FieldApps.PKCS11;
using Seltalin.FieldApps.TokenUpdateHandler;
using Seltalin.FieldApps.TokenUpdateHandler.TokenUpdateWindowService;
using Xunit;

namespace Tests.TokenClient
{
    // One class, so the tests take the shared soft token one at a time.
    public class TokenClientTests
    {
        private const string TlsLabel = "TLS_TOKEN_Certificate";
        private const string CaLabel = "TLS_TOKEN_CaCertificate";

        [Fact]
        public void NameComponentWalksADistinguishedName()
        {
            string name = "C=GB";
            NameComponent part = NameComponent.Parse(ref name);
            Assert.Equal(AttributeType.Country, part.Type);
            Assert.Equal("GB", part.Value);
            Assert.Equal("", name);

            string unknown = "XX=1";
            Assert.Throws<NotSupportedException>(() => NameComponent.Parse(ref unknown));
        }

        [Fact]
        public void TokenInitRefusesACertificateOfAnotherHost()
        {
            X509Certificate2 client = SoftToken.MakeCert("CN=otherhost_MARKER_1", 200, SoftToken.Ca);
            SoftToken.Holds(TlsLabel, client, CaLabel, SoftToken.Ca);
            string certPath = Path.Combine(SoftToken.Dir, "application.cer");
            File.WriteAllBytes(certPath, client.RawData);
            SoftToken.Set("CertPath", certPath);
            SoftToken.Set("ChainCertPath", Path.Combine(SoftToken.Dir, "ca.pem"));

            using (var token = new Token())
            {
                Assert.Equal(TokenStatus.InvalidCertificateFallback, token.Init());
                Assert.Equal(TokenStatus.MemoryError, token.OpenSocket("localhost", 1));
            }
        }

        [Fact]
        public void TokenRefusesSocketCallsBeforeInit()
        {
            using (var token = new Token())
            {
                byte[] response;
                Assert.Equal(TokenStatus.MemoryError, token.OpenSocket("localhost", 1));
                Assert.Equal(TokenStatus.ArgumentException, token.Send(null));
                Assert.Equal(TokenStatus.MemoryError, token.Send(new byte[1]));
                Assert.Equal(TokenStatus.MemoryError, token.Receive(out response));
                Assert.Null(response);
                Assert.Equal(TokenStatus.MemoryError, token.CloseSocket());
            }
        }

        [Fact]
        public void RenewalHandlerCertIsExpiringWithinTheMonths()
        {
            var handler = new RenewalHandler("localhost:1", new TokenCertificateRenewer(SoftToken.Provider));
            Assert.True(handler.CertIsExpiring(SoftToken.MakeCert("CN=soon", 30, SoftToken.Ca)));
            Assert.False(handler.CertIsExpiring(SoftToken.MakeCert("CN=later", 200, SoftToken.Ca)));
        }

        [Fact]
        public void RenewalWithoutServerFailsAndKeepsTheCertificate()
        {
            X509Certificate2 current = SoftToken.MakeCert("CN=card01", 30, SoftToken.Ca);
            SoftToken.Holds(TlsLabel, current, CaLabel, SoftToken.Ca);
            var handler = new RenewalHandler("localhost:1", new TokenCertificateRenewer(SoftToken.Provider));

            Assert.ThrowsAny<Exception>(() => handler.UpdateCert(3));
            Assert.Equal(ClientSideTokenUpdateStatus.OtherException, RenewalHandler.UpdateStatus);
            Assert.Equal(current.RawData, SoftToken.Provider.GetTokenPublicInfo().Certificates[TlsLabel]);
        }

        [Fact]
        public void UpgraderReadsDaysUntilExpiryFromTheToken()
        {
            SoftToken.Holds(TlsLabel, SoftToken.MakeCert("CN=station", 40, SoftToken.Ca));
            Assert.InRange(new Upgrader().GetDaysUntilExpiry(), 39, 40);
        }
    }
}
