using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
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
        public void TokenInitSetsUpAgainAfterAFailedFirstSetup()
        {
            // A copy of the module keeps a softhsm state of its own: releasing its provider leaves SoftToken.Provider open.
            string module = Path.Combine(SoftToken.Dir, "module-copy.so");
            File.Copy(SoftToken.Library, module, true);
            SoftToken.Set("CryptokiLibrary", module);
            Token.CryptoProvider = null;
            string certPath = Path.Combine(SoftToken.Dir, "application.cer");
            SoftToken.Set("CertPath", certPath);
            SoftToken.Set("ChainCertPath", Path.Combine(SoftToken.Dir, "ca.pem"));
            try
            {
                X509Certificate2 unknown = SoftToken.MakeCert("CN=" + Dns.GetHostName() + "_card", 200, SoftToken.Ca);
                SoftToken.Holds(TlsLabel, unknown, CaLabel, SoftToken.Ca);
                File.WriteAllBytes(certPath, unknown.RawData);
                using (var token = new Token())
                {
                    Assert.Equal(TokenStatus.GeneralError, token.Init());
                }

                X509Certificate2 client = SoftToken.MakeCert("CN=" + Dns.GetHostName() + "_MARKER_1", 200, SoftToken.Ca);
                SoftToken.Holds(TlsLabel, client, CaLabel, SoftToken.Ca);
                File.WriteAllBytes(certPath, client.RawData);
                using (var token = new Token())
                {
                    Assert.Equal(TokenStatus.Success, token.Init());
                }
            }
            finally
            {
                SoftToken.Set("CryptokiLibrary", SoftToken.Library);
                Token.CryptoProvider = null;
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

        /// <summary>
        /// Renewal through the service (stand-in on this machine): none for the serial, then one of another CA, keep
        /// the token's certificate; one issued by the token's CA replaces it. Each outcome is logged with the server.
        /// </summary>
        [Fact]
        public void RenewalInstallsOnlyACertificateOfTheTokensCa()
        {
            X509Certificate2 current = SoftToken.MakeCert("CN=card01", 30, SoftToken.Ca);
            SoftToken.Holds(TlsLabel, current, CaLabel, SoftToken.Ca);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string folder = Path.Combine(SoftToken.Dir, "renewal");
            Directory.CreateDirectory(folder);
            Process server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TokenRenewalStandIn.exe"), port, folder)) { UseShellExecute = false });
            try
            {
                Thread.Sleep(1500);
                var handler = new RenewalHandler("127.0.0.1:" + port, new TokenCertificateRenewer(SoftToken.Provider));
                string serial = handler.GetPublicInfo().SerialNumber;
                string offered = Path.Combine(folder, serial + ".cer");
                Assert.False(handler.UpdateCertWithUrl(handler.URL));
                Assert.Equal(ClientSideTokenUpdateStatus.CertNotReceived, RenewalHandler.UpdateStatus);

                File.WriteAllBytes(offered, SoftToken.MakeCert("CN=card01", 400, null).RawData);
                Assert.False(handler.UpdateCertWithUrl(handler.URL));
                Assert.Equal(ClientSideTokenUpdateStatus.VerificationFailed, RenewalHandler.UpdateStatus);
                Assert.Equal(current.RawData, SoftToken.Provider.GetTokenPublicInfo().Certificates[TlsLabel]);

                X509Certificate2 renewed = SoftToken.MakeCert("CN=card01", 400, SoftToken.Ca);
                File.WriteAllBytes(offered, renewed.RawData);
                Assert.True(handler.UpdateCertWithUrl(handler.URL));
                TokenPublicInfo info = SoftToken.Provider.GetTokenPublicInfo();
                Assert.Equal(renewed.RawData, info.Certificates[TlsLabel]);
                Assert.Equal(new[] { CaLabel, TlsLabel }, info.Certificates.Keys.OrderBy(k => k));

                string calls = File.ReadAllText(Path.Combine(folder, "calls.log"));
                Assert.Contains("GetCertificate serialNumber=" + serial, calls);
                Assert.Contains("status=CertNotReceived", calls);
                Assert.Contains("status=ValidateSignatureFailure", calls);
                Assert.Contains("status=Success", calls);
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void UpgraderReadsDaysUntilExpiryFromTheToken()
        {
            SoftToken.Holds(TlsLabel, SoftToken.MakeCert("CN=station", 40, SoftToken.Ca));
            Assert.InRange(new Upgrader().GetDaysUntilExpiry(), 39, 40);
        }
    }
}
