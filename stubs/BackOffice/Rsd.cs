// Stand-in for the back-office server client (RSD): the server is not here. The "server" is a
// folder of plain files of its own, named by the BACKOFFICE_DATA setting (an environment
// variable), else <station storage>/BackOffice (see Data below for its files). Update copies the
// server's matrix and files into the station's own folder (<station storage>/Rsd), which the
// lookups read, so an offline station works from its last download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json;
using ZendaZa;

namespace BackOffice
{
    public class Rsd : IRsd
    {
        private Form mainForm;
        private string userName;
        private bool loginChanged;
        private List<Profile> matrix;

        public RsdServerType ServerType { get; set; }

        public string ShopId { get { return GetStationDescriptor().ShopId; } }

        /// <summary>
        /// Opens the session: only a user of users.json with the same password is let in. After a
        /// changed login the next update first deletes what the last user downloaded.
        /// </summary>
        public void Login(Login login)
        {
            User user;
            var users = Data.Read<Dictionary<string, User>>("users") ?? new Dictionary<string, User>();
            if (!users.TryGetValue(login.UserName.Trim().ToLowerInvariant(), out user) || user.Password != login.Password)
            {
                userName = null;
                throw new UnauthorizedAccessException("UNAUTHORIZED: unknown user or wrong password");
            }
            loginChanged = login.Changed;
            userName = login.UserName.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Online (updated): downloads the matrix and the server's files to the station; then, or
        /// offline, parses the station's copy.
        /// </summary>
        public void Update(ProcessUpdate callback, bool updated)
        {
            if (updated)
            {
                LoggedInUser();
                if (loginChanged)
                {
                    CleanUpFiles();
                }
                callback("Update Status: Downloading matrix", 10);
                Directory.CreateDirectory(Local);
                if (File.Exists(Data.PathOf("profiles.json")))
                {
                    File.Copy(Data.PathOf("profiles.json"), Path.Combine(Local, "profiles.json"), true);
                }
                // The server's station configuration (e.g. ConfigInfo.Validation.json: the memory sizes
                // offered) goes to the station's storage, where the window reads it.
                foreach (string info in Directory.GetFiles(Data.Folder, "ConfigInfo.*.json"))
                {
                    File.Copy(info, Path.Combine(ZendaZa.Moto.File.CommonStorageDir, Path.GetFileName(info)), true);
                }
                string[] files = Directory.Exists(Data.PathOf("files")) ? Directory.GetFiles(Data.PathOf("files"), "*", SearchOption.AllDirectories) : new string[0];
                for (int i = 0; i < files.Length; i++)
                {
                    DownloadFile(files[i].Substring(Data.PathOf("files").Length + 1), false);
                    callback("Update Status: Downloading " + Path.GetFileName(files[i]), 10 + 80.0 * (i + 1) / files.Length);
                }
            }
            ParseMatrixFiles();
            callback("Update Status: Complete", 100);
        }

        public void ParseMatrixFiles()
        {
            string path = Path.Combine(Local, "profiles.json");
            matrix = File.Exists(path) ? JsonConvert.DeserializeObject<List<Profile>>(File.ReadAllText(path)) : new List<Profile>();
        }

        /// <summary>
        /// The profile of the device's fingerprint (and ro.carrier when the profile names one),
        /// else of its model name; the empty profile when the matrix has none.
        /// </summary>
        public DeviceProfile LookupDeviceProfile(IDevice device)
        {
            string fingerprint = device.GetData(DeviceDataType.Fingerprint) ?? string.Empty;
            string roCarrier = device.GetData(DeviceDataType.RoCarrier) ?? string.Empty;
            Profile profile = Matrix.FirstOrDefault(p => p.LatestFingerPrintVersion != string.Empty && p.LatestFingerPrintVersion == fingerprint && (p.RoCarrier == string.Empty || p.RoCarrier == roCarrier))
                ?? Matrix.FirstOrDefault(p => device.Model != string.Empty && (p.PhoneName == device.Model || p.PhoneModel == device.Model));
            return profile == null ? DeviceProfile.Empty : profile.ToDeviceProfile();
        }

        /// <summary>
        /// The use cases users.json gives the logged-in user.
        /// </summary>
        public List<UseCase> AllowedUseCases()
        {
            User user = Data.Read<Dictionary<string, User>>("users")[LoggedInUser()];
            return user.UseCases.Select(u => (UseCase)Enum.Parse(typeof(UseCase), u)).ToList();
        }

        public List<string> GetCarriers()
        {
            return Matrix.Select(p => p.Carrier).Distinct().ToList();
        }

        public List<string> GetPhoneModelsFromCarrier(string carrier)
        {
            return Matrix.Where(p => p.Carrier == carrier).Select(p => p.PhoneModel).Distinct().ToList();
        }

        public List<string> GetUseCasesFromCarrierPhoneModel(string carrier, string phoneModel)
        {
            Profile profile = Find(carrier, phoneModel);
            return profile == null ? new List<string>() : profile.CfcRecipes.Keys.Union(profile.CitRecipes.Keys).ToList();
        }

        public UseCaseData GetUseCaseData(UseCase useCase, string carrier, string phoneName, IDevice device)
        {
            Profile profile = Find(carrier, phoneName);
            return MakeUseCaseData(profile != null ? profile.ToDeviceProfile() : device != null ? LookupDeviceProfile(device) : DeviceProfile.Empty, useCase);
        }

        /// <summary>
        /// The profile's CIT recipe for the use case, with its use-case data; a blank recipe when
        /// there is none.
        /// </summary>
        public DeviceProfile.CitRecipe GetTriageRecipe(UseCase useCase, string carrier, string phoneModel)
        {
            Profile profile = Find(carrier, phoneModel);
            DeviceProfile.CitRecipe recipe;
            return profile != null && profile.ToDeviceProfile().CitUseCases.TryGetValue(useCase, out recipe) ? recipe : DeviceProfile.CitRecipe.BlankRecipe;
        }

        public string GetMarketName(string carrier, string phoneModel)
        {
            Profile profile = Find(carrier, phoneModel);
            return profile == null ? string.Empty : profile.PhoneName;
        }

        /// <summary>
        /// The market name of the profile whose build details all match; empty when none does.
        /// </summary>
        public string GetMarketName(string fingerPrint, string roCarrier, string fsgVersion, string sku)
        {
            Profile profile = Matrix.FirstOrDefault(p => p.LatestFingerPrintVersion == (fingerPrint ?? string.Empty) && p.RoCarrier == (roCarrier ?? string.Empty)
                && p.FsgVersion == (fsgVersion ?? string.Empty) && p.CarrierSKU == (sku ?? string.Empty));
            return profile == null ? string.Empty : profile.PhoneName;
        }

        /// <summary>
        /// A new upgrade log of the device, UpgradeLogs/&lt;serial&gt;_&lt;time&gt;.log in the server's folder.
        /// </summary>
        public object GetUpgradeLogHandle(IDevice device)
        {
            string folder = Data.PathOf("UpgradeLogs");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, string.Format("{0}_{1:yyyyMMddHHmmssfff}.log", device.SerialNumber, DateTime.Now));
            File.WriteAllText(path, string.Format("Station\t{0}\r\nUser\t{1}\r\nSerialNumber\t{2}\r\nModel\t{3}\r\n", GetStationDescriptor().StationId, userName, device.SerialNumber, device.Model));
            return path;
        }

