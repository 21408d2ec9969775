/*
 * Test steps that prepare a unit over its network USB link and through adb. Six steps set the
 * unit's track id from the device serial number, fill a parameter object and hand it to one
 * Testapplication_NSFT routine: two wait for the network device to leave or arrive, and four send
 * adb commands through the transport. Each of these maps a result of 0 to Passed and any other
 * result, including a caught exception, to Retried. The remaining steps share ADB_Test, which runs
 * adb.exe once and leaves its output in public fields. Its callers rerun it inside a
 * Stopwatch-bounded loop, parse the first lines and store the serial, track id or IMEI on the
 * device; they start at Retried, become Passed on a good parse, and become Skipped on an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

using ZendaZa;
using Moto;
using testcommandsharp;
using PnPDeviceManagement;
using testapplication;


namespace BriveDor
{
    /// <summary>
    /// Waits for the unit's USB device on its assigned port to go away, such as after a reboot.
    /// </summary>
    public class WAIT_FOR_BLAN_NETWORK_DEVICE_REMOVAL: RfTest
    {
        protected string TAG
        {
            get
            {
                // FullName of the runtime type, so a subclass such as the _2 variant logs and
                // reports under its own name rather than this class's.
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            // Set before the try, so the track id is in place even when building the parameters
            // throws.
            Testapplication.UnitTrackId = device.SerialNumber;

            try
            {
                PrintDeviceAllInterfaceType(device); //For debugging porposes we print all interface types
                WaitForDeviceRemovalParameters WFDRPara = new WaitForDeviceRemovalParameters();
                // Unlike the arrival step, no retry count is given here, only this timeout.
                WFDRPara.Timeout = 60;
                TestSpec testSpec = new TestSpec();
                // A status spec of 0 to 0 is the same value that the code below treats as a pass.
                testSpec.AddLimits(0, 0);
                WFDRPara.StatusSpec = testSpec;
                WFDRPara.TestName = TAG;
                WFDRPara.DeviceAssignedUsbPortNumber = device.PortNumber;

                // The routine's int result decides the step result: 0 means Passed and any other
                // value means Retried.
                nRetVal = Testapplication_NSFT.WaitForDeviceRemoval_TEST(WFDRPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                // A thrown exception is logged and folded into the same Retried outcome as a
                // failed wait, so the caller cannot tell the two apart from the result.
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Adds no members, so it behaves exactly like the base step; only its type name, and so its
    /// TAG and test name, differ.
    /// </summary>
    public class WAIT_FOR_BLAN_NETWORK_DEVICE_REMOVAL_2 : WAIT_FOR_BLAN_NETWORK_DEVICE_REMOVAL
    {
    }

    public class WAIT_FOR_BLAN_NETWORK_DEVICE_ARRIVAL: RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Waits for the network interface of the unit's USB device on its port to appear, trying
        /// up to 6 times.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            Testapplication.UnitTrackId = device.SerialNumber;
            try
            {
                PrintDeviceAllInterfaceType(device); //For debugging porposes we print all interface types
                WaitForDeviceArrivalParameters WFDAPara = new WaitForDeviceArrivalParameters();
                // Reads a per-device default string, "Yes" when unset, and parses it into
                // YesNoParameter. Enum.Parse is case-sensitive here, so a value such as "yes" or
                // "True" throws ArgumentException, which the catch turns into Retried.
                WFDAPara.UseTorlalioUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));
                WFDAPara.DeviceAssignedUsbPortNumber = device.PortNumber;
                WFDAPara.Retries = 6;
                WFDAPara.Timeout = 15;
                // The arrival is matched only against the network interface type, not RNDIS as in
                // the adb transport steps.
                WFDAPara.InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_NETWORK;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                WFDAPara.StatusSpec = testSpec;
                WFDAPara.TestName = TAG;

                // A result of 0 after the retries means the interface appeared.
                nRetVal = Testapplication_NSFT.WaitForDeviceArrival_TEST(WFDAPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Adds no members; it differs from the base step only in its type name, used as TAG and test
    /// name.
    /// </summary>
    public class WAIT_FOR_BLAN_NETWORK_DEVICE_ARRIVAL_2 : WAIT_FOR_BLAN_NETWORK_DEVICE_ARRIVAL
    {
    }

    /// <summary>
    /// Sends the single command "reboot" over the RNDIS interface through the data transport
    /// routine.
    /// </summary>
    public class ADB_REBOOT : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            try
            {
                DutDataTransportParameters DDTPara = new DutDataTransportParameters();
                DDTPara.AddFilesToLogPackage = YesNoParameter.No;
                DDTPara.AppendTrackIdDateTimeToSendData = YesNoParameter.No;
                DDTPara.DataFormat = DataFormatType.ASCII;
                DDTPara.DelayBetweenWriteAndRead = 0;
                // One expected response, one validation criterion and one send stream: these
                // arrays have one entry for each command sent.
                DDTPara.ExpectedResponses = new string[1] { "" };
                DDTPara.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_RNDIS;
                DDTPara.LoopUntilExpectedResponse = YesNoParameter.No;
                DDTPara.ReceiveStopByte = 0;
                // The criteria array is sized but left at its default element value, not set to a
                // criterion as in ADB_KillServer.
                DDTPara.ResponseValidationCriterias = new ValidationCriteria[1];
                DDTPara.SendDataStreams = new string[1] { "reboot" };
                DDTPara.SendStopByte = 0;
                // 7000 with no looping: the command is sent once and the result is taken from that
                // single exchange.
                DDTPara.Timeout = 7000;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                DDTPara.StatusSpec = testSpec;
                DDTPara.TestName = TAG;

                // Runs right before the transport call, with the unit's USB port number, so that
                // the transport works on that unit.
                testcommandclass.InitializePNPManager(device.PortNumber, null);
                nRetVal = Testapplication_NSFT.DutDataTransport_TEST(DDTPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Same transport setup as ADB_REBOOT, but the single command sent is "root".
    /// </summary>
    public class ADB_ROOT : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;


            try
            {
                DutDataTransportParameters DDTPara = new DutDataTransportParameters();
                DDTPara.AddFilesToLogPackage = YesNoParameter.No;
                DDTPara.AppendTrackIdDateTimeToSendData = YesNoParameter.No;
                DDTPara.DataFormat = DataFormatType.ASCII;
                DDTPara.DelayBetweenWriteAndRead = 0;
                DDTPara.ExpectedResponses = new string[1] { "" };
                DDTPara.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_RNDIS;
                DDTPara.LoopUntilExpectedResponse = YesNoParameter.No;
                DDTPara.ReceiveStopByte = 0;
                DDTPara.ResponseValidationCriterias = new ValidationCriteria[1];
                // The only difference from ADB_REBOOT apart from the class name.
                DDTPara.SendDataStreams = new string[1] { "root" };
                DDTPara.SendStopByte = 0;
                DDTPara.Timeout = 7000;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                DDTPara.StatusSpec = testSpec;
                DDTPara.TestName = TAG;

                testcommandclass.InitializePNPManager(device.PortNumber, null);
                nRetVal = Testapplication_NSFT.DutDataTransport_TEST(DDTPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Sends three shell commands in one transport call over RNDIS: bring the wlan0 interface up,
    /// write 5 to the wlan module's con_mode parameter, then start ftmdaemon.
    /// </summary>
    public class ADB_OPEN_WLAN_WCN3980 : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            try
            {
                DutDataTransportParameters DDTPara = new DutDataTransportParameters();
                DDTPara.AddFilesToLogPackage = YesNoParameter.No;
                DDTPara.AppendTrackIdDateTimeToSendData = YesNoParameter.No;
                DDTPara.DataFormat = DataFormatType.ASCII;
                DDTPara.DelayBetweenWriteAndRead = 0;
                // Three expected responses and three criteria, one for each of the three send
                // streams.
                DDTPara.ExpectedResponses = new string[3] { "", "", "" };
                DDTPara.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_RNDIS;
                DDTPara.LoopUntilExpectedResponse = YesNoParameter.No;
                DDTPara.ReceiveStopByte = 0;
                DDTPara.ResponseValidationCriterias = new ValidationCriteria[3];
                // The commands are listed in the order they are to be sent, and the embedded \"
                // keeps the echo and its redirect inside one quoted shell argument.
                DDTPara.SendDataStreams = new string[3] { "shell ifconfig wlan0 up", "shell \"echo 5 > /sys/module/wlan/parameters/con_mode\"", "shell ftmdaemon" };
                DDTPara.SendStopByte = 0;
                // A shorter timeout than the single-command steps, and it is given once for the
                // whole parameter set.
                DDTPara.Timeout = 1000;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                DDTPara.StatusSpec = testSpec;
                DDTPara.TestName = TAG;

                testcommandclass.InitializePNPManager(device.PortNumber, null);
                nRetVal = Testapplication_NSFT.DutDataTransport_TEST(DDTPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Sends "kill-server" and is the only transport step here that loops until the expected
    /// response is seen.
    /// </summary>
    public class ADB_KillServer : RfTest
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRetVal = 0;
            Testapplication.UnitTrackId = device.SerialNumber;

            try
            {
                DutDataTransportParameters DDTPara = new DutDataTransportParameters();
                DDTPara.AddFilesToLogPackage = YesNoParameter.No;
                DDTPara.AppendTrackIdDateTimeToSendData = YesNoParameter.No;
                DDTPara.DataFormat = DataFormatType.ASCII;
                DDTPara.DelayBetweenWriteAndRead = 0;
                DDTPara.ExpectedResponses = new string[1] { "" };
                DDTPara.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_RNDIS;
                // With LoopUntilExpectedResponse set to Yes, these set a gap of 100 between
                // attempts and a limit of 10000 on the whole loop.
                DDTPara.LoopDelay = 100;
                DDTPara.LoopTimeout = 10000;
                DDTPara.LoopUntilExpectedResponse = YesNoParameter.Yes;
                DDTPara.ReceiveStopByte = 0;
                // Unlike the other steps, the criterion is set to ExactMatch, applied against the
                // expected empty string.
                DDTPara.ResponseValidationCriterias = new ValidationCriteria[1] { ValidationCriteria.ExactMatch };
                DDTPara.SendDataStreams = new string[1] { "kill-server" };
                DDTPara.SendStopByte = 0;
                DDTPara.Timeout = 5000;
                TestSpec testSpec = new TestSpec();
                testSpec.AddLimits(0, 0);
                DDTPara.StatusSpec = testSpec;
                DDTPara.TestName = TAG;

                testcommandclass.InitializePNPManager(device.PortNumber, null);
                nRetVal = Testapplication_NSFT.DutDataTransport_TEST(DDTPara);
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRetVal = -1;
            }

            if (nRetVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Retried;
        }
    }

    /// <summary>
    /// Runs adb.exe once with the given arguments and keeps stdout and stderr in public fields. It
    /// is not an RfTest; other steps create it, set its public fields, call TestRun and then read
    /// adbStandardResponse.
    /// </summary>
    public class ADB_Test
    {
        protected string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Public inputs and outputs: callers set adbCmd, adbSn and the timeout before TestRun and
        /// read the two response strings afterwards. The default command is "--version".
        /// </summary>
        public string adbCmd = "--version";
        public string adbErrorResponse = string.Empty;
        public string adbStandardResponse = string.Empty;
        public string adbSn = string.Empty;
        /// <summary>
        /// Passed to the shell runner as its wait timeout for one adb run; callers also reuse this
        /// value as the limit of their own polling loop.
        /// </summary>
        public Int32 adbWaitResponseTimeOutMilliSeconds = 2000;

        /// <summary>
        /// Returns Passed whenever the process runs without throwing, whatever adb printed; the
        /// callers that poll it ignore this result and judge the output themselves.
        /// </summary>
        public StepResult TestRun(IDevice device, ICache cache)
        {
            
            StepResult uResult = StepResult.Passed;//inital the result as pass

            try
            {
                ExecuteShell currShell = new ExecuteShell();
                currShell.ProcessStartInfoFileName = "adb.exe";
                // adbSn is the phone adb talks to (-s); left empty, it is the step's phone.
                if (string.IsNullOrEmpty(adbSn) && device != null)
                    adbSn = device.PnpSerialNumber;
                // Builds "-s <serial> <command>" when a serial is known, or just the command
                // otherwise. For example, adbSn "5693ce28" and adbCmd "devices" give "-s 5693ce28
                // devices". Because adbSn is stored in the field, later calls on the same instance
                // reuse it.
                currShell.ProcessStartInfoArguments = (string.IsNullOrEmpty(adbSn) ? "" : "-s " + adbSn + " ") + adbCmd;
                currShell.WaitTimeoutInMilliSeconds = adbWaitResponseTimeOutMilliSeconds;
                // Runs the process and waits at most adbWaitResponseTimeOutMilliSeconds.
                currShell.Run();

                //Get the responses
                adbErrorResponse = currShell.errorOutputString;
                // Read only after Run returns; if Run throws, both fields keep their previous
                // values, so a polling caller can parse output from an earlier run again.
                adbStandardResponse = currShell.standardOutputString;
                Log.Info(TAG, "Response after shell cmd:" + "\r\n"
                    + "adbErrorResponse:" + adbErrorResponse + Environment.NewLine
                    + "adbStandardResponse:" + adbStandardResponse);
            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                // A failed launch gives Skipped rather than Retried.
                uResult = StepResult.Skipped;
            }
           
            return uResult;

        }
    }

    /// <summary>
    /// Polls "adb devices" for up to 10000 ms and takes the serial from the first device line as
    /// the unit's track id and serial number.
    /// </summary>
    public class ADB_Shell_GetDevicesSn : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            
            // Stays Retried if the loop times out without finding a serial.
            StepResult uResult = StepResult.Retried;//inital the result as retry
            string dutSn = string.Empty;

            try
            {
                ADB_Test adbTest = new ADB_Test();
                adbTest.adbCmd = "devices";
                adbTest.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Each pass runs adb again without a pause, and the same value serves as both the
                // per-run timeout and the total polling limit.
                while (sw.ElapsedMilliseconds <= adbTest.adbWaitResponseTimeOutMilliSeconds)
                {
                    /* example response
                    * 
                    List of devices attached: 
                    5693ce28	device
                    */

                    adbTest.TestRun(device, cache);

                    // Splits on either '\r' or '\n' and drops empty entries, so CRLF line endings
                    // leave no blank lines. For example, "List of devices
                    // attached\r\n5693ce28\tdevice\r\n" gives two entries.
                    List<string> devicesStrList = adbTest.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    // One line or none is just the header, so no device is listed yet and the loop
                    // runs again.
                    if (devicesStrList.Count <= 1)
                    {
                        //retry
                        Log.Warning(TAG, "No adb devices found, retry...");
                    }
                    else
                    {
                        // Three or more lines means several devices; only the first device line is
                        // used below.
                        if (devicesStrList.Count > 2)
                        {
                            Log.Warning(TAG, "More than one adb devices found. Will only get the 1st adb device.");
                        }

                       // Takes the text before the first tab of the first device line and trims
                       // it: "5693ce28\tdevice" gives "5693ce28".
                       dutSn = devicesStrList[1].Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                       Log.Warning(TAG, "Final Device adb SN to be used:" + dutSn);

                       // An empty serial does not stop the loop; it continues until a non-empty
                       // one is found or time runs out.
                       if (dutSn.Length > 0)
                       {
                           Testapplication.UnitTrackId = dutSn;
                           // Writes the serial to both the global track id and the device data, so
                           // that later steps can use it.
                           device.AddData(DeviceDataType.SerialNumber, dutSn);
                           uResult = StepResult.Passed;
                           break;
                       }
                    }

                } // stop catuing devices sn

            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                uResult = StepResult.Skipped;
            }

            return uResult;

        }
    }

    /// <summary>
    /// Reads a track id from the unit with an adb command, "shell getprop gsm.sn" unless configured
    /// otherwise, and stores it as the unit's track id and serial number.
    /// </summary>
    public class ADB_Shell_GetDevicesTrackId : RfTest
    {
        private string TAG
        {
            get
            {
                // Name rather than FullName, so the per-device setting key below has no namespace:
                // "ADB_Shell_GetDevicesTrackId_AdbCmd".
                return this.GetType().Name;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            
            StepResult uResult = StepResult.Retried;//inital the result as retry
            string dutTrackId = string.Empty;

            try
            {
                // The adb command can be overridden per device through this key; otherwise the
                // getprop default is used.
                string AdbCmdRecipe = GetDefaultString(device, TAG + "_AdbCmd", "shell getprop gsm.sn");
                ADB_Test adbTest = new ADB_Test();
                adbTest.adbCmd = AdbCmdRecipe; 
                adbTest.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Reruns the command until a non-empty first line appears or the 10000 ms limit
                // passes.
                while (sw.ElapsedMilliseconds <= adbTest.adbWaitResponseTimeOutMilliSeconds)
                {
                    adbTest.TestRun(device, cache);

                    List<string> TrackIdStrList = adbTest.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    // Unlike the devices step there is no header line, so any non-empty output
                    // counts as a response.
                    if (TrackIdStrList.Count <= 0)
                    {
                        //retry
                        Log.Warning(TAG, "No adb devices found, retry...");
                    }
                    else
                    {
                        if (TrackIdStrList.Count > 2)
                        {
                            Log.Warning(TAG, "More than one adb devices found. Will only get the 1st adb device.");
                        }

                        // The first output line, trimmed, is taken as the track id; any further
                        // lines are ignored.
                        dutTrackId = TrackIdStrList[0].Trim();
                        Log.Warning(TAG, "Final Device adb SN to be used:" + dutTrackId);

                        if (dutTrackId.Length > 0)
                        {
                            Testapplication.UnitTrackId = dutTrackId;
                            // Stored the same way as in ADB_Shell_GetDevicesSn: in the global
                            // track id and as the device serial number.
                            device.AddData(DeviceDataType.SerialNumber, dutTrackId);
                            uResult = StepResult.Passed;
                            break;
                        }
                    }

                } // stop catuing devices sn

            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                uResult = StepResult.Skipped;
            }

            return uResult;

        }

    }

    /// <summary>
    /// Polls the unit's dev.bootcomplete property through adb for up to 30000 ms and passes once
    /// the first output line contains "1".
    /// </summary>
    public class ADB_Shell_Wait_Boot_Complete : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
           
            StepResult uResult = StepResult.Retried;//inital the result as retry
           

            try
            {
                ADB_Test adbTest = new ADB_Test();
                // The -s serial is filled in by ADB_Test from the device's PnP serial number.
                adbTest.adbCmd = "shell getprop dev.bootcomplete";
                adbTest.adbWaitResponseTimeOutMilliSeconds = 30000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Checked with Contains, so any first line holding the character "1" counts as
                // booted.
                string lookForStr = "1";

                while (sw.ElapsedMilliseconds <= adbTest.adbWaitResponseTimeOutMilliSeconds)
                {
                    adbTest.TestRun(device, cache);

                    List<string> BootCompleteStrList = adbTest.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    // Empty output, for example while adb cannot reach the unit yet, leaves the
                    // list empty and the loop keeps polling.
                    if (BootCompleteStrList.Count > 0 && BootCompleteStrList[0].Contains(lookForStr))
                    {
                        uResult = StepResult.Passed;
                        break;
                    }

                } // stop catuing devices sn               


            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                uResult = StepResult.Skipped;
            }

            // Retried if the property never showed "1" within the time limit.
            return uResult;

        }

    }

    /// <summary>
    /// Reads the first IMEI from the unit through adb and stores it in several device data fields.
    /// </summary>
    public class ADB_Shell_GetIMEI1 : RfTest
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            
            StepResult uResult = StepResult.Retried;//inital the result as retry
            
           
            try
            {
                // Picks the recipe prefix for the setting key. On a Retest use case it uses the
                // cached UserSelectedRecipeType, or "None" if that is empty; otherwise it uses the
                // FinalUseCase name. For example, Retest with recipe "A" gives "A", while a
                // non-Retest use case gives that use case's name.
                string phoneTypeReadFromCache = cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.Retest ?
                                                ((cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty) ? UseCase.None.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty)) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();
                // The key combines the prefix with the full type name, e.g.
                // "A_BriveDor.ADB_Shell_GetIMEI1_AdbCmd"; if the key is unset, the command falls
                // back to "shell getprop gsm.imei1".
                string AdbCmdRecipe = GetDefaultString(device, phoneTypeReadFromCache + "_" + TAG + "_AdbCmd", "shell getprop gsm.imei1");
                ADB_Test adbTest = new ADB_Test();
                adbTest.adbCmd = AdbCmdRecipe;
                adbTest.adbWaitResponseTimeOutMilliSeconds = 10000;

                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                while (sw.ElapsedMilliseconds <= adbTest.adbWaitResponseTimeOutMilliSeconds)
                {
                    adbTest.TestRun(device, cache);

                    List<string> Imeil1StrList = adbTest.adbStandardResponse.Split("\r\n".ToArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    // Any non-empty output is accepted; its first line, trimmed, is used as the
                    // IMEI without further checks.
                    if (Imeil1StrList.Count > 0)
                    {
                        string phoneimei = Imeil1StrList[0].Trim();
                        // The same value goes into four IMEI-related fields so that later steps
                        // can read it under any of those types.
                        device.AddData(DeviceDataType.PRIMARY_IMEI_NUMBER, phoneimei);
                        device.AddData(DeviceDataType.Imei, phoneimei);
                        device.AddData(DeviceDataType.PHYSICAL_IMEI, phoneimei);
                        device.AddData(DeviceDataType.DEVICE_IMEI_NUMBER, phoneimei);
                        // The MEID field gets the first 14 characters. A value shorter than 14
                        // makes Substring throw, and the catch then returns Skipped after the
                        // other fields are already set.
                        device.AddData(DeviceDataType.Meid, phoneimei.Substring(0, 14));
                        testapplication.Testapplication.Logger.LogMessage(TAG, TAG, "Phone imei is " + phoneimei, TraceEventType.Information);
                        uResult = StepResult.Passed;
                        break;
                    }

                } // stop catuing devices sn


               
            }
            catch (Exception e)
            {
                testapplication.Testapplication.Logger.LogMessage(TAG, TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace, TraceEventType.Error);
                // Any exception, including one from the cache reads or the setting lookup, gives
                // Skipped.
                uResult = StepResult.Skipped;
            }

            return uResult;
        }
    }
}
