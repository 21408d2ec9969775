namespace BriveDor
{
    /// <summary>
    /// The values 0 to 2 are set explicitly.
    /// </summary>
    public enum CapacitanceCompensation : int
    {
        None = 0x00,
        Low = 0x01,
        High = 0x02,
        // The supply's setting is left as it is.
        Undefined = -1
    }
}
