namespace BriveDor
{
    /// <summary>
    /// The values 0 to 2 are set explicitly.
    /// </summary>
    public enum CapacitanceCompensation : int
    {
        None = 0x00,
        Low = 0x01,
        High = 0x02
    }
}
