/*
 * Holds the settings for a radiated GPS receive test built on RadiatedRxParameters: command and
 * loop timeouts, a tracking signal level, a downlink frequency offset, a write/read delay, module
 * and USB-port switches, and measure-process and spec entries for frequency offset and signal
 * level. CustomInitialize fixes the inherited signal type, band, channel and frequency and sets
 * the three public fields. Both constructors call it last, so these values are reset even after
 * deserialization. The signal-level measure process and spec are redeclared with new and carry
 * their own attributes, while their accessors forward to the inherited properties, so both names
 * share one stored value.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using MeasureProcessing;

namespace BriveDor
{
    [Serializable] 
    public class SamsungRadiatedGpsGenParameters : RadiatedRxParameters
    {
        #region Public Variables
        /// <summary>
        /// These are plain fields with no TestParameter attribute, so they are not exposed as test
        /// tokens. Within this class they are assigned only in CustomInitialize.
        /// </summary>
        public int CommandTimeout;
        public int LoopTimeout;
        public double TrackSignalLevel;
        #endregion

        [TestParameter("DOWNLINK_FREQUENCY_OFFSET", "Mhz", "0.1", false, true, true, "", "", "Downlink frequency offset from 1595.42", SpecGroup.None)]
        public double DownlinkFreqOffset { get; set; }

        /// <summary>
        /// Unlike DownlinkFreqOffset, this property has no TestParameter attribute, so it is not
        /// declared as a test token.
        /// </summary>
        public double FreqOffset { get; set; }

        /*************************************************************
        * Parameter section
        */
        #region Parameter declarations

        [TestParameter("DELAY_BETWEEN_WRITE_AND_READ", "msec", "0", false, true, true, "", "", "Delay between write and read.", SpecGroup.None)]

        public int DelayBetweenWriteAndRead { get; set; }

        [TestParameter("ENABLE_MODULE", "", YesNoParameter.Yes, false, true, false, "", "", "Set to Yes to disable the device module at the end of the test.  Set to No to NOT disable the module; this is used when multiple tests are run so the module does not have to be enabled for each test.")]
        public YesNoParameter EnableModule { get; set; }

        [TestParameter("USE_TORLALIO_USB_NET_PORT", "", YesNoParameter.Yes, false, true, false, "", "", "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseTorlalioUsbNetPortToCommunicateWithPhone { get; set; }

        #endregion

        
        #region Measure Process

        /*************** Frequency Measurement **********************/

        [TestParameter("RX_FREQUENCY_OFFSET", "kHz", "", false, true, true, "", "", "RX Frequency Offset Measure Process", SpecGroup.None)]
        public MeasureProcessParameters MeasureProcessRxFreq { get; set; }

        /************* Measured Rx Power*****************************/
        [TestParameter("SIGNAL_LEVEL", "dB", "", false, true, true, "", "", "Rx signal level measure parameters.", SpecGroup.None)]
        public new MeasureProcessParameters MeasureProcessRxSignal
        {
            // Reads and writes the base property, so code using the base type and code using this
            // type see the same MeasureProcessParameters.
            get { return base.MeasureProcessRxSignal; }
            set { base.MeasureProcessRxSignal = value; }
        }
        #endregion

        #region Spec Group Parameters

        /**************************************************
        * Frequency Offset
        */
        [TestParameter("MEASURED_FREQUENCY_OFFSET", "kHz", "", false, true, true, "", "", "Spec token for the frequency offset", SpecGroup.RF_Stat_Analysis)]
        public TestSpec MeasuredFrequencyOffset { get; set; }

        /*************** Rx Power *****************************/
        [TestParameter("SIGNAL_LEVEL", "dB", "", false, true, true, "", "", "Spec token for the power measurement", SpecGroup.RF_Stat_Analysis)]
        public new TestSpec MeasuredSignalLevel
        {
            // Forwards to the base property, so the spec set under this attribute is the same
            // object the base class holds.
            get { return base.MeasuredSignalLevel; }
            set { base.MeasuredSignalLevel = value; }
        }
        #endregion 

        /// <summary>
        /// Applies the fixed GPS values as soon as the object is created.
        /// </summary>
        public SamsungRadiatedGpsGenParameters()
        {
            CustomInitialize();
        }

        public SamsungRadiatedGpsGenParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { 
            // Runs after base(info, context), so the signal, band, channel, frequency, timeouts and
            // track level restored by the base are replaced by the fixed values in
            // CustomInitialize.
            CustomInitialize(); 
        }

        /// <summary>
        /// Assigns fixed values on every call, with no check of what is already stored. Anything
        /// the base set or restored for these members is overwritten.
        /// </summary>
        protected override void CustomInitialize() 
        {
            Signal = SignalType.GPS;
            Band = RfBand.GPS;
            Channel = int.MinValue;
            // The frequency is set as a constant. Neither DownlinkFreqOffset nor FreqOffset is
            // added to it here.
            Frequency = 1575.42;
            CommandTimeout = 11000;
            LoopTimeout = 5000;
            TrackSignalLevel = -95;
        }

        #region Array size related functions

        /************************************************************
        * This method is used to keep track of how many measurements 
        * would be saved along for each parameter object.
        */
        public override void UpdateArraySizes()
        {
            // Only the base sizing runs. No extra entries are counted for the frequency-offset
            // measure process declared in this class.
            base.UpdateArraySizes();
          
        }

        /// <summary>
        /// Always succeeds with an empty message and skips the base check, so no array-size error
        /// is ever raised for this test.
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

            // Hands off to the base unchanged; no meas code for MeasuredFrequencyOffset is set
            // here.
            base.AutoBuildTestSpecMeasCodes();
           
        }

        /************************************************************
        * This function sets the test spec limits controlling the 
        * test spec items that are AutoBuilt.
        */
        protected override void AutoBuildTestSpecLimits()
        {
            // Hands off to the base; this class sets no limits of its own for the frequency-offset
            // or signal-level specs.
            base.AutoBuildTestSpecLimits();
        }

        #endregion

      
    }
}
