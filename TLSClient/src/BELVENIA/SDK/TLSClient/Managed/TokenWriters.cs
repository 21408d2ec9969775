using System;
using System.Collections.Generic;
using System.Text;

namespace BELVENIA.SDK.TLSClient.Managed
{
    /// <summary>
    /// The client-auth extension appended to a request: the version byte, the Unix time, then the card's address,
    /// location, source type, bench id (from the client certificate) and the user id, each after a 2-byte
    /// big-endian length, and 4 bytes kept for the request's checksum at the end. The layout is the port's own: the
    /// SDK's wire layout is not part of the project.
    /// </summary>
    internal static class TokenWriterBase
    {
        internal const int ChecksumLength = 4;

        internal static TokenStatus WriteUnsignedToken(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId, string keyLabel)
        {
            List<byte> payload = BuildPayload(version, userID, out ipAddress, out location, out sourceType, out benchId);
            payload.AddRange(new byte[ChecksumLength]);
            reqMsg = Append(reqMsg, payload);
            return TokenStatus.Success;
        }

        /// <summary>Length of the extension of that type for this token (1 unsigned, 2 signed), without a user id.</summary>
        internal static int ComputePayloadLength(int clientAuthVersion)
        {
            string ip, location, sourceType, benchId;
            int length = BuildPayload(clientAuthVersion, null, out ip, out location, out sourceType, out benchId).Count + ChecksumLength;
            return clientAuthVersion == 2 ? length + 2 + Token.KeySize : length;
        }

        internal static List<byte> BuildPayload(int version, string userID, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            ipAddress = Token.GetHostName();
            location = Token.GetDomain();
            sourceType = Token.GetRole();
            benchId = Token.GetTag();
            List<byte> payload = new List<byte> { (byte)version };
            payload.AddRange(SecurityHelper.GetUnixTimeBytes());
            foreach (string field in new[] { ipAddress, location, sourceType, benchId, userID ?? string.Empty })
            {
                byte[] bytes = Encoding.UTF8.GetBytes(field);
                payload.AddRange(BitConverter.GetBytes((ushort)bytes.Length).Reverse16());
                payload.AddRange(bytes);
            }
            return payload;
        }

        internal static byte[] Append(byte[] reqMsg, List<byte> extension)
        {
            List<byte> message = new List<byte>(reqMsg ?? new byte[0]);
            message.AddRange(extension);
            return message.ToArray();
        }

        private static byte[] Reverse16(this byte[] value)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }
            return value;
        }
    }

    /// <summary>The extension followed by the token key's signature of its SHA-256 (2-byte length first).</summary>
    internal static class SignedTokenWriter
    {
        internal static TokenStatus WriteSignedToken(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId, string keyLabel)
        {
            List<byte> payload = TokenWriterBase.BuildPayload(version, userID, out ipAddress, out location, out sourceType, out benchId);
            byte[] signature;
            try
            {
                signature = Token.SignDataWithKey(keyLabel ?? AppAuth.Key, SecurityHelper.ComputeSha256(payload.ToArray()));
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.TokenSignatureError, "SignedTokenWriter", 1, "signing failed", ex.Message));
                return TokenStatus.TokenSignatureError;
            }
            payload.Add((byte)(signature.Length >> 8));
            payload.Add((byte)signature.Length);
            payload.AddRange(signature);
            payload.AddRange(new byte[TokenWriterBase.ChecksumLength]);
            reqMsg = TokenWriterBase.Append(reqMsg, payload);
            return TokenStatus.Success;
        }
    }

    /// <summary>The DBS request (the signed extension with the client key) and the decryption of what the server returns.</summary>
    internal static class TokenBuilder
    {
        internal static TokenStatus BuildToken(int version, ref byte[] requestMessage, string userid, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            return SignedTokenWriter.WriteSignedToken(version, ref requestMessage, userid, out ipAddress, out location, out sourceType, out benchId, AppAuth.Key);
        }

        internal static TokenStatus ComputeKeyBytes(byte[] cipherText, out byte[] clearText)
        {
            clearText = null;
            if (cipherText == null || cipherText.Length == 0)
            {
                return TokenStatus.ArgumentError;
            }
            try
            {
                clearText = Token.DecryptRsa(cipherText);
                return TokenStatus.Success;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.TokenDecryptFailed, "TokenBuilder", 1, "decryption failed", ex.Message));
                return TokenStatus.TokenDecryptFailed;
            }
        }
    }
}
