/*
 * Runs one RF test step that hands a parameter set to the NSFT helper and turns its integer return
 * code into pass or fail. TestRun tags the process-wide unit track id with the device serial and
 * builds a fresh helper wired to the calibration table, the device and this test. It then fills a
 * zDefinedRfParamManagerParameters object and passes it to zDefinedRfParamManager_TEST. A zero
 * return passes; any other value, or any exception from that call, fails the step. The parameters
 * class only carries attribute metadata for its five properties and forwards its hooks to the base
 * class.
 */
using System;
using ZendaZa;
using testapplication;


namespace BriveDor
{

    public class Mtk_zDefinedRfParamManager : RfTest
    {
        /// <summary>
        /// Recreated on every TestRun, so no helper state carries over between runs of the step.
        /// </summary>
        protected Testapplication_NSFT nsft;
        /// <summary>
        /// Full runtime type name, so a subclass would log and name its test under its own type.
        /// </summary>
        protected string TAG { get { return GetType().FullName; } }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;
            int returnCode = 0;

            // Static assignment: every later user of UnitTrackId in the process sees this device's
            // serial until the next run overwrites it.
            testapplication.Testapplication.UnitTrackId = device.SerialNumber;

            nsft = new Testapplication_NSFT();

            // All three setters run before the test call so the helper can reach the cal table,
            // the device and this step.
            nsft.SetCalTable(rfCalTable);
            nsft.SetDevice(device);
            nsft.SetRfTest(this);

            zDefinedRfParamManagerParameters   
                parameters = new zDefinedRfParamManagerParameters();
                parameters.TestName = TAG;

            TestSpec statusSpec = new TestSpec();
            // Status limits of 0 and 0; the step's own pass/fail below still comes only from the
            // return code.
            statusSpec.AddLimits(0, 0);
            parameters.StatusSpec = statusSpec;

            parameters.ParamName = "PARAM";
            parameters.promptToOverrideDefault = false;
            // The device default for RF_Default_File wins; the literal is used only when the
            // device gives none.
            parameters.RfDefaultFileName = GetDefaultString(device, "RF_Default_File", "JIMNY_LATAM_MT6177_S98860DA1_CFG_V3.6_20190717.def_zip");

            try
            {
                // Nonzero means failure; an exception is logged with its stack trace and turned
                // into -1 so it fails the same way.
                returnCode = nsft.zDefinedRfParamManager_TEST(parameters);
            }
            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                returnCode = -1;
            }

            if (returnCode != 0)
            {
                result = StepResult.Failed;
            }

            return result;
        }
    }

    #region RfTest Parameters

    /// <summary>
    /// Serializable and given a streaming constructor below, so the parameter set can be rebuilt
    /// from serialized data.
    /// </summary>
    [Serializable]
    public class zDefinedRfParamManagerParameters : TestParameters
    {
        [TestParameter(Name = "DEFAULT_FILE_COLUMN", Units = "", DefaultValue = "FLEX_FILE", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string ModelFileColumn { get; set; }

        [TestParameter(Name = "PARAM_NAME", Units = "", DefaultValue = "PARAM", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string ParamName { get; set; }

        [TestParameter(Name = "PROMPT_TO_OVERRIDE_DEFAULT_FILE", Units = "", DefaultValue = "false", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "This token should always be set to false when saved in the .tec file.  At runtime if an engineer wants to test a different default file, they can set this to true and it will prompt to select a file.")]
        public Boolean promptToOverrideDefault { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        [TestParameter(Name = "DEFAULT_FILE_NAME", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Model File Column used for reading Default File")]
        public string RfDefaultFileName { get; set; }

        #region BOILER PLATE CODE - Do not modify

        public zDefinedRfParamManagerParameters()
        {
            CustomInitialize();
        }
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }
        /// <summary>
        /// Both constructors call CustomInitialize, which is empty here, so new and deserialized
        /// instances start alike.
        /// </summary>
        public zDefinedRfParamManagerParameters
                    (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        protected override void CustomInitialize()
        {
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always reports valid with an empty message, since none of the properties is an array.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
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
        }

        #endregion //BOILER PLATE CODE - Do not modify
    }

    #endregion //RfTest Parameters
}
