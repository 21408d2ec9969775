using System;
using System.Linq;
using BriveDor;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using DalbeVan;
using Exception = System.Exception;


namespace BriveDor
{   
    /// <summary>
    /// Test step for the low channel pair. It is set up the same way as the high channel step,
    /// except for the channels it uses.
    /// </summary>
    public class NonSigLteBc04OpenLoopLowRf : RfTest
    {
	    protected QualcommLteNonsignalingParameters parameters;

		private string TAG
		{
			get { return GetType().FullName; }
		}
	

		/// <summary>
		/// The parameters must be built before any field is set on them, because Lte_Set_Parameters
		/// creates a new object each time.
		/// </summary>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			Lte_Set_Parameters(device);

            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

           try
            {
                // This is assigned after the parameter object exists. The string "0" is the value
                // used when the device has no such setting.
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");
                
                // The test set, calibration table, model, log, device and this step must all be
                // supplied before Execute, which uses them to run the measurements.
                QualcommLteNonsignaling rfTest = new QualcommLteNonsignaling(parameters);
                rfTest.SetCalTable(rfCalTable);
                rfTest.SetTestSet(testSet);
                rfTest.SetModel(device.Model);
                rfTest.SetLog(Moto.Log);
                rfTest.SetDevice(device);
                rfTest.SetRfTest(this);
                rfTest.Execute();

            }
           catch (Exception Ex)
           {
               // The caller gets a new exception that carries only the message text.
               throw new Exception(Ex.Message);
           }
          

			// Done is reached only if Execute returns normally.
			return StepResult.Passed;
		}


