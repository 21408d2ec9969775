// Stand-in for the vendor's managed OpenSSL wrapper (Seltalin.OpenSSL.Managed). Only the members that the project
// calls; chain building and RSA checks are handed on to the framework's X509Chain and RSA classes.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Seltalin.OpenSSL.Managed
{
    public enum SignatureAlgorithm
    {
        SHA1,
        SHA256,
    }

    /// <summary>A DER certificate of a chain, nearest first by Index.</summary>
    public class CertificateObject
    {
        public int Index { get; set; }
        public byte[] Value { get; set; }
    }

    public static class Seltalin_OpenSSL_Managed
    {
        /// <summary>
        /// True when cert chains up to a certificate of caList, with every link's signature and validity good. The
        /// given list is the only trust: the machine's stores are not consulted.
        /// </summary>
        public static bool ValidateCertificateChain(byte[] cert, CertificateObject[] caList)
        {
            try
            {
                var anchors = caList.Select(c => new X509Certificate2(c.Value)).ToList();
                using (var chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                    anchors.ForEach(a => chain.ChainPolicy.ExtraStore.Add(a));
                    var leaf = new X509Certificate2(cert);
                    if (!chain.Build(leaf) || chain.ChainElements.Count < 2)
                        return false;
                    // Every certificate above the leaf must be one of the given ones.
                    for (int i = 1; i < chain.ChainElements.Count; i++)
                    {
                        string thumbprint = chain.ChainElements[i].Certificate.Thumbprint;
                        if (!anchors.Any(a => a.Thumbprint == thumbprint))
                            return false;
                    }
                    return true;
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public static bool VerifySignature_RSACertificate(byte[] data, byte[] signature, byte[] certificate, SignatureAlgorithm algorithm)
        {
            try
            {
                using (RSA rsa = new X509Certificate2(certificate).GetRSAPublicKey())
                {
                    HashAlgorithmName hash = algorithm == SignatureAlgorithm.SHA1 ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA256;
                    return rsa != null && rsa.VerifyData(data, signature, hash, RSASignaturePadding.Pkcs1);
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
