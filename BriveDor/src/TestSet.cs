using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using ZendaZa;
using ZendaZa_WCDMA;
using Pritatro.NexTestEquipment;
using NationalInstruments.NI4882;
using SignalType = ZendaZa.SignalType;
using MeasurementCoordinationType = ZendaZa.MeasurementCoordinationType;
using Modulation = ZendaZa.Modulation;
using CdmaRadioConfiguration = Pritatro.NexTestEquipment.TestSet.CdmaRadioConfiguration;
using RfBand = Pritatro.NexTestEquipment.TestSet.RfBand;
using SignalBurstingStateType = ZendaZa.SignalBurstingStateType;
using TdscdmaTimeslot = Pritatro.NexTestEquipment.TestSet.TdscdmaTimeslot;
using WlanStandardType = Pritatro.NexTestEquipment.TestSet.WlanStandardType;
using WlanDataRateType = Pritatro.NexTestEquipment.TestSet.WlanDataRateType;
using RxRfPort = ZendaZa.RxRfPort;
using TxRfPort = ZendaZa.TxRfPort;
using RfOutputState = ZendaZa.RfOutputState;
using LteTddUplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration;
using LteTddSpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration;
using GsmEdgeSignalQualityResults = Pritatro.NexTestEquipment.TestSet.GsmEdgeSignalQualityResults;
using TestSetErrorCode = ZendaZa.TestSetErrorCode;

namespace BriveDor
{
    /// <summary>
    /// Shared base for the instrument drivers. It records the last known generator and analyzer
    /// settings, works out the connection address, parses reply lists, and gives neutral defaults
    /// for every interface member that a derived driver does not override.
    /// </summary>
    public abstract class TestSet : ITestSet, IRfSignalAnalyzer, IRfSignalGenerator
    {
        // Access to the NI-488.2 device
        protected Device device;

        // Has the test set been initialized
        protected bool init;

        public string HelpFilePath = @"\prod\help\NexTest.chm";

        /// <summary>
        /// Every instance starts from the same "unknown" state that ResetTestSet returns to, so
        /// cached settings never carry over from an earlier object.
        /// </summary>
        public TestSet()
        {
            // This runs before any derived constructor body. A derived class that sets state
            // fields in its own constructor keeps those values, and ResetTestSet will overwrite
            // them.
            ResetTestSetVariables();
        }

        public bool bUseTcpipDirectConnection { get; set; }

        public VISATYPE visaType { get; set; }
        public string InstrumentAddress { get; set; }
        public TestSetControlInterfaceType TestSetControlInterfaceType { get; set; }

        protected RFCalTable rfCalTable { get; set; }

        /// <summary>
        ///     Determines which type of test set this is.  Any type without a test set specific implementation should return
        ///     UNSPECIFIED.
        /// </summary>
        public abstract TestSetType Type { get; }

        /// <summary>
        /// The runtime type name is used as the log tag, so log lines name the concrete driver
        /// rather than this base class.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected string strModel { get; set; }

        // Read Timeout 
        public int ReadTimeout { get; set; }

        // Current technology
        protected string technology { get; set; }

        // Current band
        protected string band { get; set; }

        // Current channel
        protected int channel { get; set; }

        // Current frequency
        protected double frequency { get; set; }

        // Current RF Signal Analyzer signal type
        protected SignalType rfSigAnlzStateSignalType { get; set; }

        // Current RF Signal Generator signal type
        protected SignalType rfSigGenStateSignalType { get; set; }

        // Current RF Signal Analyzer band
        protected string rfSigAnlzStateBand { get; set; }

        // Current RF Signal Generator band
        protected string rfSigGenStateBand { get; set; }

        // Current RF Signal Analyzer bandwidth
        protected double rfSigAnlzStateBandwidth { get; set; }

        // Current RF Signal Analyzer frequency
        protected double rfSigAnlzStateFrequency { get; set; }

        // Current RF Signal Analyzer expected power
        protected double rfSigAnlzStateExpectedPower { get; set; }

        // Current RF Signal Analyzer measurement synchronization
        protected MeasurementCoordinationType rfSigAnlzStateMeasurementCoordination { get; set; }

        // Current RF Signal Analyzer modulation type
        protected Modulation rfSigAnlzStateModulation { get; set; }

        // Current RF Signal Generator modulation type
        protected Modulation rfSigGenStateModulation { get; set; }

        // Current RF Signal Analyzer radio configuration
        protected CdmaRadioConfiguration rfSigAnlzStateCdmaRadioConfig { get; set; }

        // Current RF Signal Generator arbitrary waveform
        protected ArbWaveform rfSigGenStateActiveArbWaveform { get; set; }

        // Current RF Signal Generator arbitrary waveform file AWGN off
        protected ArbWaveform rfSigGenStateAwgnOffArbWaveform { get; set; }

        // Current RF Signal Generator arbitrary waveform AWGN level
        protected double rfSigGenStateActiveArbWaveformAwgnLevel { get; set; }

        //
        // RF Signal Analyzer Properties
        //

        /// <summary>
        ///     RF Signal Analyzer channel
        /// </summary>
        public int rfSigAnlzStateChannel { get; set; }

        //
        // RF Signal Generator Properties
        //

        /// <summary>
        ///     RF Signal Generator channel
        /// </summary>
        public int rfSigGenStateChannel { get; set; }


        /// <summary>
        ///     Current RF Signal Analyzer RF band
        /// </summary>
        public RfBand rfSigAnlzStateRfBand
        {
            // rfSigAnlzStateBand is a string, and this property only turns it into the enum on
            // read. The value 0xFFFF stands for "no valid band", including right after a reset,
            // when the string is empty.
            get
            {
                // Enum.IsDefined with a string matches a member name exactly and is
                // case-sensitive. A band name that differs in case, or a numeric string, falls
                // through to 0xFFFF. Enum.Parse alone would accept both of those.
                if (Enum.IsDefined(typeof(RfBand), rfSigAnlzStateBand))
                {
                    return (RfBand) Enum.Parse(typeof(RfBand), rfSigAnlzStateBand);
                }
                // The same 0xFFFF sentinel is used by ToRfBand and for the signal-type fields, so
                // callers can compare against one "unset" value.
                return (RfBand) 0xFFFF;
            }
        }

        /// <summary>
        ///     Current RF Signal Analyzer signal bursting state
        /// </summary>
        public SignalBurstingStateType rfSigAnlzStateSignalBurstingState { get; set; }


        /// <summary>
        ///     Current RF Signal Analyzer TDSCDMA first active uplink timeslot
        /// </summary>
        public TdscdmaTimeslot rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot { get; set; }

        /// <summary>
        ///     Current RF Signal Analyzer TDSCDMA duplex switch timeslot
        /// </summary>
        public TdscdmaTimeslot rfSigAnlzStateTdscdmaDuplexSwitchPointTimeslot { get; set; }


        /// <summary>
        ///     Current RF Signal Analyzer list mode channels
        /// </summary>
        public ushort[] rfSigAnlzStateListModeChannels { get; set; }

        /// <summary>
        ///     Current RF Signal Analyzer list mode expected power levels
        /// </summary>
        public double[] rfSigAnlzStateListModeExpectedPowerLevels { get; set; }

        /// <summary>
        /// This array is reset to null together with the other list-mode arrays. Code that reads it
        /// must handle null until list mode has been set up.
        /// </summary>
        public int[] rfSigAnlzStateListModeCountOfSlot { get; set; }

        /// <summary>
        ///     Current RF Signal Analyzer list mode added step for channel change
        /// </summary>
        public bool rfSigAnlzStateListModeAddedStepForChannelChange { get; set; }

        // 
        // RF Signal Generator Properties
        //

      
        protected double rfSigGenStateFrequency { get; set; }

        /// <summary>
        ///     Current RF Signal Generator RF output amplitude in dBm
        /// </summary>
        protected double rfSigGenStateRfOutputAmplitude { get; set; }

