// Stand-in for the back-office web services (login session, token server, Service Central): the
// services are not here. Service Central reports are appended to ServiceCentral.txt in the
// stand-in's data folder; the login issue fills in the rest.
using System;
using System.Collections.Generic;
using System.IO;
using ZendaZa;

namespace BackOffice
{
    public class Web : IWeb
    {
        public Web()
        {
            Login = ZendaZa.Login.BlankLogin;
            AccessType = ServiceAccessType.External;
        }

        public Login Login { get; set; }

        public ServiceAccessType AccessType { get; set; }

        /// <summary>
        /// The hardware token server: the HW_TOKEN_IP setting (an environment variable), else this
        /// machine.
        /// </summary>
        public string TokenIp
        {
            get { return Environment.GetEnvironmentVariable("HW_TOKEN_IP") ?? "127.0.0.1"; }
        }

        public void ServiceCentral(string workOrder, string serialNumber, string oldMeid, string newMeid, string oldImei, string newImei,
            DateTime startTime, DateTime endTime, StepResult result, string resultText)
        {
            File.AppendAllText(Path.Combine(Data.Folder, "ServiceCentral.txt"), string.Join("\t", workOrder, serialNumber, oldMeid, newMeid, oldImei, newImei,
                startTime.ToString("s"), endTime.ToString("s"), result, resultText) + Environment.NewLine);
        }

        public SortedDictionary<string, string> WarrantyRequest(string serialNumber) { throw NotYet("WarrantyRequest"); }
        public Dictionary<string, string> WarrantyRequest(string id, string idType) { throw NotYet("WarrantyRequest"); }
        public void UpdUpdate(string identifier, SortedList<UpdDataType, string> values) { throw NotYet("UpdUpdate"); }
        public string PcbaSerialFetch(string serialNumber) { throw NotYet("PcbaSerialFetch"); }

        private static NotSupportedException NotYet(string member)
        {
            return new NotSupportedException("The back-office stand-in does not serve " + member + " yet");
        }
    }
}
