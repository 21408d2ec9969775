using System;
using System.Linq;
using System.Linq.Expressions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    [Serializable]
    public class QualcommBluetoothCwRadiatedTxProParameters : RadiatedTxParameters
    {
        /// <summary>
        /// Timeout in milliseconds for ADB commands; CustomInitialize sets it to 11000.
        /// </summary>
        public int AdbCommandTimeout;

        /// <summary>
        /// Bluetooth Channel to tune to and make all measurements
        /// </summary>
        [TestParameter
        (Name = "CHANNEL",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "0-78",
        DependentParameters = "",
        Description = "BLUETOOTH CHANNEL TO USE")]
        public int BluetoothChannel
        {
            // Stored in the base Channel, so setting either property sets both.
            get { return Channel; }
            set { Channel = value; }
        }

        /// <summary>
        /// Indicates whether to measure Tx frequency error.
        /// </summary>
        [TestParameter
        (Name = "MEASURE_FREQUENCY_ERROR",
        Units = "Yes/No",
        DefaultValue = "No",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = false,
        Description = "Specifies whether to measure Tx frequency error.")]
        public YesNoParameter MeasureFrequencyError { get; set; }

        /// <summary>
        /// Bluetooth frequency error measurement spec.  The valid frequency range is 2402 MHz +/- 75 kHz.  
        /// </summary>
        [TestParameter
        (Name = "FREQUENCY_ERROR",
        Units = "Hz",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        Description = "Spec for the frequency error measurement",
        SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec FrequencyErrorSpec { get; set; }

        /// <summary>
        /// Contains parameters for the Tx frequency error measurement.
        /// </summary>
        [TestParameter
        (Name = "FREQ_ERROR",
        Units = "Hz",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        Description = "Tx frequency error measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessFrequencyError { get; set; }

        #region Class Initialization

        /// <summary>
        /// Default constructor sets parameter default values.  Do not call presetall parameters()
        /// from here as it will overwrite values read from the model file.
        /// </summary>
        public QualcommBluetoothCwRadiatedTxProParameters()
        {
            // Only CustomInitialize runs here, so values read from the model file are not
            // overwritten.
            CustomInitialize();
        }
        /// <summary>
        /// constructor should not called presetallparameters() from the derived class,
        /// it will cause model file values on the derived params to be overwritten.
        /// </summary>
        public QualcommBluetoothCwRadiatedTxProParameters(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Override to provide driver specific initialization.
        /// </summary>
        protected override void CustomInitialize()
        {
            // Fixes signal and band to Bluetooth for both constructors, including after
            // deserialization.
            Signal = SignalType.BLUETOOTH;
            Band = RfBand.BLUETOOTH;
            AdbCommandTimeout = 11000;
        }

        /// <summary>
        /// This method will disable parameters that are not active based on other parameter selections
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // Base checks go first so the frequency error settings below decide the final enabled
            // state of these two parameters.
            base.DisableParametersNotBeingUsed();   // Must perform base FDU param state checks first.

            #region Handle Frequency Error Measurement Parameter States
            if (MeasureFrequencyError == YesNoParameter.No)
            {
                DisableParameter(GetPropertyName(() => FrequencyErrorSpec));
                DisableParameter(GetPropertyName(() => MeasureProcessFrequencyError));
            }
            else if (MeasureFrequencyError == YesNoParameter.Yes)
            {
                EnableParameter(GetPropertyName(() => FrequencyErrorSpec));
                EnableParameter(GetPropertyName(() => MeasureProcessFrequencyError));
            }
            #endregion
        }

        /// <summary>
        /// Property to return if frequency error update signal analayzer
        /// </summary>
        public override bool IsSignalQualityBeingMeasured
        {
            // Only frequency error counts as signal quality here; power is always measured.
            get { return this.MeasureFrequencyError == YesNoParameter.Yes; }
        }
        #endregion
    }
}
