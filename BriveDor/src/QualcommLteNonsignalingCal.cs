/*
 * Runs an LTE nonsignaling calibration pass. For each channel it prepares the test set and either
 * establishes the connection or moves it by hard handoff. For each downlink power index it then
 * measures uplink TX power and downlink RSSI, and adds each one's difference from its target to
 * the loss factor already in the calibration table. Channel and power selection travel through the
 * shared parameters object, whose ChannelIndex and DownlinkPowerIndex this method advances before
 * each step. Two nested retry loops wrap the work: the inner one repeats a single power step, and
 * the outer one runs CleanUpAfterFail and restarts the whole pass from the first channel. The
 * downlink measurement runs on a background worker, whose outcome is read back through a wait
 * handle and a stored failure exception.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;

using System.Threading;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Overrides ExecuteSerial to add the calibration step that turns each measurement into a
    /// stored loss factor.
    /// </summary>
    internal class QualcommLteNonsignalingCal : QualcommLteNonsignaling
    {

        #region Constructor ------------------------------------------------------------------
        public QualcommLteNonsignalingCal(QualcommLteNonsignalingParameters inputParameters)

            : base(inputParameters)
        {
        }
        #endregion

        #region Public Member Functions ------------------------------------------------------
        /// <summary>
        /// Returns normally once every channel and power step has succeeded, possibly after
        /// retries; otherwise it rethrows the last exception when RetryPerformance declines another
        /// pass.
        /// </summary>
        public override void ExecuteSerial()
        {
            // establishConnectRetryCount counts whole-pass attempts and is never reset, so
            // RetryPerformance sees 1, 2, 3 across restarts. downlinkRxQualityRetryCount counts
            // attempts of one power step and goes back to 0 for each new step.
            int establishConnectRetryCount = 0;
            int downlinkRxQualityRetryCount = 0;
            bool retryPerformanceConnection = false;
            bool retryPerformanceMeas = false;
            do // retry performance connection loop
            {
                try
                {
                    retryPerformanceConnection = false;
                    establishConnectRetryCount++;

                    // iterate channels
                    parameters.ChannelIndex = 0;
                    // ChannelIndex is reset to 0 on every pass, so an outer retry repeats all
                    // channels, including ones whose factors were already stored.
                    while (parameters.ChannelIndex < parameters.TotalChannels)
                    {
                        // set power index to min DL, max UL
                        parameters.DownlinkPowerIndex = 0;
                        parameters.UplinkPowerIndex = 0;

                        // setup test set for call AND Handoff
                        if (parameters.TerminateConnection == YesNoParameter.No || parameters.IsDownlinkBeingMeasured 
                                                        || parameters.IsUplinkBeingMeasured || parameters.IsBandChangeInConnection)
                        {
                            // Skipped only when TerminateConnection is not No and no downlink,
                            // uplink or band-change work is requested.
                            SetupTestSetForConnection();
                        }

                        // establish or handoff connection to test set for this channel
                        if (parameters.EstablishConnection == YesNoParameter.Yes && parameters.ChannelIndex == 0)
                        {
                            // A fresh connection is made only on the first channel. Later
                            // channels, and the first channel when EstablishConnection is not Yes,
                            // move the call by hard handoff, but only when something is measured
                            // or the band changes.
                            EstablishConnection();
                        }
                        else if (parameters.IsDownlinkBeingMeasured || parameters.IsUplinkBeingMeasured || parameters.IsBandChangeInConnection)
                        {
                            DoHardHandoff();
                        }


                        // itereate DL power
                        parameters.DownlinkPowerIndex = 0;
                        // One calibration step runs per entry in DownlinkPowersForMeasurements. An
                        // empty array skips all measuring for the channel, but the connection work
                        // above still runs.
                        while (parameters.DownlinkPowerIndex < parameters.DownlinkPowersForMeasurements.Length)
                        {

                            downlinkRxQualityRetryCount = 0;
                            do // retry downlink RX quality loop
                            {
                                try
                                {
                                    retryPerformanceMeas = false;
                                    downlinkRxQualityRetryCount++;

                                    // if DL power index is > 0, then handoff at new DL power index 
                                    parameters.UplinkPowerIndex = parameters.DownlinkPowerIndex;
                                    // The uplink index mirrors the downlink one. Index 0 on its
                                    // first try reuses the connection made above, while index 0 on
                                    // a second try and every later index hand off again. Example:
                                    // step 0, try 1 makes no handoff; step 0, try 2 and step 1,
                                    // try 1 both hand off.
                                    if (parameters.DownlinkPowerIndex > 0 || downlinkRxQualityRetryCount > 1) //downlinkRxQualityRetryCount > 1 -> handoff at least once after a retry measurement failure
                                    {
                                        DoHardHandoff();
                                    }

                                    // setup test set for measurement
                                    if (parameters.IsDownlinkBeingMeasured || parameters.IsUplinkBeingMeasured)
                                    {
                                        SetupTestSetForMeasurement();
                                    }

                                    // configure UL power and DUT tx waveform parameters 
                                    if (parameters.IsDownlinkBeingMeasured || parameters.IsUplinkBeingMeasured || parameters.EstablishConnection == YesNoParameter.Yes)
                                    {
                                        // Also runs when only EstablishConnection is Yes and
                                        // nothing is measured.
                                        ConfigureUplink();
                                    }

                                    // do UL quality measurement 
                                    if (parameters.IsUplinkBeingMeasured)
                                    {
                                        MeasureUplinkQuality();
                                    }
                                    // The pause runs on every step, measured or not, adding one
                                    // second per power index.
                                    System.Threading.Thread.Sleep(1000);

                                    // do DL quality measurement 
                                    if (parameters.IsDownlinkBeingMeasured)
                                    {
                                        // The worker measures asynchronously; this thread learns
                                        // the outcome only from
                                        // DownlinkRxQualityMeasurementComplete and
                                        // DownlinkRxQualityMeasurementFailure.
                                        DownlinkRxQualityThread.RunWorkerAsync();
                                    }

                                    // wait for DL quality measurement to complete
                                    if (parameters.IsDownlinkBeingMeasured)
                                    {
                                        // WaitOne returns false if no signal arrives within 60000
                                        // ms.
                                        bool rxMeasurementComplete =
                                            DownlinkRxQualityMeasurementComplete.WaitOne(60000);
                                        // A stored worker failure is checked before the timeout,
                                        // so that exception, not the timeout, is what the retry
                                        // logic receives.
                                        if(DownlinkRxQualityMeasurementFailure != null)
                                        {
                                            throw DownlinkRxQualityMeasurementFailure;
                                        }

                                        if (!rxMeasurementComplete)
                                        {
                                            throw new TestApplicationException(TestAppErrorCode.TimedOutWaitingForDownlinkRxQualityThreadToFinish,
                                                "", System.Diagnostics.TraceEventType.Critical);

                                        }
                                    }

                                    // publish data 
                                    if (parameters.IsDownlinkBeingMeasured || parameters.IsUplinkBeingMeasured)
                                    {
                                        // Both FinalMeasurement values are read whenever either
                                        // direction is measured, although only the measured
                                        // direction is stored below.
                                        if (parameters.EnableCalibration == YesNoParameter.Yes)
                                        {
                                            double rssiMeasurement = RssiMeasureProcess.FinalMeasurement;
                                            double txMeasurement = TxPowerMeasProcess.FinalMeasurement;

                                            // Downlink loss is measured RSSI minus
                                            // DownlinkPowerForMeasurements. Example: target -60.0
                                            // and RSSI -58.5 give dlLoss 1.5.
                                            double dlLoss = rssiMeasurement - parameters.DownlinkPowerForMeasurements;

                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Calibrate-Target = " + parameters.DownlinkPowerForMeasurements, System.Diagnostics.TraceEventType.Information);
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Meas = " + rssiMeasurement, System.Diagnostics.TraceEventType.Information);
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Calibrate-Calculated loss = " + dlLoss, System.Diagnostics.TraceEventType.Information);

                                            double ulLoss = Double.MinValue;
                                            double fixedExpectedValueForUlPower = Double.MinValue;

                                            fixedExpectedValueForUlPower = parameters.UplinkExpectedPower;
                                            // Uplink loss is measured TX minus
                                            // UplinkExpectedPower; the Double.MinValue initial
                                            // values are overwritten before use. Example: TX 21.2
                                            // against 23.0 gives ulLoss -1.8.
                                            ulLoss = txMeasurement - fixedExpectedValueForUlPower;

                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Calibrate-Target = " + fixedExpectedValueForUlPower, System.Diagnostics.TraceEventType.Information);
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Meas = " + txMeasurement, System.Diagnostics.TraceEventType.Information);
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Calibrate-Calculated loss = " + ulLoss, System.Diagnostics.TraceEventType.Information);

                                            double dlPrevLoss = Double.MinValue;
                                            double ulPrevLoss = Double.MinValue;

                                            // The factors already in the table for this band,
                                            // channel and direction are fetched so the new loss is
                                            // added to them instead of replacing them.
                                            rfCalTable.GetCalFactor(strModel, ZendaZa.SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), parameters.DownlinkChannel, ZendaZa.RfDirection.Downlink.ToString(), ref dlPrevLoss);
                                            rfCalTable.GetCalFactor(strModel, ZendaZa.SignalType.LTE_FDD.ToString(), parameters.Band.ToString(), parameters.UplinkChannel, ZendaZa.RfDirection.Uplink.ToString(), ref ulPrevLoss);

                                            // Example: a previous downlink factor of 0.7 plus
                                            // dlLoss 1.5 gives dlCalValue 2.2, written as 2.20.
                                            double dlCalValue = dlPrevLoss + dlLoss;
                                            double ulCalValue = ulPrevLoss + ulLoss;

                                            if (parameters.IsDownlinkBeingMeasured)
                                            {
                                            // Only the measured direction is logged and stored.
                                            // Each record is one comma-separated line of model,
                                            // band, direction, channel and the value with two
                                            // decimals.
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + parameters.Band.ToString() + "," + "Downlink" + "," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", dlCalValue),
                                                System.Diagnostics.TraceEventType.Information);
                                            this.rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + "," + "Downlink" + "," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", dlCalValue));
                                            }

                                            if (parameters.IsUplinkBeingMeasured)
                                            {
                                            testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + parameters.Band.ToString() + "," + "Uplink" + "," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", ulCalValue),
                                                System.Diagnostics.TraceEventType.Information);
                                            this.rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + "," + "Uplink" + "," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", ulCalValue));
                                            }

                                        }
                                    }

                                }
                                catch (Exception e)
                                {
                                    // if thread is busy, wait for it to finish before retrying
                                    if (parameters.IsDownlinkBeingMeasured && (DownlinkRxQualityThread != null) &&
                                        DownlinkRxQualityThread.IsBusy)
                                    {
                                        // Waits up to 10000 ms for a still-running downlink worker
                                        // so a retry of this step does not start it while it is
                                        // busy; the wait's result is not checked.
                                        testapplication.Testapplication.Logger.LogMessage(logEquipName, "",
                                   "Waiting for downlink Rx quality measurement to complete after exception failure...",
                                                                    System.Diagnostics.TraceEventType.Information);

                                        DownlinkRxQualityMeasurementComplete.WaitOne(10000);
                                    }

                                    // measurement failed. see if we should retry
                                    // Retry Handling
                                    retryPerformanceMeas = RetryMeasurement(e, downlinkRxQualityRetryCount);
                                    // RetryMeasurement gets this step's attempt count (1 on the
                                    // first failure) and decides whether to repeat the step. When
                                    // it declines, the exception leaves the step and reaches the
                                    // outer catch.
                                    if (false == retryPerformanceMeas)
                                    {
                                      
                                        throw e;//retry never permitted
                                    }

                                    
                                }
                            } while (retryPerformanceMeas);
                            // The index advances only after a successful step; a retried step
                            // keeps its index.
                            parameters.DownlinkPowerIndex++;
                        }
                        parameters.ChannelIndex++;
                    }

                    // terminate connection
                    if (parameters.TerminateConnection == YesNoParameter.Yes)
                    {
                        // Runs once after all channels, and only when TerminateConnection is Yes.
                        TerminateConnection();
                    }

                    // clean up
                    CleanUpAfterPass();
                }
                catch (Exception exception)
                {
                    // if thread is busy, wait for it to finish before retrying
                    if (parameters.IsDownlinkBeingMeasured && (DownlinkRxQualityThread != null) &&
                        DownlinkRxQualityThread.IsBusy)
                    {
                        testapplication.Testapplication.Logger.LogMessage(logEquipName, "",
                   "Waiting for downlink Rx quality measurement to complete after exception failure...",
                                                    System.Diagnostics.TraceEventType.Information);

                        // The same busy-worker wait as in the inner catch, so CleanUpAfterFail and
                        // a restarted pass do not run while the worker is still measuring.
                        DownlinkRxQualityMeasurementComplete.WaitOne(10000);
                    }
                    // test failed and needs to be run again
                    // clean up
                    CleanUpAfterFail();

                    // chcek if retry is required
                    retryPerformanceConnection = RetryPerformance(exception, establishConnectRetryCount);
                    // RetryPerformance gets the whole-pass attempt count. A true result loops
                    // again, and the try block sets retryPerformanceConnection back to false
                    // first.
                    if (false == retryPerformanceConnection)
                    {
                        throw exception;//retry never permitted
                    }
                }
            } while (retryPerformanceConnection);
        }

        #endregion
    }
}
