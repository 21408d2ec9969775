/*
 * Carries the settings for one use case: recipe, flash and bootloader file names, market, channel
 * and carrier ids, versions, and operator and station details, all publicly settable. The
 * constructor takes ten values and sets twelve other properties to empty strings. Empty gives a
 * new blank instance tagged UseCase.None. Equality and hashing compare the text ToString renders,
 * which covers only thirteen of the twenty-three properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZendaZa {
    public class UseCaseData {

        public UseCase UseCaseName { get; set; }
        public string RecipeFileName { get; set; }
        public string FlashFileName { get; set; }
        public string MSMarketName { get; set; }
        public string ChannelId { get; set; }
        public string FSGCarrierId { get; set; }
        public string BootloaderName { get; set; }
        public string PersonalizedFileName { get; set; }
        public string LatestFlashVersion { get; set; }
        public string LatestFlexVersion { get; set; }
        public string DetectedModel { get; set; }
        public string CarrierSKU { get; set; }
        public string RoCarrier { get; set; }
        public string ConfigId { get; set; }
        public string Technology { get; set; }
        public string UserCarrier { get; set; }
        public string UserPhoneName { get; set; }
        public string CitStationType { get; set; }
        public string AuditLevel { get; set; }
        public string SerialNumber { get; set; }
        public string HwTokenIp { get; set; }
        public string WorkOrder { get; set; }
        public string ModelRfDefaultFilename { get; set; }

        /// <summary>
        /// SerialNumber is not set here, so it starts as null; every other string property is
        /// either an argument or empty.
        /// </summary>
        public UseCaseData(UseCase useCase, string cfcRecipeName, string flashFilename, string msMarketName, string channelId, string fsgCarrierId, string bootloaderName, string personalizedFileName, string latestFlashVersion, string latestFlexVersion) {

            UseCaseName = useCase;
            RecipeFileName = cfcRecipeName;
            FlashFileName = flashFilename;
            MSMarketName = msMarketName;
            ChannelId = channelId;
            FSGCarrierId = fsgCarrierId;
            BootloaderName = bootloaderName;
            PersonalizedFileName = personalizedFileName;
            LatestFlashVersion = latestFlashVersion;
            LatestFlexVersion = latestFlexVersion;
            DetectedModel = string.Empty;
            CarrierSKU = string.Empty;
            RoCarrier = string.Empty;
            ConfigId = string.Empty;
            Technology = string.Empty;
            UserCarrier = string.Empty;
            UserPhoneName = string.Empty;
            CitStationType = string.Empty;
            AuditLevel = string.Empty;
            HwTokenIp = string.Empty;
            WorkOrder = string.Empty;
            ModelRfDefaultFilename = string.Empty;
        }

        #region Empty
        /// <summary>
        /// Returns a new instance on each read, so changing one leaves later reads unaffected.
        /// </summary>
        public static UseCaseData Empty {
            get { return new UseCaseData(UseCase.None, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty); }
        }
        #endregion Empty

        #region Overloads

        /// <summary>
        /// Two instances are equal when their thirteen rendered properties match; differences in
        /// ConfigId, Technology, UserCarrier, UserPhoneName, CitStationType, AuditLevel,
        /// SerialNumber, HwTokenIp, WorkOrder or ModelRfDefaultFilename leave the result unchanged.
        /// </summary>
        public override bool Equals(object obj) {
            return obj != null && this.ToString().Equals(obj.ToString());
        }

        /// <summary>
        /// The hash follows current values, so it changes if a rendered property is set while the
        /// object serves as a hash key.
        /// </summary>
        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// UseCaseName renders through its own ToString, and null strings render as [NULL].
        /// </summary>
        public override string ToString() {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["UseCaseName"] = UseCaseName;
            fields["RecipeFileName"] = RecipeFileName;
            fields["FlashFileName"] = FlashFileName;
            fields["MSMarketName"] = MSMarketName;
            fields["ChannelId"] = ChannelId;
            fields["FSGCarrierId"] = FSGCarrierId;
            fields["BootloaderName"] = BootloaderName;
            fields["PersonalizedFileName"] = PersonalizedFileName;
            fields["LatestFlashVersion"] = LatestFlashVersion;
            fields["LatestFlexVersion"] = LatestFlexVersion;
            fields["DetectedModel"] = DetectedModel;
            fields["CarrierSKU"] = CarrierSKU;
            fields["RoCarrier"] = RoCarrier;
            return Global.ToString(GetType().Name, fields.ToList());
        }
        #endregion Overloads
    }

}
