/*
 * Holds the settings for a non-signaling LTE transmit test: a band, one uplink channel and its
 * frequency, a set of bool switches that each turn on one transmit measurement, and an overall
 * pass/fail status spec. Properties reach the test framework through their TestParameter
 * attributes. Every override either hands off to TestParameters or returns a fixed value, and the
 * shared CustomInitialize hook called by both constructors is empty.
 */
using System;
using System.Runtime.Serialization;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using System.Drawing.Text;
using Calc;

namespace BriveDor
{
    /// <summary>
    /// Paired with the (SerializationInfo, StreamingContext) constructor, so the runtime can
    /// serialize and restore instances.
    /// </summary>
    [Serializable] 

    public class SamsungNonsignalingLteTxParameters : TestParameters
    {

        [TestParameter("BAND", "", "", false, true, true, "GSM900, GSM1800, GSM1900, GSM850, GSM400, GSMGT800", "", "RF band to perform calibration for.")]
        public RfBand Band { get; set; }

        [TestParameter("TX_CHANNEL", "", "", false, true, true, ">0", "", "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int TxChannel { get; set; }

        /// <summary>
        /// The unit in the attribute is KHz, so the int holds kilohertz. For example, 1950 MHz
        /// would be stored as 1950000.
        /// </summary>
        [TestParameter("TX_FREQUENCE", "KHz", "", false, true, true, ">0", "", "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int TxFrequence { get; set; }

        /// <summary>
        /// Every ENABLE_* switch is an independent token. This class never reads any of them, so
        /// acting on them is left to the code that consumes these parameters.
        /// </summary>
        [TestParameter("ENABLE_MAX_POWER", "", "true", false, true, false, "", "", "")]
        public bool b_maxpower { get; set; }

        [TestParameter("ENABLE_EVM", "", "true", false, true, false, "", "", "")]
        public bool b_EVM { get; set; }

        [TestParameter("ENABLE_FREQ_ERROR", "", "true", false, true, false, "", "", "")]
        public bool b_FreqErr { get; set; }

        [TestParameter("ENABLE_IQ", "", "true", false, true, false, "", "", "")]
        public bool b_IQ { get; set; }

        [TestParameter("ENABLE_ACLR", "", "true", false, true, false, "", "", "")]
        public bool b_ACLR { get; set; }   

        [TestParameter("ENABLE_SPECTRUM_FLATNESS", "", "true", false, true, false, "", "", "")]
        public bool b_SpectrumFlatness { get; set; }   

        [TestParameter("ENABLE_SPECTRUM_EMISSION", "", "true", false, true, false, "", "", "")]
        public bool b_SpecturmEmission { get; set; }

        [TestParameter("ENABLE_SEM", "", "true", false, true, false, "", "", "")]
        public bool b_SEM { get; set; }    

        [TestParameter("ENABLE_MAG_ERROR", "", "true", false, true, false, "", "", "")]
        public bool b_MagErr { get; set; }

        [TestParameter("ENABLE_PHASE_ERROR", "", "true", false, true, false, "", "", "")]
        public bool b_PhaseErr { get; set; }

        [TestParameter("ENABLE_MAX_POWER_CURRENT", "", "true", false, true, false, "", "", "")]
        public bool b_maxpowercurrent { get; set; }  

        [TestParameter("ENABLE_LOOP_POWER", "", "true", false, true, false, "", "", "")]
        public bool b_loopPower { get; set; }      
        

        /*************************** Status Spec *********************/
        [TestParameter("STATUS", "P/F", "", false, true, true, "Test overall status spec.", SpecGroup.Status)]

        public TestSpec StatusSpec { get; set; }


        /// <summary>
        /// Calls the same hook as deserialization, so both creation paths share their setup.
        /// </summary>
        public SamsungNonsignalingLteTxParameters()
        {
            CustomInitialize();
        }
        /// <summary>
        /// Adds no checks of its own; the base class's result and message are returned as they are.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public SamsungNonsignalingLteTxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { 
            // Called after base(info, context); values it assigns would override restored ones.
            CustomInitialize(); 
        }

        /// <summary>
        /// Empty, so no default is imposed here and deserialized values stay as the base restored
        /// them.
        /// </summary>
        protected override void CustomInitialize() 
        {
            
        }

        #region Array size related functions

        /************************************************************
        * This method is used to keep track of how many measurements 
        * would be saved along for each parameter object.
        */
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Returns true with an empty message without calling the base, so array sizes are never
        /// reported as invalid for this test.
        /// </summary>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        #endregion

        #region AutoBuild functions

        /************************************************************
        * This function sets the meas code controlling the test 
        * spec items that are AutoBuilt.  It also updates the number
        * of array items to save.
        */
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /************************************************************
        * This function sets the test spec limits controlling the 
        * test spec items that are AutoBuilt.
        */
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /************************************************************
        * Parameters do not get disabled except for items we know won't 
        * be measured.  All other items are simply ignored.
        */
        protected override void DisableParametersNotBeingUsed()
        {
            // Hands off to the base; no switch set to false disables any parameter here.
            base.DisableParametersNotBeingUsed();
        }

        /// <summary>
        /// Always true, so the test runs even when every ENABLE_* switch is off.
        /// </summary>
        public override bool CheckIfTestShouldRun()
        {
                return true;
        }
    }

    #endregion
}
