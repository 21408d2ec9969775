namespace QualcommCommands
{
    /// <summary>
    /// The radio allocation of a Qualcomm FTM test: which RF chain of the phone a command uses.
    /// </summary>
    public partial class RecommendedRadioAllocation
    {
        public enum RfChainType
        {
            Main,
            Diversity,
            ChainIndex2,
            ChainIndex3,
        }
    }

    /// <summary>
    /// Receive paths of the phone (primary and the further receivers).
    /// </summary>
    public enum RxPath
    {
        Primary,
        Rx1,
        Rx2,
        Rx_3,
    }

    /// <summary>
    /// GSM multislot configurations; the fourth character of the name is the number of uplink slots.
    /// </summary>
    public enum GsmSlotConfig
    {
        Ul_1Slot,
        Ul_2Slot,
        Ul_3Slot,
        Ul_4Slot,
    }
}
