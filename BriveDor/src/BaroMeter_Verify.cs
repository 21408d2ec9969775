/*
 * Reads pressure from a Druck8100 gauge on a COM port and from the phone through a test command.
 * It compares the two against configured limits and passes when their difference is within them.
 * Gauge access is serialised across processes by a named mutex, and a failed comparison is
 * repeated up to the configured count.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ZendaZa;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
	public class BaroMeter_Verify : RfTest
	{
		protected string TAG => this.GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			/*FIELDS :
				Barometer_Value_Difference_PhoneVsReference 
				Pressure_From_Phone_Pa 
				Pressure_From_Druck8100_Pa
			*/
			Mutex mutex = new Mutex(false, "OpenComPort");

			int BarometerVerify = -1;
			try
			{
				int com = GetDefault(device,"Druck8100_ComPort",0);

				// A port of 0 means it was not configured, so it is looked up from the device
				// manager instead. Any result that is still 0 or below stops the step.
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
				
				int RetryOnCalFail = GetDefault(device,"Retry_On_Barometer_Sensor_Cal",2);
				// With a retry count of 0 or less, the loop body never runs and the step fails. An
				// exception anywhere inside the loop ends all remaining tries, because the catch
				// is outside it.
				for (int i = 0; i < RetryOnCalFail; i++)
				{
					Druck8100BarometerControl druck8100 = new Druck8100BarometerControl(com,new Pritatro.NexTestEquipment.LoggingHandler(Testapplication_NSFT.LoggingHandler));
					// The named mutex is shared by every process on the machine, so parallel
					// stations take turns on the gauge. It is released even when the read throws.
					double PressureFromReferenceBoardInPa;
					mutex.WaitOne();//防止多品并行测试时冲突.
					try
					{
						PressureFromReferenceBoardInPa = druck8100.ReadPressureInPa(com);
					}
					finally
					{
						mutex.ReleaseMutex();
					}
					Torlalio.Log.Debug(TAG, "Pressure read from Druck8100 in Pa:" + PressureFromReferenceBoardInPa);
						
					//Pressure$04	$01	Controling of streaming pressure values	M	20	0x0098	d4	id[4byte],rs8=01	ack[3byte],rs16:pressure in hPa,rf8=FF

					ITestCommand cmd = cache.Read<ITestCommand>("tcmd");
					// Without a cached test command, this attempt leaves the result unchanged, so
					// the loop simply tries again.
					if (cmd != null)
					{
						string appid = "0098";
						string inputdata = "01";
						
						string rcvdata = cmd.Send(appid, inputdata).Trim();
						Torlalio.Log.Debug(TAG, "Response from phone:" + rcvdata);

						string rceived_value = "";
						// The first two characters are the phone's status code, and "00" means
						// success. The rest is the pressure in hexadecimal hPa. For example,
						// "0003F5" gives 0x3F5 = 1013 hPa, which is 101300 Pa.
						if (rcvdata.Substring(0, 2) == "00")
						{
							Torlalio.Log.Info(TAG, "Response indicate tcmd pass.");
							rceived_value = rcvdata.Substring(2);
							Torlalio.Log.Debug(TAG, "Pressure read from phone in Hex:" + rceived_value);
						}
						else
						{
							string errmsg = "Response indicate tcmd fail.";
							Torlalio.Log.Info(TAG, errmsg);
							throw new Exception(errmsg);
						}
						int PressureFromPhoneIn100Pa = Convert.ToInt32(rceived_value, 16);
						Torlalio.Log.Debug(TAG, "Pressure read from phone is:" + string.Format("{0}hPa = {1}Pa", PressureFromPhoneIn100Pa.ToString(),PressureFromPhoneIn100Pa * 100));
						BarometerVerify = ProcessReadings(device, PressureFromPhoneIn100Pa * 100, PressureFromReferenceBoardInPa);
					}
					if (BarometerVerify == 0)
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
				BarometerVerify = -1;
			}

			if (BarometerVerify == 0)
			{
				return StepResult.Passed;
			}

			return StepResult.Failed;
		}

		/// <summary>
		/// Process Barometer data to check for the passing criteria.
		/// </summary>
		private int ProcessReadings(IDevice device, double _PressureFromPhoneInPa, double PressureFromReferenceBoardInPa)
		{
			// The phone and reference readings are checked against their own limits, but those
			// results are not used. Only the difference check decides the return value.
			CheckLimits(device, "Pressure_From_Phone_Pa", _PressureFromPhoneInPa);			
			CheckLimits(device, "Pressure_From_Druck8100_Pa", PressureFromReferenceBoardInPa);

			string measResult = "Barometer_Value_Difference_PhoneVsReference";
			// The difference is phone minus reference. For example, 101300 − 101250 = 50 Pa, while
			// a lower phone reading gives a negative value.
			double _MeasurementResult = (_PressureFromPhoneInPa - PressureFromReferenceBoardInPa);

			Torlalio.Log.Debug(TAG, "Barometer_Value_Difference_PhoneVsReference:" + _MeasurementResult);

			if (CheckLimits(device, measResult, _MeasurementResult) == StepResult.Passed)
			{
				return 0;
			}
			return -1;
		}
	}
}
