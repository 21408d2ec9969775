using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SoltaRa
{
    /// <summary>
    /// Whether a port (here an FTDI chip named by its serial number or description) can be opened:
    /// 1 when it can, 0 when it is not attached.
    /// </summary>
    public enum PortStatus
    {
        absent = 0,
        available = 1,
        unavailable = 2
    }

    /// <summary>
    /// Flow control of the serial line.
    /// </summary>
    public enum Handshake
    {
        none,
        XonXoff,
        CtsRts,
        DsrDtr
    }

    /// <summary>
    /// Line settings a CommBase opens its port with.
    /// </summary>
    public class CommBaseSettings
    {
        public string port = "";
        public int baudRate = 9600;
        public byte dataBits = 8;
        public byte parity = 0;     // none
        public byte stopBits = 0;   // one
        public Handshake handshake = Handshake.none;
        public uint rxQueue = 4096;
        public uint txQueue = 4096;
        public uint sendTimeoutConstant = 1000;

        /// <summary>
        /// 8 data bits, no parity, one stop bit, with the given port, speed and flow control.
        /// </summary>
        public void SetStandard(string Port, int Baud, Handshake Hs)
        {
            port = Port;
            baudRate = Baud;
            handshake = Hs;
            dataBits = 8;
            parity = 0;
            stopBits = 0;
        }
    }

    /// <summary>
    /// Serial transport over the FTDI D2XX Win32-style calls. A derived class gives its settings in
    /// CommSettings, sends with Send and gets every received byte in OnRxChar, on a receive thread.
    /// </summary>
    public abstract class CommBase
    {
        /// <summary>
        /// When true, each new driver opens one window that shows the traffic.
        /// </summary>
        public static bool UseSerialSpy = false;
        protected static SerialSpy mySpy = null;

        /// <summary>
        /// The port name is the chip's serial number; when false it is the chip's description.
        /// </summary>
        public bool PortNameIsSerialNumber = true;

        protected Thread rxThread = null;
        protected int InMsgComplete = 0;
        /// <summary>
        /// Send gate: Send waits on it, and the derived class sets it once the reply is taken.
        /// </summary>
        protected AutoResetEvent sg = new AutoResetEvent(true);

        private IntPtr hPort = IntPtr.Zero;
        private volatile bool rxRunning = false;
        private bool brk = false;

        /// <summary>
        /// The open chip's handle (IntPtr.Zero when closed), for the D2xx_Win32 EEPROM calls.
        /// </summary>
        public IntPtr PortHandle
        {
            get { return hPort; }
        }

        protected virtual CommBaseSettings CommSettings()
        {
            return new CommBaseSettings();
        }

        internal virtual void OnRxChar(byte ch)
        {
        }

        protected virtual void OnRxException(Exception e)
        {
        }

        protected void SpyWindowStart()
        {
            Thread t = new Thread(() => { mySpy = new SerialSpy(); Application.Run(mySpy); });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private static uint OpenFlags(bool NameIsSerialNumber)
        {
            return D2xx_Win32.FILE_ATTRIBUTE_NORMAL |
                (NameIsSerialNumber ? D2xx_Win32.FT_OPEN_BY_SERIAL_NUMBER : D2xx_Win32.FT_OPEN_BY_DESCRIPTION);
        }

        public PortStatus IsDeviceAvailable(string PortName)
        {
            return IsDeviceAvailable(PortName, PortNameIsSerialNumber);
        }

        /// <summary>
        /// available when the chip opens, unavailable when it is attached but will not open
        /// (already in use), absent when it is not attached.
        /// </summary>
        public PortStatus IsDeviceAvailable(string PortName, bool NameIsSerialNumber)
        {
            IntPtr h = D2xx_Win32.FT_W32_CreateFile(PortName, Win32Com.GENERIC_READ | Win32Com.GENERIC_WRITE, 0,
                IntPtr.Zero, Win32Com.OPEN_EXISTING, OpenFlags(NameIsSerialNumber), IntPtr.Zero);
            if (h != Win32Com.INVALID_HANDLE_VALUE)
            {
                D2xx_Win32.FT_W32_CloseHandle(h);
                return PortStatus.available;
            }
            D2XXAccess devices = new D2XXAccess();
            if (NameIsSerialNumber)
                devices.ListDevicesBySerialNumber();
            else
                devices.ListDevicesByDescription();
            return devices.DevicesListedByName.Contains(PortName) ? PortStatus.unavailable : PortStatus.absent;
        }

        /// <summary>
        /// Opens the port named in CommSettings, sets the line up and starts the receive thread.
        /// Returns false if the chip cannot be opened or set up.
        /// </summary>
        public bool Open()
        {
            if (hPort != IntPtr.Zero)
                return true;
            CommBaseSettings cs = CommSettings();
            IntPtr h = D2xx_Win32.FT_W32_CreateFile(cs.port, Win32Com.GENERIC_READ | Win32Com.GENERIC_WRITE, 0,
                IntPtr.Zero, Win32Com.OPEN_EXISTING, OpenFlags(PortNameIsSerialNumber), IntPtr.Zero);
            if (h == Win32Com.INVALID_HANDLE_VALUE)
                return false;

            Win32Com.DCB dcb = new Win32Com.DCB();
            dcb.DCBlength = Marshal.SizeOf(dcb);
            D2xx_Win32.FT_W32_GetCommState(h, ref dcb);
            dcb.BaudRate = cs.baudRate;
            dcb.ByteSize = cs.dataBits;
            dcb.Parity = cs.parity;
            dcb.StopBits = cs.stopBits;
            dcb.XonChar = 0x11;
            dcb.XoffChar = 0x13;
            dcb.Flags = Win32Com.fBinary;
            switch (cs.handshake)
            {
                case Handshake.XonXoff:
                    dcb.Flags |= Win32Com.fOutX | Win32Com.fInX | Win32Com.DTR_CONTROL_ENABLE | Win32Com.RTS_CONTROL_ENABLE;
                    break;
                case Handshake.CtsRts:
                    dcb.Flags |= Win32Com.fOutxCtsFlow | Win32Com.RTS_CONTROL_HANDSHAKE | Win32Com.DTR_CONTROL_ENABLE;
                    break;
                case Handshake.DsrDtr:
                    dcb.Flags |= Win32Com.fOutxDsrFlow | Win32Com.DTR_CONTROL_HANDSHAKE | Win32Com.RTS_CONTROL_ENABLE;
                    break;
                default:
                    dcb.Flags |= Win32Com.DTR_CONTROL_ENABLE | Win32Com.RTS_CONTROL_ENABLE;
                    break;
            }

            // Reads give up after 100 ms so the receive thread sees a Close.
            Win32Com.COMMTIMEOUTS ct = new Win32Com.COMMTIMEOUTS();
            ct.ReadTotalTimeoutConstant = 100;
            ct.WriteTotalTimeoutConstant = cs.sendTimeoutConstant;

            if (!D2xx_Win32.FT_W32_SetupComm(h, cs.rxQueue, cs.txQueue) ||
                !D2xx_Win32.FT_W32_SetCommState(h, ref dcb) ||
                !D2xx_Win32.FT_W32_SetCommTimeouts(h, ref ct))
            {
                D2xx_Win32.FT_W32_CloseHandle(h);
                return false;
            }
            D2xx_Win32.FT_W32_PurgeComm(h, D2xx_Win32.PURGE_RXCLEAR | D2xx_Win32.PURGE_TXCLEAR);

            hPort = h;
            rxRunning = true;
            rxThread = new Thread(ReceiveThread);
            rxThread.IsBackground = true;
            rxThread.Name = "CommBaseRx";
            rxThread.Start();
            return true;
        }

        /// <summary>
        /// Stops the receive thread and closes the port; does nothing when it is not open.
        /// </summary>
        public void Close()
        {
            if (hPort == IntPtr.Zero)
                return;
            rxRunning = false;
            if (rxThread != null && rxThread != Thread.CurrentThread)
                rxThread.Join(1000);
            rxThread = null;
            D2xx_Win32.FT_W32_CloseHandle(hPort);
            hPort = IntPtr.Zero;
        }

        /// <summary>
        /// Writes the text as ASCII once the send gate is open.
        /// </summary>
        protected void Send(string s)
        {
            if (hPort == IntPtr.Zero)
                throw new InvalidOperationException("Port not open");
            sg.WaitOne();
            byte[] b = Encoding.ASCII.GetBytes(s);
            uint written = 0;
            GCHandle pin = GCHandle.Alloc(b, GCHandleType.Pinned);
            bool ok = D2xx_Win32.FT_W32_WriteFile(hPort, pin.AddrOfPinnedObject(), (uint)b.Length, ref written, IntPtr.Zero);
            pin.Free();
            if (mySpy != null)
                mySpy.Log("> " + s);
            if (!ok || written != b.Length)
            {
                sg.Set();
                throw new IOException("Send failed, error " + D2xx_Win32.FT_W32_GetLastError(hPort));
            }
        }

        /// <summary>
        /// Holds the transmit line in the break state while true.
        /// </summary>
        protected bool Break
        {
            get { return brk; }
            set
            {
                if (D2xx_Win32.FT_W32_EscapeCommFunction(hPort, value ? Win32Com.SETBREAK : Win32Com.CLRBREAK))
                    brk = value;
            }
        }

        private void ReceiveThread()
        {
            byte[] buf = new byte[1];
            uint got;
            try
            {
                while (rxRunning)
                {
                    if (!D2xx_Win32.FT_W32_ReadFile(hPort, buf, 1, out got, IntPtr.Zero))
                        throw new IOException("Receive failed, error " + D2xx_Win32.FT_W32_GetLastError(hPort));
                    if (got == 1)
                    {
                        if (mySpy != null)
                            mySpy.Log("< " + (char)buf[0]);
                        OnRxChar(buf[0]);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                OnRxException(e);
            }
        }
    }

    /// <summary>
    /// The serial spy window: a text box that shows what is sent and received.
    /// </summary>
    public class SerialSpy : Form
    {
        private TextBox Box = new TextBox();

        public SerialSpy()
        {
            Text = "Serial Spy";
            Box.Multiline = true;
            Box.ScrollBars = ScrollBars.Vertical;
            Box.Dock = DockStyle.Fill;
            Controls.Add(Box);
        }

        public void Log(string s)
        {
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)(() => Box.AppendText(s.Replace("\n", Environment.NewLine))));
        }
    }
}
