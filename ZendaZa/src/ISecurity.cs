/*
 * Declares crypto helpers. Stream encryption and decryption take a key and CryptoType, with or
 * without an explicit IV. Other calls produce random bytes, string hashes with a check, secret
 * codes and date codes with reverse checks, MD5 hashes of byte arrays, string encryption, and an
 * integrity check.
 */
using System.IO;

namespace ZendaZa
{
    public interface ISecurity
    {
        void Encrypt(byte[] key, CryptoType type, Stream inputData, Stream outputData);
        void Decrypt(byte[] key, CryptoType type, Stream inputData, Stream outputData);
        /// <summary>
        /// These overloads take the IV as an explicit byte array instead of leaving it to the
        /// implementation.
        /// </summary>
        void Encrypt(byte[] key, byte[] hardcodedIv, CryptoType type, Stream inputData, Stream outputData);
        void Decrypt(byte[] key, byte[] hardcodedIv, CryptoType type, Stream inputData, Stream outputData);
        byte[] RandomBytes(int length);
        string Hash(string input);
        /// <summary>
        /// Takes the input together with a previously produced hash and returns whether they match.
        /// </summary>
        bool HashCheck(string input, string existingHash);
        string SecretCode(string input);
        string SecretDateCode(System.DateTime input);
        string SecretCodeCheck(string code);
        System.DateTime SecretDateCodeCheck(string code);
        string GetMD5Hash(byte[] inputBytes);
        string EncryptString(string plaintextString);
        string DecryptString(string encryptedString);
        bool IntegrityCheck();
    }
}
