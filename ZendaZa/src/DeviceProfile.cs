/*
 * Holds a device's identity, carrier, file and version strings together with its CFC and CIT
 * use-case recipes, set through constructors and exposed through properties with private setters
 * (CitRecipe.UseCaseData is the one public setter). DeviceProfile, CfcRecipe, CitRecipe and
 * CitRecipe.Test each base equality and hash codes on the text their ToString returns.
 * DeviceProfile, CfcRecipe and Test build that text with Global.ToString: a type-name line
 * followed by indented "key: value" lines. DeviceProfile's text adds one line per use-case key in
 * each recipe list. The Empty and BlankRecipe properties build a new blank instance on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZendaZa {
    public class DeviceProfile {
        #region DeviceProfiles.BlankProfile
        /// <summary>
        /// Builds a new profile on every read, with every string empty and both use-case lists
        /// empty but not null, so ToString can iterate them; adding to one returned instance's
        /// lists leaves the next read untouched.
        /// </summary>
        public static DeviceProfile Empty {
            get { return new DeviceProfile(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, new SortedList<UseCase, CfcRecipe>(), new SortedList<UseCase, CitRecipe>(), string.Empty); }
        }
        #endregion DeviceProfiles.BlankProfile

        #region Public Properties

        /// <summary>
        /// Carrier in detection prompt
        /// </summary>
        public string Carrier { get; private set; }

        public string CarrierCode { get; private set; }

        public string PhoneModel { get; private set; }

        public string PhoneName { get; private set; }

        public string Technology { get; private set; }

        public string ModelImageFilename { get; private set; }

        public string ModelConfigFilename { get; private set; }

        public string ModelRfDefaultFilename { get; private set; }

        public string UpgradeConfigId { get; private set; }

        public string TriageConfigId { get; private set; }

        public string ChannelId { get; private set; }

        public string FSGCarrierId { get; private set; }

        public string PersonalizedFileName { get; private set; }

        public string LatestFlashVersion { get; private set; }

        public string LatestFlexVersion { get; private set; }

        public string LatestFingerPrintVersion { get; private set; }

        public string CarrierSKU { get; private set; }

        public string RoCarrier { get; private set; }

        /// <summary>
        /// SortedList keeps keys in order, so ToString lists CFC entries in key order whatever
        /// order they were added in.
        /// </summary>
        public SortedList<UseCase, CfcRecipe> CfcUseCases { get; private set; }

        /// <summary>
        /// Also a SortedList, so CIT entries are likewise rendered in key order.
        /// </summary>
        public SortedList<UseCase, CitRecipe> CitUseCases { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Constructor of a device profile.
        /// </summary>
        /// <param name="carrier">Carrier in detection prompt/screen.</param>
        /// <param name="carrierCode">Carrier code for upgrade (region).</param>
        /// <param name="phoneModel">Phone model number in detection prompt/screen.</param>
        /// <param name="phoneName">Phone model name.</param>
        /// <param name="technology">Network Technology.</param>
        /// <param name="modelImageFilename">filename of model image.</param>
        /// <param name="modelInfoFilename">Filename of model config.</param>
        /// <param name="upgradeConfig">Config ID for upgrade use cases.</param>
        /// <param name="triageConfig">Config ID for triage use cases.</param>
        /// <param name="channelId">Public channel identifier to retrieve boot2 module</param>
        /// <param name="fsgCarrierId">FSG carrier code</param>
        /// <param name="personalizedFileName">personalized file name</param>
        /// <param name="latestFlashVersion">latest flashfile version name</param>
        /// <param name="latestFlexVersion">latest flexfile version name</param>
        /// <param name="latestFingerPrintVersion">latest fingerprint version</param>
        /// <param name="carrierSKU">carrier sku</param>
        /// <param name="roCarrier">ro carrier</param>
        /// <param name="cfcUseCases">Sorted list of cfc use cases.</param>
        /// <param name="citUseCases">Sorted list of cit use cases.</param>
        /// <param name="modelRfDefaultFilename">default rf filename</param>
        public DeviceProfile(string carrier, string carrierCode, string phoneModel, string phoneName, string technology, string modelImageFilename, string modelInfoFilename, string upgradeConfig, string triageConfig, string channelId, string fsgCarrierId,
                      string personalizedFileName, string latestFlashVersion, string latestFlexVersion, string latestFingerPrintVersion, string carrierSKU, string roCarrier, SortedList<UseCase, CfcRecipe> cfcUseCases, SortedList<UseCase, CitRecipe> citUseCases, string modelRfDefaultFilename) {
            // Stores each argument as given, with no null checks; the two use-case lists are kept
            // by reference, so later changes to the caller's lists show through these properties
            // and through ToString.
            Carrier = carrier;
            CarrierCode = carrierCode;
            PhoneModel = phoneModel;
            PhoneName = phoneName;
            Technology = technology;
            ModelImageFilename = modelImageFilename;
            // The modelInfoFilename argument backs ModelConfigFilename, and ToString renders it
            // under the key ModelInfoFilename.
            ModelConfigFilename = modelInfoFilename;
            UpgradeConfigId = upgradeConfig;
            TriageConfigId = triageConfig;
            ChannelId = channelId;
            FSGCarrierId = fsgCarrierId;
            CfcUseCases = cfcUseCases;
            CitUseCases = citUseCases;
            PersonalizedFileName = personalizedFileName;
            LatestFlashVersion = latestFlashVersion;
            LatestFlexVersion = latestFlexVersion;
            LatestFingerPrintVersion = latestFingerPrintVersion;
            CarrierSKU = carrierSKU;
            RoCarrier = roCarrier;
            // The RF default filename is the last constructor parameter, after both use-case
            // lists, so positional callers must pass it there.
            ModelRfDefaultFilename = modelRfDefaultFilename;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Compares rendered text, so equality depends on every property and every use-case key;
        /// the type-name first line keeps other types from matching, and a null argument returns
        /// false.
        /// </summary>
        public override bool Equals(object obj) {
            return obj != null && this.ToString().Equals(obj.ToString());
        }

        /// <summary>
        /// Hashes the same text that Equals compares, so equal profiles share a hash code; the hash
        /// changes if a use-case list gains or loses an entry.
        /// </summary>
        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// A null string property is rendered as [NULL] by Global.ToString, but a null use-case
        /// list throws a NullReferenceException in the loops below, which is why Empty supplies
        /// empty lists.
        /// </summary>
        public override string ToString() {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["Carrier"] = Carrier;
            fields["CarrierCode"] = CarrierCode;
            fields["PhoneModel"] = PhoneModel;
            fields["PhoneName"] = PhoneName;
            fields["Technology"] = Technology;
            fields["ModelImageFilename"] = ModelImageFilename;
            fields["ModelInfoFilename"] = ModelConfigFilename;
            fields["ModelRfDefaultFilename"] = ModelRfDefaultFilename;
            fields["UpgradeConfigId"] = UpgradeConfigId;
            fields["TriageConfigId"] = TriageConfigId;
            fields["ChannelId"] = ChannelId;
            fields["FSGCarrierId"] = FSGCarrierId;
            fields["PersonalizedFileName"] = PersonalizedFileName;
            fields["LatestFlashVersion"] = LatestFlashVersion;
            fields["LatestFlexVersion"] = LatestFlexVersion;
            fields["LatestFingerPrintVersion"] = LatestFingerPrintVersion;
            fields["CarrierSKU"] = CarrierSKU;
            fields["RoCarrier"] = RoCarrier;
            // Each key is appended to the prefix to form the field name, so every use case gets
            // its own line; the value is the recipe's own multi-line text, nested after the colon.
            foreach (UseCase key in CfcUseCases.Keys) {
                fields["CfcUseCase" + key] = CfcUseCases[key].ToString();
            }
            foreach (UseCase key in CitUseCases.Keys) {
                fields["CitUseCase" + key] = CitUseCases[key].ToString();
            }
            return Global.ToString(GetType().Name, fields.ToList());
        }
        #endregion Public Methods       

        /// <summary>
        /// Names the recipe, firmware and bootloader files for one CFC use case; the values are
        /// fixed at construction, and equality and hashing use the rendered text, as in the outer
        /// class.
        /// </summary>
        public class CfcRecipe {

            #region Public Properties

            public string Name { get; private set; }

            public string RecipeFile { get; private set; }

            public string FirmwareFile { get; private set; }

            public string BootloaderFile { get; private set; }

            #endregion Public Properties

            #region Public Constructors

            public CfcRecipe(string name, string recipeFile, string firmwareFile, string bootloaderFile) {
                Name = name;
                RecipeFile = recipeFile;
                FirmwareFile = firmwareFile;
                BootloaderFile = bootloaderFile;                
            }


            #endregion Public Constructors

            #region BlankRecipe
            /// <summary>
            /// Returns a fresh recipe with four empty strings on each read.
            /// </summary>
            public static CfcRecipe BlankRecipe {
                get { return new CfcRecipe(string.Empty, string.Empty, string.Empty, string.Empty); }
            }
            #endregion BlankRecipe

            #region Overrides

            public override bool Equals(object obj) {
                return obj != null && this.ToString().Equals(obj.ToString());
            }

            public override int GetHashCode() {
                return this.ToString().GetHashCode();
            }

            /// <summary>
            /// GetType().Name gives only the nested name, so the first line reads CfcRecipe without
            /// the outer class.
            /// </summary>
            public override string ToString() {
                Dictionary<string, object> fields = new Dictionary<string, object>();
                fields["Name"] = Name;
                fields["RecipeFile"] = RecipeFile;
                fields["FirmwareFile"] = FirmwareFile;
                fields["BootloaderFile"] = BootloaderFile;                
                return Global.ToString(GetType().Name, fields.ToList());
            }
            #endregion Overrides
        }

        /// <summary>
        /// Pairs an id with its list of tests and its use-case data; only UseCaseData can be
        /// replaced after construction.
        /// </summary>
        public class CitRecipe {

            #region Public Properties

            public string Id { get; private set; }

            public List<Test> Tests { get; private set; }

            public UseCaseData UseCaseData { get; set; }

            #endregion Public Properties

            #region Public Constructors

            public CitRecipe(string id, List<Test> tests, UseCaseData useCaseData) {
                Id = id;
                Tests = tests;
                UseCaseData = useCaseData;
            }

            /// <summary>
            /// Fills UseCaseData with UseCaseData.Empty, a new blank instance per call, so the
            /// property starts non-null on this path.
            /// </summary>
            public CitRecipe(string id, List<Test> tests) : this(id, tests, UseCaseData.Empty) { }

            #endregion Public Constructors

            #region BlankRecipe
            public static CitRecipe BlankRecipe {
                // Gives an empty id, a new empty test list, and blank use-case data through the
                // two-argument constructor.
                get { return new CitRecipe(string.Empty, new List<Test>()); }
            }
            #endregion BlankRecipe

            #region Overrides

            public override bool Equals(object obj) {
                return obj != null && this.ToString().Equals(obj.ToString());
            }

            public override int GetHashCode() {
                return this.ToString().GetHashCode();
            }

            #endregion Overrides

            /// <summary>
            /// One CIT test: a name, frontend and backend booleans, and a list of complaint-type
            /// strings, all fixed at construction.
            /// </summary>
            public class Test {

                #region Public Properties

                public string Name { get; private set; }
                public bool Frontend { get; private set; }
                public bool Backend { get; private set; }
                public List<string> ComplaintTypes { get; private set; }

                #endregion Public Properties

                #region Public Constructors

                public Test(string name, bool frontend, bool backend, List<string> complaintTypes) {
                    Name = name;
                    Frontend = frontend;
                    Backend = backend;
                    ComplaintTypes = complaintTypes;
                }

                #endregion Public Constructors

                #region Overrides

                public override bool Equals(object obj) {
                    return obj != null && this.ToString().Equals(obj.ToString());
                }

                public override int GetHashCode() {
                    return this.ToString().GetHashCode();
                }

                /// <summary>
                /// Booleans render as True or False, and complaint types are joined with a comma
                /// after each one: a list of "a" and "b" gives "a,b,", and an empty list gives an
                /// empty value. A null list throws when the loop reaches it.
                /// </summary>
                public override string ToString() {
                    Dictionary<string, object> fields = new Dictionary<string, object>();
                    fields["Name"] = Name;
                    fields["Frontend"] = Frontend;
                    fields["Backend"] = Backend;
                    fields["ComplaintTypes"] = string.Empty;
                    foreach (string complaint in ComplaintTypes) {
                        // The entry starts as string.Empty, so concatenating an object with a
                        // string here grows the text one complaint at a time.
                        fields["ComplaintTypes"] = fields["ComplaintTypes"] + complaint + ",";
                    }
                    return Global.ToString(GetType().Name, fields.ToList());
                }
                #endregion Overrides
            }
        }
    }
}
