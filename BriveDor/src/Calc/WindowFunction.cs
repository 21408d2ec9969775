/*
 * Selects a window function by code 0 to 9; NONE has the highest code, 9.
 */
namespace Calc
{
    public enum WindowFunction
    {
        HANNING = 0,
        HAMMING = 1,
        BLACKMAN_HARRIS = 2,
        EXACT_BLACKMAN = 3,
        BLACKMAN = 4,
        FLAPTOP = 5,
        _4TERM_B_HARRIS = 6,
        _7TERM_B_HARRIS = 7,
        LOW_SIDEBAND = 8,
        NONE = 9
    }
}
