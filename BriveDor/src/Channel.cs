/*
 * Int-backed channel selector, zero-based: One is 0 and Two is 1.
 */
namespace BriveDor
{
    public enum Channel : int
    {
        One = 0x00,
        Two = 0x01
    }
}
