/*
 * Verifies GPS reception through qcom. The device is put into FTM and SA RF verify mode with GPS
 * logging on. CN0 and frequency offset are then polled until five samples with positive CN0 are
 * collected or the retries run out, and the integer averages go to ProcessReadings. The base
 * ProcessReadings scales both values and needs both limit checks to pass. GpsCalibrateRf overrides
 * it to store a cal factor instead. Any exception aborts the step.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class GpsVerifyRf : RfTest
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

                qcom.SetFTM();
                qcom.SetSARFVerifyMode();
                qcom.EnableGPSLogging();
                System.Threading.Thread.Sleep(2000);

                // Get CN0 and frequency offset values
                int CN0 = 0;
                int FreqOffset = -999999;
                int CN0Avg = 0;
                int FreqOffsetAvg = 0;
                int sample_counter = 0;
                int retries = 0;
                // Polls at most 61 times, with retries running from 0 to 60. It breaks once five
                // readings with CN0 > 0 have been summed.
                do
                {
                    qcom.GetGPSCN0(ref CN0, ref FreqOffset);
                    Log.Debug(TAG, "GPS CN0 [" + retries + "] =" + CN0);
                    Log.Debug(TAG, "GPS Freq Offset [" + retries + "] =" + FreqOffset);
                    if (CN0 > 0)
                    {
                        Log.Debug(TAG, "GPS CN0 > 0 - Good Measurement");
                        Log.Debug(TAG, "GPS CN0 [" + sample_counter + "] =" + CN0);
                        Log.Debug(TAG, "GPS Freq Offset [" + sample_counter + "] =" + FreqOffset);
                        CN0Avg = CN0Avg + CN0;
                        FreqOffsetAvg = FreqOffsetAvg + FreqOffset;
                        sample_counter++;
                    }
                    if (sample_counter >= 5) break;
                } while (retries++ < 60);

                Log.Debug(TAG, "GPS CN0 Loop total Retries: " + retries);
                if (sample_counter > 0)
                {
                    // Integer division truncates both averages. With no good sample, the zero sums
                    // are passed on unchanged.
                    CN0Avg = CN0Avg / sample_counter;
                    FreqOffsetAvg = FreqOffsetAvg / sample_counter;
                    Log.Debug(TAG, "CN0 Avg: " + CN0Avg);
                    Log.Debug(TAG, "Freq Offset Avg: " + FreqOffsetAvg);
                }
                ret = ProcessReadings(CN0Avg, FreqOffsetAvg, device);

                System.Threading.Thread.Sleep(1000);
                // Logging is disabled and SA mode exited only when nothing above threw.
                qcom.DisableGPSLogging();
                qcom.GPSExitSA();
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Exception found while executing GpsVerifyRf");
                Log.Debug(TAG, "Ex " + ex.Message);
                ret = StepResult.Aborted;
            }

            return ret;
        }

        protected virtual StepResult ProcessReadings(int CN0, int FreqOffset, IDevice device)
        {
            StepResult ret = StepResult.Passed;
            StepResult resultPass = StepResult.Passed;
            
            double CN0_dc;
            double FreqOffset_dc;

            // CN0 is divided by 10 and the offset by 1000, so CN0 423 becomes 42.3 and offset
            // -1500 becomes -1.5. The zero branches give the same 0.0 as the division.
            if (CN0 == 0)
            {
                CN0_dc = 0.0;
            }
            else
            {
                CN0_dc = (double)CN0 / 10;
            }
            if (FreqOffset == 0)
            {
                FreqOffset_dc = 0.0;
            }
            else
            {
                FreqOffset_dc = (double)FreqOffset / 1000;
            }

            // Both checks run before combining, and the step passes only if both pass.
            StepResult gpsCN0 = CheckLimits(device, "GPS_CN0", CN0_dc);
            ret = CheckLimits(device, "GPS_FREQ_OFFSET", FreqOffset_dc);

            if (gpsCN0 == StepResult.Passed && ret == StepResult.Passed)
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