        // Current RF Signal Generator FM deviation
        protected double rfSigGenStateFmDeviation { get; set; }

        // Current RF Signal Generator modulating signal frequency (Hz)
        protected double rfSigGenStateModulatingSignalFrequency { get; set; }

        // Current RF Signal Generator GNSS satellite space vehicle ID
        protected int rfSigGenStateGnssSatelliteSpaceVehicleId { get; set; }

        // Current RF Signal Generator WLAN standard
        protected WlanStandardType rfSigGenStateWlanStandard { get; set; }

        protected WlanDataRateType rfSigGenStateWlanDataRate { get; set; }

        //
        // General RF Signal Generator Properties
        //


        // Current RF Signal Generator indication of multi-segment arbitrary waveform file loaded
        protected bool rfSigGenStateActiveArbWaveformMultiSegment { get; set; }

        // Current RF Signal Generator primary RF path
        public string rfSigGenStatePrimaryRfPath { get; set; }


        /// <summary>
        ///     Current RF Signal Generator primary RF port
        /// </summary>
        public RxRfPort rfSigGenStatePrimaryRfPort { get; set; }

        // Current RF Signal Analyzer primary RF path
        public string rfSigAnlzStatePrimaryRfPath { get; set; }


        /// <summary>
        ///     Current RF Signal Analyzer primary RF port
        /// </summary>
        public TxRfPort rfSigAnlzStatePrimaryRfPort { get; set; }

        /// <summary>
        ///     Indicates whether or not the test set performs system error checking
        /// </summary>
        public bool testSetSystemStateIsSystemErrorCheckingEnabled { get; set; }


        // Current arbitrary waveform file AWGN level
        protected double arbWaveformAwgnLevel { get; set; }

        // RF Signal Generator RF Output State
        protected RfOutputState rfSigGenStateRfOutputState { get; set; }

        //
        // RF Signal Analyzer Properties
        //

        // Current number of active LTE uplink resource blocks for R4-handset based RF signal analyzer measurements
        protected int rfSigAnlzStateLteUpLinkNumberOfActiveResourceBlocks { get; set; }


        /// <summary>
        ///     Current LTE TDD uplink downlink configuration for LTE sync measurements
        /// </summary>
        protected LteTddUplinkDownlinkConfiguration rfSigAnlzStateLteTddUplinkDownlinkConfig { get; set; }


        /// <summary>
        ///     Current LTE TDD special subframe configuration for LTE sync measurements
        /// </summary>
        protected LteTddSpecialSubframeConfiguration rfSigAnlzStateLteTddSpecialSubframeConfig { get; set; }

        /// <summary>
        ///     Current CMW multi-evaluation reporting setups
        /// </summary>
        protected CommandStack rfSigAnlzStateMultiEvaluationSetupScheme { get; set; }


        /// <summary>
        ///     Current CMW GPRF reporting setups
        /// </summary>
        protected CommandStack rfSigAnlzStateGprfSetupScheme { get; set; }


        /// <summary>
        ///     Current state (off or on) of the RF Signal Analyzer list mode functionality
        /// </summary>
        protected RfOutputState rfSigAnlzStateListModeState { get; set; }

        /// <summary>
        ///     Current state (off or on) of the RF Signal Generator list mode functionality
        /// </summary>
        protected RfOutputState rfSigGenStateListModeState { get; set; }

        //
        // Test Set 'State' Properties
        //

        // CMW GSM/EDGE measurement 'state' test set action that was used for the measurement
        protected MeasureAction rfSigAnlzStateCmwGsmEdgeMeasurementStateMeasureAction { get; set; }

        // CMW GSM/EDGE measurement 'state' test set measurement intiation count that was used for the measurement (MeasureAction.Start)
        protected int rfSigAnlzStateCmwGsmEdgeMeasurementStateIntiationCount { get; set; }

        // CMW GSM/EDGE measurement 'state' measured GSM/EDGE signal quality results 
        protected GsmEdgeSignalQualityResults rfSigAnlzStateCmwGsmEdgeMeasurementStateGsmEdgeSignalQualityResults { get; set; }

        // CMW GSM/EDGE measurement 'state' test set measurement flags
        public int rfSigAnlzStateCmwGsmEdgeMeasurementStateMeasureFlags { get; set; }

        // Test Set "BASE" Properties and Functions

        /// <summary>
        ///     Options reported by the test set
        /// </summary>
        public string[] Options { get; set; }

        // Applicable to Anritsu Only: Indicates a calibration function call is currently running
        public bool CalibrationRunning { get; set; }

        // Expected power setting
        public double ExpectedPower { get; set; }

        // CDMA radio configuration
        public string CdmaRadioConfig { get; set; }

        // Cdma pilot channel level in dB
        public double CdmaPilotChannelLevel { get; set; }

        // Cdma sync channel level in dB
        public double CdmaSyncChannelLevel { get; set; }

        // Cdma paging channel level in dB
        public double CdmaPagingChannelLevel { get; set; }

        // Cdma traffic channel level in dB
        public double CdmaTrafficChannelLevel { get; set; }

        // Cdma traffic channel walsh code (0..63)
        public int CdmaTrafficChannelWalshCode { get; set; }

        // Cdma OCNS channel (1..31)
        public int CdmaOcnsChannel { get; set; }

        // Rf output power level in dBm
        public double RfOutputAmplitude { get; set; }

        // AWGN RF output "ON / OFF"
        public RfOutputState AwgnRfOutputState { get; set; }

        // AWGN RF output amplitude in dBm
        public double AwgnRfOutputAmplitude { get; set; }

        // Cdma ESN
        public string CdmaEsn { get; set; }


        /// <summary>
        ///     Dictionary of expected powers that have been tried and what status (TestSetErrorCode) each one resulted in.
        /// </summary>
        public Dictionary<double, TestSetErrorCode> rfSigAnlzStateExpectedPowersTried { get; set; }


        /// <summary>
        /// This flag is not cleared by ResetTestSetVariables, so its value survives ResetTestSet.
        /// </summary>
        public bool rfSigAnlzStatIsWcdmaSignalQualityMeasurementSetup { get; set; }

        /// <summary>
        ///     Reset the test set
        /// </summary>
        public virtual void ResetTestSet()
        {
            // To be overridden by derived classes.

            // Reset the keep track of the test set state
            ResetTestSetVariables();
        }


        /// <summary>
        ///     Write to the test set (using SendMessage, WriteMessage, Write or WriteCommand, etc.)
        /// </summary>
        public virtual void Write(string strOutput)
        {
            // To be overridden by derived classes, if applicable
        }


        /// <summary>
        ///     Query the test set (using SendUserMessage, QueryString, Read, or QueryCommand, etc.)
        /// </summary>
        public virtual string Read(string strOutput)
        {
            // To be overridden by derived classes
            return null;
        }

        // Query the test set with specified delay(using SendUserMessage, QueryString, Read, or QueryCommand, etc.), to be overrided by derived classes

        public virtual string Read(string strOutput, int delayInMilliSeconds)
        {
            // The base class gives no delayed read. A caller that relies on a reply gets null
            // unless the derived driver overrides this overload as well as Read(string).
            return null;
        }


        /// <summary>
        ///     Query the test set (using SendMessage, Read or Query, etc.)
        /// </summary>
        public virtual string ReadOPC()
        {
            // To be overridden by derived classes, if applicable
            return null;
        }


        /// <summary>
        ///     Is nonsignaling handoff supported by the test set?
        /// </summary>
        /// <returns></returns>
        public bool IsNonsignalingHandoffSupported()
        {
            // This is not virtual, so every driver reports support, and a derived class can only
            // hide it with "new".
            return true;
        }

        #region Private/Protected

