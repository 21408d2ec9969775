using System;
using System.Diagnostics;
using System.Linq;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;
using System.Threading;
using MeasureProcessing;

namespace BriveDor
{
    /// <summary>
    /// Test step that builds fixed GPS C/N0 parameters, runs one operating mode of the Gen8 GPS
    /// test and hands the readings to ProcessReadings; any exception becomes SR_Error.
    /// </summary>
    public class QC_Rad_Gps_CN0_Init : RfTest
    {
        protected ZendaZa.ICitUser citUser;

        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected QualcommRadiatedGpsGen8Parameters parameters;

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult status = ZendaZa.StepResult.Passed;

            try
            {

                // Stable criterion with 3 readings within 1 of each other, capped at 100 readings;
                // the averaged value is returned. Limits of 0 here are not the pass limits, which
                // come from the spec tokens.
                MeasureProcessParameters signalProcessParameter = new MeasureProcessParameters
                {
                    HighLimit = 0,//Power value high limit
                    LowLimit = 0, //Power value low limit
                    MaxReadingsAllowed = 100, //Maximum times to measure base on the stability
                    MeasureCriteria = MeasureCriteria.Stable,// this is measure criteria, like for stable using only
                    MeasureReturnType = MeasureReturnType.Average,//Measurement return type, it can be minimum, maximum,      last or averead for all measurements
                    ProcessName = "SIGNAL_LEVEL",//Spec token, used to get the unit name, the resaults acquire during the measurement will be send to the stack
                    ReadingsToMeetCriteria = 3,//How many stable measurements to get before getting a measuremnt if there 
                                               //use the stability criteria
                    Resolution = .1,//Measurement used for staility check
                    StabilityMaxDeltaAllowed = 1, //Staility check if measurement[n] - measurement[n+1] < StabiliteMaxDeltaAllowed then its pass the 
                                                  //stability check
                    Timeout = -1 // Timeout for the measurement if -1 then is not measurment timeout

                };





                // Same stability settings as the signal level, applied to the frequency offset
                // reading in kHz.
                MeasureProcessParameters downlinkFreqOffsetProcessParameter = new MeasureProcessParameters
                {
                    HighLimit = 0,//Power value high limit
                    LowLimit = 0, //Power value low limit
                    MaxReadingsAllowed = 100, //Maximum times to measure base on the stability
                    MeasureCriteria = MeasureCriteria.Stable,// this is measure criteria, like for stable using only
                    MeasureReturnType = MeasureReturnType.Average,//Measurement return type, it can be minimum, maximum,      last or averead for all measurements
                    ProcessName = "RX_FREQUENCY_OFFSET",//Spec token, used to get the unit name, the resaults acquire during the measurement will be send to the stack
                    ReadingsToMeetCriteria = 3,//How many stable measurements to get before getting a measuremnt if there 
                    //use the stability criteria
                    Resolution = .1,//Measurement used for staility check
                    StabilityMaxDeltaAllowed = 1, //Staility check if measurement[n] - measurement[n+1] < StabiliteMaxDeltaAllowed then its pass the 
                    //stability check
                    Timeout = -1 // Timeout for the measurement if -1 then is not measurment timeout

                };


                //Parameters
                parameters = new QualcommRadiatedGpsGen8Parameters
                {
                    Band = RfBand.GPS,
                    Channel = 1,
                    MeasureProcessRxSignal = signalProcessParameter,
                    MeasureProcessRxFreq = downlinkFreqOffsetProcessParameter,
                    OperatingMode = RadiatedRxParameters.operatingMode.InitDevice,
                    DownlinkFreqOffset = 0.1,
                    DisableModule = YesNoParameter.Yes,
                    DownlinkLevel = -115,
                    ReadPgaGain = YesNoParameter.No,
                    SampleCnt1k = 32,
                    Integrations = 10
                };



                // Must be set before the GPS test object reads it: the constructor builds the
                // timer lookup key from this unit's id.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;
                QualcommRadiatedGpsGen8 gpsTest = new QualcommRadiatedGpsGen8(parameters);

                // The signal generator must be set before any mode runs, since InitDevice and
                // Execute drive it.
                gpsTest.SetSignalGenerator(cache.Read<ZendaZa.ITestSet>("testSet"));
                gpsTest.SetPortNumber(device.PortNumber);
                gpsTest.SetInterfaceType(deviceInterfaceType);

                testSet = cache.Read<ZendaZa.ITestSet>("testSet");

                if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.InitDevice)
                {
                    gpsTest.InitDevice();
                }
                else
                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                {
                    gpsTest.Execute();
                }
                else
                        if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test_No_InitDevice)
                {
                    gpsTest.ExecuteNoInitDevice();
                }
                else
                            if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.DisableModule)
                {
                    gpsTest.DisableModule();
                }

                // In InitDevice and DisableModule modes no measurement runs, so both values stay
                // NaN.
                status = ProcessReadings(gpsTest.CN0Value, gpsTest.freqOffset, device);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                // Errors are logged and reported as SR_Error instead of propagating, so the
                // sequence sees a result either way.
                status = ZendaZa.StepResult.Failed;
            }

            return status;
        }

        /// <summary>
        /// Derived steps override this to judge the readings; the base only continues.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double CN0value, double FreqOffset, ZendaZa.IDevice device)
        {
            return ZendaZa.StepResult.Passed;
        }

    }
}
