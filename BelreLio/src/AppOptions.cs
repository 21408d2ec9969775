using System;
using System.IO;
using System.Collections.Generic;

using ZendaZa;


namespace BelreLio
{
    /// <summary>
    ///     Manage BelreLio Application Options
    /// </summary>
    public class AppOptions : IAppOptions
    {
        /// <summary>
        /// The same key is used by Load and Save, so renaming it leaves earlier stored options
        /// unread.
        /// </summary>
        private const string BELRELIO_OPTIONS = "BelreLioOptions"; 
        private string TAG { get { return this.GetType().FullName; } }

        /// <summary>
        ///     Default BelreLio Application Options
        /// </summary>
        internal static ICache DefaultOptions
        {
            // Builds a new cache on every get, so callers never share or change one set of
            // defaults.
            get
            {
                var opt = Moto.NewCache();

                opt.Store("ErrorReportPath", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                opt.Store("AutoReport", false);

                // Station
                opt.Store("StationOptionsLock", false);

                opt.Store("StationLogPath", Moto.File.CommonStorageDir);

                opt.Store("StationXmlLogging", false);
                opt.Store("StationXmlLogPath", Moto.File.CommonStorageDir);

                opt.Store("StationTextLogging", false);
                opt.Store("StationTextLogPath", Moto.File.CommonStorageDir);

                var translationFile = Moto.File.ResourceNameToFilePath("default_xlate", ".json");

                opt.Store("StationTranslationFile", translationFile);

                opt.Store("StationSerialNumberValidation", false);

                opt.Store("StationScanWorkOrder", false);
                opt.Store("StationBluetoothDongleMacAddress", String.Empty);
                opt.Store("StationWifiSsidList", String.Empty);

                opt.Store("StationFinishedSetup", false);
                opt.Store("StationAssignedPorts", false);

                // Stored as a double percentage, so 10.0 means ten in a hundred.
                opt.Store("StationAuditPercentage", 10.0);

                // Setup tab links (Support and FAQ, Submit a Problem Report); blank opens nothing.
                opt.Store("SupportLink", String.Empty);
                opt.Store("ProblemLink", String.Empty);

                // Cit Station
                opt.Store("CitStationType", "Backend");
                opt.Store("CitStopOnAbort", false);
                opt.Store("CitStopOnFail", false);
                opt.Store("CitAllowRetest", false);
                opt.Store("CitAllowSkip", false);

                // Board Swap
                opt.Store("BoardSwapSerialFilePath", Moto.File.PathJoin(Moto.File.CommonStorageDir, "SerialNumbers"));

                // Visa Option
                opt.Store("Visa_Type_RS_NI_AG", "RS");
                opt.Store("Use_Tcpip_Direct_Connection", false);

                // File format version
                opt.Store("FileFormatVersion", "1.0");
                return opt;
            }
        }

        /// <summary>
        ///     Initial BelreLio Application Options
        /// </summary>
        public AppOptions()
        {
            // Loading here means the first construction on a station with no stored options
            // already writes the defaults.
            Cache = Load();
        }

        /// <summary>
        ///     Current BelreLio Application Options
        /// </summary>
        public ICache Cache { get; private set; }

        /// <summary>
        ///     Save Current BelreLio Application Options
        /// </summary>
        public void Save()
        {
            Save(Cache);
        }

        /// <summary>
        ///     Load To BelreLio Application Options
        /// </summary>
        /// <returns> ICache </returns>
        private ICache Load()
        {
            var cache = Moto.NewCache();
            var table = Moto.Serialize.Load<SortedList<string, object>>(BELRELIO_OPTIONS);

            // Defaults apply only when nothing is stored. Saving them straight away means later
            // starts read the file instead.
            if (table == null)
            {
                cache = DefaultOptions;
                Save(cache);
            }
            else
            {
                // A stored table is used as it is. Keys added to DefaultOptions later are not
                // merged into an existing file.
                cache.Table = table;
            }

            return cache;
        }

        /// <summary>
        ///     Save BelreLio Application Options
        /// </summary>
        /// <param name="cache"> BelreLio Application Options </param>
        private void Save(ICache cache)
        {
            Moto.Serialize.Dump(BELRELIO_OPTIONS, cache.Table);
        }
    }
}
