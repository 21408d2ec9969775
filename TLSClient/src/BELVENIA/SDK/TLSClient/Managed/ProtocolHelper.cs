using System.Collections.Generic;
using System.Configuration;
using Seltalin.FieldApps.PKCS11;

namespace BELVENIA.SDK.TLSClient.Managed
{
    /// <summary>The TNL protocol's encodings and checks, handed on to SecurityHelper.</summary>
    internal static class ProtocolHelper
    {
        internal static bool IsFeatureEnabled()
        {
            return ConfigurationManager.AppSettings["TnlFeatureEnabled"] == "true";
        }

        internal static byte[] EncodeLength(int length)
        {
            return SecurityHelper.GetBigEndianBytes(length);
        }

        internal static byte[] GetTimestamp()
        {
            return SecurityHelper.GetUnixTimeBytes();
        }

        internal static bool IsTimestampValid(byte[] timestamp)
        {
            return SecurityHelper.IsTimestampStale(timestamp);
        }

        /// <summary>The token's seed: a fingerprint of the serial number and this machine.</summary>
        internal static byte[] DeriveSeed(string serialNumber)
        {
            return SecurityHelper.BuildMachineFingerprint(serialNumber);
        }

        internal static byte[] CreateNonce()
        {
            return (byte[])SecurityHelper.NextRandomBytes().Clone();
        }

        internal static byte[] ComputeDigest(byte[] data)
        {
            return SecurityHelper.ComputeSha256(data);
        }

        internal static ushort DecodeStatus(byte[] status)
        {
            return status.ToUInt16BigEndian();
        }

        internal static bool VerifySignature(byte[] signature, byte[] message, byte[] signerCertificate)
        {
            return SecurityHelper.VerifyRsaSignature(message, signature, signerCertificate);
        }

        internal static bool VerifyCertificate(byte[] signerCertificate, byte[] issuerCertificate, byte[] rootCertificate)
        {
            return SecurityHelper.ValidateCertificateChain(signerCertificate, issuerCertificate, rootCertificate);
        }

        /// <summary>Modulus then exponent, each after its length.</summary>
        internal static byte[] EncodePublicKey(RSAPublicKey key)
        {
            List<byte> encoded = new List<byte>(EncodeLength(key.Modulus.Length));
            encoded.AddRange(key.Modulus);
            encoded.AddRange(EncodeLength(key.PublicExponent.Length));
            encoded.AddRange(key.PublicExponent);
            return encoded.ToArray();
        }
    }

    /// <summary>The 4-byte checksum at the end of a request.</summary>
    internal static class Checksum
    {
        internal static byte[] Compute(byte[] data)
        {
            return Crc32Calculator.ComputeCrc32Bytes(data);
        }
    }
}
