using System;
using System.ComponentModel;

namespace BriveDor
{
    /// <summary>
    /// Members take the default values 0 through 9 in declaration order, so a new member belongs at
    /// the end if these values are stored or compared as integers anywhere.
    /// </summary>
    public enum EquipmentType { BatteryPowerSupply, AccessoryPowerSupply, TestSet1, TestSet2, TestSet3, TestSet4, TestSet5, PC, AudioTestSet, AuxiliaryPowerSupply }

    /// <summary>
    /// The names are upper case, which keeps Enum.Parse case-sensitive matches exact for text
    /// spelled this way.
    /// </summary>
    public enum FindDeviceMethod { RECTANGULAR, WATCH_FACE }

    public enum GetSet { Get, Set }

    /// <summary>
    /// The layout names encode the split of the Main Form: Stretched or Zoomed, Stacked or
    /// SideBySide, then the image and text percentages. For example, a 75Pct/25Pct stacked layout
    /// on a 1000-pixel-high form gives images 750 pixels and text 250 pixels.
    /// </summary>
    public enum ImageDisplayLayout {
        StretchedImage_Stacked_50PctImage_50PctText,   // Images will stretch to fill the width (or height) of the Main Form.  Height of each image will be 50% of the Main Form height – not counting any text written to the Main Form.
        StretchedImage_Stacked_75PctImage_25PctText, 
        StretchedImage_SideBySide_50PctImage_50PctText, 
        StretchedImage_SideBySide_75PctImage_25PctText, 
        /// <summary>
        /// Background, Hide and None sit between the stretched and zoomed groups, so ordinal ranges
        /// cannot be used to test for stretched or zoomed layouts.
        /// </summary>
        Background,
        Hide,
        None,
        ZoomedImage_Stacked_50PctImage_50PctText,      // Do not stretch image.  Show in its full size and maximize for the Main Form.  Height of each image will be 50% of the Main Form height – not counting any text written to the Main Form.
        ZoomedImage_SideBySide_50PctImage_50PctText,
        ZoomedImage_Stacked_75PctImage_25PctText,
        ZoomedImage_SideBySide_75PctImage_25PctText,
        ZoomedImage_Stacked_90PctImage_10PctText
    }

    /// <summary>
    /// Orig_3 comes after Marked_up, so ordinal order does not follow the numbering in the names.
    /// </summary>
    public enum ImageIdentifier { Orig, Orig_2, Marked_up, Orig_3 }

    public enum InitOrFree { Initialize, Free }

    public enum LookIn { All, ParameterName, ParameterValue, SiteParameterName }

    public enum LossTableFormat { Legacy, LossTable_5G }

    public enum LowLightImageEnhancerOperation { Add, Maximum, Minimum, Average }

    public enum MatchCriteria { ExactMatch, Contains }

    public enum MaiTellRespType { NOT_SET, STRING, DOUBLE }

    /// <summary>
    /// The trailing comma after READ is legal in C# and adds no member.
    /// </summary>
    public enum MeasurementMode { INIT, FETCH, READ, }

    public enum MessageBoxDisplayMode
    {
        /// <summary>
        /// A modal message box will be displayed immediately
        /// </summary>
        Modal,

        /// <summary>
        /// A modal (or modeless) message box will be displayed when the attachment condition is met.
        /// </summary>
        Modeless,

        /// <summary>
        /// A modal message box will be displayed in a seperate thread 
        /// </summary>
        AttachedModal,

        /// <summary>
        /// A modeless message box will be displayed in a seperate thread 
        /// </summary>
        AttachedModeless
    }

    public enum ModelFileColumns { DIR, SOFTWARE, SOFTWARE_2, FLEX, FLEX2, FLEX_FILE }

    /// <summary>
    /// Each value equals its angle in degrees, so a cast to int gives the rotation directly. For
    /// example, (int)R_270 is 270. The Description text repeats the same number for display.
    /// </summary>
    public enum NinetyDegreeRotationIncrements
    {
        [Description("0")]
        R_0 = 0,
        [Description("90")]
        R_90 = 90,
        [Description("180")]
        R_180 = 180,
        [Description("270")]
        R_270 = 270
    }

