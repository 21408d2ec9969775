/*
 * Runs a CDMA nonsignaling calibration over each channel index in the parameters and, within each
 * channel, over each downlink measurement power. When calibration is enabled and a link is
 * measured, it turns the measured values into new downlink and uplink cal factors and writes them
 * to rfCalTable. ExecuteSerial moves the shared indices on parameters (ChannelIndex,
 * DownlinkPowerIndex, UplinkPowerIndex), which the setup, handoff, configure and measure calls
 * then read. Downlink quality is measured by DownlinkRxQualityThread: the loop starts it, waits on
 * DownlinkRxQualityMeasurementComplete and rethrows anything left in
 * DownlinkRxQualityMeasurementFailure. Two nested retry loops wrap the work: one repeats a single
 * power level, and the other restarts the whole table after CleanUpAfterFail.
 */
using System;
using SignalType = ZendaZa.SignalType;
using System.Threading;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;

namespace BriveDor
{
    /// <summary>
    /// Overrides only ExecuteSerial, and the constructor just hands the parameters to the base
    /// class.
    /// </summary>
    public class QualcommCdmaNonsignalingCal : QualcommCdmaNonsignaling
    {
        public QualcommCdmaNonsignalingCal(
            QualcommCdmaNonsignalingParameters inputParameters
        ) : base(inputParameters)
        {

        }


