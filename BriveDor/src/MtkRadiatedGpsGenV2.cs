using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Threading;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using CSharpMtkMeta;
using MeasureProcessing;
using testapplication;

using static BriveDor.Testapplication_NSFT;
namespace BriveDor
{
    public class MtkRadiatedGpsGenV2 : RadiatedRx
    {
        protected new MtkRadiatedGpsGenV2Parameters parameters;

        // Descriptive name of this class used in traces and exceptions.
        private string TAG { get { return GetType().FullName; } }

        // SWCA data attributes
        public double freqOffset = double.NaN;
        public long PgaGain = Int64.MinValue;

        // We need to set up the receiver and then wait at least 500ms before
        // taking C/N measurements.
        private Stopwatch EnterGpsVerifyModeTimer = null;
        private string EnterGpsVerifyModeTimerLookupKey;

        public MtkRadiatedGpsGenV2(MtkRadiatedGpsGenV2Parameters inputParameters)
            : base(inputParameters)
        {
            this.parameters = inputParameters;

            EnterGpsVerifyModeTimerLookupKey =
                String.Format("EnterGpsVerifyModeTimer_{0}", Testapplication.UnitTrackId);
        }

        // custom MTK - set up the receiver and then wait at least 500ms before making 
        // measurements.
        public override void SetupDeviceReceiver()
        {
            // If the receiver was already enabled, then the timer was set
            // at the time.
            // Retrieve it from the DataBank if the local object is null.
            if (EnterGpsVerifyModeTimer == null)
            {
                object timerAsObject = null;

                // The timer is shared through the global data bank under a key tied to the unit
                // track id, so a new instance for the same unit can still find the time set by
                // EnableModule.
                if (Testapplication.GlobalDataBank.TryGetValue(EnterGpsVerifyModeTimerLookupKey, out timerAsObject))
                {
                    EnterGpsVerifyModeTimer = timerAsObject as Stopwatch;
                }
            }

            if (EnterGpsVerifyModeTimer != null)
            {
                // Time still owed before C/N can be measured: a timer that has run 180 ms gives a
                // 320 ms wait, and one that has passed 500 ms gives no wait.
                int waitTime = 500 - (int)EnterGpsVerifyModeTimer.ElapsedMilliseconds;

                if (waitTime > 0)
                {
                    WaitMonitor.Wait(waitTime,
                        "Wait while DUT is entering GPS RF verify mode " +
                        "before setting up GPS signal and measuring C/N.");
                }
            }
            else
            {
                // If we ever get here, we'll blindly enable the module and then
                // wait for at least 500ms before making measurements..
                Log("GPS",
                   "Unit needs to enter GPS RF verify mode before setting up receiver " +
                   "and running GPS measurement.", TraceEventType.Critical);

                // With no recorded start time, the module is opened here; that starts a fresh
                // timer, and no wait takes place in this call.
                EnableModule();
            }
        }

        // InitRfGenerator() code copied from Torlalio::MtkRadiatedGpsGen
        public override void InitRfGenerator()
        {
            try
            {
                RfSignalGenerator.IRfSignalGeneratorSetSignalType(parameters.Signal.ToString());

                // Placeholder only; LoadCalFactorForCurrentChannel always overwrites it or throws.
                double calFactor = double.MinValue;

                // Load calFactor for current channel
                LoadCalFactorForCurrentChannel(
                            SignalType.GSM, parameters.Band.ToString(), parameters.Channel.ToString(),
                                                              ZendaZa.RfDirection.Downlink, ref calFactor);

                // set cal file and calFactor
                RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(),
                                            parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, calFactor);

                RfSignalGenerator.IRfSignalGeneratorSetWaveform(ZendaZa.Modulation.CW.ToString(), "");
                // set frequency to 1574.95 or 1575.15 MHz.
                RfSignalGenerator.IRfSignalGeneratorSetFrequency(parameters.Frequency + parameters.MtkDownlinkFreqOffset);
                // The output is left off here; the level is set and the RF is switched on in later
                // steps.
                RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();

            }
            catch (Exception ex)
            {
                Testapplication.Logger.LogMessage(logEquipName, MethodBase.GetCurrentMethod().Name,
                                                ex.Message + Environment.NewLine + ex.StackTrace, TraceEventType.Error);
                // Rethrowing with "throw ex" resets the stack trace, which is why the full trace
                // is logged just above.
                throw ex;
            }

        }

