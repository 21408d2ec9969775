using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SoltaRa
{
    public partial class D2xx_Win32
    {
        #region enum definitions

        /// <summary>
        /// The values must stay in this order, because the native library returns them as numbers
        /// starting at 0 for FT_OK.
        /// </summary>
        internal enum FT_STATUS
        {
            /// <summary>
            /// Success.
            /// </summary>
            FT_OK = 0,
            /// <summary>
            /// Invalid handle.
            /// </summary>
            FT_INVALID_HANDLE,
            /// <summary>
            /// Device not found.
            /// </summary>
            FT_DEVICE_NOT_FOUND,
            /// <summary>
            /// Device not opened.
            /// </summary>
            FT_DEVICE_NOT_OPENED,
            /// <summary>
            /// IO error.
            /// </summary>
            FT_IO_ERROR,
            /// <summary>
            /// Insufficient resources.
            /// </summary>
            FT_INSUFFICIENT_RESOURCES,
            /// <summary>
            /// A parameter was invalid.
            /// </summary>
            FT_INVALID_PARAMETER,
            /// <summary>
            /// The requested baud rate is invalid.
            /// </summary>
            FT_INVALID_BAUD_RATE,
            /// <summary>
            /// Device not opened for erase.
            /// </summary>
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            /// <summary>
            /// Device not poened for write.
            /// </summary>
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            /// <summary>
            /// Failed to write to device.
            /// </summary>
            FT_FAILED_TO_WRITE_DEVICE,
            /// <summary>
            /// Failed to read the EEPROM.
            /// </summary>
            FT_EEPROM_READ_FAILED,
            /// <summary>
            /// Failed to write the EEPROM.
            /// </summary>
            FT_EEPROM_WRITE_FAILED,
            /// <summary>
            /// Failed to erase the EEPROM.
            /// </summary>
            FT_EEPROM_ERASE_FAILED,
            /// <summary>
            /// An EEPROM is not fitted to the device.
            /// </summary>
            FT_EEPROM_NOT_PRESENT,
            /// <summary>
            /// The device does not have a programmed EEPROM.
            /// </summary>
            FT_EEPROM_NOT_PROGRAMMED,
            /// <summary>
            /// Invalid arguments.
            /// </summary>
            FT_INVALID_ARGS,
            /// <summary>
            /// Another error occured.
            /// </summary>
            FT_OTHER_ERROR
        };

        #endregion

        #region structure definitions
        /// <summary>
        /// Structure to hold program data for FT_EEPROM_Program function call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct FT_PROGRAM_DATA
        {
            /// <summary>
            /// Header - must be 0x00000000.
            /// </summary>
            internal uint Signature1;
            /// <summary>
            /// Header - must be 0xffffffff.
            /// </summary>
            internal uint Signature2;
            /// <summary>
            /// Header - structure version.
            /// </summary>
            internal uint Version;
            /// <summary>
            /// The vendor ID.
            /// </summary>
            internal ushort VendorId;
            /// <summary>
            /// The product ID.
            /// </summary>
            internal ushort ProductId;
            /// <summary>
            /// The manufacturer.
            /// </summary>
            internal byte* Manufacturer;
            /// <summary>
            /// The manufacturer ID.
            /// </summary>
            internal byte* ManufacturerId;
            /// <summary>
            /// The description.
            /// </summary>
            internal byte* Description;
            /// <summary>
            /// The serial number.
            /// </summary>
            internal byte* SerialNumber;
            /// <summary>
            /// The maximum current requested from the USB bus.
            /// </summary>
            internal ushort MaxPower;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            internal ushort PnP;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            internal ushort SelfPowered;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            internal ushort RemoteWakeup;
            /// <summary>
            /// Needed for BM and AM devices
            /// </summary>
            internal byte Rev4;
            /// <summary>
            /// True if the device has isoch in endpoint
            /// </summary>
            internal byte IsoIn;
            /// <summary>
            /// True if the device has isoch out endpoint
            /// </summary>
            internal byte IsoOut;
            /// <summary>
            /// True will have a pull down enabled in suspend mode.
            /// </summary>
            internal byte PullDownEnable;
            /// <summary>
            /// True will have a serial number enabled.
            /// </summary>
            internal byte SerNumEnable;
            /// <summary>
            /// True will cause USB version number to be set.
            /// </summary>
            internal byte USBVersionEnable;
            /// <summary>
            /// The USB version number.
            /// </summary>
            internal ushort USBVersion;
        }
        /// <summary>
        /// Structure to hold program data concurrently with converting to a Safer format, i.e. without pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FT_PROGRAM_DATA_SAFE
        {
            /// <summary>
            /// The vendor ID.
            /// </summary>
            public ushort VendorId;
            /// <summary>
            /// The product ID.
            /// </summary>
            public ushort ProductId;
            /// <summary>
            /// The manufacturer.
            /// </summary>
            public string Manufacturer;
            /// <summary>
            /// The manufacturer ID.
            /// </summary>
            public string ManufacturerId;
            /// <summary>
            /// The description.
            /// </summary>
            public string Description;
            /// <summary>
            /// The serial number.
            /// </summary>
            public string SerialNumber;
            /// <summary>
            /// The maximum current requested from the USB bus.
            /// </summary>
            public ushort MaxPower;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            public ushort PnP;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            public ushort SelfPowered;
            /// <summary>
            /// The settings supported by the device.
            /// </summary>
            public ushort RemoteWakeup;
            /// <summary>
            /// Needed for BM and AM devices
            /// </summary>
            public byte Rev4;
            /// <summary>
            /// True if the device has isoch in endpoint
            /// </summary>
            public byte IsoIn;
            /// <summary>
            /// True if the device has isoch out endpoint
            /// </summary>
            public byte IsoOut;
            /// <summary>
            /// True will have a pull down enabled in suspend mode.
            /// </summary>
            public byte PullDownEnable;
            /// <summary>
            /// True will have a serial number enabled.
            /// </summary>
            public byte SerNumEnable;
            /// <summary>
            /// True will cause USB version number to be set.
            /// </summary>
            public byte USBVersionEnable;
            /// <summary>
            /// The USB version number.
            /// </summary>
            public ushort USBVersion;
        }
        /// <summary>
        /// Shared by LoadStructureFromDevice and StoreStructureToDevice. Its pointers are valid
        /// only inside their fixed blocks.
        /// </summary>
        public FT_PROGRAM_DATA E2Data = new FT_PROGRAM_DATA();                         // E2 data read from device
        /// <summary>
        /// The setters and getters work on this copy; it holds no pointers and can be kept between
        /// calls.
        /// </summary>
        public FT_PROGRAM_DATA_SAFE E2Safe = new FT_PROGRAM_DATA_SAFE();               // Safe ep to hold write to device
        #endregion

        #region constant definitions
        internal const uint FT_OPEN_BY_SERIAL_NUMBER = 0x00000001;
        internal const uint FT_OPEN_BY_DESCRIPTION = 0x00000002;
        internal const uint FT_OPEN_BY_LOCATION = 0x00000004;

        internal const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        internal const uint PURGE_TXABORT = 0x0001;
        internal const uint PURGE_RXABORT = 0x0002;
        internal const uint PURGE_TXCLEAR = 0x0004;
        internal const uint PURGE_RXCLEAR = 0x0008;
        #endregion

        #region function definitions


        /// <summary>
        /// Creates an overlapped file with the specified extended attributes.
        /// </summary>
        /// <param name="lpFileName">The name of the FT server device</param>
        /// <param name="dwDesiredAccess">The type of access to the device e.g. GENERIC_READ | GENERIC_WRITE</param>
        /// <param name="dwShareMode">The sharing mode of the device e.g. zero, FILE_SHARE_READ, FILE_SHARE_WRITE</param>
        /// <param name="lpSecurityAttributes">A pointer to a SECURITY_ATTRIBUTES structure that determines whether or not
        /// the returned handle can be inherited by child processes. IntPtr.Zero indicates the handle cannot be inherited.</param>
        /// <param name="dwCreationDisposition">The action to take on a device that exists or does not exist, e.g. OPEN_EXISTING.</param>
        /// <param name="dwFlagsAndAttributes">The attributes for the device e.g. use FILE_ATTRIBUTE_NORMAL</param>
        /// <param name="hTemplateFile">A handle to a template file with the GENERIC_READ access right.</param>
        /// <returns>A handle to the device.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern IntPtr FT_W32_CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// Closes an open object handle.
        /// </summary>
        /// <param name="ftHandle">The handle to be closed.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_CloseHandle(IntPtr ftHandle);

        /// <summary>
        /// Gets the current configuration for the specified communication device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpDCB">A pointer to a DCB structure that receives the device settings.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_GetCommState(IntPtr ftHandle, ref Win32Com.DCB lpDCB);

        /// <summary>
        /// Gets the time-out parameters for all read and write operations on the device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpCommTimeouts">A pointer to a COMMTIMEOUTS structure in which the device's time-out
        /// values are returned. </param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true, EntryPoint = "FT_W32_GetCommTimeouts")]
        internal static extern Boolean FT_W32_GetCommTimeOuts(IntPtr ftHandle, out Win32Com.COMMTIMEOUTS lpCommTimeouts);

        /// <summary>
        /// Sets the configuration for a device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpDCB">A pointer to a DCB structure that contains the configuration information.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_SetCommState(IntPtr ftHandle, [In] ref Win32Com.DCB lpDCB);

        /// <summary>
        /// Sets the time-out parameters for all read and write operations on the specified communication device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpCommTimeouts">A pointer to a COMMTIMEOUTS structure that contains the new time-out values </param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_SetCommTimeouts(IntPtr ftHandle, [In] ref Win32Com.COMMTIMEOUTS lpCommTimeouts);

        /// <summary>
        /// Initializes the communications parameters for a specified communications device.
        /// </summary>
        /// <param name="ftHandle">The handle of the device</param>
        /// <param name="dwInQueue">The size of the device's internal input buffer, in bytes.</param>
        /// <param name="dwOutQueue">The size of the device's internal output buffer, in bytes.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_SetupComm(IntPtr ftHandle, UInt32 dwInQueue, UInt32 dwOutQueue);

        /// <summary>
        /// Writes data to a device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpBuffer">A pointer to the buffer containing the data to be written to the device.</param>
        /// <param name="nNumberOfBytesToWrite">The number of bytes to be written to the device.</param>
        /// <param name="lpNumberOfBytesWritten">A pointer to the variable that receives the number of bytes
        /// actually written to the device. This parameter can be zero LPDWORD.</param>
        /// <param name="lpOverlapped">A pointer to an OVERLAPPED structure. This parameter can be zero.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_WriteFile(IntPtr ftHandle, IntPtr lpBuffer, UInt32 nNumberOfBytesToWrite, ref UInt32 lpNumberOfBytesWritten, IntPtr lpOverlapped);

        /// <summary>
        /// Specifies a set of events to be monitored for a communications device
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="dwEvtMask">The device's event mask</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_SetCommMask(IntPtr ftHandle, UInt32 dwEvtMask);

        /// <summary>
        /// Waits for an event to occur for a device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpEvtMask">A pointer to a variable that receives a bit mask indicating the type of event that occurred.</param>
        /// <param name="lpOverlapped">A pointer to an OVERLAPPED structure.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_WaitCommEvent(IntPtr ftHandle, IntPtr lpEvtMask, IntPtr lpOverlapped);

        /// <summary>
        /// Reads data from a device 
        /// </summary>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_ReadFile(IntPtr ftHandle, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint nNumberOfBytesRead, IntPtr lpOverlapped);

        /// <summary>
        /// Directs the device to perform an extended function.
        /// </summary>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_EscapeCommFunction(IntPtr ftHandle, UInt32 dwFunc);

        /// <summary>
        /// Retrieves control–register values (modem status lines) for a communications device.
        /// </summary>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_GetCommModemStatus(IntPtr ftHandle, out UInt32 lpModemStat);

        /// <summary>
        /// Gets an overlapped result from the last operation on the device.
        /// </summary>
        /// <param name="ftHandle">The handle previously obtained by a call to IxxatDevice.</param>
        /// <param name="lpOverlapped">A pointer to an overlapped structure to be waited for. This has to be the same overlapped structure
        /// used for the FT_W32_CreateFile() call.</param>
        /// <param name="nNumberOfBytesTransferred">A pointer to result of wait: this is how many bytes were transferred from the outstanding request.
        /// See LPDWORD type in API documentation.</param>
        /// <param name="bWait">If true, the call waits until the last IO is completely finished.</param>
        /// <returns>Returns false if the GetOverlappedResult returns false in the DLL (failure of operation).</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern bool FT_W32_GetOverlappedResult(IntPtr ftHandle, IntPtr lpOverlapped, out UInt32 nNumberOfBytesTransferred, Boolean bWait);

        /// <summary>
        /// Retrieves information about a communications error and reports the current status of a communications device.  
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpErrors">A pointer to a variable to receive a mask indicating the type of error.</param>
        /// <param name="lpStat">A pointer to a COMSTAT structure in which the device's status information is returned.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern bool FT_W32_ClearCommError(IntPtr ftHandle, out UInt32 lpErrors, IntPtr lpStat);

        /// <summary>
        /// Retrieves information about a communications error and reports the current status of a communications device.  
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpErrors">A pointer to a variable to receive a mask indicating the type of error.</param>
        /// <param name="cs">A COMSTAT structure in which the device's status information is returned.</param>
        /// <returns>True if the function succeeds, false otherwise.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern bool FT_W32_ClearCommError(IntPtr ftHandle, out UInt32 lpErrors, out Win32Com.COMSTAT cs);

        /// <summary>
        /// Gets the last error number if a function has failed.
        /// </summary>
        /// <param name="ftHandle">The handle of the device.</param>
        /// <returns>The function returns the last error number if a function has failed.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern int FT_W32_GetLastError(IntPtr ftHandle);

        /// <summary>
        /// Returns the results of an overlapped operation on the specified file, named pipe, or communications device.
        /// </summary>
        /// <param name="ftHandle">The handle to the device.</param>
        /// <param name="lpOverlapped">A pointer to an OVERLAPPED structure.</param>
        /// <param name="pBytesTransferred">A pointer to a variable to receive the number of bytes that were actually transferred.</param>
        /// <param name="Wait">Specifies whether the function should wait for the pending overlapped i/o to complete.</param>
        /// <returns>int</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern int FT_W32_GetOverlappedResult(IntPtr ftHandle, IntPtr lpOverlapped, IntPtr pBytesTransferred, bool Wait);


        /// <summary>
        /// Fills the ref argument with the number of bytes waiting in the receive queue.
        /// </summary>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_GetQueueStatus(IntPtr ftHandle, ref UInt32 lpdwAmountInRxQueue);


        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_ResetDevice(IntPtr ftHandle);

        /// <summary>
        /// Purges the actively queued data in a device by clearing transmit and receive buffers.
        /// </summary>
        /// <param name="ftHandle">The handle previously obtained by a call to IxxatDevice.</param>
        /// <param name="dwFlags">See Win32 definitions.</param>
        /// <returns>If the function succeeds, the return value is true. If the function fails, the return value is false.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern Boolean FT_W32_PurgeComm(IntPtr ftHandle, UInt32 dwFlags);

        /// <summary>
        /// Gets the status of the latency timer of a FT server device.
        /// </summary>
        /// <param name="ftHandle">The handle of the device.</param>
        /// <param name="pucTimer">The latency timer value.</param>
        /// <returns>FT_OK if successful, or an error code from the FT_STATUS enumeration.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_GetLatencyTimer(IntPtr ftHandle, ref byte pucTimer);

        /// <summary>
        /// Sets the status of the latency timer of a FT server device.
        /// </summary>
        /// <param name="ftHandle">The handle of the device.</param>
        /// <param name="ucTimer">The latency timer value.</param>
        /// <returns>FT_OK if successful, or an error code from the FT_STATUS enumeration.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_SetLatencyTimer(IntPtr ftHandle, byte ucTimer);

        /// <summary>
        /// Read the contents of the EEPROM on a FT VCP server.
        /// </summary>
        /// <param name="ftHandle">The handle of the device.</param>
        /// <param name="lpData">A structure where the data is to be stored.</param>
        /// <returns>FT_OK if successful, or an error code from the FT_STATUS enumeration.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_EE_Read(IntPtr ftHandle, ref FT_PROGRAM_DATA lpData);

        /// <summary>
        /// Programs the EEPROM on a FT VCP device.
        /// </summary>
        /// <param name="ftHandle">The handle of the device.</param>
        /// <param name="lpData">A structure where the data is to be stored.</param>
        /// <returns>FT_OK if successful, or an error code from the FT_STATUS enumeration.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_EE_Program(IntPtr ftHandle, ref FT_PROGRAM_DATA lpData);

        /// <summary>
        /// Reads a word from the EEPROM at the specific offset.
        /// </summary>
        /// <param name="ftHandle">The handle of the device</param>
        /// <param name="dwWordOffset">The offset in EEPROM in Words of the data</param>
        /// <param name="lpwValue">Pointer to word that received the data</param>
        /// <returns>FT_OK if successful, or an error code from the FT_STATUS enumeration</returns>

        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal static extern FT_STATUS FT_ReadEE(IntPtr ftHandle, uint dwWordOffset, out uint lpwValue);
        /// <summary>
        /// The additional features available as of FTD2XX driver version 2.04.16.
        /// </summary>
        /// <param name="ftHandle">Handle to the device.</param>
        /// <param name="lpData">Structure to hold the desired EEPROM data</param>
        /// <param name="Manufacturer">Pointer to a buffer of length 32 bytes to receive the Manufacturer.</param>
        /// <param name="ManufacturerId">Pointer to a buffer of length 16 bytes to receive the Manufacturer ID.</param>
        /// <param name="Description">Pointer to a buffer of length 64 bytes to receive the device Description ID.</param>
        /// <param name="SerialNumber">Pointer to a buffer of length 16 bytes to receive the Serial Number ID.</param>
        /// <returns>FT_STATUS of the operation</returns>        
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal unsafe static extern FT_STATUS FT_EE_ReadEx(
            IntPtr ftHandle,
            ref FT_PROGRAM_DATA lpData,
            byte* Manufacturer,
            byte* ManufacturerId,
            byte* Description,
            byte* SerialNumber);
        /// <summary>
        /// Write to the device using the data provides in the _EEDATA structure.
        /// </summary>
        /// <param name="ftHandle">Handle to the device.</param>
        /// <param name="pData">Structure containing required programming information</param>
        /// <param name="Manufacturer">Pointer to a buffer of maximum length 32 bytes containing the device Manufacturer</param>
        /// <param name="ManufacturerId">Pointer to a buffer of maximum length 16 bytes device containing the Manufacturer ID</param>
        /// <param name="Description">Pointer to a buffer of maximum length 64 bytes containing the device Description</param>
        /// <param name="SerialNumber">Pointer to a buffer of maximum length 16 bytes containing the device Serial Number</param>
        /// <returns>FT_STATUS of the operation.</returns>
        [DllImport("FTD2XX.dll", SetLastError = true)]
        internal unsafe static extern FT_STATUS FT_EE_ProgramEx(
            IntPtr ftHandle,
            ref FT_PROGRAM_DATA pData,
            byte* Manufacturer,
            byte* ManufacturerId,
            byte* Description,
            byte* SerialNumber);

        #endregion
    }
}
