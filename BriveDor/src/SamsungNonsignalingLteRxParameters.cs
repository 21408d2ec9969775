/*
 * Holds the settings for a non-signaling LTE receive test: a band, one downlink channel and its
 * frequency, a set of bool switches that each turn on one receive measurement, and an overall
 * pass/fail status spec. Each property is exposed to the test framework through its TestParameter
 * attribute. Every lifecycle override either hands off to TestParameters unchanged or returns a
 * fixed answer, so the class adds no behaviour beyond its declared properties. Both constructors
 * end by calling the empty CustomInitialize, so a new or deserialized object keeps whatever the
 * base sets up or restores.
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
    /// Paired with the (SerializationInfo, StreamingContext) constructor below, so instances can be
    /// saved and restored through runtime serialization.
    /// </summary>
    [Serializable] 

    public class SamsungNonsignalingLteRxParameters : TestParameters
    {

        [TestParameter("BAND", "", "", false, true, true, "GSM900, GSM1800, GSM1900, GSM850, GSM400, GSMGT800", "", "RF band to perform calibration for.")]
        public RfBand Band { get; set; }

        [TestParameter("RX_CHANNEL", "", "", false, true, true, ">0", "", "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int RxChannel { get; set; }

        /// <summary>
        /// The attribute gives the unit as KHz, so the value is a whole number of kilohertz. For
        /// example, a 2140 MHz downlink would be stored as 2140000.
        /// </summary>
        [TestParameter("RX_FREQUENCE", "KHz", "", false, true, true, ">0", "", "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int RxFrequence { get; set; }

        /// <summary>
        /// Each ENABLE_* switch is a separate token, including the numbered _2 to _6 variants.
        /// Nothing in this class reads any of them, so what each one turns on is decided by the
        /// code that consumes these parameters.
        /// </summary>
        [TestParameter("ENABLE_RSRP", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP { get; set; }

        [TestParameter("ENABLE_RSSI", "", "true", false, true, false, "", "", "")]
        public bool b_RSSI { get; set; }

        [TestParameter("ENABLE_FER", "", "true", false, true, false, "", "", "")]
        public bool b_Fer { get; set; }

        [TestParameter("ENABLE_CINR", "", "true", false, true, false, "", "", "")]
        public bool b_CINR { get; set; }             

        [TestParameter("ENABLE_RSRQ", "", "true", false, true, false, "", "", "")]
        public bool b_RSRQ { get; set; }

        [TestParameter("ENABLE_RSRP_2", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP2 { get; set; }

        [TestParameter("ENABLE_RSSI_2", "", "true", false, true, false, "", "", "")]
        public bool b_RSSI2 { get; set; }

        [TestParameter("ENABLE_FER_2", "", "true", false, true, false, "", "", "")]
        public bool b_Fer2 { get; set; }

        [TestParameter("ENABLE_CINR_2", "", "true", false, true, false, "", "", "")]
        public bool b_CINR2 { get; set; }

        [TestParameter("ENABLE_RSRQ_2", "", "true", false, true, false, "", "", "")]
        public bool b_RSRQ2 { get; set; }

        [TestParameter("ENABLE_RSRP_3", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP3 { get; set; }

        [TestParameter("ENABLE_RSRP_4", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP4 { get; set; }

        [TestParameter("ENABLE_RSRP_5", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP5 { get; set; }

        [TestParameter("ENABLE_RSRP_6", "", "true", false, true, false, "", "", "")]
        public bool b_RSRP6 { get; set; }

        [TestParameter("ENABLE_CINR_3", "", "true", false, true, false, "", "", "")]
        public bool b_CINR3 { get; set; }

        [TestParameter("ENABLE_CINR_4", "", "true", false, true, false, "", "", "")]
        public bool b_CINR4 { get; set; }

        [TestParameter("ENABLE_CINR_5", "", "true", false, true, false, "", "", "")]
        public bool b_CINR5 { get; set; }

        [TestParameter("ENABLE_CINR_6", "", "true", false, true, false, "", "", "")]
        public bool b_CINR6 { get; set; }

        [TestParameter("ENABLE_FER_3", "", "true", false, true, false, "", "", "")]
        public bool b_Fer3 { get; set; }

        [TestParameter("ENABLE_FER_4", "", "true", false, true, false, "", "", "")]
        public bool b_Fer4 { get; set; }

        [TestParameter("ENABLE_FER_5", "", "true", false, true, false, "", "", "")]
        public bool b_Fer5 { get; set; }

        [TestParameter("ENABLE_FER_6", "", "true", false, true, false, "", "", "")]
        public bool b_Fer6 { get; set; }

        [TestParameter("ENABLE_LOOP_RSSI", "", "true", false, true, false, "", "", "")]
        public bool b_looprssi { get; set; }
       
        

        /*************************** Status Spec *********************/
        [TestParameter("STATUS", "P/F", "", false, true, true, "Test overall status spec.", SpecGroup.Status)]

        public TestSpec StatusSpec { get; set; }


        /// <summary>
        /// Runs the same CustomInitialize hook as the deserialization constructor, so both ways of
        /// creating the object get the same setup.
        /// </summary>
        public SamsungNonsignalingLteRxParameters()
        {
            CustomInitialize();
        }
        /// <summary>
        /// No check here enforces the "&gt;0" text on the channel or frequency. The result is the
        /// base class's verdict, passed back unchanged together with its message.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public SamsungNonsignalingLteRxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { 
            // Runs after base(info, context), so anything CustomInitialize sets would replace the
            // restored value for that member.
            CustomInitialize(); 
        }

        /// <summary>
        /// Empty, so neither constructor assigns anything. In C# the auto-properties start at 0,
        /// false and null unless the base class assigns them.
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
            // Only the base sizing runs. No count is added here for any of the ENABLE_*
            // measurements.
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Always reports success with an empty message and does not call the base, so this test
        /// never flags an array-size mismatch.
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
            // Hands off to the base unchanged, so the only AutoBuilt spec items are those the base
            // derives from the declared properties.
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
            // Hands off to the base. No parameter is disabled here because of a false ENABLE_*
            // switch.
            base.DisableParametersNotBeingUsed();
        }

        /// <summary>
        /// Returns true unconditionally, so the test is scheduled even when every ENABLE_* switch
        /// is false.
        /// </summary>
        public override bool CheckIfTestShouldRun()
        {  
            return true;
        }
    }

        #endregion
}
