using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Encryption, hashes and codes. EncryptString and the secret codes use this station's own
    /// random key (station.key in the storage folder, made on first use), so only this station
    /// reads its strings and accepts its codes.
    /// </summary>
    public class SecurityService : ISecurity
    {
        private const int KeyLength = 32;
        private const string DateFormat = "yyyyMMdd";

        public void Encrypt(byte[] key, CryptoType type, Stream inputData, Stream outputData)
        {
            byte[] iv = RandomBytes(type == CryptoType.TripleDes ? 8 : 16);
            if (type != CryptoType.Arc4)
                outputData.Write(iv, 0, iv.Length);
            Encrypt(key, iv, type, inputData, outputData);
        }

        public void Decrypt(byte[] key, CryptoType type, Stream inputData, Stream outputData)
        {
            byte[] iv = new byte[type == CryptoType.TripleDes ? 8 : 16];
            if (type != CryptoType.Arc4 && inputData.Read(iv, 0, iv.Length) != iv.Length)
                throw new CryptographicException("Encrypted data too short");
            Decrypt(key, iv, type, inputData, outputData);
        }

        public void Encrypt(byte[] key, byte[] hardcodedIv, CryptoType type, Stream inputData, Stream outputData)
        {
            Transform(key, hardcodedIv, type, true, inputData, outputData);
        }

        public void Decrypt(byte[] key, byte[] hardcodedIv, CryptoType type, Stream inputData, Stream outputData)
        {
            Transform(key, hardcodedIv, type, false, inputData, outputData);
        }

        public byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// "salt:hash", SHA-256 over the salt and the input.
        /// </summary>
        public string Hash(string input)
        {
            return Hash(input, RandomBytes(16));
        }

        public bool HashCheck(string input, string existingHash)
        {
            var parts = (existingHash ?? string.Empty).Split(':');
            if (parts.Length != 2)
                return false;
            try
            {
                return Hash(input, System.Convert.FromBase64String(parts[0])) == existingHash;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// The input with this station's check appended: "input-XXXXXXXX".
        /// </summary>
        public string SecretCode(string input)
        {
            return input + "-" + Mac(input);
        }

        public string SecretDateCode(DateTime input)
        {
            return SecretCode(input.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The input a code was made from, or empty when the code is not this station's.
        /// </summary>
        public string SecretCodeCheck(string code)
        {
            int split = (code ?? string.Empty).LastIndexOf('-');
            if (split < 1)
                return string.Empty;
            string input = code.Substring(0, split);
            return Mac(input) == code.Substring(split + 1).ToUpperInvariant() ? input : string.Empty;
        }

        /// <summary>
        /// The date a code was made for; DateTime.MinValue (long expired) for any other code.
        /// </summary>
        public DateTime SecretDateCodeCheck(string code)
        {
            DateTime date;
            return DateTime.TryParseExact(SecretCodeCheck(code), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        public string GetMD5Hash(byte[] inputBytes)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(inputBytes).Select(b => b.ToString("x2")));
        }

        public string EncryptString(string plaintextString)
        {
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(plaintextString)))
            using (var output = new MemoryStream())
            {
                Encrypt(StationKey(), CryptoType.Aes, input, output);
                return System.Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// An empty string stays empty.
        /// </summary>
        public string DecryptString(string encryptedString)
        {
            if (string.IsNullOrEmpty(encryptedString))
                return string.Empty;
            using (var input = new MemoryStream(System.Convert.FromBase64String(encryptedString)))
            using (var output = new MemoryStream())
            {
                Decrypt(StationKey(), CryptoType.Aes, input, output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        /// <summary>
        /// True when the station key is whole.
        /// </summary>
        public bool IntegrityCheck()
        {
            string path = KeyPath();
            return File.Exists(path) && new FileInfo(path).Length == KeyLength;
        }

        private string Hash(string input, byte[] salt)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(salt.Concat(Encoding.UTF8.GetBytes(input)).ToArray());
                return System.Convert.ToBase64String(salt) + ":" + System.Convert.ToBase64String(hash);
            }
        }

        private string Mac(string input)
        {
            using (var hmac = new HMACSHA256(StationKey()))
                return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(input)).Take(4).Select(b => b.ToString("X2")));
        }

        private static string KeyPath()
        {
            return Path.Combine(Moto.File.CommonStorageDir, "station.key");
        }

        private byte[] StationKey()
        {
            lock (typeof(SecurityService))
            {
                string path = KeyPath();
                if (!File.Exists(path))
                    File.WriteAllBytes(path, RandomBytes(KeyLength));
                return File.ReadAllBytes(path);
            }
        }

        private static void Transform(byte[] key, byte[] iv, CryptoType type, bool encrypt, Stream inputData, Stream outputData)
        {
            if (type == CryptoType.Arc4)
            {
                Arc4(key, inputData, outputData);
                return;
            }
            using (SymmetricAlgorithm algorithm = type == CryptoType.TripleDes ? (SymmetricAlgorithm)TripleDES.Create() : Aes.Create())
            {
                algorithm.Key = key;
                algorithm.IV = iv;
                using (var transform = encrypt ? algorithm.CreateEncryptor() : algorithm.CreateDecryptor())
                {
                    var crypto = new CryptoStream(outputData, transform, CryptoStreamMode.Write);
                    inputData.CopyTo(crypto);
                    crypto.FlushFinalBlock();
                }
            }
        }

        private static void Arc4(byte[] key, Stream inputData, Stream outputData)
        {
            byte[] s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            int x = 0, y = 0, value;
            while ((value = inputData.ReadByte()) >= 0)
            {
                x = (x + 1) & 0xFF;
                y = (y + s[x]) & 0xFF;
                byte t = s[x]; s[x] = s[y]; s[y] = t;
                outputData.WriteByte((byte)(value ^ s[(s[x] + s[y]) & 0xFF]));
            }
        }
    }
}