        /// <summary>
        ///     Determine the test set remote control resource descriptor.  Throws exception if a valid remote control resource
        ///     descriptor can not be determined.
        /// </summary>
        protected string DetermineTestSetRemoteControlResourceDescriptor(string instrumentAddress, TestSetControlInterfaceType testSetControlInterface, bool bUseTcpipDirectConnection)
        {
            // This stays UNKNOWN when an address passes validation but matches none of the
            // protocol patterns. It is only logged, and the returned descriptor does not carry it.
            VisaControlProtocal visaControlProtocol = VisaControlProtocal.UNKNOWN;
            // An empty return value means "no usable descriptor" on every branch. Only an empty or
            // blank configured address throws. Callers must check for an empty result rather than
            // catch an exception.
            string resDesc = string.Empty;
            Torlalio.Log.Info(TAG, string.Format("Configured Instrument Address {0}", instrumentAddress));
            // Trim makes an address of only spaces count as empty. A null address throws
            // NullReferenceException here, before the log message is written.
            if (instrumentAddress.Trim().Length <= 0)
            {
                string exceptionString = "Configured Instrument  Address is empty, can't control test set.";
                Torlalio.Log.Info(TAG, exceptionString);
                throw new Exception(exceptionString);
            }
            /*************************************************************************************
             *  IP Address validation
             * ********************************************************************************/
            if (testSetControlInterface == TestSetControlInterfaceType.LAN)
            {
                string strIP = string.Empty;
                // ToUpper makes the check case-insensitive, so "tcpip0::..." takes this branch as
                // well. Any interface prefix that starts with TCPIP, such as TCPIP0, also matches.
                if (instrumentAddress.ToUpper().StartsWith("TCPIP"))
                {
                    Torlalio.Log.Info("DetermineTestSetControlInterface", "user config to use tcpip raw socket connectio with Visa:" + instrumentAddress);
                    // The host is taken as the second "::"-separated field. For example,
                    // "TCPIP0::host::hislip" becomes "TCPIP0,host,hislip", and index 1 gives
                    // "host". An address with no "::" has no index 1 and throws
                    // IndexOutOfRangeException.
                    strIP = instrumentAddress.Replace("::", ",").Split(',')[1];
                    Torlalio.Log.Info("DetermineTestSetControlInterface", "extracted IP:" + strIP);
                }
                else if (Torlalio.Convert.IsCorrectIP(instrumentAddress))
                {
                    strIP = instrumentAddress;
                    // This flag decides between talking to the instrument over a plain .NET socket
                    // and building a HiSLIP descriptor through VISA.
                    if (bUseTcpipDirectConnection)
                    {
                        visaControlProtocol = VisaControlProtocal.TCPIP_DOTNET_SOCKET_WITHOUT_VISA;
                        // With a direct connection, the descriptor is the bare address itself, not
                        // a VISA resource string.
                        resDesc = instrumentAddress;
                    }
                    else
                    {
                        visaControlProtocol = VisaControlProtocal.TCPIP_HISLIP;
                        // This descriptor is built from the InstrumentAddress property, not from
                        // the instrumentAddress parameter that was validated above.
                        resDesc = "TCPIP::" + InstrumentAddress + "::hislip";
                    }
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Remote control interface is " + testSetControlInterface + ",but IP address " + instrumentAddress + " is invalid");
                    // An invalid bare address returns right away without a ping, so no network
                    // delay happens on a configuration mistake.
                    return resDesc = string.Empty;
                }

                /*************************************************************************************
                 *  IP Address connection Validation 
                 * ********************************************************************************/
                Torlalio.Log.Info("DetermineTestSetControlInterface", "try to ping IP:" + strIP);
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();

                // Send a ping to the IP.
                System.Net.NetworkInformation.PingReply reply = pingSender.Send(strIP);
                // Any status other than Success, such as a timeout or an unreachable host, clears
                // the descriptor in the else branch.
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    Torlalio.Log.Info(TAG, "Ping test set configured IP:" + instrumentAddress + " Pass.");
                    // The keyword checks run in order: HISLIP, then "::SOCKET", then INSTR. An
                    // address holding more than one keyword takes the first match.
                    if (instrumentAddress.ToUpper().Contains("HISLIP"))
                    {
                        visaControlProtocol = VisaControlProtocal.TCPIP_HISLIP;
                        // The configured string is passed through unchanged. Only its protocol is
                        // classified here.
                        resDesc = instrumentAddress;
                    }
                    else if (instrumentAddress.ToUpper().Contains("::SOCKET"))
                    {
                        // The leading "::" stops a host name that merely contains "SOCKET" from
                        // being treated as a raw socket resource.
                        visaControlProtocol = VisaControlProtocal.TCPIP_TELNET_SOCKET;
                        resDesc = instrumentAddress;
                    }
                    else if (instrumentAddress.ToUpper().Contains("INSTR"))
                    {
                        // Any address containing INSTR that is not HiSLIP or SOCKET is treated as
                        // VXI-11.
                        visaControlProtocol = VisaControlProtocal.TCPIP_VXI11_INSTR;
                        resDesc = instrumentAddress;
                    }
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Ping test set configured IP:" + strIP + " fail, please kindly check the connection.");
                    // Clearing the descriptor here also throws away a descriptor that the
                    // bare-address branch built before the ping.
                    resDesc = string.Empty;
                }


            }
            else if (testSetControlInterface == TestSetControlInterfaceType.USB)
            {
                // A USB address must be a full VISA resource string. Both the USB prefix and the
                // INSTR suffix are required, and no short form is built.
                if (instrumentAddress.ToUpper().StartsWith("USB") && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is USB:" + instrumentAddress);
                    visaControlProtocol = VisaControlProtocal.USB;
                    resDesc = instrumentAddress;
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is USB, but the configured address " + instrumentAddress + " is invalid.");
                    resDesc = string.Empty;
                }
            }
            else if (testSetControlInterface == TestSetControlInterfaceType.GPIB)
            {
                // A full GPIB resource string is used as given, including its board number.
                if (instrumentAddress.ToUpper().StartsWith("GPIB")
                    && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    resDesc = instrumentAddress;
                    visaControlProtocol = VisaControlProtocal.GPIB;
                }
                else if (Torlalio.Convert.IsUnsignInt(instrumentAddress))
                {
                    // The board is always GPIB0 on this path. An instrument on another board must
                    // be configured with a full resource string.
                    resDesc = "GPIB0" + "::" + instrumentAddress + "::" + "INSTR";
                    visaControlProtocol = VisaControlProtocal.GPIB;
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is GPIB, but the configured address " + instrumentAddress + " is invalid.");
                    resDesc = string.Empty;
                }
            }

            // When the interface type is none of TCPIP, USB or GPIB, no branch runs and this logs
            // and returns an empty descriptor.
            Torlalio.Log.Info(TAG, "Final resource description:" + resDesc + ", visa protocal is " + visaControlProtocol);
            return resDesc;
        }

        /// <summary>
        ///     Replaces common escape sequences in the specified string and returns the resulting string.
        /// </summary>
        protected string ReplaceCommonEscapeSequences(string s)
        {
            // This turns the two-character text sequences "\n" and "\r" into real line-feed and
            // carriage-return characters. It is the inverse of InsertCommonEscapeSequences. Other
            // escapes such as "\t" are left as they are.
            return s.Replace(@"\n", "\n").Replace(@"\r", "\r");
        }


        /// <summary>
        ///     Inserts common escape sequences in the specified string and returns the resulting string.
        /// </summary>
        protected string InsertCommonEscapeSequences(string s)
        {
            // This turns control characters back into visible "\n" and "\r" text, so that command
            // strings can be logged or stored on one line.
            return s.Replace("\n", @"\n").Replace("\r", @"\r");
        }


