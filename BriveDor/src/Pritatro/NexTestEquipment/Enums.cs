using System;


namespace Pritatro.NexTestEquipment
{
    /// <summary>
    /// Specifies the type of action to execute.
    /// </summary>
    public enum AutomationControllerActionType
    {
        /// <summary>
        /// Values are implicit and sequential, so new actions should go at the end to keep existing
        /// numbers unchanged.
        /// </summary>
        OpenDoor,
        CloseDoor,
        EngageProductLock,
        DisengageProductLock,
        InsertUsbConnector,
        RemoveUsbConnector,
        InsertSimCard1,
        RemoveSimCard1,
        InsertSimCard2,
        RemoveSimCard2,
        InsertSimCard1AndSimCard2,
        RemoveSimCard1AndSimCard2,
        InsertMmcCard,
        RemoveMmcCard,
        InsertHeadset,
        RemoveHeadset,
        MoveRobotToHomePosition,
        Restart,
        Recover,
        SetupForTouchScreenTesting,
        RunTouchScreenTest,
        PressPowerKey,
        PressVolumeUpKey,
        PressVolumeDownKey,
        EngageProximityGrayCard,
        DisengageProximityGrayCard,
        TurnOnAmbientLight,
        TurnOffAmbientLight,
        Shutdown,

        EngageProduct,
        ReleaseProduct,
        WaitForProduct,

        Dispose,

        ClearWarnings,
        ReadWarnings,

        SetOperationModeToService,
        SetOperationModeToManual,
        SetOperationModeToAutomatic,
        SetOperationModeToVirtual,

        /// <summary>
        /// Initialize and Deinitialize sit last, so their numbers depend on every member above
        /// them.
        /// </summary>
        Initialize,
        Deinitialize
    }

    /// <summary>
    /// Specifies the type of AutomationController operation mode.
    /// </summary>
    public enum AutomationControllerOperationModeType
    {
        /// <summary>
        /// The operation mode is invalid.
        /// </summary>
        Unknown = -999,

        /// <summary>
        /// The ComObject is pretending it is a real object.
        /// </summary>
        Virtual = -1,

        /// <summary>
        /// Operator firmware upgrade.
        /// </summary>
        Service = 0,
        /// <summary>
        /// Operator assisted automation.
        /// </summary>
        Manual = 1,
        /// <summary>
        /// Fully hands-free automation.
        /// </summary>
        Automatic = 2,
    }

    /// <summary>
    /// Default value is LittleEndian because it is declared first.
    /// </summary>
    public enum ByteOrder
    {
        LittleEndian,       // Intel
        BigEndian,          // Torlalio
    }

    /// <summary>
    /// Specifies the communication interface used to communicate with test 
    /// equipment.
    /// </summary>
    public enum CommInterfaceType
    {
        /// <summary>
        /// GPIB communication interface.
        /// </summary>
        GPIB,
        /// <summary>
        /// Ethernet version of GPIB communication.
        /// </summary>
        TCPIP,
        /// <summary>
        /// USB Communication interface
        /// </summary>
        USB,
        /// <summary>
        /// Simulated/Virtual communication interface.
        /// </summary>
        VIRTUAL,
        /// <summary>
        /// Serial Communication interface
        /// </summary>
        SERIAL,
    }

    /// <summary>
    /// Specifies a display state.
    /// </summary>
    public enum DisplayState
    {
        /// <summary>
        /// Display is on.
        /// </summary>
        On,
        /// <summary>
        /// Display is off.
        /// </summary>
        Off
    }

    /// <summary>
    /// Specifies the equipment generation type
    /// </summary>
    public enum EquipmentGenerationType
    {
        /// <summary>
        /// No equipment generation type selected.
        /// </summary>
        None = 0,
        /// <summary>
        /// 1st generation equipment selected (i.e. E4440A, E4416A, etc.)
        /// </summary>
        _1stGeneration = 1,
        /// <summary>
        /// 2nd generation equipment selected (i.e. N5182A, N9010A, etc.)
        /// </summary>
        _2ndGeneration = 2
    }
    /// <summary>
    /// Specifies a model ID.
    /// </summary>
    public enum EquipmentModelId
    {
        /// <summary>
        /// Model ID does not specify an equipment model.
        /// </summary>
        None,
        /// <summary>
        /// Agilent Cellular Tester.
        /// </summary>
        Agilent8960,        
        /// <summary>
        /// R&amp;S Cellular Tester
        /// </summary>
        RohdeAndSchwarzCMU200,
        /// <summary>
        /// Agilent External Mixer.
        /// </summary>
        AgilentEXT,
        /// <summary>
        /// Rohde and Schwartz CMW500 Cellular Tester.
        /// </summary>
        RohdeAndSchwarzCMW500,
        /// <summary>
        /// LitePoint IQxstream.
        /// </summary>
        LitePointIQxstream,
        /// <summary>
        /// Agilent E4440A - PSA series spectrum/signal analyzer.
        /// </summary>
        AgilentE4440A,
        /// <summary>
        /// Agilent E4436B - ESG series signal generator.
        /// </summary>
        AgilentE4436B,
        /// <summary>
        /// Agilent E4416A - EPM Series power sensor.
        /// </summary>
        AgilentE4416A,
        /// <summary>
        /// Agilent N1911A - N8900 Series power meter.
        /// </summary>
        AgilentN1911A,
        /// <summary>
        /// Gigatronics 8541B - Series power sensor.
        /// </summary>
        Gigatronics8541B,
        /// <summary>
        /// Keithley 3500 A1 multi-meter
        /// </summary>
        Keithley3500,
        /// <summary>
        /// Keithley 2304 A1 multi-meter
        /// </summary>
        Keithley2304,
        /// <summary>
        /// Keithley 2306 A1 multi-meter
        /// </summary>
        Keithley2306,
        /// <summary>
        /// Agilent 66309D A1 mobile comm dc source.
        /// </summary>
        Agilent66309D,
        /// <summary>
        /// Agilent 66319D A1 mobile comm dc power source.
        /// </summary>
        Agilent66319D,
        /// <summary>
        /// Spirent GSS4100 A1 GPS simulator
        /// </summary>
        SpirentGSS4100,
        /// <summary>
        /// JOT Power Supply
        /// </summary>
        JotPowerSupply,
        /// <summary>
        /// Keysight USB Power Sensor U2002A
        /// </summary>
        KeysightU2002A,
        /// <summary>
        /// Keysight USB Power Sensor U2004A
        /// </summary>
        KeysightU2004A,
        /// <summary>
        /// Keysight USB Power Sensor U2021XA
        /// </summary>
        KeysightU2021XA,
        /// <summary>
        /// Keysight USB Power Sensor U2001A
        /// </summary>
        KeysightU2001A,
        /// <summary>
        /// Agilent External Mixer.
        /// </summary>
        AgilentEXM,
        /// <summary>
        /// Rohde and Schwartz CMW100 Cellular Tester.
        /// </summary>
        RohdeAndSchwarzCMW100
    }

