/*
 * Controls a multimeter over VISA. Every public command first runs CheckInit. On the first call in
 * the process, CheckInit builds a VISA resource descriptor from Address and ControlInterfaceType,
 * opens the session, and sends an identify, reset, module-query and clear-status sequence. After
 * that, WriteCmd sends a command and then polls the error queue, and QueryCmd sends a query and
 * returns the reply. Both go through Write and Query, which append a newline and log failures. The
 * static init flag and the static VisaCommInterface session are shared by all instances. The
 * DigitalMultiMeter base holds the connection settings and throws for any operation a subclass
 * does not override.
 */
using System;
using System.Linq;
using ZendaZa;
using Moto;
using VisaCommInterface;
using MeasureProcessing;

namespace BriveDor
{
    public class DigitalMultiMeter_34972A_34901A : DigitalMultiMeter, ZendaZa.IDMM_34972A_34901A
    {
        /// <summary>
        /// Static, so one flag covers every instance in the process: once any instance has opened
        /// the session, CheckInit in every later instance skips Init and the start-up sequence.
        /// </summary>
        private static bool init = false;

        /// <summary>
        /// The log tag is the full name of the runtime type, so a subclass logs under its own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Failures are logged and the exception is passed on to the caller.
        /// </summary>
        public string Query(String strOutput)
        {
            // Opens the session first if no instance has done so yet. The newline is appended
            // below, so callers pass the bare command text.
            CheckInit();
            string strReturn = "";

            try
            {
                strReturn = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");
                Moto.Log.Debug(TAG, "Response of Query: " + strReturn);
            }
            catch (Exception err)
            {
                // Logged under the method name, then rethrown with "throw;" so the original
                // exception and stack trace reach the caller.
                Moto.Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message + Environment.NewLine + err.StackTrace);
                throw;
            }

            return strReturn;
        }