        /// <summary>
        /// Returns normally only when a full pass over all channels completes. An exception is
        /// rethrown once RetryMeasurement (power level) and then RetryPerformance (pass level) both
        /// decline another attempt.
        /// </summary>
        public override void ExecuteSerial()
        {
            // errorAttempts counts whole passes and is never reset, so RetryPerformance sees the
            // running total. measurementAttempts is reset for each power level.
            int errorAttempts = 0;
            int measurementAttempts = 0;
            bool retry = false;
            bool retryMeasurement = false;

            do
            {
                try
                {
                    retry = false;
                    errorAttempts++;
                    // Every pass, including a retry, restarts from the first channel, so a failure
                    // partway through the table redoes and re-stores channels already calibrated.
                    parameters.ChannelIndex = 0;

                    while (parameters.ChannelIndex < parameters.TotalChannels)
                    {
                        // Both power indices go back to zero for each channel, so the inner loop
                        // starts at the first entry of DownlinkPowersForMeasurements.
                        parameters.DownlinkPowerIndex = 0;
                        parameters.UplinkPowerIndex = 0;

                        // Only tear down or make connection if first channel in cal table, or band changed
                        if ((parameters.TerminateConnection == YesNoParameter.No)
                            || (parameters.IsDownlinkBeingMeasured)
                            || (parameters.IsUplinkBeingMeasured)
                            || (parameters.IsBandChangeInConnection)
                            )
                        {
                            SetupTestSetForConnection();
                        }

                        // When EstablishConnection is Yes, a connection is made only on channel 0.
                        // Later channels, or runs without it, move by hard handoff instead, and
                        // only when a link is measured or the band changes; otherwise the DUT is
                        // left where it is.
                        if ((parameters.EstablishConnection == YesNoParameter.Yes) && (parameters.ChannelIndex == 0))
                        {
                            EstablishConnection();      // Only make connection on first channel
                        }
                        else
                        {
                            if ((parameters.IsDownlinkBeingMeasured)
                                || (parameters.IsUplinkBeingMeasured)
                                || (parameters.IsBandChangeInConnection)
                                )
                            {
                                DoHardHandoff();    // Don't HHO when only first channel is being measured
                            }
                        }


                        parameters.DownlinkPowerIndex = 0;
                        while (parameters.DownlinkPowerIndex < parameters.DownlinkPowersForMeasurements.Length)
                        {
                            // Reset here so each power level gets its own attempt count for
                            // RetryMeasurement.
                            measurementAttempts = 0;

                            do
                            {
                                try
                                {
                                    retryMeasurement = false;
                                    measurementAttempts++;
                                    
                                    // Start uplink on highest power first
                                    parameters.UplinkPowerIndex = parameters.DownlinkPowerIndex;

                                    //We need to ensure that all tests are done in the same way. No method should make
                                    // more than one update to the test set in order to prevent power levels that cannot necessarily be 
                                    // reached by the test set.
                                    // No power level setting should occur in Algorithms, commands or methods that get called "within" 
                                    // someother algorithm/command.
                                    // For this to occur we must only write 1 value.

                                    if ((parameters.DownlinkPowerIndex > 0) || (measurementAttempts > 1))
                                    {
                                        // Because of the attempts check, a retry of power index 0
                                        // does hand off, even though its first attempt did not.
                                        DoHardHandoff();    // Don't HHO on first power level because already on proper level
                                    }


                                    // Setup the test set if we are measuring or setting the uplink power/DUT downlink power
                                    if ((parameters.IsDownlinkBeingMeasured) || (parameters.IsUplinkBeingMeasured))
                                    {
                                        SetupTestSetForMeasurement();
                                    }

                                    // ConfigureUplink also runs when a connection is being
                                    // established with neither link measured, not only when
                                    // measuring.
                                    if ((parameters.IsDownlinkBeingMeasured) || (parameters.IsUplinkBeingMeasured) || (parameters.EstablishConnection == YesNoParameter.Yes))
                                    {
                                        ConfigureUplink();
                                    }


                                    if (parameters.IsUplinkBeingMeasured)
                                    {
                                        MeasureUplinkQuality();
                                    }

                                    // A one-second pause between the uplink measurement and the
                                    // start of the downlink worker.
                                    Thread.Sleep(1000);

                                    if (parameters.IsDownlinkBeingMeasured)
                                    {
                                        DownlinkRxQualityThread.RunWorkerAsync();
                                    }

                                    // Wait for current (RSSI/Pilot/FER) measurement to complete
                                    if (parameters.IsDownlinkBeingMeasured)
                                    {
                                        // Waits up to 60 seconds. The stored failure is checked
                                        // before the timeout flag, so an error the worker recorded
                                        // is rethrown in preference to the generic timeout error,
                                        // even when the signal never arrived.
                                        bool evented = DownlinkRxQualityMeasurementComplete.WaitOne(60000);

                                        if (DownlinkRxQualityMeasurementFailure != null)
                                        {
                                            throw DownlinkRxQualityMeasurementFailure;
                                        }

                                        if (!evented)
                                        {
                                            throw new TestApplicationException(TestAppErrorCode.TimedOutWaitingForDownlinkRxQualityThreadToFinish, "", System.Diagnostics.TraceEventType.Critical);
                                        }

                                    }

                                    #region Update the RF Cal Parameters
                                    if ((parameters.IsDownlinkBeingMeasured) || (parameters.IsUplinkBeingMeasured))
                                    {
                                        if (parameters.EnableCalibration == YesNoParameter.Yes)
                                        {
                                            // These final values from the RSSI and TX power
                                            // processes are the only inputs to the increments
                                            // computed below.
                                            double finalLevelMeasurement = RssiMeasureProcess.FinalMeasurement;

                                            // TXTR values should not be dependent on TRF_RF measurements
                                            double finalTxTxMeasurement = TxPowerMeasProcess.FinalMeasurement;

                                            // Measured minus target: a -60.5 reading against a -60
                                            // target gives an increment of -0.5.
                                            double calculatedDownlinkIncrement = finalLevelMeasurement - parameters.DownlinkPowerForMeasurements;

                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Calibrate-Target = " + parameters.DownlinkPowerForMeasurements, System.Diagnostics.TraceEventType.Information);
                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Meas = " + finalLevelMeasurement, System.Diagnostics.TraceEventType.Information);
                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL RX Calibrate-Calculated loss = " + calculatedDownlinkIncrement, System.Diagnostics.TraceEventType.Information);

                                            double calculatedUplinkIncrement = Double.MinValue;
                                            double desiredforCalfactor = Double.MinValue;
                                            // With reverse power control on, the uplink target is
                                            // ExpectedUplinkPower; otherwise it is the band's
                                            // open-loop constant minus the downlink power.
                                            // Example: with a constant of -73 and a downlink of
                                            // -60, the target is -13, and a TX reading of -12
                                            // gives an uplink increment of 1.
                                            if (parameters.ReversePowerControlState == OnOffState.On)
                                            {
                                                desiredforCalfactor = parameters.ExpectedUplinkPower;
                                            }
                                            else
                                            {
                                                desiredforCalfactor = Conversion.GetCdmaOpenLoopTurnAroundConstant(parameters.Band) - parameters.DownlinkPowerForMeasurements;
                                            }
                                            calculatedUplinkIncrement = finalTxTxMeasurement - desiredforCalfactor;
                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Calibrate-Target = " + desiredforCalfactor, System.Diagnostics.TraceEventType.Information);
                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Meas = " + finalTxTxMeasurement, System.Diagnostics.TraceEventType.Information);
                                            Logger.LogMessage(logEquipName, "RF_CAL", "FINAL TX Calibrate-Calculated loss = " + calculatedUplinkIncrement, System.Diagnostics.TraceEventType.Information);

                                            // Both start at Double.MinValue and are passed by ref
                                            // to GetWCDMACalFactor, which is keyed by model,
                                            // signal type CDMA, band and channel.
                                            double storedDownlinkCalFactor = Double.MinValue;
                                            double storedUplinkCalFactor = Double.MinValue;

                                            rfCalTable.GetWCDMACalFactor(strModel, SignalType.CDMA.ToString(), parameters.Band.ToString(), (int)parameters.Channel, ref storedDownlinkCalFactor, ref storedUplinkCalFactor);

                                            double computedDownlinkCalFactor = storedUplinkCalFactor + calculatedDownlinkIncrement;
                                            double computedUplinkCalFactor = storedDownlinkCalFactor + calculatedUplinkIncrement;

                                            // Log RFICs
                                            Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.Channel + "," + String.Format("{0:0.00}", computedDownlinkCalFactor), System.Diagnostics.TraceEventType.Information);
                                            // Each factor is stored as one comma-separated line of
                                            // model, band, direction, channel and value to two
                                            // decimals, ending for example in
                                            // ",Downlink,384,-0.50". The same text is logged
                                            // first.
                                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.Channel + "," + String.Format("{0:0.00}", computedDownlinkCalFactor));

                                            Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.Channel + "," + String.Format("{0:0.00}", computedUplinkCalFactor), System.Diagnostics.TraceEventType.Information);
                                            rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.Channel + "," + String.Format("{0:0.00}", computedUplinkCalFactor));

                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    if ((parameters.IsDownlinkBeingMeasured)
                                    && (DownlinkRxQualityThread != null)
                                    && (DownlinkRxQualityThread.IsBusy))
                                    {
                                        // Wait for current measurement iteration to complete before releasing resources
                                        Logger.LogMessage(logEquipName, "", "Waiting for downlink Rx quality measurement to complete after exception failure...", System.Diagnostics.TraceEventType.Information);
                                        DownlinkRxQualityMeasurementComplete.WaitOne(10000); // give clean it up some time to finish
                                    }

                                    // RetryMeasurement receives the attempt count for this power
                                    // level. When it declines, the exception leaves both inner
                                    // loops and reaches the pass-level catch below.
                                    retryMeasurement = RetryMeasurement(ex, measurementAttempts);
                                    if (!retryMeasurement)
                                    {
                                        throw ex;
                                    }
                                }
                            } while (retryMeasurement);

                            // Advances only after a successful attempt, since a retry loops back
                            // with the same index.
                            parameters.DownlinkPowerIndex++;
                        }

                        parameters.ChannelIndex++;
                    }

                    // The connection is torn down once, after the whole table, not per channel.
                    if (parameters.TerminateConnection == YesNoParameter.Yes)
                    {
                        TerminateConnection();
                    }

                    // Only clean up at the end of all channels for now
                    CleanUpAfterPass();

                }
                catch (Exception ex)
                {
                    if (
                        (parameters.IsDownlinkBeingMeasured)
                        && (DownlinkRxQualityThread != null)
                        && (DownlinkRxQualityThread.IsBusy)
                    )
                    {
                        // Wait for current measurement iteration to complete before releasing resources
                        Logger.LogMessage(logEquipName, "", "Waiting for downlink Rx quality measurement to complete after exception failure...", System.Diagnostics.TraceEventType.Information);
                        DownlinkRxQualityMeasurementComplete.WaitOne(10000); // give clean it up some time to finish
                    }
                    // CleanUpAfterFail runs before the retry decision, so even the last failed
                    // pass is cleaned up before the exception is rethrown. The message and stack
                    // trace are logged whether or not another pass follows.
                    CleanUpAfterFail();
                    retry = RetryPerformance(ex, errorAttempts);
                    Logger.LogMessage(logEquipName, "", ex.Message + Environment.NewLine + ex.StackTrace, System.Diagnostics.TraceEventType.Information);
                    if (!retry)
                    {
                        throw ex;
                    }
                }
            } while (retry);
        }


    } // End class
}