        /// <summary>
        ///     Reset test set variables keeping track of test set state
        /// </summary>
        private void ResetTestSetVariables()
        {
            // Sentinels mark "not yet sent to the instrument": NaN or Double.MinValue for doubles,
            // Int32.MinValue for ints, and -1 or 0xFFFF casts for enums. A cached value can
            // therefore never match a real request, so the next set always reaches the instrument.
            technology = string.Empty;
            band = string.Empty;
            channel = Int32.MinValue;
            frequency = Double.NaN;
            // 0xFFFF is the same "unset" marker that rfSigAnlzStateRfBand and ToRfBand use.
            rfSigAnlzStateSignalType = (SignalType) 0xFFFF;
            rfSigGenStateSignalType = (SignalType) 0xFFFF;
            rfSigAnlzStateBand = string.Empty;
            rfSigGenStateBand = string.Empty;
            rfSigAnlzStateBandwidth = Double.NaN;
            rfSigAnlzStateFrequency = Double.NaN;
            rfSigAnlzStateExpectedPower = Double.NaN;
            rfSigAnlzStateMeasurementCoordination = MeasurementCoordinationType.Asynchronous;
            rfSigAnlzStateModulation = default(Modulation);
            rfSigGenStateModulation = default(Modulation);
            // The -1 enum casts give values that are not defined members, so any comparison
            // against a real setting differs.
            rfSigAnlzStateCdmaRadioConfig = (CdmaRadioConfiguration) (-1);
            rfSigGenStateActiveArbWaveform = null;
            rfSigGenStateAwgnOffArbWaveform = null;
            rfSigGenStateActiveArbWaveformAwgnLevel = double.NaN;
            rfSigGenStateFrequency = Double.NaN;
            rfSigGenStateRfOutputAmplitude = Double.NaN;
            rfSigGenStateFmDeviation = Double.NaN;
            rfSigGenStateModulatingSignalFrequency = Double.NaN;
            rfSigGenStateChannel = Int32.MinValue;
            rfSigGenStateGnssSatelliteSpaceVehicleId = Int32.MinValue;
            rfSigGenStateWlanStandard = (WlanStandardType) (-1);
            rfSigGenStateWlanDataRate = (WlanDataRateType) (-1);
            rfSigGenStateActiveArbWaveformMultiSegment = false;
            rfSigGenStatePrimaryRfPath = String.Empty;
            rfSigGenStatePrimaryRfPort = (RxRfPort) (-1);
            rfSigAnlzStatePrimaryRfPath = String.Empty;
            rfSigAnlzStatePrimaryRfPort = (TxRfPort) (-1);
            rfSigGenStateRfOutputState = (RfOutputState) (-1);
            rfSigAnlzStateLteUpLinkNumberOfActiveResourceBlocks = Int32.MinValue;
            rfSigAnlzStateLteTddUplinkDownlinkConfig = (LteTddUplinkDownlinkConfiguration) (-1);
            rfSigAnlzStateLteTddSpecialSubframeConfig = (LteTddSpecialSubframeConfiguration) (-1);
            rfSigAnlzStateMultiEvaluationSetupScheme = null;
            rfSigAnlzStateGprfSetupScheme = null;
            rfSigAnlzStateListModeState = (RfOutputState) (-1);
            rfSigGenStateListModeState = (RfOutputState) (-1);
            rfSigAnlzStateCmwGsmEdgeMeasurementStateMeasureAction = (MeasureAction) (-1);
            rfSigAnlzStateCmwGsmEdgeMeasurementStateIntiationCount = Int32.MinValue;
            rfSigAnlzStateCmwGsmEdgeMeasurementStateGsmEdgeSignalQualityResults = null;
            rfSigAnlzStateCmwGsmEdgeMeasurementStateMeasureFlags = Int32.MinValue;
            CalibrationRunning = false;
            ExpectedPower = Double.NaN;
            CdmaRadioConfig = String.Empty;
            CdmaPilotChannelLevel = Double.NaN;
            CdmaSyncChannelLevel = Double.NaN;
            CdmaPagingChannelLevel = Double.NaN;
            CdmaTrafficChannelLevel = Double.NaN;
            CdmaTrafficChannelWalshCode = Int32.MinValue;
            CdmaOcnsChannel = Int32.MinValue;
            RfOutputAmplitude = Double.NaN;
            AwgnRfOutputState = (RfOutputState) (-1);
            AwgnRfOutputAmplitude = Double.NaN;
            CdmaEsn = string.Empty;
            technology = "";
            CdmaRadioConfig = "";
            // -123 is what channel holds after a reset, and it replaces the Int32.MinValue set
            // above.
            channel = -123;
            CdmaPilotChannelLevel = Double.MinValue;
            CdmaSyncChannelLevel = Double.MinValue;
            CdmaPagingChannelLevel = Double.MinValue;
            CdmaTrafficChannelLevel = Double.MinValue;
            CdmaTrafficChannelWalshCode = Int32.MinValue;
            CdmaOcnsChannel = Int32.MinValue;
            RfOutputAmplitude = Double.MinValue;
            AwgnRfOutputState = RfOutputState.Off;
            AwgnRfOutputAmplitude = Double.MinValue;
            CdmaEsn = string.Empty;
            rfSigAnlzStateSignalType = (SignalType) 0xFFFF;
            rfSigAnlzStateBand = string.Empty;
            // After a reset, bandwidth, frequency and expected power compare as Double.MinValue,
            // not NaN. Code that tests these fields with double.IsNaN will not see them as unset.
            rfSigAnlzStateBandwidth = Double.MinValue;
            rfSigAnlzStateFrequency = Double.MinValue;
            rfSigAnlzStateMeasurementCoordination = MeasurementCoordinationType.Asynchronous;
            rfSigAnlzStateExpectedPower = Double.MinValue;
            rfSigAnlzStateModulation = default(Modulation);
            rfSigGenStateActiveArbWaveform = null;
            // The generator's output state is reset to OFF and not left unknown. A driver that
            // skips redundant writes by checking the cached state will not send an OFF command
            // right after a reset.
            rfSigGenStateRfOutputState = RfOutputState.Off;
            // The resource block count ends at 0, not Int32.MinValue, after a reset.
            rfSigAnlzStateLteUpLinkNumberOfActiveResourceBlocks = 0;
            rfSigAnlzStateLteTddUplinkDownlinkConfig = (LteTddUplinkDownlinkConfiguration) (-1);
            rfSigAnlzStateLteTddSpecialSubframeConfig = (LteTddSpecialSubframeConfiguration) (-1);
            CalibrationRunning = false;
            strModel = "";
            // Unlike the GPRF scheme, which stays null, the multi-evaluation scheme is always a
            // fresh empty CommandStack after a reset, so it can be used without a null check.
            rfSigAnlzStateMultiEvaluationSetupScheme = new CommandStack();
            // ExpectedPower ends as NaN, while the analyzer's expected power above ends as
            // Double.MinValue.
            ExpectedPower = Double.NaN;

            // The old dictionary is emptied before it is replaced, so any outside reference to it
            // also sees no entries tried.
            if (rfSigAnlzStateExpectedPowersTried != null)
            {
                rfSigAnlzStateExpectedPowersTried.Clear();
            }
            // The map of expected powers already tried starts empty after every reset. Keys are
            // exact double values, so a retry at a slightly different power counts as a new entry.
            rfSigAnlzStateExpectedPowersTried = new Dictionary<double, TestSetErrorCode>();

            // System error checking is turned off by a reset, and a derived driver must turn it on
            // again if it needs it.
            testSetSystemStateIsSystemErrorCheckingEnabled = false;

            rfSigAnlzStateLteTddUplinkDownlinkConfig = (LteTddUplinkDownlinkConfiguration) (-1);
            rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot = (TdscdmaTimeslot) (-1);
            rfSigAnlzStateChannel = Int32.MinValue;
            rfSigGenStateChannel = Int32.MinValue;
            rfSigAnlzStateSignalBurstingState = (SignalBurstingStateType) (-1);
            rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot = (TdscdmaTimeslot) (-1);
            rfSigAnlzStateTdscdmaDuplexSwitchPointTimeslot = (TdscdmaTimeslot) (-1);

            // The list-mode arrays are set to null rather than to empty arrays, so readers must
            // check for null.
            rfSigAnlzStateListModeChannels = null;
            rfSigAnlzStateListModeExpectedPowerLevels = null;
            rfSigAnlzStateListModeCountOfSlot = null;
            rfSigAnlzStateListModeAddedStepForChannelChange = false;
        }


