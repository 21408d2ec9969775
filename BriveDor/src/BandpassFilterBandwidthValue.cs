/*
 * Bandwidth choices stored as unsigned ints whose value is the bandwidth in hertz, for example
 * _1MHz is 1000000; None is zero.
 */
namespace BriveDor
{
    enum BandpassFilterBandwidthValue : uint
    {
        None = 0x0,
        _1kHz = 1000,
        _3kHz = 3000,
        _5kHz = 5000,
        _10kHz = 10000,
        _30kHz = 30000,
        _50kHz = 50000,
        _100kHz = 100000,
        _300kHz = 300000,
        _500kHz = 500000,
        _1MHz = 1000000,
        _2MHz = 2000000,
        _3MHz = 3000000,
        _5MHz = 5000000,
        _10MHz = 10000000,
        _30MHz = 30000000,
        _40MHz = 40000000
    }
}