    /// <summary>
    /// These name the three usual ways to read a raw bit field. For example, the 4-bit pattern 1111
    /// is 15 as Unsigned, -7 as SignMagnitude and -1 as TwosComplement.
    /// </summary>
    public enum NumericType { Unsigned, SignMagnitude, TwosComplement }

    public enum OperationMethod { AND, XOR, OR }

    public enum OutputResponseMode { Normal, Enhanced }

    /// <summary>
    /// Used with GPIO switches that use the High or Low defintions
    /// </summary>
    public enum OnOffState { Off, On }

    /// <summary>
    /// Used with Mechanical GPIO switches that use the Open or Close defintions
    /// </summary>
    public enum OpenCloseState { Open, Close }

    /// <summary>
    /// Used with most power supplies that use On or Off defintions
    /// </summary>
    public enum OutputState { On, Off }

    /// <summary>
    /// This enum captures the return value for IsParameterValueValid()
    /// </summary>
    public enum ParametersValid { Yes, No, CouldNotBeDeserialized }

    /// <summary>
    /// Only two families are listed, and the first member (value 0) is what an unset field of this
    /// type holds.
    /// </summary>
    public enum PowerSupplyModel
    {
        /// <summary>
        /// Agilent_663xx – use when using an Agilent_E36xx power supply
        /// </summary>
        Agilent_663xx,

        /// <summary>
        /// Keithley_230x – use when using Keithley_2308 power supply or similar
        /// </summary>
        Keithley_230x
    }

    public enum PowerSupplyType { Battery, Accessory, Auxiliary }

    public enum ReadWriteNone { Read, Write, None }

    public enum RFPathType { Conducted, Radiated }

    public enum RtcClockType
    {
        /// <summary>
        /// Value of DateTime.Now.  Writes are NOT permitted.
        /// </summary>
        REAL_SYSTEM_TIME,

        /// <summary>
        /// Value of SystemTimer.StopWatch.ElapsedMilliseconds.  Writes are permitted and
        /// do not affect the value of DateTime.Now.
        /// </summary>
        CPU_RELATIVE_TIME
    }

    /// <summary>
    /// Permanently defines the Error codes to be returned by the Power Supply classes
    /// </summary>
    public enum PowerSupplyErrorCode
    {
        /// <summary>
        /// Either the Power Supply Reset operation failed or we could not get control of the power
        /// supply to perform it.
        /// </summary>
        PreactivationInitFailed = -9019999,

        /// <summary>
        /// There was a problem attempting to set the power supply's NOT pulse voltage
        /// value.
        /// </summary>
        SetVoltageFailed = -9019998,

        /// <summary>
        /// The voltage value specified is out of range for this power supply
        /// </summary>
        SetVoltageValueIsOutOfRange = -9019997,

        /// <summary>
        /// There was a problem attempting to retrieve the power supply's identifier string
        /// (equipment name and firmware version)
        /// </summary>
        GetIdQueryFailed = -9019996,

        /// <summary>
        /// The power supply identifier string did not contain the expected number of parameters.
        /// This condition indicates a serious hardware problem that must be investigated as soon
        /// as possible.
        /// </summary>
        GetIdFailedToReturnValidNumberOfParameters = -9019995,

        /// <summary>
        /// The power supply's firmware version is too old or is otherwise invalid.
        /// The power supply must be replaced or have its firmware properly updated.
        /// </summary>
        EquipmentIdIsInvaild = -9019994,

        /// <summary>
        /// The power supply firmware reports that the reset operation failed
        /// </summary>
        ResetPowerSupplyFailed = -9019993,

        /// <summary>
        /// There was a problem attempting to retrieve the power supply's output current measurement.
        /// </summary>
        MeasureCurrentQueryFailed = -9019992,

        /// <summary>
        /// There was a problem attempting to turn the power supply's output on when a pulse is generated
        /// or off when not generating a pulse.
        /// </summary>
        SetOutputStateFailed = -9019991,

        /// <summary>
        /// There was a problem attempting to set the power supply's current limit type (must be Fast or Simple).
        /// </summary>
        SetCurrentLimitTypeFailed = -9019990,

        /// <summary>
        /// There was a problem attempting to set the power supply's NOT pulse current limit.
        /// </summary>
        SetCurrentLimitFailed = -9019989,

        /// <summary>
        /// The current setting is out-of-range for this power supply.
        /// </summary>
        SetCurrentLimitIsOutOfRange = -9019988,

