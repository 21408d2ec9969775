/*
 * Builds the non-signaling LTE band class 3 open-loop test setup by overriding Lte_Set_Parameters
 * from NonSigLteBc04OpenLoopMidRf and pointing the inherited parameters field at a new
 * QualcommLteNonsignalingParameters. Channel numbers come per device from GetDefault. Powers,
 * bandwidths, modulations and resource-block counts are fixed five-entry arrays. Only RSSI and
 * transmit power are switched on, each with its own measurement process and its own limits, which
 * GetUSL and GetLSL look up per device by key. Each spec array holds fifteen entries: the five
 * per-level specs repeated three times, once for each channel.
 */
using System;
using ZendaZa;
using MotoCfc;


namespace BriveDor
{
    public class NonSigLteBc03OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// The method builds a fresh parameters object instead of editing one, so whatever
        /// parameters referred to before this call is no longer reachable through the field
        /// afterward.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is read with GetDefault, with the literal as the default argument. The
            // defaults keep every uplink channel 18000 above its downlink, for example low 1250
            // with 19250 and mid 1575 with 19575, so overriding only one side of a pair breaks
            // that offset.
            int Lte_Bc03_Low_Channel_Downlink = GetDefault(device, "Lte_Bc03_Low_Channel_Downlink", 1250);
            int Lte_Bc03_Low_Channel_Uplink = GetDefault(device, "Lte_Bc03_Low_Channel_Uplink", 19250);
            int Lte_Bc03_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc03_Mid_Channel_Downlink", 1575);
            int Lte_Bc03_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc03_Mid_Channel_Uplink", 19575);
            int Lte_Bc03_High_Channel_Downlink = GetDefault(device, "Lte_Bc03_High_Channel_Downlink", 1900);
            int Lte_Bc03_High_Channel_Uplink = GetDefault(device, "Lte_Bc03_High_Channel_Uplink", 19900);
            // Everything below writes into this new instance, while the lines above only compute
            // locals.
            parameters = new QualcommLteNonsignalingParameters();
            
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            // 65535 is the largest ushort value and is set together with a CaSccBand of NONE.
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The order is mid, low, high, and UplinkChannels uses the same order, so index i in
            // both arrays names the same channel pair. Convert.ToUInt16 throws OverflowException
            // for a configured value below 0 or above 65535.
            parameters.DownlinkChannels = new ushort[] {
                 Convert.ToUInt16(Lte_Bc03_Mid_Channel_Downlink),
                 Convert.ToUInt16(Lte_Bc03_Low_Channel_Downlink),
                 Convert.ToUInt16(Lte_Bc03_High_Channel_Downlink)};
            parameters.DownlinkPowerForConnection = -65;
            // These five downlink levels follow the same order as the LTE_RSSI_ spec keys below,
            // from -70 through -28. The five-entry uplink arrays further down line up with them by
            // index.
            parameters.DownlinkPowersForMeasurements = new double[] { -70, -57, -50, -38, -28 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // RSSI and transmit power are the only measurements enabled, so only the RSSI and Tx
            // power processes and specs are filled in below.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Each five-entry uplink array has one entry per level: every entry is 10 MHz, QPSK
            // and 50 blocks starting at index 0, matching the 10MHz_50RB downlink ARB file named
            // above.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0, 0, 0, 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                                                                        Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                                                                        Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                                                                        Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                                                                        Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz};
            // With the defaults, this array becomes 19575, 19250, 19900, which is the same mid,
            // low, high order as DownlinkChannels.
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_Bc03_Mid_Channel_Uplink),
                                                               Convert.ToUInt16(Lte_Bc03_Low_Channel_Uplink),
                                                               Convert.ToUInt16(Lte_Bc03_High_Channel_Uplink)};
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The expected powers 20.5, 10, 5, -10 and -20 match, index for index, the
            // LTE_OPEN_LOOP_POWER_ keys used for the TxPowerSpec entries.
            parameters.UplinkExpectedPowers = new double[] {Convert.ToDouble(20.5), 
                                                            Convert.ToDouble(10),
                                                            Convert.ToDouble(5),
                                                            Convert.ToDouble(-10),
                                                            Convert.ToDouble(-20)};
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
                                                                    Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
                                                                    Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
                                                                    Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK,
                                                                    Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK};
            // Uplink power control is Off in this setup, while the expected powers above step down
            // from 20.5 to -20.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();

            //Tx Power Measurement
            txPowerMeasureProcess.HighLimit = 40;
            // Tx power readings are bounded to -70..40, using StableInSpec, three readings, 0.1
            // resolution, a 0.4 stability delta and a timeout of 5. These bounds are separate from
            // the per-level TxPowerSpec limits set further down.
            txPowerMeasureProcess.LowLimit = -70;
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 5;

            //RSSI Measurement
            rssiMeasureProcess.HighLimit= -10;
            // The RSSI bounds of -110..-10 enclose all five downlink levels from -70 to -28. The
            // RSSI stability delta of 1 is looser than the 0.4 used for Tx power.
            rssiMeasureProcess.LowLimit= -110;
            rssiMeasureProcess.MeasureCriteria= MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType= MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria=3;
            rssiMeasureProcess.Resolution= 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed= 1;
            rssiMeasureProcess.Timeout= 5;

            // Both process objects are stored by reference, so any change to these locals after
            // this point would still reach parameters.
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;
                      
            //RSSI Spec 
            TestSpec tempRssiSpec1 = new TestSpec();
            TestSpec tempRssiSpec2 = new TestSpec();
            TestSpec tempRssiSpec3 = new TestSpec();
            TestSpec tempRssiSpec4 = new TestSpec();
            TestSpec tempRssiSpec5 = new TestSpec();


            // Limits are looked up per device by key. GetUSL is passed first because AddLimits
            // takes the upper limit before the lower, as the fixed pair (25.0, 20.0) in the Tx
            // quality setup shows.
            tempRssiSpec1.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            tempRssiSpec2.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            tempRssiSpec3.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            tempRssiSpec4.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            tempRssiSpec5.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // The fifteen entries form three blocks of the same five TestSpec instances, matching
            // three channels times five levels; for example, entry 7 is tempRssiSpec3, the -50
            // level in the second block. Because the instances are shared, changing one spec
            // object changes it in all three blocks.
            parameters.RssiSpec = new TestSpec[] { tempRssiSpec1, tempRssiSpec2, tempRssiSpec3, tempRssiSpec4, tempRssiSpec5,
                                                   tempRssiSpec1, tempRssiSpec2, tempRssiSpec3, tempRssiSpec4, tempRssiSpec5,
                                                   tempRssiSpec1, tempRssiSpec2, tempRssiSpec3, tempRssiSpec4, tempRssiSpec5};


            //TxPower Spec 
            TestSpec tempLte20_5Spec = new TestSpec();
            TestSpec tempLte10_0Spec = new TestSpec();
            TestSpec tempLte5_0Spec = new TestSpec();
            TestSpec tempLteNeg10_0Spec = new TestSpec();
            TestSpec tempLteNeg20_0Spec = new TestSpec();

            // The keys follow the expected powers above. Only 20.5 carries a decimal part in its
            // key text, so a changed level must match the configured key exactly.
            tempLte20_5Spec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            tempLte10_0Spec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            tempLte5_0Spec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            tempLteNeg10_0Spec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            tempLteNeg20_0Spec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            // This uses the same layout as RssiSpec: 15 entries, which is 3 repeats of the 5
            // shared specs in power order from 20.5 down to -20.
            parameters.TxPowerSpec = new TestSpec[] { tempLte20_5Spec, tempLte10_0Spec, tempLte5_0Spec, tempLteNeg10_0Spec, tempLteNeg20_0Spec,
                                                      tempLte20_5Spec, tempLte10_0Spec, tempLte5_0Spec, tempLteNeg10_0Spec, tempLteNeg20_0Spec,
                                                      tempLte20_5Spec, tempLte10_0Spec, tempLte5_0Spec, tempLteNeg10_0Spec, tempLteNeg20_0Spec};
        }
    }
}
