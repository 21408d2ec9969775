/*
 * Holds the settings for a radiated Tx verification step: signal, band, channel, resource blocks,
 * bandwidth, waveform, modulation, expected power, antenna path and a version string, each exposed
 * through a TestParameter attribute. SignalType, RfBand and TxChannel are thin wrappers over the
 * inherited Signal, Band and Channel. Both constructors run CustomInitialize, which derives an
 * NR5G uplink frequency. DisableParametersNotBeingUsed switches parameters on or off by signal
 * type. RxChannel and TxPathIdentifier are computed on each read from the stored values.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using ZendaZa;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    /// <summary>
    /// The attribute and the (SerializationInfo, StreamingContext) constructor let the object be
    /// rebuilt through base deserialization, after which CustomInitialize runs again.
    /// </summary>
    [Serializable()]
    public class QualcommRadiatedTxFtmRfVerifyParameters :
            RadiatedTxParameters
    {

        /// <summary>
        /// Uplink frequency for TxChannel; this class writes it only in CustomInitialize and only
        /// for Nr5g_A or Nr5g_B. For other types it stays 0, and it is not refreshed when
        /// SignalType, RfBand or TxChannel change after construction.
        /// </summary>
        public double NR5G_txFrequency;

        /// <summary>
        /// Reads and writes pass straight through to the inherited Signal, so this property and
        /// Signal always hold the same value.
        /// </summary>
        [TestParameter(
     Name = "SIGNAL",
        Units = "",
         DefaultValue = "",
         SiteParameter = false,
         Configurable = true,
         RequiredInDataContainer = true,
         Description = "Signal type (technology) being tested.")]
        public SignalType SignalType
        {
            get
            {
                return Signal;
            }
            set
            {
                Signal = value;
            }
        }

        /// <summary>
        /// Pass-through to the inherited Band; RfBand feeds both the frequency conversion and
        /// RxChannel.
        /// </summary>
        [TestParameter(
     Name = "BAND",
        Units = "",
         DefaultValue = "",
         SiteParameter = false,
         Configurable = true,
         RequiredInDataContainer = true,
         Description = "RF band being tested.")]
        public RfBand RfBand
        {
            get
            {
            return Band;
            }
            set
            {
                Band = value;
            }
        }

        /// <summary>
        /// Pass-through to the inherited Channel; NR5G_txFrequency and RxChannel are both derived
        /// from this value.
        /// </summary>
        [TestParameter(
     Name = "CHANNEL",
         Units = "ARFCN",
         DefaultValue = "",
         SiteParameter = false,
         Configurable = true,
         RequiredInDataContainer = true,
         Description = "Tx channel (ARFCN) to test on.")]
        public int TxChannel
        {
            get
            {
                return Channel;
            }
            set
            {
                Channel = value;
            }
        }


        /// <summary>
        /// DisableParametersNotBeingUsed enables this for LTE and NR5G signal types and disables it
        /// for all others; the same holds for NumberOfActiveResourceBlocks.
        /// </summary>
        [TestParameter(
     Name = "ACTIVE_RESOURCE_BLOCK_START_INDEX",
     Units = "RB Index",
     DefaultValue = "0",
     SiteParameter = false,
     Configurable = true,
     RequiredInDataContainer = true,
     Description = "Starting resource block index where signal is active (transmitting); used for LTE signal types only.")]
        public int ActiveResourceBlockStartIndex { get; set; }

        [TestParameter(
    Name = "NUMBER_OF_ACTIVE_RESOURCE_BLOCKS",
    Units = "RB Count",
    DefaultValue = "50",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Number of resource blocks where signal is active (transmitting); used for LTE signal types only.")]
        public int NumberOfActiveResourceBlocks { get; set; }

        /// <summary>
        /// The LTE bandwidth is enabled only for LTE_FDD and LTE_TDD; for NR5G, SignalBandwidth5G
        /// below is enabled in its place.
        /// </summary>
        [TestParameter(
    Name = "SIGNAL_BANDWIDTH",
    Units = "MHz",
    DefaultValue = "_10MHz",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Bandwidth of the uplink (Tx) signal; used for LTE signal types only.")]
        public QualcommCommands.FtmRfTestCommand.LteBandwidthType SignalBandwidth { get; set; }

        [TestParameter(
    Name = "SIGNAL_BANDWIDTH5G",
    Units = "MHz",
    DefaultValue = "_40MHz",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Bandwidth of the uplink (Tx) signal; used for NR5G signal types only.")]
        public QualcommCommands.FtmRfTestCommand.Nr5gBandwidthType SignalBandwidth5G { get; set; }

        /// <summary>
        /// Enabled only for NR5G and disabled for LTE; for other signal types this class leaves its
        /// enabled state as the base call set it.
        /// </summary>
        [TestParameter(
    Name = "SIGNAL_SUBCARRIERSPACE",
    Units = "kHz",
    DefaultValue = "_30kHz",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Bandwidth of the uplink (Tx) signal; used for NR5G signal types only.")]
        public QualcommCommands.FtmRfTestCommand.Nr5gSubCarrierSpace SignalSubCarrierSpace { get; set; }

        /// <summary>
        /// Enabled for LTE_FDD, LTE_TDD and TD_SCDMA only; NR5G types fall to the disabled branch.
        /// </summary>
        [TestParameter(
    Name = "SIGNAL_MODULATION",
    Units = "",
    DefaultValue = "QPSK",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Modulation type of the uplink (Tx) signal; used for LTE and TD-SCDMA signal types only.")]
        public QualcommCommands.FtmRfTestCommand.UplinkModulationType SignalModulation { get; set; }


        /// <summary>
        /// Enabled for NR5G and disabled for LTE; for other signal types this class does not change
        /// it.
        /// </summary>
        [TestParameter(
    Name = "NR5G_SIGNAL_WAVEFORM",
    Units = "",
    DefaultValue = "PUSCH",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Waveform type of the uplink (Tx) signal; used for NR5G signal types.")]
        public QualcommCommands.FtmRfTestCommand.NR5GTxWaveformType Nr5gSignalWaveform { get; set; }

        [TestParameter(
    Name = "LTE_SIGNAL_WAVEFORM",
    Units = "",
    DefaultValue = "PUSCH",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Waveform type of the uplink (Tx) signal; used for LTE signal types only.")]
        public QualcommCommands.FtmRfTestCommand.LteTxWaveformType LteSignalWaveform { get; set; }

        /// <summary>
        /// Enabled only for GSM and EDGE.
        /// </summary>
        [TestParameter(
    Name = "GSM_SIGNAL_WAVEFORM",
    Units = "",
    DefaultValue = "",
    SiteParameter = false,
    Configurable = true,
    RequiredInDataContainer = true,
    Description = "Waveform type of the uplink (Tx) signal; used for GSM signal types only.")]
        public QualcommCommands.FtmRfTestCommand.GsmTxWaveformType GsmSignalWaveform { get; set; }


        /// <summary>
        /// Unlike most parameters here, this one is not required in the data container.
        /// </summary>
        [TestParameter(
     Name = "EXPECTED_TX_POWER",
     Units = "dBm",
     DefaultValue = "",
     SiteParameter = false,
     Configurable = true,
     RequiredInDataContainer = false,
     ValidRangeList = "",
     DependentParameters = "",
     Description = "Expected Tx power level.  The DUT will be set to transmit at this level and the test equipment will range to this level.")]
        public double ExpectedTxPower { get; set; }

        /// <summary>
        /// Besides selecting the path, this value decides the string returned by TxPathIdentifier.
        /// </summary>
        [TestParameter(
     Name = "ANTENNA_PATH",
     Units = "",
     DefaultValue = "Use_RRA_CommandResponse",
     SiteParameter = false,
     Configurable = true,
     RequiredInDataContainer = true,
     ValidRangeList = "",
     DependentParameters = "",
     Description = "Use this to over-ride the antenna path to use.  Set to 'Use_RRA_CommandResponse' to use the RRA command response for the antenna path which is the typical setting.  Note, this setting gets applied to both the Tx and Rx antenna paths.")]
        public QualcommCommands.FtmRfTestCommand.AntennaPathType AntennaPath { get; set; }

        #region FTM_RF_VERIFICATION_VERSION
        /// <summary>
        /// The backing field starts empty, so the property reads "" rather than null until it is
        /// assigned.
        /// </summary>
        string ftmRfVerVer = string.Empty;
        [TestParameter(
     Name       = "FTM_RF_VERIFICATION_VERSION",
     Units      = "",
     DefaultValue = "",
     SiteParameter = false,
     Configurable  = true,
     RequiredInDataContainer = false,
     Description = "FTM_RF_VERIFICATION_VERSION")]
        public string FTM_RF_VERIFICATION_VERSION
        {
            get { return ftmRfVerVer; }
            set { ftmRfVerVer = value; }
        }
        #endregion

        /// <summary>
        /// CustomInitialize runs in the body, after the base constructor, so NR5G_txFrequency
        /// reflects whatever signal, band and channel are set by then.
        /// </summary>
        public QualcommRadiatedTxFtmRfVerifyParameters()
        {

            this.CustomInitialize();
        }

        public QualcommRadiatedTxFtmRfVerifyParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.CustomInitialize();
        }

        /// <summary>
        /// Only for Nr5g_A or Nr5g_B, it converts TxChannel to an uplink frequency, passing signal
        /// and band by their enum names. The conversion reports problems through its out string
        /// rather than by throwing. A non-empty string is thrown as a TestApplicationException with
        /// InvalidParameterValue at Critical level, which aborts construction.
        /// </summary>
        protected override void CustomInitialize()
        {
            // Derived Tx frequency for 5G signals
            if (SignalType == SignalType.Nr5g_A || SignalType == SignalType.Nr5g_B)
            {
                string exceptionString = string.Empty;
                double TxFrequency = Conversion.ChannelToFrequency(SignalType.ToString(), RfBand.ToString(), TxChannel, RfDirection.Uplink, out exceptionString);
                if (!string.IsNullOrEmpty(exceptionString))
                {
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, exceptionString, TraceEventType.Critical);
                }
                NR5G_txFrequency = TxFrequency;
            }

        }

        /// <summary>
        /// Adds nothing beyond the base sizing.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always succeeds with an empty message, so array-size checks never reject this parameter
        /// set.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Empty override: this class contributes no measurement codes of its own.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {

        }

        /// <summary>
        /// Empty override: this class contributes no limits of its own.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {

        }

        protected override void DisableParametersNotBeingUsed()
        {
            //----------------------------------------------------------------
            // Call the base class function to disable parameters
            // Note, you typically do NOT need to disable parameters
            // here that are user-defined.  Just put the logic in the
            // main test step library file to sort out user-defined
            // parameters that are not being used.
            //----------------------------------------------------------------
            base.DisableParametersNotBeingUsed();

            // The LTE and NR5G branches each enable the resource-block start and count plus their
            // own bandwidth, and disable the other technology's bandwidth and waveform.
            if (SignalType == SignalType.LTE_FDD || 
                SignalType == SignalType.LTE_TDD )
            {
                this.EnableParameter(Parameters.GetPropertyName(() => ActiveResourceBlockStartIndex));
                this.EnableParameter(Parameters.GetPropertyName(() => NumberOfActiveResourceBlocks));
                this.EnableParameter(Parameters.GetPropertyName(() => SignalBandwidth));
                this.EnableParameter(Parameters.GetPropertyName(() => LteSignalWaveform));
                this.DisableParameter(Parameters.GetPropertyName(() => SignalBandwidth5G));
                this.DisableParameter(Parameters.GetPropertyName(() => Nr5gSignalWaveform));
                this.DisableParameter(Parameters.GetPropertyName(() => SignalSubCarrierSpace));

            }
            else if (SignalType == SignalType.Nr5g_A || 
                     SignalType == SignalType.Nr5g_B)
            {
                this.EnableParameter(Parameters.GetPropertyName(() => ActiveResourceBlockStartIndex));
                this.EnableParameter(Parameters.GetPropertyName(() => NumberOfActiveResourceBlocks));
                this.EnableParameter(Parameters.GetPropertyName(() => SignalBandwidth5G));
                this.DisableParameter(Parameters.GetPropertyName(() => LteSignalWaveform));
                this.DisableParameter(Parameters.GetPropertyName(() => SignalBandwidth));
                this.EnableParameter(Parameters.GetPropertyName(() => Nr5gSignalWaveform));
                this.EnableParameter(Parameters.GetPropertyName(() => SignalSubCarrierSpace));
            }
            else 
            {
                // For any other signal type, the resource-block, bandwidth and LTE waveform
                // parameters are disabled. Nr5gSignalWaveform and SignalSubCarrierSpace are not
                // touched here and keep the state left by the base call.
                this.DisableParameter(Parameters.GetPropertyName(() => ActiveResourceBlockStartIndex));
                this.DisableParameter(Parameters.GetPropertyName(() => NumberOfActiveResourceBlocks));
                this.DisableParameter(Parameters.GetPropertyName(() => SignalBandwidth));
                this.DisableParameter(Parameters.GetPropertyName(() => SignalBandwidth5G));
                this.DisableParameter(Parameters.GetPropertyName(() => LteSignalWaveform));
            }

            // Modulation is decided by a separate check, so its state does not depend on the
            // branch above.
            if (SignalType == SignalType.LTE_FDD ||
                SignalType == SignalType.LTE_TDD ||
                SignalType == SignalType.TD_SCDMA)
            {
                this.EnableParameter(Parameters.GetPropertyName(() => SignalModulation));
            }
            else
            {
                this.DisableParameter(Parameters.GetPropertyName(() => SignalModulation));
            }

            // The GSM waveform has its own independent check as well.
            if (SignalType == SignalType.GSM ||
                SignalType == SignalType.EDGE)
            {
                this.EnableParameter(Parameters.GetPropertyName(() => GsmSignalWaveform));
            }
            else
            {
                this.DisableParameter(Parameters.GetPropertyName(() => GsmSignalWaveform));
            }
        }

        /// <summary>
        /// Returns TxChannel plus the duplex spacing only when the signal type that RfBand converts
        /// to equals SignalType; otherwise it returns 0. For example, TxChannel 100 with a spacing
        /// of 50 from GetDuplexChannelSpacing gives 150.
        /// </summary>
        public int RxChannel
        {
            get
            {
                SignalType rxSignal = Conversion.ConvertRfBandToSignalType(RfBand);
                if (SignalType == rxSignal)
                    return TxChannel + Conversion.GetDuplexChannelSpacing(SignalType, RfBand);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Use_RRA_CommandResponse maps to "C0"; any other path becomes "C" followed by the enum's
        /// integer value, so a member whose value is 2 yields "C2".
        /// </summary>
        public string TxPathIdentifier
        {
            get
            {
                if (AntennaPath == QualcommCommands.FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                {
                    return "C0";
                }
                else
                    return $"C{(int)AntennaPath}";
            }
        }

    }
}
