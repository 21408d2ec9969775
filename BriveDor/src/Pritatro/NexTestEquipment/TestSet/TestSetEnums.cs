using System;

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// LTE channel bandwidths; the value is the bandwidth in MHz (1.4 MHz is 1).
    /// </summary>
    public enum LteBandwidth
    {
        Bw1_4MHz = 1,
        Bw3MHz = 3,
        Bw5MHz = 5,
        Bw10MHz = 10,
        Bw15MHz = 15,
        Bw20MHz = 20,
    }

    /// <summary>
    /// LTE uplink modulations.
    /// </summary>
    public enum LteModulation
    {
        QPSK = 1,
        QAM16 = 2,
        QAM64 = 3,
    }

    /// <summary>
    /// LTE TDD uplink-downlink configurations 0 to 6 (36.211 table 4.2-2).
    /// </summary>
    public enum LteTddUplinkDownlinkConfiguration
    {
        LTE_TDD_UL_DL_CONFIG_0,
        LTE_TDD_UL_DL_CONFIG_1,
        LTE_TDD_UL_DL_CONFIG_2,
        LTE_TDD_UL_DL_CONFIG_3,
        LTE_TDD_UL_DL_CONFIG_4,
        LTE_TDD_UL_DL_CONFIG_5,
        LTE_TDD_UL_DL_CONFIG_6,
    }

    /// <summary>
    /// LTE TDD special subframe configurations 0 to 8 (36.211 table 4.2-1).
    /// </summary>
    public enum LteTddSpecialSubframeConfiguration
    {
        LTE_TDD_SPL_SUB_FRAME_CONFIG_0,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_1,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_2,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_3,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_5,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_6,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_7,
        LTE_TDD_SPL_SUB_FRAME_CONFIG_8,
    }

    /// <summary>
    /// TD-SCDMA timeslots.
    /// </summary>
    public enum TdscdmaTimeslot
    {
        Ts0, Ts1, Ts2, Ts3, Ts4, Ts5, Ts6,
    }

    /// <summary>
    /// CDMA2000 radio configurations.
    /// </summary>
    public enum CdmaRadioConfiguration
    {
        RC1 = 1, RC2, RC3, RC4, RC5,
    }

    /// <summary>
    /// Formats of the ARB waveform files a signal generator plays.
    /// </summary>
    public enum ArbWaveformFileType
    {
        Unknown,
        RohdeSchwarz,
    }

    /// <summary>
    /// Who controls the receive paths of the phone during a measurement.
    /// </summary>
    public enum ReceiverPathControlType
    {
        ControllableViaNonsignaling,
        ControllableByMsOnSameConnection,
        ControllableByMsFromNewConnection,
        // The name the CDMA steps' setting CDMA_ReceiverPathControl defaults to (the chain set through the common modem API, on the same connection).
        CommonModemApi = ControllableByMsOnSameConnection,
    }

    /// <summary>
    /// WLAN standards.
    /// </summary>
    public enum WlanStandardType
    {
        Unknown = -1,
        Off,
        WLAN_80211_A,
        WLAN_80211_B,
        WLAN_80211_G,
        WLAN_80211_N,
        WLAN_80211_AC,
    }

    /// <summary>
    /// Signal quality measurements of a UMTS (WCDMA) measure call, combined as bit flags (the bits
    /// WcdmaNonsignalingParameters.UplinkMeasurementFlags sets).
    /// </summary>
    [Flags]
    public enum UMTSMeasureFlags
    {
        MeasureChannelPower = 0x01,
        MeasureFrequencyError = 0x02,
        MeasureRmsAndPeakEvm = 0x04,
        MeasureAclr = 0x08,
        MeasureIqImbalance = 0x10,
        MeasureIqOriginOffset = 0x20,
        MeasurePhaseError = 0x40,
    }

    /// <summary>
    /// Signal quality measurements of a TD-SCDMA measure call, combined as bit flags.
    /// </summary>
    [Flags]
    public enum TDSCDMAMeasureFlags
    {
        MeasureChannelPower = 0x01,
        MeasureFrequencyError = 0x02,
        MeasureRmsAndPeakEvm = 0x04,
        MeasureAclr = 0x08,
        MeasureIqImbalance = 0x10,
        MeasureIqOriginOffset = 0x20,
        MeasurePhaseError = 0x40,
        MeasurePeakChipPowerError = 0x80,
        MeasurePowerVsTime = 0x100,
    }

    /// <summary>
    /// Signal quality measurements of an LTE measure call, combined as bit flags.
    /// </summary>
    [Flags]
    public enum LTEMeasureFlags
    {
        MeasureChannelPower = 0x01,
        MeasureEvm = 0x02,
        MeasureAclr = 0x04,
        MeasureSpectralFlatness = 0x08,
        MeasureSpectrumEmissionMask = 0x10,
    }

    /// <summary>
    /// How a test set sequences its measurement setups (list mode, triggered, continuous power,
    /// the uplink test modes and the per-setup configurations of the custom CMW500 runs); each
    /// scheme is handled on its own by the drivers.
    /// </summary>
    public enum MeasurementSetupScheme
    {
        AllInSync,
        AllInSyncInstantaneousLoad,
        AllInSyncLoadNextSet,
        MixedSyncAsync,
        T2CScheme1,
        T2CScheme2,
        TransmitOnInitiateTransmit,
        TransmitMeasurementInitiateInstantaneousLoad,
        TransmitMeasurementInitiateLoadNextSet,
        OffsetTriggered,
        Trigger,
        ContinuousRmsPower,
        UnmodulatedRmsPower,
        UnmodulatedPeakPower,
        TriggeredRmsPower,
        TriggeredPeakPower,
        Dctransmit,
        GerfenFast,
        NewSchemeMultiEvaluation,
        NewSchemeSignalQualityLimitChecks,
        OtherMeasurementsFrxm,
        DownlinkTestModeMixedScenarioModulationBitErrorRatio,
        UplinkTestModeInitiateColdStart,
        UplinkTestModeInitiateWarmStart,
        UplinkTestModeParameterChange,
        UplinkTestModeStopGeneratorStartNewInitiate,
        ConfigureMeasurementPerSetup00,
        ConfigureMeasurementPerSetup01,
        ConfigureMeasurementPerSetup02,
        ConfigureMeasurementPerSetup04,
        ConfigureMeasurementPerSetup05,
        ConfigureMeasurementPerSetup08,
    }
}
