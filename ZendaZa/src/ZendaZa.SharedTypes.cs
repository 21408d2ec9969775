/*
 * Declares the shared types the program's parts exchange: two interfaces (a value wrapper and a
 * compression contract), two callback delegates, a struct of string constants, and many enums
 * covering test equipment, signals, logging, use cases and step results. Most enums use implicit
 * numbering, so a member's position sets its value, and inserting one shifts every later value.
 * UseCase, LogLevel, MeasurementStatus and parts of TestSetErrorCode and SignalType set numbers
 * explicitly instead. For any enum, an unset field holds 0, which is whichever member has that
 * value, not always an "Unknown" or "None" member.
 */
using System.Collections.Generic;
using System.Windows.Forms;
namespace ZendaZa
{
  /// <summary>
  /// Exposes a wrapped value only as object, so callers must cast the result of UnWrap to the type
  /// they expect; a wrong cast fails at run time, not at compile time.
  /// </summary>
  public interface IWrapper
  {
    object UnWrap();
  }

  /// <summary>
  /// Offers compression at two levels: path-based calls that read and write files and return
  /// nothing (or a handle, for ExtractTemp), and byte-array calls that take a buffer and return
  /// their output as a byte array without naming any path.
  /// </summary>
  public interface IZip
  {
    void Compress(string zipFile, List<string> filesToCompress);

    void Extract(string zipFile, string destinationPath);

    /// <summary>
    /// Differs from the two-argument overload only by the bool parameter; what that parameter
    /// changes is decided by each implementation, not by this contract.
    /// </summary>
    void Extract(string zipFile, string destinationPath, bool IgnoreException);

    /// <summary>
    /// Takes no destination, unlike the other path-based Extract calls, and returns an ITempZip, so
    /// anything the caller needs about the extracted result has to come from the returned object.
    /// </summary>
    ITempZip ExtractTemp(string zipFile);

    /// <summary>
    /// Separate from every Extract overload, so a gzip file and a zip archive are handled through
    /// different calls even though both take a source path and a destination path.
    /// </summary>
    void GZipDecompress(string gzFile, string destinationPath);

    /// <summary>
    /// Forms a pair with Extract(byte[]) below: both work on in-memory buffers, and overload
    /// resolution chooses between this and the path-based Compress by the argument types alone.
    /// </summary>
    byte[] Compress(byte[] bytes);

    byte[] Extract(byte[] bytes);
  }

  /// <summary>
  /// Has one member, Network, whose implicit value is 0, so it is also what any unset InterfaceType
  /// field holds.
  /// </summary>
  public enum InterfaceType
  {
    Network,
  }

  /// <summary>
  /// Values rise from Critical at -1 to Verbose at 4, so comparing the underlying ints orders the
  /// levels in the listed order; Error, not Critical, is the default at 0.
  /// </summary>
  public enum LogLevel
  {
    Critical = -1,
    Error = 0,
    Warning = 1,
    Info = 2,
    Debug = 3,
    Verbose = 4,
  }

  /// <summary>
  /// Numbered implicitly from Asynchronous at 0 to Both at 5, so the three later members only kept
  /// their values by being appended after SynchronousVfs.
  /// </summary>
  public enum MeasurementCoordinationType
  {
    Asynchronous,
    Synchronous,
    SynchronousVfs,
    // Members the callers name that had none.
    Analyzer,
    Generator,
    Both,
  }

  /// <summary>
  /// Failed is 0, so a MeasurementStatus that was never assigned reads as Failed, not DidNotTest;
  /// DidNotTest needs an explicit assignment.
  /// </summary>
  public enum MeasurementStatus
  {
    DidNotTest = -1,
    Failed = 0,
    Passed = 1,
  }

  /// <summary>
  /// Normal is 0 and therefore the default; Ftm is 1.
  /// </summary>
  public enum Mode
  {
    Normal,
    Ftm,
  }

  /// <summary>
  /// Members such as _16QAM, _64QAM and _8PSK carry a leading underscore because a C# identifier
  /// cannot start with a digit. Values run from CW at 0 to ON_WITH_DEFAULT_MODULATION at 13, then
  /// SixteenQAMshiftQPSK at 14 and TEST_MODE at 15.
  /// </summary>
  public enum Modulation
  {
    CW,
    AM,
    FM,
    ARB,
    QPSK,
    _16QAM,
    _64QAM,
    GMSK,
    _8PSK,
    OQPSK,
    HPSK,
    GPS_NAV_ON,
    GPS_NAV_OFF,
    ON_WITH_DEFAULT_MODULATION,
    // Members the callers name that had none.
    SixteenQAMshiftQPSK,
    TEST_MODE,
  }

