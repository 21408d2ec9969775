using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;

namespace SoltaRa
{
    public class PMV3500A_InternalDriver : CommBase
    {
        CommBaseSettings m_comm_settings;
        StringBuilder m_data_builder = null;
        ASCIIEncoding m_ascii = null;

        int BaudRate = 9600;
        Handshake ThisHandShake = Handshake.none;
        public string ComPortName = "";
        public bool PortOpen = false;

        /// <summary>
        /// Static, so every driver instance reports the same value.
        /// </summary>
        private static byte lclGoodCalValue = 0xFF;
        public byte GoodCalValue
        {
            get { return lclGoodCalValue; }
        }

        public int SerialNumber
        {
            get
            {
                try
                {
                    // Returns 0 and shows a message box when ComPortName is not numeric, as it is
                    // before the serial number has been set.
                    return Convert.ToInt32(ComPortName);
                }
                catch
                {
                    MessageBox.Show("Tried to convert SN string to int!");
                    return (0);
                }
            }
            set
            {
                ComPortName = value.ToString("0000000");
            }
        }


        /// <summary>
        /// Constructor for PM_V3500A.
        /// </summary>
        public PMV3500A_InternalDriver(string InComPortName)
        {
            ComPortName = InComPortName;
            Initialize();
        }   // End PMV3500A constructor

        // A public constructor without a port name
        public PMV3500A_InternalDriver()
        {
            // The spy window is started only once, when no spy window exists yet.
            if (UseSerialSpy && mySpy == null)
            {
                SpyWindowStart();
            }
        }   // End PMV3500A constructor



        /// <summary>
        /// Ready the USB Communications device via the base class and sdk routines
        /// </summary>
        public void Initialize()
        {
            // The name is checked as a serial number. If it is not available, only a message is
            // shown, the port stays closed and PortOpen stays false.
            PortStatus PStatus = IsDeviceAvailable(ComPortName, PortNameIsSerialNumber);

            if (PStatus != PortStatus.available)
            {
                MessageBox.Show("Could not connect to device; PortStatus=" + PStatus);
            }
            else
            {
                m_comm_settings = new CommBaseSettings();
                m_comm_settings.SetStandard(ComPortName, BaudRate, ThisHandShake);

                m_data_builder = new StringBuilder();
                m_ascii = new ASCIIEncoding();

                // Register Incoming Data Handler
                DataEvent = new DataHandler(GotString);

                // Open relies on the settings set above, which CommSettings returns.
                Open();
                PortOpen = true;

            }
        }   // End Initialize


        /// <summary>
        /// Function used for all PM commands via the base class. Uses this local's SendString, which has been instantiated into CommBase code.
        /// </summary>
        /// <param name="InputString"></param>
        /// <returns></returns>
        public string SendString(string InputString)
        {
            // One command gets one reply: the call blocks until a full line arrives or the user
            // cancels. After a cancel the port is closed and the reply returned may be empty.
            // Clears the reply and the received flag before the next command, so an old reply
            // cannot be returned twice.
            PpmMessage = "";
            MessageReceived = false;
            WaitARE.Reset();
            Send(InputString);
            WaitForReply();
            string RtrnStr = PpmMessage;
            sg.Set();
            return RtrnStr;
        }   // SendString(InputString)



        // Handle data received...
        private string PpmMessage = "";
        private bool MessageReceived = false;
        private AutoResetEvent WaitARE = new AutoResetEvent(false);
        private Thread WaitThread;

        /// <summary>
        /// Called for each complete line. A second line that arrives before the waiter reads the
        /// first one overwrites it.
        /// </summary>
        private void GotString(string data)
        {
            MessageReceived = true;
            PpmMessage = data;
            WaitARE.Set();
        }   // End GotString


        /// <summary>
        /// <Original Comments> An event definition for the data returned from the remote
        /// device. This must be a delegate this is required to be used by the VB
        /// client.</Original Comments>
        /// </summary>
        private event DataHandler DataEvent;
        private delegate void DataHandler(string data);

