/*
 * Drives a CMW500-type test set by sending newline-terminated text commands over either a raw TCP
 * socket or a VISA session, chosen by bUseTcpipDirectConnection. Every Write, Read, Query and
 * ReadOPC first calls CheckInit, so the connection is opened lazily on the first command and
 * reused afterwards. Higher-level helpers build on these primitives: WriteWithOpcVerify pairs a
 * command with an *OPC? check, and ResetTestSet resets the instrument and then caches the
 * expected-power limits for each supported standard. Installed options are queried once and cached
 * in fields. RF frequency-correction tables are created, activated and deleted per port and
 * direction through the FDCorrection commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Pritatro.NexTestEquipment.TestSet;
using Moto;
using System.Net.Sockets;
using System.Net;
using ZendaZa;

namespace BriveDor
{
    public partial class TestSetCMW500 : TestSet, ZendaZa.ITestSetCMW500, ZendaZa.IPowerMeter, ZendaZa.IRfSignalGenerator, ZendaZa.IRfSignalAnalyzer
    {
        /// <summary>
        /// Uses the runtime type's full name, so a subclass logs under its own name rather than
        /// this class's.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        /// <summary>
        /// Created and connected only by Init, and only on the TCP path. Write, Read, Query,
        /// ReadOPC and readLine all use this one connection.
        /// </summary>
        private Socket tcpSocket;

        /// <summary>
        /// These support flags are static, so every instance of this class shares them.
        /// </summary>
        public static bool IsCdmaTestingSupported;
        public static bool IsWcdmaTestingSupported;
        public static bool IsGsmTestingSupported;
        public static bool IsLteFddTestingSupported;
        public static bool IsLteTddTestingSupported;
        public static bool IsWimaxTestingSupported;
        public static bool IsTdscdmaTestingSupported;
        public static bool IsTdscdmaHspaTestingSupported;
        public static bool IsWlanTestingSupported;

        /// <summary>
        /// Sends one command and expects no reply. CheckInit runs first, so the very first call
        /// also opens the connection. Any failure is logged and rethrown as a plain Exception that
        /// keeps only the message, not the original type or stack trace.
        /// </summary>
        public override void Write(string strOutput)
        {
            CheckInit();
            try
            {
                Console.WriteLine(ReplaceCommonEscapeSequences(strOutput) + Environment.NewLine);  // Log the command to be sent with proper escape sequences; use Console for normal text output (do not use Debug as that is for debug, or warning, etc.)
                Log.Debug(TAG, "Cmd  to Write: " + ReplaceCommonEscapeSequences(strOutput));
                // Both transports get the same "\n" terminator appended here, so callers pass
                // commands without one.
                if (bUseTcpipDirectConnection)
                {
                    tcpSocket.Send(System.Text.Encoding.ASCII.GetBytes(strOutput + "\n"));
                }
                else
                {
                    VisaCommInterface.VisaCommInterface.Write(strOutput + "\n");
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.Message);
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Sends a command and returns the single response. Unlike Write, failures do not
        /// propagate: the exception is logged with its stack trace and the caller receives an empty
        /// string, so callers that parse the result see "" on any transport error.
        /// </summary>
        public override string Read(string strOutput)
        {
            CheckInit();
            string strResult = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + Environment.NewLine); // Log the command to be sent with proper escape sequences; use Console for normal text output (do not use Debug as that is for debug, or warning, etc.)
                Log.Debug(TAG, "device.Read: " + ReplaceCommonEscapeSequences(strOutput));

                if (bUseTcpipDirectConnection)
                {
                    tcpSocket.Send(System.Text.Encoding.ASCII.GetBytes(strOutput + "\n"));
                    // The reply is whatever one socket Receive delivers, read by readLine with its
                    // 5 s timeout.
                    strResult = readLine();
                }
                else
                {
                    strResult = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");
                }

                Log.Debug(TAG, "device.Read: " + ReplaceCommonEscapeSequences(strResult));
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Follows the same send, receive and log path as Read(string), and returns "" on failure
        /// in the same way.
        /// </summary>
        public override string Read(string strOutput, int delayInMilliSeconds)
        {
            CheckInit();
            string strResult = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + Environment.NewLine); // Log the command to be sent with proper escape sequences; use Console for normal text output (do not use Debug as that is for debug, or warning, etc.)
                Log.Debug(TAG, "Cmd for Read: " + ReplaceCommonEscapeSequences(strOutput));
                if (bUseTcpipDirectConnection)
                {
                    tcpSocket.Send(System.Text.Encoding.ASCII.GetBytes(strOutput + "\n"));
                    strResult = readLine();
                }
                else
                {
                    strResult = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");
                }
                Log.Debug(TAG, "Response of Read: " + ReplaceCommonEscapeSequences(strResult));
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Public counterpart of Read with the same transport and error handling. It is the form
        /// the option, device and expected-power queries in this class go through.
        /// </summary>
        public string Query(string strOutput)
        {
            CheckInit();
            string strResult = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + Environment.NewLine); // Log the command to be sent with proper escape sequences; use Console for normal text output (do not use Debug as that is for debug, or warning, etc.)
                Log.Debug(TAG, "Cmd for Query: " + ReplaceCommonEscapeSequences(strOutput));

                if (bUseTcpipDirectConnection)
                {
                    tcpSocket.Send(System.Text.Encoding.ASCII.GetBytes(strOutput + "\n"));
                    strResult = readLine();
                }
                else
                {
                    strResult = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");
                }
                Log.Debug(TAG, "Response of Query: " + ReplaceCommonEscapeSequences(strResult));
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strResult;
        }
        
        // An overloaded Query() method which has a parameter not implemented using possible error code from a different platform.
        public string Query(string strOutput, int errorCode)
        {
            return Query(strOutput);
        }

        /// <summary>
        /// Asks *OPC? and expects a response containing "1". The exception raised for a missing "1"
        /// is caught by this method's own catch, so it only reaches the error log. Callers always
        /// get the raw response string back, or "" if the transport failed.
        /// </summary>
        public override string ReadOPC()
        {
            CheckInit();
            string strResult = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences("*OPC?") + Environment.NewLine); // Log the command to be sent with proper escape sequences; use Console for normal text output (do not use Debug as that is for debug, or warning, etc.)
                if (bUseTcpipDirectConnection)
                {
                    tcpSocket.Send(System.Text.Encoding.ASCII.GetBytes("*OPC?\n"));
                    strResult = readLine();
                }
                else
                {
                    strResult = VisaCommInterface.VisaCommInterface.Query("*OPC?");
                }
                Console.WriteLine(InsertCommonEscapeSequences(strResult) + Environment.NewLine);
                // Debug.Assert is compiled only into DEBUG builds, so release builds rely on the
                // explicit Contains check below.
                Debug.Assert(strResult.Contains("1"), "*OPC? command is not completed, or operation is not successful");
                Log.Debug(TAG, "ReadOPC response: " + ReplaceCommonEscapeSequences(strResult));
                if (!strResult.Contains("1"))
                {
                    Log.Debug(TAG, "OPC didn't return 1!");
                    throw new Exception("OPC didn't return 1!");
                }
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Performs a single blocking Receive into a 16384-byte buffer with a 5000 ms timeout and
        /// decodes exactly the bytes that call delivered as ASCII. If nothing arrives in time,
        /// Receive throws a SocketException, which the calling Read, Query or ReadOPC catches and
        /// turns into an empty result.
        /// </summary>
        string readLine()
        {
            byte[] responseBuffer = new byte[16384];
            tcpSocket.ReceiveTimeout = 5000;
            int countGot = tcpSocket.Receive(responseBuffer);
            return System.Text.Encoding.ASCII.GetString(responseBuffer, 0, countGot);
        }

        private string ArbWaveformDirectory { get; set; }

        /// <summary>
        /// Identifies this driver as the CMW500 test-set type.
        /// </summary>
        public override ZendaZa.TestSetType Type
        {
            get { return ZendaZa.TestSetType.CMW500; }
        }

        /// <summary>
        /// Initial capacity of 25; filled in the constructor by AssignArbWaveformMap.
        /// </summary>
        private Dictionary<string, ArbWaveform> ArbWaveformMap = new Dictionary<string, ArbWaveform>(25);

        /// <summary>
        /// int.MinValue marks "not yet queried" for the instrument number and the total-instruments
        /// count. Once a real value is stored, it is never queried again.
        /// </summary>
        int systemState_InstrumentNumber = int.MinValue;
        /// <summary>
        /// Null until GetInstalledOptionsInformation fills it; GetOptions uses the null check to
        /// decide whether to query.
        /// </summary>
        string[] testSetSystemState_Options;
        int testSetSystemState_TotalInstrumentsSupported = int.MinValue;

        /// <summary>
        /// No connection is made here. The socket or VISA session is opened on the first command
        /// through CheckInit.
        /// </summary>
        public TestSetCMW500()
        {
            AssignArbWaveformMap();
        }

        /// <summary>
        /// Queries *DEV? on first use and caches the result. If the response is "" or not numeric,
        /// Convert.ToInt32 throws FormatException before the field is set, so the sentinel remains
        /// and the next call queries again.
        /// </summary>
        private int GetInstrumentNumber()
        {
            if (systemState_InstrumentNumber == int.MinValue)
            {
                string response = Query("*DEV?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                systemState_InstrumentNumber = Convert.ToInt32(response);
            }
            return systemState_InstrumentNumber;
        }

        /// <summary>
        /// Counts the cached options that equal "H100", "H100A" or "H100D" exactly,
        /// case-sensitively. For example, options {"H100", "H100A", "KB036"} give 2. A result of 0
        /// is also cached, because only int.MinValue triggers a recount.
        /// </summary>
        private int GetTotalInstrumentsSupported()
        {
            int testSetSystemState_TotalInstrumentsOfStandardTypeSupported = 0;
            if (testSetSystemState_TotalInstrumentsSupported == int.MinValue)
            {
                string[] installedOptions = GetOptions();
                foreach (string installedOption in installedOptions)
                {
                    if (installedOption == "H100" || installedOption == "H100A" || installedOption == "H100D")
                    {
                        testSetSystemState_TotalInstrumentsOfStandardTypeSupported += 1;
                    }
                }
                testSetSystemState_TotalInstrumentsSupported = testSetSystemState_TotalInstrumentsOfStandardTypeSupported;
            }
            return testSetSystemState_TotalInstrumentsSupported;
        }

        /// <summary>
        /// Lazily loads the combined option array the first time it is needed and returns the
        /// cached array afterwards.
        /// </summary>
        private string[] GetOptions()
        {
            if (testSetSystemState_Options == null)
            {
                GetInstalledOptionsInformation();
            }
            return testSetSystemState_Options;
        }

        /// <summary>
        /// The init flag is set only after Init returns without throwing, so a failed Init is
        /// attempted again on the next command. The log line is written on every call, including
        /// calls from each Write and Read.
        /// </summary>
        void CheckInit()
        {
            Log.Info(TAG, "TestSet already Init?" + init);
            if (!init)
            {
                Init();
                init = true;
            }
        }

        /// <summary>
        /// Resolves the resource descriptor from the address, interface type and transport flag. An
        /// empty descriptor stops initialization with an exception, even on the TCP path, which
        /// itself connects using InstrumentAddress directly.
        /// </summary>
        void Init()
        {
            Log.Info(TAG, "Start to init test set...");
            string testSetResourceDescriptor = string.Empty;
            testSetResourceDescriptor =
                DetermineTestSetRemoteControlResourceDescriptor(InstrumentAddress, TestSetControlInterfaceType, bUseTcpipDirectConnection);

            if (testSetResourceDescriptor == string.Empty)
            {
                string exceptionMsg = "testSetResourceDescriptor is empty, can't initialize test set";
                Log.Info(TAG, exceptionMsg);
                throw new Exception(exceptionMsg);
            }

            if (bUseTcpipDirectConnection)
            {
                Log.Info(TAG, "Use TCP IP Raw connection without install any VISA driver...");
                int port = 5025;
                // IPAddress.Parse requires InstrumentAddress to be a literal IP address; a host
                // name throws FormatException here.
                IPEndPoint testSetIpEndPoint = new IPEndPoint(IPAddress.Parse(InstrumentAddress), port);
                // The socket is created and connected once per object; later Init calls reuse it.
                if (tcpSocket == null)
                {
                    tcpSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                    System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    // Blocking mode makes Send and Receive wait, which readLine's ReceiveTimeout
                    // then bounds.
                    tcpSocket.Blocking = true;
                    try
                    {
                        // A socket created just above is not yet connected, so this always
                        // connects in practice.
                        if (!tcpSocket.Connected)
                            tcpSocket.Connect(testSetIpEndPoint);
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        Console.WriteLine("Unable to connect to server.");
                        tcpSocket.Close();
                        tcpSocket = null; // so that the next Init, which CheckInit retries, connects again
                        // The message carries the address and port so the failing endpoint shows
                        // in the exception.
                        throw new System.ApplicationException("Instrument at " + InstrumentAddress + ":" + port + " is not connected");
                    }
                }
                Log.Info(TAG, "TCP IP Raw connection done!");
            }
            else
            {
                // On the VISA path, each successful Init opens a session with the resolved
                // descriptor.
                Log.Info(TAG, "Use VISA to control instruement...");
                VisaCommInterface.VisaCommInterface.OpenSession(testSetResourceDescriptor);
                Log.Info(TAG, "Create VISA instance done!");
            }
            Log.Info(TAG, "Init test set done!");
        }

        /// <summary>
        /// A timeout of -1 means the *OPC? response is checked once with no polling.
        /// </summary>
        protected void WriteWithOpcVerify(String dataToWrite, int errorCode)
        {
            WriteWithOpcVerify(dataToWrite, errorCode, -1);
        }

        /// <summary>
        /// Writes the command, then checks *OPC? for exactly "1" after trimming. With a timeout it
        /// polls every 50 ms, sending *CLS after each mismatch, until "1" arrives or the timeout in
        /// milliseconds elapses. A final mismatch is logged and thrown as a TestSetException with
        /// errorCode.
        /// </summary>
        protected void WriteWithOpcVerify(String initialDataToWrite, int errorCode, int timeout)
        {
            // The trailing TraceEventType argument is only formatted into the log text as
            // "Information".
            Log.Info(TAG, string.Format("WriteWithOpcVerify with data:{0},timeout:{1},{2}", initialDataToWrite, timeout, System.Diagnostics.TraceEventType.Information));
            string strOpcResponse = string.Empty;
            string expectedResponse = "1";

            Write(initialDataToWrite);
            // The response is trimmed before comparison. A failed Query returns "", which counts
            // as a mismatch and leads to polling or the exception.
            strOpcResponse = (Query("*OPC?")).Trim();
            Log.Info(TAG, "Response of Query:" + strOpcResponse);
            
            // Polling starts only when the first answer is not "1" and a timeout was given. The
            // stopwatch starts after that first check. For example, with a 1000 ms timeout, the
            // loop sleeps 50 ms, re-queries, sends *CLS on each mismatch, and stops once 1000 ms
            // have elapsed at the loop test.
            if ((string.Compare(strOpcResponse,expectedResponse) != 0) && timeout != -1)
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                do
                {
                    System.Threading.Thread.Sleep(50);
                    strOpcResponse = (Query("*OPC?")).Trim();
                    Log.Info(TAG, "Response of Query:" + strOpcResponse);
                    if (string.Compare(strOpcResponse, expectedResponse) == 0)
                    {
                        break;
                    }
                    else
                    {
                        Log.Info(TAG, "Response doesn't match expected value, clear error and try again.");
                        // Each mismatch clears the status before the next poll, so an error state
                        // left by a failed poll does not carry into the following *OPC? query.
                        Write("*CLS");
                    }
                }
                while (stopWatch.ElapsedMilliseconds < timeout);
            }
            Log.Info(TAG, string.Format("WriteWithOpcVerify response:{0},{1}", strOpcResponse, System.Diagnostics.TraceEventType.Information));
            // Reached both after a single check and after the loop; whatever the last response was
            // decides success.
            if (strOpcResponse != expectedResponse)
            {
                Write("*CLS"); //it may still in error state 
                string strErrorMsg = string.Format("{0},{1},{2}", strOpcResponse, "*OPC? response indicates operation did not complete successfully", System.Diagnostics.TraceEventType.Error);
                Log.Error(TAG, strErrorMsg);
                // The int errorCode is cast back to TestSetErrorCode, so callers pass values of
                // that enum cast to int.
                throw new TestSetException((TestSetErrorCode)errorCode, strErrorMsg, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// Sends *CLS to clear the instrument's status and error queue; the log line uses the
        /// "System" tag rather than TAG.
        /// </summary>
        protected void ClearSystemErrors()
        {
            Log.Debug("System", "Clearing system errors... " + TraceEventType.Information.ToString());
            Write("*CLS");
        }

        protected void Clear()
        {
            ClearSystemErrors();
        }

        /// <summary>
        /// Reads one entry from SYST:ERR? and uses its first list field as the error number. For
        /// example, "0,\"No error\"" passes, while "-113,\"Undefined header\"" throws
        /// TestSetException with the given code and the full response text.
        /// </summary>
        protected void CheckForSystemError(String taskExecuted, TestSetErrorCode errorCodeToThrowOnSystemError)
        {
            String errorStatus = Read("SYST:ERR?");
            if ((int)ParseValueFromList(errorStatus, 0) != 0)
            { 
                throw new TestSetException(errorCodeToThrowOnSystemError, taskExecuted + " error: " + errorStatus, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Per-standard expected-power limits read back from the analyzer, filled by
        /// SetMaxMinExpectedPower during ResetTestSet.
        /// </summary>
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForWcdma { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForWcdma { get; set; }
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForLte { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForLte { get; set; }
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForCdma { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForCdma { get; set; }
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGsm { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGsm { get; set; }
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForTdscdma { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForTdscdma { get; set; }
        double rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGprf { get; set; }
        double rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGprf { get; set; }

        /// <summary>
        /// Order matters: the instrument is reset and cleared, the reference source is set to
        /// internal, and ReadOPC waits for completion. Support detection then runs before
        /// SetMaxMinExpectedPower, which gates each standard on IsTestingSupported.
        /// </summary>
        public override void ResetTestSet()
        {
            base.ResetTestSet();
            Write("*RST");
            Write("*CLS");
            Write("SYST:REF:FREQ:SOUR INT");
            string tmpResult = Read("SYST:COMM:NET:DHCP?");
            tmpResult = Read("SENS:BASE:REF:FREQ:LOCK?");
            ReadOPC();
            DetermineWhatTestingIsSupported();
            SetMaxMinExpectedPower();
        }

        /// <summary>
        /// For each supported standard, sets the expected power to MAX and reads it back as the
        /// maximum, then sets MIN and reads that back as the minimum. Each standard's analyzer
        /// setting is therefore left at its minimum. A failure in any step falls back to the fixed
        /// pair of 55 and -55 for that standard only.
        /// </summary>
        private void SetMaxMinExpectedPower()
        {
            string minResponse = string.Empty;
            if (IsTestingSupported(SignalType.GSM))
            {
                try
                {
                    // WriteWithOpcVerify with no timeout checks *OPC? once, and a mismatch throws
                    // TestSetException into the catch below.
                    WriteWithOpcVerify("CONF:GSM:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:GSM:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGsm = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:GSM:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:GSM:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGsm = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    // Both limits of this standard are replaced, even if the maximum had already
                    // been read successfully before the failure.
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGsm = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGsm = -55;
                }
            }
            if (IsTestingSupported(SignalType.WCDMA))
            {
                try
                {
                    WriteWithOpcVerify("CONF:WCDM:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:WCDM:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForWcdma = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:WCDM:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:WCDM:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForWcdma = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForWcdma = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForWcdma = -55;
                }

            }
            if (IsTestingSupported(SignalType.CDMA))
            {
                try
                {
                    WriteWithOpcVerify("CONF:CDMA:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:CDMA:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForCdma = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:CDMA:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:CDMA:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForCdma = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForCdma = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForCdma = -55;
                }
            }
            // LTE FDD and LTE TDD share a single limit pair, read once if either is supported.
            if (IsTestingSupported(SignalType.LTE_FDD) || IsTestingSupported(SignalType.LTE_TDD))
            {
                try
                {
                    WriteWithOpcVerify("CONF:LTE:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:LTE:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForLte = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:LTE:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:LTE:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForLte = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForLte = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForLte = -55;
                }
            }
            // General-purpose RF limits are read through the GPRF measurement in the same
            // MAX-then-MIN sequence.
            if (IsTestingSupported(SignalType.GENERAL_PURPOSE))
            {
                try
                {
                    WriteWithOpcVerify("CONF:GPRF:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:GPRF:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGprf = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:GPRF:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:GPRF:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGprf = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForGprf = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForGprf = -55;
                }
            }
            if (IsTestingSupported(SignalType.TD_SCDMA))
            {
                try
                {
                    WriteWithOpcVerify("CONF:TDSC:MEAS:RFS:ENP MAX", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:TDSC:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForTdscdma = Convert.ToDouble(minResponse);
                    WriteWithOpcVerify("CONF:TDSC:MEAS:RFS:ENP MIN", (int)TestSetErrorCode.SetRfSignalAnalyzerFrequencyFailed);
                    minResponse = Query("CONF:TDSC:MEAS:RFS:ENP?", (int)TestSetErrorCode.SystemErrorQueryFailure);
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForTdscdma = Convert.ToDouble(minResponse);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                    Log.Error(TAG, e.StackTrace);
                    Log.Error(TAG, "The issue is properly caused by CWM Firmware version is higher than 3.5.40.");
                    rfSigAnlzStateMaximumAllowedExpectedPowerWithoutUserMarginForTdscdma = 55;
                    rfSigAnlzStateMinimumAllowedExpectedPowerWithoutUserMarginForTdscdma = -55;
                }
            }
        }

        /// <summary>
        /// Each *List string keeps the raw query response; the matching List&lt;string&gt; fields
        /// hold the parsed form for the three lists that get parsed.
        /// </summary>
        public string testSetSystemState_ValidSoftwareOptionsList { get; set; }
        public List<string> testSetSystemState_ValidSoftwareOptions;
        public string testSetSystemState_InstalledHardwareOptionsList { get; set; }
        public string testSetSystemState_InstalledOptionsList { get; set; }
        public string testSetSystemState_InstalledSoftwareOptionsList { get; set; }
        public string testSetSystemState_FunctionalHardwareOptionsList { get; set; }
        public List<string> testSetSystemState_FunctionalHardwareOptions;
        public string testSetSystemState_FunctionalFirmwareApplicationsList { get; set; }
        public List<string> testSetSystemState_FunctionalFirmwareApplications;
        public string testSetSystemState_InstalledFirmwareApplicationsList { get; set; }
        public string testSetSystemState_InstalledSoftwarePackagesList { get; set; }
        public string testSetSystemState_OptionsVersionList { get; set; }

        /// <summary>
        /// Runs nine option queries, stores each raw response and logs it. Only the valid software
        /// options, functional hardware options and functional firmware applications are parsed
        /// into lists. The cached option array is built from valid software options followed by
        /// functional hardware options, in that order.
        /// </summary>
        void GetInstalledOptionsInformation()
        {
            //Get the installed options.  
            testSetSystemState_InstalledOptionsList = Query("SYSTem:BASE:OPTion:LIST? ALL", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of all installed options: {0}", testSetSystemState_InstalledOptionsList), TraceEventType.Start);

            testSetSystemState_InstalledSoftwareOptionsList = Query("SYSTem:BASE:OPTion:LIST? SWOPtion", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of installed SOFTWARE options: {0}", testSetSystemState_InstalledSoftwareOptionsList), TraceEventType.Start);

            testSetSystemState_ValidSoftwareOptionsList = Query("SYSTem:BASE:OPTion:LIST? SWOPtion, VALid", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testSetSystemState_ValidSoftwareOptions = ParseOptionsList(testSetSystemState_ValidSoftwareOptionsList);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of installed and valid (licensed) SOFTWARE options: {0}", testSetSystemState_ValidSoftwareOptionsList), TraceEventType.Start);

            testSetSystemState_InstalledHardwareOptionsList = Query("SYSTem:BASE:OPTion:LIST? HWOPtion", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of installed HARDWARE options: {0}", testSetSystemState_InstalledHardwareOptionsList), TraceEventType.Start);

            testSetSystemState_FunctionalHardwareOptionsList = Query("SYSTem:BASE:OPTion:LIST? HWOPtion, FUNCtional", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testSetSystemState_FunctionalHardwareOptions = ParseOptionsList(testSetSystemState_FunctionalHardwareOptionsList);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of functional (usable) HARDWARE options: {0}", testSetSystemState_FunctionalHardwareOptionsList), TraceEventType.Start);

            testSetSystemState_InstalledFirmwareApplicationsList = Query("SYSTem:BASE:OPTion:LIST? FWA", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of installed firmware applications: {0}", testSetSystemState_InstalledFirmwareApplicationsList), TraceEventType.Start);

            testSetSystemState_FunctionalFirmwareApplicationsList = Query("SYSTem:BASE:OPTion:LIST? FWA, FUNCtional", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testSetSystemState_FunctionalFirmwareApplications = ParseOptionsList(testSetSystemState_FunctionalFirmwareApplicationsList);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of functional (usable) firmware applications: {0}", testSetSystemState_FunctionalFirmwareApplicationsList), TraceEventType.Start);

            testSetSystemState_InstalledSoftwarePackagesList = Query("SYSTem:BASE:OPTion:LIST? SWPackage", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of installed software packages: {0}", testSetSystemState_InstalledSoftwarePackagesList), TraceEventType.Start);

            testSetSystemState_OptionsVersionList = Query("SYSTem:BASE:OPTion:VERSion?", (int)TestSetErrorCode.SystemErrorQueryFailure);
            testapplication.Testapplication.Logger.LogMessage("Options", string.Format("List of each options version: {0}", testSetSystemState_OptionsVersionList), TraceEventType.Start);

            // Sized exactly to the two parsed lists. For example, 3 software and 2 hardware
            // entries give 5 slots, with software at indexes 0 to 2 and hardware at 3 and 4.
            testSetSystemState_Options = new string[testSetSystemState_ValidSoftwareOptions.Count + testSetSystemState_FunctionalHardwareOptions.Count];
            int counter = 0;
            foreach (String opt in testSetSystemState_ValidSoftwareOptions)
            {
                testSetSystemState_Options[counter] = opt;
                counter++;
            }
            foreach (String opt in testSetSystemState_FunctionalHardwareOptions)
            {
                testSetSystemState_Options[counter] = opt;
                counter++;
            }
        }

        /// <summary>
        /// Splits on commas, newlines and double quotes, keeping empty entries and not trimming.
        /// For example, "A,B" gives ["A","B"], while "\"A\",\"B\"" gives ["", "A", "", "", "B",
        /// ""]. An empty string gives a list with one empty string, and a null input throws.
        /// </summary>
        public List<string> ParseOptionsList(string optionsList)
        {
            List<string> listOfOptions = new List<string>();
            listOfOptions.AddRange(optionsList.Split(new char[] { ',', '\n', '"' }));
            return listOfOptions;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException if rfDirection is not an
        /// RfDirection name. The port comes from GetRfPortAssignedToRfPath.
        /// </summary>
        public void clearRfCorrections(string rfPath, string rfDirection)
        {
            Log.Info("clearRfCorrections", "Start to clearRfCorrections.");
            int rfPort = GetRfPortAssignedToRfPath(rfPath);
            RfDirection rfDir = (RfDirection)Enum.Parse(typeof(RfDirection), rfDirection);
            clearRfCorrections(rfPort, rfDir);
            Log.Info("clearRfCorrections", "End clearRfCorrections.");
        }

        /// <summary>
        /// Uplink maps to a TX port name and Downlink to an RX port name. Any other direction
        /// leaves the port string and direction empty. If the table is listed in the catalog, it is
        /// first activated on the port; then whatever table the port's usage query reports is
        /// deleted and errors are cleared.
        /// </summary>
        void clearRfCorrections(int rfPort, RfDirection rfDirection)
        {
            string rfPortString = string.Empty;
            string tableName = "";
            string activeDir = "";
            string command = "";

            if (rfDirection == RfDirection.Uplink)
            {
                rfPortString = ToCommandString((TxRfPort)rfPort);
                activeDir = "TX";
            }
            else if (rfDirection == RfDirection.Downlink)
            {
                rfPortString = ToCommandString((RxRfPort)rfPort);
                activeDir = "RX";
            }

            tableName = GetRfCorrectionsTableName(rfPort, rfDirection);
            // This is a substring check on the whole catalog response, so any catalog text that
            // contains tableName matches.
            if ((Read("CONFigure:BASE:FDCorrection:CTABle:CATalog?").Contains(tableName)))
            {
                command = "CONF:FDC:ACT " + rfPortString + ", '" + tableName + "' ," + activeDir;
                Write(command);
                ReadOPC();
            }

            // The active table is looked up again after any activation, so the name deleted below
            // is the one the instrument reports, not necessarily tableName.
            string currentActiveTable = GetActiveRfCorrectionTable(rfPortString, rfDirection);
            if (!string.IsNullOrEmpty(currentActiveTable))
            {
                Write("CONFigure:BASE:FDCorrection:CTABle:DELete '" + currentActiveTable + "'");
                ReadOPC();
                ClearSystemErrors();
            }
        }

        /// <summary>
        /// Runs only when rfPath is non-empty and rfPort is not -1. It deletes the named table with
        /// an OPC check that throws TestSetException ClearRfCorrectionsFailed on a mismatch, then
        /// also deletes whatever table is still active on the port.
        /// </summary>
        void clearRfCorrections(string rfPath, int rfPort, RfDirection rfDirection)
        {
            if (!string.IsNullOrEmpty(rfPath) && rfPort != -1)
            {
                string tableName = GetRfCorrectionsTableName(rfPort, rfDirection);
                WriteWithOpcVerify("CONFigure:BASE:FDCorrection:CTABle:DELete '" + tableName + "'", (int)TestSetErrorCode.ClearRfCorrectionsFailed);
                clearRfCorrections(rfPort, rfDirection);
            }
            else
            {
                Log.Critical("clearRfCorrections", "rfPath or rfPort is not set, skip the test...");
            }
        }

        /// <summary>
        /// Write the RF corrections to Test Set. 
        /// </summary>
        /// <param name="rfPath"> The RF path to apply the corrections on. </param>
        /// <param name="rfDirection"> The direction of the RF path. Can be RF_TX or RF_RX. </param>
        /// <param name="corrections"> The correction String. </param>
        public void WriteRfCorrectionsToTestSetForSpecifiedRfPath(string rfPath, RfDirection rfDirection, string corrections)
        {
            // Resolves the port, clears errors, and deletes any table currently active on the
            // port. It then either creates the table with the corrections, if the catalog lacks
            // it, or adds the corrections to the existing one. Both paths then activate the table
            // on the port in the given direction.
            int rfPort = GetRfPortAssignedToRfPath(rfPath);
            string rfCorrection = "";
            string command = "";
            string commandString = "";
            string rfPortString = "";
            int addTableResponse = -1;

            // Here the direction string ("TX"/"RX") and the port command string are stored in the
            // opposite variable names from those in clearRfCorrections; the ACT command below uses
            // them in the same order.
            if (rfDirection == RfDirection.Uplink)
            {
                rfPortString = "TX";
                commandString = ToCommandString((TxRfPort)rfPort);
            }
            else if (rfDirection == RfDirection.Downlink)
            {
                rfPortString = "RX";
                commandString = ToCommandString((RxRfPort)rfPort);
            }

            String rfCorrectionTableName = GetRfCorrectionsTableName(rfPort, rfDirection);
            ClearSystemErrors();
            rfCorrection = corrections;
            Log.Critical(TAG, "System reset will detach correction table from all RF ports, must active the correction table for test set usage RF port.");

            // Deleting the active table first means the catalog check below no longer finds that
            // table, so in that case it is recreated with the new corrections.
            string currentActiveTable = GetActiveRfCorrectionTable(commandString, rfDirection);
            if (!string.IsNullOrEmpty(currentActiveTable))
            {
                Write("CONFigure:BASE:FDCorrection:CTABle:DELete '" + currentActiveTable + "'");
                ReadOPC();
                ClearSystemErrors();
            }

            if ((!Read("CONFigure:BASE:FDCorrection:CTABle:CATalog?").Contains(rfCorrectionTableName)))
            {
                // corrections is appended after the quoted table name without quoting, so it must
                // already be a comma-separated list in the form the CRE and ADD commands accept.
                command = "CONF:BASE:FDC:CTAB:CRE '" + rfCorrectionTableName + "' ," + rfCorrection;
                Write(command);
                ReadOPC();
                Log.Critical(TAG, "Must active the correction table for test set usage RF port.");
                command = "CONF:FDC:ACT " + commandString + ", '" + rfCorrectionTableName + "' ," + rfPortString;
                Write(command);
                ReadOPC();
            }
            else
            {
                command = "CONFigure:BASE:FDCorrection:CTABle:ADD '" + rfCorrectionTableName + "' ," + rfCorrection;
                Write(command);
                ReadOPC();
                Log.Critical(TAG, "Must active the correction table for test set usage RF port.");
                command = "CONF:FDC:ACT " + commandString + ", '" + rfCorrectionTableName + "' ," + rfPortString;
                Write(command);
                ReadOPC();
            }
            
            // The error code passed is -1 cast to TestSetErrorCode; it is used only if SYST:ERR?
            // reports a nonzero error after loading.
            CheckForSystemError("Load RF corrections", (ZendaZa.TestSetErrorCode)addTableResponse);
        }

        int GetRfPortAssignedToRfPath(string rfPath)
        {
            int tx1Port = 1;
            return tx1Port;
        }

        /// <summary>
        /// Queries the table usage for a port command string and splits the reply on commas. The
        /// downlink name is taken from index 0 and the uplink name from index 1, then quotes and
        /// newlines are stripped. For example, "\"RxTab\",\"TxTab\"\n" gives "TxTab" for uplink. A
        /// reply with no comma makes the uplink lookup throw IndexOutOfRangeException, and other
        /// directions return "".
        /// </summary>
        string GetActiveRfCorrectionTable(string rfPort, RfDirection rfDirection)
        {
            string rfCorrectionTableName = string.Empty;
            string activeTableQuery = Read("CONFigure:FDCorrection:USAGe? " + rfPort);
            Log.Info(TAG, "activeTableQuery:" + activeTableQuery);
            string[] nameArray = activeTableQuery.Split(',');
            if (rfDirection == RfDirection.Uplink)
            {
                rfCorrectionTableName = nameArray[1];
            }

            if (rfDirection == RfDirection.Downlink)
            {
                rfCorrectionTableName = nameArray[0];
            }
            rfCorrectionTableName = rfCorrectionTableName.Replace("\"", "");
            rfCorrectionTableName = rfCorrectionTableName.Replace("\n", "");

            return rfCorrectionTableName;
        }
    }
}
