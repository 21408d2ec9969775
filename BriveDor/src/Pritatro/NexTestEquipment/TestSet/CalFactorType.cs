namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// What a cal factor corrects: an RF power reading (the transmit entries of the MediaTek RF
    /// config), or nothing beyond the path loss (the default, for the receive entries).
    /// </summary>
    public enum CalFactorType
    {
        None,
        RfPower,
    }
}
