// Stand-in for the back-office web services (login session, token server, Service Central): the
// services are not here. Service Central reports are appended to ServiceCentral.txt in the
// stand-in's data folder; warranty and serial-number records are kept in warranty.json there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// The warranty record of a serial number, from warranty.json (serial number -> its fields,
        /// e.g. hsn, dual_mode_serial_no, source_serial_no, track_id, new_serial_no,
        /// new_dual_serial_no); an unknown serial has no fields.
        /// </summary>
        public SortedDictionary<string, string> WarrantyRequest(string serialNumber)
        {
            Dictionary<string, string> record;
            return Warranty().TryGetValue(serialNumber.Trim(), out record) ? new SortedDictionary<string, string>(record) : new SortedDictionary<string, string>();
        }

        /// <summary>The warranty record whose field idType (e.g. TRACK_ID) is id, or whose serial number is id.</summary>
        public Dictionary<string, string> WarrantyRequest(string id, string idType)
        {
            var found = Warranty().FirstOrDefault(r => r.Key == id || r.Value.Any(f => string.Equals(f.Key, idType, StringComparison.OrdinalIgnoreCase) && f.Value == id));
            return found.Value ?? new Dictionary<string, string>();
        }

        /// <summary>Sets the given fields (named in lower case) on the record of identifier, made if it is new.</summary>
        public void UpdUpdate(string identifier, SortedList<UpdDataType, string> values)
        {
            var warranty = Warranty();
            if (!warranty.ContainsKey(identifier))
                warranty[identifier] = new Dictionary<string, string>();
            foreach (var value in values)
                warranty[identifier][value.Key.ToString().ToLowerInvariant()] = value.Value;
            Data.Write("warranty", warranty);
        }

        /// <summary>The serial number that replaced an old (PCBA) serial, or the old dual serial's replacement.</summary>
        public string PcbaSerialFetch(string serialNumber)
        {
            var warranty = Warranty();
            string fetched;
            if (warranty.ContainsKey(serialNumber) && warranty[serialNumber].TryGetValue("new_serial_no", out fetched))
                return fetched;
            var dual = warranty.Values.FirstOrDefault(r => r.ContainsKey("dual_mode_serial_no") && r["dual_mode_serial_no"] == serialNumber);
            if (dual != null)
                return dual.TryGetValue("new_dual_serial_no", out fetched) ? fetched : throw new KeyNotFoundException("Old Dual SerialNO Not Found: " + serialNumber);
            throw new KeyNotFoundException("Old SerialNO Not Found: " + serialNumber);
        }

        private static Dictionary<string, Dictionary<string, string>> Warranty()
        {
            return Data.Read<Dictionary<string, Dictionary<string, string>>>("warranty") ?? new Dictionary<string, Dictionary<string, string>>();
        }
    }
}
