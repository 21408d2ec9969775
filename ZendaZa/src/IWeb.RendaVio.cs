using System.Collections.Generic;

namespace ZendaZa
{
    /// <summary>
    /// Back-office calls RendaVio makes (serial number lookups and updates).
    /// </summary>
    public partial interface IWeb
    {
        /// <summary>The warranty record of a serial number (keys such as hsn, dual_mode_serial_no).</summary>
        SortedDictionary<string, string> WarrantyRequest(string serialNumber);
        /// <summary>The warranty record found by another id type (e.g. TRACK_ID); keys such as source_serial_no.</summary>
        Dictionary<string, string> WarrantyRequest(string id, string idType);
        /// <summary>Updates the unit's record, keyed by identifier, with the given values.</summary>
        void UpdUpdate(string identifier, SortedList<UpdDataType, string> values);
        /// <summary>The serial number the back office holds for a board serial number.</summary>
        string PcbaSerialFetch(string serialNumber);
    }
}
