using System.Collections.Generic;

namespace ZendaZa
{
    /// <summary>
    /// Conversions RendaVio makes on TCMD replies and scanned serial numbers. Byte arrays are
    /// big-endian (the first byte is the most significant), as the phone sends them.
    /// </summary>
    public partial interface IConvert
    {
        /// <summary>"0A1B" gives { 0x0A, 0x1B }.</summary>
        byte[] HexToBytes(string hex);
        /// <summary>{ 0x0A, 0x1B } gives "0A1B".</summary>
        string BytesToHex(byte[] bytes);
        byte[] AsciiToBytes(string text);
        string BytesToAscii(byte[] bytes);
        int BytesToInt(byte[] bytes);
        ushort BytesToUShort(byte[] bytes);
        long BytesToLong(byte[] bytes);
        /// <summary>Eight bytes.</summary>
        byte[] LongToBytes(long value);
        /// <summary>Two bytes.</summary>
        byte[] UShortToBytes(ushort value);
        /// <summary>The bytes in reverse order (little-endian data read as big-endian).</summary>
        byte[] ByteSwap(byte[] bytes);
        /// <summary>The low 16 bits read as a signed number: 0xFFFF gives -1.</summary>
        int TwosComplement(int value);
        /// <summary>Each value's ToString(), comma separated.</summary>
        string ToCommaSeparated<ValueType>(IEnumerable<ValueType> values);
        bool IsSerialNumberValid(string serialNumber);
        SerialNumberType ToSerialNumberType(string serialNumber);
    }
}
