/*
 * Parameter set for a step that sets up XML configuration files. It holds source paths for the
 * station, equipment, sequence and calibration database files, flags for choosing the equipment
 * and sequence files by test set, and the overall status spec, each exposed through TestParameter
 * attributes. CalDbNetFile_LeftOrRight picks one calibration database path from a comma-separated
 * pair according to the station position. Both constructors run CustomInitialize, which does
 * nothing here, and the remaining overrides pass through to the base class or accept the values as
 * they are.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Linq;
using System.IO;
using PnPDeviceManagement;


using Hashtable = System.Collections.Hashtable;

using ZendaZa;
using Moto;
using testcommandsharp;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Marked Serializable with a SerializationInfo constructor, so the base class can rebuild
    /// instances from serialized data.
    /// </summary>
    [Serializable]
    public class QualcommXttSetupXmlFilesParameters : TestParameters
    {
        #region Test Parameters

        // "STATIONCONFIG_XML_SOURCE_LOCATION"
        [TestParameter(Name = "STATIONCONFIG_XML_SOURCE_LOCATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Source Location for stationconfig.xml file")]
        public string StationConfigFile { get; set; }

        // "EQUIPCONFIG_XML_SOURCE_LOCATION", Information about equipment instruments
        [TestParameter(Name = "EQUIPCONFIG_XML_SOURCE_LOCATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Source Location for equipconfig.xml file")]
        public string EquipConfigFile { get; set; }

        // "QSEQ_RFVFS_XML_SOURCE_LOCATION", DataCard File
        [TestParameter(Name = "QSEQ_RFVFS_XML_SOURCE_LOCATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Source Location for QSEQ_DeviceConfig_RFVFS.xml file")]
        public string QseqConfigFile { get; set; }

        // "CALDB_NET_XML_SOURCE_LOCATION", 
        [TestParameter(Name = "CALDB_NET_XML_SOURCE_LOCATION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Source Location for CalDB_NET.xml file.  You can set two files corresponding to the left and right side separated by ','.")]
        public string CalDbNetFile { get; set; }

        /// <summary>
        /// Defaults to "No"; when enabled, the description says the equipment file is taken from a
        /// subdirectory of EQUIPCONFIG_XML_SOURCE_LOCATION chosen by the test set model.
        /// </summary>
        [TestParameter(Name = "DETERMINE_EQUIPCONFIG_DYNAMICLY_BASED_ON_TESTSET", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "Determines whether to take equipconfig.xml from SUB DIR of " +
            "EQUIPCONFIG_XML_SOURCE_LOCATION path based on Test Set Model online")]
        public YesNoParameter DetermineEquipConfigDynamiclyBasedOnTestSet { get; set; }

        /// <summary>
        /// The same per-test-set subdirectory choice, applied to the QSEQ sequence file path.
        /// </summary>
        [TestParameter(Name = "DETERMINE_QSEQ_RFVFS_XML_DYNAMICLY_BASED_ON_TESTSET", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "Determines whether to take QSEQ_DeviceConfig.xml from SUB DIR of " +
            "QSEQ_RFVFS_XML_SOURCE_LOCATION path based on Test Set Model online")]
        public YesNoParameter DetermineQSEQRFVFSXMLDynamiclyBasedOnTestSet { get; set; }


        // return if the setup has left or right configuration
        public string CalDbNetFile_LeftOrRight
        {
            // Computed on each read from CalDbNetFile and the station position; nothing is cached.
            get
            {
                // Stays null when CalDbNetFile is null or empty, so callers get null rather than a
                // path.
                string calDBFile_LorR = null;
                string[] arrCaldb = null;
                int indexClientServer = 0;
                if (!String.IsNullOrEmpty(CalDbNetFile))
                {
                    // Fills arrCaldb with the comma-separated entries and sets indexClientServer.
                    Testapplication_NSFT.CommaDelimitedStringToArray(CalDbNetFile, ref arrCaldb, out indexClientServer);
                    
                    // Only the 2nd position station will have the Client side setup file
                    if (testapplication.Testapplication.StationPosition == 2 && indexClientServer == 2)
                    {
                        // Only when the station position is 2 and indexClientServer comes back as
                        // 2 is the second entry used. For example, "L.xml,R.xml" at position 2
                        // then gives "R.xml".
                        calDBFile_LorR = arrCaldb[1];
                    }
                    else
                    {
                        // Every other case, including station position 1, uses the first entry.
                        calDBFile_LorR = arrCaldb[0];
                    }
                }

                return calDBFile_LorR;
                
            }
           
        }

        #region Standard Spec

        #region Status Spec
        /// <summary>
        /// Overall pass/fail spec for the step, grouped as a status spec.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }
        #endregion
        #endregion

        #endregion

        #region constructor
        /// <summary>
        /// Runs CustomInitialize after the base constructor; the serialization constructor does the
        /// same, so both ways of creating the object start in the same state.
        /// </summary>
        public QualcommXttSetupXmlFilesParameters()
        {
            this.CustomInitialize();
        }
        #endregion

        /// <summary>
        /// Adds no checks of its own; the result and message come from the base validation.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid result = base.AreAllParameterValuesValid(out errorMessage);


            return result;
        }


        #region Serialization

        public QualcommXttSetupXmlFilesParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.CustomInitialize();
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Empty, so the constructors leave every property at its default until the base framework
        /// or serialization fills it.
        /// </summary>
        protected override void CustomInitialize()
        {

        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// No array parameters are declared here, so this always reports the sizes as valid, with
        /// an empty message.
        /// </summary>
        public override Boolean ValidateArraySizes(out string errorMessage)
        {
            errorMessage = String.Empty;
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
        }

        #endregion
    }
}