        public void AddRecordToUpgradeLog(object handle, UpgradeLogRecord record, IDevice device)
        {
            File.AppendAllText((string)handle, string.Join("\t", "Step", record.LogId, record.CurrentUseCase, record.StepInfo.StepName, record.StepResult, record.LastRecord ? "Last" : string.Empty) + "\r\n");
        }

        public void LogDataToUpgradeLog(object handle, string name, string value)
        {
            File.AppendAllText((string)handle, "Data\t" + name + "\t" + value + "\r\n");
        }

        public void FinalizeUpgradeLog(object handle)
        {
            File.AppendAllText((string)handle, string.Format("End\t{0:s}\r\n", DateTime.Now));
        }

        /// <summary>
        /// An XML log of the device, written to &lt;logDir&gt;/&lt;serial&gt;_&lt;time&gt;.xml when finalized.
        /// </summary>
        public object GetXmlLogHandle(IDevice device, string logDir)
        {
            var log = new XDocument(new XElement("Log", new XAttribute("SerialNumber", device.SerialNumber), new XAttribute("Model", device.Model),
                new XAttribute("Station", GetStationDescriptor().StationId), new XAttribute("Start", DateTime.Now.ToString("s"))));
            log.AddAnnotation(Path.Combine(logDir, string.Format("{0}_{1:yyyyMMddHHmmssfff}.xml", device.SerialNumber, DateTime.Now)));
            return log;
        }