        /// <summary>
        /// There was a problem attempting to set the power supply's current measure range (1 Amp, 100mA, 10 mA).
        /// </summary>
        SetCurrentMeasureRangeFailed = -9019987,

        /// <summary>
        /// There was a problem attempting to set the power supply's output response mode (Normal or Enhanced).
        /// </summary>
        SetOutputResponseModeFailed = -9019986,

        /// <summary>
        /// There was a problem attempting to set the current measurement filter ON or OFF.
        /// </summary>
        SetMeasurementAveragingFailed = -9019985,

        /// <summary>
        /// There was a problem attempting to set the current measurement auto-zero function ON or OFF.
        /// </summary>
        SetMeasurementAutoZeroingStateFailed = -9019984,

        /// <summary>
        /// There was a problem attempting to turn the power supply's output display on or off.
        /// </summary>
        SetDisplayStateFailed = -9019983,

        /// <summary>
        /// There was a problem attempting to set RBatt
        /// </summary>
        SetOutputImpedanceFailed = -9019982,

        /// <summary>
        /// The desired output impedance setting is out-of-range for this power supply.
        /// </summary>
        SetOutputImpedanceIsOutOfRange = -9019981,

        /// <summary>
        /// There was a problem attempting to set the power supply's over voltage protection value.
        /// </summary>
        SetOverVoltageProtectionFailed = -9019980,

        /// <summary>
        /// The OVP offset is out-of-range for this power supply.  It has to be at least 400mV above
        /// the Voltage setting and it cannot exceed 20.475 volts (maximum OVP setting)
        /// </summary>
        SetOverVoltageProtectionOffsetIsOutOfRange = -9019979,

        /// <summary>
        /// An XML parameter is missing or its value is invalid
        /// </summary>
        PowerSupplyEquipmentParameterIsInvalidOrMissing = -9019978,

        /// <summary>
        /// There was a problem attempting to set the power supply's integration rate.
        /// </summary>
        SetIntegrationRateFailed = -9019977,

        /// <summary>
        /// There was a problem attempting to retrieve the power supply's output voltage measurement.
        /// </summary>
        MeasureVoltageQueryFailed = -9019976,

        /// <summary>
        /// There was a problem attempting to retrieve the power supply's current measurement.
        /// </summary>
        MeasureDVMQueryFailed = -9019975,

        /// <summary>
        /// There was a problem attempting to place the power supply in continuous output mode.
        /// The power supply firmware does not support this feature.  The power supply must be
        /// replaced or have its firmware properly updated.
        /// </summary>
        EquipmentFirmwareIsInvalidForOperation = -9019974,

        /// <summary>
        /// A request for data from the power supply did not complete.
        /// </summary>
        QueryFailed = -9019973,

        /// <summary>
        /// Measured current was out of range (beyond the limit).
        /// Applies to either the AE6632C or AE6634C.
        /// </summary>
        MeasureCurrentFailedDueToOverRangeDetected = -9019972,

        /// <summary>
        /// Measured 25uA current was out of range.
        /// Special case unique to the AE6631A or AE6632A.
        /// </summary>
        MeasureCurrentFailedDueToUnderRangeDetected = -9019971,

        /// <summary>
        /// Timed out attempting to acquire power supply control using --UutDriver.AcquirePowerSupplyControl().
        /// You must have control of the power supply to use most of its functions.
        /// </summary>
        TimedOutAttemptingToAcquirePowerSupplyControl = -9019970,

        /// <summary>
        /// Measured current was out of range (current increase) during a trigger request.
        /// This only applies to certain power supplies and only when performing a pulse current
        /// measurement.
        /// </summary>
        MeasurePulseCurrentFailedDueToTriggerTimeoutDueToNoTriggerDetected = -9019969,

        /// <summary>
        /// An attempt to invoke Keithley_230x.SetLoadCapacitanceCompensation failed
        /// </summary>
        SetLoadCapacitanceCompensationFailed = -9019968,

        /// <summary>
        /// There was no error
        /// </summary>
        NoError = 0
    }

    public enum ReceiverPath { Main, Diversity, Both, SimultaneousVoice, MainWithNoDiversity }

    public enum ROIExpansionMethod { BRIGHT, DARK }