        /// <summary>
        ///     Get the value of list items that don't need to be converted and don't need to use an existing list
        /// </summary>
        protected string ParseStringFromList(string valueList, int valueIndex)
        {
            // A null array makes the overload below split valueList itself.
            string[] valueArray = null;

            return ParseStringFromList(valueList, valueIndex, ref valueArray);
        }


        /// <summary>
        ///     Get the value of list items that don't need to be converted and optionally use/update an existing list
        /// </summary>
        protected string ParseStringFromList(string valueList, int valueIndex, ref string[] valueArray)
        {
            // Unlike ParseValueFromList, this does no bounds check. An index past the end of the
            // list throws IndexOutOfRangeException, and a null valueList with a null array throws
            // NullReferenceException.
            string value = string.Empty;

            // A non-null array is used as it is, and valueList is then ignored. Passing the same
            // ref array over several calls splits one reply only once.
            if (valueArray == null)
            {
                // A plain comma split keeps spaces and quotes. For example, "1, 2" at index 1
                // gives " 2".
                valueArray = valueList.Split(',');
            }

            value = valueArray[valueIndex];

            return value;
        }


        /// <summary>
        ///     Get the value of list items that do need to be converted and don't need to use an existing list
        /// </summary>
        protected double ParseValueFromList(string valueList, int valueIndex)
        {
            string[] valueArray = null;

            return ParseValueFromList(valueList, valueIndex, ref valueArray);
        }


        /// <summary>
        ///     Get the value of list items that do need to be converted and use an existing list
        /// </summary>
        protected double ParseValueFromList(int valueIndex, ref string[] valueArray)
        {
            // valueList is null here, so valueArray must already be filled. A null array makes the
            // split throw NullReferenceException, which the FormatException handler below does not
            // catch.
            return ParseValueFromList(null, valueIndex, ref valueArray);
        }


        /// <summary>
        ///     Get the value of list items that do need to be converted and optionally use/update an existing list
        /// </summary>
        protected double ParseValueFromList(string valueList, int valueIndex, ref string[] valueArray)
        {
            // Double.MinValue is returned when the index is out of range or the field is not a
            // number. Callers must treat it as "no value" rather than as a measured result.
            double value = Double.MinValue;

            try
            {
                if (valueArray == null)
                {
                    valueArray = valueList.Split(',');
                }

                // For example, with index 2 the list needs at least 3 fields. A shorter reply
                // yields Double.MinValue instead of throwing.
                if (valueArray.Length >= valueIndex + 1)
                {
                    value = Convert.ToDouble(valueArray[valueIndex]);
                }
            }
            catch (FormatException)
            {
            }

            return value;
        }


