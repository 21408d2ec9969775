using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Value conversions. Byte arrays are big-endian (first byte most significant).
    /// </summary>
    public class ConvertService : IConvert
    {
        /// <summary>
        /// The serial number with its check digit appended: the Luhn digit over its characters,
        /// a letter counting as its place in the alphabet (A = 10 ...).
        /// </summary>
        public string CalculateCheckDigit(string serialNumber)
        {
            int sum = 0;
            bool twice = true;
            for (int i = serialNumber.Length - 1; i >= 0; i--)
            {
                char c = char.ToUpperInvariant(serialNumber[i]);
                int value = char.IsDigit(c) ? c - '0' : char.IsLetter(c) ? (c - 'A' + 10) % 10 : 0;
                if (twice)
                {
                    value *= 2;
                    if (value > 9) value -= 9;
                }
                sum += value;
                twice = !twice;
            }
            return serialNumber + ((10 - sum % 10) % 10);
        }

        /// <summary>
        /// The full serial number: the serial number with its check digit.
        /// </summary>
        public string GenerateCode(string serialNumber) { return CalculateCheckDigit(serialNumber); }

        /// <summary>
        /// The hex text with its last hex digit made odd (odd) or even.
        /// </summary>
        public string HexToOddOrEven(string hex, bool odd)
        {
            for (int i = hex.Length - 1; i >= 0; i--)
            {
                int value;
                if (int.TryParse(hex[i].ToString(), System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    if ((value % 2 == 1) != odd)
                        value ^= 1;
                    string digit = value.ToString("X");
                    return hex.Substring(0, i) + (char.IsLower(hex[i]) ? digit.ToLowerInvariant() : digit) + hex.Substring(i + 1);
                }
            }
            return hex;
        }

        /// <summary>
        /// "1:02:05" for an hour, two minutes and five seconds; "2:05" under an hour.
        /// </summary>
        public string TimeSpanToDisplay(TimeSpan span)
        {
            int hours = (int)span.TotalHours;
            return hours > 0 ? string.Format("{0}:{1:D2}:{2:D2}", hours, span.Minutes, span.Seconds) : string.Format("{0}:{1:D2}", span.Minutes, span.Seconds);
        }

        public string ToCommaSeparated(List<string> values) { return string.Join(",", values); }

        public string ToCommaSeparated<ValueType>(IEnumerable<ValueType> values) { return string.Join(",", values.Select(v => v.ToString())); }

        public List<EnumType> EnumToValues<EnumType>() { return Enum.GetValues(typeof(EnumType)).Cast<EnumType>().ToList(); }

        public bool IsCorrectIP(string address)
        {
            var parts = (address ?? string.Empty).Split('.');
            int n;
            return parts.Length == 4 && parts.All(p => p.Length > 0 && p.All(char.IsDigit) && int.TryParse(p, out n) && n <= 255);
        }

        public bool IsUnsignInt(string text) { return !string.IsNullOrEmpty(text) && text.All(char.IsDigit); }

        public byte[] HexToBytes(string hex)
        {
            hex = hex.Trim();
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        public string BytesToHex(byte[] bytes) { return string.Concat(bytes.Select(b => b.ToString("X2"))); }

        public byte[] AsciiToBytes(string text) { return Encoding.ASCII.GetBytes(text); }

        public string BytesToAscii(byte[] bytes) { return Encoding.ASCII.GetString(bytes); }

        public int BytesToInt(byte[] bytes) { return (int)BytesToLong(bytes); }

        public ushort BytesToUShort(byte[] bytes) { return (ushort)BytesToLong(bytes); }

        public long BytesToLong(byte[] bytes)
        {
            long value = 0;
            foreach (byte b in bytes)
                value = (value << 8) | b;
            return value;
        }

        public byte[] LongToBytes(long value) { return ToBytes(value, 8); }

        public byte[] UShortToBytes(ushort value) { return ToBytes(value, 2); }

        public byte[] ByteSwap(byte[] bytes) { return bytes.Reverse().ToArray(); }

        public int TwosComplement(int value) { return (short)(value & 0xFFFF); }

        /// <summary>
        /// A serial number of a known type (see ToSerialNumberType).
        /// </summary>
        public bool IsSerialNumberValid(string serialNumber)
        {
            return ToSerialNumberType(serialNumber) != default(SerialNumberType);
        }

        /// <summary>
        /// 15 digits: IMEI; 14 hex digits: MEID; 10 letters or digits: MSN; 11 (an MSN with its
        /// check digit): HSN.
        /// </summary>
        public SerialNumberType ToSerialNumberType(string serialNumber)
        {
            string sn = (serialNumber ?? string.Empty).Trim();
            if (sn.Length == 15 && sn.All(char.IsDigit))
                return SerialNumberType.Imei;
            if (sn.Length == 14 && sn.All(Uri.IsHexDigit))
                return SerialNumberType.Meid;
            if (sn.Length == 10 && sn.All(char.IsLetterOrDigit))
                return SerialNumberType.Msn;
            if (sn.Length == 11 && sn.All(char.IsLetterOrDigit) && CalculateCheckDigit(sn.Substring(0, 10)) == sn.ToUpperInvariant())
                return SerialNumberType.Hsn;
            return SerialNumberType.Unknown;
        }

        private static byte[] ToBytes(long value, int count)
        {
            var bytes = new byte[count];
            for (int i = count - 1; i >= 0; i--, value >>= 8)
                bytes[i] = (byte)(value & 0xFF);
            return bytes;
        }
    }
}
