/*
 * Drives a Bluetooth CW radiated transmit measurement on top of RadiatedTx. InitRfAnalyzer sets up
 * the power meter: it sets the signal type, band and uplink cal factor, a frequency converted from
 * the channel, the expected power, asynchronous coordination and CW modulation. The cal factor
 * comes from rfCalTable, and a default of -30 is written and re-read when the lookup throws. TxOn
 * sends a CW transmit command carrying the channel. MeasurePower and MeasureFrequencyError feed
 * instrument readings into a MeasureProcess until it finishes, throw if the readings are unstable,
 * and keep the results in Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using System.Reflection;
using System.Management;
using System.Diagnostics;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    public class QualcommBluetoothCwRadiatedTxPro : RadiatedTx
    {
        protected QualcommBluetoothCwRadiatedTxProParameters parameters;
        private string TAG { get { return this.GetType().FullName; } }
        /// <summary>
        /// Holds the latest power and frequency-error values; each measurement resets its field to
        /// NaN first, so a thrown measurement leaves NaN behind.
        /// </summary>
        protected ZendaZa_WCDMA.BluetoothSignalQualityResults Results;
        private testcommandsharp.BT BluetoothCmd = new testcommandsharp.BT();

        public QualcommBluetoothCwRadiatedTxPro(QualcommBluetoothCwRadiatedTxProParameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
            Results = new ZendaZa_WCDMA.BluetoothSignalQualityResults();
        }

        public override void InitRfAnalyzer()
        {
            const string strProcess = "Bluetooth CW Radiated Init RF Analyzer";
            testapplication.Testapplication.Logger.LogMessage(logEquipName, strProcess, "Initializing RF Analyzer", TraceEventType.Information);
            string strReturnedError = string.Empty;

            // Power Measurement Module Configuration
            const ZendaZa.SignalType NME_SIGNAL_TYPE = ZendaZa.SignalType.BLUETOOTH;
            PowerMeter.PowerMeterSetSignalType(NME_SIGNAL_TYPE.ToString());

            // Placeholder only; the ref call on the next line always overwrites it or throws.
            double calFactor = Double.MinValue;
            LoadCalFactorForCurrentChannel(NME_SIGNAL_TYPE, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, ref calFactor);
            PowerMeter.PowerMeterSetBandAndCalFactor(parameters.Band.ToString(),
                parameters.BluetoothChannel.ToString(), ZendaZa.RfDirection.Uplink, calFactor);

            // Conversion errors come back through the out string rather than as an exception,
            // hence the explicit check below.
            double frequency = Conversion.ChannelToFrequency(ZendaZa.SignalType.BLUETOOTH.ToString(),
                parameters.Band.ToString(), Convert.ToInt32(parameters.BluetoothChannel),
                ZendaZa.RfDirection.Uplink, out strReturnedError);
            if (!string.IsNullOrEmpty(strReturnedError))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, strReturnedError, TraceEventType.Error);
            }

            PowerMeter.PowerMeterSetFrequency(frequency);
            PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
            PowerMeter.PowerMeterSetMeasurementCoordination(ZendaZa.MeasurementCoordinationType.Asynchronous.ToString());
            PowerMeter.PowerMeterSetModulation(Modulation.CW.ToString());

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for bluetooth power", "Completed InitRfAnalyzer for Blueooth Power.", TraceEventType.Stop);
        }

        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band,
            string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }
        /// <summary>
        /// Looks up the cal entries first; if that lookup throws, a default entry is stored. The
        /// table is then queried again outside the try, so a failure on this second lookup
        /// propagates to the caller.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, 
                        ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> lstCorrs = new List<string>();
            try
            {
                lstCorrs = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel,
                    technology.ToString(), band, (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            }
            catch (System.Exception e)
            {
                // Both defaults are -30, and only the one matching rfDirection is stored.
                double defaultTxCalFactor = -30;
                double defaultRxCalFactor = -30;
                // cal table cannot get enough information, because tech is not match, or band not match, or direction not match or channel not match
                Moto.Log.Error(TAG, e.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }
            // The second query runs on every path, so an entry just created in the catch is the
            // one returned.
            lstCorrs.Clear();
            lstCorrs = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel,
                    technology.ToString(), band, (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            foreach (string correction in lstCorrs)
            {
                Moto.Log.Info(TAG, String.Format("Loaded cal factors from cal table for {0} {1} is {2}", band, channel, correction));
            }
            // Field index 1 of the first entry is the factor; an empty result throws here.
            double factor = Convert.ToDouble(lstCorrs[0].Split(new char[] { ',' })[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + factor);
            return factor;
        }

        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band,
            int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The stored record is "model,band,direction,channel,value" with two decimals, e.g.
            // -30 becomes "-30.00". A direction other than Downlink or Uplink stores nothing.
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," +
                String.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," +
                    String.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + ",Uplink," + channel + "," +
                String.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink," + channel + "," +
                    String.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public override double MeasureTxSignalQuality()
        {
            // Power is always measured; frequency error only when the parameter asks for it, and
            // only power is returned.
            MeasurePower();

            if (parameters.MeasureFrequencyError == YesNoParameter.Yes)
            {
                MeasureFrequencyError();
            }

            return Results.CarrierChannelPower;
        }

        public override double MeasurePower()
        {
            Results.CarrierChannelPower = double.NaN;

            MeasureProcessing.MeasureProcess measurementProcessor = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessTxPower);
            // A do-while, so at least one reading is taken before MeasurementDone is checked.
            do
            {
                double reading = PowerMeter.PowerMeterMeasureChannelPower();
                measurementProcessor.ProcessNextReading(reading);
            } while (measurementProcessor.MeasurementDone == false);

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Measure Bluetooth power", "Completed Bluetooth Power.", TraceEventType.Stop);

            // Throwing here leaves Results.CarrierChannelPower at NaN.
            if (measurementProcessor.ReadingsUnstable == true)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Power measurement is unstable", TraceEventType.Error);
            }

            Results.CarrierChannelPower = measurementProcessor.FinalMeasurement;

            return Results.CarrierChannelPower;
        }

        public override double MeasureFrequencyError()
        {
            Results.FrequencyErrorInHz = double.NaN;
            // Needs MeasureProcessFrequencyError to be set, and that parameter is enabled only
            // when MeasureFrequencyError is Yes.
            MeasureProcessing.MeasureProcess measurementProcessor = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessFrequencyError);
            do
            {
                // Frequency error is read from the RF signal analyzer, not the power meter.
                double reading = RfSignalAnalyzer.IRfSignalAnalyzerMeasureFrequencyError();
                measurementProcessor.ProcessNextReading(reading);
            } while (measurementProcessor.MeasurementDone == false);

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Measure Bluetooth FreqErr", "Completed Bluetooth frequency error.", TraceEventType.Stop);

            if (measurementProcessor.ReadingsUnstable == true)
            {
                throw new TestApplicationException(TestAppErrorCode.FrequencyErrorMeasurementIsUnstable,
                    "Frequency error measurement is unstable", TraceEventType.Error);
            }

            Results.FrequencyErrorInHz = measurementProcessor.FinalMeasurement;

            return Results.FrequencyErrorInHz;
        }

        public override void EnableModule()
        {
            // Nothing to do
        }

        public override void DisableModule()
        {
            // Nothing to do
        }

        public override void TxOn()
        {
            BluetoothCmd.BTAction = testcommandsharp.BT.Action.BT_CW_TX;
            // The channel is sent as two-digit uppercase hex: 39 becomes "27", 5 becomes "05", and
            // the top of the 0-78 range, 78, becomes "4E".
            BluetoothCmd.HCISendString = parameters.BluetoothChannel.ToString("X2");
            BluetoothCmd.Build();
            BluetoothCmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "", String.Format("Turning on the BT Carrier"), TraceEventType.Information);
        }

        public override void TxOff()
        {
            // Nothing to do
        }
        /// <summary>
        /// Provides the string to configure the phone
        /// </summary>
        /// <returns>Tx path for the UUT in the correct format</returns>
        public override string TxPathUutString()
        {
            return "PRIMARY";
        }
    }
}
