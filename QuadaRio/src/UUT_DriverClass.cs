/*
 * Wraps a registered COM class so managed code can call it like an ordinary object: every method
 * is an extern stub that the runtime forwards to the native instance, converting strings to BSTRs
 * and passing ints, shorts, bytes, floats and doubles by value. The wrapper declares no fields, so
 * any connection or result state lives in the native object behind one instance, and calls that
 * depend on each other must reuse it. Each member carries a DispId by which late-bound callers
 * reach it. Events raised by the native side reach managed handlers through the source interface
 * named on the class. Failures come back two ways: a failing HRESULT is raised as an exception,
 * while the int and string results carry whatever the native method reports.
 */
namespace QuadaRio
{
    /// <summary>
    /// Runtime-callable wrapper for a registered COM class. The CLR creates the object through
    /// CoCreateInstance with the CLSID below, so the class must be registered on the station before
    /// the first `new UUT_DriverClass()`. No method here has a managed body; every call is routed
    /// to the COM object.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("659004F4-E427-42E4-8486-6D8EECA8E79C")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(QuadaRio.IUUT_DriverEvents))]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class UUT_DriverClass : IUUT_Driver, UUT_Driver, IUUT_DriverEvents_Event
    {
        /// <summary>
        /// 1610743808 is 0x60020000. It is far outside the small sequential ids used by the other
        /// members, so late-bound callers must use this exact value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610743808)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetLastError();

        /// <summary>
        /// DispIds are not in declaration order: 2 here, 5 and 6 appear after 7, and 1 sits near
        /// the end. Late-bound (IDispatch) callers bind by id, so renumbering or reordering the ids
        /// changes which native method runs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ClearError();

        /// <summary>
        /// The returned BSTR is converted to a managed string and freed by the marshaler. A null
        /// BSTR arrives as null, so callers should test for null as well as empty.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetErrorInfo([System.Runtime.InteropServices.In] int errorcode);

        /// <summary>
        /// mode is passed as a plain int. Any range check happens on the native side, not here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetRunMode([System.Runtime.InteropServices.In] int mode);

        /// <summary>
        /// A null filename is marshalled as a null BSTR, not as an empty string. The two may be
        /// handled differently by the native side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetLogMode([System.Runtime.InteropServices.In] int mode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Same (int mode, BSTR filename) shape as SetLogMode, but a different DispId. Arguments of
        /// identical types in identical order mean a call to the wrong one of these still compiles,
        /// so check the name and not just the signature.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetSPMetaDebugMode([System.Runtime.InteropServices.In] int mode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// DispId 6 here and DispId 5 on the method above: the two ids are swapped relative to the
        /// alphabetical and "SP" order of the names, so late-bound code must not assume a pattern.
        /// </summary>
        [System.Runtime.InteropServices.DispId(6)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetMetaDebugMode([System.Runtime.InteropServices.In] int mode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// DispId 8 follows SetLogMode's 7. The filename goes in as a BSTR on each call; nothing is
        /// stored on the managed side, so a later call with a different filename simply passes the
        /// new path.
        /// </summary>
        [System.Runtime.InteropServices.DispId(8)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetSPBromDebugMode([System.Runtime.InteropServices.In] int mode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Takes no arguments and returns an int. The value is produced by the native object, so
        /// its meaning depends on earlier calls to that same instance rather than on anything held
        /// in this wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaAppGetAviHandle();

        /// <summary>
        /// No arguments. Any handle it sets up lives in the native object, which is why it must be
        /// called on the same instance that later uses that handle.
        /// </summary>
        [System.Runtime.InteropServices.DispId(10)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaAppHandleInit();

        /// <summary>
        /// Same no-argument, int-returning shape as MetaAppGetAviHandle but a distinct DispId (11
        /// versus 9); the two are separate native entry points.
        /// </summary>
        [System.Runtime.InteropServices.DispId(11)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaGetAviHandle();

        /// <summary>
        /// Pairs in shape with MetaAppHandleInit (DispId 10). Both take nothing, so the only thing
        /// that separates them at the call site is the name and id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(12)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaHandleInit();

        /// <summary>
        /// Timeout is unsigned here, while several connect methods take a signed int. A negative
        /// int cast to uint becomes a very large wait, e.g. -1 becomes 4294967295.
        /// </summary>
        [System.Runtime.InteropServices.DispId(13)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string EnumFirstUSBID([System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// DoEvent and Delay return void. A failing HRESULT from either still throws, because no
        /// PreserveSig is declared.
        /// </summary>
        [System.Runtime.InteropServices.DispId(14)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void DoEvent();

        /// <summary>
        /// time is a uint, so a negative value cannot be passed without an explicit cast, which
        /// wraps it to a large number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(15)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Delay([System.Runtime.InteropServices.In] uint time);

        /// <summary>
        /// Shares EnumFirstUSBID's unsigned Timeout but returns an int instead of a BSTR. A literal
        /// such as 5000 converts to uint implicitly; an int variable needs an explicit cast, which
        /// wraps negatives.
        /// </summary>
        [System.Runtime.InteropServices.DispId(16)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int EnumFirstUSBVCOM([System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// port and Timeout are signed ints here. Compare IntoSPMetaByFD232, which takes the
        /// timeout as uint.
        /// </summary>
        [System.Runtime.InteropServices.DispId(17)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IntoMetaByFD232([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Same (int port, int Timeout) shape as IntoMetaByFD232. Because both arguments are int,
        /// swapping port and Timeout compiles without warning and passes, say, port 5000 and a 3 ms
        /// wait.
        /// </summary>
        [System.Runtime.InteropServices.DispId(18)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IntoMetaByUSB([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// The filename is marshalled into a freshly allocated BSTR for the call and released
        /// afterwards. A null string reaches the native side as a null BSTR, not as "".
        /// </summary>
        [System.Runtime.InteropServices.DispId(19)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int InitBPL_NVRAM([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Same single-BSTR shape as InitBPL_NVRAM with its own DispId (20 versus 19). Neither
        /// performs any managed check that the file exists; the path string is passed through as
        /// given.
        /// </summary>
        [System.Runtime.InteropServices.DispId(20)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int InitAP_NVRAM([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// DispId 22 is declared before GetIMEI's 21, so declaration order and id order disagree
        /// here. The serial string comes back as a BSTR and may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(22)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetSN();

        /// <summary>
        /// imei_n picks which IMEI slot to read. Its valid range is not checked on the managed
        /// side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(21)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetIMEI([System.Runtime.InteropServices.In] int imei_n);

        /// <summary>
        /// SetIMEI and SetIMEINoVerify (DispId 194) share the same parameter shape. They are
        /// separate native entry points and must not be swapped.
        /// </summary>
        [System.Runtime.InteropServices.DispId(23)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetIMEI([System.Runtime.InteropServices.In] int imei_n, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI);

        /// <summary>
        /// The Switch2SPMeta* and IntoSPMeta* methods take a uint timeout, while IntoMeta* takes an
        /// int. Keep the declared types, because the signature must match the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(24)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Switch2SPMetaByFD232([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// Matches Switch2SPMetaByFD232 exactly: signed port, unsigned Timeout. Passing an int
        /// timeout variable requires a cast; for example, (uint)(-1) becomes 4294967295.
        /// </summary>
        [System.Runtime.InteropServices.DispId(25)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Switch2SPMetaByUSB([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// The address is handed over as text in a BSTR. Any format or length rule for it is
        /// applied, if at all, by the native method, not by this declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispId(26)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteBTAddress([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address);

        /// <summary>
        /// Counterpart in shape to WriteBTAddress: no arguments, BSTR result. The marshaller copies
        /// the returned BSTR into a managed string and frees the native copy.
        /// </summary>
        [System.Runtime.InteropServices.DispId(27)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadBTAddress();

        /// <summary>
        /// Returns an int rather than void, so the caller can inspect a native result code; a
        /// failing HRESULT is still raised as an exception before that value is seen.
        /// </summary>
        [System.Runtime.InteropServices.DispId(28)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ClosePort();

        /// <summary>
        /// Mirrors WriteBTAddress in shape (one BSTR in, int out) with DispId 29. Address text is
        /// passed unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(29)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteWIFIAddress([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address);

        /// <summary>
        /// BSTR result with no arguments, DispId 30. As with the other string getters, test the
        /// result for null before using it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(30)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadWIFIAddress();

        /// <summary>
        /// Takes nothing and returns an int. Whatever flag it sets is held by the native side or
        /// the target; the wrapper keeps no record of it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(31)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetCleanBootFlag();

        /// <summary>
        /// DispId 32. Distinct from MetaDisconnect (38), MetaAppDisconnect (46) and
        /// Meta_C2K_Disconnect (115), which share the no-argument int shape.
        /// </summary>
        [System.Runtime.InteropServices.DispId(32)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaDisconnect();

        /// <summary>
        /// Declared before InitAllMetaHandle; their ids 33 and 34 follow that same order. The
        /// wrapper does not enforce any call order between the two.
        /// </summary>
        [System.Runtime.InteropServices.DispId(33)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int DeInitAllMetaHandle();

        /// <summary>
        /// No arguments. Any handles it creates belong to the native instance, so they are only
        /// reachable through calls on this same object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(34)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int InitAllMetaHandle();

        /// <summary>
        /// arfcn and dac are 16-bit shorts. Values above 32767 cannot be passed without wrapping to
        /// negative numbers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(35)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Set_Meta_Rf_NB_Tx([System.Runtime.InteropServices.In] short arfcn, [System.Runtime.InteropServices.In] int tsc, [System.Runtime.InteropServices.In] int pcl, [System.Runtime.InteropServices.In] int frames, [System.Runtime.InteropServices.In] short dac, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Takes no arguments, so it carries none of the arfcn, tsc, pcl, frames or dac values
        /// given to Set_Meta_Rf_NB_Tx; any stop applies to whatever the native object has active.
        /// </summary>
        [System.Runtime.InteropServices.DispId(36)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Set_Meta_Rf_Stop();

        /// <summary>
        /// All five arguments are 32-bit ints, including Timeout, which comes last.
        /// </summary>
        [System.Runtime.InteropServices.DispId(37)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Set_Meta_3Grf_Dpch_Tx([System.Runtime.InteropServices.In] int band, [System.Runtime.InteropServices.In] int ul_freq, [System.Runtime.InteropServices.In] int idx, [System.Runtime.InteropServices.In] int afc_dac, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// No-argument int method with DispId 38; not interchangeable with SPMetaDisconnect or
        /// MetaAppDisconnect despite the shared shape.
        /// </summary>
        [System.Runtime.InteropServices.DispId(38)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaDisconnect();

        /// <summary>
        /// No arguments, DispId 39. It takes none of the band, frequency or timeout values passed
        /// to Set_Meta_3Grf_Dpch_Tx.
        /// </summary>
        [System.Runtime.InteropServices.DispId(39)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Set_Meta_3Grf_Stop();

        /// <summary>
        /// ClosePort_NoReturn is a separate DispId (40) from ClosePort (28). Both still return an
        /// int through the interop signature.
        /// </summary>
        [System.Runtime.InteropServices.DispId(40)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ClosePort_NoReturn();

        /// <summary>
        /// sFn is passed as a BSTR; a null reference becomes a null BSTR. The int result is
        /// whatever the native method returns.
        /// </summary>
        [System.Runtime.InteropServices.DispId(41)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int LoadCOMDriverLicense([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFn);

        /// <summary>
        /// iSNLength is unsigned, while the related CheckSNFromAP takes a signed len first. The
        /// argument order differs between the two.
        /// </summary>
        [System.Runtime.InteropServices.DispId(42)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string CheckSNOld([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sMstype_file, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sDBName, [System.Runtime.InteropServices.In] uint iSNLength);

        /// <summary>
        /// Both filter strings are BSTRs, and null is passed through as a null BSTR. Timeout is a
        /// signed int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(43)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetIncrementCOMPortWithFilter([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PreloaderPortFilter, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BROMPortFilter, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// The only argument is a signed timeout. Passing a negative int is allowed by the type;
        /// how it is treated is up to the native method.
        /// </summary>
        [System.Runtime.InteropServices.DispId(44)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Preloader_BootMode([System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// band is a full int here, while GetMETAERfRssi takes its band as a byte; values above 255
        /// only fit in this method's parameter.
        /// </summary>
        [System.Runtime.InteropServices.DispId(45)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Set_Meta_Rf_SelectBand([System.Runtime.InteropServices.In] int band);

        /// <summary>
        /// DispId 46, no arguments. One of several disconnect calls with identical shape; the name
        /// is the only guard against calling the wrong one.
        /// </summary>
        [System.Runtime.InteropServices.DispId(46)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaAppDisconnect();

        /// <summary>
        /// No arguments, DispId 47. Because it takes nothing, it acts on whatever target the native
        /// instance is currently attached to.
        /// </summary>
        [System.Runtime.InteropServices.DispId(47)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaShutDownTarget();

        /// <summary>
        /// Signed port and signed Timeout, unlike IntoSPMetaByFD232, whose timeout is uint; an int
        /// variable can be passed here without a cast.
        /// </summary>
        [System.Runtime.InteropServices.DispId(48)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int FD232_SPBootAsMeta([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Num comes first, then the two IMEI strings and sUserID. All three strings are BSTRs;
        /// null ones reach the native side as null BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(49)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteIMEIRecordDataAW([System.Runtime.InteropServices.In] int Num, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI1, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI2, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sUserID);

        /// <summary>
        /// Same as WriteIMEIRecordDataAW minus the trailing sUserID. With two adjacent string
        /// parameters, swapping sIMEI1 and sIMEI2 compiles without complaint.
        /// </summary>
        [System.Runtime.InteropServices.DispId(50)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteIMEICurrentRecordAW([System.Runtime.InteropServices.In] int Num, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI1, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI2);

        /// <summary>
        /// Unsigned Timeout, as with the Switch2SPMeta* methods. For example, 10000 passes as is,
        /// while an int variable holding -1 must be cast and becomes 4294967295.
        /// </summary>
        [System.Runtime.InteropServices.DispId(51)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IntoSPMetaByFD232([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// Same shape as IntoSPMetaByFD232 (int port, uint Timeout) with DispId 52.
        /// </summary>
        [System.Runtime.InteropServices.DispId(52)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IntoSPMetaByUSB([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] uint Timeout);

        /// <summary>
        /// len comes first here, followed by the two file or name strings. This is the reverse of
        /// CheckSNOld's order.
        /// </summary>
        [System.Runtime.InteropServices.DispId(53)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string CheckSNFromAP([System.Runtime.InteropServices.In] int len, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sMstype_file, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sDBName);

        /// <summary>
        /// sGroupSN goes in as one BSTR. The _ForDC, _ForTelmeRo, _ForTALRILOR_WifiOnly, _ForLC and
        /// _ForWT variants share this exact shape but have separate ids.
        /// </summary>
        [System.Runtime.InteropServices.DispId(54)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// Returns an int status and takes nothing, so it can be polled; each poll is a
        /// cross-boundary COM call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(55)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetIntoSPMetaStatus();

        /// <summary>
        /// No arguments, int result. It reads state held by the native object, not anything tracked
        /// in this wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispId(56)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetPortOpenStatus();

        /// <summary>
        /// Returns an int rather than a string, unlike the version getters that return BSTRs such
        /// as SPMetaGetBuildDispID just below.
        /// </summary>
        [System.Runtime.InteropServices.DispId(57)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaGetTargetVerInfo2();

        /// <summary>
        /// BSTR result with no arguments; its DispId is 58, unrelated to the text of its name.
        /// </summary>
        [System.Runtime.InteropServices.DispId(58)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SPMetaGetBuildDispID();

        /// <summary>
        /// Int result, no arguments, DispId 59; compare MetaGetModemSWVer, which returns its data
        /// as a string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(59)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaGetTargetVerInfo();

        /// <summary>
        /// Returns a BSTR that the marshaller turns into a managed string; null is possible and
        /// should be tested for.
        /// </summary>
        [System.Runtime.InteropServices.DispId(60)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string MetaGetModemSWVer();

        /// <summary>
        /// DispId 61, distinct from MetaDisconnect (38) and MetaShutDownTarget (47); one native
        /// call rather than two separate ones from managed code.
        /// </summary>
        [System.Runtime.InteropServices.DispId(61)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaDisconnectAndShutdown();

        /// <summary>
        /// One BSTR argument. Unlike ConfirmSN and WriteC2KMEID, no separate length is passed, so
        /// the BSTR's own length is all the native side receives.
        /// </summary>
        [System.Runtime.InteropServices.DispId(62)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetSN([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sSN);

        /// <summary>
        /// Takes no length, while ReadGroupSN_ForDC and ReadGroupSN_ForLC each take an int len; the
        /// result is a BSTR that may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(63)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN();

        /// <summary>
        /// KeyFile is passed as a path string in a BSTR; the wrapper does not read the file itself.
        /// </summary>
        [System.Runtime.InteropServices.DispId(64)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteHdcpKeyFile([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string KeyFile);

        /// <summary>
        /// First of three no-argument version getters (DispIds 65 to 67) that each return a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(65)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetSWVerWithCountryCode();

        /// <summary>
        /// DispId 66; same shape as its neighbours, so the name is what selects which version
        /// string comes back.
        /// </summary>
        [System.Runtime.InteropServices.DispId(66)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetInternalSWVer();

        /// <summary>
        /// DispId 67, no arguments, BSTR result that may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(67)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetSWBuildVer();

        /// <summary>
        /// sKey is a BSTR; embedded null characters survive, since a BSTR carries its length rather
        /// than relying on a terminator.
        /// </summary>
        [System.Runtime.InteropServices.DispId(68)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetTempLicense([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sKey);

        /// <summary>
        /// status is a plain int. Any value from int.MinValue to int.MaxValue is accepted by the
        /// declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispId(69)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetFirstNVRAMInit([System.Runtime.InteropServices.In] int status);

        /// <summary>
        /// bIsUSB is an int flag, not a bool, so callers pass 0 or nonzero.
        /// ConnectWithPreloaderByPort (DispId 125) has the identical signature but a different id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(70)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectWithPreloader([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bIsUSB, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PreloaderPortFilter, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BROMPortFilter, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// bIsUSB and bIsSPMeta are int flags. ConnectWithKernelPortSkipDBCheck (DispId 120) has
        /// the same shape, so a mix-up between them compiles silently.
        /// </summary>
        [System.Runtime.InteropServices.DispId(71)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectWithKernelPort([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bIsUSB, [System.Runtime.InteropServices.In] int bIsSPMeta, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// No arguments, int result. Whatever modem information it gathers stays in the native
        /// object unless the int itself carries it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(72)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetSPModemInfo();

        /// <summary>
        /// Takes port, the bIsUSB int flag and a signed Timeout, in that order; compare
        /// ModemSwitchToAPMeta, which has no USB flag.
        /// </summary>
        [System.Runtime.InteropServices.DispId(73)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int APSwithToModemMeta([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bIsUSB, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Only port and Timeout, both signed. Three-argument APSwithToModemMeta is not
        /// interchangeable with it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(74)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ModemSwitchToAPMeta([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// MDindex and bIsDualModem are plain ints. bIsDualModem is used as a flag.
        /// </summary>
        [System.Runtime.InteropServices.DispId(75)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int LoadModemDatabase([System.Runtime.InteropServices.In] int MDindex, [System.Runtime.InteropServices.In] int bIsDualModem, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// iAutoMetaMode is a plain int; the wrapper applies no range check.
        /// </summary>
        [System.Runtime.InteropServices.DispId(76)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetupMetaModeParameters([System.Runtime.InteropServices.In] int iAutoMetaMode);

        /// <summary>
        /// ulFrequency is a ushort despite its prefix, so it holds 0 to 65535. uiBand is unsigned,
        /// and dTargetPower is a double.
        /// </summary>
        [System.Runtime.InteropServices.DispId(77)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetMETAERfApcSToneTx([System.Runtime.InteropServices.In] uint uiBand, [System.Runtime.InteropServices.In] ushort ulFrequency, [System.Runtime.InteropServices.In] double dTargetPower);

        /// <summary>
        /// band is a single byte (0 to 255), and sDlFrequency is a ushort. Larger values must be
        /// narrowed by the caller before the call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(78)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetMETAERfRssi([System.Runtime.InteropServices.In] byte band, [System.Runtime.InteropServices.In] ushort sDlFrequency, [System.Runtime.InteropServices.In] int iTempind, [System.Runtime.InteropServices.In] int iRxGain);

        /// <summary>
        /// This returns a float directly as the [retval]. iRxd is a byte.
        /// </summary>
        [System.Runtime.InteropServices.DispId(79)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern float GetRssiVal([System.Runtime.InteropServices.In] byte iRxd);

        /// <summary>
        /// No arguments; DispId 80. It is a separate entry point from Set_Meta_Rf_Stop and
        /// Set_Meta_3Grf_Stop.
        /// </summary>
        [System.Runtime.InteropServices.DispId(80)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int METAERfStopTM();

        /// <summary>
        /// Returns an int and takes nothing. Any capability bits in it are defined by the native
        /// side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(81)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetRfCapability();

        /// <summary>
        /// bSineWave is an int used as a flag; pass 0 or a nonzero value, since there is no bool
        /// marshalling here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(82)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetAfcSinWaveDetection([System.Runtime.InteropServices.In] int bSineWave);

        /// <summary>
        /// Identical signature to SwitchMDByIndexEx (DispId 84); only the id separates them, so a
        /// wrong call still compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispId(83)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SwitchMDByIndex([System.Runtime.InteropServices.In] int MDindex);

        /// <summary>
        /// DispId 84. Shares the single int MDindex parameter with SwitchMDByIndex.
        /// </summary>
        [System.Runtime.InteropServices.DispId(84)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SwitchMDByIndexEx([System.Runtime.InteropServices.In] int MDindex);

        /// <summary>
        /// No arguments, int result, DispId 85.
        /// </summary>
        [System.Runtime.InteropServices.DispId(85)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaDSDA_ExternalModemBackup();

        /// <summary>
        /// Takes nothing; it acts on whatever connection the native instance currently holds.
        /// </summary>
        [System.Runtime.InteropServices.DispId(86)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaIntoWlanTestMode();

        /// <summary>
        /// All five parameters are ints. The timeout comes last, after the antenna index.
        /// </summary>
        [System.Runtime.InteropServices.DispId(87)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaWlanTxOn([System.Runtime.InteropServices.In] int rate, [System.Runtime.InteropServices.In] int channel, [System.Runtime.InteropServices.In] int pwr, [System.Runtime.InteropServices.In] int iAntenna, [System.Runtime.InteropServices.In] int iTimeOut);

        /// <summary>
        /// No arguments, unlike SPMetaWlanTxOn, whose five ints end in a timeout.
        /// </summary>
        [System.Runtime.InteropServices.DispId(88)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaWlanTxOff();

        /// <summary>
        /// iFuncID comes before iTimeOut. SPMetaSetMetaLogFlag (DispId 126) has the same two-int
        /// shape.
        /// </summary>
        [System.Runtime.InteropServices.DispId(89)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaSetAutoADBFlag([System.Runtime.InteropServices.In] int iFuncID, [System.Runtime.InteropServices.In] int iTimeOut);

        /// <summary>
        /// Same single-BSTR shape as WriteGroupSN, DispId 90.
        /// </summary>
        [System.Runtime.InteropServices.DispId(90)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN_ForDC([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// len is passed to the native side. The returned string is whatever BSTR comes back, and
        /// may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(91)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN_ForDC([System.Runtime.InteropServices.In] int len);

        /// <summary>
        /// DispId 92, no arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispId(92)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPDisconnectIntoMeta();

        /// <summary>
        /// One BSTR in, int out. Shape matches the other WriteGroupSN variants.
        /// </summary>
        [System.Runtime.InteropServices.DispId(93)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN_ForTelmeRo([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// Takes no length, unlike ReadGroupSN_ForDC; the BSTR result may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(94)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN_ForTelmeRo();

        /// <summary>
        /// Uses the (int mode, BSTR filename) order shared with SetLogMode, the reverse of
        /// BromSetDebugMode's (path, enable).
        /// </summary>
        [System.Runtime.InteropServices.DispId(95)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetModemTraceMode([System.Runtime.InteropServices.In] int mode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Single BSTR argument, DispId 96.
        /// </summary>
        [System.Runtime.InteropServices.DispId(96)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN_ForTALRILOR_WifiOnly([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// No arguments, BSTR result that the marshaller frees after copying.
        /// </summary>
        [System.Runtime.InteropServices.DispId(97)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN_ForTALRILOR_WifiOnly();

        /// <summary>
        /// len is a signed int passed unchanged. CheckSNFromAP also takes a len first but adds two
        /// strings.
        /// </summary>
        [System.Runtime.InteropServices.DispId(98)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetSNFromAP([System.Runtime.InteropServices.In] int len);

        /// <summary>
        /// code is a BSTR; null reaches the native side as a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(99)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteCountryCode_ForTALRILOR([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string code);

        /// <summary>
        /// No-argument string getter, DispId 100.
        /// </summary>
        [System.Runtime.InteropServices.DispId(100)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadCountryCode_ForTALRILOR();

        /// <summary>
        /// Returns an int with no arguments, DispId 101.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetAFCInitDAC();

        /// <summary>
        /// A signed timeout is the only argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetEncryptSupport([System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Signed port then signed Timeout; swapping them compiles silently because both are int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaConnectInMeta([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// No arguments, returns a BSTR that may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(104)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string CheckMMIResult_ForTALRILOR();

        /// <summary>
        /// iFuncID and iTimeOut come first, in the same order as SPMetaSetAutoADBFlag, followed by
        /// the Cmpfile string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(105)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetKeyProvisioning_TO([System.Runtime.InteropServices.In] int iFuncID, [System.Runtime.InteropServices.In] int iTimeOut, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Cmpfile);

        /// <summary>
        /// mode selects what comes back; the result is a BSTR, and the wrapper checks no range on
        /// mode.
        /// </summary>
        [System.Runtime.InteropServices.DispId(106)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetKeyProvPara([System.Runtime.InteropServices.In] int mode);

        /// <summary>
        /// No arguments, DispId 107, paired in shape with SPMetaGPSClose (108).
        /// </summary>
        [System.Runtime.InteropServices.DispId(107)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaGPSOpen();

        /// <summary>
        /// No arguments, int result.
        /// </summary>
        [System.Runtime.InteropServices.DispId(108)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaGPSClose();

        /// <summary>
        /// Takes only a signed Timeout, while GetGPSCNo below takes nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispId(109)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaGPSGetCNo([System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// No arguments. Any value it returns comes from the native object's state, so it must run
        /// on the same instance as earlier GPS calls if it depends on them.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetGPSCNo();

        /// <summary>
        /// One BSTR in, DispId 111.
        /// </summary>
        [System.Runtime.InteropServices.DispId(111)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN_ForLC([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// len is a signed int; the returned BSTR may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(112)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN_ForLC([System.Runtime.InteropServices.In] int len);

        /// <summary>
        /// etslogfile is a path string in a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(113)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SwitchToC2KModem([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string etslogfile);

        /// <summary>
        /// meid and len go in separately. len is not computed from the string, so if they disagree
        /// both values still reach the native side unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(114)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteC2KMEID([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string meid, [System.Runtime.InteropServices.In] int len);

        /// <summary>
        /// No arguments, DispId 115; separate from the other disconnect calls.
        /// </summary>
        [System.Runtime.InteropServices.DispId(115)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Meta_C2K_Disconnect();

        /// <summary>
        /// Seven ints in the order enable, txrfmode, ctrlmode, pamode, band, chan, power. Since all
        /// are int, a swap compiles silently.
        /// </summary>
        [System.Runtime.InteropServices.DispId(116)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Meta_C2K_TransmitterCtrl([System.Runtime.InteropServices.In] int enable, [System.Runtime.InteropServices.In] int txrfmode, [System.Runtime.InteropServices.In] int ctrlmode, [System.Runtime.InteropServices.In] int pamode, [System.Runtime.InteropServices.In] int band, [System.Runtime.InteropServices.In] int chan, [System.Runtime.InteropServices.In] int power);

        /// <summary>
        /// freqHz is unsigned, so frequencies up to 4294967295 Hz fit. enable is an int flag.
        /// </summary>
        [System.Runtime.InteropServices.DispId(117)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Meta_C2K_TxTone([System.Runtime.InteropServices.In] int enable, [System.Runtime.InteropServices.In] uint freqHz);

        /// <summary>
        /// No arguments, DispId 118.
        /// </summary>
        [System.Runtime.InteropServices.DispId(118)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Meta_C2K_Deinit();

        /// <summary>
        /// The parameter named Delay shares its name with the Delay method. Inside this
        /// declaration, the name refers to the argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(119)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaReboot([System.Runtime.InteropServices.In] int Delay);

        /// <summary>
        /// Same four ints in the same order as ConnectWithKernelPort: port, bIsUSB, bIsSPMeta,
        /// Timeout.
        /// </summary>
        [System.Runtime.InteropServices.DispId(120)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectWithKernelPortSkipDBCheck([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bIsUSB, [System.Runtime.InteropServices.In] int bIsSPMeta, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Single BSTR argument, DispId 121.
        /// </summary>
        [System.Runtime.InteropServices.DispId(121)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteGroupSN_ForWT([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sGroupSN);

        /// <summary>
        /// No arguments, BSTR result, DispId 122.
        /// </summary>
        [System.Runtime.InteropServices.DispId(122)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadGroupSN_ForWT();

        /// <summary>
        /// Five ints with iTimeOut last: chan, pwr_lev, pattern, DH, then the timeout.
        /// </summary>
        [System.Runtime.InteropServices.DispId(123)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaBTModTxOn([System.Runtime.InteropServices.In] int chan, [System.Runtime.InteropServices.In] int pwr_lev, [System.Runtime.InteropServices.In] int pattern, [System.Runtime.InteropServices.In] int DH, [System.Runtime.InteropServices.In] int iTimeOut);

        /// <summary>
        /// No arguments, unlike SPMetaBTModTxOn's five ints.
        /// </summary>
        [System.Runtime.InteropServices.DispId(124)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaBTModTxOff();

        /// <summary>
        /// Identical arguments to ConnectWithPreloader; it must be called by name, because the
        /// shapes match.
        /// </summary>
        [System.Runtime.InteropServices.DispId(125)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectWithPreloaderByPort([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bIsUSB, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PreloaderPortFilter, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BROMPortFilter, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Same (iFuncID, iTimeOut) shape as SPMetaSetAutoADBFlag.
        /// </summary>
        [System.Runtime.InteropServices.DispId(126)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaSetMetaLogFlag([System.Runtime.InteropServices.In] int iFuncID, [System.Runtime.InteropServices.In] int iTimeOut);

        /// <summary>
        /// Returns an int, unlike GetRssiVal's float; rate, channel and iTimeOut are all signed
        /// ints.
        /// </summary>
        [System.Runtime.InteropServices.DispId(127)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaWlanGetRSSI([System.Runtime.InteropServices.In] int rate, [System.Runtime.InteropServices.In] int channel, [System.Runtime.InteropServices.In] int iTimeOut);

        /// <summary>
        /// index is a plain int passed as is.
        /// </summary>
        [System.Runtime.InteropServices.DispId(128)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetMultiThreadMode([System.Runtime.InteropServices.In] int index);

        /// <summary>
        /// The code string comes first, then the label id, then offset. WriteBPNVm (DispId 138)
        /// uses the same order.
        /// </summary>
        [System.Runtime.InteropServices.DispId(129)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteAPNVm([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string s_cCode, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset);

        /// <summary>
        /// FieldSize is passed as given. The returned BSTR may be null as well as empty.
        /// </summary>
        [System.Runtime.InteropServices.DispId(130)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadAPNVm([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset, [System.Runtime.InteropServices.In] int FieldSize);

        /// <summary>
        /// Path first, then the enable int; the opposite order from SetLogMode's (mode, filename).
        /// </summary>
        [System.Runtime.InteropServices.DispId(131)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int BromSetDebugMode([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string f_Path, [System.Runtime.InteropServices.In] int enable);

        /// <summary>
        /// ComPort is a plain int port number passed unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(132)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectToTargetBootRom([System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// One path string in a BSTR, DispId 133.
        /// </summary>
        [System.Runtime.InteropServices.DispId(133)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int LoadScatter([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string scatterFilePath);

        /// <summary>
        /// The file path is followed by dAValidation, an int passed as given.
        /// </summary>
        [System.Runtime.InteropServices.DispId(134)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int LoadDownloadAgent([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string dAFilePath, [System.Runtime.InteropServices.In] int dAValidation);

        /// <summary>
        /// ComPort only, same shape as ConnectToTargetBootRom but a different id (135 versus 132).
        /// </summary>
        [System.Runtime.InteropServices.DispId(135)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectToTargetFlash([System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// CustomerFunc holds DispId 1, the lowest of the explicit ids. data_in_len is passed
        /// separately from data_in and is not derived from the string's length. Its output is read
        /// afterwards through ReadCustomerFuncDataOut.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int CustomerFunc([System.Runtime.InteropServices.In] int Timeout, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string data_in, [System.Runtime.InteropServices.In] int data_in_len, [System.Runtime.InteropServices.In] int type, [System.Runtime.InteropServices.In] int dummy_in);

        /// <summary>
        /// This returns a BSTR with no arguments. Any output data is therefore kept by the COM
        /// object between calls, so CustomerFunc and this read must use the same instance.
        /// </summary>
        [System.Runtime.InteropServices.DispId(136)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadCustomerFuncDataOut();

        /// <summary>
        /// Takes ComPort alone; BootIntoSpMeta_r adds a leading port argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(137)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int BootIntoSpMeta([System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// s_Code is a string here, while WriteApNVm_HexItem takes its item as an sbyte.
        /// </summary>
        [System.Runtime.InteropServices.DispId(138)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteBPNVm([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string s_Code, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset);

        /// <summary>
        /// Same (NvLabelId, offset, FieldSize) shape as ReadAPNVm; the BSTR result can be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(139)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadBPNVm([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset, [System.Runtime.InteropServices.In] int FieldSize);

        /// <summary>
        /// This takes two ints, port and ComPort, while BootIntoSpMeta (DispId 137) takes only
        /// ComPort.
        /// </summary>
        [System.Runtime.InteropServices.DispId(142)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int BootIntoSpMeta_r([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// nvItem is a signed byte (-128 to 127). Larger byte values must be cast and will wrap,
        /// e.g. 200 becomes -56.
        /// </summary>
        [System.Runtime.InteropServices.DispId(154)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteApNVm_HexItem([System.Runtime.InteropServices.In] sbyte nvItem, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset);

        /// <summary>
        /// Takes a signed port and returns an int length.
        /// </summary>
        [System.Runtime.InteropServices.DispId(166)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetBpNVramLength_r([System.Runtime.InteropServices.In] int port);

        /// <summary>
        /// bufferSize is passed alongside port. It is not checked against GetBpNVramLength_r on the
        /// managed side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(167)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetAllBpNVramLID_r([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int bufferSize);

        /// <summary>
        /// This returns an int that pairs with the length argument of GetRecordStructNames.
        /// </summary>
        [System.Runtime.InteropServices.DispId(169)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetRecordStructNameLength([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string logicID);

        /// <summary>
        /// length is a signed int passed unchanged; GetRecordStructNameLength supplies a value for
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(170)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetRecordStructNames([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid, [System.Runtime.InteropServices.In] int length);

        /// <summary>
        /// port in, BSTR out; the string may be null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(171)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetAvailableLids([System.Runtime.InteropServices.In] int port);

        /// <summary>
        /// Takes port and a Lid string; returns an int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(172)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetAvailableRecords([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid);

        /// <summary>
        /// port, Lid and Rec in that order; the result is a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(173)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string NVRam_ReadLidRec([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid, [System.Runtime.InteropServices.In] int Rec);

        /// <summary>
        /// Takes the same Lid and Rec as NVRam_ReadLidRec but no port, and returns an int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(174)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int NVRam_ReadLidRec_Length([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid, [System.Runtime.InteropServices.In] int Rec);

        /// <summary>
        /// Both recordValues and recordNULLValues are BSTRs, and null is passed through as a null
        /// BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(175)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int NVRam_WriteLidRec([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid, [System.Runtime.InteropServices.In] int Rec, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string recordValues, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string recordNULLValues);

        /// <summary>
        /// Same argument shape as NVRam_ReadLidRec (port, Lid, Rec) with its own DispId 176; the
        /// names differ only in casing and suffix.
        /// </summary>
        [System.Runtime.InteropServices.DispId(176)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string NVRAM_ReadLidRec_Zero([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Lid, [System.Runtime.InteropServices.In] int Rec);

        /// <summary>
        /// DispId 168 is declared after 176. Ids here are not sequential with file order, so new
        /// members need a fresh, unused id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(168)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetBatteryVoltage();

        /// <summary>
        /// ComPort only; DispId 177.
        /// </summary>
        [System.Runtime.InteropServices.DispId(177)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SwitchApToModem([System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// Two ints (ComPort, Timeout), unlike the four-argument ConnectWithKernelPort.
        /// </summary>
        [System.Runtime.InteropServices.DispId(178)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectToKernelPort([System.Runtime.InteropServices.In] int ComPort, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// port and Timeout are both signed ints; swapping them compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispId(179)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IsAlive([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// Takes only port and returns an int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(180)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int NVRam_CopyToBackupPart([System.Runtime.InteropServices.In] int port);

        /// <summary>
        /// path is a BSTR; null becomes a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(181)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int MetaConn_SetLog([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string path);

        /// <summary>
        /// Two ints, port then ComPort, the same shape as BootIntoSpMeta_r.
        /// </summary>
        [System.Runtime.InteropServices.DispId(182)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int Connect_MetaConn([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int ComPort);

        /// <summary>
        /// DispId 184 is declared before ConfirmSN's 183, another case where file order and id
        /// order differ.
        /// </summary>
        [System.Runtime.InteropServices.DispId(184)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteCleanAPNVM([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset, [System.Runtime.InteropServices.In] int buffSize);

        /// <summary>
        /// sn and len are passed separately; len is not derived from the string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(183)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConfirmSN([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sn, [System.Runtime.InteropServices.In] int len);

        /// <summary>
        /// iTime is a signed int passed unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(185)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetRunningFlag_ForWT([System.Runtime.InteropServices.In] int iTime);

        /// <summary>
        /// index then flag, both ints; same shape as WriteAPTestFlag_ForHQ with a different id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(186)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteTestFlag_ForHQ([System.Runtime.InteropServices.In] int index, [System.Runtime.InteropServices.In] int flag);

        /// <summary>
        /// Same (index, flag) shape as WriteTestFlag_ForHQ.
        /// </summary>
        [System.Runtime.InteropServices.DispId(187)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteAPTestFlag_ForHQ([System.Runtime.InteropServices.In] int index, [System.Runtime.InteropServices.In] int flag);

        /// <summary>
        /// index only, int result.
        /// </summary>
        [System.Runtime.InteropServices.DispId(188)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int CheckAPTestFlag_ForHQ([System.Runtime.InteropServices.In] int index);

        /// <summary>
        /// index only, DispId 189.
        /// </summary>
        [System.Runtime.InteropServices.DispId(189)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int CheckAPTestFlag_P_ForTALRILOR([System.Runtime.InteropServices.In] int index);

        /// <summary>
        /// passflag is an int used as given.
        /// </summary>
        [System.Runtime.InteropServices.DispId(190)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteANTFlag_ForLC([System.Runtime.InteropServices.In] int passflag);

        /// <summary>
        /// No arguments, DispId 191.
        /// </summary>
        [System.Runtime.InteropServices.DispId(191)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int BackBarcode_ForWT();

        /// <summary>
        /// sCountry is passed as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(192)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetCountryCode_ForWT([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sCountry);

        /// <summary>
        /// Same (int, BSTR) shape as SetIMEI and SetIMEINoVerify, with its own id.
        /// </summary>
        [System.Runtime.InteropServices.DispId(193)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetIMEIToAW([System.Runtime.InteropServices.In] int index, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI);

        /// <summary>
        /// DispId 195 is declared before SetIMEINoVerify's 194. sDlChannel is a ushort: 70000 does
        /// not fit and, cast, wraps to 4464.
        /// </summary>
        [System.Runtime.InteropServices.DispId(195)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetMETA_3Grf_Rssi([System.Runtime.InteropServices.In] ushort sDlChannel, [System.Runtime.InteropServices.In] int iTempind, [System.Runtime.InteropServices.In] int iRxGain, [System.Runtime.InteropServices.In] int iAntenna, [System.Runtime.InteropServices.In] int iHwAGC);

        /// <summary>
        /// imei_n then sIMEI; see SetIMEI for the same shape.
        /// </summary>
        [System.Runtime.InteropServices.DispId(194)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetIMEINoVerify([System.Runtime.InteropServices.In] int imei_n, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string sIMEI);

        /// <summary>
        /// No arguments, BSTR result, DispId 196.
        /// </summary>
        [System.Runtime.InteropServices.DispId(196)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetMediatekSWVersion();

        /// <summary>
        /// port and Timeout, both signed ints.
        /// </summary>
        [System.Runtime.InteropServices.DispId(197)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int ConnectFactoryPreldr([System.Runtime.InteropServices.In] int port, [System.Runtime.InteropServices.In] int Timeout);

        /// <summary>
        /// No arguments, DispId 198.
        /// </summary>
        [System.Runtime.InteropServices.DispId(198)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaClearDataCache();

        /// <summary>
        /// Same (NvLabelId, offset, buffSize) shape as WriteCleanAPNVM.
        /// </summary>
        [System.Runtime.InteropServices.DispId(199)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int WriteCleanBPNVM([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NvLabelId, [System.Runtime.InteropServices.In] int offset, [System.Runtime.InteropServices.In] int buffSize);

        /// <summary>
        /// DispIds 140, 141 and 143 appear near the end despite their low values. Id 142 belongs to
        /// BootIntoSpMeta_r, declared earlier.
        /// </summary>
        [System.Runtime.InteropServices.DispId(140)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetCommMetaHandle();

        /// <summary>
        /// Returns an int and takes nothing; SetMtkDllCommTest below takes an int and returns void.
        /// </summary>
        [System.Runtime.InteropServices.DispId(141)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int GetMtkDllCommTest();

        /// <summary>
        /// This returns void. value is an int and is passed unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispId(143)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetMtkDllCommTest([System.Runtime.InteropServices.In] int value);

        /// <summary>
        /// SPMetaShutdownTarget (DispId 199 area, here 144) and MetaShutDownTarget (DispId 47)
        /// differ only in prefix and casing. They are distinct native methods.
        /// </summary>
        [System.Runtime.InteropServices.DispId(144)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SPMetaShutdownTarget();
    }
}
