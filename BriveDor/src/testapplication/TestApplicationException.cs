using System;
using System.Diagnostics;

namespace BriveDor
{
    /// <summary>
    /// Error codes carried by TestApplicationException; NoError is the only success value.
    /// </summary>
    public enum TestAppErrorCode
    {
        NoError = 0,
        AclrLowerEutra1MeasurementUnstable,
        AclrLowerUtra1MeasurementUnstable,
        AclrLowerUtra2MeasurementUnstable,
        AclrMinus10MHzMeasurementUnstable,
        AclrMinus5MHzMeasurementUnstable,
        AclrPlus10MHzMeasurementUnstable,
        AclrPlus5MHzMeasurementUnstable,
        AclrUpperEutra1MeasurementUnstable,
        AclrUpperUtra1MeasurementUnstable,
        AclrUpperUtra2MeasurementUnstable,
        ArgumentNotValid,
        BerTimedOutBecauseDidNotReachSpecifiedBitsToMeasureInSpecifiedTime,
        BlerTimedOutBecauseDidNotReachSpecifiedBlocksToMeasureInSpecifiedTime,
        CannotFindLimitsForTestSpec,
        CannotFindTestParametersCollectionObjectInMemory,
        CannotFindtheSpecifiedPort,
        CannotRetrieveDiagPortNameForDut,
        CannotRetrieveIPAddressForDut,
        CdmaSearcherNotInPilotAcquistionState,
        CdmaSearcherNotInReceptionOfSyncState,
        CdmaSearcherNotInTrafficState,
        CdmaSearcherNotOnCorrectBand,
        CdmaSearcherNotOnCorrectChannel,
        CommaDelimitedStringToArrayCanNotParseData,
        CommandResponseCheckValueOutsideLimitsSpec,
        CommandResponseInvalidValue,
        CouldNotGetParameterValueSinceDataGridViewHasNotBeenAssigned,
        CurrentMeasurementIsUnstable,
        DataLengthIsInvalid,
        DefZipFileNotAllowedToChange,
        DefZipMutexHandlingError,
        DownlinkRxQualityThreadWasAborted,
        ErrorCopyingFiles,
        ErrorCreatingTestParametersFromDataSource,
        ErrorGettingTestParametersFromDataSource,
        ErrorLoadingXttFile,
        EvmMeasurementIsUnstable,
        FailedToConnectToOutgoingIP,
        FileDoesNotExist,
        FileNotFound,
        FrequencyErrorMeasurementIsUnstable,
        GlobalDataBankLocationEmpty,
        IntelATComPortError,
        InvalidIpAddressFormat,
        InvalidParameterValue,
        IqOriginOffsetMeasurementIsUnstable,
        ItemNotFoundInCalDB_NETFile,
        MTK_MISSING_COM_DLL,
        MicVolumeHasReachedMaxValue,
        MissingEquipmentPointer,
        Mtk_RF_Setup_Error,
        NoBerMeasuremenAvailableBecauseDutIsNotReportingAnyBitsMeasured,
        NoBlerMeasuremenAvailableBecauseDutIsNotReportingAnyBlocksMeasured,
        NvClassNotInitialized,
        PassResult,
        PhoneAcquiredIncorrectWcdmaDownlinkChannelDuringCellAcquistion,
        PhoneAcquiredIncorrectWcdmaDownlinkScramblingCodeDuringCellAcquistion,
        PhoneFailedToEstablishLteConnection,
        PhoneFailedToEstablishWcdmaPhysicalReferenceMeasurementChannel,
        PhoneFailedWcdmaDownlinkCellAcquistion,
        PowerMeasurementIsUnstable,
        PowerUpCheckpointNotReached,
        QMSL_FailedIsPhoneConnected,
        QPSTAutomationError,
        QualcommXmlFileParserError,
        SamsungModemCOMPortError,
        Set_Mtk_Meta_Mode_Error,
        TestCommandDoesNotExist,
        TestCommandResponseDoesNotMatchExpectedResponse,
        TestFailed,
        TestParameterIsInvalid,
        TimeErrorMeasurementIsUnstable,
        TimedOutWaitingForDownlinkRxQualityThreadToFinish,
        UnSupportedFeatureOrFunction,
        UnhandledExceptionError,
        UnstableRSSIMeasurementObtained,
        UnstableRecievedPower,
        WaveformQualityMeasurementIsUnstable,
    }

    /// <summary>
    /// Raised by the test application and its steps: an error code, a message and the severity it
    /// is logged with.
    /// </summary>
    [Serializable]
    public class TestApplicationException : Exception
    {
        public TestAppErrorCode ErrorCode { get; private set; }
        public int ErrorNumber { get; private set; }
        public TraceEventType EventType { get; private set; }
        /// <summary>The test ends as failed when the application raises this.</summary>
        public TestStatusType Status { get { return TestStatusType.Failed; } }

        public TestApplicationException(TestAppErrorCode errorCode)
            : this(errorCode, errorCode.ToString(), TraceEventType.Error) { }

        public TestApplicationException(TestAppErrorCode errorCode, string message)
            : this(errorCode, message, TraceEventType.Error) { }

        public TestApplicationException(TestAppErrorCode errorCode, string message, TraceEventType eventType)
            : this(errorCode, message, eventType, null) { }

        public TestApplicationException(TestAppErrorCode errorCode, string message, TraceEventType eventType, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            ErrorNumber = (int)errorCode;
            EventType = eventType;
        }

        /// <summary>
        /// For driver results that are plain numbers (-1 or a driver status); the code stays
        /// UnhandledExceptionError.
        /// </summary>
        public TestApplicationException(int errorNumber, string message, TraceEventType eventType)
            : base(message)
        {
            ErrorCode = TestAppErrorCode.UnhandledExceptionError;
            ErrorNumber = errorNumber;
            EventType = eventType;
        }
    }
}
