using System;

// The program's hidden text (StringTable) and numbers (Codes), looked up by index, are not part of the project, and
// the project's rules forbid rebuilding or decoding them. These hold no entries: every lookup throws, so each job
// that rests on them stops there.
internal static class StringTable
{
    internal static string lg(int index)
    {
        throw new HiddenDataException("StringTable", index);
    }

    internal static string Get(int index)
    {
        throw new HiddenDataException("StringTable", index);
    }
}

internal static class Codes
{
    internal static int lk(int index)
    {
        throw new HiddenDataException("Codes", index);
    }

    internal static int ln(int index)
    {
        throw new HiddenDataException("Codes", index);
    }
}

internal sealed class HiddenDataException : InvalidOperationException
{
    internal HiddenDataException(string table, int index)
        : base(string.Format("{0}[{1}] is hidden data that is not part of the project", table, index))
    {
    }
}
