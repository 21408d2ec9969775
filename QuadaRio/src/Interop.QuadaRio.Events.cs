namespace QuadaRio
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Source (event) interface of the UUT_Driver coclass; the connection point the event provider
    /// asks for. The server raises no events the wrapper declares, so it has no members.
    /// </summary>
    [ComImport]
    [Guid("6FA8C1AC-6A2C-48A7-9F30-BA3A86E2A0CD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface IUUT_DriverEvents
    {
    }

    /// <summary>The managed event view of IUUT_DriverEvents, served by IUUT_DriverEvents_EventProvider.</summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(IUUT_DriverEvents), typeof(IUUT_DriverEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface IUUT_DriverEvents_Event
    {
    }

    /// <summary>The coclass interface: `new UUT_Driver()` creates a UUT_DriverClass.</summary>
    [ComImport]
    [Guid("B78F8F84-8BC1-4F5F-9B98-93E38AC87FA5")]
    [CoClass(typeof(UUT_DriverClass))]
    public interface UUT_Driver : IUUT_Driver, IUUT_DriverEvents_Event
    {
    }

    internal sealed partial class IUUT_DriverEvents_EventProvider
    {
        ~IUUT_DriverEvents_EventProvider()
        {
            this.Cleanup();
        }

        // Unadvises every sink still connected and lets go of the connection point.
        private void Cleanup()
        {
            if (this.m_ConnectionPoint == null)
                return;
            foreach (IUUT_DriverEvents_SinkHelper helper in this.m_aEventSinkHelpers)
                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
            Marshal.ReleaseComObject(this.m_ConnectionPoint);
            this.m_ConnectionPoint = null;
        }
    }
}