        private void LoadCalFactorForCurrentChannel(SignalType signalType, String band, String channel, ZendaZa.RfDirection rfDirection, ref double  factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, String.Empty, rfDirection, Convert.ToInt32(channel));

            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);

        }

        private double loadRfCorrections(String technology, String band, String rfPath, ZendaZa.RfDirection rfDirection, Int32 channel)
        {

            List<string> lstCalFactors = new List<string>();

            double calFactor;

            // First load and parse the cal file 
            try
            {
                lstCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(),
                                                                                              band, (ZendaZa.RfDirection)
                                                                                              Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                                                                                              channel.ToString(), null);

            }
            catch (Exception ex)
            {
                // If the lookup throws, a -30 default for this channel is written to the cal table
                // and the lookup below is repeated, so the test can carry on without a calibrated
                // value.
                double defaultTxCalFactor = -30;
                double defaultRxCalFactor = -30;

                Torlalio.Log.Error(TAG, ex.Message);
                Torlalio.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. " + 
                    "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            // Clear the list first
            lstCalFactors.Clear();

            // Get the cal factor..  
            lstCalFactors = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band,
                                                                                        (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection),
                                                                                        rfDirection.ToString()), channel.ToString(), null);

            foreach (string item in lstCalFactors)
            {
                Torlalio.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + item);
            }

            // Each entry is read as comma-separated text with the factor in field 1. An empty list
            // throws here, and so does a field that is not a number.
            calFactor = Convert.ToDouble(lstCalFactors[0].Split(new char[] { ',' })[1]);

            Torlalio.Log.Info(TAG, "First loaded cal factor is " + calFactor);

            return calFactor;
        }

        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(String strModel, String technology, String band, Int32 channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Torlalio.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name);


            // Only the downlink default is stored; the row is model,band,direction,channel,factor
            // with the factor at two decimals, e.g. -30.00.
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                                    strModel + "," + band + "," + rfDirection.ToString() + "," + channel +
                                            "," + String.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel +
                                            "," + String.Format("{0:0.00}", defaultRxCalFactor));
            }
            else
            {
                if (rfDirection == ZendaZa.RfDirection.Uplink)
                {
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                                        strModel + "," + band + "," + "Uplink" + "," + channel +
                                        "," + String.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
                    rfCalTable.StoreCalFactor(strModel + "," + band + "," + "Uplink" + "," + channel +
                                        "," + String.Format("{0:0.00}", defaultTxCalFactor));
                }
            }

            Torlalio.Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
        }


        // DisableRfGenerator() simply turns off the RF on
        // signal generator, so use ZendaZa driver command to handle it. 
        public override void DisableRfGenerator()
        {
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        // SetDownlinkLevel() - use ZendaZa driver command to do it. 
        public override void SetDownlinkLevel()
        {
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        // Though a dummy function in parent class used by Torlalio MS GPS tests,
        // it is actually how the MTK MeasureSignal needs to be done to work.. 
        public override double MeasureSignal()
        {
            double retVar = double.MinValue;

            // Start with default
            MtkMetaDriver.META_RESULT retValue = MtkMetaDriver.META_RESULT.META_SUCCESS;

            // Used to set a minimum time to be taking measurements (regardless of 
            // limit convergence)
            Stopwatch cnStopwatch = new Stopwatch();

            // Process the C/N measurements to eventually convert it to a 
            // signal power result.. - see constructor parameters
            MeasureProcess processCN =
                new MeasureProcess(parameters.MeasureProcessRxSignal);

            // Delegate function used with CNF field to check status of
            // command of interest and take action on the given command in
            // the returned string.
            MtkMetaDrivers.deleGPSCNF =
                new MtkMetaDriver.META_GPS_SEND_COMMAND_CNF(
                    MtkMetaDrivers.CNF_GPSSendCommand);

            //  Defined these here as can't create a new one incase I need to clear this..
            MtkMetaDriver.GPS_CMD cmd_start = new MtkMetaDriver.GPS_CMD();
            MtkMetaDriver.GPS_ACK_BUF ack_buff = new MtkMetaDriver.GPS_ACK_BUF();
            MtkMetaDriver.GPS_CMD cmd_stop = new MtkMetaDriver.GPS_CMD();

            // start GPS searching command
            string tempString = "$PMTK817,1";
            // The checksum is built from the command text, and the frame becomes "<text>*<two hex
            // digits>\r\n"; len must match the final string.
            byte cksum = (byte)0;
            MtkMetaDrivers.GenerateCkSum(tempString, ref cksum);
            cmd_start.buff = string.Format("{0}*{1:X2}\r\n", tempString, cksum);
            cmd_start.len = (uint)cmd_start.buff.Length;
            Testapplication.Logger.LogMessage(this.logEquipName, "MeasureSignal:MTK Phone GPS",
                string.Format("GPS cmd_start is {0}", cmd_start.buff),
                TraceEventType.Information);

            // stop GPS searching command
            tempString = "$PMTK817,0";
            cksum = (byte)0;
            MtkMetaDrivers.GenerateCkSum(tempString, ref cksum);
            cmd_stop.buff = string.Format("{0}*{1:X2}\r\n", tempString, cksum);
            cmd_stop.len = (uint)cmd_stop.buff.Length;
            Testapplication.Logger.LogMessage(this.logEquipName,
                "MeasureSignal:MTK Phone GPS",
                string.Format("GPS cmd_stop is {0}", cmd_stop.buff),
                TraceEventType.Information);

            // Used to implement command timeouts if CNF doesn't come back with good
            // data string in given time..
            Stopwatch cnfWaitTimer = new Stopwatch();

            // set retvar to 0....  
            retVar = 0.0;

            // start the timer for start time of C/N attempts
            cnStopwatch.Start();
            try
            {
                do
                {
                    // Clear the value from the last measurement if any was taken...
                    MtkMetaDrivers.m_CWCNR = 0;
                    MtkMetaDrivers.m_CWClockDrift = 0; 

                    // sleep 0.1s before send command
                    Thread.Sleep(100);
                    Testapplication.Logger.LogMessage(this.logEquipName,
                                "MeasureSignal:MTK Phone GPS",
                                string.Format("Send start GPS cmd "),
                                TraceEventType.Information);

                    // Send the commands
                    retValue = MtkMetaDriver.SP_META_GPS_SendCommand_r(
                        MtkMetaDrivers.m_hMeta,
                        5000,
                        ref cmd_start,
                        ref ack_buff,
                        MtkMetaDrivers.deleGPSCNF); // Command delegate..

                    if (retValue != MtkMetaDriver.META_RESULT.META_SUCCESS)
                    {
                        throw new TestApplicationException(
                            TestAppErrorCode.Mtk_RF_Setup_Error,
                            string.Format("Error  Send GPS start command: {0}",
                                retValue), TraceEventType.Error);
                    }

                    // Now try waiting for the CNF to respond with
                    // some non-zero C/N
                    cnfWaitTimer.Reset();
                    cnfWaitTimer.Start();
                    // Polls every 50 ms until a C/N arrives or MTK_commandTimeout (5000 ms by
                    // default) passes; DoEvents keeps the UI and callbacks running during the
                    // wait.
                    do
                    {
                        // Give CPU time back to OS every small slice..
                        // ie every 50ms
                        Application.DoEvents();
                        Thread.Sleep(50);
                    } while (
                        cnfWaitTimer.ElapsedMilliseconds <
                            this.parameters.MTK_commandTimeout &&
                        MtkMetaDrivers.m_CWCNR == 0);

                    // FINALLY got a sample so let's turn it off..
                    retValue = MtkMetaDriver.SP_META_GPS_SendCommand_r(
                        MtkMetaDrivers.m_hMeta,
                        5000,
                        ref cmd_stop,
                        ref ack_buff,
                        null);

                    // On a timeout this is still 0, and that 0 goes to the processor as a reading.
                    retVar = Convert.ToDouble(MtkMetaDrivers.m_CWCNR);

                    // Log the Signal variable
                    Testapplication.Logger.LogMessage(this.logEquipName,
                        "MeasureSignal:MTK Phone GPS",
                        "C/N  = " + retVar + "; Passing to processor",
                        TraceEventType.Information);

                    processCN.ProcessNextReading(retVar);

                } while (!processCN.MeasurementDone &&
                    (cnStopwatch.ElapsedMilliseconds < this.parameters.TestTimeout));

                if (processCN.MeasurementDone)
                {
                    // Fetch the final converge measurement filtered..
                    retVar = processCN.FinalMeasurement;
                }
                else
                {
                    // Fail... and store a value of zero
                    retVar = 0.0;
                }


            }
            catch (Exception ex)
            {
                throw ex;

            }

            return retVar;
        }

        public override void EnableModule()
        {
            MtkMetaDriver.META_RESULT retValue = MtkMetaDriver.META_RESULT.META_SUCCESS;                                          // Start with default

            // Enable the GPS to beginning searching
            retValue = MtkMetaDriver.SP_META_GPS_Open_r(MtkMetaDrivers.m_hMeta, this.parameters.TestTimeout);

            if (retValue != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error,
                    string.Format("Error starting GPS module: {0}", retValue), TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(this.logEquipName,
                "MTK Phone GPS module ", "enabled",
                TraceEventType.Information);

            // Record the timestamp for entering receive mode..
            EnterGpsVerifyModeTimer = new Stopwatch();
            EnterGpsVerifyModeTimer.Start();

            // Create a key to store this unit's timer in the global data bank.
            Testapplication.GlobalDataBank.Add(EnterGpsVerifyModeTimerLookupKey, EnterGpsVerifyModeTimer);

            // Ok then.. now we should observe 500ms before making any measurements
            // of GPS signal..   
        }

        public override void DisableModule()
        {
            MtkMetaDriver.META_RESULT retValue = MtkMetaDriver.META_RESULT.META_SUCCESS;
            // The key is removed before the close call, so it is gone even when the close fails
            // and throws.
            Testapplication.GlobalDataBank.Remove(EnterGpsVerifyModeTimerLookupKey);

            // Disable the GPS searching
            retValue = MtkMetaDriver.SP_META_GPS_Close_r(MtkMetaDrivers.m_hMeta,
                this.parameters.TestTimeout);
            if (retValue != MtkMetaDriver.META_RESULT.META_SUCCESS)
            {
                throw new TestApplicationException(TestAppErrorCode.Mtk_RF_Setup_Error,
                   string.Format("Error stopping GPS module: {0}", retValue),
                   TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(this.logEquipName,
                "MTK Phone GPS module ", "disabled",
                TraceEventType.Information);

            // Fixed 500 ms pause after closing, before the next step.
            System.Threading.Thread.Sleep(500);

        }


        // Currently not used for anything as this MTK module uses
        // inherited SpectrumAnalyzer functionality..
        public override string RxPathUutString()
        {
            // Always returns PRIMARY; the method does not read RfPath.
            return "PRIMARY";
        }

    }
}
