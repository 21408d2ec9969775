namespace BriveDor
{
    /// <summary>
    /// Numeric values follow declaration order from zero, so inserting a member anywhere but the
    /// end renumbers every later issue code.
    /// </summary>
    public enum TestBenchIssue
    {
        No_Trouble_Found = 0,
        Unknown,
        RF_Probe,
        RF_Cable,
        Test_Set,
        Battery_Power_Supply,
        Accessory_Power_Supply,
        Bench_Power_Supply,
        RF_Relay,
        Wiring,
        Fixture,
        _10MHz_Reference_Signal,
        RF_Calibration,
        Audio_Calibration,
        Operator_Error,
        Computer,
        Network,
        Switch_Control_Unit,
        RF_Interference,
        Audio_Interference,
        Camera,
        Microphone,
        Speaker,
        Test_Software,
        Real_Unit_Failures,
        Auxiliary_Power_Supply,
    }

    /// <summary>
    /// Selects whether a test command is identified by its name or by its op code.
    /// </summary>
    public enum TestCommandNameVariableType
    {
        TcmdName,
        OpCode,
    }

    /// <summary>
    /// The following declaration is used to determine whether to use the Test or the Ideal variable
    /// </summary>
    public enum TestIdealBoth
    {
        /// <summary>
        /// Test and Ideal pick one variable; Both uses the two together and None uses neither.
        /// </summary>
        Test,
        Ideal,
        Both,
        None
    }

    /// <summary>
    /// Define a spec parameter type
    /// </summary>
    public enum TestSpecParameterType
    {
        None,
        TestSpec,
        MeasCode,
        MeasCodeDescription,
        HighLimit,
        LowLimit,
        Product,
        ModelVersion,
        System,
        Feature
    }

    /// <summary>
    /// Define the status of a test.
    /// </summary>
    public enum TestStatusType
    {
        /// <summary>
        /// Passed is zero and the rest follow in order, so new states belong at the end to keep
        /// stored numbers stable.
        /// </summary>
        Passed,
        Failed,
        Aborted,
        Skipped,
        Testing,
        Idle,
        Paused,
        ScanningForDut,
        ScanningDutBarcode,
        RunningExitHandler,
        TestingAndFinishedTest,
    }

    /// <summary>
    /// The numeric value is the path index, so stored or transmitted values depend on Tx0 being 0
    /// and Tx1 being 1.
    /// </summary>
    public enum TransmitterPath
    {
        // The order and value given below MUST NEVER change
        Tx0 = 0,
        Tx1 = 1,
    }

    public enum TxRxType
    {
        TX,
        RX,
    }

    public enum UpdModelfileOrToken
    {
        UPD,
        Modelfile,
        Token,
        IMEI
    };

    public enum ValidParmeterCheck
    {
        Refresh,
        NoRefresh,
        ParametersWereUpdated
    }

    /// <summary>
    /// See type specification for the complete description of the options.
    /// </summary>
    public enum ValidationCriteria
    {
        None,
        ExactMatch,
        Contains,
        SubstringExactMatch,
        ValueCheck,
        SubstringValueCheck,
        HexValueCheck,
        SubstringHexValueCheck,
        // Criteria the callers name that had no member.
        ResponseCheck,
        SuccessOnly
    }
    /// <summary>
    /// Horizontal is declared second but holds 0, so casting a zero or default value gives
    /// Horizontal.
    /// </summary>
    public enum VerticalOrHorizontal
    {
        // Vertical = 1 must stay the same
        Vertical = 1,
        Horizontal = 0,
    }
    /// <summary>
    /// Values count up from UNKNOWN at zero, so a default-initialized field reads as UNKNOWN.
    /// </summary>
    public enum VisaControlProtocal
    {
        UNKNOWN,
        GPIB,
        TCPIP_DOTNET_SOCKET_WITHOUT_VISA,
        TCPIP_VXI11_INSTR,
        TCPIP_TELNET_SOCKET,
        TCPIP_HISLIP,
        USB
    }
    public enum VoltageReadingType
    {
        VOLTAGE,        //from an active voltage source/PSU
        DVM             //from a DigitalVoltMeter
    }
    public enum WirelessChargerReceivedPowerMethods
    {
        TI_IO_CONTOLLER,
        TEST_COMMAND_RDWR_REG
    }
    /// <summary>
    /// PERFORM_ALL_TESTS is last; the ONLY_ members each run one step of the wireless charger
    /// sequence.
    /// </summary>
    public enum WirelessChargerUsingQiSubtest
    {
        ONLY_SWITCH_TO_BATT_ENABLE_WC_AND_MEASURE_WITHOUT_QI,     //switch to batt from vbus, enable WC (no qi), measure WC
        ONLY_ENABLE_QI,                                           //enable WC (yes qi)
        ONLY_MEASURE_WITH_QI,                                     //measure WC (yes qi)
        ONLY_TEST_GPIO,                                           //wc range gpio test
        ONLY_DISABLE_QI,                                          //disable QI/WC
        PERFORM_ALL_TESTS,                                        //do everything
    }
    public enum XoCalibrationCommandVersion
    {
        /// <summary>
        /// Members carry the command version number itself, so a cast to int gives 2 or 3 directly.
        /// </summary>
        _2 = 2,
        _3 = 3
    }
    public enum YesNoParameter
    {
        /// <summary>
        /// No is zero, so a default value reads as No.
        /// </summary>
        No,
        Yes
    }
}
