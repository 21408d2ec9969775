/*
 * Parameter set for the Bluetooth radiated receive step. Each property carries a TestParameter
 * attribute with its name, units, whether it can be configured and its spec group. _band and
 * _channel wrap the base Band and Channel. Both constructors call CustomInitialize, which forces
 * Signal and Band to BLUETOOTH. BerTestSpec is enabled only while MeasureBer is anything other
 * than No.
 */
using System.Runtime.Serialization;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    [System.Serializable]
    public class QualcommBluetoothRadiatedRxParameters : RadiatedRxParameters
    {
        /// <summary>
        /// Marked not configurable, and CustomInitialize sets Band to BLUETOOTH on every
        /// construction.
        /// </summary>
        [TestParameter(
        Name = "BAND",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = false,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Band to test on.")]
        public RfBand _band
        {
            get { return Band; }
            set { Band = value; }
        }

        [TestParameter(
         Name = "CHANNEL",
         Units = "",
         DefaultValue = "",
         SiteParameter = false,
         Configurable = true,
         RequiredInDataContainer = true,
         ValidRangeList = "",
         DependentParameters = "",
         Description = "Channel to test on.")]
        public uint _channel
        {
            // Unchecked casts: a negative Channel reads back as a large uint, and a value above
            // int.MaxValue is stored as a negative Channel.
            get { return (uint)(Channel); }
            set { Channel = (int)value; }
        }

        [TestParameter(
            Name = "PACKET_TYPE",
            Units = "",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Bluetooth Rx signal packet type.")]
        public QualcommCommands.BluetoothRxBurst.BluetoothPacketType PacketType { get; set; }

        [TestParameter(
        Name = "MEASURE_BER",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Measure BER (Yes/No).")]
        public YesNoParameter MeasureBer { get; set; }

        [TestParameter(
        Name = "SIGNAL_LEVEL",
        Units = "dBm",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Rx signal level measure parameters.")]
        new public MeasureProcessing.MeasureProcessParameters MeasureProcessRxSignal
        {
            get { return base.MeasureProcessRxSignal; }
            set { base.MeasureProcessRxSignal = value; }
        }

        [TestParameter(
        Name = "SIGNAL_LEVEL",
        Units = "dBm",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Spec token for the RSSI measurement",
        SpecGroup = SpecGroup.RF_Stat_Analysis)]
        new public TestSpec MeasuredSignalLevel
        {
            // Forwards to the base property, so setting it through this type or the base type
            // changes the same spec.
            get { return base.MeasuredSignalLevel; }
            set { base.MeasuredSignalLevel = value; }
        }

        [TestParameter(
        Name = "BER",
        Units = "%",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Spec token for the BER measurement",
        SpecGroup = SpecGroup.RF_Stat_Analysis_High)]
        public TestSpec BerTestSpec { get; set; }

        // Constructor
        public QualcommBluetoothRadiatedRxParameters() : base()
        {
            CustomInitialize();
        }

        /// <summary>
        /// Deserialization constructor; CustomInitialize runs after the base restores fields, so
        /// Signal and Band end up BLUETOOTH whatever was serialized.
        /// </summary>
        public QualcommBluetoothRadiatedRxParameters(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
            Signal = SignalType.BLUETOOTH;
            Band = RfBand.BLUETOOTH;
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        public override bool ValidateArraySizes(out string errorMessage)
        {
            // No array size rules apply here, so validation always succeeds with an empty message.
            errorMessage = string.Empty;
            return true;
        }

        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();

            // The BER spec stays active unless MeasureBer is explicitly No.
            if (MeasureBer == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => BerTestSpec));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => BerTestSpec));
            }
        }
    }
}
