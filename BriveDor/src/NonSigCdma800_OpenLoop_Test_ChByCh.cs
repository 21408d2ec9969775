/*
 * Runs an open-loop test on each configured transmit channel of the 800 band: a connection is
 * made, four downlink levels are applied, and at each level RSSI and transmit power are checked
 * against per-level limits read from configuration. TestRun creates the shared parameters object,
 * fills it through Cdma_Set_Common_Parameters and then through the overridable
 * Cdma_Set_Unique_Parameters, which sets the band and loads the channel lists, and then reuses it
 * for every channel, changing only Channels[0]. Each channel gets two attempts with a fresh
 * QualcommCdmaNonsignaling runner, and any channel failing both makes the whole result Failed.
 */
using System;
using System.Diagnostics;
using System.Web;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Open-loop test on the 800 band: four downlink levels per channel, checking received signal
    /// strength and open-loop transmit power at each level.
    /// </summary>
    public class NonSigCdma800_OpenLoop_Test_ChByCh : RfTest
    {
        /// <summary>
        /// Assigned at the start of TestRun and filled by both setup methods; it is null until
        /// then.
        /// </summary>
        protected QualcommCdmaNonsignalingParameters parameters;

        /// <summary>
        /// Filled by GetDefaultTxRxTestChannel in the unique setup; its length sets how many
        /// channels TestRun measures.
        /// </summary>
        protected int[] txTestChannels;
        /// <summary>
        /// Filled together with the transmit list but not read in this class.
        /// </summary>
        protected int[] rxTestChannels;

        /// <summary>
        /// Uses the runtime type's full name, so the 1900 subclass logs under its own name.
        /// </summary>
        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Same retry and result aggregation as the transmit quality test: two attempts per
        /// channel, Failure if any channel fails both.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // result holds the latest attempt's outcome, while ret starts Passed and only ever
            // becomes Failed.
            StepResult ret = StepResult.Passed, result = StepResult.Passed;

            // A new object on each run, so values from an earlier run do not carry over.
            parameters = new QualcommCdmaNonsignalingParameters();

            // Common setup allocates the arrays that the loop writes into; unique setup runs last,
            // so any value it writes replaces the common one, and the true passed for
            // isRunningCalibration is not read by either shown override.
            Cdma_Set_Common_Parameters(device);
            Cdma_Set_Unique_Parameters(device, true);

            // RF spectrum analyzer uses same RF path
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

            // With an empty channel list no measurement runs and Success is returned.
            for (int channel = 0; channel < txTestChannels.Length; channel++)
            {
                // Example: if attempt 0 throws and attempt 1 returns, result ends Passed and the
                // channel leaves ret unchanged.
                for (int retryN = 0; retryN < 2; retryN++)
                {
                    try
                    {
                        // Inside the try here, so a channel number outside 0 to 65535 counts as a
                        // failed attempt.
                        parameters.Channels[0] = Convert.ToUInt16(txTestChannels[channel]);
                        String computedPEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                        Moto.Log.Debug("ESN", "Computed pESN (from MEID): " + computedPEsn);
                        String readpESN = cache.Read<string>("readpESN", "00000000");
                        Moto.Log.Debug("ESN", "Read pESN (from unit): " + readpESN);
                        //It means there is no read pesn from DUT, using the computed one.
                        if (readpESN.Equals("00000000"))
                            readpESN = computedPEsn;

                        // A fresh runner per attempt, built on the shared parameters object.
                        QualcommCdmaNonsignaling qcn = new QualcommCdmaNonsignaling(parameters);
                        qcn.SetCalTable(rfCalTable);
                        qcn.SetTestSet(testSet);
                        qcn.SetModel(device.Model);
                        qcn.SetESN(readpESN);
                        qcn.SetLog(Moto.Log);
                        qcn.SetDevice(device);
                        qcn.SetRfTest(this);
                        // The attempt passes only if Execute returns without throwing.
                        qcn.Execute();
                        result = StepResult.Passed;
                    }
                    catch (Exception ex)
                    {
                        Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                        result = StepResult.Failed;
                        // Attempt 0 logs a retry message and attempt 1 logs the final failure.
                        if (retryN < 1)
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.Channels[0]},Rx Channel {parameters.Channels[0]} fail, retry************************");
                        }
                        else
                        {
                            Moto.Log.Debug(TAG, $"************************Test For Tx Channel {parameters.Channels[0]},Rx Channel {parameters.Channels[0]} retry 2 times still fail.************************");
                        }
                        // After the second attempt this ends the loop with result still Failed.
                        continue;
                    }
                    //break out the loop, if come to here.
                    break;
                }

                // Once a channel has failed, later passing channels cannot turn ret back to
                // Passed.
                if (result != StepResult.Passed)
                    ret = result;
            }

            return ret;
        }

        /// <summary>
        /// Set common parameters
        /// </summary>
        /// <param name="device"></param>
        protected virtual void Cdma_Set_Common_Parameters(IDevice device)
        {
            parameters.AwgnState = OnOffState.Off;
            // One slot, overwritten by TestRun for each channel.
            parameters.Channels = new ushort[1];
            // Level used to set up the connection before the four measurement levels are applied.
            parameters.DownlinkPowerForConnection = -70.0;
            // Four levels, from strongest to weakest; the RssiSpec and TxPowerSpec arrays below
            // are indexed in this same order.
            parameters.DownlinkPowersForMeasurements = new double[4];
            parameters.DownlinkPowersForMeasurements[0] = -45.0;
            parameters.DownlinkPowersForMeasurements[1] = -65.0;
            parameters.DownlinkPowersForMeasurements[2] = -85.0;
            parameters.DownlinkPowersForMeasurements[3] = -95.0;
            parameters.EnableVfs = YesNoParameter.No;
            // Together with TerminateConnection Yes below, each channel run sets up and ends its
            // own connection.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Fixed at 24.0 here rather than read from configuration as in the transmit quality
            // test.
            parameters.ExpectedUplinkPower = 24.0;
            // FER and SER settings are filled in although neither is measured here.
            parameters.Fer95PctConfidenceState = OnOffState.On;
            parameters.FerFramesToMeasure = 1000;
            parameters.OcnsWalshCode = 53;
            parameters.PagingChLevel = -12.0;
            parameters.PilotChLevel = -7.0;
            parameters.SyncChLevel = -16.0;
            parameters.TrafficChLevel = -15.6;
            parameters.TrafficChWalshCode = 10;
            parameters.MeasureCodeDomainPower = YesNoParameter.No;
            parameters.MeasureFer = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            // Only RSSI and transmit power are measured.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSer = YesNoParameter.No;
            parameters.MeasureSplatter = YesNoParameter.No;
            parameters.MeasureTimeError = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.MeasureWaveformQuality = YesNoParameter.No;
            parameters.RadioConfiguration = CdmaRadioConfiguration.RC1;
            parameters.ReceiverPath = ReceiverPath.Main;
            // Enum.Parse throws if the configured name is not valid; this runs before the loop, so
            // the exception leaves TestRun without any channel being measured.
            parameters.ReceiverPathControl =
                (ReceiverPathControlType)
                    Enum.Parse(typeof (ReceiverPathControlType),
                        GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parameters.Ser95PctConfidenceState = OnOffState.On;
            parameters.SerFramesToMeasure = 1000;
            parameters.TerminateConnection = YesNoParameter.Yes;
            // Holds uplink power control fixed and turns reverse power control off, so transmit
            // power follows only the open-loop setting.
            parameters.UplinkPowerControl = PowerControlBitsPattern.Upper;
            parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
            parameters.ReversePowerControlState = OnOffState.Off;
            parameters.EnableCalibration = YesNoParameter.No;
            // Default of 0.2 seconds when the key is not configured.
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0.2");
            parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);


            MeasureProcessing.MeasureProcessParameters txPowerParameters = new MeasureProcessing.MeasureProcessParameters();
            txPowerParameters.HighLimit = 40.0;
            txPowerParameters.LowLimit = -70.0;
            // StableInSpec also needs readings inside the 40.0 to -70.0 window, not just stable
            // ones.
            txPowerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            // Same name as the prefix of the OPEN_LOOP_POWER limit keys below.
            txPowerParameters.ProcessName = "OPEN_LOOP_POWER";
            txPowerParameters.ReadingsToMeetCriteria = 3;
            txPowerParameters.Resolution = 0.1;
            // A stability delta of 0.3, tighter than the 0.4 used for transmit power in the
            // transmit quality test.
            txPowerParameters.StabilityMaxDeltaAllowed = 0.3;
            txPowerParameters.Timeout = 5.0;
            txPowerParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            MeasureProcessing.MeasureProcessParameters rssiParameters = new MeasureProcessing.MeasureProcessParameters();
            // Raw RSSI readings from -110 to -10 are accepted; the per-level limits are checked
            // separately.
            rssiParameters.HighLimit = -10.0;
            rssiParameters.LowLimit = -110.0;
            // Readings must be stable and inside the -110 to -10 window.
            rssiParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParameters.ProcessName = "RSSI";
            rssiParameters.ReadingsToMeetCriteria = 3;
            rssiParameters.Resolution = 0.1;
            rssiParameters.StabilityMaxDeltaAllowed = 0.5;
            rssiParameters.Timeout = 5.0;
            rssiParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            // Only two processes are attached, one for each measured quantity.
            parameters.TxPowerMeasureProcess = txPowerParameters;
            parameters.RssiMeasureProcess = rssiParameters;

            TestSpec rssiSpecN45 = new TestSpec();
            TestSpec rssiSpecN65 = new TestSpec();
            TestSpec rssiSpecN85 = new TestSpec();
            TestSpec rssiSpecN95 = new TestSpec();
            TestSpec serSpec = new TestSpec();
            // Limit names are tied to the downlink levels: index 0 is -45, index 3 is -95.
            rssiSpecN45.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
            rssiSpecN65.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
            rssiSpecN85.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
            rssiSpecN95.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));
            // Four entries, one for each downlink level, so the length must match
            // DownlinkPowersForMeasurements.
            parameters.RssiSpec = new TestSpec[4];
            parameters.RssiSpec[0] = rssiSpecN45;
            parameters.RssiSpec[1] = rssiSpecN65;
            parameters.RssiSpec[2] = rssiSpecN85;
            parameters.RssiSpec[3] = rssiSpecN95;

            // Index i applies to downlink level i, so -45 pairs with -28 dBm and -95 with 22 dBm;
            // reordering either list breaks the pairing.
            TestSpec txPowerSpecN28 = new TestSpec();
            TestSpec txPowerSpecN8 = new TestSpec();
            TestSpec txPowerSpec12 = new TestSpec();
            TestSpec txPowerSpec22 = new TestSpec();
            // Created but never assigned, like serSpec above, since SER is not measured here.
            TestSpec serSpec1 = new TestSpec();
            // Each limit pair is read by key, upper first and lower second, as AddLimits takes
            // them.
            txPowerSpecN28.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-28dBm"), GetLSL(device, "OPEN_LOOP_POWER_-28dBm"));
            txPowerSpecN8.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-8dBm"), GetLSL(device, "OPEN_LOOP_POWER_-8dBm"));
            txPowerSpec12.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_12dBm"), GetLSL(device, "OPEN_LOOP_POWER_12dBm"));
            txPowerSpec22.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_22dBm"), GetLSL(device, "OPEN_LOOP_POWER_22dBm"));
            // Four entries in the same order as the downlink levels.
            parameters.TxPowerSpec = new TestSpec[4];
            parameters.TxPowerSpec[0] = txPowerSpecN28;
            parameters.TxPowerSpec[1] = txPowerSpecN8;
            parameters.TxPowerSpec[2] = txPowerSpec12;
            parameters.TxPowerSpec[3] = txPowerSpec22;
        }

        /// <summary>
        /// Sets unique parameters for band
        /// </summary>
        /// <param name="device"></param>
        /// <param name="isRunningCalibration"></param>
        protected virtual void Cdma_Set_Unique_Parameters(IDevice device, bool isRunningCalibration)
        {
            // Band 0 here; the 1900 subclass replaces this with CELLULAR_BC2 and loads that band's
            // channel list.
            parameters.Band = RfBand.CELLULAR_BC0;
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
