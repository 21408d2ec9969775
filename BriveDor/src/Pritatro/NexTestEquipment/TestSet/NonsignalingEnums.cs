namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>WCDMA uplink power control algorithm: closed loop (algorithm 1) or open (algorithm 2).</summary>
    public enum WcdmaPowerControlAlgorithm
    {
        Closed = 0,
        Open = 1,
    }

    /// <summary>WCDMA uplink TPC step size.</summary>
    public enum WcdmaPowerControlStepSize
    {
        OneDecibel = 0,
        TwoDecibels = 1,
    }

    /// <summary>WCDMA dedicated physical channel slot formats (P1A16Ksps: the 12.2 kbps reference channel).</summary>
    public enum WcdmaDpchType
    {
        P1A16Ksps = 0,
        P2N20Ksps = 1,
        P3N40Ksps = 2,
    }

    /// <summary>WCDMA inner loop power test segments (3GPP TS 34.121 TPC types).</summary>
    public enum WcdmaInnerLoopPowerSegment
    {
        TpcType0, TpcType1, TpcType2, TpcType3, TpcType4, TpcType5, TpcType6,
    }

    /// <summary>Whether a testing-only option is on.</summary>
    public enum YesNoTestingMode
    {
        No,
        Yes,
    }

    /// <summary>TD-SCDMA uplink TPC step size.</summary>
    public enum TdscdmaPowerControlStepSize
    {
        OneDb = 0,
        TwoDb = 1,
        ThreeDb = 2,
    }

    /// <summary>TD-SCDMA dedicated channel: a test loop or a normal channel.</summary>
    public enum TdscdmaChannelType
    {
        Normal,
        TestLoop1,
        TestLoop2,
        Ts6,
    }

    /// <summary>TD-SCDMA closed loop power test segments.</summary>
    public enum TdscdmaClosedLoopPowerSegment
    {
        Segment1,
        Segment2,
        Both,
        SpecifiedLimit,
    }
}

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>LTE uplink measurements a step asks for: the bits the testers' LTE measurement takes
    /// (EVM 1, IQ origin offset 4, carrier channel power 8, frequency error 16, ACLR 32, spectrum flatness 64).</summary>
    public enum LteMeasurementControlFlags
    {
        MODULATION = 1,
        IQ_OFFSET = 4,
        CHANNEL_POWER = 8,
        FREQ_ERR = 16,
        ADJACENT_CHANNEL_LEAKAGE_POWER = 32,
        SPECTRAL_FLATNESS = 64,
    }

    /// <summary>The same LTE measurement bits under the names the LTE runner reads them by.</summary>
    public enum LteSignalQualityMeasurementFlags
    {
        CarrierChannelPower = LteMeasurementControlFlags.CHANNEL_POWER,
        Evm = LteMeasurementControlFlags.MODULATION,
        Aclr = LteMeasurementControlFlags.ADJACENT_CHANNEL_LEAKAGE_POWER,
        SpectrumFlatness = LteMeasurementControlFlags.SPECTRAL_FLATNESS,
        FrequencyError = LteMeasurementControlFlags.FREQ_ERR,
        IqOriginOffset = LteMeasurementControlFlags.IQ_OFFSET,
    }

    /// <summary>TD-SCDMA uplink measurements: the TDSCDMAMeasureFlags bits under the names the TD-SCDMA runner uses.</summary>
    public enum PowerMeasType
    {
        TX_POWER = TDSCDMAMeasureFlags.MeasureChannelPower,
        FREQ_ERROR = TDSCDMAMeasureFlags.MeasureFrequencyError,
        EVM = TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm,
        ACLR = TDSCDMAMeasureFlags.MeasureAclr,
        WAVEFORM = TDSCDMAMeasureFlags.MeasurePowerVsTime,
    }
}

namespace Pritatro.NexTestEquipment.TestSet
{
    /// <summary>
    /// Uplink power control bit patterns the generator sends. Each name is its own member: the name
    /// goes to the testers as text (IRfSignalGeneratorSetPowerControlBits(pattern.ToString())) and into
    /// ARB file names, so no name may stand for another.
    /// </summary>
    public enum PowerControlBitsPattern
    {
        None,
        AllUp, AllUp1s, AllUpCommands, AllBitsUp, AllOnes, All1, UP, Upper, UpArrowsCommand, AllUpExceptLast,
        AllDown, AllDown0s, AllDownCommands, AllBitsDown, AllZeros, All0, ReducePower,
        Alternating, OneZero, _11_0, Bit0, Bit2, e10on, Equal, Equal1PCbitValueOtherBits0, Pattern1, PulseAndSteps,
        DynamicPcuch6Bits, Normal, Open, Off, Abort,
    }
}
