/*
 * Keeps a pointer-free copy of a USB device's EEPROM program settings in E2Safe. The Set and Get
 * methods only read and write that copy. LoadStructureFromDevice and LoadExStructureFromDevice
 * fill it from the device, and StoreStructureToDevice writes it back through the unsafe E2Data
 * structure. Strings cross the native boundary through four 64-byte managed buffers that stay
 * pinned only for the length of each call. Because a store writes every field of E2Safe, the usual
 * order is: load or set every field first, then store.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace SoltaRa
{
    public partial class D2xx_Win32
    {
        // The Useful Functions 

        public void SetVendorId(int VID)
        {
            // The int is cast to ushort, so in the default unchecked context any value above 65535
            // wraps: 70000 is stored as 4464.
            E2Safe.VendorId = (ushort)VID;
        }   // End Set Vendor Id


        public void SetProductId(int PID)
        {
            E2Safe.ProductId = (ushort)PID;
        }   // End Set Product Id


        public void SetManufacturer(string Mfg)
        {
            E2Safe.Manufacturer = Mfg;
        }   // End Set Manufacturer


        public void SetManufacturerId(string MfgId)
        {
            E2Safe.ManufacturerId = MfgId;
        }   // End Set Manufacturer Id


        public void SetDescription(string Desc)
        {
            E2Safe.Description = Desc;
        }   // End Set Description


        /// <summary>
        /// The number is zero-padded to at least seven digits but never cut short: 42 becomes
        /// "0000042", 12345678 stays "12345678", and -5 becomes "-0000005".
        /// </summary>
        public void SetSerialNumber(int SN)
        {
            // Format the 7 digit serial number
            string SnStr = SN.ToString("0000000");
            E2Safe.SerialNumber = SnStr;
        }   // End Set Serial Number


        public void SetMaxPower(int MaxPwr)
        {
            E2Safe.MaxPower = (ushort)MaxPwr;
        }   // End Set Max Power


        /// <summary>
        /// This and each of the flag setters below store true as 1 and false as 0 in the matching
        /// byte or ushort field.
        /// </summary>
        public void SetPnp(bool PnP)
        {
            if (PnP)
                E2Safe.PnP = 1;
            else
                E2Safe.PnP = 0;
        }   // End Set Plug And Play


        public void SetSelfPowered(bool SP)
        {
            if (SP)
                E2Safe.SelfPowered = 1;
            else
                E2Safe.SelfPowered = 0;
        }   // End Set SelfPowered


        public void SetRemoteWakeup(bool RW)
        {
            if (RW)
                E2Safe.RemoteWakeup = 1;
            else
                E2Safe.RemoteWakeup = 0;
        }   // End Set Remote Wakeup


        public void SetRev4(bool Rev4)
        {
            if (Rev4)
                E2Safe.Rev4 = 1;
            else
                E2Safe.Rev4 = 0;
        }   // End Set Rev4


        public void SetIsoIn(bool IsoIn)
        {
            if (IsoIn)
                E2Safe.IsoIn = 1;
            else
                E2Safe.IsoIn = 0;
        }   // End Set IsoIn


        public void SetIsoOut(bool IsoOut)
        {
            if (IsoOut)
                E2Safe.IsoOut = 1;
            else
                E2Safe.IsoOut = 0;
        }   // End Set IsoOut


        public void SetPullDownEnable(bool PDE)
        {
            if (PDE)
                E2Safe.PullDownEnable = 1;
            else
                E2Safe.PullDownEnable = 0;
        }   // End Set PullDownEnable


        public void SetSerNumEnable(bool SNE)
        {
            if (SNE)
                E2Safe.SerNumEnable = 1;
            else
                E2Safe.SerNumEnable = 0;
        }   // End Set SerNumEnable


        public void SetUsbVersionEnable(bool UVE)
        {
            if (UVE)
                E2Safe.USBVersionEnable = 1;
            else
                E2Safe.USBVersionEnable = 0;
        }   // End Set UsbVersionEnable


        /// <summary>
        /// Only two values can come from this setter: true stores 0x200 and false stores 0x100.
        /// </summary>
        public void SetUsbVersion2(bool USB2)
        {
            if (USB2)
                E2Safe.USBVersion = 0x200;
            else
                E2Safe.USBVersion = 0x100;
        }   // End Set UsbVersion2

        #region GET FUNCTIONS // These get the local safe structure values eg. EepromS.VendorId 


        /// <summary>
        /// These getters read only the local E2Safe copy, so they show device values only after a
        /// successful load.
        /// </summary>
        public int GetVendorId()
        {
            return E2Safe.VendorId;
        }


        public int GetProductId()
        {
            return E2Safe.ProductId;
        }


        public string GetManufacturer()
        {
            return E2Safe.Manufacturer;
        }

        public string GetManufacturerId()
        {
            return E2Safe.ManufacturerId;
        }

        public string GetDescription()
        {
            return E2Safe.Description;
        }

        public string GetSerialNumber()
        {
            return E2Safe.SerialNumber;
        }

        public int GetMaxPower()
        {
            return E2Safe.MaxPower;
        }


        /// <summary>
        /// This and the other flag getters treat any nonzero value as true, so a raw value of 2
        /// from the device reads back as true.
        /// </summary>
        public bool GetPnp()
        {
            if (E2Safe.PnP == 0)
                return false;
            else
                return true;
        }



        public bool GetSelfPowered()
        {
            if (E2Safe.SelfPowered == 0)
                return false;
            else
                return true;
        }


        public bool GetRemoteWakeup()
        {
            if (E2Safe.RemoteWakeup == 0)
                return false;
            else
                return true;
        }


        public bool GetRev4()
        {
            if (E2Safe.Rev4 == 0)
                return false;
            else
                return true;
        }


        public bool GetIsoIn()
        {
            if (E2Safe.IsoIn == 0)
                return false;
            else
                return true;
        }


        public bool GetIsoOut()
        {
            if (E2Safe.IsoOut == 0)
                return false;
            else
                return true;
        }


        public bool GetPullDownEnable()
        {
            if (E2Safe.PullDownEnable == 0)
                return false;
            else
                return true;
        }


        public bool GetSerNumEnable()
        {
            if (E2Safe.SerNumEnable == 0)
                return false;
            else
                return true;
        }


        public bool GetUsbVersionEnable()
        {
            if (E2Safe.USBVersionEnable == 0)
                return false;
            else
                return true;
        }


        /// <summary>
        /// Returns the raw stored number, not a bool: 0x200 comes back as 512.
        /// </summary>
        public int GetUsbVersion()
        {
            return E2Safe.USBVersion;
        }
        #endregion


        /// <summary>
        /// Returns "OK", "Eeprom not programmed", or "Error " plus the enum name, for example
        /// "Error FT_DEVICE_NOT_OPENED"; E2Safe is overwritten in every case.
        /// </summary>
        public unsafe string LoadStructureFromDevice(IntPtr hPort)
        {
            FT_STATUS FTStatus;

            // Fix up the byte pointers
            byte[] fixBuf1 = new byte[64];
            byte[] fixBuf2 = new byte[64];
            byte[] fixBuf3 = new byte[64];
            byte[] fixBuf4 = new byte[64];

            byte TestByte;

            // The buffers are pinned so the driver can write the four strings into them. The
            // conversion to managed strings has to happen inside the innermost block, because the
            // pointers are only valid while the arrays stay pinned.
            fixed (byte* Man = &fixBuf1[0])
            {
                fixed (byte* ManId = &fixBuf2[0])
                {
                    fixed (byte* Desc = &fixBuf3[0])
                    {
                        fixed (byte* SerNo = &fixBuf4[0])
                        {
                            TestByte = *ManId;
                            
                            // Assign the pointers to the E2 structure
                            E2Data.Manufacturer = Man;
                            E2Data.ManufacturerId = ManId;
                            TestByte = *E2Data.ManufacturerId;
                            E2Data.Description = Desc;
                            E2Data.SerialNumber = SerNo;
                            // Signature2 is set before the read so the header matches the value
                            // that the FT_PROGRAM_DATA field comments require.
                            E2Data.Signature2 = 0xffffffff;

                            // Read data from the A/D's EEPROM and write to 'E2Data' (unsafe) (union FT_PROGRAM_DATA) structure
                            FTStatus = FT_EE_Read(hPort, ref E2Data);

                            TestByte = *E2Data.ManufacturerId;

                            // Write from 'E2Data' (unsafe) (union FT_PROGRAM_DATA) to safe (_EepromProgramStruct)
                            E2Safe = ConvertProgramStructToSafe(E2Data);
                            TestByte = *E2Data.ManufacturerId;
                        }
                    }
                }   // End fixing pointers
            }


            // Only FT_EEPROM_NOT_PROGRAMMED gets its own wording; every other failure code is
            // reported by its enum name.
            if (FTStatus == FT_STATUS.FT_OK)
                return "OK";
            else
                if (FTStatus == FT_STATUS.FT_EEPROM_NOT_PROGRAMMED)
                {
                    return ("Eeprom not programmed");
                }
                else
                {
                    return ("Error " + FTStatus.ToString());
                }

        }   // End LoadStructureFromDevice()

        /// <summary>
        /// Writes every field of E2Safe to the device EEPROM. Returns "OK", a fixed message for
        /// FT_EEPROM_WRITE_FAILED, or "Error " plus the enum name after showing a message box.
        /// </summary>
        public unsafe string StoreStructureToDevice(IntPtr hPort)
        {
            FT_STATUS FTStatus;

            // Fix up the byte pointers
            byte[] fixBuf1 = new byte[64];
            byte[] fixBuf2 = new byte[64];
            byte[] fixBuf3 = new byte[64];
            byte[] fixBuf4 = new byte[64];
            

            byte TestByte;

            // The strings go into the pinned buffers before the structure is built. A null string
            // in E2Safe makes GetBytes throw before anything is sent to the device, and each
            // string longer than 63 characters is cut to fit.
            fixed (byte* Man = &fixBuf1[0])
            {
                fixed (byte* ManId = &fixBuf2[0])
                {
                    fixed (byte* Desc = &fixBuf3[0])
                    {
                        fixed (byte* SerNo = &fixBuf4[0])
                        {
                            // Convert string values to byte arrays
                            StringToByteArray(E2Safe.Manufacturer, ref fixBuf1);
                            StringToByteArray(E2Safe.ManufacturerId, ref fixBuf2);
                            TestByte = *ManId; // TEST LINE!
                            StringToByteArray(E2Safe.Description, ref fixBuf3);
                            StringToByteArray(E2Safe.SerialNumber, ref fixBuf4);

                            // Convert safe structure values to an unsafe structure
                            E2Data = ConvertProgramStructToUnsafe(E2Safe);
                            // ConvertProgramStructToUnsafe leaves the four string pointers null,
                            // so they are pointed at the pinned buffers only after that conversion
                            // has run.
                            E2Data.Manufacturer = Man;
                            E2Data.ManufacturerId = ManId;
                            TestByte = *ManId;
                            TestByte = *E2Data.ManufacturerId;
                            E2Data.Description = Desc;
                            E2Data.SerialNumber = SerNo;
                            // The driver reads the strings through the pointers during this call,
                            // while the buffers are still pinned.
                            FTStatus = FT_EE_Program(hPort, ref E2Data);
                            TestByte = *E2Data.ManufacturerId;

                        }
                    }
                }   // End fixing pointers
            }
            if (FTStatus == FT_STATUS.FT_OK)
                return "OK";
            else
                if (FTStatus == FT_STATUS.FT_EEPROM_WRITE_FAILED)
                {
                    return ("FT_STATUS: Eeprom Write Failed");
                }
                else
                {
                    // Every status other than OK and write-failed shows this dialog, which blocks
                    // until the user dismisses it.
                    MessageBox.Show("Burn USB Eeprom failed in StoreStructureToDevice");
                    return ("Error " + FTStatus.ToString());
                }
        }   // End StoreStructureToDevice

        #region Conversion Functions



        /// <summary>
        /// Copies each numeric field unchanged and reads each string pointer up to its first zero
        /// byte. Every string pointer must therefore point at readable, zero-terminated memory when
        /// this runs.
        /// </summary>
        private unsafe FT_PROGRAM_DATA_SAFE ConvertProgramStructToSafe(FT_PROGRAM_DATA UnsafeData)
        {
            return new FT_PROGRAM_DATA_SAFE()
            {
                VendorId = UnsafeData.VendorId,
                ProductId = UnsafeData.ProductId,
                MaxPower = UnsafeData.MaxPower,
                PnP = UnsafeData.PnP,
                SelfPowered = UnsafeData.SelfPowered,
                RemoteWakeup = UnsafeData.RemoteWakeup,
                Rev4 = UnsafeData.Rev4,
                IsoIn = UnsafeData.IsoIn,
                IsoOut = UnsafeData.IsoOut,
                PullDownEnable = UnsafeData.PullDownEnable,
                SerNumEnable = UnsafeData.SerNumEnable,
                USBVersionEnable = UnsafeData.USBVersionEnable,
                USBVersion = UnsafeData.USBVersion,
                Manufacturer = BytePtrToString(UnsafeData.Manufacturer),
                ManufacturerId = BytePtrToString(UnsafeData.ManufacturerId),
                Description = BytePtrToString(UnsafeData.Description),
                SerialNumber = BytePtrToString(UnsafeData.SerialNumber)
            };
        }   // End ConvertProgramStructToSafe


        /// <summary>
        /// Converts every byte, zeros included, with no stop at a terminator: { 0x41, 0x42, 0x00 }
        /// gives a three-character string ending in a NUL char.
        /// </summary>
        private String ByteArrayToString(byte[] InString)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            int CountIn = InString.Length;
            for (int count = 0; count < CountIn; count++)
            {
                stringBuilder.Append((char)InString[count]);
            }
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Walks the bytes until the first zero and maps each byte straight to the char with the
        /// same code: 0x41 0x42 0x00 gives "AB". A buffer that is still all zeros gives "".
        /// </summary>
        private unsafe string BytePtrToString(byte* InString)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            byte* working = InString;
            while (*working != 0)
            {
                stringBuilder.Append((char)*working);
                working++;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Unlike ConvertProgramStructToUnsafe, this copies each string into unmanaged memory
        /// through StringToBytePtr and leaves every header field, Signature2 included, at zero.
        /// </summary>
        private unsafe FT_PROGRAM_DATA ConvertProgramStructToUnsafe_Old(FT_PROGRAM_DATA_SAFE SafeData)
        {
            return new FT_PROGRAM_DATA()
            {
                VendorId = SafeData.VendorId,
                ProductId = SafeData.ProductId,
                MaxPower = SafeData.MaxPower,
                PnP = SafeData.PnP,
                SelfPowered = SafeData.SelfPowered,
                RemoteWakeup = SafeData.RemoteWakeup,
                Rev4 = SafeData.Rev4,
                IsoIn = SafeData.IsoIn,
                IsoOut = SafeData.IsoOut,
                PullDownEnable = SafeData.PullDownEnable,
                SerNumEnable = SafeData.SerNumEnable,
                USBVersionEnable = SafeData.USBVersionEnable,
                USBVersion = SafeData.USBVersion,
                Manufacturer = StringToBytePtr(SafeData.Manufacturer),
                ManufacturerId = StringToBytePtr(SafeData.ManufacturerId),
                Description = StringToBytePtr(SafeData.Description),
                SerialNumber = StringToBytePtr(SafeData.SerialNumber)
            };
        }   // End ConvertProgramStructToUnsafe_Old


        /// <summary>
        /// Fills the header (Signature1 and Version left at zero) and all numeric fields; the
        /// string pointers are left null for the caller to attach.
        /// </summary>
        private unsafe FT_PROGRAM_DATA ConvertProgramStructToUnsafe(FT_PROGRAM_DATA_SAFE SafeData)
        {
            return new FT_PROGRAM_DATA()
            {
                Signature2 = 0xffffffff,
                VendorId = SafeData.VendorId,
                ProductId = SafeData.ProductId,
                MaxPower = SafeData.MaxPower,
                PnP = SafeData.PnP,
                SelfPowered = SafeData.SelfPowered,
                RemoteWakeup = SafeData.RemoteWakeup,
                Rev4 = SafeData.Rev4,
                IsoIn = SafeData.IsoIn,
                IsoOut = SafeData.IsoOut,
                PullDownEnable = SafeData.PullDownEnable,
                SerNumEnable = SafeData.SerNumEnable,
                USBVersionEnable = SafeData.USBVersionEnable,
                USBVersion = SafeData.USBVersion
            };
        }   // End ConvertProgramStructToUnsafe


        /// <summary>
        /// Returns the ASCII bytes plus one trailing zero: "AB" becomes { 0x41, 0x42, 0x00 }.
        /// ASCIIEncoding turns each non-ASCII char into '?'.
        /// </summary>
        private byte[] StringToByteArray(string InString)
        {
            byte[] ReturnBytes;
            ASCIIEncoding enc = new ASCIIEncoding();

            ReturnBytes = enc.GetBytes(InString);
            byte[] OutBytes = new byte[ReturnBytes.Length + 1];

            for (int count = 0; count < ReturnBytes.Length; count++)
                OutBytes[count] = ReturnBytes[count];

            OutBytes[ReturnBytes.Length] = 0;   // NULL at the end

            return OutBytes;
        }   // End StringToByteArray


        /// <summary>
        /// Copies at most OutBytes.Length - 1 bytes and then writes a zero just after them, so a
        /// longer string is cut to 63 characters for a 64-byte buffer.
        /// </summary>
        private void StringToByteArray(String InString, ref byte[] OutBytes)
        {
            byte[] ReturnBytes;
            ASCIIEncoding enc = new ASCIIEncoding();

            ReturnBytes = enc.GetBytes(InString);

            int MinLength = Math.Min(ReturnBytes.Length, OutBytes.Length - 1);
            int count;
            for (count = 0; count < MinLength; count++)
            {
                OutBytes[count] = ReturnBytes[count];
            }
            OutBytes[count] = 0;
        }   // End StringToByteArray (version 2)

        /// <summary>
        /// Copies the string as zero-terminated ASCII into unmanaged memory, which stays allocated.
        /// </summary>
        private unsafe byte* StringToBytePtr(string InString)
        {
            return (byte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(InString);
        }   // End StringToBytePtr

        #endregion


        /// <summary>
        /// Reads word offsets 0 to 63 one at a time, and each array entry holds the word read at
        /// that offset.
        /// </summary>
        internal static unsafe uint[] DumpE2Contents(IntPtr hPort)
        {
            uint TotalBytes = 64;
            uint[] BytesOut = new uint[TotalBytes];

            for (uint WordOffset = 0; WordOffset < TotalBytes; WordOffset++)
            {
                uint Word;
                FT_STATUS FTStatus = FT_ReadEE(hPort, WordOffset, out Word);

                // A failed read leaves that entry at zero, shows a dialog, and the loop goes on to
                // the next offset, so one bad device can raise up to 64 dialogs.
                if (FTStatus == FT_STATUS.FT_OK)
                {
                    BytesOut[WordOffset] = Word;
                }
                else
                {
                    MessageBox.Show("FT_ReadEE Unsuccessful");
                }
            }

            return BytesOut;
        }   // End DumpE2Contents


        /// <summary>
        /// Loads a structure of type _EEDATA_EX from the device and copies it into E2Safe, as
        /// LoadStructureFromDevice does
        /// </summary>
        /// <param name="hPort">Port Handle</param>
        internal unsafe FT_STATUS LoadExStructureFromDevice(IntPtr hPort)
        {
            byte[] fixBuf1 = new byte[64];
            byte[] fixBuf2 = new byte[64];
            byte[] fixBuf3 = new byte[64];
            byte[] fixBuf4 = new byte[64];

            FT_STATUS FTStatus = FT_STATUS.FT_OK;
            FT_PROGRAM_DATA V3500StructurePtr = new FT_PROGRAM_DATA();

            fixed (byte* Man = &fixBuf1[0])
            {
                fixed (byte* ManId = &fixBuf2[0])
                {
                    fixed (byte* Desc = &fixBuf3[0])
                    {
                        fixed (byte* SerNo = &fixBuf4[0])
                        {
                            // The four pinned buffers are passed as separate arguments, so the
                            // driver writes the strings straight into them instead of following
                            // pointers inside the structure.
                            FTStatus = FT_EE_ReadEx(hPort, ref V3500StructurePtr, Man, ManId, Desc, SerNo);

                            // The structure's pointers are set to the same buffers after the call,
                            // so the conversion below reads what the driver just wrote.
                            V3500StructurePtr.Manufacturer = Man;
                            V3500StructurePtr.ManufacturerId = ManId;
                            V3500StructurePtr.Description = Desc;
                            V3500StructurePtr.SerialNumber = SerNo;

                            // Runs even when the read failed; in that case any buffer the driver
                            // left untouched is all zeros and converts to an empty string.
                            E2Safe = ConvertProgramStructToSafe(V3500StructurePtr);
                        }
                    }
                }
            }
            // Unlike LoadStructureFromDevice, this returns the raw status, so the caller decides
            // how to report a failure.
            return FTStatus;
        }   // End LoadExStructureFromDevice
    }
}
