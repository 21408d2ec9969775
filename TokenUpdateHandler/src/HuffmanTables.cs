/// <summary>
/// Decoding trees for one coded block: literal/length symbols and distance codes.
/// </summary>
internal sealed class HuffmanTables
{
    internal HuffmanNode LengthTree;
    internal HuffmanNode DistanceTree;
}