  /// <summary>
  /// Black is 0 and the default; BrightMint is 15, and the appended colours continue from Blue at
  /// 16 to Purple at 27, so reordering any line changes the stored number of every colour after it.
  /// </summary>
  public enum MotoColor
  {
    Black,
    Coral,
    Grey,
    Lemon,
    LemonLime,
    Mint,
    OrangePeel,
    Periwinkle,
    Raspberry,
    Turquoise,
    Violet,
    BrightPeriwinkle,
    LightTurquoise,
    DarkCoral,
    DarkLemon,
    BrightMint,
    // Colours MainForm gives the use cases.
    Blue,
    White,
    Brown,
    Orange,
    Green,
    DarkGreen,
    DarkBlue,
    Red,
    Yellow,
    BrightOrange,
    Magenta,
    Purple,
  }

  /// <summary>
  /// QcomNetworkInterface is 0 and therefore the default value.
  /// </summary>
  public enum NetworkInterfaceType
  {
    QcomNetworkInterface,
    BlanNetworkInterface,
  }

  /// <summary>
  /// Normal is 0 and the default; Enhanced is 1.
  /// </summary>
  public enum OutputResponseMode
  {
    Normal,
    Enhanced,
  }

  /// <summary>
  /// On is listed first, so it is 0 and the default: an unassigned OutputState reads On, not Off.
  /// </summary>
  public enum OutputState
  {
    On,
    Off,
  }

  /// <summary>
  /// Reports progress as a text message plus a double; the signature fixes no scale for the
  /// percentage, so caller and handler must agree on the range.
  /// </summary>
  public delegate void ProcessUpdate(string message, double percentageComplete);

  /// <summary>
  /// Generic is 0 and the default; the other four image kinds are 1 to 4 in listed order.
  /// </summary>
  public enum ResourceImageType
  {
    Generic,
    CustomerComplaint,
    TestInstruction,
    UseCase,
    Audit,
  }

  /// <summary>
  /// Downlink is 0, so an unset direction reads as Downlink.
  /// </summary>
  public enum RfDirection
  {
    Downlink,
    Uplink,
  }

  /// <summary>
  /// Same members and numbers as OutputState (On 0, Off 1), but a separate type, so moving a value
  /// between the two needs a cast or a name lookup; as there, the default is On.
  /// </summary>
  public enum RfOutputState
  {
    On,
    Off,
  }

  /// <summary>
  /// Production is 0 here, so an unset RsdServerType reads Production, while ServiceServerType
  /// below puts Test at 0.
  /// </summary>
  public enum RsdServerType
  {
    Production,
    Trg,
  }

  /// <summary>
  /// RF_IO_1 and RF_IO_2 share the numbers 1 and 2 with the same names in TxRfPort, but RF_OUT_2 at
  /// 3 exists only here, and the two enums are separate types.
  /// </summary>
  public enum RxRfPort
  {
    RF_OUT,
    RF_IO_1,
    RF_IO_2,
    RF_OUT_2,
  }

  /// <summary>
  /// DeviceInfo is 0 and the default; DualSN, the last member, is 6.
  /// </summary>
  public enum SOATokenType
  {
    DeviceInfo,
    SameSN,
    TorlalioMachineInfo,
    Swap,
    SNValidate,
    Sync,
    DualSN,
  }

  /// <summary>
  /// Unknown is first, so an unset SerialNumberType reads Unknown; Imei is 1 through Hsn at 4.
  /// </summary>
  public enum SerialNumberType
  {
    Unknown,
    Imei,
    Meid,
    Msn,
    Hsn,
  }

  /// <summary>
  /// Internal is 0 and the default; External is 1.
  /// </summary>
  public enum ServiceAccessType
  {
    Internal,
    External,
  }

  /// <summary>
  /// Test is 0 here, the opposite default to RsdServerType, where Production is 0.
  /// </summary>
  public enum ServiceServerType
  {
    Test,
    Production,
  }

  /// <summary>
  /// DetermineFromSignalType is set to -1 so that Off lands on 0 and On on 1; the default of an
  /// unset field is therefore Off, not DetermineFromSignalType.
  /// </summary>
  public enum SignalBurstingStateType
  {
    DetermineFromSignalType = -1,
    Off,
    On,
  }

