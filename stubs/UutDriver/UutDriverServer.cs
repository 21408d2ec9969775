// Stand-in for the UUT_Driver COM server that QuadaRio.UUT_DriverClass wraps (the server and COM
// itself are not here). Start() registers its class factory with the ole32 stand-in (ole32.c), so
// `new UUT_Driver()` reaches a UutDriverServer through Mono's own COM interop. The object's
// IUUT_Driver vtable is built here: the members the station calls answer from the server's state,
// every other slot returns E_NOTIMPL.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using QuadaRio;

namespace UutDriverStub
{
    public sealed class UutDriverServer
    {
        public const int NoError = 0;

        /// <summary>Set while the phone's WLAN transmitter is on.</summary>
        public bool WlanTxOn;

        public string GetErrorInfo(int errorcode)
        {
            return errorcode == NoError ? "No error" : string.Format("Unknown error code {0}", errorcode);
        }

        /// <summary>Turning the transmitter off is allowed in any state, as after a failed step.</summary>
        public int SPMetaWlanTxOff()
        {
            WlanTxOn = false;
            return NoError;
        }

        // ---- COM plumbing: class factory and the object's vtable ----

        [DllImport("ole32.dll")]
        static extern int CoRegisterClassObject([MarshalAs(UnmanagedType.LPStruct)] Guid clsid,
            [MarshalAs(UnmanagedType.IUnknown)] object factory, uint context, uint flags, out uint cookie);

        const int E_NOTIMPL = unchecked((int)0x80004001), E_NOINTERFACE = unchecked((int)0x80004002);
        static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
        delegate uint RefFn(IntPtr self);
        delegate int NotImplFn(IntPtr self);
        delegate int IntResultFn(IntPtr self, out int result);
        delegate int ErrorInfoFn(IntPtr self, int errorcode, out IntPtr text);

        static readonly List<Delegate> keepAlive = new List<Delegate>();
        static IntPtr vtable;
        static uint cookie;

        /// <summary>Starts the server: registers its class under UUT_DriverClass's CLSID.</summary>
        public static void Start()
        {
            if (cookie != 0)
                return;
            int hr = CoRegisterClassObject(typeof(UUT_DriverClass).GUID, new ClassFactory(), 4 /* CLSCTX_LOCAL_SERVER */, 1 /* REGCLS_MULTIPLEUSE */, out cookie);
            Marshal.ThrowExceptionForHR(hr);
        }

        static UutDriverServer Of(IntPtr self)
        {
            return (UutDriverServer)GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, IntPtr.Size)).Target;
        }

        static IntPtr Fn(Delegate d)
        {
            keepAlive.Add(d);
            return Marshal.GetFunctionPointerForDelegate(d);
        }

        static IntPtr BuildVtable()
        {
            var members = new Dictionary<string, IntPtr>
            {
                { "GetErrorInfo", Fn(new ErrorInfoFn((IntPtr s, int code, out IntPtr text) => { text = Marshal.StringToBSTR(Of(s).GetErrorInfo(code)); return 0; })) },
                { "SPMetaWlanTxOff", Fn(new IntResultFn((IntPtr s, out int r) => { r = Of(s).SPMetaWlanTxOff(); return 0; })) },
            };
            IntPtr notImpl = Fn(new NotImplFn(s => E_NOTIMPL));
            MethodInfo[] methods = typeof(IUUT_Driver).GetMethods();
            int slots = 7;   // IUnknown and IDispatch come first in a dual interface
            foreach (MethodInfo m in methods)
                slots = Math.Max(slots, Marshal.GetComSlotForMethodInfo(m) + 1);
            IntPtr vt = Marshal.AllocHGlobal(slots * IntPtr.Size);
            for (int i = 0; i < slots; i++)
                Marshal.WriteIntPtr(vt, i * IntPtr.Size, notImpl);
            Marshal.WriteIntPtr(vt, 0, Fn(new QueryInterfaceFn(QueryInterface)));
            Marshal.WriteIntPtr(vt, IntPtr.Size, Fn(new RefFn(s => 1)));
            Marshal.WriteIntPtr(vt, 2 * IntPtr.Size, Fn(new RefFn(s => 1)));
            foreach (MethodInfo m in methods)
            {
                IntPtr fn;
                if (members.TryGetValue(m.Name, out fn))
                    Marshal.WriteIntPtr(vt, Marshal.GetComSlotForMethodInfo(m) * IntPtr.Size, fn);
            }
            return vt;
        }

        // The object lives as long as the process, so AddRef and Release keep no count.
        static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
        {
            bool known = iid == IID_IUnknown || iid == IID_IDispatch || iid == typeof(IUUT_Driver).GUID;
            ppv = known ? self : IntPtr.Zero;
            return known ? 0 : E_NOINTERFACE;
        }

        static IntPtr NewComObject()
        {
            lock (keepAlive)
            {
                if (vtable == IntPtr.Zero)
                    vtable = BuildVtable();
            }
            IntPtr obj = Marshal.AllocHGlobal(2 * IntPtr.Size);
            Marshal.WriteIntPtr(obj, vtable);
            Marshal.WriteIntPtr(obj, IntPtr.Size, GCHandle.ToIntPtr(GCHandle.Alloc(new UutDriverServer())));
            return obj;
        }

        [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IClassFactory
        {
            [PreserveSig] int CreateInstance(IntPtr outer, ref Guid riid, out IntPtr ppv);
            [PreserveSig] int LockServer(bool fLock);
        }

        [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
        sealed class ClassFactory : IClassFactory
        {
            public int CreateInstance(IntPtr outer, ref Guid riid, out IntPtr ppv)
            {
                return QueryInterface(NewComObject(), ref riid, out ppv);
            }

            public int LockServer(bool fLock)
            {
                return 0;
            }
        }
    }
}
