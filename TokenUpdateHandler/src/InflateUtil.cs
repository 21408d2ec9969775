/*
 * Decompresses a bit-packed stream of blocks, each either stored as raw bytes or coded with
 * Huffman trees that yield literal bytes and back-references into earlier output. CopyStream pumps
 * an Inflater into an output stream, and the Inflater reads block headers and block data on
 * demand, pulling bits least-significant first through a private BitReader. Every byte produced
 * also goes into an OutputWindow ring buffer so later back-references can be resolved. A match
 * that does not fit in the caller's buffer is carried into the next Read call through the
 * copyRemaining and copyDistance fields. Tree building and the length and distance tables come
 * from DeflateTables.
 */
using System;
using System.IO;

internal sealed class InflateUtil
{
    /// <summary>
    /// Reads until Inflater.Read returns 0, meaning the last block has been consumed, and writes
    /// each chunk unchanged; the output stream is neither flushed nor closed here.
    /// </summary>
    public static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        InflateUtil.Inflater inflater = new InflateUtil.Inflater(input);
        int read;
        while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    public sealed class Inflater
    {
        private BitReader reader;
        private HuffmanTables tables;
        private bool lastBlock;
        /// <summary>
        /// Bytes still to copy from the current stored block.
        /// </summary>
        private int storedRemaining;
        private long blockStart;
        private long blockEnd;
        private bool finished;
        /// <summary>
        /// Bytes of the current back-reference not yet emitted; together with copyDistance it lets
        /// one match span several Read calls.
        /// </summary>
        private int copyRemaining;
        /// <summary>
        /// True once the current block has no more coded symbols: set when the end symbol 256 is
        /// decoded, and preset for stored blocks so the Huffman branch of ReadBlockData is skipped.
        /// </summary>
        private bool blockEnded;
        /// <summary>
        /// Ring buffer of the most recent 32769 output bytes; back-reference distances larger than
        /// this are rejected.
        /// </summary>
        private OutputWindow window = new OutputWindow(32769);
        /// <summary>
        /// -1 means a block header must be read before any more data.
        /// </summary>
        private int blockType = -1;
        private int copyDistance = -1;

        public Inflater(Stream input)
        {
            reader = new BitReader(input);
        }

        /// <summary>
        /// Fills the buffer across block boundaries until count bytes are produced or the stream is
        /// finished, and returns how many were written. The result falls below count when the data
        /// ends, and it is 0 once finished.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }

            int total = 0;
            while (total < count)
            {
                // ReadBlockHeader returns false once the block flagged as last has already been
                // read, which marks the whole stream finished.
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }
                if (finished)
                {
                    break;
                }

                int read = ReadBlockData(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // A block that yields no bytes is exhausted, so the next pass reads a new
                    // header.
                    blockType = -1;
                }
            }
            return total;
        }

        /// <summary>
        /// Reads the last-block flag and a 3-bit type, then prepares per-type state: type 4 is
        /// stored, 1 uses fixed trees, and 3 reads its trees from the stream.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (lastBlock)
            {
                return false;
            }

            blockStart = reader.BitsRead;
            lastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);

            if (blockType == 4)
            {
                // Stored block
                reader.AlignToByte();
                // AlignToByte has just dropped the rest of the current byte, so this 16-bit length
                // takes exactly two fresh bytes and leaves the bit buffer empty, which ReadBytes
                // relies on.
                int length = reader.ReadBits(16) ^ 13610;
                storedRemaining = length;
                tables = null;
                blockEnded = true;
            }
            else if (blockType == 1)
            {
                // Fixed tables
                storedRemaining = 0;
                tables = DeflateTables.FixedTables;
                blockEnded = false;
            }
            else if (blockType == 3)
            {
                // Dynamic tables
                HuffmanEntry[] lengthCodes;
                HuffmanEntry[] distanceCodes;
                // Trees for this type are rebuilt for every block from code lengths stored in the
                // stream.
                ReadDynamicTables(reader, out lengthCodes, out distanceCodes);
                storedRemaining = 0;
                tables = DeflateTables.CreateTables(lengthCodes, distanceCodes);
                blockEnded = false;
            }

            blockEnd = reader.BitsRead;
            return true;
        }

        /// <summary>
        /// Produces up to count bytes from the current block and returns how many; 0 means the
        /// block is exhausted. Stored bytes are copied straight from the stream. Coded blocks first
        /// finish any pending match, then decode symbols until the buffer is full or the end symbol
        /// appears.
        /// </summary>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;

            if (blockType == 4)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    reader.ReadBytes(buffer, offset, length);
                    // Stored bytes also go into the window because later coded blocks may refer
                    // back to them.
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!blockEnded)
            {
                if (copyRemaining > 0)
                {
                    // Finishes a match cut short by the previous call before any new symbols are
                    // decoded.
                    CopyMatch(buffer, ref offset, ref count);
                }

                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, tables.LengthTree);
                    // The end symbol stops decoding, but bytes already placed in the buffer are
                    // still returned; the next call then returns 0.
                    blockEnded = symbol == 256;
                    if (blockEnded)
                    {
                        break;
                    }

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        // Symbols 257 to 285 start a back-reference: the length comes from the
                        // symbol plus extra bits, then a distance code is read from the distance
                        // tree.
                        int length = ReadLength(reader, symbol);
                        copyDistance = ReadDistance(reader, tables.DistanceTree);
                        // The distance must fall inside both the window and the bytes actually
                        // produced so far.
                        if (copyDistance <= 0 || copyDistance > window.size || copyDistance > window.TotalWritten)
                        {
                            throw new InvalidDataException("Invalid distance in compressed stream.");
                        }
                        copyRemaining = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }

            blockEnd = reader.BitsRead;
            return offset - start;
        }

        /// <summary>
        /// Emits min(copyRemaining, count) bytes of the current match. When the distance is shorter
        /// than the length, the chunk read from the window is repeated, giving an overlapping copy:
        /// distance 2 over output ending "ab" with length 5 gives ab, ab, then a, for "ababa". Each
        /// piece also goes to the window, so a match cut off by count resumes correctly on the next
        /// call from the same copyDistance.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyRemaining, count);
            byte[] chunk = window.ReadBack(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyRemaining -= length;

            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }

            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Decompresses and discards count bytes in steps of at most 1024. Returns true when all
        /// were skipped, and false if the data ended first.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Consumes and discards everything up to the end of the last block.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit at a time, a 1 bit choosing Right and a 0 bit Left, until it
        /// reaches a leaf.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (!node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            return node.Symbol;
        }

        /// <summary>
        /// The base length and extra-bit count for the symbol come from DeflateTables; the extra
        /// bits are read as an unsigned number and added to the base.
        /// </summary>
        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            DeflateTables.GetLengthInfo(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        /// <summary>
        /// Distances use the same scheme: the decoded code indexes DistanceBase and
        /// DistanceExtraBits.
        /// </summary>
        private static int ReadDistance(BitReader reader, HuffmanNode tree)
        {
            int code = DecodeSymbol(reader, tree);
            int distance = DeflateTables.DistanceBase[code];
            int extraBits = DeflateTables.DistanceExtraBits[code];
            if (extraBits > 0)
            {
                return distance + reader.ReadBits(extraBits);
            }
            return distance;
        }

        /// <summary>
        /// The header gives 257 to 288 literal/length lengths, 1 to 32 distance lengths and 4 to 19
        /// code-length-code lengths, stored in 5, 5 and 4 bits plus those offsets.
        /// </summary>
        private void ReadDynamicTables(BitReader reader, out HuffmanEntry[] lengthCodes, out HuffmanEntry[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] codeLengths = new int[19];

            for (int i = 0; i < codeLengthCount; i++)
            {
                // Code-length-code lengths arrive as 3-bit values in the permuted order of
                // CodeLengthOrder; entries not sent stay 0.
                codeLengths[order[i]] = reader.ReadBits(3);
            }

            HuffmanNode codeLengthTree = DeflateTables.BuildTree(DeflateTables.CreateCodes(codeLengths));
            // Both alphabets' lengths are read as one run, so a repeat may carry from the last
            // literal length into the distance lengths; the run is split afterwards.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            lengthCodes = new HuffmanEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                lengthCodes[i].Bits = lengths[i];
            }
            DeflateTables.AssignCodes(lengthCodes);

            distanceCodes = new HuffmanEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Bits = lengths[i + literalCount];
            }
            DeflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Decodes count code lengths. Symbols 0 to 15 are lengths, 16 repeats the previous length
        /// 3 to 6 times, 17 means 3 to 10 zeros and 18 means 11 to 138 zeros. Zero runs write
        /// nothing because a new int array is already zeroed.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;

            while (index < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    // A repeat needs a previous length and must not run past count.
                    if (index == 0 || index + repeat > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed stream.");
                    }
                    for (int i = 0; i < repeat; i++)
                    {
                        lengths[index + i] = lengths[index - 1];
                    }
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed stream.");
                    }
                    // The index moves one less than the run because the shared index++ below adds
                    // the last step. For example, index 5 with extra bits 2 gives 5 zeros, and the
                    // next length goes to index 10.
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException("Invalid code length repeat in compressed stream.");
                    }
                    index += zeros - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads the stream bit by bit, taking each byte from its least significant bit; BitsRead
    /// counts every bit that is read, skipped or taken as a whole byte.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitPosition;
        private int bitCount;
        private Stream stream;
        internal long BitsRead;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Tops up bitBuffer a byte at a time until count unread bits are available, takes them
        /// from bitPosition upward, then compacts. Example: with bitCount 8, bitPosition 5 and
        /// count 4, it loads one byte (bitCount 16), returns bits 5 to 8, then shifts right by 9,
        /// leaving bitCount 7 and bitPosition 0.
        /// </summary>
        internal int ReadBits(int count)
        {
            BitsRead += count;

            int needed = count - (bitCount - bitPosition);
            while (needed > 0)
            {
                // At end of stream ReadByte returns -1, and the checked cast then throws
                // OverflowException rather than feeding in 1 bits.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
                needed -= 8;
            }

            int result = (int)(bitBuffer >> bitPosition) & ((1 << count) - 1);
            bitPosition += count;

            // Once every buffered bit is used, the state resets so the next read starts from a
            // fresh byte.
            if (bitCount == bitPosition)
            {
                bitCount = bitPosition = 0;
                bitBuffer = 0;
                return result;
            }

            if (bitPosition >= 8)
            {
                bitBuffer >>= bitPosition;
                bitCount -= bitPosition;
                bitPosition = 0;
            }
            return result;
        }

        /// <summary>
        /// Discards all buffered but unread bits and counts them in BitsRead, so the next read
        /// starts with the next byte taken from the stream.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitPosition)
            {
                BitsRead += bitCount - bitPosition;
            }
            bitCount = bitPosition = 0;
            bitBuffer = 0;
        }

        /// <summary>
        /// Reads raw bytes straight from the stream, bypassing the bit buffer, and throws
        /// EndOfStreamException if the stream ends before count bytes arrive.
        /// </summary>
        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                total += read;
            }
            BitsRead += total << 3;
        }
    }

    /// <summary>
    /// Circular history of the last size output bytes. position is the next slot to write, and
    /// TotalWritten counts every byte ever written, so it limits valid distances early in the
    /// stream.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] buffer;
        private int position;
        internal int size;
        internal long TotalWritten;

        internal OutputWindow(int size)
        {
            this.size = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            buffer[position++] = value;
            if (position >= size)
            {
                position = 0;
            }
            TotalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            TotalWritten += count;

            // A write at least as long as the window keeps only its last size bytes, laid out from
            // slot 0.
            if (count >= size)
            {
                Array.Copy(data, offset + count - size, buffer, 0, size);
                position = 0;
                return;
            }

            // Example: size 10, position 8 and count 5 put 2 bytes in slots 8 and 9 and 3 bytes in
            // slots 0 to 2, leaving position 3.
            if (position + count > size)
            {
                // Wrap around the end of the window
                int first = size - position;
                int second = position + count - size;
                Array.Copy(data, offset, buffer, position, first);
                Array.Copy(data, offset + first, buffer, 0, second);
                position = second;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == size)
            {
                position = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes before position, joining the tail and head
        /// of the buffer when that span wraps. Example: size 10, position 3, distance 5 and length
        /// 4 copy slots 8 and 9, then slots 0 and 1. CopyMatch keeps length no larger than
        /// distance.
        /// </summary>
        internal byte[] ReadBack(int distance, int length)
        {
            byte[] result = new byte[length];

            if (position < distance)
            {
                int wrapped = distance - position;
                if (wrapped >= length)
                {
                    Array.Copy(buffer, size - wrapped, result, 0, length);
                }
                else
                {
                    Array.Copy(buffer, size - wrapped, result, 0, wrapped);
                    Array.Copy(buffer, 0, result, wrapped, length - wrapped);
                }
            }
            else
            {
                Array.Copy(buffer, position - distance, result, 0, length);
            }
            return result;
        }
    }
}
