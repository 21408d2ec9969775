#region Using


using System;
using System.Text;
using System.IO;

using System.Security.Cryptography;

#endregion

namespace Pritatro.DraleBex.Calc
{
    #region Class

    /// <summary>
    /// MD5 Hash class
    /// </summary>
    public static class Hash
    {

        #region Methods

        /// <summary>
        /// Calculates the MD5 Hash of a given string
        /// </summary>
        /// <param name="stringToCalcHashFor">string to calc MD5 hash for</param>
        /// <returns>MD5 Hash</returns>
        public static string CalculateMD5Hash(string stringToCalcHashFor)
        {
            // The string is hashed as UTF-8, which for ASCII text is the ASCII bytes. A null
            // string throws ArgumentNullException.
            byte[] HashBuffer = CalculateMD5Hash128Bit(stringToCalcHashFor);

            // Create a new Stringbuilder to collect the bytes and create a string.
            StringBuilder buffer = new StringBuilder();

            // Loop through each byte of the hashed data and format each one as a hexadecimal string.
            for (int CurByteNum = 0; CurByteNum < HashBuffer.Length; CurByteNum++)
            {
                // X2 writes two uppercase hex digits per byte and keeps leading zeros, so the
                // 16-byte digest always gives 32 characters; 0x0A becomes "0A".
                buffer.Append(HashBuffer[CurByteNum].ToString("X2"));
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Calculates the MD5 Hash of a given string
        /// </summary>
        /// <param name="stringToCalcHashFor">string to calc MD5 hash for</param>
        /// <returns>MD5 Hash</returns>
        public static ulong CalculateMD5Hash64Bit(string stringToCalcHashFor)
        {
            byte[] HashBuffer = CalculateMD5Hash128Bit(stringToCalcHashFor);

            // BitConverter reads in the machine's byte order. On little-endian hardware byte 0 is
            // the lowest byte of HashHigh, so the 64-bit value depends on byte order.
            ulong HashHigh = BitConverter.ToUInt64(HashBuffer, 0);
            ulong HashLow = BitConverter.ToUInt64(HashBuffer, 8);

            // XOR folds the two 8-byte halves into one value, so strings with different 128-bit
            // digests can share a 64-bit result.
            return HashHigh ^ HashLow;
        }

        /// <summary>
        /// Calculates an MD5 Hash of a given string
        /// </summary>
        /// <param name="stringToCalcHashFor">string to calc MD5 hash for</param>
        /// <returns>MD5 Hashh in 128 bit format</returns>
        private static byte[] CalculateMD5Hash128Bit(string stringToCalcHashFor)
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5 Md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] StringToCalcBuffer = Encoding.UTF8.GetBytes(stringToCalcHashFor);
            return Md5Hasher.ComputeHash(StringToCalcBuffer);
        }


        #endregion

    }

    #endregion

}
