/// <summary>
/// Node of a binary Huffman decoding tree; only leaves carry a meaningful Symbol.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