  /// <summary>
  /// CDMA at 0 through BeiDou at 29 are numbered by position, and the appended members continue
  /// from CdmaH1 at 30 to Nonsignaling at 58.
  /// </summary>
  public enum SignalType
  {
    CDMA,
    CDMA2000,
    CW,
    EDGE,
    EVDO_REV0,
    EVDO_REVA,
    GSM,
    LTE_FDD,
    LTE_TDD,
    WCDMA,
    WCDMA_HSDPA,
    WCDMA_HSPA,
    WCDMA_HSPA_PLUS,
    WIMAX,
    WIBRO,
    LIST_SEQUENCE,
    AMPS,
    AUDIO,
    GENERAL_PURPOSE,
    BLUETOOTH,
    GPS,
    WLAN,
    SBAS,
    TD_SCDMA,
    RADIO_BROADCAST,
    ISDB_T,
    ISDB_Tb,
    GLONASS,
    Galileo,
    BeiDou,
    // Signal types the callers name that had no member.
    CdmaH1,
    CdmaTl58,
    WcdmaDlIqCal,
    Nb,
    DOCSIS30,
    DOCSIS31,
    MEDSonly,
    MEDSdata,
    LAND,
    FmCwTone,
    FmSignalingTone8kHzDev,
    RaceTrack,
    CMMB_T,
    SATELLITE_I,
    ST_MMARB,
    ST_OFDM,
    Nr5g_A,
    Nr5g_B,
    MultimodeCdmaEvdo,
    MultimodeCdmaEvdoGnss,
    MultimodeCdmaGnss,
    N4010CdmaGnss,
    MultimodeHsdpaHsupa,
    MultimodeWcdmaHsdpa,
    MultimodeWcdmaHsdpaHsupa,
    MultimodeJcdmaGsmEdge,
    MultimodeLteCdma,
    Signaling,
    Nonsignaling,
    /// <summary>
    /// Fixed at 65535, well above Nonsignaling at 58, so members inserted before it keep numbering
    /// below it; a member added after it would become 65536.
    /// </summary>
    DO_NOT_CARE = 65535,
  }

  /// <summary>
  /// OK is 0 and the default; Unknown is listed last and gets the highest value, 4.
  /// </summary>
  public enum StatusLevel
  {
    OK,
    Warning,
    Error,
    Critical,
    Unknown,
  }

  /// <summary>
  /// Unknown is 0 and the default; Passed is last at 8, so any comparison on the underlying numbers
  /// depends on this order staying fixed.
  /// </summary>
  public enum StepResult
  {
    Unknown,
    Skipped,
    Canceled,
    Aborted,
    AuditFailed,
    Quit,
    Retried,
    Failed,
    Passed,
  }

  /// <summary>
  /// Pairs a StepInfo with its StepResult; the delegate returns nothing, so a handler can only
  /// observe the outcome, not change what the caller does next.
  /// </summary>
  public delegate void StepResultCallback(StepInfo step, StepResult result);

  /// <summary>
  /// Holds only const strings, so it never needs an instance. Both values are 32 characters long,
  /// and being const they are compiled into every caller, so changing one requires recompiling the
  /// assemblies that use it.
  /// </summary>
  public struct TempFlag
  {
    public const string None = "00000000000000000000000000000000";
    public const string ProgrammedBoard = "4F60ECDAA3DA49598A49A593E28D221E";
  }

  /// <summary>
  /// NONE is 0, so an unset control interface reads NONE.
  /// </summary>
  public enum TestSetControlInterfaceType
  {
    NONE,
    LAN,
    USB,
    GPIB,
  }

  /// <summary>
  /// RfSignalAnalyzerAndGenerator is 0 and therefore the default; Unknown is 8, so an unassigned
  /// field does not read Unknown.
  /// </summary>
  public enum TestSetEquipmentType
  {
    RfSignalAnalyzerAndGenerator,
    RfSignalGenerator,
    RfSignalAnalyzer,
    PowerMeter,
    AudioAnalyzerAndGenerator,
    AudioGenerator,
    AudioAnalyzer,
    DoNotCare,
    Unknown,
  }

