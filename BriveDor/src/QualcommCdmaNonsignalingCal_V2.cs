using RfDirection = ZendaZa.RfDirection;
using SignalType = ZendaZa.SignalType;
namespace BriveDor
{

    using System;
    using System.Reflection;
    using Pritatro.NexTestEquipment.TestSet;
    using testapplication;

    /// <summary>
    /// Class to do calibration in CDMA system using QCAT messaging.
    /// </summary>
    public class QualcommCdmaNonsignalingCal_V2 : QualcommCdmaNonsignaling
    {
        /// <summary>
        /// Initializes a new instance of the QualcommCdmaNonsignalingCal_V2 class.
        /// </summary>
        public QualcommCdmaNonsignalingCal_V2(QualcommCdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
        }

        #region Override Public Methods

            /// <summary>
            /// This method is used to Evaluate and Log the results for this test equipment.
            /// </summary>
            public override void EvaluateAndLogResults()
            {
                // This override replaces result evaluation with storing updated path loss factors
                // for the tested channel.
                Moto.Log.Info(MethodInfo.GetCurrentMethod().Name, "In EvaluateAndLogResults to store Cal factor.");

                // Get the Calfactor at the test Frequency. This value should be the value used
                // by the QCat during this testin order to add the Path loss Error of the Measurement.
                double currTxCalF = double.MinValue;
                double currRxCalF = double.MinValue;

                // The lookup key is model, signal type, band, channel and direction. The stored
                // line below uses model, band, direction and channel.
                rfCalTable.GetCalFactor(strModel, SignalType.CDMA.ToString(), parameters.Band.ToString(), (int)parameters.Channel,
                    RfDirection.Uplink.ToString(), ref currTxCalF);
                rfCalTable.GetCalFactor(strModel, SignalType.CDMA.ToString(), parameters.Band.ToString(),
                    (int)parameters.Channel, RfDirection.Downlink.ToString(), ref currRxCalF);

                Testapplication.Logger.LogMessage(this.logEquipName,
                    "Original Tx Cal factor= " + currTxCalF, System.Diagnostics.TraceEventType.Information);
                Testapplication.Logger.LogMessage(this.logEquipName,
                    "Original Rx Cal factor= " + currRxCalF, System.Diagnostics.TraceEventType.Information);

                // The uplink factor is updated only when Tx power was measured under the process
                // name "TX_POWER".
                if (parameters.MeasureTxPower == YesNoParameter.Yes &&
                    parameters.TxPowerMeasureProcess.ProcessName == "TX_POWER")
                {
                    string RFdirection = "Uplink";
                    Double measTxSpec = TxPowerMeasProcess.FinalMeasurement;
                    // For example, measuring 27.0 against a target of 26.5 gives a delta of 0.5. A
                    // current factor of 1.20 then becomes 1.70.
                    Double deltaTxcalF = (measTxSpec - parameters.ExpectedUplinkPower);
                    Double newTxcalF = currTxCalF + deltaTxcalF;

                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        "FINAL TX Calibrate-Target = " + parameters.ExpectedUplinkPower, System.Diagnostics.TraceEventType.Information);
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        "FINAL TX Meas = " + measTxSpec, System.Diagnostics.TraceEventType.Information);
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        "FINAL TX Calibrate-Calculated loss = " + newTxcalF, System.Diagnostics.TraceEventType.Information);

                    // Update the value to cal file (Model=..)
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        device.Model + "," + parameters.Band + ",Uplink" + "," + parameters.Channel + "," +
                        string.Format("{0:0.00}", newTxcalF), System.Diagnostics.TraceEventType.Information);
                    // The limit check runs before the store, using the same band, direction and
                    // channel that name the stored entry; the factor is stored only when it passes.
                    // Stored as "Model,Band,Uplink,Channel,value" with the value rounded to two
                    // decimals, for example "...,1.70".
                    if (rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band + "_" +
                        RFdirection + "_" + parameters.Channel,
                        newTxcalF, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR) == ZendaZa.StepResult.Passed)
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Uplink" + "," +
                            parameters.Channel + "," + string.Format("{0:0.00}", newTxcalF));
                }

                // The downlink factor is updated only when RSSI is measured. The quality steps
                // turn RSSI off.
                if (parameters.MeasureRssi == YesNoParameter.Yes)
                {
                    string RFdirection = "Downlink";
                    Double measRxSpec = RssiMeasureProcess.FinalMeasurement;
                    // For example, reading -99.2 against -100.0 gives a delta of 0.8. A current
                    // factor of 2.00 then becomes 2.80.
                    Double deltaRxcalF = (measRxSpec - parameters.DownlinkPowerForMeasurements);
                    Double newRxcalF = currRxCalF + deltaRxcalF;

                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        "RX Calibrate Target = " + parameters.DownlinkPowerForMeasurements, System.Diagnostics.TraceEventType.Information);
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        "FINAL RX Meas = " + measRxSpec, System.Diagnostics.TraceEventType.Information);
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                    "RX Calibrate loss = " + newRxcalF, System.Diagnostics.TraceEventType.Information);

                    // Update the value to cal file (Model=..)
                    Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL",
                        device.Model + "," + parameters.Band + ",Downlink" + "," + parameters.Channel + "," +
                        string.Format("{0:0.00}", newRxcalF), System.Diagnostics.TraceEventType.Information);

                    // The same range check as uplink is applied before storing.
                    // Stored as "Model,Band,Downlink,Channel,value" with two decimals.
                    if (rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band + "_" +
                        RFdirection + "_" + parameters.Channel,
                        newRxcalF, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR) == ZendaZa.StepResult.Passed)
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band + ",Downlink" + "," +
                            parameters.Channel + "," + string.Format("{0:0.00}", newRxcalF));
                }
            }

        #endregion Override Public Methods
    }
}
