/*
 * Measures radiated LTE transmit power for each configured uplink channel. Each reading is either
 * checked against limits or, during calibration, turned into a stored path-loss factor. TestRun
 * must call the virtual SetSpecialParameters first, because it fills txTestChannels and the band
 * settings that the channel loop reads. For each channel, TestRun rewrites the shared parameters
 * field, runs a QualcommRadiatedTxFtmRfVerify against the cached power meter and passes the
 * reading to ProcessReadings. The band 8 subclass overrides only SetSpecialParameters.
 */
using ZendaZa;
using System;
using System.Collections.Generic;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using System.IO.Ports;
using PnPDeviceManagement;
using testapplication;
using QualcommCommands;
using static QualcommCommands.RecommendedRadioAllocation;
using System.Linq;

namespace BriveDor
{

    public class QC_LTE_BC03_RADIATED_TX_QUALITY : RfTest
    {
        private QualcommRadiatedTxFtmRfVerifyParameters parameters;
        /// <summary>
        /// Filled by SetSpecialParameters. If it is empty, the loop does nothing and the step
        /// returns Passed.
        /// </summary>
        protected int[] txTestChannels;

        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Only a non-passing channel or an exception overwrites this, and a later passing
            // channel never resets it. For channels [A, B] where A fails and B passes, the step
            // returns A's result.
            StepResult result = StepResult.Passed;
            Testapplication_NSFT testapp = new Testapplication_NSFT();
            parameters = new QualcommRadiatedTxFtmRfVerifyParameters();

            SetSpecialParameters(parameters, device);

            for (int i = 0; i < txTestChannels.Length; i++)
            {
                StepResult tmpResult = default(StepResult);

                MeasureProcessing.MeasureProcessParameters temp;
                temp = default(MeasureProcessing.MeasureProcessParameters);
                temp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                temp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                temp.ProcessName = "TX_POWER";
                temp.ReadingsToMeetCriteria = 5;
                temp.Resolution = 0.1;
                temp.StabilityMaxDeltaAllowed = 0.5;
                temp.Timeout = 5;

                temp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                // The measurement process gets no limits of its own. The verdict comes from the
                // LTE_TX_POWER limits in MeasuredPower and ProcessReadings.
                temp.HighLimit = double .NaN;
                temp.LowLimit = double .NaN;

                parameters.MeasureProcessTxPower = temp;
                parameters.ActiveResourceBlockStartIndex = 0;
                parameters.AntennaPath = (FtmRfTestCommand.AntennaPathType)(-999);
                parameters.Channel = txTestChannels[i];
                parameters.DisableModule = YesNoParameter.Yes;
                parameters.MeasFirstOffCurrent = YesNoParameter.No;
                parameters.MeasModuleDrain = YesNoParameter.No;
                parameters.MeasTxOffCurrent = YesNoParameter.No;
                parameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                parameters.NumberOfActiveResourceBlocks = 50;
                parameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                parameters.LteSignalWaveform = FtmRfTestCommand.LteTxWaveformType.PUSCH;

                // Setting version to HERCULES by default
                parameters.FTM_RF_VERIFICATION_VERSION = GetDefaultString(device, "FTM_RF_VERIFICATION_VERSION", "HERCULES");

                TestSpec tempTXSpec = new TestSpec();
                // Upper limit first, then lower, both read from the device's LTE_TX_POWER spec.
                tempTXSpec.AddLimits(GetUSL(device, "LTE_TX_POWER"), GetLSL(device, "LTE_TX_POWER"));
                parameters.MeasuredPower = tempTXSpec;

                // An exception anywhere in this block, from the pESN conversion through
                // ProcessReadings, marks the step Failed, but the loop still moves on to the next
                // channel.
                try
                {
                    // Converting to pESN
                    string pESN = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pESN)); // Logging computed pESN