        public void AddRecordToXmlLog(object handle, XmlLogRecord record, IDevice device)
        {
            ((XDocument)handle).Root.Add(new XElement("Record", new XAttribute("UseCase", record.UseCase), new XAttribute("Result", record.Result)));
        }

        public void FinalizeXmlLog(object handle)
        {
            var log = (XDocument)handle;
            string path = log.Annotation<string>();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            log.Root.Add(new XAttribute("End", DateTime.Now.ToString("s")));
            log.Save(path);
        }

        /// <summary>
        /// Copies the log into the server's MQS folder; false when it is not there.
        /// </summary>
        public bool UploadMQSLog(string dir, string fileName)
        {
            string path = Path.Combine(dir, fileName);
            if (!File.Exists(path))
            {
                return false;
            }
            Directory.CreateDirectory(Data.PathOf("MQS"));
            File.Copy(path, Path.Combine(Data.PathOf("MQS"), fileName), true);
            return true;
        }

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

        /// <summary>
        /// Downloads the customization file customization.json names for the serial numbers;
        /// false when it names none.
        /// </summary>
        public bool GetCustomizationData(List<string> serialNumbers)
        {
            string file = GetCustomizationFileName(serialNumbers);
            if (file == string.Empty)
            {
                return false;
            }
            DownloadFile(file, false);
            return true;
        }

