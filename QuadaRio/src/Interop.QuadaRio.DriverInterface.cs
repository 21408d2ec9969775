/*
 * Declares a COM interface through which managed code drives an unmanaged object: it reports and
 * clears errors, sets run and log modes, opens and switches port connections, reads and writes
 * identity values and NVRAM records, and starts and stops radio test transmissions. The interface
 * is [ComImport] with no InterfaceType attribute, so the runtime treats it as dual. Early-bound
 * calls therefore go by vtable slot in declaration order, and DispIds matter only to late-bound
 * IDispatch callers. No member sets PreserveSig, so each native method returns an HRESULT. A
 * failing HRESULT is thrown as a COMException, and the declared C# return value is the native
 * [out, retval] parameter.
 */
namespace QuadaRio {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    

    /// <summary>
    /// Contains the members as defined by the QuadaRio, as of version 1.0.</summary>
    [ComImport]
    [TypeLibType(((short)(4160)))]
    [Guid("B78F8F84-8BC1-4F5F-9B98-93E38AC87FA5")]
    public interface IUUT_Driver
    {
        
        /// <summary>
        /// This member takes the first custom vtable slot, after the three IUnknown and four
        /// IDispatch slots. Every later declaration depends on its position, so reordering,
        /// inserting or removing any member shifts which native function each call reaches. Its
        /// DispId has a different form from the small numbers used further down, and late-bound
        /// callers must use it exactly as written.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        int GetLastError();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        int ClearError();
        
        /// <summary>
        /// The int error code is passed by value. The BSTR that comes back is turned into a managed
        /// string and freed by the marshaler. A null BSTR arrives as a null string, so check the
        /// result before using the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetErrorInfo([In] int errorcode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        int SetRunMode([In] int mode);
        
        /// <summary>
        /// DispIds here run 7, then 5, then 6, and 22 comes before 21 further down. Only
        /// declaration order decides which native slot is called, so leave these members in place
        /// even though the numbers look out of sequence. The filename BSTR is built for the call
        /// and freed after it returns, so the pointer the native side sees is valid only during the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        int SetLogMode([In] int mode, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        int SetSPMetaDebugMode([In] int mode, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        int SetMetaDebugMode([In] int mode, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        int SetSPBromDebugMode([In] int mode, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        int MetaAppGetAviHandle();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        int MetaAppHandleInit();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        int SPMetaGetAviHandle();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int SPMetaHandleInit();
        
        /// <summary>
        /// Timeout is uint here, so a C# int must be cast explicitly. An unchecked cast of -1
        /// arrives as 4294967295. Other members take an int Timeout instead, so a timeout variable
        /// cannot be shared between the two kinds without a conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string EnumFirstUSBID([In] uint Timeout);
        
        /// <summary>
        /// DoEvent and Delay are void in C#, but the native methods still return an HRESULT, and a
        /// failing one is thrown rather than dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        void DoEvent();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void Delay([In] uint time);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        int EnumFirstUSBVCOM([In] uint Timeout);
        
        /// <summary>
        /// Port and Timeout are both int and sit next to each other, so swapping them still
        /// compiles. The native side reads them strictly by position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        int IntoMetaByFD232([In] int port, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        int IntoMetaByUSB([In] int port, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        int InitBPL_NVRAM([In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        int InitAP_NVRAM([In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSN();
        
        /// <summary>
        /// The imei_n index chooses which entry is read. SetIMEI below and SetIMEINoVerify further
        /// down take the same int index followed by the IMEI string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetIMEI([In] int imei_n);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        int SetIMEI([In] int imei_n, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI);
        
        /// <summary>
        /// Unlike IntoMetaByFD232 and IntoMetaByUSB above, this method and its USB counterpart take
        /// the timeout as uint, so a negative int value must be cast and wraps as described for
        /// EnumFirstUSBID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        int Switch2SPMetaByFD232([In] int port, [In] uint Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        int Switch2SPMetaByUSB([In] int port, [In] uint Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        int WriteBTAddress([In] [MarshalAs(UnmanagedType.BStr)] string Address);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadBTAddress();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        int ClosePort();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        int WriteWIFIAddress([In] [MarshalAs(UnmanagedType.BStr)] string Address);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadWIFIAddress();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        int SetCleanBootFlag();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        int SPMetaDisconnect();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        int DeInitAllMetaHandle();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        int InitAllMetaHandle();
        