  /// <summary>
  /// Holds two numbering runs: the failure codes count up from a large negative base, then NoError
  /// restarts at 0 and the last two members follow it.
  /// </summary>
  public enum TestSetErrorCode
  {
    /// <summary>
    /// Sets the base for every implicitly numbered failure code after it: GetIdQueryFailed is
    /// -9029998, GetIdFailedToReturnValidNumberOfParameters -9029997, and so on one per line until
    /// FailedTdscdmaPowerVsTimeInTrailingTransmitOffRegion at -9029741. Inserting a code anywhere
    /// in this run shifts every later code by one.
    /// </summary>
    PreactivationInitFailed = -9029999,
    GetIdQueryFailed,
    GetIdFailedToReturnValidNumberOfParameters,
    EquipmentIdIsInvaild,
    ResetTestSetFailed,
    SetRfSignalGeneratorSignalTypeFailed,
    SetAmFmPmModulationStateFailed,
    SetArbModulationStateFailed,
    SetModulationStateFailed,
    RfSignalGeneratorSignalTypeIsNotSupportedInDriver,
    ArbCatalogQueryFailed,
    LoadArbWaveformIntoMemoryFailed,
    SelectArbWaveformFailed,
    SetRfOutputOffFailed,
    SetRfOutputOnFailed,
    SetRfSignalGeneratorFrequencyFailed,
    SetAmplitudeOutputPowerFailed,
    AssignRfCorrectionTablesToRfPortsFailed,
    Set10MHzReferenceFailed,
    Check10MHzReferenceQueryFailed,
    /// <summary>
    /// The leading underscore on these 10MHz codes is there because a C# identifier cannot begin
    /// with a digit.
    /// </summary>
    _10MHzReferenceIsMissing,
    _10MHzReferenceFrequencyIsUnlocked,
    _10MHzReference2ndLoIsUnlocked,
    _10MHzReferenceIFSynthIsUnlocked,
    _10MHzReferenceCalOscIsUnlocked,
    _10MHzReferenceEven2ndClockIsUnlocked,
    SetStartupSettingsFailed,
    SetRfSignalGeneratorPrimaryRfPortFailed,
    RfPortHasNotBeenAssignedToCorrectionTable,
    RfPathHasNotBeenAssignedToCorrectionTableBecauseRfCorrectionsHaveNotBeenLoaded,
    ClearAllRfCorrectionsFailed,
    GetAvailableModesFailed,
    SetRfSignalAnalyzerSignalTypeFailed,
    ModeInitializationFailed,
    RfSignalAnalyzerSignalTypeIsNotSupportedInDriver,
    RfSignalAnalyzerSignalTypeIsNotSupportedInTestSetEquipment,
    SetRfSignalAnalyzerPrimaryRfPortFailed,
    SetRfSignalAnalyzerFrequencyFailed,
    ChannelToFrequencyConversionFailed,
    SetBandwidthFailed,
    LoadRfSignalGeneratorCorrectionsFailed,
    LoadRfSignalAnalyzerCorrectionsFailed,
    LoadRfCorrectionsFailedBecauseTotalRfCorrectionsDoesNotMatchTotalFrequencies,
    ClearRfCorrectionsFailed,
    RfSignalGeneratorRfCorrectionsAreNotLoadedForSpecificDirectionPathTechnologyAndBand,
    RfSignalAnalyzerRfCorrectionsAreNotLoadedForSpecificDirectionPathTechnologyAndBand,
    SetChannelPowerMeasurementFailed,
    ReadingChannelPowerMeasurementFailed,
    RfSignalGeneratorPrimaryRfPathHasNotBeenSet,
    RfSignalGeneratorBandHasNotBeenSet,
    RfSignalGeneratorFrequencyOrChannelHasNotBeenSet,
    RfSignalGeneratorSignalTypeHasNotBeenSet,
    RfSignalAnalyzerPrimaryRfPathHasNotBeenSet,
    RfSignalAnalyzerBandHasNotBeenSet,
    RfSignalAnalyzerFrequencyOrChannelHasNotBeenSet,
    RfSignalAnalyzerSignalTypeHasNotBeenSet,
    SetExpectedPowerFailed,
    TimedOutAttemptingToAcquireTestSetControl,
    TestSetEquipmentParameterIsInvalidOrMissing,
    MeasurementIntegrityErrorSignalIsOverdriven,
    MeasurementIntegrityErrorSignalIsUnderdriven,
    MeasurementIntegrityErrorTriggerTimeout,
    MeasurementIntegrityErrorAcquisitionError,
    MeasurementIntegrityErrorSyncError,
    TurnOnRfCorrectionTableFailed,
    RfSignalAnalyzerSetFrequencyIsOutsideRangeOfRfCorrectionsForSetSignalTypeAndBand,
    RfSignalGeneratorSetFrequencyIsOutsideRangeOfRfCorrectionsForSetSignalTypeAndBand,
    SetRfSignalAnalyzerBandFailedDueToInvalidBand,
    SetRfSignalGeneratorBandFailedDueToInvalidBand,
    SetLteTxSignalQualityMeasurementFailed,
    ReadingLteTxSignalQualityMeasurementFailed,
    ReadingAclrMeasurementFailed,
    AclrTotalOffsetFrequenciesIsGreaterThanMaxAllowed,
    AclrTotalOffsetFrequenciesDoesNotMatchTotalOffsetBandwidths,
    RfSignalAnalyzerBandwidthHasNotBeenSet,
    RfSignalGeneratorModulationIsNotSupportedInDriver,
    SetRfSignalGeneratorModulationFailed,
    SetFmDeviationFailed,
    SetAmDepthFailed,
    CannotCheck10MHzReferenceBecause10MHzReferenceHasNotBeenSetYet,
    EquipmentFirmwareIsInvalidForOperation,
    SetRfSignalAnalyzerGainStateFailed,
    SetRfSignalAnalyzerGainLevelFailed,
    SetDisplayStateFailed,
    SetZerocalibrationFailed,
    InvalidNumberOfMeasuredPointsReturnedForLteEvmSpectrumFlatnessCalcualtion,
    IntegrityQueryFailed,
    MeasurementIntegrityErrorDegradedPerformance,
    MeasurementIntegrityErrorBurstNotFound,
    MeasurementIntegrityErrorTimingError,
    MeasurementIntegrityErrorCarrierIncorrectOrMissing,
    MeasurementIntegrityErrorFrequencyOutOfRange,
    MeasurementIntegrityErrorDemodulationError,
    MeasurementIntegrityErrorSignalTooNoisy,
    MeasurementIntegrityErrorSlotError,
    SetInternalCalibrationError,
    InternalCalibrationFailedDueToDcfmZeroFailure,
    InternalCalibrationFailedDueToIqCalibrationFailure,
    InternalCalibrationFailedDueToTgAlignmentFailure,
    InternalCalibrationFailedDueToRfAlignmentFailure,
    InternalCalibrationFailedDueToIfAlignmentFailure,
    InternalCalibrationFailedDueToLocalOscillatorAlignmentFailure,
    InternalCalibrationFailedDueToAdcAlignmentFailure,
    InternalCalibrationFailedDueToFmDemodulationAlignmentFailure,
    InternalCalibrationFailedDueToRfInterferenceAtRfInputPort,
    InternalCalibrationFailedDueToCorrectionsAreOff,
    InternalCalibrationFailedDueToTrackingPeakNeeded,
    InternalCalibrationFailedDueTo9kHzTo30MHzAlignmentFailure,
    InternalCalibrationFailedDueTo30MHzTo1GHzAlignmentFailure,
    InternalCalibrationFailedDueToCharacterizePreselectorFailure,
    InternalCalibrationFailedDueToTemperatureDrift,
    InternalCalibrationFailedDueToOvenTemperatureOutOfRange,
    InternalCalibrationFailedDueToLoopbackSwitchProblem,
    InternalCalibrationFailedDueToSourceLevelProblem,
    InternalCalibrationFailedDueToUnknownReason,
    StartupFailedBecauseAllInternalCalibrationIsRequired,
    StartupFailedBecauseRfInternalCalibrationIsRequired,
    SystemErrorQueryFailure,
    SetRfSignalGeneratorBandFailed,
    SetLteUplinkActiveResourceBlocksFailed,
    QueryFailed,
    MeasurementIntegrityErrorNoResultsAvailable,
    MeasurementIntegrityErrorMeasurementUncalibrated,
    MeasurementIntegrityErrorSignalIdCalError,
    MeasurementIntegrityErrorNoLongCodePhaeCalError,
    MeasurementIntegrityErrorUserCalError,
    MeasurementIntegrityErrorCalibrationError,
    MeasurementIntegrityErrorSourceUncalibratedError,
    MeasurementIntegrityErrorInsufficientData,
    MeasurementIntegrityErrorMeasureError,
    MeasurementIntegrityErrorMemoryError,
    MeasurementIntegrityErrorIoError,
    MeasurementIntegrityErrorInvalidData,
    MeasurementIntegrityErrorSettingsAlert,
    MeasurementIntegrityErrorSettingsModified,
    MeasurementIntegrityErrorMeasurementHasTimedOut,
    MeasurementIntegrityErrorHardwareNotInstalledForMeasurement,
    MeasurementIntegrityErrorHardwareError,
    MeasurementIntegrityErrorBurstShort,
    MeasurementIntegrityErrorCannotCorrelateWithReceivedSignal,
    MeasurementIntegrityErrorCalibrationErrorDueToTemperature,
    MeasurementIntegrityErrorQuestionableUplinkData,
    MeasurementIntegrityErrorMeasurementIsNotLicensed,
    RFDirectionNotAssignedToThisRfStateTrackingObject,
    ErrorExecutingEnhancedSequencerIISequenceInLegacyDriver,
    MeasureChannelPowerFailed,
    MeasureFrequencyErrorFailed,
    MeasureTimeErrorFailed,
    MeasureWaveformQualityFailed,
    MeasureSplatterFailed,
    MeasureCodeDomainPowerFailed,
    MeasureTxRxFrequencyPowerSweepFailed,
    TestSetDhcpNotDisabled,
    TestBenchPcDhcpNotDisabled,
    SetupTxRxFrequencyPowerSweepFailed,
    MeasureDynamicPowerFailed,
    SetRfSignalAnalyzerBandFailed,
    SetICallProcessorBandFailedDueToInvalidBand,
    GsmWaveformQualityInvalidModulation,
    StationTestEquipmentIsNotProperlyRegisteredTestEquipmentInCalibrationFile,
    TestSystemCalibrationIsOutOfDate,
    ErrorGettingRfCorrectionsFromRfCalibratorLibrary,
    SignalTypeIsNotSupportedInTestSetEquipment,
    MeasureWcdmaInnerLoopPowerFailed,
    InvalidTestApplicationLoaded,
    CdmaSignalTypeNotSupportedOrLicensed,
    WcdmaSignalTypeNotSupportedOrLicensed,
    GsmSignalTypeNotSupportedOrLicensed,
    WcdmaInnerLoopPowerInitialPowerNotMet,
    FailedToConvertParameterForCMWToolbox,
    MeasureCdmaSignalQualityFailed,
    SetCdmaRadioConfigurationFailed,
    RfSignalGeneratorRfCorrectionsHaveNotBeenRegisteredForSpecificDirectionPathTechnologyAndBand,
    RfSignalAnalyzerRfCorrectionsHaveNotBeenRegisteredForSpecificDirectionPathTechnologyAndBand,
    RfSignalGeneratorRfCorrectionsRfPortDoesNotMatchActiveRfPort,
    RfSignalAnalyzerRfCorrectionsRfPortDoesNotMatchActiveRfPort,
    SetLteTddConfigurationFailed,
    UnsupportedRfBand,
    SetPowerControlBitsFailed,
    SetWcdmaCodeChannelLevelsFailed,
    SetCdmaCodeChannelLevelsFailed,
    SetCdmaEsnFailed,
    ReadingCdmaTxSignalQualityMeasurementFailed,
    ReadingCdmaSplatterMeasurementFailed,
    ReadingWcdmaAclrMeasurementFailed,
    SetupTxSignalQualityMeasurementFailed,
    MeasureIqDataFailed,
    MeasureGsmEdgeTxWavformQualityFailed,
    MeasurementIntegrityErrorMaskNotMatched,
    SetCdmaTxSignalQualityMeasurementFailed,
    SetWcdmaTxSignalQualityMeasurementFailed,
    ReadingWcdmaTxSignalQualityMeasurementFailed,
    MeasureWcdmaSignalQualityFailed,
    WcdmaInnerLoopPowerControlSegmentToMeasureIsNotSupported,
    MeasurementIntegrityErrorRfNotAvailableDueToIncorrectConfiguredRfInputPath,
    MeasurementIntegrityErrorRfLevelOrFrequencyNotSettled,
    MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue,
    MeasureOrfsFailed,
    Orfs_Offset_Not_Measured,
    TurningOffMeasurementsFailed,
    SetFrequencyCouplingFailed,
    SetGsmTxSignalQualityMeasurementFailed,
    MeasurementConfigurationIsNotSupported,
    MeasureGsmSignalQualityFailed,
    SetGsmTrainingSequenceFailed,
    InitializeCallProcessorFailed,
    SetBroadcastChannelFailed,
    SetBroadcastLevelFailed,
    SetTimingAdvanceFailed,
    SetLoopbackModeFailed,
    SetPowerControlLevelFailed,
    SetConnectionTypeFailed,
    SetSlotConfigurationFailed,
    GetCallStateFailed,
    SetDataPatternTypeFailed,
    SetTrafficChannelTypeFailed,
    PageMobileFailed,
    ReleaseMobileFailed,
    HandoverFailed,
    HandoverBandFailed,
    LoopbackBerFailed,
    SetTdscdmaCodeChannelLevelsFailed,
    RfSignalGeneratorRfCorrectionsAreInvalid,
    RfSignalAnalyzerRfCorrectionsAreInvalid,
    TestEquipmentFirmwareError,
    SetTdscdmaTxSignalQualityMeasurementFailed,
    ReadingTdscdmaTxSignalQualityMeasurementFailed,
    MeasureTdscdmaSignalQualityFailed,
    SetTdscdmaConfigurationFailed,
    SetModulatingSignalFrequencyFailed,
    VerificationSweepFieldNameDoesNotExistInVfsFile,
    VerificationSweepDataTableHasNotBeenLoaded,
    VerificationSweepDataTableTotalStepsLessThanSpecified,
    VerificationSweepGeneratorSetupFailed,
    VerificationSweepAnalyzerSetupFailed,
    FailedToReachStartPowerWindowBeforeDoingWcdmaIlpcMeasurement,
    FailedMeasureTxRxFrequencyPowerSweepSetupBecauseVariableStepLengthsArePresentWhichIsNotSupported,
    FailedMeasureTxRxFrequencyPowerSweepSetupBecauseSignalTypeIsNotSupported,
    ListMeasurementInitiateFailure,
    TdscdmaClosedLoopPowerControlSegmentToMeasureIsNotSupported,
    MeasureTdscdmaClosedLoopPowerFailed,
    FailedToReachStartPowerWindowBeforeDoingTdscdmaClpcMeasurement,
    FailedToReachStartPowerThresholdAtBeginningOfTdscdmaClpcMeasurement,
    FailedToReachStopPowerThresholdAtEndOfTdscdmaClpcMeasurement,
    FailedToReachStartPowerThresholdAtBeginningOfWcdmaIlpcMeasurement,
    FailedToReachStopPowerThresholdAtEndOfWcdmaIlpcMeasurement,
    ListMeasurementFetchReadingsFailure,
    ZeroCalibrationFailed,
    FailedToSetWaveformToFmBecauseFmLicenseNotAvailable,
    TestEquipmentUnidentifiedDspError,
    TestEquipmentParameterSettingError,
    MeasurementIntegrityErrorInvalidReading,
    MeasurementIntegrityErrorReadingNotAvailable,
    AbortMeasurementFailed,
    NoSignalDetectedWithinDefinedFrequencySpanRange,
    TdscdmaPowerVsTimeRegionValuesQueryHasInvalidLength,
    FailedTdscdmaPowerVsTimeInLeadingTransmitOffRegion,
    FailedTdscdmaPowerVsTimeInLeadingRampingRegion,
    FailedTdscdmaPowerVsTimeInTrailingTransmitOffRegion,
    /// <summary>
    /// Explicitly 0, so it is the default of an unset TestSetErrorCode and cannot collide with the
    /// failure run, which stays below -9029740.
    /// </summary>
    NoError = 0,
    // Members the callers name that had none.
    MeasurementIntegrityExpectedPowerHigh,
    MeasurementIntegrityExpectedPowerLow,
  }