        // Event handler for passing incoming data to the delegate above
        private void onData(string data)
        {
            if (DataEvent != null)
                DataEvent(data);
        }   // End onData



        protected override CommBaseSettings CommSettings()
        {
            return m_comm_settings;
        }   // End CommSettings


        /// <summary>
        /// 0x0A (line feed) ends a reply and is not kept. Every other byte, including a carriage
        /// return, is added to the reply as its own character code.
        /// </summary>
        internal override void OnRxChar(byte ch)
        {
            if (ch == 0x0A)
            {
                // Processing Message from the PM
                InMsgComplete++;

                // build up reply from PM
                onData(m_data_builder.ToString());
                m_data_builder.Length = 0;
            }
            else
            {
                m_data_builder.Append((char)(ch));
            }
        }   // End OnRxChar


        /// <summary>
        /// Stops the receive thread, waiting up to 100 ms, then rethrows; throw e resets the stack
        /// trace of the exception.
        /// </summary>
        protected override void OnRxException(System.Exception e)
        {
            MessageBox.Show("AgilentV3500A.cs OnRxException called");

            if (rxThread != null)
            {
                rxThread.Abort();
                rxThread.Join(100);
                rxThread = null;
            }
            throw e;
        }



        /// <summary>
        /// Send a break (seven zeroes over the transmit line) at 9600 baud over the serial port
        /// </summary>
        public void SendBreak()
        {
            // Keeps the line in the break state for 500 ms and blocks the calling thread for that
            // time.
            Break = true;
            Thread.Sleep(500); // was 333 ms - standard simple 720 provides 417ms
            Break = false;
        }   // End SendBreak



        /// <summary>
        /// Wait for a reply, asking the user to retry or cancel after each timeout
        /// </summary>
        private void WaitForReply()
        {
            // Waits in blocks of 60 s and asks the user to retry after each timeout. Choosing
            // Cancel closes the port and returns with no reply.
            int TimeOut = 60000;
            WaitThread = Thread.CurrentThread;
            String ThreadName = WaitThread.Name;

            while (true)
            {
                Boolean Success = WaitARE.WaitOne(TimeOut, false);

                DialogResult Result;
                if (!Success)
                {
                    Result = MessageBox.Show("Agilent V3500A WaitForReply timed out", "V3500A Timeout", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (Result == DialogResult.Retry)
                        continue;
                    else
                    {
                        Close();
                        break;
                    }   // End if Retry
                }   // End If not Success

                // Covers a wake-up without a received message; it is handled the same as a
                // timeout.
                if (!MessageReceived)
                {
                    Result = MessageBox.Show("Agilent V3500A WaitForReply timed out", "V3500A Timeout", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (Result == DialogResult.Retry)
                        continue;
                    else
                    {
                        Close();
                        break;
                    }   // End If retry
                }   // End if message not recd
                break;
            }
        }   // End WaitForReply



        /// <summary>
        /// Diode range values are 0, 1, 2 which correspond to the disks 1, 2, 4 in a Thomson XEL-50
        /// </summary>
        /// <param name="Range"></param>
        /// <returns></returns>
        public int GetDiodeRange(int Range)
        {
            int RetVal;
            switch (Range)
            {
                // 1uA - 50uA, Thomson disk 1
                case 0:
                    RetVal = 0;
                    break;
                case 1:
                    RetVal = 0;
                    break;
                // 50uA - 1mA, Thomson disk 2
                case 2:
                    RetVal = 1;
                    break;
                case 3:
                    RetVal = 1;
                    break;
                // 1mA - 20mA, Thomson disk 4
                case 4:
                    RetVal = 2;
                    break;
                case 5:
                    RetVal = 2;
                    break;
                case 6:
                    RetVal = 2;
                    break;
                default:
                    RetVal = -1;
                    break;
            }

            return RetVal;
        }   // End GetDiodeRange
    }   // End PMV3500A_InternalDriver
}
