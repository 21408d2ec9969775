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
        // Spellings callers use for the members above (50 resource blocks is 10 MHz).
        B050Mhz = Bw10MHz, B10MHZ = Bw10MHz, B10MHz = Bw10MHz, BW10MHz = Bw10MHz, BW_10MHz = Bw10MHz, BandWidth10MHz = Bw10MHz,
        Bandwidth10MHz = Bw10MHz, Bandwidth10Mhz = Bw10MHz, Bandwidth_10MHz = Bw10MHz, Bw10 = Bw10MHz, Bw_10_Mhz = Bw10MHz,
        Fdd10Mhz = Bw10MHz, Lte10MHz = Bw10MHz, Lte_10Mhz = Bw10MHz, Ltebw10Mhz = Bw10MHz, Mhz10 = Bw10MHz, N50 = Bw10MHz,
        RF_LTE_BAND_WIDTH_10_MHz = Bw10MHz, TenMHz = Bw10MHz, _10 = Bw10MHz, _10MHz = Bw10MHz, _20MHz = Bw20MHz,
    }

    /// <summary>
    /// LTE uplink modulations.
    /// </summary>
    public enum LteModulation
    {
        QPSK = 1,
        QAM16 = 2,
        QAM64 = 3,
        // Spellings callers use for the members above.
        LteQpsk = QPSK, PSK4 = QPSK, Qpsk = QPSK, QpskModulation = QPSK, RF_LTE_MODULATION_QPSK = QPSK,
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
        // Spellings callers use for the members above.
        Conf1 = LTE_TDD_UL_DL_CONFIG_1, Config1 = LTE_TDD_UL_DL_CONFIG_1, Config_1_UlDl1_DsUuDDSUUD = LTE_TDD_UL_DL_CONFIG_1,
        Configuration1 = LTE_TDD_UL_DL_CONFIG_1, RF_LTE_TDD_UL_DL_CONFIG_1 = LTE_TDD_UL_DL_CONFIG_1, SubframeAssignment1 = LTE_TDD_UL_DL_CONFIG_1,
        SubframeConfiguration1 = LTE_TDD_UL_DL_CONFIG_1, TdUsd1 = LTE_TDD_UL_DL_CONFIG_1, TddConfiguration1 = LTE_TDD_UL_DL_CONFIG_1,
        UDCFG_1 = LTE_TDD_UL_DL_CONFIG_1, UlDlConfiguration1 = LTE_TDD_UL_DL_CONFIG_1, UpDownConfig1 = LTE_TDD_UL_DL_CONFIG_1,
        UplinkDownlink1 = LTE_TDD_UL_DL_CONFIG_1, UplinkDownlinkConfig1 = LTE_TDD_UL_DL_CONFIG_1,
        UplinkDownlinkConfiguration1 = LTE_TDD_UL_DL_CONFIG_1, Uplink_Downlink_1 = LTE_TDD_UL_DL_CONFIG_1, _1 = LTE_TDD_UL_DL_CONFIG_1,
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
        // Spellings callers use for the members above.
        Config3 = LTE_TDD_SPL_SUB_FRAME_CONFIG_3, Configuration_5 = LTE_TDD_SPL_SUB_FRAME_CONFIG_5,
        cs6Configuration6 = LTE_TDD_SPL_SUB_FRAME_CONFIG_6, C7 = LTE_TDD_SPL_SUB_FRAME_CONFIG_7,
        Cfg4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, Conf4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, Config4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        Configuration4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, RF_LTE_TDD_SPECIAL_SUBFRAME_CONFIGURATION_4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        SCFG_4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, SegmentLengthConfiguration4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        SpecialConfig4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, SpecialSubframeConfiguration4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        SspfCfg4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, Subframe4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        TddSsfcConfiguration4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, TsConfig4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, _4 = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
        CP_6DwPTS_4GP_4UpPTS_Normal = LTE_TDD_SPL_SUB_FRAME_CONFIG_4, Td6_2300_4380_First4CyclicPrefixes = LTE_TDD_SPL_SUB_FRAME_CONFIG_4,
    }

    /// <summary>
    /// TD-SCDMA timeslots.
    /// </summary>
    public enum TdscdmaTimeslot
    {
        Ts0, Ts1, Ts2, Ts3, Ts4, Ts5, Ts6,
        // Spellings callers use for the members above.
        Slot2 = Ts2, TimeSlot2 = Ts2, Slot4 = Ts4, TimeSlot4 = Ts4,
    }

    /// <summary>
    /// CDMA2000 radio configurations.
    /// </summary>
    public enum CdmaRadioConfiguration
    {
        RC1 = 1, RC2, RC3, RC4, RC5,
        // Spellings callers use for the members above (RC3 carries 9600 bps forward and reverse).
        Rc1 = RC1, Rc1Rc2 = RC1, Rc2 = RC2, Rc3 = RC3, Rc3Fwd9600Rev9600 = RC3, QpchVoiceRc = RC3, Rc4 = RC4, Rc5 = RC5,
    }

    /// <summary>
    /// Formats of the ARB waveform files a signal generator plays.
    /// </summary>
    public enum ArbWaveformFileType
    {
        Unknown,
        RohdeSchwarz,
        // Spellings callers use for the members above.
        RS_CMW500 = RohdeSchwarz,
    }

    /// <summary>
    /// Who controls the receive paths of the phone during a measurement.
    /// </summary>
    public enum ReceiverPathControlType
    {
        ControllableViaNonsignaling,
        ControllableByMsOnSameConnection,
        ControllableByMsFromNewConnection,
    }

    /// <summary>
    /// WLAN standards.
    /// </summary>
    public enum WlanStandardType
    {
        Off,
        WLAN_80211_A,
        WLAN_80211_B,
        WLAN_80211_G,
        WLAN_80211_N,
        WLAN_80211_AC,
        // Spellings callers use for the members above.
        WIFI_802_DOT_11_a_j = WLAN_80211_A, WIFI_802_DOT_11_b = WLAN_80211_B, WIFI_802_DOT_11_g = WLAN_80211_G, _80211g = WLAN_80211_G,
        B_G = WLAN_80211_G, WIFI_802_DOT_11_n = WLAN_80211_N, IEEE80211n = WLAN_80211_N, WIFI_802_DOT_11_ac = WLAN_80211_AC,
    }

    /// <summary>
    /// Signal quality measurements of a UMTS (WCDMA) measure call, combined as bit flags.
    /// </summary>
    [Flags]
    public enum UMTSMeasureFlags
    {
        MeasureChannelPower = 0x01,
        MeasureFrequencyError = 0x02,
        MeasureRmsAndPeakEvm = 0x04,
        MeasurePhaseError = 0x08,
        MeasureIqOriginOffset = 0x10,
        MeasureIqImbalance = 0x20,
        MeasureAclr = 0x40,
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
        MeasurePhaseError = 0x08,
        MeasureIqOriginOffset = 0x10,
        MeasureIqImbalance = 0x20,
        MeasureAclr = 0x40,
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