        /// <summary>
        /// Sends one line without reading anything back; callers that want the error queue read
        /// afterwards use WriteCmd.
        /// </summary>
        public void Write(String strOutput)
        {
            CheckInit();
            try
            {
                VisaCommInterface.VisaCommInterface.Write(strOutput + "\n");
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, ex.Message);
                // The original exception is replaced by a plain Exception carrying only its
                // message, so callers lose its type and stack trace. The failure is logged only at
                // debug level.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Sends a command, then reads one entry from the error queue. That entry is only logged,
        /// so WriteCmd returns normally even when the instrument reports an error.
        /// </summary>
        public override void WriteCmd(string cmd)
        {
            CheckInit();

            Moto.Log.Verbose(TAG, cmd);

            Write(cmd);

            string err = string.Empty;
            err = Query("SYSTem:ERRor?");  // Error polling

            Moto.Log.Verbose(TAG, err);
        }

        /// <summary>
        /// Returns the reply exactly as Query gave it. The reply is logged at info level, while
        /// WriteCmd logs its error entry at verbose level.
        /// </summary>
        public override string QueryCmd(string cmd)
        {
            CheckInit();

            string resp = string.Empty;

            Moto.Log.Verbose(TAG, cmd);

            resp = Query(cmd);

            Moto.Log.Info(TAG, resp);

            return resp;
        }

        private void CheckInit()
        {
            if (init == false)
            {
                this.Init();
                // Set before the start-up commands below because QueryCmd and WriteCmd call
                // CheckInit again; with the flag still false they would recurse into Init. If one
                // of those commands throws, the flag stays true and the sequence is not repeated.
                init = true;

                //identification query
                this.QueryCmd("*IDN?");

                //reset
                this.WriteCmd("*RST");
                
                //selet DMM
                this.QueryCmd("INSTrument:DMM:INSTalled?");
                this.QueryCmd("SYSTem:CTYPe? 100");
                this.QueryCmd("INSTrument:DMM?");

                //clear error queue
                this.WriteCmd("*CLS");
                
                Moto.Log.Info(TAG, "Init test set done!");
            }
        }

        /// <summary>
        /// Passes false for the direct-connection flag, so a bare IP on LAN becomes a
        /// TCPIP::ip::INSTR descriptor. Then it opens the shared VISA session.
        /// </summary>
        private void Init()
        {
            string resourceDescriptor = string.Empty;
            resourceDescriptor = this.DetermineTestSetRemoteControlResourceDescriptor(this.Address, this.ControlInterfaceType, false);

            // The descriptor is empty when the address does not suit the interface type, the ping
            // fails, a TCPIP address has none of the recognised keywords, or the interface type is
            // not LAN, USB or GPIB.
            if (resourceDescriptor == string.Empty)
            {
                string err = "testSetResourceDescriptor is empty, can't initialize test set";
                Moto.Log.Info(TAG, err);
                throw new Exception(err);
            }

            Moto.Log.Info(TAG, "Use VISA to control instruement...");
            VisaCommInterface.VisaCommInterface.OpenSession(resourceDescriptor);
            Moto.Log.Info(TAG, "Create VISA instance done!");
        }

        /// <summary>
        /// Used to check if the specified Remote Control Interface Type is configured correctly.
        /// </summary>
        /// <param name="instrumentAddress"></param>
        /// <param name="testSetControlInterface"></param>
        /// <param name="bUseTcpipDirectConnection">
        /// If testSetControlInterface is Tcpip, if it is true, then using our supplied tcpip réseau port
        /// to control, otherwise use visa to control the test set.
        /// </param>
        protected string DetermineTestSetRemoteControlResourceDescriptor(string instrumentAddress, TestSetControlInterfaceType testSetControlInterface, bool bUseTcpipDirectConnection)
        {
            // Returns an empty string, instead of throwing, for every unusable address except a
            // blank one. The protocol value is only logged.
            VisaControlProtocal visaControlProtocal = VisaControlProtocal.UNKNOWN;
            string instrumentResourceDescriptor = string.Empty;

            Moto.Log.Info(TAG, string.Format("Configured Instrument Address {0}", instrumentAddress));

            // A whitespace-only address counts as blank and throws.
            if (instrumentAddress.Trim().Length <= 0)
            {
                string errMsg = "Configured Instrument  Address is empty, can't control test set.";
                Moto.Log.Info(TAG, errMsg);
                throw new Exception(errMsg);
            }

            if (testSetControlInterface == TestSetControlInterfaceType.LAN)
            {
                string IpStr = string.Empty;

                // A full VISA address: the host is the second field once "::" has become ",". For
                // example, TCPIP0::X::INSTR becomes TCPIP0,X,INSTR, and field 1 is X. The
                // descriptor is chosen only after the ping, from the keywords in the address.
                if (instrumentAddress.ToUpper().StartsWith("TCPIP"))
                {
                    Moto.Log.Info("DetermineTestSetControlInterface", "user config to use tcpip raw socket connectio with Visa:" + instrumentAddress);
                    IpStr = instrumentAddress.Replace("::", ",").Split(new char[] { ',' })[1];
                    Moto.Log.Info("DetermineTestSetControlInterface", "extracted IP:" + IpStr);
                }
                else if (Moto.Convert.IsCorrectIP(instrumentAddress))
                {
                    // A bare IP: the descriptor is built now, either the IP itself for a direct
                    // socket or TCPIP::ip::INSTR for VISA.
                    IpStr = instrumentAddress;

                    if (bUseTcpipDirectConnection == true)
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_DOTNET_SOCKET_WITHOUT_VISA;
                        instrumentResourceDescriptor = instrumentAddress;
                    }
                    else
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_VXI11_INSTR;
                        instrumentResourceDescriptor = "TCPIP::" + instrumentAddress + "::INSTR";
                    }
                }
                else
                {
                    // Neither a TCPIP address nor a valid IP, so it returns empty at once without
                    // pinging.
                    Moto.Log.Info(TAG, "Remote control interface is " + testSetControlInterface.ToString() + ",but IP address " + instrumentAddress + " is invalid");
                    instrumentResourceDescriptor = string.Empty;
                    return instrumentResourceDescriptor;
                }

                Moto.Log.Info("DetermineTestSetControlInterface", "try to ping IP:" + IpStr);
                System.Net.NetworkInformation.Ping Ping = new System.Net.NetworkInformation.Ping();

                // Reachability is checked before any LAN descriptor is returned; a failed ping
                // clears even the descriptor built for a bare IP.
                if (Ping.Send(IpStr).Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    Moto.Log.Info(TAG, "Ping test set configured IP:" + instrumentAddress + " Pass.");

                    // Keywords are tested in the order HISLIP, ::SOCKET, INSTR against the
                    // configured address. A bare IP matches none of them and keeps the descriptor
                    // built above. A TCPIP address that matches none of them leaves the descriptor
                    // empty.
                    if (instrumentAddress.ToUpper().Contains("HISLIP"))
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_HISLIP;
                        instrumentResourceDescriptor = instrumentAddress;
                    }
                    else if (instrumentAddress.ToUpper().Contains("::SOCKET"))
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_TELNET_SOCKET;
                        instrumentResourceDescriptor = instrumentAddress;
                    }
                    else if (instrumentAddress.ToUpper().Contains("INSTR"))
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_VXI11_INSTR;
                        instrumentResourceDescriptor = instrumentAddress;
                    }
                }
                else
                {
                    Moto.Log.Info(TAG, "Ping test set configured IP:" + IpStr + " fail, please kindly check the connection.");
                    instrumentResourceDescriptor = string.Empty;
                }
            }
            else if (testSetControlInterface == TestSetControlInterfaceType.USB)
            {
                // USB addresses must already be full VISA descriptors that start with USB and
                // contain INSTR; no short form is accepted.
                if (instrumentAddress.ToUpper().StartsWith("USB") && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    Moto.Log.Info(TAG, "Test set configured interface is USB:" + instrumentAddress);
                    visaControlProtocal = VisaControlProtocal.USB;
                    instrumentResourceDescriptor = instrumentAddress;
                }
                else
                {
                    Moto.Log.Info(TAG, "Test set configured interface is USB, but the configured address " + instrumentAddress + " is invalid.");
                    instrumentResourceDescriptor = string.Empty;
                }
            }
            else if (testSetControlInterface == TestSetControlInterfaceType.GPIB)
            {
                if (instrumentAddress.ToUpper().StartsWith("GPIB") && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    instrumentResourceDescriptor = instrumentAddress;
                    visaControlProtocal = VisaControlProtocal.GPIB;
                }
                else if (Moto.Convert.IsUnsignInt(instrumentAddress))
                {
                    // A bare unsigned number is used as the address on board 0, so 22 becomes
                    // GPIB0::22::INSTR.
                    instrumentResourceDescriptor = "GPIB0::" + instrumentAddress + "::INSTR";
                    visaControlProtocal = VisaControlProtocal.GPIB;
                }
                else
                {
                    Moto.Log.Info(TAG, "Test set configured interface is GPIB, but the configured address " + instrumentAddress + " is invalid.");
                    instrumentResourceDescriptor = string.Empty;
                }
            }


            // Every path except the invalid-IP return and the blank-address throw ends here. An
            // interface type other than LAN, USB or GPIB arrives with an empty descriptor.
            Moto.Log.Info(TAG, "Final resource description:" + instrumentResourceDescriptor + ", visa protocal is " + visaControlProtocal);
            return instrumentResourceDescriptor;
        }

        /// <summary>
        /// Uses Write rather than WriteCmd, so the error queue is not read after the preset.
        /// </summary>
        public override void Preset()
        {
            CheckInit();
            Write("SYSTem:PRESet");
        }
    }

    /// <summary>
    /// Holds the connection settings that subclasses read when they open a session. Each operation
    /// throws unless a subclass overrides it.
    /// </summary>
    public class DigitalMultiMeter : ZendaZa.IDMM
    {
        public string Address { get; set; }
        public TestSetControlInterfaceType ControlInterfaceType { get; set; }
        public VISATYPE VisaType { get; set; }

        public virtual void Preset()
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void WriteCmd(string cmd)
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual string QueryCmd(string cmd)
        {
            throw new Exception("Should be implemented in derived class.");
        }
    }
}