    /// <summary>
    /// Specifies a generic on/off state.
    /// </summary>
    public enum GenericState
    {
        /// <summary>
        /// Generic state is on.
        /// </summary>
        On,
        /// <summary>
        /// Generic state is off.
        /// </summary>
        Off
    }

    /// <summary>
    /// Specifies the bit-values in the standard event register (gets set when ESR? is queried).
    /// </summary>
    public enum GpibStandardEventRegister : byte
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Operation complete.
        /// </summary>
        OperationComplete = 0x01,
        /// <summary>
        /// Request control.
        /// </summary>
        RequestControl = 0x02,
        /// <summary>
        /// Query error.
        /// </summary>
        QueryError = 0x04,
        /// <summary>
        /// Device specific error.
        /// </summary>
        DeviceSpecificError = 0x08,
        /// <summary>
        /// Execution error.
        /// </summary>
        ExecutionError = 0x10,
        /// <summary>
        /// Command error.
        /// </summary>
        CommandError = 0x20,
        /// <summary>
        /// User request.
        /// </summary>
        UserRequest = 0x40,
        /// <summary>
        /// Power On.
        /// </summary>
        PowerOn = 0x80
    }

    /// <summary>
    /// Specifies the bit-values in the status byte register (gets set when *STB? is queried).
    /// </summary>
    public enum GpibStatusByteRegister : byte
    {
        /// <summary>
        /// Not set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Error queue.
        /// </summary>
        ErrorQueue = 0x04,
        /// <summary>
        /// Questionable data summarey.
        /// </summary>
        QuestionableDataSummary = 0x08,
        /// <summary>
        /// Message available.
        /// </summary>
        MessageAvailable = 0x10,
        /// <summary>
        /// Standard event summary.
        /// </summary>
        StandardEventSummary = 0x20,
        /// <summary>
        /// Master summary.
        /// </summary>
        MasterSummary = 0x40,
        /// <summary>
        /// Operation register.
        /// </summary>
        OperationRegister = 0x80
    }

    /// <summary>
    /// Specifies measurement action to use when throwing an exception.
    /// </summary>
    public enum MeasureAction
    {
        /// <summary>
        /// Initiate.
        /// </summary>
        Initiate,
        /// <summary>
        /// Fetch.
        /// </summary>
        Fetch,
        /// <summary>
        /// Read.
        /// </summary>
        Read,
        /// <summary>
        /// Setup.
        /// </summary>
        Setup,
        /// <summary>
        /// All.
        /// </summary>
        All
    }

    /// <summary>
    /// Specifies the result of a particular item measurement.
    /// </summary>
    public enum MeasurementStatus
    {
        /// <summary>
        /// Special status code implying that the item was not tested.
        /// </summary>
        DidNotTest = -1,
        /// <summary>
        /// Measurement failed.
        /// </summary>
        Failed = 0,
        /// <summary>
        /// Measurement passed.
        /// </summary>
        Passed
    }

    /// <summary>
    /// Specifies the precision of IEEE 754 format. 
    /// </summary>
    /// <remarks>
    /// ref. IEEE 754:1985
    /// </remarks>
    public enum PrecisionIEEE754
    {
        /// <summary>
        /// Half precision
        /// </summary>
        Half = 0,
        /// <summary>
        /// Single precision
        /// </summary>
        Single = 1,
        /// <summary>
        /// Double precision
        /// </summary>
        Double = 2,
        /// <summary>
        /// Quadruple precision
        /// </summary>
        Quadruple = 3
    }

    /// <summary>
    /// Specifies an action that can be performed by a ResourceController
    /// </summary>
    public enum ResourceControlAction
    {
        /// <summary>
        /// Acquire the resource
        /// </summary>
        Acquire,
        /// <summary>
        /// Release the resource
        /// </summary>
        Release,
        /// <summary>
        /// Check if the resource is acquired by another program
        /// </summary>
        CheckIfAcquired,
    }

    /// <summary>
    /// Specifies the search mode types supported for RxSensitivity measurement.
    /// </summary>
    public enum RxSensitivitySearchModeType
    {
        /// <summary>
        /// Off is zero and is the default when no search mode is set.
        /// </summary>
        Off,
        /// <summary>
        /// Coarse-search mode. Faster result but less precise than Fine-search mode.
        /// </summary>
        Coarse,
        /// <summary>
        /// Fine-search mode. Slower result but more precise than Coarse-search mode.
        /// </summary>
        Fine
    }
}
