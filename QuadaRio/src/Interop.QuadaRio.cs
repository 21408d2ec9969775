/*
 * Bridges COM connection-point events into .NET. The provider wraps an object cast to
 * IConnectionPointContainer, and Init asks it for the connection point matching a fixed interface
 * id, keeping that point alongside a list for sink helpers. Each sink helper holds a public cookie
 * field that starts at zero. Dispose runs Cleanup and then tells the garbage collector to skip
 * finalization.
 */
namespace QuadaRio
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class IUUT_DriverEvents_SinkHelper : IUUT_DriverEvents
    {
        // Fields
        public int m_dwCookie;

        // Methods
        internal IUUT_DriverEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }

    internal sealed partial class IUUT_DriverEvents_EventProvider : IUUT_DriverEvents_Event, IDisposable
    {
        // Fields
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;

        // Methods
        private void Init()
        {
            IConnectionPoint point = null;
            Guid riid = new Guid(new byte[] { 
                0xac, 0xc1, 0xa8, 0x6f, 0x2c, 0x6a, 0xa7, 0x48, 0x9f, 0x30, 0xba, 0x3a, 0x86, 0xe2, 0xa0, 0xcd
             });
            // The id is passed by ref, and the matching connection point comes back through the
            // out parameter.
            m_ConnectionPointContainer.FindConnectionPoint(ref riid, out point);
            this.m_ConnectionPoint = point;
            // The sink list exists only after Init runs; before that it is null.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public IUUT_DriverEvents_EventProvider(object pIConnectionPointContainer)
        {
            // This cast throws InvalidCastException if the object is not a connection point
            // container. The constructor does not call Init.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)pIConnectionPointContainer;
        }

        public void Dispose()
        {
            this.Cleanup();
            // Called after Cleanup so the garbage collector will not run a finalizer for this
            // object.
            GC.SuppressFinalize(this);
        }
    }
}
