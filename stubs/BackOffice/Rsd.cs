// Stand-in for the back-office server client (RSD): the server is not here. It keeps its data in
// plain files of its own, in the folder the BACKOFFICE_DATA setting (an environment variable)
// names, else <station storage>/BackOffice. What the main window needs to open is here; the
// login issue fills in the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using ZendaZa;

namespace BackOffice
{
    public class Rsd : IRsd
    {
        private Form mainForm;

        public RsdServerType ServerType { get; set; }

        public string ShopId { get { return GetStationDescriptor().ShopId; } }

        /// <summary>
        /// The station record of station.json; an empty one when the server has none.
        /// </summary>
        public StationDescriptor GetStationDescriptor()
        {
            var station = Data.Read<SortedList<string, string>>("station") ?? new SortedList<string, string>();
            Func<string, string> field = key => station.ContainsKey(key) ? station[key] : string.Empty;
            return new StationDescriptor(field("RegionId"), field("ShopId"), field("StationId"), field("StationName"));
        }

        public void SetDefaultStationDescriptor(StationDescriptor stationInfo)
        {
            Data.Write("station", new SortedList<string, string>
            {
                { "RegionId", stationInfo.RegionId }, { "ShopId", stationInfo.ShopId },
                { "StationId", stationInfo.StationId }, { "StationName", stationInfo.StationName },
            });
        }

        public void SetMainForm(Form mainForm)
        {
            this.mainForm = mainForm;
        }

        public void Login(Login login) { throw NotYet("Login"); }
        public void Update(ProcessUpdate callback, bool updated) { throw NotYet("Update"); }
        public void ParseMatrixFiles() { throw NotYet("ParseMatrixFiles"); }
        public DeviceProfile LookupDeviceProfile(IDevice device) { throw NotYet("LookupDeviceProfile"); }
        public List<UseCase> AllowedUseCases() { throw NotYet("AllowedUseCases"); }
        public List<string> GetCarriers() { throw NotYet("GetCarriers"); }
        public List<string> GetPhoneModelsFromCarrier(string carrier) { throw NotYet("GetPhoneModelsFromCarrier"); }
        public List<string> GetUseCasesFromCarrierPhoneModel(string carrier, string phoneModel) { throw NotYet("GetUseCasesFromCarrierPhoneModel"); }
        public UseCaseData GetUseCaseData(UseCase useCase, string carrier, string phoneName, IDevice device) { throw NotYet("GetUseCaseData"); }
        public DeviceProfile.CitRecipe GetTriageRecipe(UseCase useCase, string carrier, string phoneModel) { throw NotYet("GetTriageRecipe"); }
        public string GetMarketName(string carrier, string phoneModel) { throw NotYet("GetMarketName"); }
        public string GetMarketName(string fingerPrint, string roCarrier, string fsgVersion, string sku) { throw NotYet("GetMarketName"); }
        public object GetUpgradeLogHandle(IDevice device) { throw NotYet("GetUpgradeLogHandle"); }
        public void AddRecordToUpgradeLog(object handle, UpgradeLogRecord record, IDevice device) { throw NotYet("AddRecordToUpgradeLog"); }
        public void LogDataToUpgradeLog(object handle, string name, string value) { throw NotYet("LogDataToUpgradeLog"); }
        public void FinalizeUpgradeLog(object handle) { throw NotYet("FinalizeUpgradeLog"); }
        public object GetXmlLogHandle(IDevice device, string logDir) { throw NotYet("GetXmlLogHandle"); }
        public void AddRecordToXmlLog(object handle, XmlLogRecord record, IDevice device) { throw NotYet("AddRecordToXmlLog"); }
        public void FinalizeXmlLog(object handle) { throw NotYet("FinalizeXmlLog"); }
        public bool UploadMQSLog(string dir, string fileName) { throw NotYet("UploadMQSLog"); }
        public bool GetCustomizationData(List<string> serialNumbers) { throw NotYet("GetCustomizationData"); }
        public string GetCustomizationFileName(List<string> serialNumbers) { throw NotYet("GetCustomizationFileName"); }
        public List<string> GetAllCfcFiles() { throw NotYet("GetAllCfcFiles"); }
        public void CleanUpFiles() { throw NotYet("CleanUpFiles"); }
        public void DownloadFile(string filePathName, bool isFolder) { throw NotYet("DownloadFile"); }
        public string GetSOAToken(SOATokenType tokenType, out string expiredIn) { throw NotYet("GetSOAToken"); }

        private static NotSupportedException NotYet(string member)
        {
            return new NotSupportedException("The back-office stand-in does not serve " + member + " yet");
        }
    }

    /// <summary>
    /// The stand-in's data files: &lt;name&gt;.json in its data folder.
    /// </summary>
    internal static class Data
    {
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("BACKOFFICE_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(ZendaZa.Moto.File.CommonStorageDir, "BackOffice");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static T Read<T>(string name) where T : class
        {
            string path = Path.Combine(Folder, name + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        public static void Write(string name, object value)
        {
            File.WriteAllText(Path.Combine(Folder, name + ".json"), JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
