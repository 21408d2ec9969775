namespace Seltalin.FieldApps.TokenUpdateHandler
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    public partial class RenewalHandler
    {
        /// <summary>
        /// The DER root that a renewed certificate may chain to. The maker's root is not part of the project; the
        /// token's CA certificate stands for it, which IdentityVerification trusts already, so nothing more is trusted.
        /// </summary>
        private static byte[] TrustedRootCertificate => _CaCertificate.RawData;

        /// <summary>A certificate is valid from its NotBefore up to its NotAfter.</summary>
        public bool IsCertValid(X509Certificate2 cert)
        {
            DateTime now = DateTime.Now;
            return (cert != null) && (cert.NotBefore <= now) && (now <= cert.NotAfter);
        }
    }

    public class MyEventArgs : EventArgs
    {
        public MyEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }
}
