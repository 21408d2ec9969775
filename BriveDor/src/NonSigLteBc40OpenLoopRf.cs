/*
 * Builds the settings for a band 40 LTE TDD non-signaling open-loop test that measures RSSI and
 * transmit power on three channels at several power levels. The override replaces the inherited
 * parameters object with a new one and fills in the band, channel and radio settings. It then sets
 * up one stable-in-spec measurement process each for RSSI and TX power. Limits for each level are
 * looked up by a name built from that level's power value. Those per-level specs are then repeated
 * once per channel, so each spec array covers TotalChannels × levels entries.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;


namespace BriveDor
{
    public class NonSigLteBc40OpenLoopRf : NonSigLteBc38OpenLoopRf
    {
        #region Overrides
		/// <summary>
		/// Implementation of Template Methods from base class
		/// </summary>
		protected override void Lte_Set_Parameters(IDevice device)
		{
			// Each channel is read through GetDefault with a name and a fallback. The fallbacks
			// put low, mid and high at 38700, 39150 and 39600, with the same number for downlink
			// and uplink.
			int lowDownlinkChannel     = GetDefault(device, "Lte_Bc40_Low_Channel_Downlink",  38700);   
			int lowUplinkChannel       = GetDefault(device, "Lte_Bc40_Low_Channel_Uplink",    38700);
			int midDownlinkChannel     = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink",  39150);   
			int midUplinkChannel       = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink",    39150);
			int highDownlinkChannel    = GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);   
			int highUplinkChannel      = GetDefault(device, "Lte_Bc40_High_Channel_Uplink",   39600);

			// Set parameters.
			parameters                                        = new QualcommLteNonsignalingParameters();

			//Band and channel parameters
			parameters.Band                                   = RfBand.LTE_BC40;
            parameters.CaSccBand                              = RfBand.NONE;
            parameters.CaSccDownlinkChannel                   = 0xFFFF;           
            // The order is mid, low, high, and UplinkChannels below uses the same order, so index
            // n in both arrays names the same channel pair.
            parameters.DownlinkChannels                       = new ushort[] { Convert.ToUInt16(midDownlinkChannel), Convert.ToUInt16(lowDownlinkChannel), Convert.ToUInt16(highDownlinkChannel) };

			parameters.Bler95PctConfidenceState               = OnOffState.Off;
            parameters.BlerBlocksToMeasure                    = 700;
            parameters.CellId                                 = 1;
            parameters.DownlinkARBFile                        = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkPowerForConnection             = -65;
            parameters.EnableVfs                              = YesNoParameter.No;
            parameters.EstablishConnection                    = YesNoParameter.No;
            parameters.EvaluateAndLogResults                  = YesNoParameter.Yes;
            // Only the RSSI and TX power measurements are switched on; every other Measure flag in
            // this block is No.
            parameters.MeasureAclr                            = YesNoParameter.No;
            parameters.MeasureBler                            = YesNoParameter.No;
            parameters.MeasureEvm                             = YesNoParameter.No;
            parameters.MeasureFreqError                       = YesNoParameter.No;
            parameters.MeasureIqOriginOffset                  = YesNoParameter.No;
            parameters.MeasureRssi                            = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness                = YesNoParameter.No;
            parameters.MeasureThroughput                      = YesNoParameter.No;
            parameters.MeasureTxCurrent                       = YesNoParameter.No;
			parameters.MeasureTxPower                         = YesNoParameter.Yes;
            parameters.ReceiverPath                           = ReceiverPath.Main;
            parameters.SignalType                             = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration           = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection                    = YesNoParameter.No;
            parameters.TransmitterPath                        = TransmitterPath.Tx0;
			parameters.TriggerCurrent                         = 400;
            parameters.UplinkChannels                         = new ushort[] { Convert.ToUInt16(midUplinkChannel), Convert.ToUInt16(lowUplinkChannel), Convert.ToUInt16(highUplinkChannel) };
            parameters.UplinkDownlinkConfiguration            = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkPowerControlState                = OnOffState.Off;
            parameters.VfsConfigFile                          = "";
			parameters.EnableCalibration                      = YesNoParameter.No;

            // TX Power Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters txPowerMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();
            // RSSI Measurement Process parameters
            MeasureProcessing.MeasureProcessParameters rssiMeasurementParameters = new MeasureProcessing.MeasureProcessParameters();
            
            // Setup RSSI measurement process parameters
            rssiMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            // Compared with the TX power process below, RSSI allows a wider stability delta (1.0
            // against 0.4) and uses limits of -110 to -10 instead of -70 to 40. Both use three
            // readings, 0.1 resolution and a 5.0 timeout.
            rssiMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasurementParameters.HighLimit = -10;
            rssiMeasurementParameters.LowLimit = -110;
            rssiMeasurementParameters.ProcessName = "RSSI";
            rssiMeasurementParameters.ReadingsToMeetCriteria = 3;
            rssiMeasurementParameters.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasurementParameters.Resolution = 0.1;
            rssiMeasurementParameters.Timeout = 5.0;
            parameters.RssiMeasureProcess = rssiMeasurementParameters;
            
            txPowerMeasurementParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMeasurementParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasurementParameters.HighLimit = 40;
            txPowerMeasurementParameters.LowLimit = -70;
            txPowerMeasurementParameters.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasurementParameters.ReadingsToMeetCriteria = 3;
            txPowerMeasurementParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasurementParameters.Resolution = 0.1;
            txPowerMeasurementParameters.Timeout = 5.0;
            parameters.TxPowerMeasureProcess = txPowerMeasurementParameters;

            // rssiTestNumber sets how many power levels are tested and sizes every per-level
            // array; its fallback is 4. It must be between 0 and 5. A negative value throws when
            // the arrays are allocated, and a value above 5 runs past the five-entry power lists
            // below. With 0, every per-level array and spec array comes out empty.
            int rssiTestNumber = GetDefault(device, "Lte_Tdd_Number_Of_Downlink_Level_For_Rssi_Test", 4);
            parameters.UplinkActiveResourceBlockStartIndexes = new int[rssiTestNumber];
            parameters.UplinkBandwidths = new LteBandwidth[rssiTestNumber];
            parameters.UplinkModulations = new LteModulation[rssiTestNumber];
            parameters.UplinkTotalActiveResourceBlocksArray = new int[rssiTestNumber];
            double[] DownlinkPowersForMeasurementsList = new double[rssiTestNumber];
            TestSpec[] RssiTestSpecs = new TestSpec[rssiTestNumber];
            double[] UplinkExpectedPowersList = new double[rssiTestNumber];
            TestSpec[] TxPowerTestSpecs = new TestSpec[rssiTestNumber];

            // Every level uses the same uplink shape: 10 MHz, QPSK, and 12 resource blocks
            // starting at index 0.
            for (int j = 0; j < rssiTestNumber; j++)
            {
                parameters.UplinkActiveResourceBlockStartIndexes[j] = 0;
                parameters.UplinkBandwidths[j] = LteBandwidth.Bw10MHz;
                parameters.UplinkModulations[j] = LteModulation.QPSK;
                parameters.UplinkTotalActiveResourceBlocksArray[j] = Convert.ToInt32(12);
            }

            // This replaces the array allocated above with a fixed five-value list. Only the first
            // rssiTestNumber entries are read, so with the default of 4 the levels are -70, -57,
            // -50 and -38.
            DownlinkPowersForMeasurementsList = new double[] { -70, -57, -50, -38, -28 };

            for (int k = 0; k < rssiTestNumber; k++)
            {
                //Get LSL/USL for each band power 
                RssiTestSpecs[k] = new TestSpec();
                // The limit name is built from the power value, e.g. -70 gives "LTE_RSSI_-70".
                // double.ToString uses the current culture, which only matters for fractional
                // values.
                string strLteRssi = "LTE_RSSI_" + DownlinkPowersForMeasurementsList[k].ToString();
                // The arguments go upper limit first, then lower, the same order as the literal
                // AddLimits calls elsewhere, such as 25, 20.
                RssiTestSpecs[k].AddLimits(GetUSL(device, strLteRssi), GetLSL(device, strLteRssi));
            }
            
            parameters.RssiSpec = new TestSpec[parameters.TotalChannels * rssiTestNumber];

            for (int i = 0; i < (parameters.TotalChannels * rssiTestNumber); i++)
            {
                // The modulo repeats the per-level specs for each channel. With TotalChannels 3
                // and 4 levels the array has 12 entries, and entry 5 takes spec 5 % 4 = 1, the one
                // for -57.
                parameters.RssiSpec[i] = RssiTestSpecs[i % rssiTestNumber];
            }

            // This follows the same pattern as the downlink list: five values, of which only the
            // first rssiTestNumber are used. Level k therefore pairs downlink power k with
            // expected uplink power k.
            UplinkExpectedPowersList = new double[] { 20.5, 10, 5, -10, -20 };

            for (int l = 0; l < rssiTestNumber; l++)
            {
                //Get LSL/USL for each band power 
                TxPowerTestSpecs[l] = new TestSpec();
                // For 20.5 this gives "LTE_OPEN_LOOP_POWER_20.5dBm" under a culture that uses a
                // period as decimal separator. A comma-decimal culture would produce "20,5" and so
                // a different name.
                string strLteTxPower = "LTE_OPEN_LOOP_POWER_" + UplinkExpectedPowersList[l].ToString() + "dBm";
                TxPowerTestSpecs[l].AddLimits(GetUSL(device, strLteTxPower), GetLSL(device, strLteTxPower));
            }

            parameters.TxPowerSpec = new TestSpec[parameters.TotalChannels * rssiTestNumber];

            for (int i = 0; i < (parameters.TotalChannels * rssiTestNumber); i++)
            {
                // This uses the same channel-by-level repetition as RssiSpec, so RssiSpec[i] and
                // TxPowerSpec[i] refer to the same level.
                parameters.TxPowerSpec[i] = TxPowerTestSpecs[i % rssiTestNumber];
            }

            parameters.DownlinkPowersForMeasurements = new double[rssiTestNumber];
            parameters.UplinkExpectedPowers = new double[rssiTestNumber];

            // Only the first rssiTestNumber values of the five-entry lists are copied into the
            // parameters. This keeps these two arrays the same length as the other per-level
            // arrays.
            for (int i = 0; i < rssiTestNumber; i++)
            {
                parameters.DownlinkPowersForMeasurements[i] = DownlinkPowersForMeasurementsList[i];
                parameters.UplinkExpectedPowers[i] = UplinkExpectedPowersList[i];
            }
        }
        #endregion
    }
}
