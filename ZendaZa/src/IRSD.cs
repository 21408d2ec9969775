/*
 * Declares a service that logs in, updates through a ProcessUpdate callback and parses matrix
 * files. From these it answers queries: device profiles, allowed use cases, the carrier to phone
 * model to use case chain, use-case data, triage recipes and market names. It runs upgrade and XML
 * logs through opaque handles, uploads logs, manages station descriptors and customization files,
 * downloads or cleans files, and issues tokens.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZendaZa
{
    public interface IRsd
    {
        RsdServerType ServerType { get; set; }
        string ShopId { get; }
        void Login(Login login);
        void Update(ProcessUpdate callback, bool updated);
        void ParseMatrixFiles();

        DeviceProfile LookupDeviceProfile(IDevice device);
        List<UseCase> AllowedUseCases();
        List<string> GetCarriers();
        List<string> GetPhoneModelsFromCarrier(string carrier);
        /// <summary>
        /// The carrier and phone model selected from the two lists above are passed here to get the
        /// use cases for that pair.
        /// </summary>
        List<string> GetUseCasesFromCarrierPhoneModel(string carrier,
                                                      string phoneModel);
        UseCaseData GetUseCaseData(UseCase useCase,
                                   string carrier,
                                   string phoneName,
                                   IDevice device);
        DeviceProfile.CitRecipe GetTriageRecipe(UseCase useCase,
                                                string carrier,
                                                string phoneModel);
        string GetMarketName(string carrier, string phoneModel);
        string GetMarketName(string fingerPrint, string roCarrier, string fsgVersion, string sku);

        /// <summary>
        /// The returned object is the handle that AddRecordToUpgradeLog, LogDataToUpgradeLog and
        /// FinalizeUpgradeLog take, so this call comes before them.
        /// </summary>
        object GetUpgradeLogHandle(IDevice device);
        void AddRecordToUpgradeLog(object handle, UpgradeLogRecord record, IDevice device);
        void LogDataToUpgradeLog(object handle, string name, string value);
        void FinalizeUpgradeLog(object handle);

        /// <summary>
        /// The returned object is the handle that AddRecordToXmlLog and FinalizeXmlLog take, so
        /// this call comes before them.
        /// </summary>
        object GetXmlLogHandle(IDevice device, string logDir);
        void AddRecordToXmlLog(object handle, XmlLogRecord record, IDevice device);
        
        void FinalizeXmlLog(object handle);
        bool UploadMQSLog(string dir, string fileName);

        StationDescriptor GetStationDescriptor();
        void SetDefaultStationDescriptor(StationDescriptor stationInfo);
        bool GetCustomizationData(List<string> serialNumbers);
        string GetCustomizationFileName(List<string> serialNumbers);
        List<string> GetAllCfcFiles();
        void SetMainForm(Form mainForm);

        void CleanUpFiles();
        void DownloadFile(string filePathName, bool isFolder);

        /// <summary>
        /// expiredIn is an out parameter, so it is assigned along with the returned token string.
        /// </summary>
        string GetSOAToken(SOATokenType tokenType, out string expiredIn);
    }
}
