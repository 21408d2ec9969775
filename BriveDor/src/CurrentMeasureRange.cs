/*
 * Int-backed measurement range codes 0 to 3, with Auto as 3.
 */
namespace BriveDor
{
    public enum CurrentMeasureRange : int
    {
        Low = 0x00,
        Mid = 0x01,
        High = 0x02,
        Auto = 0x03
    }
}
