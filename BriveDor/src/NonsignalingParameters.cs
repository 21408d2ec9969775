/*
 * Holds the configurable settings of a non-signaling RF test: band, downlink levels, receiver
 * path, which uplink and downlink measurements to take, pass/fail specs and options for
 * verification sweep, DUT report logging and calibration. Each setting is a property tagged with a
 * TestParameter attribute that gives its external name, units, default and whether it must appear
 * in the data container. The public index fields act as cursors that a running test moves, and the
 * DownlinkPowerForMeasurements property reads the current level through one of them. The virtual
 * properties return neutral defaults that a subclass can override, and
 * DisableParametersNotBeingUsed turns the VFS config file setting on or off from two other flags.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Serializable, with a matching deserialization constructor below, so the object can be stored
    /// and restored through the base class's serialization.
    /// </summary>
    [Serializable]
    public class NonsignalingParameters : TestParameters
    {
        /// <summary>
        /// Position of the channel currently under test. It is public and writable so the test can
        /// move it between runs, and evaluation code reads it back.
        /// </summary>
        public int ChannelIndex;
        /// <summary>
        /// Cursor into DownlinkPowersForMeasurements that picks the level
        /// DownlinkPowerForMeasurements returns. Only its upper bound is checked there, so keep it
        /// at zero or above.
        /// </summary>
        public int DownlinkPowerIndex;
        public int UplinkPowerIndex;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string ArbFileChipsetSuffix = string.Empty;

        [TestParameter(
             Name = "BAND", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "RF band to perform testing on."
        )]
        public RfBand Band { get; set; }

        [TestParameter(
             Name = "DOWNLINK_PWR_FOR_CONNECTION", Units = "dBm", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Downlink power for connection or handoff."
        )]
        public double DownlinkPowerForConnection { get; set; }

        /// <summary>
        /// Measurements are repeated once for each entry, and DownlinkPowerIndex selects the entry
        /// in use.
        /// </summary>
        [TestParameter(
             Name = "DOWNLINK_PWR_FOR_MEAS", Units = "dBm", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Array of downlink powers for measurements.  Measurements are repeated for each level defined."
        )]
        public double[] DownlinkPowersForMeasurements { get; set; }

        [TestParameter(
             Name = "RECEIVER_PATH", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "DUT receiver path used for downlink demodulation."
        )]
        public ReceiverPath ReceiverPath { get; set; }


        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
      SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
      ValidRangeList = "", DependentParameters = "",
      Description = "Test overall status spec.",
      SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Unlike the other settings here, this one is marked not configurable. Together with
        /// EnableVfs, it also decides whether VfsConfigFile is enabled.
        /// </summary>
        [TestParameter(
             Name = "ESTABLISH_CONNECTION", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Establish the non-signaling connection before taking measurements."
        )]
        public YesNoParameter EstablishConnection { get; set; }

        [TestParameter(
             Name = "TERMINATE_CONNECTION", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Terminate the non-signaling connection after taking measurements."
        )]
        public YesNoParameter TerminateConnection { get; set; }


        [TestParameter(
             Name = "MEASURE_TX_POWER", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Measure uplink power."
        )]
        public YesNoParameter MeasureTxPower { get; set; }

        [TestParameter(
             Name = "MEASURE_TX_CURRENT", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Measure uplink transmit current.  For TDD systems, this is a pulse current measurement."
        )]
        public YesNoParameter MeasureTxCurrent { get; set; }

        /// <summary>
        /// Defaults to No, so the search runs only when asked for. The start level and sensitivity
        /// spec below go with it.
        /// </summary>
        [TestParameter(
             Name = "DO_RX_SENSITIVITY_LEVEL_SEARCH", Units = "", DefaultValue = "No",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Perform Rx sensitivity level search which searches for downlink level where Rx error rate breaks down."
        )]
        public YesNoParameter DoRxSensitivityLevelSearch { get; set; }

        [TestParameter(
             Name = "RX_SENSITIVITY_START_DOWNLINK_LEVEL", Units = "dBm", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Downlink level in dBm to start at for Rx sensitivity level search."
        )]
        public double RxSensitivityLevelSearchStartDownlinkLevel { get; set; }

        [TestParameter(
             Name = "RX_SENSITIVITY_LEVEL", Units = "dBm", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
             ValidRangeList = "", DependentParameters = "",
       Description = "Rx sensitivity level spec.",
             SpecGroup = SpecGroup.RF_Stat_Analysis_High
        )]
        public TestSpec RxSensitivityLevelSpec { get; set; }


        /// <summary>
        /// Defaults to Yes. This and the four settings after it are the only ones here not required
        /// in the data container.
        /// </summary>
        [TestParameter(Name = "EVALUATE_AND_LOG_RESULTS", Units = "", DefaultValue = "Yes",
      SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
      ValidRangeList = "", DependentParameters = "",
     Description = "Evaluate and log results to CIM system.")]
        public YesNoParameter EvaluateAndLogResults { get; set; }

        [TestParameter(
             Name = "ENABLE_VFS", Units = "", DefaultValue = "No",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
             ValidRangeList = "", DependentParameters = "",
       Description = "Set to Yes to enable verification sweep (VFS).  VFS will be performed if available in the test equipment.  This is only used if ESTABLISH_CONNECTION = Yes because VFS is only run if establshing connection.  All results are then stored in memory so all subsequent non-sig measurement tests will simply retrieve results if VFS was run."
        )]
        public YesNoParameter EnableVfs { get; set; }

        [TestParameter(
             Name = "VFS_CONFIG_FILE", Units = "", DefaultValue = "",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
             ValidRangeList = "", DependentParameters = "",
       Description = "Verification sweep (VFS) config file name (do not include path) that defines each step in the VFS sweep and what to measure.  Only used if ENABLE_VFS = Yes and test equipment supports VFS."
        )]
        public string VfsConfigFile { get; set; }

        /// <summary>
        /// Uses an On/Off state, not Yes/No, and defaults to Off.
        /// </summary>
        [TestParameter(
             Name = "DUT_REPORT_LOGGING", Units = "", DefaultValue = "Off",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
             ValidRangeList = "", DependentParameters = "",
       Description = "Set to On to turn on DUT logging to report Tx and/or Rx parameters such as Tx gain level, PA range, power detector state, temperature compensation, LNA range, etc.  Note, support for this featuer may vary for technologies and/or chipsets.  If report logging is not supported, the test will run as normal and no report logs will be available"
        )]
        public OnOffState DutReportLogging { get; set; }

        [TestParameter(
             Name = "ENABLE_CALIBRATION", Units = "", DefaultValue = "No",
             SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
             ValidRangeList = "", DependentParameters = "",
       Description = "Set to Yes to enable calibration."
        )]
        public YesNoParameter EnableCalibration { get; set; }



        //*****************************************************************
        // Public Methods
        //*****************************************************************
        public NonsignalingParameters()
        {
        }

        /// <summary>
        /// Deserialization constructor. It passes the serialization info straight to the base and
        /// restores nothing of its own.
        /// </summary>
        public NonsignalingParameters(SerializationInfo info, StreamingContext context)
      : base(info, context)
        {
        }

        /// <summary>
        /// The downlink level for the current step, looked up by DownlinkPowerIndex. For example,
        /// with levels {-50, -60}, index 1 gives -60 and index 2 gives double.MinValue instead of
        /// throwing. The array has to be set before this is read.
        /// </summary>
        public double DownlinkPowerForMeasurements
        {
            get
            {
                if (DownlinkPowerIndex < DownlinkPowersForMeasurements.Length)
                {
                    return DownlinkPowersForMeasurements[DownlinkPowerIndex];
                }
                else
                {
                    return double.MinValue;
                }
            }
        }

        //*****************************************************************
        // Read Only Properties
        //*****************************************************************
        public virtual int TotalChannels
        {
            get
            {
                // The base class reports no channels. Because the property is virtual, a subclass
                // can supply the real count.
                return 0;
            }
        }

        public virtual bool IsUplinkBeingMeasured
        {
            get
            {
                // Defaults to false here. Overrides decide whether the uplink is measured.
                return (false);
            }
        }

        public virtual bool IsDownlinkBeingMeasured
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsBandChangeInConnection
        {
            get
            {
                // Defaults to false, meaning no band change is expected during the connection
                // unless a subclass says so.
                return false;
            }
        }

        //*****************************************************************
        // Protected Methods
        //*****************************************************************
        protected override void DisableParametersNotBeingUsed()
        {
            // The base runs its own enabling and disabling first, and the VFS rule below is
            // applied after it, so that rule has the final say for VfsConfigFile.
            base.DisableParametersNotBeingUsed();
            // VFS Only runs if EstablishConnection = Yes
            if ((EstablishConnection == YesNoParameter.Yes) && (EnableVfs == YesNoParameter.Yes))
            {
                // The property is passed as a lambda instead of a literal name, so the name given
                // to EnableParameter stays in step with the property.
                EnableParameter(Parameters.GetPropertyName<string>(() => VfsConfigFile));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName<string>(() => VfsConfigFile));
            }

        }

        public virtual int DownlinkRxQualityMeasurementTimeout
        {
            get
            {
                // -1 is the base default. Overrides provide an actual timeout.
                return -1;
            }
        }
        public virtual int UplinkTxCurrentMeasurementTimeout
        {
            get
            {
                return -1;
            }
        }
        /// <summary>
        /// Empty by default. A subclass names the error-rate measurement used by the sensitivity
        /// search.
        /// </summary>
        public virtual string RxSensitivityErrorRateMeasurementName
        {
            get
            {
                return "";
            }
        }
        public virtual double RxErrorRateAtSensitivityThreshold
        {
            get
            {
                // NaN by default, so any comparison against it is false until a subclass supplies
                // a threshold.
                return double.NaN;
            }
        }
    }

}
