using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;

namespace SoltaRa
{
    /// <summary>
    /// This class provides access to the Future Technologies D2XX DLL.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Any Windows application that needs to communicate with the FT2232
    /// USB to Serial Converter device will need to use the supplied
    /// dynamic link library (DLL).
    /// </para>
    /// </remarks>

    internal class D2XXAccess
    {

        #region Defines and Private Data

        /// <summary>
        /// A device is taken as a meter only when its descriptor string equals this exactly, with
        /// case and spacing counted.
        /// </summary>
        public const string UsbDescriptor = "V3500A Power Meter";
        public const string UnprogrammedDeviceDescriptor = "USB <-> Serial";

        //The following enumerations must match their #define counterparts 
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_300 = 300;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_600 = 600;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_1200 = 1200;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_2400 = 2400;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_4800 = 4800;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_9600 = 9600;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_14400 = 14400;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_19200 = 19200;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_38400 = 38400;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_57600 = 57600;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_115200 = 115200;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_230400 = 230400;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_460800 = 460800;
        /// <summary>
        /// Allowable baud rate setting.
        /// 
        /// </summary>
        /// <remarks></remarks>
        public const uint FT_BAUD_921600 = 921600;
        /// <summary>
        /// This is the same as using the FT_ListDevices() with an index value.
        /// </summary>
        public const uint FT_LIST_NUMBER_ONLY = 0x80000000;
        /// <summary>
        /// Used by EnumerateFTUSBDevices function to set a bit
        /// </summary>
        public const uint FT_LIST_BY_INDEX = 0x40000000;
        /// <summary>
        /// Used by EnumerateFTUSBDevices function to set a bit
        /// </summary>
        public const uint FT_LIST_ALL = 0x20000000;
        /// <summary>
        /// Used by FT_OpenEx see filter lists by 
        /// </summary>
        public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
        /// <summary>
        /// Used by FT_OpenEx see filter lists by 
        /// </summary>
        public const uint FT_OPEN_BY_DESCRIPTION = 2;
        /// <summary>
        /// Used by FT_OpenEx see filter lists by 
        /// </summary>
        public const uint FT_OPEN_BY_LOCATION = 4;
    
        public const byte FT_BITS_8 = 8;
        public const byte FT_BITS_7 = 7;
        public const byte FT_BITS_6 = 6;
        public const byte FT_BITS_5 = 5;
        public const byte FT_STOP_BITS_1 = 0;
        public const byte FT_STOP_BITS_1_5 = 1;
        public const byte FT_STOP_BITS_2 = 2;
        public const byte FT_PARITY_NONE = 0;
        public const byte FT_PARITY_ODD = 1;
        public const byte FT_PARITY_EVEN = 2;
        public const byte FT_PARITY_MARK = 3;
        public const byte FT_PARITY_SPACE = 4;
        /// <summary>
        /// These four are bit values inside a 16-bit field and are meant to be used one at a time,
        /// not combined.
        /// </summary>
        public const ushort FT_FLOW_NONE = 0x0000;
        public const ushort FT_FLOW_RTS_CTS = 0x0100;
        public const ushort FT_FLOW_DTR_DSR = 0x0200;
        public const ushort FT_FLOW_XON_XOFF = 0x0400;
        public const byte FT_PURGE_RX = 1;
        public const byte FT_PURGE_TX = 2;
        public const uint FT_EVENT_RXCHAR = 1;
        public const uint FT_EVENT_MODEM_STATUS = 2;

        /// <summary>
        /// Display names for list entries, separate from the descriptor strings that are matched
        /// against the chip.
        /// </summary>
        public const string UnprogammedDeviceListName = "Unprogrammed USB chip";
        public const string UnrecognizedDeviceListName = "Unrecognized USB device";

        // FT_STATUS value returned in functions, errors begin when > 0
        private enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        // Local mirror storage
        protected uint dwListDescFlags;

        // Device lists for searching
        public ArrayList DevicesListedByNumber = new ArrayList();
        public ArrayList DevicesListedByName   = new ArrayList();
        public ArrayList DevicesListedByLocation = new ArrayList();
        public ArrayList MasterDeviceList = new ArrayList();
        
        private ArrayList TempList = new ArrayList();

        #endregion

        #region DLL imports

