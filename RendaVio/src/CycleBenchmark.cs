/*
 * Scores reboot cycling over 30 minutes. Each cycle polls the IMEI over the test command link,
 * reboots into fastboot, polls the fastboot serial number and reboots back, adding both scores to
 * a list. The first cycle that succeeds in setting the fastboot boot mode to factory marks it, and
 * a further test command is sent after the loop. Each poll earns 100 points for connecting within
 * 30 seconds, plus points for its longest run of identical reads over two minutes. The average
 * score must lie between 750 and 999999.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;
using System.Linq;

namespace RendaVio
{
    public class CycleBenchmark : CitTest
    {
        #region Properties
        private string TAG { get { return GetType().FullName; } }
        #endregion

        #region Methods

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var cycleScores = new List<int>();

            var startTime = DateTime.Now;
            // Time is checked only at the top of the loop, so the last cycle starts before 30
            // minutes and can run up to about seven minutes past it.
            var maxTime = TimeSpan.FromMinutes(30);

            bool factoryModeSet = false;

            var tcmd = device.TestCommand();

            while(DateTime.Now.Subtract(startTime).TotalMinutes < maxTime.TotalMinutes)
            {
                var tcmdScore = SerialNumberLoop(device, tcmd);
                cycleScores.Add(tcmdScore);

                Thread.Wait(TimeSpan.FromSeconds(5));

                RebootIntoFastboot(device, tcmd);

                Thread.Wait(TimeSpan.FromSeconds(30));

                var fastbootScore = FastBootLoop(device, tcmd);
                cycleScores.Add(fastbootScore);

                // Factory mode is tried each cycle until one attempt succeeds; a failure is only
                // logged.
                if(factoryModeSet == false)
                {
                    try
                    {
                        tcmd.FastBootOem("config bootmode factory");
                        factoryModeSet = true;
                    }
                    catch(Exception e)
                    {
                        Log.Debug(TAG, "Fastboot set factory mode failed: " + e.Message);
                    }
                }

                Thread.Wait(TimeSpan.FromSeconds(5));

                RebootFromFastboot(device, tcmd);

                Thread.Wait(TimeSpan.FromSeconds(60));                
            }

            if(factoryModeSet == true)
            {
                try
                {
                    tcmd.Send("0108", "0100090000");
                }
                catch(Exception e)
                {
                    Log.Debug(TAG, "Clear factory mode failed: " + e.Message);
                }
            }


            // The list is never empty, because the first loop check comes right after startTime is
            // set; both kinds of score weigh equally, e.g. 1000 and 600 average 800, which passes
            // the 750 floor.
            var bestScore = cycleScores.Average();

            return CheckLimits(device, "DEVICE_SCORE", bestScore, 750, 999999);
        }

        private int FastBootLoop(IDevice device, ITestCommand tcmd)
        {
            int score = 0;

            DateTime startTime = DateTime.Now;

            bool connected = false;
            // A failed read is retried each second for up to 30 seconds; any success earns 100
            // points.
            while(DateTime.Now.Subtract(startTime).TotalSeconds < 30)
            {
                try
                {
                    tcmd.FastBootSn();
                }
                catch(Exception e)
                {
                    Log.Debug(TAG, "Reconnect fastboot SN read failed: " + e.Message);
                    Thread.Wait(TimeSpan.FromSeconds(1));
                    continue;
                }
                connected = true;
                break;
            }

            if(connected == false)
            {
                Log.Error(TAG, "Could not connect to fastboot");
                // Without a connection the score is 0 and polling is skipped.
                return score;
            }
            else
            {
                score += 100;
            }

            startTime = DateTime.Now;

            var lastSn = string.Empty;
            // currentCurrentSnCount is the length of the current run of identical reads;
            // currentBestSnCount is the longest run so far.
            var currentCurrentSnCount = 0;
            var currentBestSnCount = 0;
            while(DateTime.Now.Subtract(startTime).TotalMinutes < 2)
            {
                var currentSn = string.Empty;
                try
                {
                    currentSn = tcmd.FastBootSn();
                }
                catch(Exception e)
                {
                    Log.Error(TAG, "Fastboot SN read failed: " + e.Message);
                    Thread.Wait(TimeSpan.FromSeconds(1));
                    continue;
                }

                if (currentSn != lastSn)
                {
                    currentCurrentSnCount = 0;
                    lastSn = currentSn;
                }

                // Each good read adds one after a 100 ms pause, so a two-minute poll counts at
                // most about 1200.
                Thread.Wait(TimeSpan.FromMilliseconds(100));

                currentCurrentSnCount++;
                if(currentCurrentSnCount > currentBestSnCount)
                {
                    currentBestSnCount = currentCurrentSnCount;
                }
            }

            // Fastboot runs weigh 11 × 0.9 = 9.9, e.g. a best run of 100 adds 990 for 1090 in all,
            // while IMEI runs weigh only 0.9.
            score += (int)(currentBestSnCount * 11 * 0.9);
            return score;
        }

        private int SerialNumberLoop(IDevice device, ITestCommand tcmd)
        {
            int score = 0;

            DateTime startTime = DateTime.Now;

            bool connected = false;
            while(DateTime.Now.Subtract(startTime).TotalSeconds < 30)
            {
                try
                {
                    // The IMEI read is both the connection probe and the polled value.
                    tcmd.Imei("04262602");
                }
                catch(Exception e)
                {
                    Log.Debug(TAG, "Reconnect IMEI read failed: " + e.Message);
                    Thread.Wait(TimeSpan.FromSeconds(1));
                    continue;
                }
                connected = true;
                break;
            }

            if(connected == false)
            {
                Log.Error(TAG, "Could not connect to TCMD");
                return score;
            }
            else
            {
                score += 100;
            }

            startTime = DateTime.Now;

            var lastSn = string.Empty;
            var currentCurrentSnCount = 0;
            var currentBestSnCount = 0;
            while(DateTime.Now.Subtract(startTime).TotalMinutes < 2)
            {
                var currentSn = string.Empty;
                try
                {
                    currentSn = tcmd.Imei("04262602");
                }
                catch(Exception e)
                {
                    Log.Error(TAG, "IMEI read failed: " + e.Message);
                    Thread.Wait(TimeSpan.FromSeconds(1));
                    continue;
                }

                if (currentSn != lastSn)
                {
                    currentCurrentSnCount = 0;
                    lastSn = currentSn;
                }

                Thread.Wait(TimeSpan.FromMilliseconds(100));

                currentCurrentSnCount++;
                if(currentCurrentSnCount > currentBestSnCount)
                {
                    currentBestSnCount = currentCurrentSnCount;
                }

                // A disconnect ends polling after a two-second pause and weighs the best run at
                // 0.75, e.g. a run of 400 adds 300 instead of 360.
                if(device.Disconnected)
                {
                    Log.Error(TAG, "Disconnected");
                    Thread.Wait(TimeSpan.FromSeconds(2));
                    return score + (int)(currentBestSnCount * 0.75);
                }
            }

            // E.g. a connection and a best run of 1000 give 100 + 900 = 1000.
            score += (int)(currentBestSnCount * 0.9);
            return score;
        }

        /// <summary>
        /// Failures here and in RebootFromFastboot are only logged; if the device never arrives,
        /// the next 30-second connect wait earns no points.
        /// </summary>
        private void RebootIntoFastboot(IDevice device, ITestCommand tcmd)
        {
            try
            {
                tcmd.Send("000D", "01");
            }
            catch(Exception e)
            {
                Log.Error(TAG, "Reboot into fastboot failed: " + e.Message);
            }
        }

        private void RebootFromFastboot(IDevice device, ITestCommand tcmd)
        {
            try
            {
                tcmd.FastBootReboot();
            }
            catch(Exception e)
            {
                Log.Error(TAG, "Reboot from fastboot failed: " + e.Message);
            }
        }

        #endregion
    }
}