                    // Reading pESN from Unit
                    string readpESN = cache.Read<string>("readpESN", "00000000");

                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));  // Logging read pESN 

                    // If pESN is from MPM file use it, otherwise use computed one
                    if (readpESN.Equals("00000000"))
                    {
                        readpESN = pESN;
                    }

                    QualcommRadiatedTxFtmRfVerify txTest = new QualcommRadiatedTxFtmRfVerify(parameters);
                    
                    // The cached power meter, cal table, model, port and interface type are all
                    // set on the verify run before Execute is called.
                    txTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));

                    txTest.SetCalTable(rfCalTable);

                    txTest.SetModel(device.Model);
                    txTest.SetPortNumber(device.PortNumber);
                    txTest.SetInterfaceType(deviceInterfaceType);
                    powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");

                    txTest.Execute();

                    // Calibration mode is read from the cache for every channel. The value judged
                    // is the power reading left by Execute.
                    tmpResult = ProcessReadings(parameters, txTest.powerReading, device, testapp.IsRunningCalibration(cache));
                    if (tmpResult != StepResult.Passed)
                    {
                        result = tmpResult;
                    }
                }
                catch (Exception e)
                {
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    result = StepResult.Failed;
                }

            }

            return result;
        }

        protected virtual void SetSpecialParameters(QualcommRadiatedTxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                // If the channel list can't be read from the device defaults, an error is logged
                // and the single channel 19575 is used instead.
                GetDefault(device, "Lte_Bc03_Uplink_TestChannels", out txTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 19575 };
            }

            parameters.Signal = SignalType.LTE_FDD;
            parameters.Band = RfBand.LTE_BC3;
            string specLimitSuffix = "LTE_TxTest_ExpectedPower";
            // Expected power comes from the device default LTE_TxTest_ExpectedPower and falls back
            // to "23".
            parameters.ExpectedTxPower = GetDefault(device, specLimitSuffix, "23");

        }

        /// <summary>
        /// In test mode, returns the CheckLimits verdict for the reading. In calibration mode, it
        /// derives and stores a new uplink cal factor instead and returns Passed.
        /// </summary>
        protected virtual StepResult ProcessReadings(QualcommRadiatedTxFtmRfVerifyParameters parameters, double testValue, IDevice device, bool isRunningCalibration)
        {
            StepResult tmpResult = StepResult.Failed;

            if (isRunningCalibration)
            {
                double lim_Hi, lim_Lo;

                lim_Lo = GetLSL(device, "LTE_TX_POWER");
                lim_Hi = GetUSL(device, "LTE_TX_POWER");

                // Calibration aims at the midpoint of the power limits. With LSL 21 and USL 25 the
                // target is 23.
                double calTarget = (((lim_Hi - lim_Lo) / 2) + lim_Lo);

                double pathloss = -99.9;
                double origCalValue = -99.9;

                List<string> tempList = new List<string>();
                // Takes the first cal entry for this model, band, uplink direction and channel,
                // with no path filter. Its second comma-separated field is parsed as the current
                // factor, and a non-numeric field throws FormatException, which fails the step in
                // TestRun.
                string temp = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.LTE_FDD.ToString(),
                    parameters.Band.ToString(), RfDirection.Uplink, parameters.Channel.ToString(), null)[0];

                origCalValue = Convert.ToDouble(temp.Split(',')[1]);

                Moto.Log.Debug(TAG, "Original Cal Factor = " + origCalValue);
                Moto.Log.Debug(TAG, "TX measurement = " + testValue);

                // Shifts the old factor by how far the reading missed the target. An old factor of
                // 30, a target of 23 and a reading of 22 give 30 - (23 - 22) = 29.
                pathloss = origCalValue - (calTarget - testValue);

                Moto.Log.Debug(TAG, "Calibration Target = " + calTarget);
                Moto.Log.Debug(TAG, "Calculated loss = " + pathloss);

                // The new factor is checked against the cal table's allowed minimum and maximum,
                // under a name built from band, Uplink and channel.
                CheckLimits(device, string.Format("Pathloss_For_{0}_{1}_{2}", parameters.Band.ToString(), RfDirection.Uplink.ToString(), parameters.Channel.ToString()), pathloss, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR);

                // Stores a comma-separated record of model, band, Uplink, channel, the new
                // pathloss and the table's default DUT TX path.
                rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Uplink," + parameters.Channel + "," + pathloss + "," + rfCalTable.DefaultDutTxPath);

                tmpResult = StepResult.Passed;
            }
            else
            {
                string specLimitSuffix = "LTE_TX_POWER";

                // In test mode, the reading is checked against the LTE_TX_POWER limits for this
                // band and channel.
                tmpResult = CheckLimits(device, specLimitSuffix, parameters.Band.ToString(), parameters.Channel.ToString(), testValue);

                Moto.Log.Debug(TAG, string.Format("Band {0},Channel {1},{2} test value {3} ", parameters.Band, parameters.Channel,
                    specLimitSuffix, testValue));
            }

            return tmpResult;
        } 
    }

    /// <summary>
    /// Band 8 variant. It reuses the whole measurement and judging flow and changes only the
    /// channel key, the fallback channel 21625 and the band.
    /// </summary>
    public class QC_LTE_BC08_RADIATED_TX_QUALITY : QC_LTE_BC03_RADIATED_TX_QUALITY
    {
        protected override void SetSpecialParameters(QualcommRadiatedTxFtmRfVerifyParameters parameters, IDevice device)
        {
            try
            {
                GetDefault(device, "Lte_Bc08_Uplink_TestChannels", out txTestChannels);
            }
            catch (Exception)
            {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                txTestChannels = new int[] { 21625 };
            }

            parameters.Signal = SignalType.LTE_FDD;
            parameters.Band = RfBand.LTE_BC8;
            string specLimitSuffix = "LTE_TxTest_ExpectedPower";
            parameters.ExpectedTxPower = GetDefault(device, specLimitSuffix, "23");
        }
    }
}
