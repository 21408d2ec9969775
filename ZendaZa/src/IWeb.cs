using System;

namespace ZendaZa
{
    /// <summary>
    /// The back-office web session: who is logged in and how the services are reached.
    /// </summary>
    public partial interface IWeb
    {
        Login Login { get; set; }
        ServiceAccessType AccessType { get; set; }
        string TokenIp { get; }
        /// <summary>
        /// Reports a finished repair (work order, device identifiers before and after, result) to
        /// Service Central.
        /// </summary>
        void ServiceCentral(string workOrder, string serialNumber, string oldMeid, string newMeid, string oldImei, string newImei,
            DateTime startTime, DateTime endTime, StepResult result, string resultText);
    }
}