        /// <summary>
        /// This function can provide both a list of unopened devices and their names.
        /// This function can return information on devices attached to the system. To use this
        /// function, FT_LIST_ALL is used in conjunction with either
        /// FT_LIST_NUMBER_ONLY, FT_LIST_BY_INDEX, or in some special cases both.  It was
        /// designed to allow you to get a list of devices in a single call.  However, you may
        /// need to call it twice, once to get the number of devices and then again to get all the
        /// device descriptions.  The trickiest part of this function is the flags to get certain types
        /// of information requested, so be sure you pass in the correct flags.
        /// </summary>
        /// <param name="pvArg1"></param>
        /// <param name="pvArg2"></param>
        /// <param name="dwFlags"></param>
        /// <returns></returns>
        [DllImport("FTD2XX.dll")]
        static unsafe private extern FT_STATUS FT_ListDevices(void* pvArg1, void* pvArg2, UInt32 dwFlags);
        /// <summary>
        /// Returns information about the device with the given index into a buffer.
        /// </summary>
        /// <param name="Arg1"></param>
        /// <param name="pvArg2"></param>
        /// <param name="dwFlags"></param>
        /// <returns></returns>
        [DllImport("FTD2XX.dll")]
        static unsafe private extern FT_STATUS FT_ListDevices(UInt32 Arg1, void* pvArg2, UInt32 dwFlags);
        /// <summary>
        /// Returns a numeric value (such as the location) of the device with the given index.
        /// </summary>
        /// <param name="Arg1"></param>
        /// <param name="Arg2"></param>
        /// <param name="dwFlags"></param>
        /// <returns></returns>
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_ListDevices(UInt32 Arg1, ref UInt32 Arg2, UInt32 dwFlags);
        /// <summary>
        /// Device handles are kept as 32-bit values in these signatures, so they fit only where the
        /// native handle is 32 bits wide.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_Open(UInt32 uiPort, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        unsafe static private extern FT_STATUS FT_OpenEx(void* pvArg1, UInt32 dwFlags, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_Close(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        unsafe static private extern FT_STATUS FT_Read(UInt32 ftHandle, void* lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        unsafe static private extern FT_STATUS FT_Write(uint ftHandle, void* lpBuffer, uint dwBytesToRead, ref uint lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetBaudRate(UInt32 ftHandle, UInt32 dwBaudRate);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetDataCharacteristics(UInt32 ftHandle, byte uWordLength, byte uStopBits, byte uParity);
        [DllImport("FTD2XX.dll")]
        static private extern FT_STATUS FT_SetFlowControl(uint ftHandle, Char usFlowControl, byte uXon, byte uXoff);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the DTR pin to high.  It is used in some hardware configurations to logically switch
        /// the direction of a line driver or as a general purpose output.
        /// </summary>
        /// <param name="ftHandle">handle of device to control</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetDtr(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the DTR pin to low.  It is used in some hardware configurations to logically switch
        /// the direction of a line driver or as a general purpose output.
        /// </summary>
        /// <param name="ftHandle">handle of device to control</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_ClrDtr(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the RTS pin to high.  It is used in some hardware configurations to logically switch
        /// the direction of a line driver or as a general purpose output.
        /// </summary>
        /// <param name="ftHandle">handle of device to control</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetRts(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the RTS pin to low.  It is used in some hardware configurations to logically switch
        /// the direction of a line driver or as a general purpose output.
        /// </summary>
        /// <param name="ftHandle">handle of device to control</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_ClrRts(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Returns current modem status, which contains information from the USB modem status
        /// bytes.
        /// </summary>
        /// <param name="ftHandle">handle of device to request modem status</param>
        /// <param name="lpdwModemStatus">reference to the current modem status</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_GetModemStatus(uint ftHandle, ref uint lpdwModemStatus);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets event and error characters.
        /// Disabled by setting EventChEn or ErrorChEn to false.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="uEventCh">Event character</param>
        /// <param name="uEventChEn"></param>
        /// <param name="uErrorCh"></param>
        /// <param name="uErrorChEn"></param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetChars(uint ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Clears the transmit and/or receive queue, and also discards any buffered data.
        /// </summary>
        /// <param name="ftHandle">handle of device to control</param>
        /// <param name="dwMask">bitmask of the following bits to remove: FT_PURGE_RX or FT_PURGE_TX</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_Purge(uint ftHandle, uint dwMask);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Allows you to set time outs for read and write operations.
        /// When a read or write function times out it will return with a status value that
        /// indicates a timeout occurred. A read/write that times out does not cancel the read or
        /// write but indicates that it did not complete.
        /// </summary>
        /// <param name="ftHandle"> handle of device</param>
        /// <param name="dwReadTimeout">manifest constant for device</param>
        /// <param name="dwWriteTimeout">manifest constant for device</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetTimeouts(uint ftHandle, uint dwReadTimeout, uint dwWriteTimeout);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Returns the number of receive bytes in the receive queue.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="lpdwAmountInRxQueue">reference to the number of bytes in queue</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_GetQueueStatus(uint ftHandle, ref uint lpdwAmountInRxQueue);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the break on condition to the device
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetBreakOn(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Resets the break on condition.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetBreakOff(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Returns status information about the device.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="lpdwAmountInRxQueue">Pointer to a DWORD variable containing the number of
        /// bytes that are available in the Rx queue</param>
        /// <param name="lpdwAmountInTxQueue">Pointer to a DWORD variable containing the number of
        /// bytes that are available in the Tx queue</param>
        /// <param name="lpdwEventStatus">Pointer to a DWORD variable containing the current state of
        /// the event status</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets an event object to be set on the occurrence of a specific event.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="dwEventMask">Specifies the type of events that will cause the Event
        /// Object to be set.
        /// Currently may be set to one (or both) of the following:
        /// Value / Meaning
        /// FT_EVENT_RXCHAR / Event is set if a character
        /// has been received.
        /// FT_EVENT_MODEM_STATUS / Event is set if a change in
        /// the modem status of the
        /// interface is detected.
        /// </param>
        /// <param name="pvArg">pvArg Specifies the Event Parameter</param>
        /// <returns></returns>
        unsafe static private extern FT_STATUS FT_SetEventNotification(uint ftHandle, uint dwEventMask, void* pvArg);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sends a reset command to the device.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_ResetDevice(uint ftHandle);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// This function is used to set the baud rate as a non-standard value.
        /// Use FT_SetBaudRate for typical baud rates.
        /// </summary>
        ///
        /// <param name="ftHandle">handle of device</param>
        /// <param name="usDivisor">Specifies the divisor for the new baud rate for a particular device.
        /// Baud rate = (base clock) / (16 * Divisor).  The base clock is 12MHz for
        /// FT232BM devices and 48MHz for FT2232 devices.  To use this function a
        /// Divisor of 255 will give a baud rate of 2995, to achieve the baud rate of 3000,
        /// use 256
        /// </param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetDivisor(uint ftHandle, char usDivisor);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Gets the current value of the latency timer.  
        /// 
        /// Note: The latency timer
        /// will typically be required to be set to 2-16ms (See technical note FT000064).
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="pucTimer">pointer to the current value of the latency timer in milliseconds</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_GetLatencyTimer(uint ftHandle, ref byte pucTimer);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets the value of the latency timer.  This function is required to set the time-out for
        /// the device to send queued characters to be sent to the host. The timer value can be
        /// set between 0 and 255ms. 
        /// Note: The latency timer will typically be required to be
        /// set to 2-16ms (See technical note FT000064).
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="ucTimer">new value of the latency timer in milliseconds</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetLatencyTimer(uint ftHandle, byte ucTimer);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Gets the current value of the bit mode for the device.  Used in conjunction with
        /// FT_SetBitMode.
        /// </summary>
        /// <param name="ftHandle"> handle of device</param>
        /// <param name="pucMode">current value of the bit mode, valid values are:
        /// 0x00 = Reset
        /// 0x01 = Asynchronous Bit Bang
        /// 0x02 = MPSSE (FT2232 only)
        /// 0x04 = Synchronous Bit Bang
        /// </param>
        /// <returns></returns>
        static private extern FT_STATUS FT_GetBitMode(uint ftHandle, ref byte pucMode);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Sets up various bit modes of the chip.
        /// Asynchronous bit bang mode allows the eight bits of an
        /// interfaces I/O port to be used independently as inputs or outputs.
        /// FT2232 only: MPSSE mode is where the USB interface is turned into a
        /// serial interface with synchronous or asynchronous output with clock rates
        /// from 0Hz to 6MHz. In MPSSE mode not all the FT2232 modem control lines
        /// are available for general I/O.
        /// FT232BM only: Synchronous bit bang mode changes the way read and write
        /// data is used. This is useful for interfacing to custom hardware.
        /// </summary>
        /// <param name="ftHandle">handle of device</param>
        /// <param name="ucMask">sets up which bits are inputs and outputs
        /// Each sets bit programs the pin as an output
        /// Bit 0 = TxD pin
        /// Bit 1 = RxD pin
        /// Bit 2 = RTS/CTS pin
        /// Bit 3 = DTR/DSR pin
        /// Bits 4-7 are outputs only
        /// </param>
        /// <param name="ucEnable">new bit mode
        /// 0x00 = Reset
        /// 0x01 = Asynchronous Bit Bang
        /// 0x02 = MPSSE (FT2232 only)
        /// 0x04 = Synchronous Bit Bang
        /// </param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetBitMode(uint ftHandle, byte ucMask, byte ucEnable);
        [DllImport("FTD2XX.dll")]
        /// <summary>
        /// Set USB IN and OUT transfer sizes to maximize data transfer performance.
        /// Valid values are a multiple of 64 bytes between 64 and 64K.
        /// The default size is 4K.
        /// 
        /// Note:
        /// Status byte values (0x01 or 0x31) are still included regardless of the values set but the data transfer sizes.
        /// </summary>
        /// <param name="ftHandle">handle of device to set parameters</param>
        /// <param name="dwInTransferSize">new transfer size for USB IN requests</param>
        /// <param name="dwOutTransferSize">new transfer size for USB OUT requests</param>
        /// <returns></returns>
        static private extern FT_STATUS FT_SetUSBParameters(uint ftHandle, uint dwInTransferSize, uint dwOutTransferSize);

        #endregion

        internal D2XXAccess()
        { }
        

        /// <summary>
        /// With FT_LIST_ALL, ListUnopenDevices only records the indexes 0 to count-1 and asks the
        /// driver for no names.
        /// </summary>
        public bool ListDevicesByNumber()
        {
            dwListDescFlags = FT_LIST_ALL;
            return ListUnopenDevices();
        }
        
        public bool ListDevicesBySerialNumber()
        {
            // Each mode stores its flags in dwListDescFlags first, and ListUnopenDevices then
            // chooses its query by comparing against these exact combinations. A new combination
            // would fall through to the string query.
            dwListDescFlags = FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER;
            return ListUnopenDevices();
        }
        public bool ListDevicesByDescription()
        {
            dwListDescFlags = FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION;
            return ListUnopenDevices();
        }
        public bool ListDevicesByLocation()
        {
            dwListDescFlags = FT_LIST_BY_INDEX | FT_OPEN_BY_LOCATION;
            return ListUnopenDevices();
        }
        /// <summary>
        /// Always returns true, even when the count query fails; a failure shows up only as empty
        /// lists. DevicesListedByLocation is filled only by a location query.
        /// </summary>
        private unsafe bool ListUnopenDevices()
        {

            FT_STATUS ftStatus = new FT_STATUS();

            uint uiNumDevicesFound;
            uint location = 0;
            uint i;
            // location variable for "device opened" check routine
            // Create a byte array to store unicode data.
            byte[] bArray = new byte[64];
            void* PtrLocation;
            // Get data in form of a string.
            string sString = "\0";

            DevicesListedByNumber.Clear();
            DevicesListedByName.Clear();
            DevicesListedByLocation.Clear();
            
            // Need to find out how many devices are attached to create
            // arrays in memory which provide the required level of information.  The following
            // code is designed to get a list of the valid devices and then get information
            // about how many are attached and how much information is required for each
            // device.

            // get the number of devices only
            PtrLocation = (void*)(&uiNumDevicesFound);
            // The first call passes only the count pointer and the number-only flag, so the driver
            // writes the device count into uiNumDevicesFound; the loops below run from 0 to that
            // count.
            ftStatus = FT_ListDevices(PtrLocation, null, FT_LIST_NUMBER_ONLY);

            if (ftStatus == FT_STATUS.FT_OK)
            {
                // Get the attached devices
                if(dwListDescFlags==FT_LIST_ALL)  //FT_LIST_ALL used to list out the number and flags
                {
                    for (i = 0; i < uiNumDevicesFound ; i++)
                    {
                        DevicesListedByNumber.Add(i);
                    }
                }
                else
                {
                    for (i = 0; i < (uiNumDevicesFound); i++)
                    {
                        // The buffer is cleared before each device so a shorter string does not
                        // keep trailing bytes from the previous device.
                        for (int j = 0; j < bArray.Length; j++)
                            bArray[j] = 0;

                        fixed (byte* pPtr = bArray)
                        {
                            // A location query writes a number into location rather than text into
                            // the buffer. The buffer then stays zeroed, so this branch records
                            // the location in DevicesListedByLocation instead.
                            if (dwListDescFlags == (FT_LIST_BY_INDEX | FT_OPEN_BY_LOCATION))
                                ftStatus = FT_ListDevices(i, ref location, dwListDescFlags);
                            else
                                ftStatus = FT_ListDevices(i, pPtr, dwListDescFlags);

                            if (ftStatus == FT_STATUS.FT_OK)
                            {
                                // Convert the byte array to a unicode string.
                                ASCIIEncoding AE = new ASCIIEncoding();
                                // The whole 64 bytes are decoded and then trimmed of NUL
                                // characters at both ends. Bytes after the first NUL remain if
                                // they are not NUL.
                                string sResult = AE.GetString(bArray, 0, bArray.Length);

                                // Remove the '\0' character that is appended to the Bytes by default.
                                string sResult2 = sResult.Trim(sString.ToCharArray());

                                if (dwListDescFlags == (FT_LIST_BY_INDEX | FT_OPEN_BY_LOCATION))
                                    DevicesListedByLocation.Add(location);
                                else
                                    DevicesListedByName.Add(sResult2);
                            }
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Fills MasterDeviceList with the serial numbers of devices whose description matches
        /// UsbDescriptor. It returns false only if an exception is thrown. A device whose
        /// description or serial query fails is skipped without notice.
        /// </summary>
        unsafe public bool ListProgrammedAndUnprogrammedDevices()
        {


            FT_STATUS ftStatus = new FT_STATUS();

            uint uiNumDevicesFound;

            uint i;
            byte[] bArray = new byte[64];

            MasterDeviceList.Clear();

            try
            {
                void* location = (void*)(&uiNumDevicesFound);
                ftStatus = FT_ListDevices(location, null, FT_LIST_NUMBER_ONLY);

                if (ftStatus == FT_STATUS.FT_OK)
                {
                    for (i = 0; i < (uiNumDevicesFound); i++)
                    {
                        for (int j = 0; j < bArray.Length; j++) 
                            bArray[j] = 0; 

                        fixed (byte* pPtr = bArray)
                        {
                            // search for devices with a typical EEPROM description

                            dwListDescFlags = FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION;

                            ftStatus = FT_ListDevices(i, pPtr, dwListDescFlags);

                            if (ftStatus == FT_STATUS.FT_OK)
                            {

                                string sTempDescriptor = FormatDescriptor(bArray);

                                // Only exact matches count, so a chip that is still unprogrammed
                                // or carries a different name never reaches MasterDeviceList.
                                if (sTempDescriptor.Equals(UsbDescriptor))
                                {
                                   // The buffer is cleared again before the serial number is read,
                                   // so the description bytes cannot mix into it.
                                   for (int j = 0; j < bArray.Length; j++)
                                        bArray[j] = 0; 
                                          
                                     // Two queries are made for the same index i. If devices are
                                     // attached or removed between them, the serial number can
                                     // belong to a different device.
                                     ftStatus = FT_ListDevices(i, pPtr, FT_LIST_BY_INDEX | FT_OPEN_BY_SERIAL_NUMBER);

                                    if (ftStatus == FT_STATUS.FT_OK)
                                    {
                                        string sTempSN = FormatDescriptor(bArray);
                                        MasterDeviceList.Add(sTempSN);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes the buffer as ASCII and trims NUL characters from both ends. An all-NUL buffer
        /// gives an empty string.
        /// </summary>
        private string FormatDescriptor(byte[] ByteArray)
        {
            string sResult2;

            string sString = "\0";

            // Convert the byte array to a unicode string.
            ASCIIEncoding AE = new ASCIIEncoding();
            string sResult = AE.GetString(ByteArray, 0, ByteArray.Length);

            // Remove the '\0' character that is appended to the Bytes by default.
             sResult2 = sResult.Trim(sString.ToCharArray());

             return sResult2;


        }
        
        private void AddToDeviceList(byte[] bArray)
        {
            // Convert the byte array to a unicode string.
            string sResult;
            string sResult2;
            string sString = "\0";
            ASCIIEncoding AE = new ASCIIEncoding();
            sResult = AE.GetString(bArray, 0, bArray.Length);

            // Remove the '\0' character that is appended to the Bytes by default.
            sResult2 = sResult.Trim(sString.ToCharArray());

            // Empty names are skipped here, unlike in ListUnopenDevices, which adds whatever the
            // trim leaves.
            if(sResult2!="")
                DevicesListedByName.Add(sResult2);

        }
    }
}
