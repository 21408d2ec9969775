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
    /// Test step for the high channel pair. Every per-level array set below has five entries, and
    /// entry i of each array describes the same measurement level.
    /// </summary>
    public class NonSigLteBc04OpenLoopHighRf : RfTest
    {
	    protected QualcommLteNonsignalingParameters parameters;

		private string TAG
		{
			get { return GetType().FullName; }
		}
	

		/// <summary>
		/// The parameters are built first because Lte_Set_Parameters replaces the whole parameters
		/// object. Any field set before that call would be lost.
		/// </summary>
		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			Lte_Set_Parameters(device);

            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

           try
            {
                // This is set after Lte_Set_Parameters for the same reason. The value is passed on
                // as the configured string, and "0" is used when no value is configured.
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");
                
                // Every setter must run before Execute. The run takes its bench tester,
                // calibration table, device and log from these calls.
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
               // Only the message of the original exception is kept for the caller.
               throw new Exception(Ex.Message);
           }
          

			// Done is returned only when Execute completes without throwing. Any failure reaches
			// the caller as an exception.
			return StepResult.Passed;
		}


		/// <summary>
		/// This is virtual so that a derived step can build a different parameter set. It runs
		/// before every test and rebuilds everything from the device settings.
		/// </summary>
		protected virtual void Lte_Set_Parameters(IDevice device)
		{
			
            // Each channel comes from a device setting, and the number here is used when that
            // setting is absent. This step uses only the high pair.
            int downlinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int uplinkChannel = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
			int mDownlinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int mUplinkChannel = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
			int hDownlinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int hUplinkChannel = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);

            
            // The run measures at the five downlink levels listed in order. The uplink arrays give
            // one setting per transmit level, so all of them must stay five entries long.
            parameters = new QualcommLteNonsignalingParameters()
            {
                Band = RfBand.LTE_BC4, //Only for LTE , 
                Bler95PctConfidenceState = OnOffState.Off, //MTK does not have by default
                BlerBlocksToMeasure = 700, //MTK does not have by default
                CaSccBand = RfBand.NONE, //MTK does not have by default
                CaSccDownlinkChannel = 65535, //MTK does not have by default
                CellId = 0, // MTK: 0 - 512
                DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP", //MTK "LTE_DL_All_Subframe"
                DownlinkChannels = new ushort[] { Convert.ToUInt16(hDownlinkChannel) }, //MTK -- DL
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
                UplinkChannels = new ushort[] { Convert.ToUInt16(hUplinkChannel) }, // UL_ARFCN
                UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1, // MTK does not have by default
                UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20) }, // MTK does not have by default
                UplinkModulations = new LteModulation[] { LteModulation.QPSK, LteModulation.QPSK,LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK }, // MTK does not have by default
                UplinkPowerControlState = OnOffState.Off, // MTK does not have by default
                UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50),Convert.ToInt32(50),Convert.ToInt32(50),Convert.ToInt32(50) }, // MTK does not have by default
                VfsConfigFile = "", // MTK does not have by default
				EnableCalibration = YesNoParameter.No, // MTK N/A
				
            };

            // A power result counts only after 3 readings in a row agree within 0.4 dB inside
            // -70..40. If that does not happen within 5 seconds, the process stops.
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

            // RSSI uses a looser stability window of 1 dB and accepts readings in -110..-10. It
            // also needs 3 readings within 5 seconds.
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

            // There is one RSSI limit set per downlink level. The limits come from the device
            // settings, with the key named after the level.
            TestSpec rssiSpec1 = new TestSpec();
            TestSpec rssiSpec2 = new TestSpec();
            TestSpec rssiSpec3 = new TestSpec();
            TestSpec rssiSpec4 = new TestSpec();
            TestSpec rssiSpec5 = new TestSpec();

            rssiSpec1.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            rssiSpec2.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            rssiSpec3.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            rssiSpec4.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            rssiSpec5.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // The index must match DownlinkPowersForMeasurements. For example, RssiSpec[0] holds
            // the limits for LTE_RSSI_-70, and -70 is the first downlink power. Reordering either
            // list pairs levels with the wrong limits.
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

            // There is one limit set per expected uplink power. Each key includes that power, so
            // "20.5dBm" belongs to the first entry, 20.5.
            powerSpec1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            powerSpec2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            powerSpec3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            powerSpec4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            powerSpec5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // The index must match UplinkExpectedPowers. TxPowerSpec[4] is checked against the -20
            // dBm level.
            parameters.TxPowerSpec = new TestSpec[5];
            parameters.TxPowerSpec[0] = powerSpec1;
            parameters.TxPowerSpec[1] = powerSpec2;
            parameters.TxPowerSpec[2] = powerSpec3;
            parameters.TxPowerSpec[3] = powerSpec4;
            parameters.TxPowerSpec[4] = powerSpec5;
            
		}
	}
}