    public enum ROIFineAdjustmentMethod { NONE, XY_OFFSETS, FIND_EXTENSION_FEATURE }

    /// <summary>
    /// Indicates which colors need to be considered when sorting or look-up operations are performed.
    /// </summary>
    public enum RedGreenBlueAllOrNone { None, All, Red, Green, Blue }

    /// <summary>
    /// Used in conjunction with the LowLightImageEnhancer.LowLightImageEnhancer_Include method
    /// </summary>
    public enum RedGreenBlueOrLum { Blue = 0, Green = 1, Red = 2, Lum = 3 }

    /// <summary>
    /// Used in conjunction with the LowLightImageEnhancer.LowLightImageEnhancer_Include method
    /// </summary>
    public enum RedGreenOrBlue { Blue = 0, Green = 1, Red = 2 }

    public enum ReleaseImageParameter { NULL, ON, OFF, BOTH }

    /// <summary>
    /// BOTH is -1 so that BRIGHT and DARK can keep the 0 and 1 values that ROIExpansionMethod has
    /// by default.
    /// </summary>
    public enum RemoveColorExpansionMethod { BOTH = -1, BRIGHT = 0, DARK = 1 }

    public enum ResourceControlAction { Acquire, Release, OpenCommunication, CloseCommunication }

    public enum HsvChannel { Hue, Saturation, Value }

    public enum RgbHsvChannel { Red, Green, Blue, Hue, Saturation, Value }

    public enum RgbHsvXyzLab { RGB, HSV, XYZ, LAB }

    public enum RgbHsvXyzLabChannel { Red, Green, Blue, Hue, Saturation, Value, X, Y, Z, L, A, B }

    public enum RgbHsvXyzLabxyY { RGB, HSV, XYZ, LAB, xyY }

    public enum RgbOrHsv { RGB, HSV }
    public enum RoiOrParameter { Roi, Parameter }

    /// <summary>
    /// Off is fixed at 0 so the default value of a field of this type means no search. Coarse and
    /// Fine follow as 1 and 2.
    /// </summary>
    public enum RxSensitivitySearchModeType
    {
        Off = 0,

        Coarse,

        Fine,

        Full
    }

    /// <summary>
    /// Off is -1 and Skipped is 0, so a default-initialized field reads as Skipped, not Off. Values
    /// are explicit, so new reasons should take new numbers and leave the existing ones unchanged.
    /// </summary>
    public enum SamplingReason
    {
        Off = -1,
        Skipped = 0,
        Unknown = 1,
        SecondRunUnit = 2,
        LineFailLimit = 3,
        LocalFailLimit = 4,
        InitialTestLimit = 5,
        Percent = 6,
        Quality = 7,
        ManuallyDisabled = 8,
        WorstCase = 9,
        WorstCasePercent = 10,
        WorstCaseMargin = 11,
        TotalPercent = 12
    };

    /// <summary>
    /// _712 has a leading underscore because a C# identifier cannot start with a digit.
    /// </summary>
    public enum SiteLocation
    {
        Default, _712, BTJ, BZ, EBJ, FBJ, FDM, FHD, FHX, FLF, FSZ, FTJ, JNY, JSZ, LKS, LV, SSZ, TJ, FFW, JRZ, FGL, NSA, FCM, MDL, LWU
    }

    public enum SortBy {
        None = 0, TestName = 1, TestFunction = 2, Version = 3, DateModified = 4,
    };

