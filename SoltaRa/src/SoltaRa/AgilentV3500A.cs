using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;

// COM...
namespace SoltaRa
{
    /// <summary>
    /// An OLE .NET COM-accessible class, derived from the ANSI Interface class
    /// </summary>
    [Guid("07A40934-A7DB-4b07-B9B4-2F324065337C")]
    [ClassInterface(ClassInterfaceType.None)]

    public partial class AgilentV3500A : PMInterface
    {
        /// <summary>
        /// Gets or sets the serial number of the USB device
        /// </summary>
        public int SerialNumber
        {
            // PM.ComPortName holds the serial number as a string; if it is empty or not numeric,
            // Convert.ToInt32 throws.
            get { return Convert.ToInt32(PM.ComPortName); }
            set
            {
                // Stored with leading zeros to seven digits, so 1234 becomes "0001234", to match
                // how the device is opened by serial number.
                string SnString = value.ToString("0000000");
                PM.ComPortName = SnString;
            }
        }   
    
        /// <summary>
        /// Create an instance of the internal driver class
        /// </summary>
        PMV3500A_InternalDriver PM = null;

        /// <summary>
        /// Create an instance of a TraceListener
        /// </summary>
        TextWriterTraceListener myWriter = null;

        /// <summary>
        /// Constructor for the Agilent V3500A OLE class
        /// </summary>
        public AgilentV3500A()
        {
            // Adds a new console trace listener every time an instance is created, so several
            // instances write each trace line several times.
            myWriter =  new TextWriterTraceListener(System.Console.Out);
            Trace.Listeners.Add(myWriter);
            PM = new PMV3500A_InternalDriver();
        }   // End Constructor

        #region Interface Methods
        /// <summary>
        /// Method to initialize the USB device
        /// </summary>
        public void Initialize()
        {
            PM.Initialize();
        }   // End Initialize

        /// <summary>
        /// Return a 1 if the DeviceID is alive, zero if it's not
        /// </summary>
        /// <param name="SerialNumber"></param>
        /// <returns></returns>
        public int IsDeviceAvailable(int SerialNumber)
        {
            // The number is passed as plain text without zero padding, so 1234 is checked as
            // "1234", not "0001234".
            return (int)PM.IsDeviceAvailable(SerialNumber.ToString());
        }   // End IsDeviceAvailable
    
        /// <summary>
        /// SendString
        /// </summary>
        /// <param name="Command"></param>
        /// <returns></returns>
        public string SendString(string Command)
        {
            return PM.SendString(Command);
        }   // End SendString


        /// <summary>
        /// Close up shop
        /// </summary>
        public void Close()
        {
            PM.Close();
        }   // End Close

        /// <summary>
        /// Method to find if any uninitialized A/Ds are connected
        /// Returns a comma-separated list of the devices found.
        /// </summary>
        /// <returns></returns>
        public string FindUninitializedDevices()
        {
            // Lists both programmed and unprogrammed devices and joins the entries with commas,
            // with no trailing comma; the result is empty when none are found.
            D2XXAccess Uninit = new D2XXAccess();
            Uninit.ListProgrammedAndUnprogrammedDevices();
            int ListLen = Uninit.MasterDeviceList.Count;
            string OutStr = "";
            for (int ii = 0; ii<ListLen; ii++)
            {
                if (ii!=0)
                    OutStr+=",";
                OutStr += Uninit.MasterDeviceList[ii].ToString();
            }
            return OutStr;
        }
        #endregion
    } // End Class AgilentV3500A
}   // End namespace SoltaRa
