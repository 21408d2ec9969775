// Stand-in for QPST's automation server, the COM class QPSTAtmnServer.Application that
// QPSTAutomation late-binds through IDispatch (QPST and COM are not here). Loading this assembly
// starts the server: its class factory is registered with the ole32 stand-in, so creating the
// coclass Application reaches a Server object through Mono's own COM interop. The object's IDispatch
// answers GetIDsOfNames and Invoke for the members the station calls (ShowWindow, HideWindow,
// GetCOMPortList, AddPort, StartOutgoingDiagConnection, RemovePort, Quit) from the server's port list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DISPPARAMS = System.Runtime.InteropServices.ComTypes.DISPPARAMS;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace QPSTAtmnServer
{
    /// <summary>The coclass the ProgId names; creating it asks the running server for an object.</summary>
    [ComImport, Guid("8B3C6E3A-5C1D-4F0E-9A57-2E6B1D0C4A11"), ProgId("QPSTAtmnServer.Application")]
    public class Application { }

    /// <summary>One port QPST knows, as GetCOMPortList reports it.</summary>
    public class Port
    {
        public string Name, Type, DeviceDescription, QcSerialNumber = "", SerialNumber = "";
        public int AssignedToQPST;
    }

    /// <summary>The port list GetCOMPortList returns, read by index.</summary>
    public class PortList
    {
        private readonly Port[] ports;
        public PortList(IEnumerable<Port> ports) { this.ports = ports.ToArray(); }
        public int PortCount { get { return ports.Length; } }
        public string PortName(int i) { return ports[i].Name; }
        public string PortType(int i) { return ports[i].Type; }
        public int AssignedToQPST(int i) { return ports[i].AssignedToQPST; }
        public string DeviceDescription(int i) { return ports[i].DeviceDescription; }
        public string QcSerialNumber(int i) { return ports[i].QcSerialNumber; }
        public string SerialNumber(int i) { return ports[i].SerialNumber; }
    }

    /// <summary>The running server: one port list shared by every client object, as in one QPST process.</summary>
    public class Server
    {
        public static readonly List<Port> Ports = new List<Port>();
        public static bool WindowShown, QuitCalled;

        public void ShowWindow() { WindowShown = true; }
        public void HideWindow() { WindowShown = false; }
        public PortList GetCOMPortList() { lock (Ports) return new PortList(Ports); }

        /// <summary>Adds a serial diag port (or assigns one already listed) under the given label.</summary>
        public void AddPort(string port, string label)
        {
            if (string.IsNullOrEmpty(port)) throw new ArgumentException("No port name given");
            lock (Ports)
            {
                Port p = Ports.FirstOrDefault(x => string.Equals(x.Name, port, StringComparison.OrdinalIgnoreCase));
                if (p == null) Ports.Add(p = new Port { Name = port, Type = "Serial" });
                p.AssignedToQPST = 1;
                p.DeviceDescription = SystemDescription(port) ?? label;
            }
        }

        /// <summary>
        /// The system's description of a serial port, as QPST lists it: the device at the port's test
        /// position (COM&lt;n&gt;, the station's device list) with the port's name; null when none is there.
        /// </summary>
        private static string SystemDescription(string port)
        {
            int position;
            if (!port.StartsWith("COM", StringComparison.OrdinalIgnoreCase) || !int.TryParse(port.Substring(3), out position))
                return null;
            try
            {
                ZendaZa.IDevice device = ZendaZa.Moto.DeviceManager.Devices.Values.FirstOrDefault(d => d.PortNumber == position);
                return device == null ? null : device.DbccName + " (" + port + ")";
            }
            catch (Exception)
            {
                return null; // no station running in this process
            }
        }

        /// <summary>Opens a diag connection to a phone over IP: a new port described as "ip/port".</summary>
        public void StartOutgoingDiagConnection(string ip, int port)
        {
            lock (Ports)
                Ports.Add(new Port { Name = "TCP" + (Ports.Count + 1), Type = "TCP", AssignedToQPST = 1, DeviceDescription = ip + "/" + port });
        }

        public void RemovePort(string port)
        {
            lock (Ports)
                if (Ports.RemoveAll(x => string.Equals(x.Name, port, StringComparison.OrdinalIgnoreCase)) == 0)
                    throw new ArgumentException("Port " + port + " is not in the list");
        }

        public void Quit() { QuitCalled = true; }

        // ---- COM plumbing: class factory and the object's IDispatch vtable ----

        [DllImport("ole32.dll")]
        static extern int CoRegisterClassObject([MarshalAs(UnmanagedType.LPStruct)] Guid clsid,
            [MarshalAs(UnmanagedType.IUnknown)] object factory, uint context, uint flags, out uint cookie);

        const int DISP_E_UNKNOWNNAME = unchecked((int)0x80020006), DISP_E_EXCEPTION = unchecked((int)0x80020009),
            DISP_E_MEMBERNOTFOUND = unchecked((int)0x80020003), E_NOTIMPL = unchecked((int)0x80004001);
        const int SizeOfNativeVariant = 16;
        static readonly MethodInfo[] members = typeof(Server).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

        delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
        delegate uint RefFn(IntPtr self);
        delegate int TypeInfoCountFn(IntPtr self, out int count);
        delegate int TypeInfoFn(IntPtr self, int index, int lcid, out IntPtr typeInfo);
        delegate int IdsOfNamesFn(IntPtr self, ref Guid riid, IntPtr names, int count, int lcid, IntPtr dispIds);
        delegate int InvokeFn(IntPtr self, int dispId, ref Guid riid, uint lcid, ushort flags, IntPtr dispParams, IntPtr result, IntPtr excepInfo, IntPtr argErr);

        static readonly List<Delegate> keepAlive = new List<Delegate>();
        static readonly Dictionary<IntPtr, Server> objects = new Dictionary<IntPtr, Server>();
        static IntPtr vtable;

        /// <summary>Runs when the assembly is loaded: the server registers its class.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            uint cookie;
            CoRegisterClassObject(typeof(Application).GUID, new ClassFactory(), 4 /* CLSCTX_LOCAL_SERVER */, 1 /* REGCLS_MULTIPLEUSE */, out cookie);
        }

        static IntPtr Fn(Delegate d)
        {
            keepAlive.Add(d);
            return Marshal.GetFunctionPointerForDelegate(d);
        }

        static Server Of(IntPtr self)
        {
            lock (objects) return objects[self];
        }

        // The object lives as long as the process, so AddRef and Release keep no count; it answers
        // every interface asked for with its IDispatch.
        static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
        {
            ppv = self;
            return 0;
        }

        static int GetIDsOfNames(IntPtr self, ref Guid riid, IntPtr names, int count, int lcid, IntPtr dispIds)
        {
            int hr = 0;
            for (int i = 0; i < count; i++)
            {
                string name = Marshal.PtrToStringUni(Marshal.ReadIntPtr(names, i * IntPtr.Size));
                int index = Array.FindIndex(members, m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                Marshal.WriteInt32(dispIds, i * 4, index < 0 ? -1 : index + 1);
                if (index < 0) hr = DISP_E_UNKNOWNNAME;
            }
            return hr;
        }

        static int Invoke(IntPtr self, int dispId, ref Guid riid, uint lcid, ushort flags, IntPtr dispParams, IntPtr result, IntPtr excepInfo, IntPtr argErr)
        {
            if (dispId < 1 || dispId > members.Length) return DISP_E_MEMBERNOTFOUND;
            DISPPARAMS p = (DISPPARAMS)Marshal.PtrToStructure(dispParams, typeof(DISPPARAMS));
            object[] args = new object[p.cArgs];
            for (int i = 0; i < p.cArgs; i++)   // DISPPARAMS holds the arguments last first
                args[p.cArgs - 1 - i] = Marshal.GetObjectForNativeVariant(new IntPtr(p.rgvarg.ToInt64() + SizeOfNativeVariant * i));
            try
            {
                MethodInfo member = members[dispId - 1];
                object returned = member.Invoke(Of(self), args.Zip(member.GetParameters(), (a, pi) => Convert.ChangeType(a, pi.ParameterType)).ToArray());
                if (result != IntPtr.Zero) Marshal.GetNativeVariantForObject(returned, result);
                return 0;
            }
            catch (Exception e)
            {
                if (excepInfo != IntPtr.Zero)   // EXCEPINFO.bstrDescription
                    Marshal.WriteIntPtr(excepInfo, (int)Marshal.OffsetOf(typeof(System.Runtime.InteropServices.ComTypes.EXCEPINFO), "bstrDescription"),
                        Marshal.StringToBSTR((e.InnerException ?? e).Message));
                return DISP_E_EXCEPTION;
            }
        }

        static IntPtr NewComObject()
        {
            lock (keepAlive)
            {
                if (vtable == IntPtr.Zero)
                {
                    IntPtr[] slots =
                    {
                        Fn(new QueryInterfaceFn(QueryInterface)), Fn(new RefFn(s => 1)), Fn(new RefFn(s => 1)),
                        Fn(new TypeInfoCountFn((IntPtr s, out int c) => { c = 0; return 0; })),
                        Fn(new TypeInfoFn((IntPtr s, int i, int l, out IntPtr t) => { t = IntPtr.Zero; return E_NOTIMPL; })),
                        Fn(new IdsOfNamesFn(GetIDsOfNames)), Fn(new InvokeFn(Invoke)),
                    };
                    vtable = Marshal.AllocHGlobal(slots.Length * IntPtr.Size);
                    for (int i = 0; i < slots.Length; i++)
                        Marshal.WriteIntPtr(vtable, i * IntPtr.Size, slots[i]);
                }
            }
            IntPtr obj = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(obj, vtable);
            lock (objects) objects[obj] = new Server();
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
