using System;
using System.Security.Cryptography;
using System.Text;
using ZendaZa;

namespace BriveDor
{
    /// <summary>Method names the non-signalling runners log under.</summary>
    public static class LoggingMethodNames
    {
        public const string Connect = "Connect";
        public const string Measure = "Measure";
    }

    public static class ConvertExtensions
    {
        /// <summary>
        /// The pseudo-ESN of a MEID: 0x80 and the low 24 bits of the SHA-1 of the MEID (its 56 bits
        /// when given in hex, else its text), as 8 hex digits.
        /// </summary>
        public static string ToPEsn(this IConvert convert, string meid)
        {
            byte[] data;
            try
            {
                data = new byte[meid.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = System.Convert.ToByte(meid.Substring(i * 2, 2), 16);
            }
            catch (FormatException)
            {
                data = Encoding.ASCII.GetBytes(meid);
            }
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
                hash = sha.ComputeHash(data);
            return string.Format("80{0:X2}{1:X2}{2:X2}", hash[17], hash[18], hash[19]);
        }
    }
}
