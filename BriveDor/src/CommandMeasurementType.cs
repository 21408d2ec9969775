namespace BriveDor
{
    // Ordinal value used in TEST_REQ
    enum CommandMeasurementType
    {
        POW = 0x00,
        MEV = 0x01,
        FFTS = 0x02,
    }
}