  /// <summary>
  /// Undefined is 0 and the default; Agilent8960 is 1 and CMW500 is 2.
  /// </summary>
  public enum TestSetType
  {
    Undefined,
    Agilent8960,
    CMW500,
  }

  /// <summary>
  /// RF_IN is 0 here, while RF_OUT is 0 in RxRfPort; only the RF_IO members line up by name and
  /// number between the two.
  /// </summary>
  public enum TxRfPort
  {
    RF_IN,
    RF_IO_1,
    RF_IO_2,
  }

  /// <summary>
  /// Numbered by position from SerialNumberOut at 0 to Truffle at 20.
  /// </summary>
  public enum UpdDataType
  {
    SerialNumberOut,
    AKey,
    Lock1,
    Lock2,
    ServicePassword,
    RepairDate,
    MacAddress,
    Hsn,
    IccId,
    WlanMacAddress,
    WlanMacAddress2,
    WlanMacAddress3,
    WlanMacAddress4,
    Cit,
    Apc,
    TransModel,
    CustModel,
    MktModel,
    ItemCode,
    IntelControlKey,
    Truffle,
  }

  /// <summary>
  /// Every member has an explicit number, so reordering lines keeps each value, but the compiler
  /// accepts duplicate numbers silently, so a new member must pick an unused value. Gaps exist,
  /// such as 101, 129 to 131 and 134 to 135.
  /// </summary>
  public enum UseCase
  {
    None = 0,
    /// <summary>
    /// Setup is -1, below None at 0, so None, not Setup, is what an unset UseCase holds.
    /// </summary>
    Setup = -1,
    Upgrade = 90,
    BoardSwap = 91,
    Reflash = 92,
    Seedstock = 93,
    EnhancedFlash = 94,
    CITTest = 95,
    TorlalioCPI_Clear = 96,
    CIT_Analyzer = 97,
    BackToFactory = 98,
    MicSealTest = 99,
    PowerTest = 100,
    NBGapTest = 102,
    GARTATRA_Battery_Test = 103,
    GPS_Wifi = 104,
    L4Wipe = 105,
    MMRequest = 106,
    MMFlashing = 107,
    Torlalio360_SN_Swap = 108,
    Cal_Radiated = 109,
    Validation = 110,
    China_SN_Programming = 111,
    Battery_Link = 112,
    Kill_Switch = 113,
    PCB_Programming = 114,
    SN_Transfer = 115,
    BYR = 116,
    NewPhoneSwap = 117,
    TorlalioTest = 118,
    CameraBKLED_Cal = 119,
    Automated_CIT = 120,
    LTE_Test = 121,
    LTE_Calibration = 122,
    L4Rework = 123,
    CameraFTLED_Cal = 124,
    CIT_Stability = 125,
    BlankFlash = 126,
    Mod_Test = 127,
    TouchScreen_Cal = 128,
    Mod_Connector_Test = 132,
    Device_Info = 133,
    New_Serial_Number = 136,
    Country_Code_Setting = 138,
    Same_SN = 148,
    Off_Current_Test = 151,
    USB_Impedance_Test = 152,
    MmWave_Selfcalib = 173,
    Phone_Current_Test = 174,
    mmWave_Radiation_Test = 177,
    Barometer_Sensor_Calib = 178,
    MmWave_Rad_Calib = 181,
    // Use cases the callers name that had no member; numbers go on from the highest.
    Dcit = 182,
    CustomizationRequest = 183,
    Moto360 = 184,
    MotoActivateManual = 185,
    MoverMotoCare = 186,
    ValidationCqaApk = 187,
    AudioTestCqaApk = 188,
    BaselineCit = 189,
    OneHourBurnIn = 190,
    ValidationCitPart1 = 191,
    ValidationCitPart2 = 192,
    MicSealAdbPart1 = 193,
    MicSealAdbPart2 = 194,
    PowerAdb = 195,
    CompassManual = 196,
    CompassManualWithImage = 197,
    FillPaperKitManual = 198,
    LteIndiaAssertionManual = 199,
    M8Promotion = 200,
    MotoActivateIntegration = 201,
    CompressionCqaApk = 202,
    ValidationPstLabelIndia = 203,
    RealtimeRssHal = 204,
    ValidationPstLabel = 205,
    DriversNotInstalled = 206,
    CitCrcHardware = 207,
    CitMicHardwareIn = 208,
    CitDataHardware = 209,
    CitMicHardwareOut = 210,
    CitRfDataHardwareIn = 211,
    CitRfDataHardwareOut = 212,
    CitRxAntTestHardware = 213,
    CitRxGainTestHardware = 214,
    CitTxAntTestHardware = 215,
    CitMicTestHardware = 216,
    CitPowerTestHardware = 217,
    Nfc = 218,
    CalTxNarrow = 219,
    CalTxWide = 220,
    NBCallbackCal = 221,
    MultiSlotCal = 222,
    PMICVoltageCal = 223,
    Wifi = 224,
    CdmaMultiBand = 225,
    FingerPrintCal = 226,
    PlqmSys = 227,
    VoltageTrackingCal = 228,
    CameraFocal = 229,
    LteTxCal = 230,
    MmrRetune = 231,
    M2m = 232,
    GpsTtff = 233,
    GpsPower = 234,
    WifiPower = 235,
    ImeiAssignment = 236,
    PopCalibration = 237,
    GpsCal = 238,
    ConfigurationExport = 239,
    NvReadWrite = 240,
    ConfigurationMake = 241,
    BlankingFusingWrite = 242,
    ValidationStatus = 243,
    GpsCalProgram = 244,
    GpsCalOven = 245,
    AudioCalibrate = 246,
    BootUpdateWrite = 247,
    ConfigurationCheck = 248,
    Airplane = 249,
    TemperatureRead = 250,
    TemperatureInspect = 251,
    ValidationCollect = 252,
    UltraOven = 253,
    ConfigurationJig = 254,
    Hist = 255,
    SensorCalibrate = 256,
    SensorTuner = 257,
    ReadRfCalibrate = 258,
    RfCalibrationValidation = 259,
    ConfigurationRestoreFunctional = 260,
    SWDL = 261,
    AU = 262,
    REWORK = 263,
    EXTERNAL_CAL = 264,
    INTERNAL_CAL = 265,
    QTMR_RF_CALIBRATION = 266,
    SWDLCAT = 267,
    CALCHECK = 268,
    BATTTEST = 269,
    OSCILLATORTEST = 270,
    ANT_RET_TUNE = 271,
    PRECERT = 272,
    CAT = 273,
    AUDIOTEST = 274,
    AUDIO_TRIM_T = 275,
    CATAUDIO = 276,
    CATAU = 277,
    EXT = 278,
    BATTERY_CERT = 279,
    ORQA_CALIBRATION = 280,
    WIFI_BLE_CALIBRATION = 281,
    SDSWDL = 282,
    CONTACT = 283,
    FACTORY_CERT = 284,
    PRECERTAU = 285,
    DUAL_EXT_CAL = 286,
    LF_REWORK = 287,
    RTPRECERT = 288,
    RTCAT = 289,
    USB_OPEN_SHORT = 290,
    MS_TEST = 291,
    IMU_CAL = 292,
    SEC_AU = 293,
    GSS_CAL = 294,
    SWDLAU = 295,
    SDSWDLAU = 296,
    VDC_CAL = 297,
    GET_DATA = 298,
    MACHINE_USE_ONLY = 299,
    TRAY_ACTIVATION = 300,
    TRAY_REGISTRATION = 301,
    TRAY_REGISTRATION_REWORK = 302,
    PCBA_PROGRAM = 303,
    PCBA_TEST = 304,
    NFC_CAL = 305,
    NFC_RFID_EXT_CAL = 306,
    SATTELITE_CAL = 307,
    UWB_CAL = 308,
    DISPLAY_TEST = 309,
    PCBA_REWORK = 310,
    CheckInTest = 311,
    // Use cases the callers name that had no member.
    Normal = 312,
    NVRECOVERY = 313,
    XCALQPST = 314,
    N234GRFVFS = 315,
    N234GPA1PLTRFVFS = 316,
    NR5GFR1RFVFS = 317,
    NR5GFR1PA1PLTRFVFS = 318,
    Other = 319,
    Calibration = 320,
    /// <summary>
    /// Retest at 321 is the highest UseCase value.
    /// </summary>
    Retest = 321,
  }

  /// <summary>
  /// VISA_RS is 0 and therefore the default, so an unset field reads VISA_RS, not VISA_DEFAULT,
  /// which is 3.
  /// </summary>
  public enum VISATYPE
  {
    VISA_RS,
    VISA_NI,
    VISA_AG,
    VISA_DEFAULT,
  }
}
