/*
 * Calibrates the phone's barometer against a Druck8100 reference gauge and records the outcome for
 * the EMS upload step. Each attempt reads the gauge under a machine-wide named mutex, sends the
 * reading to the phone as hex through the cached "tcmd" channel, and converts the phone's reply
 * into an offset in hPa. ProcessReadings checks that offset against limits and stores the limits
 * used. The first passing attempt stops the loop, and the final pass or fail is cached under this
 * class's name.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ZendaZa;
using Pritatro.NexTestEquipment;


namespace BriveDor
{
	public class BaroMeter_Calibration : RfTest
	{
		protected string TAG => this.GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			/*FIELDS :
				Barometer_Calibrated_Offset_hPa
				Pressure_From_Druck8100_Pa
			*/
			Mutex mutex = new Mutex(false, "OperateComPort");

			// Only 0 means pass; if no "tcmd" channel is cached on any attempt, this stays -1 and
			// the step fails.
			int BarometerCal = -1;
			try
			{
				// 0 means the port is not configured, so it is looked up from Device Manager
				// instead.
				int com = GetDefault(device,"Druck8100_ComPort",0);
				if (com == 0)
				{
					com = Druck8100BarometerControl.GetDruck8100ComPortFromDeviceManager();
				}
				if (com <= 0)
				{
					string errmsg = "Druck8100 Com Port invalid:" + com;
					Torlalio.Log.Error(TAG, errmsg);
					throw new Exception(errmsg);
				}
				int RetryOnCalFail = GetDefault(device,"Retry_On_Barometer_Sensor_Cal",3);
				// A retry count of zero or less runs no attempt, so the step fails.
				for (int i = 0; i < RetryOnCalFail; i++)
				{
					Druck8100BarometerControl druck8100 = new Druck8100BarometerControl(com,new Pritatro.NexTestEquipment.LoggingHandler(Testapplication_NSFT.LoggingHandler));
					mutex.WaitOne();//防止多品并行测试时冲突.
					double PressureFromReferenceBoardInPa;
					try
					{
						PressureFromReferenceBoardInPa = druck8100.ReadPressureInPa(com);
					}
					finally
					{
						mutex.ReleaseMutex();
					}

					// For example 101325.4 Pa becomes 10132540 (0.01 Pa), hex "9A9BFC", padded to
					// 8 digits as "009A9BFC".
					double PressureFromReferenceBoardIn001Pa = (Convert.ToDouble(PressureFromReferenceBoardInPa) * 100); //convert Pa to 001Pa
					// The cast drops any fraction below 0.01 Pa before the hex conversion.
					string hexvalue = Convert.ToString((int)PressureFromReferenceBoardIn001Pa, 16).ToUpper();
					Torlalio.Log.Info(TAG,string.Format("Pressure read from Druck8100 convert to 0.01Pa={0}(0.01Pa), In Hextring is {1} ",PressureFromReferenceBoardIn001Pa,hexvalue));
					
					// Shorter hex strings are padded to 8 digits; longer ones are left unchanged.
					hexvalue = hexvalue.PadLeft(8, '0');
					
					ITestCommand cmd = cache.Read<ITestCommand>("tcmd");
					if (cmd != null)
					{
						string appid = "0098";
						string inputdata = "02" + hexvalue;
						
						string rcvdata = cmd.Send(appid, inputdata);
						Torlalio.Log.Debug(TAG, "Response from phone:" + rcvdata);
						
						//  result: barometer calibration offset
						double dBarometerCalOffset = Convert.ToInt32(rcvdata, 16);
						// The reply is parsed as a 32-bit hex value, so an 8-digit reply with its
						// top bit set gives a negative offset; for example, "000003E8" = 1000
						// gives 0.1 hPa.
						dBarometerCalOffset = dBarometerCalOffset / 10000; //change from 0.0001hPa to hPa;
						Torlalio.Log.Debug(TAG, string.Format("Barometer Calibrated Offset is {0}(hPa).", dBarometerCalOffset));
						// Stored on every attempt, so the upload step sees the last attempt's
						// offset.
						cache.Store(GetType().Name+"_testreading", dBarometerCalOffset.ToString());
						BarometerCal = ProcessReadings(device, cache, dBarometerCalOffset, PressureFromReferenceBoardInPa);
					}
					if (BarometerCal == 0)
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
				BarometerCal = -1;
			}
			finally
			{
				mutex.Dispose();
			}
			
			if (BarometerCal == 0)
			{
				// BaroMeter_UploadTestResultToEMS reads these "_passfail", "_testreading" and
				// limit keys by this class's name.
				cache.Store(GetType().Name+"_passfail", "P");
				return StepResult.Passed;
			}
			else
			{
				cache.Store(GetType().Name+"_passfail", "F");
				return StepResult.Failed;
			}
			
		}

		/// <summary>
		/// Process Barometer data to check for the passing criteria.
		/// </summary>
		private int ProcessReadings(IDevice device, ICache cache, double offsetvalue, double druck8100ReadingInPa)
		{
			// The gauge reading is checked only for its limit record; its result is ignored, and
			// only the offset decides pass or fail.
			CheckLimits(device, "Pressure_From_Druck8100_Pa", druck8100ReadingInPa);

			string measResult = "Barometer_Calibrated_Offset_hPa";

			StepResult result = CheckLimits(device, measResult, offsetvalue);
			
			// Store the limits we ACTUALLY used
			cache.Store(GetType().Name + "_highlimit", this.GetUSL(device, measResult).ToString());
			cache.Store(GetType().Name + "_lowlimit", this.GetLSL(device, measResult).ToString());

			if (result == StepResult.Passed)
			{
				return 0;
			}
			return -1;
		}
	}
}
