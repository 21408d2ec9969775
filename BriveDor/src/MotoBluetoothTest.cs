/*
 * Runs Bluetooth CW radiated transmit power steps on fixed channels. Each Test class's TestRun
 * builds measurement settings: an average of three stable in-spec readings, each within 1.0 of the
 * others, with a 10.0 timeout and ±20 limits. It wraps them in
 * QualcommBluetoothCwRadiatedTxProParameters and executes a QualcommBluetoothCwRadiatedTxPro wired
 * to the cached power meter, cal table, model, port and interface. The resulting powerReading goes
 * to the virtual ProcessReadings. The Test versions check it against the "BT_TX_PWR" limits. The
 * Cal subclasses instead derive and store a new uplink cal factor that would move the reading to
 * the middle of those limits.
 */
using System;
using MotoCfc;
using testapplication;
using testcommandsharp;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
	/// <summary>
	/// Transmit power check for channel 11. TestRun fills btTxTestParameters, which the Cal
	/// subclass later reads, so ProcessReadings depends on TestRun having run first.
	/// </summary>
	public class QC_BT_Cw_RadiatedTxPro_CH11_Test : RfTest
	{
        protected ZendaZa.ICitUser citUser;
        protected QualcommBluetoothCwRadiatedTxProParameters btTxTestParameters;
        protected SignalType technology = SignalType.BLUETOOTH;
		/// <summary>
		/// Uses the runtime type, so a Cal subclass logs under its own full name rather than this
		/// class's name.
		/// </summary>
		protected string TAG {
			get { return this.GetType().FullName; }
		}

		/// <summary>
		/// Any exception thrown while configuring, measuring or processing is logged and turned
		/// into Failed. This includes exceptions from an overridden ProcessReadings.
		/// </summary>
		protected override ZendaZa.StepResult TestRun (ZendaZa.IDevice device, ZendaZa.ICache cache) 
		{
			ZendaZa.StepResult rtrnVal = ZendaZa.StepResult.Passed;
            new testcommandsharp.BT();
			try {
				MeasureProcessing.MeasureProcessParameters measParams = new MeasureProcessing.MeasureProcessParameters();   

                measParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;   
                measParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;   
                measParams.ProcessName = "TX_POWER";   
                // With StableInSpec and Average, three readings that agree within
                // StabilityMaxDeltaAllowed are needed before the averaged value counts as final.
                measParams.ReadingsToMeetCriteria = 3;   
                measParams.Resolution = 1.0;   
                measParams.StabilityMaxDeltaAllowed = 1.0;   
                measParams.Timeout = 10.0;
                measParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                measParams.HighLimit = 20.0;
                measParams.LowLimit = -20.0;

                btTxTestParameters = new QualcommBluetoothCwRadiatedTxProParameters();
                btTxTestParameters.MeasureProcessTxPower = measParams;
                btTxTestParameters.Band = RfBand.BLUETOOTH;
                btTxTestParameters.BluetoothChannel = 11;
                // The model-file key is built from the channel, so here it reads
                // "Disable_BT_Module_CH11", with "No" when the key is absent.
                btTxTestParameters.DisableModule = this.GetYesNoParameterFromModelFile(device, "Disable_BT_Module_CH" + btTxTestParameters.BluetoothChannel, "No");
                btTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                btTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                btTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                btTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                TestSpec msrPower = new TestSpec();
                // High limit goes first, so the spec gets 20.0 and -20.0 taken from the
                // measurement settings set above.
                msrPower.AddLimits(measParams.HighLimit, measParams.LowLimit);
                btTxTestParameters.MeasuredPower = msrPower;
               

                QualcommBluetoothCwRadiatedTxPro wifitxtest = new QualcommBluetoothCwRadiatedTxPro(btTxTestParameters);


                // The power meter must already be stored in the step cache under "powerMeter"; the
                // same entry is also copied into the inherited powerMeter field below.
                wifitxtest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wifitxtest.SetCalTable(rfCalTable);
                wifitxtest.SetModel(device.Model);
                wifitxtest.SetPortNumber(device.PortNumber);
                wifitxtest.SetInterfaceType(deviceInterfaceType);
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
			    GetDefault(device, "BT_Cal_Initial_Level", "-30");
			    // Execute runs only in Test mode; the mode is set to Test above, so in this method
			    // the measurement always runs.
			    if(btTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test  ) {
                    wifitxtest.Execute();
			    }

                // Virtual dispatch sends the reading to the Cal override when this object is a Cal
                // step.
                rtrnVal = ProcessReadings(wifitxtest.powerReading, device);

			} catch (System.Exception e) {
				Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message);
				rtrnVal = ZendaZa.StepResult.Failed;
			}
			return rtrnVal;
		}

		virtual protected ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
		{
			ZendaZa.StepResult rtrnVal;
			// The pass or fail result comes only from the "BT_TX_PWR" limits in the device's spec;
			// the log line after it does not affect the result.
			rtrnVal = base.CheckLimits(device, "BT_TX_PWR", TxPower);

			Moto.Log.Debug(TAG, "BT test TX Power " + TxPower);
			return rtrnVal;
		}

	}

	/// <summary>
	/// Calibration variant for channel 11. It reuses the Test measurement and replaces only the
	/// handling of the reading.
	/// </summary>
	public class QC_BT_Cw_RadiatedTxPro_CH11_Cal : QC_BT_Cw_RadiatedTxPro_CH11_Test
	{
		protected override ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device) 
		{
				ZendaZa.StepResult rtrnVal = ZendaZa.StepResult.Passed;
				// determine the LSL and USL, use the midpoint as the target power level
				double targetPower;
				double LSL = GetLSL(device, "BT_TX_PWR");
				double USL = GetUSL(device, "BT_TX_PWR");
				// Target is the midpoint of the spec window, for example LSL -5 and USL 5 give 0.
				targetPower = LSL + (USL - LSL) / 2;
				double CalLoss = -99.9;
				double OriginalCalAdjust = -99.9;

				System.Collections.Generic.List<string> existingBtCal = new System.Collections.Generic.List<string>();

				// Looks up this model's existing Bluetooth uplink factors for the channel. The
				// technology and band strings come from the enum names.
				existingBtCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), btTxTestParameters.Band.ToString(), (RfDirection)ZendaZa.RfDirection.Uplink, Convert.ToString(btTxTestParameters.BluetoothChannel), null);

				// Takes the second comma-separated field of the first returned entry as the
				// current factor. An empty list throws here, and TestRun's catch then reports
				// Failed.
				OriginalCalAdjust = Convert.ToDouble(existingBtCal[0].Split(',')[1]);

				Moto.Log.Debug(TAG, "Calibrate-Original BT CAL Factor = " + OriginalCalAdjust);
				Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
				// The old factor is shifted by how far the reading missed the target. For example,
				// factor -30, target 0 and reading -2 give -30 - (0 - (-2)) = -32.
				CalLoss = OriginalCalAdjust - (targetPower - TxPower);

				Moto.Log.Debug(TAG, "Calibrate-Target = " + targetPower);
				Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + CalLoss);
				// The new factor itself must lie within the "BT_TX_PWR_Cal" limits, and this
				// result becomes the step result.
				rtrnVal = base.CheckLimits(device, "BT_TX_PWR_Cal", CalLoss);
				// The factor is stored as "model,band,Uplink,channel,value" whether or not the
				// limit check passed.
				rfCalTable.StoreCalFactor(device.Model + ","
									+ btTxTestParameters.Band + ",Uplink," + btTxTestParameters.BluetoothChannel + ","
									+ CalLoss);
				return rtrnVal;
		}
	}

     /// <summary>
     /// Same transmit power check as the channel 11 class but on channel 1. The model-file key
     /// becomes "Disable_BT_Module_CH1".
     /// </summary>
     public class QC_BT_Cw_RadiatedTxPro_CH1_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        protected QualcommBluetoothCwRadiatedTxProParameters btTxTestParameters;
        protected SignalType technology = SignalType.BLUETOOTH;
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult rtrnVal = ZendaZa.StepResult.Passed;
            new testcommandsharp.BT();
            try
            {
                MeasureProcessing.MeasureProcessParameters measParams = new MeasureProcessing.MeasureProcessParameters();

                measParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                measParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measParams.ProcessName = "TX_POWER";
                measParams.ReadingsToMeetCriteria = 3;
                measParams.Resolution = 1.0;
                measParams.StabilityMaxDeltaAllowed = 1.0;
                measParams.Timeout = 10.0;
                measParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                measParams.HighLimit = 20.0;
                measParams.LowLimit = -20.0;

                btTxTestParameters = new QualcommBluetoothCwRadiatedTxProParameters();
                btTxTestParameters.MeasureProcessTxPower = measParams;
                btTxTestParameters.Band = RfBand.BLUETOOTH;
                btTxTestParameters.BluetoothChannel = 1;
                btTxTestParameters.DisableModule = this.GetYesNoParameterFromModelFile(device, "Disable_BT_Module_CH" + btTxTestParameters.BluetoothChannel, "No");
                btTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
                btTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                btTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                btTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                btTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                TestSpec msrPower = new TestSpec();
                msrPower.AddLimits(measParams.HighLimit, measParams.LowLimit);
                btTxTestParameters.MeasuredPower = msrPower;


                QualcommBluetoothCwRadiatedTxPro wifitxtest = new QualcommBluetoothCwRadiatedTxPro(btTxTestParameters);


                wifitxtest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wifitxtest.SetCalTable(rfCalTable);
                wifitxtest.SetModel(device.Model);
                wifitxtest.SetPortNumber(device.PortNumber);
                wifitxtest.SetInterfaceType(deviceInterfaceType);
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                GetDefault(device, "BT_Cal_Initial_Level", "-30");
                // Always true here because OperatingMode was set to Test a few lines above.
                if (btTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                {
                    wifitxtest.Execute();
                }

                // Dispatches to the channel 1 Cal override when this object is that subclass.
                rtrnVal = ProcessReadings(wifitxtest.powerReading, device);

            }
            catch (System.Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found during QC_BT_Cw_RadiatedTxPro_CH1_Test " + e.Message);
                rtrnVal = ZendaZa.StepResult.Failed;
            }
            return rtrnVal;
        }

        virtual protected ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult rtrnVal;
            rtrnVal = base.CheckLimits(device, "BT_TX_PWR", TxPower);

            Moto.Log.Debug(TAG, "BT test TX Power " + TxPower);
            return rtrnVal;
        }

    }

    /// <summary>
    /// Calibration variant for channel 1; the cal table lookup and the stored record both use
    /// channel 1 from btTxTestParameters.
    /// </summary>
    public class QC_BT_Cw_RadiatedTxPro_CH1_Cal : QC_BT_Cw_RadiatedTxPro_CH1_Test
    {
        protected override ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult rtrnVal = ZendaZa.StepResult.Passed;
            // determine the LSL and USL, use the midpoint as the target power level
            double targetPower;
            double LSL = GetLSL(device, "BT_TX_PWR");
            double USL = GetUSL(device, "BT_TX_PWR");
            // Midpoint target, for example LSL 2 and USL 8 give 2 + 6 / 2 = 5.
            targetPower = LSL + (USL - LSL) / 2;
            double CalLoss = -99.9;
            double OriginalCalAdjust = -99.9;

            System.Collections.Generic.List<string> existingBtCal = new System.Collections.Generic.List<string>();

            existingBtCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), btTxTestParameters.Band.ToString(), (RfDirection)ZendaZa.RfDirection.Uplink, Convert.ToString(btTxTestParameters.BluetoothChannel), null);

            // An empty lookup result throws here, and the base TestRun's catch then turns it into
            // Failed.
            OriginalCalAdjust = Convert.ToDouble(existingBtCal[0].Split(',')[1]);

            Moto.Log.Debug(TAG, "Calibrate-Original BT CAL Factor = " + OriginalCalAdjust);
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // A reading above the target raises the factor, for example factor -30, target 5 and
            // reading 7 give -30 - (5 - 7) = -28.
            CalLoss = OriginalCalAdjust - (targetPower - TxPower);

            Moto.Log.Debug(TAG, "Calibrate-Target = " + targetPower);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + CalLoss);
            rtrnVal = base.CheckLimits(device, "BT_TX_PWR_Cal", CalLoss);
            rfCalTable.StoreCalFactor(device.Model + ","
                                + btTxTestParameters.Band + ",Uplink," + btTxTestParameters.BluetoothChannel + ","
                                + CalLoss);
            return rtrnVal;
        }
    }

    /// <summary>
    /// Channel 39 calibration. It takes the band, channel and btTxTestParameters from
    /// QC_BT_Cw_RadiatedTxPro_CH39_Test and applies the same midpoint correction.
    /// </summary>
    public class QC_BT_Cw_RadiatedTxPro_CH39_Cal : QC_BT_Cw_RadiatedTxPro_CH39_Test
    {
        protected override ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult rtrnVal = ZendaZa.StepResult.Passed;
            // determine the LSL and USL, use the midpoint as the target power level
            double targetPower;
            double LSL = GetLSL(device, "BT_TX_PWR");
            double USL = GetUSL(device, "BT_TX_PWR");
            targetPower = LSL + (USL - LSL) / 2;
            double CalLoss = -99.9;
            double OriginalCalAdjust = -99.9;

            System.Collections.Generic.List<string> existingBtCal = new System.Collections.Generic.List<string>();

            existingBtCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), btTxTestParameters.Band.ToString(), (RfDirection)ZendaZa.RfDirection.Uplink, Convert.ToString(btTxTestParameters.BluetoothChannel), null);

            // The first entry's second comma field is parsed as the existing factor; an empty list
            // throws.
            OriginalCalAdjust = Convert.ToDouble(existingBtCal[0].Split(',')[1]);

            Moto.Log.Debug(TAG, "Calibrate-Original BT CAL Factor = " + OriginalCalAdjust);
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            CalLoss = OriginalCalAdjust - (targetPower - TxPower);

            Moto.Log.Debug(TAG, "Calibrate-Target = " + targetPower);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + CalLoss);
            rtrnVal = base.CheckLimits(device, "BT_TX_PWR_Cal", CalLoss);
            // Stored after the limit check regardless of its result, in the same record layout
            // used for the other channels.
            rfCalTable.StoreCalFactor(device.Model + ","
                                + btTxTestParameters.Band + ",Uplink," + btTxTestParameters.BluetoothChannel + ","
                                + CalLoss);
            return rtrnVal;
        }
    }
}