        public string GetCustomizationFileName(List<string> serialNumbers)
        {
            var files = Data.Read<Dictionary<string, string>>("customization") ?? new Dictionary<string, string>();
            return serialNumbers.Where(files.ContainsKey).Select(s => files[s]).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// The recipe (CFC) files of every profile of the matrix.
        /// </summary>
        public List<string> GetAllCfcFiles()
        {
            return Matrix.SelectMany(p => p.CfcRecipes.Values).Select(r => r.RecipeFile).Where(f => f != string.Empty).Distinct().ToList();
        }

        public void SetMainForm(Form mainForm)
        {
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Deletes what was downloaded to the station (matrix and files).
        /// </summary>
        public void CleanUpFiles()
        {
            if (Directory.Exists(Local))
            {
                Directory.Delete(Local, true);
            }
            matrix = null;
        }

        /// <summary>
        /// Copies a file or folder of the server's files/ to the same path under the station's
        /// Rsd/files folder.
        /// </summary>
        public void DownloadFile(string filePathName, bool isFolder)
        {
            string source = Path.Combine(Data.PathOf("files"), filePathName), target = Path.Combine(Local, "files", filePathName);
            foreach (string file in isFolder ? Directory.GetFiles(source, "*", SearchOption.AllDirectories) : new[] { source })
            {
                string to = target + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
        }

        /// <summary>
        /// A new token of the type for the logged-in user, valid an hour; each is kept in
        /// tokens.txt of the server's folder.
        /// </summary>
        public string GetSOAToken(SOATokenType tokenType, out string expiredIn)
        {
            string token = Guid.NewGuid().ToString("N");
            expiredIn = "3600";
            File.AppendAllText(Data.PathOf("tokens.txt"), string.Join("\t", token, tokenType, LoggedInUser(), DateTime.Now.AddHours(1).ToString("s")) + "\r\n");
            return token;
        }

        private static string Local
        {
            get { return Path.Combine(ZendaZa.Moto.File.CommonStorageDir, "Rsd"); }
        }

        private List<Profile> Matrix
        {
            get
            {
                if (matrix == null)
                {
                    ParseMatrixFiles();
                }
                return matrix;
            }
        }

        private Profile Find(string carrier, string phoneModel)
        {
            return Matrix.FirstOrDefault(p => p.Carrier == carrier && (p.PhoneModel == phoneModel || p.PhoneName == phoneModel));
        }

        private string LoggedInUser()
        {
            if (userName == null)
            {
                throw new InvalidOperationException("Not logged in to the back office");
            }
            return userName;
        }

        private static UseCaseData MakeUseCaseData(DeviceProfile profile, UseCase useCase)
        {
            DeviceProfile.CfcRecipe cfc;
            if (!profile.CfcUseCases.TryGetValue(useCase, out cfc))
            {
                cfc = DeviceProfile.CfcRecipe.BlankRecipe;
            }
            return new UseCaseData(useCase, cfc.RecipeFile, cfc.FirmwareFile, profile.PhoneName, profile.ChannelId, profile.FSGCarrierId, cfc.BootloaderFile,
                profile.PersonalizedFileName, profile.LatestFlashVersion, profile.LatestFlexVersion)
            {
                CarrierSKU = profile.CarrierSKU, RoCarrier = profile.RoCarrier, Technology = profile.Technology,
                ConfigId = profile.UpgradeConfigId, ModelRfDefaultFilename = profile.ModelRfDefaultFilename,
            };
        }

        /// <summary>
        /// A user of users.json (keyed by lower-case user name).
        /// </summary>
        private class User
        {
            public string Password = string.Empty;
            public List<string> UseCases = new List<string>();
        }

        /// <summary>
        /// A device profile of profiles.json: the fields of DeviceProfile, FsgVersion, and the
        /// recipes keyed by use case name.
        /// </summary>
        private class Profile
        {
            public string Carrier = string.Empty, CarrierCode = string.Empty, PhoneModel = string.Empty, PhoneName = string.Empty, Technology = string.Empty,
                ModelImageFilename = string.Empty, ModelConfigFilename = string.Empty, ModelRfDefaultFilename = string.Empty, UpgradeConfigId = string.Empty,
                TriageConfigId = string.Empty, ChannelId = string.Empty, FSGCarrierId = string.Empty, PersonalizedFileName = string.Empty,
                LatestFlashVersion = string.Empty, LatestFlexVersion = string.Empty, LatestFingerPrintVersion = string.Empty, CarrierSKU = string.Empty,
                RoCarrier = string.Empty, FsgVersion = string.Empty;
            public Dictionary<string, DeviceProfile.CfcRecipe> CfcRecipes = new Dictionary<string, DeviceProfile.CfcRecipe>();
            public Dictionary<string, CitRecipe> CitRecipes = new Dictionary<string, CitRecipe>();

            /// <summary>
            /// The DeviceProfile; each CIT recipe carries the use-case data of its use case.
            /// </summary>
            public DeviceProfile ToDeviceProfile()
            {
                var profile = new DeviceProfile(Carrier, CarrierCode, PhoneModel, PhoneName, Technology, ModelImageFilename, ModelConfigFilename, UpgradeConfigId, TriageConfigId,
                    ChannelId, FSGCarrierId, PersonalizedFileName, LatestFlashVersion, LatestFlexVersion, LatestFingerPrintVersion, CarrierSKU, RoCarrier,
                    new SortedList<UseCase, DeviceProfile.CfcRecipe>(CfcRecipes.ToDictionary(r => Parse(r.Key), r => r.Value)),
                    new SortedList<UseCase, DeviceProfile.CitRecipe>(), ModelRfDefaultFilename);
                foreach (var r in CitRecipes)
                {
                    profile.CitUseCases[Parse(r.Key)] = new DeviceProfile.CitRecipe(r.Value.Id,
                        r.Value.Tests.Select(t => new DeviceProfile.CitRecipe.Test(t.Name, t.Frontend, t.Backend, t.ComplaintTypes)).ToList(), MakeUseCaseData(profile, Parse(r.Key)));
                }
                return profile;
            }

            private static UseCase Parse(string name)
            {
                return (UseCase)Enum.Parse(typeof(UseCase), name);
            }
        }

        private class CitRecipe
        {
            public string Id = string.Empty;
            public List<Test> Tests = new List<Test>();
        }

        private class Test
        {
            public string Name = string.Empty;
            public bool Frontend, Backend;
            public List<string> ComplaintTypes = new List<string>();
        }
    }

    /// <summary>
    /// The server's data folder. Its plain files: station.json (RegionId, ShopId, StationId,
    /// StationName), users.json ({ "user": { "Password": "...", "UseCases": ["SWDL", ...] } }),
    /// profiles.json (the device matrix: a list of Rsd.Profile), customization.json
    /// ({ "serial number": "file under files/" }), files/ (what stations download). Written by the
    /// stand-in: UpgradeLogs/, MQS/, tokens.txt, ServiceCentral.txt.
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

        public static string PathOf(string name)
        {
            return Path.Combine(Folder, name);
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