		/// <summary>
		/// This method rebuilds the parameter set on every run from the current device settings.
		/// Derived steps may override it.
		/// </summary>
		protected virtual void Lte_Set_Parameters(IDevice device)
		{
			
            // Each value is read from device settings, with the number shown used as the default.
            // This step uses only the low pair.
            int downlinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int uplinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
			int mDownlinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int mUplinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
			int hDownlinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int hUplinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);

            
            // Convert.ToUInt16 throws OverflowException for a configured channel below 0 or above
            // 65535. The five downlink powers are measured in the listed order, and each uplink
            // array needs one entry per level.
            parameters = new QualcommLteNonsignalingParameters()
            {
                Band = RfBand.LTE_BC4, //Only for LTE , 
                Bler95PctConfidenceState = OnOffState.Off, //MTK does not have by default
                BlerBlocksToMeasure = 700, //MTK does not have by default
                CaSccBand = RfBand.NONE, //MTK does not have by default
                CaSccDownlinkChannel = 65535, //MTK does not have by default
                CellId = 0, // MTK: 0 - 512
                DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP", //MTK "LTE_DL_All_Subframe"
                DownlinkChannels = new ushort[] { Convert.ToUInt16(downlinkChannel) }, //MTK -- DL
                DownlinkPowerForConnection = -65, // MTK N/A
                DownlinkPowersForMeasurements = new double[] { -70, -57, -50, -38 , -28 }, 
                EnableVfs = YesNoParameter.No, // MTK does not have by default
                EstablishConnection = YesNoParameter.No, // MTK does not have by default
                EvaluateAndLogResults = YesNoParameter.Yes, // MTK does not have by default
                MeasureAclr = YesNoParameter.No, // MTK does not have by default
                MeasureBler = YesNoParameter.No, // MTK does not have by default
                MeasureEvm = YesNoParameter.No, // MTK does not have by default
                MeasureFreqError = YesNoParameter.No, // MTK does not have by default
                MeasureIqOriginOffset = YesNoParameter.No, // MTK does not have by default
                MeasureRssi = YesNoParameter.Yes, // MTK does not have by default
                MeasureSpectrumFlatness = YesNoParameter.No, // MTK does not have by default
                MeasureThroughput = YesNoParameter.No, // MTK does not have by default
                MeasureTxCurrent = YesNoParameter.No,
                MeasureTxPower = YesNoParameter.Yes,
                ReceiverPath = ReceiverPath.Main, // -- MTK does not have
                SignalType = SignalType.LTE_FDD, // MTK does not have by default
				SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4, // MTK does not have by default
                TerminateConnection = YesNoParameter.No, // MTK does not have by default
                TransmitterPath = TransmitterPath.Tx0, // -- MTK does not have by default
                TriggerCurrent = 400, // MTK does not have by default
                UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0,0,0,0}, // MTK does not have by default
                UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz,LteBandwidth.Bw10MHz }, //UL_BW -- MTK does not have by default
                UplinkChannels = new ushort[] { Convert.ToUInt16(uplinkChannel) }, // UL_ARFCN
                UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1, // MTK does not have by default
                UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20) }, // MTK does not have by default
                UplinkModulations = new LteModulation[] { LteModulation.QPSK, LteModulation.QPSK,LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK }, // MTK does not have by default
                UplinkPowerControlState = OnOffState.Off, // MTK does not have by default
                UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50),Convert.ToInt32(50),Convert.ToInt32(50),Convert.ToInt32(50) }, // MTK does not have by default
                VfsConfigFile = "", // MTK does not have by default
				EnableCalibration = YesNoParameter.No, // MTK N/A
				
            };

            // Transmit power passes once 3 consecutive readings stay within 0.4 dB of each other
            // and lie between -70 and 40. Otherwise it gives up after 5 seconds.
            MeasureProcessing.MeasureProcessParameters txPowerProcessParameters = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "OPEN_LOOP_POWER",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 0.4,
                Timeout = 5,
                HighLimit = 40,
                LowLimit = -70,
            };

            // RSSI readings must settle within 1 dB across 3 readings. They must also fall between
            // -110 and -10, within 5 seconds.
            MeasureProcessing.MeasureProcessParameters RssiProcessParameters = new MeasureProcessing.MeasureProcessParameters()
            {
                MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                ProcessName = "RSSI",
                ReadingsToMeetCriteria = 3,
                Resolution = 0.1,
                StabilityMaxDeltaAllowed = 1,
                Timeout = 5,
                HighLimit = -10,
                LowLimit = -110,

            };

            parameters.TxPowerMeasureProcess = txPowerProcessParameters;
            parameters.RssiMeasureProcess = RssiProcessParameters;

            TestSpec rssiSpec1 = new TestSpec();
            TestSpec rssiSpec2 = new TestSpec();
            TestSpec rssiSpec3 = new TestSpec();
            TestSpec rssiSpec4 = new TestSpec();
            TestSpec rssiSpec5 = new TestSpec();

            // Each limit key includes the downlink level it checks. This keeps each limit matched
            // to its position in DownlinkPowersForMeasurements.
            rssiSpec1.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            rssiSpec2.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            rssiSpec3.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            rssiSpec4.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            rssiSpec5.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // The order must follow the downlink power list: -70, -57, -50, -38, -28.
            parameters.RssiSpec = new TestSpec[5];
            parameters.RssiSpec[0] = rssiSpec1;
            parameters.RssiSpec[1] = rssiSpec2;
            parameters.RssiSpec[2] = rssiSpec3;
            parameters.RssiSpec[3] = rssiSpec4;
            parameters.RssiSpec[4] = rssiSpec5;

            //Power / UL
            TestSpec powerSpec1 = new TestSpec();
            TestSpec powerSpec2 = new TestSpec();
            TestSpec powerSpec3 = new TestSpec();
            TestSpec powerSpec4 = new TestSpec();
            TestSpec powerSpec5 = new TestSpec();

            // Keys follow the expected uplink powers 20.5, 10, 5, -10 and -20 dBm, in that order.
            powerSpec1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            powerSpec2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            powerSpec3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            powerSpec4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            powerSpec5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // TxPowerSpec[i] is checked against UplinkExpectedPowers[i]. If one list is reordered
            // without the other, the wrong limits are applied.
            parameters.TxPowerSpec = new TestSpec[5];
            parameters.TxPowerSpec[0] = powerSpec1;
            parameters.TxPowerSpec[1] = powerSpec2;
            parameters.TxPowerSpec[2] = powerSpec3;
            parameters.TxPowerSpec[3] = powerSpec4;
            parameters.TxPowerSpec[4] = powerSpec5;
            
		}
	}
}