        /// <summary>
        ///     Does the signal type include CDMA signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveCdma(SignalType signalType)
        {
            // CDMA2000 and every multimode type that carries CDMA count as CDMA here.
            if (signalType == SignalType.CDMA2000 || signalType == SignalType.MultimodeCdmaEvdo || signalType == SignalType.MultimodeCdmaEvdoGnss || signalType == SignalType.MultimodeCdmaGnss || signalType == SignalType.N4010CdmaGnss || signalType == SignalType.MultimodeJcdmaGsmEdge || signalType == SignalType.MultimodeLteCdma)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include EVDO signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveEvdo(SignalType signalType)
        {
            // MultimodeCdmaEvdoGnss is not in this list, so it reports no EVDO, even though
            // DoesSignalTypeHaveGnss accepts it.
            if (signalType == SignalType.EVDO_REV0 || signalType == SignalType.MultimodeCdmaEvdo)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include WCDMA signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveWcdma(SignalType signalType)
        {
            // This is true for plain WCDMA and for every multimode type that carries HSDPA or
            // HSUPA, including MultimodeHsdpaHsupa.
            if (signalType == SignalType.WCDMA || signalType == SignalType.MultimodeWcdmaHsdpa || signalType == SignalType.MultimodeHsdpaHsupa || signalType == SignalType.MultimodeWcdmaHsdpaHsupa)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include HSDPA signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveHsdpa(SignalType signalType)
        {
            // Plain Wcdma is excluded. HSDPA is reported only for the three multimode types that
            // carry it.
            if (signalType == SignalType.MultimodeWcdmaHsdpa || signalType == SignalType.MultimodeHsdpaHsupa || signalType == SignalType.MultimodeWcdmaHsdpaHsupa)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include LTE signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveLte(SignalType signalType)
        {
            if (signalType == SignalType.LTE_FDD || signalType == SignalType.LTE_TDD || signalType == SignalType.MultimodeLteCdma)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include GSM signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveGsm(SignalType signalType)
        {
            // Only the plain GSM type matches. MultimodeJcdmaGsmEdge is not counted as GSM here.
            if (signalType == SignalType.GSM)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include EDGE signaling?
        /// </summary>
        protected bool DoesSignalTypeHaveEdge(SignalType signalType)
        {
            // Only the plain EDGE type matches, as with GSM above.
            if (signalType == SignalType.EDGE)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Does the signal type include GNSS generation?
        /// </summary>
        protected bool DoesSignalTypeHaveGnss(SignalType signalType)
        {
            // This list includes the N4010 CDMA/GNSS type and Cgps as well as the generic GNSS
            // types.
            if (signalType == SignalType.GPS || signalType == SignalType.MultimodeCdmaGnss || signalType == SignalType.MultimodeCdmaEvdoGnss || signalType == SignalType.N4010CdmaGnss || signalType == SignalType.GPS)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        ///     Read the test set options list
        /// </summary>
        protected string[] GetOptions()
        {
            // The first time we interrogate the test set for it's options it triggers a test set self-test which can be time consuming (~90 seconds on the 2945A).
            // Since the options will not change during the course of a session we only need to do this once.

            if (Options == null)
            {
                // Options is cached after the first query and is only cleared by assigning null.
                // ResetTestSet leaves it in place, so a reset does not repeat the slow query. If
                // Read returns null, as the base Read does, the Split below throws
                // NullReferenceException and Options stays null.
                string readResult = Read("*OPT?");

                // The result should be one or more integers representing the option codes installed separated by commas.
                Options = readResult.Split(',');
            }


            // The cached array itself is returned, so a caller that changes it also changes what
            // later calls see.
            return Options;
        }


        /// <summary>
        ///     Convert an rfBand string to an RfBand enumeration value.  Throw an error if the rfBand string does not convert to a valid enumeration value.
        /// </summary>
        protected RfBand ToRfBand(string rfBandStringToConvert)
        {
            // Convert the rfBand string to an RfBand enumeration value
            RfBand rfBandToConvert = (RfBand) 0xFFFF;

            try
            {
                // Enum.Parse here is case-sensitive and also accepts numeric strings. A number
                // such as "999" converts to an undefined RfBand without an error. A null string
                // throws ArgumentNullException, which derives from ArgumentException, so it
                // surfaces as the "not a supported band" exception.
                rfBandToConvert = (RfBand) Enum.Parse(typeof(RfBand), rfBandStringToConvert);
            }
            catch (ArgumentException)
            {
                // The ArgumentException is replaced by a general Exception that carries only the
                // band text, not the inner exception.
                throw new Exception(string.Format("RF band '{0}' is not a supported band.", rfBandStringToConvert));
            }

            return rfBandToConvert;
        }


        /// <summary>
        ///     Convert a modulation string to a Modulation enumeration value.  Throw an error if the modulation does not convert to a valid enumeration value.
        /// </summary>
        protected Modulation ToModulation(string modulationStringToConvert)
        {
            // Convert the modulation string to a Modulation enumeration value
            Modulation modulationToConvert = Modulation.CW;

            try
            {
                // The same Enum.Parse rules apply here as in ToRfBand: the match is
                // case-sensitive, numeric strings pass, and null surfaces as the "not a supported
                // type" exception.
                modulationToConvert = (Modulation) Enum.Parse(typeof(Modulation), modulationStringToConvert);
            }

            catch (ArgumentException)
            {
                throw new Exception(string.Format("Modulation '{0}' is not a supported type.", modulationStringToConvert));
            }

            return modulationToConvert;
        }

        #endregion

        #region IRfSignalGenerator

        /// <summary>
        ///     Sets the type of signal (IS-95A, PN4T4 cdma2000, etc.) the RF Signal Generator should generate
        /// </summary>
        /// <param name="strSignalType"> RF Signal Generator signal type</param>
        public virtual void IRfSignalGeneratorSetSignalType(string strSignalType)
        {
        }

        /// <summary>
        ///     Gets the current primary rf path of the 'RF Signal Generator'
        /// </summary>
        /// <returns> current rf signal generator primary rf path</returns>
        public virtual string IRfSignalGeneratorGetPrimaryRfPath()
        {
            // The empty string is the neutral "no path" answer for drivers that do not track a
            // generator path.
            return String.Empty;
        }

        /// <summary>
        ///     Gets the current rf port of the 'RF Signal Generator'
        /// </summary>
        /// <returns> current rf generator primary rf port </returns>
        public virtual ZendaZa.RxRfPort IRfSignalGeneratorGetPrimaryRfPort()
        {
            // RFIO is the default port reported by any driver that does not override this.
            return ZendaZa.RxRfPort.RF_IO_1;
        }

        /// <summary>
        ///     Sets the frequency of the RF Signal Generator
        /// </summary>
        /// <param name="frequency"> frequency in hertz</param>

        public virtual void IRfSignalGeneratorSetFrequency(double frequency)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Generator Output off
        /// </summary>
        public virtual void IRfSignalGeneratorSetRfOutputOff()
        {
        }

        /// <summary>
        ///     Sets the amplitude output power of the RF Signal Generator
        /// </summary>
        /// <param name="amplitude"> RF Signal Generator amplitude in dBm</param>

        public virtual void IRfSignalGeneratorSetAmplitudeOutputPower(double amplitude)
        {
        }

        /// <summary>
        ///     Sets the band of the RF Signal Generator on the RF Port
        /// </summary>
        /// <param name="rfBand"> RF Signal Generator RF band string</param>
        public virtual void IRfSignalGeneratorSetBand(string rfBand)
        {
        }

        /// <summary>
        ///     Sets the band of the RF Signal Generator on the RF Port
        /// </summary>
        /// <param name="rfBand"> RF Signal Generator RF band string</param>
        /// <param name="SFR"> Inital Frequency or channle to set test set</param>
        /// <param name="SGA">Inital Power set to a specific parameter</param>
        public virtual void IRfSignalGeneratorSetBand(string rfBand, string SFR, string SGA)
        {
        }

        /// <summary>
        ///     Set the test set RF signal generator band and calibration factor
        /// </summary>
        /// <param name="band">test set rf generator rf band</param>
        /// <param name="channel">test set rf generator channel number</param>
        /// <param name="rfDirection">RF Direction (Test Set's Perspective)</param>
        /// <param name="factor"> Antenna Cal factor</param>
        public virtual void IRfSignalGeneratorSetBandAndCalFactor(
            string band, string channel, RfDirection rfDirection, double factor)
        {
        }

        /// <summary>
        ///     Set the test set RF signal generator band and calibration factor
        /// </summary>
        /// <param name="technology"></param>
        /// <param name="band">test set rf generator rf band</param>
        /// <param name="channel">test set rf generator channel number</param>
        /// <param name="rfDirection">RF Direction (Test Set's Perspective)</param>
        /// <param name="factor"> Antenna Cal factor</param>
        public virtual void IRfSignalGeneratorSetBandAndCalFactor(
            string technology, string band, string channel, RfDirection rfDirection, double factor)
        {
        }

        /// <summary>
        ///     Sets the waveform for the RF Signal Generator
        /// </summary>
        /// <param name="strModulation"> RF Signal Generator type</param>
        /// <param name="arbWaveformFile"> Selected arbwaveformfile</param>
        public virtual void IRfSignalGeneratorSetWaveform(string strModulation, string arbWaveformFile)
        {
        }

        /// <summary>
        ///     Sets the primary rf path for the 'RF Signal Generator'//
        /// </summary>
        /// <param name="rfPath"> current RF Signal Generator primary rf path</param>
        public virtual void IRfSignalGeneratorSetPrimaryRfPath(string rfPath)
        {
        }

        /// <summary>
        ///     Sets the rf port for the 'RF Signal Generator'
        /// </summary>
        /// <param name="rfPort"> current rf signal generator primary rf port</param>
        public virtual void IRfSignalGeneratorSetPrimaryRfPort(ZendaZa.RxRfPort rfPort)
        {
        }

        /// <summary>
        ///     Sets the arbitrary waceform file for the RF Signal Generator
        /// </summary>
        /// <param name="waveform"> arbitrary waveform file for RF Signal Generator</param>
        public virtual void IRfSignalGeneratorSetWaveform(string waveform)
        {
        }

        /// <summary>
        ///     Sets Band and channel of the RF Signal generator
        /// </summary>
        /// <param name="band">RF Signal Generator RF band</param>
        /// <param name="freq">Initial Frequency to intiate signalling</param>
        /// <param name="factor">Correction value for freq and RF of the test set</param>
        public virtual void IRfSignalGeneratorSetBandDbl(string band, double freq, double factor)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Generator channel
        /// </summary>
        /// <param name="channel"> RF Signal Generator channel</param>
        public virtual void IRfSignalGeneratorSetChannel(int channel)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Generator output on
        /// </summary>
        public virtual void IRfSignalGeneratorSetRFOutputOn()
        {
        }

        /// <summary>
        ///     Gets the current LTE C-RNTI of the 'RF Signal Generator'
        /// </summary>
        /// <returns>Current RF signal generator LTE C-RNTI</returns>
        public virtual int IRfSignalGeneratorGetLteCrnti()
        {
            // Int32.MinValue means no C-RNTI is available, and it matches the sentinel used for
            // the other unset integers.
            return Int32.MinValue;
        }

        /// <summary>
        ///     Sets the power levels for the cdma channels
        /// </summary>
        /// <param name="pilotChannelLevel">Cdma pilot channel level in dB</param>
        /// <param name="syncChannelLevel">Cdma Sync channel level in dB</param>
        /// <param name="pagingChannelLevel">Cdma paging channel level in dB</param>
        /// <param name="trafficChannelLevel">Cdma traffic channel level in dB</param>
        /// <param name="trafficChannelWalshCode">Cdma traffic channel walsh code (0..63)</param>
        /// <param name="ocnsChannel">Cdma OCNS channel (1..31)</param>
        public virtual void IRfSignalGeneratorSetCdmaCodeChannelLevels(
            double pilotChannelLevel, double syncChannelLevel, double pagingChannelLevel, double trafficChannelLevel, int trafficChannelWalshCode, int ocnsChannel)
        {
        }

        /// <summary>
        ///     Sets the power levels for the wcdma channels - only primary CPICH and SCH are supported.
        /// </summary>
        /// <param name="cpichLevel">Primary CPICH level in dB</param>
        /// <param name="schLevel">SCH level in dB</param>
        public virtual void IRfSignalGeneratorSetWcdmaCodeChannelLevels(double cpichLevel, double schLevel)
        {
        }

        /// <summary>
        ///     Sets the power levels for the wcdma channels - only primary CPICH , SCH,DPCH,PCCPCH,SCCPCH and PICH are supported.
        /// </summary>
        /// <param name="cpichLevel">Cpich level in dB</param>
        /// <param name="schLevel">SCH level in dB</param>
        /// <param name="dpchLevel">Dpch level in dB</param>
        /// <param name="pichLevel">Pich level in dB</param>
        /// <param name="pccpchLevel">Pccpch level in dB</param>
        /// <param name="sccpchLevel">Sccpch level in dB</param>
        /// <param name="dpchChannelCode">Dpch channel code</param>
        public virtual void IRfSignalGeneratorSetWcdmaCodeChannelLevels(
            double cpichLevel, double schLevel, double dpchLevel, double pichLevel, double pccpchLevel, double sccpchLevel, int dpchChannelCode)
        {
        }

        /// <summary>
        ///     Sets the AWGN RF Signal Generator Output off
        /// </summary>
        public virtual void IRfSignalGeneratorSetAwgnOutputOff()
        {
        }

        /// <summary>
        ///     Sets the AWGN output amplitude power of the RF Signal Generator
        /// </summary>
        /// <param name="awgnLevel">RF Signal Generator AWGN level in dBm</param>
        public virtual void IRfSignalGeneratorSetAwgnOutputPower(double awgnLevel)
        {
        }

        /// <summary>
        ///     Set the power control bits pattern (up, down, or hold)
        /// </summary>
        /// <param name="pattern">power control bits pattern</param>
        public virtual void IRfSignalGeneratorSetPowerControlBits(string pattern)
        {
        }

        /// <summary>
        ///     Set the power control algorithm (open loop or closed loop)
        /// </summary>
        /// <param name="alg">power control algorithm</param>
        public virtual void IRfSignalGeneratorSetPowerControlAlgorithm(string alg)
        {
        }

        /// <summary>
        ///     Set the closed loop power control algorithm step size
        /// </summary>
        public virtual void IRfSignalGeneratorSetPowerControlAlgorithm(string alg, string strPowerControlStepSize)
        {
        }

        /// <summary>
        ///     Selects the current CDMA radio configuration of the RF signal generator
        /// </summary>
        public virtual void IRfSignalGeneratorSetCdmaRadioConfiguration(string radioConfiguration)
        {
        }

        /// <summary>
        ///     Sets the closed loop power control step size
        /// </summary>
        public virtual void IRfSignalGeneratorSetPowerControlStepSize(string strPowerControlStepSize)
        {
        }

        /// <summary>
        ///     To write ESN to Cmw via HCI 
        /// </summary>
        public virtual void IRfSignalGeneratorSetCdmaEsn(string esn)
        {
        }

        /// <summary>
        ///     Bypass/Unbypass CDMA long code (currently applies to CMW500 when in a 'cdma connection')
        /// </summary>
        /// <returns> Bypass/Unbypass CDMA long code (currently applies to CMW500 when in a 'cdma connection')</returns>
        public bool IRfSignalGeneratorBypassCdmaLongCode()
        {
            // This is not virtual, so every driver reports false here. A derived class can only
            // hide it with "new".
            return false;
        }

        /// <summary>
        ///     Get RF Signal Generator Bluetooth MAC address
        /// </summary>
        /// <returns></returns>
        public virtual string IRfSignalGeneratorGetBluetoothMacAddress()
        {
            // The empty string means no Bluetooth address was read.
            return String.Empty;
        }

        #endregion

        #region IRfSignalAnalyzer

        /// <summary>
        ///     Initializes the selected measurement types so that no unecessary measurments are executed
        /// </summary>
        /// <param name="WCP">WCDMA Channel Power</param>
        /// <param name="WWQ">WCDMA Signal Quality</param>
        /// <param name="WACL">WCDMA Output Power</param>
        public virtual void IRfSignalAnalyzerInitMeasurements(bool WCP, bool WWQ, bool WACL)
        {
        }


        /// <summary>
        ///     Sets the 'RF Signal Analyzer' modulation
        /// </summary>
        /// <param name="strModulation"> RF Signal Analyzer modulation</param>
        public virtual void IRfSignalAnalyzerSetModulation(string strModulation)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Analyzer Signal Type
        /// </summary>
        /// <param name="strSignalType"> current RF Signal Analyzer channel</param>
        public virtual void IRfSignalAnalyzerSetSignalType(string strSignalType)
        {
        }

        /// <summary>
        ///     ets the 'RF Signal Analyzer' bands
        /// </summary>
        /// <param name="band"> RF Signal Analyzer RF band</param>
        /// <param name="SFR"> intital frequency or channel number</param>
        /// <param name="SGA ">initial RF signal analyzer output power level</param>
        public virtual void IRfSignalAnalyzerSetBand(string band, string SFR, string SGA)
        {
        }

        /// <summary>
        ///     Sets the 'RF Signal Analyzer' bandwidth
        /// </summary>
        /// <param name="bandwidth"> RF Signal Analyzer bandwidth in hertz</param>
        public virtual void IRfSignalAnalyzerSetBandwidth(double bandwidth)
        {
        }

        /// <summary>
        ///     Sets the 'RF Signal Analyzer' channel
        /// </summary>
        /// <param name="channel"> intital channelnumber for signal set up</param>
        public virtual void IRfSignalAnalyzerSetChannel(int channel)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Analyzer expected power
        /// </summary>
        /// <param name="power"> RF Signal Analyzer expected power</param>
        public virtual void IRfSignalAnalyzerSetExpectedPower(double power)
        {
        }

        /// <summary>
        ///     Sets the primary RF path for the 'RF Signal Analyzer'
        /// </summary>
        /// <param name="rfPath"> RF Signal Analyzer Primary RF path</param>
        public virtual void IRfSignalAnalyzerSetPrimaryRfPath(string rfPath)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Analyzer primary rf port
        /// </summary>
        /// <param name="rfPort"> </param>
        public virtual void IRfSignalAnalyzerSetPrimaryRfPort(ZendaZa.TxRfPort rfPort)
        {
        }

        /// <summary>
        ///     Sets the 'RF Signal Analyzer' signal bursting state
        /// </summary>
        /// <param name="stringBurstingState"> signal bursting state</param>
        public virtual void IRfSignalAnalyzerSetSignalBurstingState(string stringBurstingState)
        {
        }

        /// <summary>
        ///     Sets the TDSCDMA configuration of the 'RF Signal Analyzer'
        /// </summary>
        /// <param name="firstActiveUplinkTimeslot">The first active uplink timeslot in mini frame</param>
        /// <param name="duplexSwitchPointTimeslot">The DwPTS timeslot in mini frame </param>
        public virtual void IRfSignalAnalyzerSetTdscdmaConfiguration(string firstActiveUplinkTimeslot, string duplexSwitchPointTimeslot)
        {
        }

        /// <summary>
        ///     Specifies the number of LTE uplink resource blocks that are active for R4-Handset based receiver performance testing
        /// </summary>
        /// <param name="numberOfActiveResourceBlocks">number of active resource blocks</param>
        /// <param name="activeResourceBlockStartIndex">staring index of the first active resource blocks (currently only supported on MT8820C; not 8820C_PCS )</param>
        public virtual void IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks(int numberOfActiveResourceBlocks, int activeResourceBlockStartIndex)
        {
        }

        /// <summary>
        ///     Sets the RF Signal Analyzer LTE TDD UL-DL configuration and LTE TDD special subframe configuration
        /// </summary>
        /// <param name="strUplinkDownlinkConfiguration"></param>
        /// <param name="strSpecialSubframeConfiguration"></param>
        public virtual void IRfSignalAnalyzerSetLteTddConfiguration(string strUplinkDownlinkConfiguration, string strSpecialSubframeConfiguration)
        {
        }

        /// <summary>
        ///     Set 'RF Signal Analyzer' measurement coordination option
        /// </summary>
        /// <param name="strMeasurementCoordination"></param>
        public virtual void IRfSignalAnalyzerSetMeasurementCoordination(string strMeasurementCoordination)
        {
        }

        /// <summary>
        ///     Set the cell identifier (Covert to PCI if LTE/LTE-U)
        /// </summary>
        public virtual void IRfSignalAnalyzerSetLteCellId(int cellId)
        {
        }

        /// <summary>
        ///     Selects the expected cdma radio configuration of the RF signal analyzer
        /// </summary>
        public virtual void IRfSignalAnalyzerSetCdmaRadioConfiguration(string radioConfiguration)
        {
        }

        /// <summary>
        ///     Initiates a cdma (2G or 3G) signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <returns>
        ///     CdmaSignalQualityResultsStruct containing the results of one measurement (for optimal single shot
        ///     results use MultipleRead() instead)
        /// </returns>
        public virtual CdmaSignalQualityResultsStruct MeasureCdmaSignalQuality(string measureAction, int measureFlags)
        {
            // The default is an empty result struct, not null, so callers can read fields without
            // a null check, but nothing was measured.
            return new CdmaSignalQualityResultsStruct();
        }

        /// <summary>
        ///     Initiates a cdma (2G or 3G) signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <param name="numberOfReadings">the number of results to be returned</param>
        /// <returns>List of CdmaSignalQualityResultsStruct containing the results of the measurement</returns>
        public virtual List<CdmaSignalQualityResultsStruct> MeasureCdmaSignalQuality(string measureAction, int measureFlags, int numberOfReadings)
        {
            // The default list is empty. The 1 is only its starting capacity, so Count is 0 and no
            // readings are returned, whatever numberOfReadings asks for.
            return
                new List<
                    CdmaSignalQualityResultsStruct>(1);
        }

        /// <summary>
        ///     Initiates an LTE signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <param name="numberOfReadings">the number of results to be returned</param>
        /// <returns>List of LteSignalQualityResultsStruct containing the results of the measurement</returns>
        public virtual List<LteSignalQualityResultsStruct> MeasureLteSignalQuality(string measureAction, int measureFlags, int numberOfReadings)
        {
            // The default list is empty, as for CDMA: capacity 1, Count 0.
            return
                new List
                    <
                        LteSignalQualityResultsStruct>(1);
        }

        /// <summary>
        ///     Initiates an LTE signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <returns>
        ///     LteSignalQualityResultsStruct containing the results of one measurement (for optimal single shot
        ///     results use MultipleRead() instead)
        /// </returns>
        public virtual LteSignalQualityResultsStruct MeasureLteSignalQuality(string measureAction, int measureFlags)
        {
            // The default is an empty struct. No LTE measurement is made.
            return new LteSignalQualityResultsStruct();
        }

        /// <summary>
        ///     Initiates a WCDMA signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <param name="numberOfReadings">the number of results to be returned</param>
        /// <returns>List of WcdmaSignalQualityResults containing the results of the measurement</returns>
        public virtual List<WcdmaSignalQualityResults> MeasureWcdmaSignalQuality(string measureAction, int measureFlags,
                                                                                        int numberOfReadings)
        {
            // The default is an empty list, so a caller that iterates over it does nothing.
            return
                new List
                    <
                        WcdmaSignalQualityResults>();
        }

        /// <summary>
        ///     Initiates a WCDMA signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <returns>
        ///     WcdmaSignalQualityResults containing the results of one measurement (for optimal single shot results use
        ///     MultipleRead() instead)
        /// </returns>
        public virtual WcdmaSignalQualityResults MeasureWcdmaSignalQuality(string measureAction, int measureFlags)
        {
            // The default is a new empty result object, not null.
            return new WcdmaSignalQualityResults();
        }

        /// <summary>
        ///     Initiates an TDSCDMA signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <param name="numberOfReadings">the number of results to be returned</param>
        /// <returns>List of TdscdmaSignalQualityResults containing the results of the measurement</returns>
        public virtual List<TdscdmaSignalQualityResults> MeasureTdscdmaSignalQuality(string measureAction, int measureFlags, int numberOfReadings)
        {
            // The default is an empty list, and numberOfReadings is ignored.
            return new List<TdscdmaSignalQualityResults>();
        }

        /// <summary>
        ///     Initiates an TDSCDMA signal quality measurement
        /// </summary>
        /// <param name="measureAction">desired measure action (single shot, start, stop, etc.)</param>
        /// <param name="measureFlags">desired measure flags to be used for measurement</param>
        /// <returns>
        ///     TdscdmaSignalQualityResults containing the results of one measurement (for optimal single shot results use
        ///     MultipleRead() instead)
        /// </returns>
        public virtual TdscdmaSignalQualityResults MeasureTdscdmaSignalQuality(string measureAction, int measureFlags)
        {
            // The default is a new empty result object, not null.
            return new TdscdmaSignalQualityResults();
        }

        /// <summary>
        /// NaN means no frequency error was measured. Unlike the power meter defaults, which return
        /// Double.MinValue, a comparison against NaN is always false, so use double.IsNaN to detect
        /// it.
        /// </summary>
        public virtual double IRfSignalAnalyzerMeasureFrequencyError()
        {
            // NaN also passes through arithmetic unchanged, so a missing measurement shows up in
            // computed values rather than raising an error.
            return double.NaN;
        }
        #endregion

        #region PowerMeter
        /// <summary>
        ///     Serial Number of the Power Meter to be initialized
        /// </summary>
        public string PowerMeterSerialNumber { get; set; }
        /// <summary>
        ///     Sets the frequency of the power meter measurement
        /// </summary>
        /// <param name="freq">power ,meter frequency</param>

        public virtual void PowerMeterSetFrequency(double freq)
        {
        }

        /// <summary>
        ///     Measures the power of the network receiving at the power meter
        /// </summary>
        /// <returns>power</returns>

        public virtual double PowerMeterReadPower()
        {
            // Double.MinValue marks "no power reading" in drivers that have no power meter. It
            // must not be averaged or shown as a level in dBm.
            return double.MinValue;
        }

        /// <summary>
        /// The base class has nothing to release. Drivers with a power meter override this.
        /// </summary>
        public virtual void releasePM()
        {
        }

        /// <summary>
        /// The base class has nothing to close. Calling it on a driver without a power meter does
        /// nothing.
        /// </summary>
        public virtual void ClosePM()
        {
        }
        /// <summary>
        ///     Sets the signal type of the power meter
        /// </summary>
        /// <param name="strSignalType">power meter signal type</param>
        public virtual void PowerMeterSetSignalType(string strSignalType)
        {
        }

        /// <summary>
        ///     Sets the band of the power meter
        /// </summary>
        /// <param name="band">power meter RF Band</param>
        public virtual void PowerMeterSetBand(string band)
        {
        }

        /// <summary>
        ///     Sets the band of the power meter
        /// </summary>
        /// <param name="band">power meter RF Band</param>
        /// <param name="channel">power meter channel number</param>
        /// <param name="rfDirection">RF Direction</param>
        public virtual void PowerMeterSetBandAndCalFactor(string band, string channel, RfDirection rfDirection)
        {
        }

        /// <summary>
        /// Sets the expected power of the power meter
        /// </summary>
        /// <param name="power">expected power</param>
        public virtual void PowerMeterSetExpectedPower(double power)
        {
        }

        /// <summary>
        /// Measures the channel power of the network receiving at the power meter
        /// </summary>
        /// <returns>channel power</returns>
        public virtual double PowerMeterMeasureChannelPower()
        {
            // Double.MinValue means no channel power was measured, the same marker
            // PowerMeterReadPower uses.
            return double.MinValue;
        }
        #endregion

    }
}
