/*
 * Verifies GPS reception through blan. It enters GPS test mode, which must answer "00". It then
 * polls CN0, frequency offset and jitter until three samples with positive CN0 are collected or
 * the retries run out, averages them, and hands the averages to ProcessReadings. The base
 * ProcessReadings scales each value and passes only if all three limit checks pass.
 * DaliGpsCalibrateRf overrides it to compute a cal factor instead. Any exception aborts the step.
 */
using System;
using ZendaZa;
using Moto;
using System.Threading;


namespace BriveDor
{
    public class DaliGpsVerifyRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            StepResult ret = StepResult.Passed;
            try
            {
                String enter_gps_rsp = null;

                enter_gps_rsp = blan.Enter_GPS_Test_Mode();
                Log.Debug(TAG, "Enter GPS status: " + enter_gps_rsp);
                // A response other than "00" throws here, and the catch below turns it into
                // Aborted without exiting GPS test mode.
                if (!enter_gps_rsp.Equals("00")) throw new Exception("Enter GPS didn't return 00");

                Thread.Sleep(2000);

                // Get CN0 and frequency offset values	
                int CN0 = 0;
                double FreqOffset = -999999;
                int CN0Avg = 0;
                double FreqOffsetAvg = 0;
                int sample_counter = 0;
                int retries = 0;
                int jitter = 0;
                int jitterAvg = 0;

                // Polls at most 61 times, because retries is compared before its post-increment
                // and so runs from 0 through 60. It breaks early once three readings with CN0 > 0
                // have been summed. Readings with CN0 of 0 or less are not counted.
                do
                {
                    blan.GetGPSCN0(ref CN0, ref FreqOffset, ref jitter);
                    Log.Debug(TAG, "GPS CN0 [" + retries + "] =" + CN0);
                    Log.Debug(TAG, "GPS Freq Offset [" + retries + "] =" + FreqOffset);
                    if (CN0 > 0)
                    {
                        Log.Debug(TAG, "GPS CN0 > 0 - Good Measurement");
                        Log.Debug(TAG, "GPS CN0 [" + sample_counter + "] =" + CN0);
                        Log.Debug(TAG, "GPS Freq Offset [" + sample_counter + "] =" + FreqOffset);
                        CN0Avg = CN0Avg + CN0;
                        FreqOffsetAvg = FreqOffsetAvg + FreqOffset;
                        jitterAvg = jitterAvg + jitter;
                        sample_counter++;
                    }
                    if (sample_counter >= 3) break;
                } while (retries++ < 60);

                // After the retry limit this logs 61. After an early break it logs the index of
                // the last poll.
                Log.Debug(TAG, "GPS CN0 Loop total Retries: " + retries);
                // With no good sample the sums stay 0, and zeros are passed on to ProcessReadings.
                if (sample_counter > 0)
                {
                    // Integer division truncates the CN0 and jitter averages: 4210+4230+4215 =
                    // 12655, and 12655 / 3 = 4218.
                    CN0Avg = CN0Avg / sample_counter;
                    FreqOffsetAvg = FreqOffsetAvg / sample_counter;
                    jitterAvg = jitterAvg / sample_counter;

                    Log.Debug(TAG, "CN0 Avg: " + CN0Avg);
                    Log.Debug(TAG, "Freq Offset Avg: " + FreqOffsetAvg);
                    Log.Debug(TAG, "Jitter Avg: " + jitterAvg);
                }
                ret = ProcessReadings(CN0Avg, FreqOffsetAvg, jitterAvg, device);

                Thread.Sleep(1000);
                // Test mode is exited only when nothing above threw.
                blan.Exit_GPS_Test_Mode();
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Exception found while executing GpsVerifyRf");
                Log.Debug(TAG, "Ex " + ex.Message);
                ret = StepResult.Aborted;
            }

            return ret;
        }

        protected virtual StepResult ProcessReadings(int CN0, double FreqOffset, int Jitter, IDevice device)
        {
            StepResult ret = StepResult.Passed;
            StepResult resultPass = StepResult.Passed;
            StepResult resultFail = StepResult.Failed;
            
            double CN0_dc;
            double FreqOffset_dc;
            double Jitter_dc;

            // CN0 and jitter arrive in hundredths and are divided by 100 (4218 becomes 42.18),
            // while the frequency offset is used as is. The zero branches give the same 0.0 that
            // the division would.
            if (CN0 == 0)
            {
                CN0_dc = 0.0;
            }
            else
            {
                CN0_dc = (double)CN0 / 100;
            }
            if (FreqOffset == 0)
            {
                FreqOffset_dc = 0.0;
            }
            else
            {
                FreqOffset_dc = FreqOffset;
            }
            if (Jitter == 0)
            {
                Jitter_dc = 0.0;
            }
            else
            {
                Jitter_dc = (double)Jitter / 100;
            }

            // All three checks run before the combined verdict. ret holds the frequency-offset
            // result and resultFail holds the jitter result.
            StepResult gpsCNResult = CheckLimits(device, "GPS_CN0", CN0_dc);
            ret = CheckLimits(device, "GPS_FREQ_OFFSET", FreqOffset_dc);
            resultFail = CheckLimits(device, "GPS_TCXO_PASE_JITTER", Jitter_dc);

            // The step passes only when CN0, frequency offset and jitter all pass.
            if (gpsCNResult == StepResult.Passed && ret == StepResult.Passed && resultFail == StepResult.Passed)
            {
                resultPass = StepResult.Passed;
            }
            else
            {
                resultPass = StepResult.Failed;
            }

            return resultPass;
        }
    }
}
