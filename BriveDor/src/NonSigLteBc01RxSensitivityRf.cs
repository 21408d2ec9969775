/*
 * Builds the parameter set for a non-signaling LTE run that measures only BLER, on three
 * downlink/uplink channel pairs. Lte_Set_Parameters first reads six channel numbers through
 * GetDefault. It then replaces the shared parameters field with a new
 * QualcommLteNonsignalingParameters, sets the radio configuration and the measurement switches,
 * and attaches measure-process settings and TestSpec limit windows for Tx power, ACLR, EVM, BLER
 * and RSSI. The downlink measurement level comes from a device key built from the band's name, so
 * the band has to be set before that level is read.
 */
using System;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Declares only Lte_Set_Parameters, so all other behaviour comes from
    /// NonSigLteBc04RxSensitivityMidRf.
    /// </summary>
    public class NonSigLteBc01RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        /// <summary>
        /// Each call assigns a new object to parameters, so nothing set by an earlier call carries
        /// over. Any property not assigned below keeps whatever the
        /// QualcommLteNonsignalingParameters constructor gives it.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region Channel Frequencies
            // The numeric third arguments are the per-key defaults. In each pair the uplink
            // default is the downlink default plus 18000: 50 gives 18050, 300 gives 18300 and 550
            // gives 18550.
            int dlLow = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
            int ulLow = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
            int dlMid = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
            int ulMid = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
            int dlHigh = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
            int ulHigh = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);
            #endregion

            // Everything from here on writes into this new instance, so these assignments must
            // come after it is created.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (RfBand) 15;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are stored high, mid, low, and index i here pairs with index i of
            // UplinkChannels. With the defaults, index 0 is downlink 550 with uplink 18550.
            // Convert.ToUInt16 throws OverflowException if a device value is negative or above
            // 65535.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(dlHigh);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(dlMid);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(dlLow);
            parameters.DownlinkPowerForConnection = -65.0;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The key is built from Band.ToString(), so Band must already be assigned; changing
            // Band changes which key is read. Only one measurement level is stored, and its
            // default is passed as the string "-94.0".
            parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, String.Format("LTE_{0}_DownlinkPowerForBerMeasurements", parameters.Band.ToString()), "-94.0");
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only measurement switched on. EstablishConnection and
            // TerminateConnection are both No, so this setup neither opens nor closes the
            // connection.
            parameters.MeasureBler = YesNoParameter.Yes;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = (SignalType) 7;
            parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration) 4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = (LteBandwidth) 10;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(ulHigh);
            parameters.UplinkChannels[1] = Convert.ToUInt16(ulMid);
            parameters.UplinkChannels[2] = Convert.ToUInt16(ulLow);
            parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration) 1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = (LteModulation) 1;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // Tx power process: three readings within a 0.4 delta at 0.1 resolution, averaged,
            // with a timeout of 20.
            MeasureProcessParameters txPowerMeasureProcess= new MeasureProcessParameters();
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = (Double)0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = (Double)0.4;
            txPowerMeasureProcess.Timeout = 20;
            txPowerMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

                // AddLimits takes the upper bound first: 23 + 2 = 25 and 23 − 3 = 20, so the Tx
                // power window is 20 to 25.
                TestSpec ts = new TestSpec();
                double limit = 23;
                double upperlimitoffset = 2;
                double lowerlimitoffset = 3;
                ts.AddLimits(Convert.ToDouble(limit + upperlimitoffset), Convert.ToDouble(limit - lowerlimitoffset));
                parameters.TxPowerSpec = new TestSpec[1];
                parameters.TxPowerSpec[0] = ts;

            // ACLR process: a single reading is enough, the last one is returned, and the
            // stability delta is 0.
            MeasureProcessParameters alcrMeasureProcess = new MeasureProcessParameters();
            alcrMeasureProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            alcrMeasureProcess.MeasureReturnType = MeasureReturnType.LastOne;
            alcrMeasureProcess.ProcessName = "ACLR";
            alcrMeasureProcess.ReadingsToMeetCriteria = 1;
            alcrMeasureProcess.Resolution = (Double)0.1;
            alcrMeasureProcess.StabilityMaxDeltaAllowed = (Double)0;
            alcrMeasureProcess.Timeout = 20;
            alcrMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = alcrMeasureProcess;

            // Each of the six ACLR windows has a lower bound of −100. The upper bounds are −33 for
            // both EUTRA1 sides, −36 for both UTRA1 sides, −39 for lower UTRA2 and −36 for upper
            // UTRA2.
            TestSpec tslower1 = new TestSpec();
            tslower1.AddLimits((Double)(-33), (Double)(-100));
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = tslower1;

            TestSpec tslower2 = new TestSpec();
            tslower2.AddLimits((Double)(-36), (Double)(-100));
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = tslower2;

            TestSpec tslower3 = new TestSpec();
            tslower3.AddLimits((Double)(-39), (Double)(-100));
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = tslower3;

            TestSpec tsupper1 = new TestSpec();
            tsupper1.AddLimits((Double)(-33), (Double)(-100));
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = tsupper1;

            TestSpec tsupper2 = new TestSpec();
            tsupper2.AddLimits((Double)(-36), (Double)(-100));
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = tsupper2;

            TestSpec tsupper3 = new TestSpec();
            tsupper3.AddLimits((Double)(-36), (Double)(-100));
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = tsupper3;

            // EVM process: two readings within a delta of 3, averaged, with a timeout of 20.
            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = (Double)0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = (Double)3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            // The EVM window runs from 0 up to 12.5.
            TestSpec tsevm= new TestSpec();
            tsevm.AddLimits(Convert.ToDouble(12.5), Convert.ToDouble(0));
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = tsevm;

            // BLER must fall between 0 and 5, measured over the 700 blocks set in
            // BlerBlocksToMeasure.
            TestSpec tsbler = new TestSpec();
            tsbler.AddLimits(Convert.ToDouble(5), Convert.ToDouble(0));
            parameters.BlerSpec = new TestSpec[1];
            parameters.BlerSpec[0] = tsbler;

            // The −110 to −10 range on this process is separate from the −73 to −67 pass window
            // that RssiSpec gets below.
            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = (Double)0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = (Double)1;
            rssiMeasureProcess.Timeout = 5;
            rssiMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            TestSpec tsrssi= new TestSpec();
            // RSSI passes only between −73 and −67.
            tsrssi.AddLimits(Convert.ToDouble(-67), Convert.ToDouble(-73));
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = tsrssi;

        }
    }
}