        /// <summary>
        /// The arfcn and dac parameters are short, a 16-bit range from -32768 to 32767, while the
        /// others are int. An int such as 40000 needs a cast, and an unchecked (short)40000 arrives
        /// as -25536.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        int Set_Meta_Rf_NB_Tx([In] short arfcn, [In] int tsc, [In] int pcl, [In] int frames, [In] short dac, [In] int Timeout);
        
        /// <summary>
        /// No argument is passed, so which transmission this ends is not chosen by anything sent
        /// from managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        int Set_Meta_Rf_Stop();
        
        /// <summary>
        /// All five parameters are int, so a misordered band, frequency or index argument compiles
        /// silently and is passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        int Set_Meta_3Grf_Dpch_Tx([In] int band, [In] int ul_freq, [In] int idx, [In] int afc_dac, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        int MetaDisconnect();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        int Set_Meta_3Grf_Stop();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        int ClosePort_NoReturn();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        int LoadCOMDriverLicense([In] [MarshalAs(UnmanagedType.BStr)] string sFn);
        
        /// <summary>
        /// The signature has two strings followed by a uint length. CheckSNFromAP further down puts
        /// an int length first and the same two strings after it, so a call copied from one to the
        /// other must be reordered.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string CheckSNOld([In] [MarshalAs(UnmanagedType.BStr)] string sMstype_file, [In] [MarshalAs(UnmanagedType.BStr)] string sDBName, [In] uint iSNLength);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        int GetIncrementCOMPortWithFilter([In] [MarshalAs(UnmanagedType.BStr)] string PreloaderPortFilter, [In] [MarshalAs(UnmanagedType.BStr)] string BROMPortFilter, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        int Preloader_BootMode([In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        int Set_Meta_Rf_SelectBand([In] int band);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        int MetaAppDisconnect();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        int MetaShutDownTarget();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        int FD232_SPBootAsMeta([In] int port, [In] int Timeout);
        
