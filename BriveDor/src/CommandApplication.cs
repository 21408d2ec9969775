namespace BriveDor
{
    // Ordinal value used in TEST_REQ
    enum CommandApplication
    {
        GPRF = 0x00,
        LTE = 0x01,
        CDMA = 0x02,
        WCDM = 0x03,
        TDSC = 0x04,
        GSM = 0x05,
        WLAN = 0x06,
    }
}
