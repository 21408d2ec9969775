namespace QualcommCommands
{
    /// <summary>The phone's FTM log codes that LoggingConfiguration switches on and off.</summary>
    public enum log_FTM2_id_enum : uint
    {
        LOG_FTM_AGC_LOG = 1,
        LOG_FTM_AGC_DIVERSITY_LOG = 2,
        UMTS_AGC_LOG = 3,
        UMTS_BER_LOG = 4,
        QC_LOG_ID_GSM_L1 = 5,
        QC_LOG_ID_GSM_RX_SCH = 6,
        QC_LOG_ID_GSM_MC_IDLE_INFO = 7,
    }

    /// <summary>The phone's diagnostic log codes.</summary>
    public class testDLFLHelper
    {
        public enum log_diag_id_enum : uint
        {
            LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG = 0x1001,
            LOG_FTM_NS_3G_RATE_DETERMINATION_ALGORITHM_FRAME_INFO = 0x1002,
            LOG_FTM_NS_3G_FORWARD_CRC_SUMMARY = 0x1003,
        }
    }
}