    /// <summary>
    /// The values form blocks of ten. The tens digit selects the analysis variant: 0 plain, 1
    /// Stat_Analysis, 2 No_Stat_Analysis, 3 High, 4 Low. The units digit selects the group. For
    /// example, Camera_Stat_Analysis_Low = 43 = 40 + Camera (3), so value % 10 gives the base group
    /// and value / 10 gives the variant. New groups must fit within each block of ten.
    /// </summary>
    public enum SpecGroup
    {
        None = 0, RF = 1, Baseband = 2, Camera = 3, CIT = 4, Status = 5, Data = 6, Vision = 7, Audio = 8, Aoi = 9,
        None_Stat_Analysis = 10, RF_Stat_Analysis = 11, Baseband_Stat_Analysis = 12, Camera_Stat_Analysis = 13, CIT_Stat_Analysis = 14, Status_Stat_Analysis = 15, Data_Stat_Analysis = 16, Vision_Stat_Analysis = 17, Audio_Stat_Analysis = 18, Aoi_Stat_Analysis = 19,
        None_No_Stat_Analysis = 20, RF_No_Stat_Analysis = 21, Baseband_No_Stat_Analysis = 22, Camera_No_Stat_Analysis = 23, CIT_No_Stat_Analysis = 24, Status_No_Stat_Analysis = 25, Data_No_Stat_Analysis = 26, Vision_No_Stat_Analysis = 27, Audio_No_Stat_Analysis = 28, Aoi_No_Stat_Analysis = 29,
        None_Stat_Analysis_High = 30, RF_Stat_Analysis_High = 31, Baseband_Stat_Analysis_High = 32, Camera_Stat_Analysis_High = 33, CIT_Stat_Analysis_High = 34, Status_Stat_Analysis_High = 35, Data_Stat_Analysis_High = 36, Vision_Stat_Analysis_High = 37, Audio_Stat_Analysis_High = 38, Aoi_Stat_Analysis_High = 39,
        None_Stat_Analysis_Low = 40, RF_Stat_Analysis_Low = 41, Baseband_Stat_Analysis_Low = 42, Camera_Stat_Analysis_Low = 43, CIT_Stat_Analysis_Low = 44, Status_Stat_Analysis_Low = 45, Data_Stat_Analysis_Low = 46, Vision_Stat_Analysis_Low = 47, Audio_Stat_Analysis_Low = 48, Aoi_Stat_Analysis_Low = 49
    };

    public enum StartStopParameter { Start, Stop }

    public enum StePtkType { None, All, M570, M5730, M700 }

    public enum TempSensorMethod { BATCH, TEMP_TEST_COMMAND }

    public enum SyncTestSpecsOperation { TransferGlobalLimitsToLocalSpec, TransferLocalSpecToGlobalSpec, TransferLocalAttributesToGlobalSpec, All }

    public enum EventCoordination { Asynchronous, Synchronous }

    /// <summary>
    /// The mixed case in these names appears to follow the long/short form of instrument command
    /// keywords, where the upper-case part is the short form. For example, GAUSs would shorten to
    /// GAUS. The names should be kept exactly as written.
    /// </summary>
    internal enum FilterType { BANDpass, GAUSs, WCDMa, CDMA, TDSCdma }

    /// <summary>
    ///  For proper Gaussian Filter operation, only the following bandwidths have been validated:
    ///      _100Hz
    ///      _300Hz
    ///      _1kHz
    ///      _3kHz
    ///      _5kHz
    ///      _10kHz
    ///      _30kHz
    ///      _50kHz
    ///      _100kHz
    ///      _300kHz
    ///      _500kHz
    ///      _1MHz
    /// </summary>
    internal enum GaussianFilterBandwidthValue : uint
    {
        None = 0,
        _10Hz = 10,
        _30Hz = 30,
        _50Hz = 50,
        _100Hz = 100,
        _300Hz = 300,
        _500Hz = 500,
        _1kHz = 1000,
        _3kHz = 3000,
        _5kHz = 5000,
        _10kHz = 10000,
        _30kHz = 30000,
        _50kHz = 50000,
        _100kHz = 100000,
        _300kHz = 300000,  
        _500kHz = 500000,
        _1MHz = 1000000,
        _3MHz = 3000000,
        _5MHz = 5000000,
        _10MHz = 10000000, 
    }

    /// <summary>
    /// This enum defines a set of GFS Pipeline Fields.
    /// </summary>
    public enum GfsPipelineFields
    {
        ORDER_NUMBER,
        SUB_ORDER_NUMBER,
        CARRIER,
        BOARD_KIT,
        XCVR,
        POWER_KEY_COLOR,
        VOLUME_KEY_COLOR,
        FRONT_HOUSING_COLOR, 
        REAR_HOUSING_COLOR, 
        CAMERA_BEZEL_COLOR,
        MEMORY_SIZE,
        PERSONALIZED_MESSAGE,
        DIGITAL_PRINT_IMAGE_FILE,
        AFX_MD5,
        SWVERSION, 
        IMEI,
        TRACK_ID,
        SIM_ICCID,
        PERSONALIZED_ORDER,
        DEVELOPER_EDITION,
        FEATURE_PN_1
    };
}
