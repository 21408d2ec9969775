/*
 * Computes a CRC-32 over a byte array or a stream. The array path wraps the bytes in a stream and
 * reuses the stream path, which reads in chunks and folds each byte through the lookup table.
 */
using System;
using System.IO;

internal static class Crc32Calculator
{
    static readonly ulong[] CRCTable;
    #region Methods
    internal static byte[] ComputeCrc32Bytes(byte[] buffer)
    {
        using (MemoryStream stream = new MemoryStream(buffer))
        {
            return ComputeCrc32FromStream(stream);
        }
    }

    internal static byte[] ComputeCrc32FromStream(Stream stream)
    {
        //-1 == 0xffffffff
        uint crc = int.MaxValue * 2U + 1;
        if (stream == null)
            throw new Exception(StringTable.lg(5015));
        int size = 103;
        byte[] buffer = new byte[size];
        int length = -1;
        while ((length = stream.Read(buffer, 0, size)) > 0)
        {
            // 读取文件的时候 使用异或和表格 计算当前数值
            for (int i = 0; i < length; i++)
            {
                crc = (uint)((crc >> 8) ^ CRCTable[(buffer[i] ^ crc) & 0xff]);
            }
        }
        // A final complement is applied, and the reversed bytes put the most significant byte
        // first on a little-endian host. An empty stream yields four zero bytes.
        crc = ~crc;
        byte[] outPut = BitConverter.GetBytes(crc);
        Array.Reverse(outPut);
        return outPut;
    }

    #endregion
}
