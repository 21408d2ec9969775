using System.Configuration;

/// <summary>How the token session authenticates; Enrollment until the token holds its active key pair and seed.</summary>
internal enum Handler
{
    Enrollment = 1,
    Enrolled = 2,
    Renewal = 3,
}

namespace BELVENIA.SDK.TLSClient.Managed
{
    /// <summary>
    /// The token the client uses: the PKCS#11 module, the token label (empty: the first token) and the labels of
    /// the client certificate and keys on it, from app settings; the labels default to the ones the renewal uses.
    /// </summary>
    internal static class AppAuth
    {
        internal static string CryptokiLibrary
        {
            get { return ConfigurationManager.AppSettings["CryptokiLibrary"] ?? "eTPKCS11.dll"; }
        }

        internal static string CryptokiClass
        {
            get { return ConfigurationManager.AppSettings["CryptokiClass"]; }
        }

        internal static string CertificateId
        {
            get { return ConfigurationManager.AppSettings["CertificateLabel"] ?? "TLS_TOKEN_Certificate"; }
        }

        internal static string Key
        {
            get { return ConfigurationManager.AppSettings["KeyLabel"] ?? "TLS_TOKEN_RSAPrivKey"; }
        }

        internal static string PublicKeyId
        {
            get { return ConfigurationManager.AppSettings["PublicKeyLabel"] ?? "TLS_TOKEN"; }
        }
    }

    /// <summary>
    /// Constants of the TNL protocol. Its wire values (protocol id, versions, types, the server's root certificate)
    /// are not part of the project and stay empty; lengths follow the 4-byte big-endian length fields that
    /// TNLToken reads, and the token object labels are the port's own.
    /// </summary>
    internal static class TokenConstants
    {
        internal static readonly byte[] ProtocolId = new byte[0];
        internal static readonly byte[] ProtocolVersion = new byte[0];
        internal static readonly byte[] RequestVersion = new byte[0];
        internal static readonly byte[] KeyedRequestVersion = new byte[0];
        internal static readonly byte[] ResponseVersion = new byte[0];
        internal static readonly byte[] KeyExchangeResponseVersion = new byte[0];
        internal static readonly byte[] MessageType = new byte[0];
        internal static readonly byte[] DeviceType = new byte[0];
        internal static readonly byte[] IdentityType = new byte[0];
        internal static readonly byte[] ResponseType = new byte[0];
        internal static readonly byte[] ResponseSubtype = new byte[0];
        internal static readonly byte[] RequestSignatureAlgorithm = new byte[0];
        internal static readonly byte[] ResponseSignatureAlgorithm = new byte[0];
        internal static readonly byte[] RootCertificate = new byte[0];

        internal static readonly byte[] LengthOne = { 0, 0, 0, 1 };
        internal static readonly byte[] LengthTwo = { 0, 0, 0, 2 };
        internal static readonly byte[] LengthEight = { 0, 0, 0, 8 };
        internal static readonly byte[] DigestLength = { 0, 0, 0, 32 };

        internal static byte[] NonceLength
        {
            get { return ProtocolHelper.EncodeLength(ProtocolHelper.CreateNonce().Length); }
        }

        internal static string ProviderModule
        {
            get { return AppAuth.CryptokiLibrary; }
        }

        internal static string ProviderSlot
        {
            get { return AppAuth.CryptokiClass; }
        }

        internal const string InstanceMarkerLabel = nameof(InstanceMarkerLabel);
        internal const string ReferenceKeyLabel = nameof(ReferenceKeyLabel);
        internal const string DefaultSigningKeyLabel = nameof(DefaultSigningKeyLabel);
        internal const string SigningKeyLabelSuffix = nameof(SigningKeyLabelSuffix);
        internal const string ActiveSeedLabel = nameof(ActiveSeedLabel);
        internal const string ActiveKeyLabel = nameof(ActiveKeyLabel);
        internal const string ActiveCompanionKeyLabel = nameof(ActiveCompanionKeyLabel);
        internal const string PendingSeedLabel = nameof(PendingSeedLabel);
        internal const string PendingKeyLabel = nameof(PendingKeyLabel);
        internal const string PendingCompanionKeyLabel = nameof(PendingCompanionKeyLabel);
    }

    /// <summary>The 4-byte tags of the TNL fields; their wire values are not part of the project.</summary>
    internal static class FieldTags
    {
        internal static readonly byte[] Packet = new byte[0], Message = new byte[0], ProtocolId = new byte[0], ProtocolVersion = new byte[0],
            MessageVersion = new byte[0], MessageType = new byte[0], Options = new byte[0], Device = new byte[0], DeviceType = new byte[0],
            SerialNumber = new byte[0], Status = new byte[0], Timestamp = new byte[0], Identity = new byte[0], IdentityType = new byte[0],
            Seed = new byte[0], PublicKey = new byte[0], Flag = new byte[0], Nonce = new byte[0], RequestInfo = new byte[0],
            RequestDigest = new byte[0], Result = new byte[0], ResultType = new byte[0], ResultSubtype = new byte[0],
            EncryptedSeed = new byte[0], Signature = new byte[0], SignatureAlgorithm = new byte[0], SignatureValue = new byte[0],
            Certificates = new byte[0], IssuerCertificate = new byte[0], SignerCertificate = new byte[0];
    }
}
