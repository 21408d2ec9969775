using System.Text;

namespace Pritatro.DraleBex.Conversions
{
    public static partial class Conversion
    {
        /// <summary>The text whose ASCII bytes the hex digits give ("4154" -> "AT").</summary>
        public static string HexStringToAsciiString(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
