/// <summary>
/// Hashes a string to a 32-bit value (zero for null) by XORing characters into a running value and
/// multiplying after each, wrapping on overflow, with seed, start index, step and multiplier all
/// taken from Codes.lk.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string value)
    {
        uint hash = 0u;
        if (value == null)
        {
            return hash;
        }
        hash = (uint)Codes.lk(99);
        int index = Codes.lk(1);
        while (index < value.Length)
        {
            hash = (value[index] ^ hash) * (uint)Codes.lk(100);
            index += Codes.lk(2);
        }
        return hash;
    }
}
