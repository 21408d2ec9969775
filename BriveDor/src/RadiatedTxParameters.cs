using System;
using System.Linq;
using System.ComponentModel;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Parameter list for RadiatedTxParameters
    /// Parameters should be put in a certain order in order to be read from the XML properly
    /// </summary>
    [Serializable()] 
    public class RadiatedTxParameters : TestParameters
    { 
        // Derived class attributes
        public int Channel = int.MinValue;
        /// <summary>
        /// Band and Signal start at ushort.MaxValue cast to the enum, used as an "unset" sentinel.
        /// RadiatedRx checks its own parameters for this same sentinel and throws if a derived
        /// class never assigned a real value.
        /// </summary>
        public Pritatro.NexTestEquipment.TestSet.RfBand Band = (RfBand)ushort.MaxValue;
        public ZendaZa.SignalType Signal = (SignalType)ushort.MaxValue;
        /// <summary>
        /// This comes from the RadiatedXXXTest.
        /// The current readings to use for the measurements.
        /// </summary>

        [TestParameter(Name = "POWER_SUPPLY_FOR_CURRENT_READINGS"
               , Units = ""
               , DefaultValue = ""
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies which power supply to use for current readings.")]
        public PowerSupplyType PowerSupplyForCurrentReadings { get; set; }
        /// <summary>
        /// Takes a reading on the current of the power supply input to the device.
        /// </summary>
        [TestParameter(Name = "MEASURE_FIRST_OFF_CURRENT"
               , Units = "Yes/No"
               , DefaultValue = "No"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies whether to measure current at the start of the test.")]
        public YesNoParameter MeasFirstOffCurrent { get; set; }

        /// <summary>
        /// Takes a reading on the current of the power supply input to the device.
        /// </summary>
        [TestParameter(Name = "MEASURE_MODULE_DRAIN"
               , Units = "Yes/No"
               , DefaultValue = "No"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies whether to measure module drain")]
        public YesNoParameter MeasModuleDrain { get; set; }

        /// <summary>
        /// Takes a reading on the current of the power supply input to the device.
        /// </summary>
        [TestParameter(Name = "MEASURE_TX_ON_CURRENT"
               , Units = "Yes/No"
               , DefaultValue = "No"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies whether to measure current with TX On")]
        public YesNoParameter MeasAbsoluteTxOnCurrent { get; set; }

        /// <summary>
        /// The path defaults to a fixed file and Configurable is false, so the test configuration
        /// cannot move it. RequiredInDataContainer is false, so this value is not expected in the
        /// data container.
        /// </summary>
        [TestParameter(Name = "CALIBRATION_FILE"
               , Units = ""
               , DefaultValue = @"C:\prod\config\calinfo_2010.cfg"
               , SiteParameter = false
               , Configurable = false
               , RequiredInDataContainer = false
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "The calibration file we are using (not configurable because it should be fixed)")]
        public string CalibrationFile { get; set; }

        /// <summary>
        /// This comes from the RadiatedXXXTest.
        /// Which mode is the tester running.
        /// </summary>

        [TestParameter(Name = "OPERATING_MODE"
               , Units = ""
               , DefaultValue = "Test"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "What the operating mode of this test should be")]
        public operatingMode OperatingMode { get; set; }

        /// <summary>
        /// This comes from the RadiatedXXXTest.
        /// Antenna Name (will denote spreadsheet - for now it is only "Mono")
        /// </summary>

        [TestParameter(Name = "ANTENNA_NAME"
               , Units = ""
               , DefaultValue = ""
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = false
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Name of the antenna. String should match Excel spreadsheet.")]
        public string AntennaName { get; set; }

        /// <summary>
        /// When set to Yes, both MeasureProcessFirstOffCurrent and MeasureProcessTxOnCurrent are
        /// enabled. The delta needs an off-current reading and an on-current reading to subtract.
        /// </summary>
        [TestParameter(Name = "MEASURE_TX_ON_DELTA_CURRENT"
               , Units = "Yes/No"
               , DefaultValue = "No"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies whether to measure the delta in current with TX On from TX Off")]
        public YesNoParameter MeasTxOnDeltaCurrent { get; set; }

        /// <summary>
        /// Takes a reading on the current of the power supply input to the device.
        /// </summary>
        [TestParameter(Name = "MEASURE_TX_OFF_CURRENT"
               , Units = "Yes/No"
               , DefaultValue = "No"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = true
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Specifies whether to measure current with TX Off")]
        public YesNoParameter MeasTxOffCurrent { get; set; }

        /// <summary>
        /// This opens the module port after this test takes place.  This is only needed to be done
        /// for the last test so that other tests can run.
        /// </summary>
        [TestParameter(Name = "DISABLE_MODULE"
               , Units = ""
               , DefaultValue = "Yes"
               , SiteParameter = false
               , Configurable = true
               , RequiredInDataContainer = false
               , ValidRangeList = ""
               , DependentParameters = ""
               , Description = "Set to Yes to disable the device module at the end of the test.  Set to No to NOT disable the module; this is used when multiple tests are run so the module does not have to be enabled for each test.")]
        public YesNoParameter DisableModule { get; set; }

        /// <summary>
        /// This comes from the RadiatedRxTest.
        /// Display warning prompts
        /// </summary>
        [TestParameter(Name = "DISPLAY_WARNINGS", Units = "Yes/No", DefaultValue = "Yes", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Display Prompt warnings for measurements exceeding certain threshold")]
        public YesNoParameter DisplayWarnings { get; set; }

        /// <summary>
        /// This sets the DUT to the start tx power level given for the characterization sweep of
        /// DUT transmit power levels versus relevant readings.
        /// </summary>
        [TestParameter(Name = "SWEEP_START_TX_POWER_LEVEL",
               Units = "dBm",
               DefaultValue = "",
               SiteParameter = false,
               Configurable = true,
               RequiredInDataContainer = true,
               ValidRangeList = "",
               DependentParameters = "",
               Description = "Start Tx power level for characterization sweep of DUT Tx power levels vs readings.")]
        public double SweepStartTxPowerLevel { get; set; }

        /// <summary>
        /// This Stops the DUT to the stop tx power level given for the characterization sweep of
        /// DUT transmit power levels versus relevant readings.
        /// </summary>
        [TestParameter(Name = "SWEEP_STOP_TX_POWER_LEVEL",
               Units = "dBm",
               DefaultValue = "",
               SiteParameter = false,
               Configurable = true,
               RequiredInDataContainer = true,
               ValidRangeList = "",
               DependentParameters = "",
               Description = "Stop Tx power level for characterization sweep of DUT Tx power levels vs readings.")]
        public double SweepStopTxPowerLevel { get; set; }

        /// <summary>
        /// This sets the step size the DUT transmit power level will go through each time the
        /// step in the characterization sweep occurs of runs
        /// versus relevant readings.
        /// </summary>
        [TestParameter(Name = "SWEEP_STEP_SIZE",
               Units = "dB",
               DefaultValue = "",
               SiteParameter = false,
               Configurable = true,
               RequiredInDataContainer = true,
               ValidRangeList = "",
               DependentParameters = "",
               Description = "Amount to increment/decrement the DUT Tx power level for the next step in the characterization sweep of DUT Tx power level vs readings.")]
        public double SweepStepSize { get; set; }


        /// <summary>
        /// The overall pass/fail spec is grouped as Status_No_Stat_Analysis, so it stays out of the
        /// statistical analysis group that the RF current and power specs use.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }
        /// <summary>
        /// Contains expected current reading with the module off
        /// </summary>
        [TestParameter(Name = "MODULE_OFF_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = false, ValidRangeList = "", DependentParameters="MEASURE_FIRST_OFF_CURRENT=Yes",
        Description = "Spec for the initial current reading", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec ModuleOffCurrent { get; set; }
        /// <summary>
        /// Contains expected module drain in current
        /// </summary>
        [TestParameter(Name = "MODULE_DRAIN_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "MEASURE_MODULE_DRAIN=Yes",
        Description = "Spec for the initial current reading", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec ModuleDrainCurrent { get; set; }
        /// <summary>
        /// Contains expected current reading with TX on
        /// </summary>
        [TestParameter(Name = "TX_ON_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "MEASURE_TX_ON_CURRENT=Yes",
        Description = "Spec for current reading with TX On", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec TxOnCurrent { get; set; }
        /// <summary>
        /// Contains expected delta in current reading with TX on from TX off
        /// </summary>
        [TestParameter(Name = "TX_ON_DELTA_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = false, ValidRangeList = "", DependentParameters="MEASURE_TX_ON_DELTA_CURRENT=Yes", 
        Description = "Spec for delta in current reading with TX On from when TX is off", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec TxOnDeltaCurrent { get; set; }
        /// <summary>
        /// Contains expected current reading with TX off
        /// </summary>
        [TestParameter(Name = "TX_OFF_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "MEASURE_TX_OFF_CURRENT=Yes", 
        Description = "Spec for current reading with TX Off at end of test", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec TxOffCurrent { get; set; }

        /// <summary>
        /// This measures the power of the signal at the channel frequency.
        /// </summary>
        [TestParameter(Name = "MEASURED_POWER", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
        RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "Spec for the power measurement", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec MeasuredPower { get; set; }



        /// <summary>
        /// This is the same calibration spec that is set in RadiatedRxTest - dont want to change a family of files so just using it as an override
        /// </summary>
        [TestParameter(Name = "CALIBRATION_LIMITS_DEFAULT_OVERRIDE", Units = "dB", DefaultValue = "",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
       DependentParameters = "",
       Description = "This will only override the Limits for new cal factor, not the name.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec CalibrationOverRideSpec { get; set; }

        /// <summary>
        /// this is the measure process for Tx Power.
        /// </summary>
        [TestParameter(Name = "TX_POWER", Units = "dB", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Tx power measure parameters.")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessTxPower { get; set; }

        /// <summary>
        /// This is the measure process for first of current readings.
        /// </summary>
        [TestParameter(Name = "FIRST_OFF_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Measure Process for current readings")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessFirstOffCurrent { get; set; }

        /// <summary>
        /// This is the measure process for module drain current readings.
        /// </summary>
        [TestParameter(Name = "MODULE_DRAIN_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Measure Process for current readings")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessModuleDrainCurrent { get; set; }

        /// <summary>
        /// This is the measure process for second off current readings.
        /// </summary>
        [TestParameter(Name = "TX_OFF_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Measure Process for current readings")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessTxOffCurrent { get; set; }

        /// <summary>
        /// This is the measure process for TX on current readings.
        /// </summary>
        [TestParameter(Name = "TX_ON_CURRENT", Units = "mA", DefaultValue = "", SiteParameter = false, Configurable = true,
         RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
         Description = "Measure Process for current readings")]
        public MeasureProcessing.MeasureProcessParameters MeasureProcessTxOnCurrent { get; set; }


        /// <summary>
        /// Radiated operating mode.
        /// </summary>
        public enum operatingMode { Test, Calibrate, Characterize, Test_No_InitDevice, CharacterizationSweep }

        /// <summary>
        /// Empty constructor needed for the serializable attribute.
        /// </summary>
        public RadiatedTxParameters()
            : base()
        {
        }

        /// <summary>
        /// Constructor needed for the serializable attribute.
        /// </summary>
        public RadiatedTxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Disables any parameters that are not needed in the test.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // The base class runs first so its enable and disable decisions are in place. Every
            // choice below is then driven only by this class's Yes/No flags and OperatingMode.
            base.DisableParametersNotBeingUsed();

            // The calibration override spec applies only in Calibrate mode. In every other mode it
            // stays disabled, even when a value is present.
            if (OperatingMode == operatingMode.Calibrate)
               EnableParameter(Parameters.GetPropertyName(() => CalibrationOverRideSpec));
            else 
                DisableParameter(Parameters.GetPropertyName(() => CalibrationOverRideSpec));

            // The first-off-current measure process is shared by three flags: first off current,
            // module drain, and TX-on delta. It is disabled only when all three are No.
            if (MeasFirstOffCurrent == YesNoParameter.Yes ||
                MeasModuleDrain == YesNoParameter.Yes ||
                MeasTxOnDeltaCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessFirstOffCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessFirstOffCurrent));
            }

            // ModuleOffCurrent matches the DependentParameters rule on its attribute,
            // MEASURE_FIRST_OFF_CURRENT=Yes.
            if (MeasFirstOffCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => ModuleOffCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => ModuleOffCurrent));
            }

            // Module drain enables both its own measure process and its spec. This is on top of
            // the shared first-off process enabled above.
            if (MeasModuleDrain == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessModuleDrainCurrent));
                EnableParameter(Parameters.GetPropertyName(() => ModuleDrainCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessModuleDrainCurrent));
                DisableParameter(Parameters.GetPropertyName(() => ModuleDrainCurrent));
            }

            // The TX-off process and spec are switched together, so a spec is never enabled
            // without the process that produces its reading.
            if (MeasTxOffCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessTxOffCurrent));
                EnableParameter(Parameters.GetPropertyName(() => TxOffCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessTxOffCurrent));
                DisableParameter(Parameters.GetPropertyName(() => TxOffCurrent));
            }

            // The absolute TX-on flag gates only the spec here. Its measure process is switched by
            // the combined check further down.
            if (MeasAbsoluteTxOnCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => TxOnCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => TxOnCurrent));
            }

            // The delta spec is gated only by its own flag. The readings it needs are enabled
            // through the shared first-off and TX-on processes.
            if (MeasTxOnDeltaCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => TxOnDeltaCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => TxOnDeltaCurrent));
            }

            // The TX-on measure process serves both the absolute and the delta TX-on checks, so it
            // stays enabled if either one is Yes.
            if (MeasTxOnDeltaCurrent == YesNoParameter.Yes || MeasAbsoluteTxOnCurrent == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => MeasureProcessTxOnCurrent));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => MeasureProcessTxOnCurrent));
            }

            // If operating mode is characterization sweep, enable the sweep params, otherwise disable them.
            if (OperatingMode == operatingMode.CharacterizationSweep)
            {
                // Start, stop and step are only meaningful together, so all three are enabled or
                // disabled as a group.
                this.EnableParameter(Parameters.GetPropertyName(() => this.SweepStartTxPowerLevel));
                this.EnableParameter(Parameters.GetPropertyName(() => this.SweepStopTxPowerLevel));
                this.EnableParameter(Parameters.GetPropertyName(() => this.SweepStepSize));
            }
            else
            {
                this.DisableParameter(Parameters.GetPropertyName(() => this.SweepStartTxPowerLevel));
                this.DisableParameter(Parameters.GetPropertyName(() => this.SweepStopTxPowerLevel));
                this.DisableParameter(Parameters.GetPropertyName(() => this.SweepStepSize));
            }
        }
        /// <summary>
        /// Flag to tell if measuring signal quality for given test, false in this case
        /// </summary>
        virtual public bool IsSignalQualityBeingMeasured
        {
            // Always false here. Being virtual, it lets a derived parameter set report that signal
            // quality is measured.
            get
            {
                return false;
            }
        }
    }
}
