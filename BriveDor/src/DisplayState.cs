/*
 * Int-backed display state: On is 0 and Off is 1.
 */
namespace BriveDor
{
    public enum DisplayState : int
    {
        On = 0x00,
        Off = 0x01
    }
}