        /// <summary>
        /// This method and WriteIMEICurrentRecordAW share the same first three parameters, an int
        /// count and two IMEI strings. Only this one adds a fourth string, sUserID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(49)]
        int WriteIMEIRecordDataAW([In] int Num, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI1, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI2, [In] [MarshalAs(UnmanagedType.BStr)] string sUserID);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        int WriteIMEICurrentRecordAW([In] int Num, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI1, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI2);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        int IntoSPMetaByFD232([In] int port, [In] uint Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        int IntoSPMetaByUSB([In] int port, [In] uint Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string CheckSNFromAP([In] int len, [In] [MarshalAs(UnmanagedType.BStr)] string sMstype_file, [In] [MarshalAs(UnmanagedType.BStr)] string sDBName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(54)]
        int WriteGroupSN([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(55)]
        int GetIntoSPMetaStatus();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(56)]
        int GetPortOpenStatus();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(57)]
        int SPMetaGetTargetVerInfo2();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(58)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string SPMetaGetBuildDispID();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(59)]
        int MetaGetTargetVerInfo();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(60)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string MetaGetModemSWVer();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61)]
        int MetaDisconnectAndShutdown();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62)]
        int SetSN([In] [MarshalAs(UnmanagedType.BStr)] string sSN);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(63)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64)]
        int WriteHdcpKeyFile([In] [MarshalAs(UnmanagedType.BStr)] string KeyFile);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(65)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSWVerWithCountryCode();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(66)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetInternalSWVer();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(67)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSWBuildVer();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(68)]
        int GetTempLicense([In] [MarshalAs(UnmanagedType.BStr)] string sKey);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(69)]
        int SetFirstNVRAMInit([In] int status);
        
        /// <summary>
        /// bIsUSB is a plain int, not bool, so the value crosses unchanged as a 32-bit integer with
        /// no VARIANT_BOOL conversion. The two filter strings are marshaled as BSTRs that live only
        /// for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(70)]
        int ConnectWithPreloader([In] int port, [In] int bIsUSB, [In] [MarshalAs(UnmanagedType.BStr)] string PreloaderPortFilter, [In] [MarshalAs(UnmanagedType.BStr)] string BROMPortFilter, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(71)]
        int ConnectWithKernelPort([In] int port, [In] int bIsUSB, [In] int bIsSPMeta, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(72)]
        int GetSPModemInfo();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(73)]
        int APSwithToModemMeta([In] int port, [In] int bIsUSB, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(74)]
        int ModemSwitchToAPMeta([In] int port, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(75)]
        int LoadModemDatabase([In] int MDindex, [In] int bIsDualModem, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(76)]
        int SetupMetaModeParameters([In] int iAutoMetaMode);
        
        /// <summary>
        /// The frequency is ushort, limited to 0 through 65535, so larger values must be cast and
        /// wrap. The target power crosses as an 8-byte double, and the band as a uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(77)]
        int SetMETAERfApcSToneTx([In] uint uiBand, [In] ushort ulFrequency, [In] double dTargetPower);
        
        /// <summary>
        /// The band here is a byte, 0 through 255, unlike the int or uint bands of other radio
        /// members. This call returns only an int. The float value comes through GetRssiVal, a
        /// separate call that takes its own byte argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(78)]
        int GetMETAERfRssi([In] byte band, [In] ushort sDlFrequency, [In] int iTempind, [In] int iRxGain);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(79)]
        float GetRssiVal([In] byte iRxd);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(80)]
        int METAERfStopTM();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(81)]
        int GetRfCapability();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(82)]
        int SetAfcSinWaveDetection([In] int bSineWave);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(83)]
        int SwitchMDByIndex([In] int MDindex);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(84)]
        int SwitchMDByIndexEx([In] int MDindex);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(85)]
        int MetaDSDA_ExternalModemBackup();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(86)]
        int SPMetaIntoWlanTestMode();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(87)]
        int SPMetaWlanTxOn([In] int rate, [In] int channel, [In] int pwr, [In] int iAntenna, [In] int iTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(88)]
        int SPMetaWlanTxOff();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(89)]
        int SPMetaSetAutoADBFlag([In] int iFuncID, [In] int iTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(90)]
        int WriteGroupSN_ForDC([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        /// <summary>
        /// Unlike ReadGroupSN above, this read takes an int len argument. Nothing in the interop
        /// layer checks it against the string that comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(91)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN_ForDC([In] int len);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(92)]
        int SPDisconnectIntoMeta();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(93)]
        int WriteGroupSN_ForTelmeRo([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(94)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN_ForTelmeRo();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(95)]
        int SetModemTraceMode([In] int mode, [In] [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(96)]
        int WriteGroupSN_ForTALRILOR_WifiOnly([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(97)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN_ForTALRILOR_WifiOnly();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(98)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSNFromAP([In] int len);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(99)]
        int WriteCountryCode_ForTALRILOR([In] [MarshalAs(UnmanagedType.BStr)] string code);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadCountryCode_ForTALRILOR();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        int GetAFCInitDAC();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        int GetEncryptSupport([In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        int SPMetaConnectInMeta([In] int port, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string CheckMMIResult_ForTALRILOR();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        int GetKeyProvisioning_TO([In] int iFuncID, [In] int iTimeOut, [In] [MarshalAs(UnmanagedType.BStr)] string Cmpfile);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetKeyProvPara([In] int mode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        int SPMetaGPSOpen();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(108)]
        int SPMetaGPSClose();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(109)]
        int SPMetaGPSGetCNo([In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        int GetGPSCNo();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        int WriteGroupSN_ForLC([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(112)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN_ForLC([In] int len);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        int SwitchToC2KModem([In] [MarshalAs(UnmanagedType.BStr)] string etslogfile);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(114)]
        int WriteC2KMEID([In] [MarshalAs(UnmanagedType.BStr)] string meid, [In] int len);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(115)]
        int Meta_C2K_Disconnect();
        
        /// <summary>
        /// All seven parameters are int, so swapping any two still compiles. The native side
        /// receives them strictly by position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(116)]
        int Meta_C2K_TransmitterCtrl([In] int enable, [In] int txrfmode, [In] int ctrlmode, [In] int pamode, [In] int band, [In] int chan, [In] int power);
        
        /// <summary>
        /// The tone frequency is uint and allows values up to 4294967295. Enable is a plain int
        /// passed without bool conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(117)]
        int Meta_C2K_TxTone([In] int enable, [In] uint freqHz);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(118)]
        int Meta_C2K_Deinit();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(119)]
        int SPMetaReboot([In] int Delay);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(120)]
        int ConnectWithKernelPortSkipDBCheck([In] int port, [In] int bIsUSB, [In] int bIsSPMeta, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(121)]
        int WriteGroupSN_ForWT([In] [MarshalAs(UnmanagedType.BStr)] string sGroupSN);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(122)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadGroupSN_ForWT();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(123)]
        int SPMetaBTModTxOn([In] int chan, [In] int pwr_lev, [In] int pattern, [In] int DH, [In] int iTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(124)]
        int SPMetaBTModTxOff();
        
        /// <summary>
        /// This method has exactly the same parameter list as ConnectWithPreloader, so a call
        /// compiles against either one. Only the vtable slot, and therefore the native function
        /// reached, differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(125)]
        int ConnectWithPreloaderByPort([In] int port, [In] int bIsUSB, [In] [MarshalAs(UnmanagedType.BStr)] string PreloaderPortFilter, [In] [MarshalAs(UnmanagedType.BStr)] string BROMPortFilter, [In] int Timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(126)]
        int SPMetaSetMetaLogFlag([In] int iFuncID, [In] int iTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(127)]
        int SPMetaWlanGetRSSI([In] int rate, [In] int channel, [In] int iTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(128)]
        int SetMultiThreadMode([In] int index);
        
        /// <summary>
        /// The data string comes first in this write, followed by the label and offset. ReadAPNVm
        /// below takes the label and offset first and adds a field size. WriteBPNVm and ReadBPNVm
        /// further down have the same shapes, so argument lists are not interchangeable between
        /// reads and writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(129)]
        int WriteAPNVm([In] [MarshalAs(UnmanagedType.BStr)] string s_cCode, [In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(130)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadAPNVm([In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset, [In] int FieldSize);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(131)]
        int BromSetDebugMode([In] [MarshalAs(UnmanagedType.BStr)] string f_Path, [In] int enable);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(132)]
        int ConnectToTargetBootRom([In] int ComPort);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(133)]
        int LoadScatter([In] [MarshalAs(UnmanagedType.BStr)] string scatterFilePath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(134)]
        int LoadDownloadAgent([In] [MarshalAs(UnmanagedType.BStr)] string dAFilePath, [In] int dAValidation);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(135)]
        int ConnectToTargetFlash([In] int ComPort);
        
        /// <summary>
        /// This method carries DispId 1 but sits far down the declaration, so its vtable slot
        /// follows this position, not its DispId. It returns only an int and has no out parameter,
        /// so any string result must be fetched with another call such as ReadCustomerFuncDataOut.
        /// data_in_len is passed separately from data_in, and nothing in the interop layer ties it
        /// to the string's actual length.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        int CustomerFunc([In] int Timeout, [In] [MarshalAs(UnmanagedType.BStr)] string data_in, [In] int data_in_len, [In] int type, [In] int dummy_in);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(136)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadCustomerFuncDataOut();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(137)]
        int BootIntoSpMeta([In] int ComPort);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(138)]
        int WriteBPNVm([In] [MarshalAs(UnmanagedType.BStr)] string s_Code, [In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(139)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadBPNVm([In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset, [In] int FieldSize);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(142)]
        int BootIntoSpMeta_r([In] int port, [In] int ComPort);
        
        /// <summary>
        /// nvItem is sbyte, a signed 8-bit range from -128 to 127. A byte value such as 200 must be
        /// cast and arrives as -56.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(154)]
        int WriteApNVm_HexItem([In] sbyte nvItem, [In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(166)]
        int GetBpNVramLength_r([In] int port);

        /// <summary>
        /// The caller passes bufferSize. GetBpNVramLength_r above takes the same port argument and
        /// returns an int, which is the only length value this interface offers for the same port.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(167)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetAllBpNVramLID_r([In] int port, [In] int bufferSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(169)]
        int GetRecordStructNameLength([In] [MarshalAs(UnmanagedType.BStr)] string logicID);

        /// <summary>
        /// This method takes the same kind of logic-ID string as GetRecordStructNameLength above,
        /// plus a caller-supplied length. The marshaler does not derive that length from anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(170)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetRecordStructNames([In] [MarshalAs(UnmanagedType.BStr)] string Lid, [In] int length);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(171)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetAvailableLids([In] int port);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(172)]
        int GetAvailableRecords([In] int port, [In] [MarshalAs(UnmanagedType.BStr)] string Lid);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(173)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string NVRam_ReadLidRec([In] int port, [In] [MarshalAs(UnmanagedType.BStr)] string Lid, [In] int Rec);

        /// <summary>
        /// Unlike NVRam_ReadLidRec above, this length query takes no port argument, only the Lid
        /// string and record number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(174)]
        int NVRam_ReadLidRec_Length([In] [MarshalAs(UnmanagedType.BStr)] string Lid, [In] int Rec);

        /// <summary>
        /// The record values and the null values travel as two separate BSTRs, and, like the length
        /// query, this write takes no port argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(175)]
        int NVRam_WriteLidRec([In] [MarshalAs(UnmanagedType.BStr)] string Lid, [In] int Rec, [In] [MarshalAs(UnmanagedType.BStr)] string recordValues, [In] [MarshalAs(UnmanagedType.BStr)] string recordNULLValues);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(176)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string NVRAM_ReadLidRec_Zero([In] int port, [In] [MarshalAs(UnmanagedType.BStr)] string Lid, [In] int Rec);

        /// <summary>
        /// DispId 168 appears after 176. As elsewhere, only the declaration position fixes the
        /// native slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(168)]
        int GetBatteryVoltage();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(177)]
        int SwitchApToModem([In] int ComPort);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(178)]
        int ConnectToKernelPort([In] int ComPort, [In] int Timeout);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(179)]
        int IsAlive([In] int port, [In] int Timeout);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(180)]
        int NVRam_CopyToBackupPart([In] int port);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(181)]
        int MetaConn_SetLog([In] [MarshalAs(UnmanagedType.BStr)] string path);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(182)]
        int Connect_MetaConn([In] int port, [In] int ComPort);

        
        /// <summary>
        /// DispId 184 is declared before 183, and the next several members keep their numbers in
        /// this order. Do not sort them by DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(184)]
        int WriteCleanAPNVM([In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset, [In] int buffSize);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(183)]
        int ConfirmSN([In] [MarshalAs(UnmanagedType.BStr)] string sn, [In] int len);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(185)]
        int SetRunningFlag_ForWT([In] int iTime);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(186)]
        int WriteTestFlag_ForHQ([In] int index, [In] int flag);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(187)]
        int WriteAPTestFlag_ForHQ([In] int index, [In] int flag);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(188)]
        int CheckAPTestFlag_ForHQ([In] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(189)]
        int CheckAPTestFlag_P_ForTALRILOR([In] int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(190)]
        int WriteANTFlag_ForLC([In] int passflag);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(191)]
        int BackBarcode_ForWT();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(192)]
        int SetCountryCode_ForWT([In] [MarshalAs(UnmanagedType.BStr)] string sCountry);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(193)]
        int SetIMEIToAW([In] int index, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI);
        
        /// <summary>
        /// The downlink channel is ushort, 0 through 65535. DispId 195 comes before 194 on the next
        /// member, and both stay in declaration order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(195)]
        int GetMETA_3Grf_Rssi([In] ushort sDlChannel, [In] int iTempind, [In] int iRxGain, [In] int iAntenna, [In] int iHwAGC);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(194)]
        int SetIMEINoVerify([In] int imei_n, [In] [MarshalAs(UnmanagedType.BStr)] string sIMEI);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(196)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMediatekSWVersion();

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(197)]
        int ConnectFactoryPreldr([In] int port, [In] int Timeout);

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(198)]
        int SPMetaClearDataCache();

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(199)]
        int WriteCleanBPNVM([In] [MarshalAs(UnmanagedType.BStr)] string NvLabelId, [In] int offset, [In] int buffSize);

        
        /// <summary>
        /// This member and the three after it carry DispIds 140, 141, 143 and 144, lower than most
        /// of the members above, yet they hold the final vtable slots. Any new member must be
        /// appended after the last of them, or existing slots will shift.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(140)]
        int GetCommMetaHandle();

        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(141)]
        int GetMtkDllCommTest();

        
        /// <summary>
        /// This setter is void in C#, but its HRESULT is still checked, so a native failure throws.
        /// Its value is a plain int, the same type the getter above returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(143)]
        void SetMtkDllCommTest([In] int value);

        
        /// <summary>
        /// This member holds the last vtable slot. Adding members after it leaves every existing
        /// slot unchanged, which is the only kind of edit that keeps earlier calls reaching the
        /// same native functions.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(144)]
        int SPMetaShutdownTarget();

    }
}
