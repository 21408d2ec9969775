/*
 * Drives MeasureProcess with fixed reading sequences to exercise each MeasureCriteria and
 * MeasureReturnType. Every test follows the same pattern: build a MeasureProcessParameters,
 * construct a MeasureProcess from it, call ProcessNextReading one value at a time until
 * MeasurementDone turns true, then read FinalMeasurement. Several tests then call
 * ClearMeasurement, change one setting on process.Parameters and replay the same data from the
 * start, so one process instance covers two cases. Each loop indexes its array with no bound
 * check, so the process must finish before the data runs out or data[i] throws
 * IndexOutOfRangeException.
 */
using System.Windows.Forms;

namespace MeasureProcessing
{
    internal static class MeasureProcessSelfTest
    {
        /// <summary>
        /// Runs all self tests of the measurement process.
        /// </summary>
        public static void SelfTest()
        {
            // Tests run one after another on the calling thread, and SelfTestTimeout runs last
            // with a five second sleep per reading, so this call can block for a long time.
            SelfTestStability();
            SelfTestStableInSpec();
            SelfTestUnstableReadings();
            SelfTestStableMaxMin();
            SelfTestInSpec();
            SelfTestStabilityWithResolution();
            SelfTestStability2();
            SelfTestTimeout();
        }

        /// <summary>
        /// Test the stability criteria.
        /// </summary>
        public static void SelfTestStability()
        {
            // The first three readings, 1.5, 2.5 and 3.5, span 2.0, which is within the 2.5 delta
            // allowed below.
            var data = new double[] {1.5, 2.5, 3.5, 5, 2, 3, 2.5, 6};

            var parameters = new MeasureProcessParameters()
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.Stable,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 8,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 2.5,
                HighLimit = double.MaxValue,
                LowLimit = double.MinValue,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Average,
                LoggingHandler = null
            };
           
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            var result = process.FinalMeasurement;

            // ClearMeasurement comes before the parameter change so the replay starts from the
            // first reading again with i reset to 0.
            process.ClearMeasurement();
            process.Parameters.ReadingsToMeetCriteria = 2;
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            result = process.FinalMeasurement;
        }

        /// <summary>
        /// Test the stablity + limits criteria.
        /// </summary>
        public static void SelfTestStableInSpec()
        {
            // Readings 3, 3.5 and 4 span 1.0, within the 1.5 delta, and all lie inside the 3 to 6
            // limits; the earlier 1.5, 2.5 and 2 fall below LowLimit.
            var data = new double[] {1.5, 2.5, 2, 3, 3.5, 4, 3.5, 6, 5, 5};
            var parameters = new MeasureProcessParameters
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.StableInSpec,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 10,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 1.5,
                HighLimit = 6,
                LowLimit = 3,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Average,
                LoggingHandler = null
            };
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            var result = process.FinalMeasurement;
        }

        /// <summary>
        /// Test the reading count.  This is set up to show reading count working with max/min.
        /// </summary>
        public static void SelfTestStableMaxMin()
        {
            // The array holds exactly ReadingsToMeetCriteria readings, so every value is consumed;
            // the largest is 9 and the smallest 1.1.
            var data = new double[] {1.5, 1.1, 9, 3, 3.5};

            var parameters = new MeasureProcessParameters()
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.ReadingCount,
                ReadingsToMeetCriteria = 5,
                MaxReadingsAllowed = 10,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 1.5,
                HighLimit = double.MaxValue,
                LowLimit = double.MinValue,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Max,
                LoggingHandler = null
            };
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            var result = process.FinalMeasurement;

            process.ClearMeasurement();
            // Only the return type changes, so the replay over the same five readings exercises
            // Min against the Max run above.
            process.Parameters.MeasureReturnType = MeasureReturnType.Min;
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            result = process.FinalMeasurement;
        }

        /// <summary>
        /// Test stable criteria with unstable readings.
        /// </summary>
        public static void SelfTestUnstableReadings()
        {
            // No three consecutive readings span 2 or less: 3.1, 2.4, 7.5 span 5.1; 2.4, 7.5, 4.5
            // span 5.1; 7.5, 4.5, 3.2 span 4.3. MaxReadingsAllowed equals the array length of 5.
            var data = new double[] {3.1, 2.4, 7.5, 4.5, 3.2};

            var parameters = new MeasureProcessParameters()
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.Stable,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 5,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 2,
                HighLimit = double.MaxValue,
                LowLimit = double.MinValue,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Average,
                LoggingHandler = null
            };
            
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }

            // The replay uses unchanged parameters, so it walks the same five unstable readings
            // again.
            process.ClearMeasurement();
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
        }

        /// <summary>
        /// Test the in-spec criteria.
        /// </summary>
        public static void SelfTestInSpec()
        {
            // With limits 3 to 6 only the readings 4 and 6 are in range; the array length matches
            // MaxReadingsAllowed of 5.
            var data = new double[] {1, 2, 4, 6, 2};

            var parameters = new MeasureProcessParameters
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.InSpec,
                ReadingsToMeetCriteria = 2,
                MaxReadingsAllowed = 5,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 1.5,
                HighLimit = 6,
                LowLimit = 3,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Max,
                LoggingHandler = null
            };
            
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
            var result = process.FinalMeasurement;

            process.ClearMeasurement();
            // After the change to 7 to 10, none of the five readings is in range.
            process.Parameters.HighLimit = 10;
            process.Parameters.LowLimit = 7;
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
            result = process.FinalMeasurement;
        }

        /// <summary>
        /// Test stability with resolution and test last one.
        /// </summary>
        public static void SelfTestStabilityWithResolution()
        {
            // Readings 1.59, 1.62 and 1.64 span 0.05, well inside the 0.2 delta; the final reading
            // is 1.66.
            var data = new double[] {1.24, 1.47, 1.59, 1.62, 1.64, 1.66};

            var parameters = new MeasureProcessParameters
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.Stable,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 6,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 0.2,
                HighLimit = double.MaxValue,
                LowLimit = double.MinValue,
                LimitMeasCode = "",
                Resolution = 0.1,
                MeasureReturnType = MeasureReturnType.LastOne,
                LoggingHandler = null
            };
            
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
            var result = process.FinalMeasurement;

            process.ClearMeasurement();
            // The replay uses the same readings with Resolution set to 0, so the two
            // FinalMeasurement values can be compared across resolution settings.
            process.Parameters.Resolution = 0;
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
            result = process.FinalMeasurement;
        }

        /// <summary>
        /// Test stable in-spec criteria with unstable readings.
        /// </summary>
        public static void SelfTestStability2()
        {
            // The first three readings lie below the 21 LowLimit; 21.283, 21.419 and 21.547 span
            // 0.264, within the 0.4 delta and inside 21 to 23.
            var data = new double[] {19.872, 18.912, 20.091, 21.283, 21.419, 21.547, 21.357, 21.421};

            var parameters = new MeasureProcessParameters()
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.StableInSpec,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 8,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 0.4,
                HighLimit = 23,
                LowLimit = 21,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Average,
                LoggingHandler = null
            };
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
        }

        /// <summary>
        /// Test Timeout and Timer measurement criteria
        /// </summary>
        public static void SelfTestTimeout() {

            // MaxReadingsAllowed is 0 and Timeout is 15, in contrast to the other tests, which use
            // -1.
            var parameters = new MeasureProcessParameters()
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.InSpec,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 0,
                Timeout = 15,
                StabilityMaxDeltaAllowed = double.MaxValue,
                HighLimit = 10,
                LowLimit = 9,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.LastOne,
                LoggingHandler = null
            };
            var process = new MeasureProcess(parameters);
            
            // Every reading is 5, below the 9 LowLimit, so the values never meet the in-spec
            // criteria; the loop has no delay and calls ProcessNextReading as fast as it can until
            // MeasurementDone is true.
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(5);
                i++;
            }
            var result = process.FinalMeasurement;

            // Test Timer
            process.Parameters.MeasureCriteria = MeasureCriteria.Timer;
            // The criteria are switched on process.Parameters first, then ClearMeasurement
            // restarts the run with the constant reading 5.
            process.ClearMeasurement();
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(5);
                i++;
            }

            // Consecutive values differ by 6, three times the StabilityMaxDeltaAllowed of 2 set
            // below.
            var stable_data = new double[]{1,7,1,7,1,7,1,7,1,7,1,7,1,7};
            parameters.MeasureCriteria = MeasureCriteria.Stable;
            parameters.MaxReadingsAllowed = 0;
            parameters.Timeout = 5;
            parameters.StabilityMaxDeltaAllowed = 2;
            parameters.MeasureReturnType = MeasureReturnType.Average;
            // A new MeasureProcess is built from the edited parameters object instead of clearing
            // the existing one.
            process = new MeasureProcess(parameters);
            
            i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(stable_data[i]);
                // Each reading is followed by a 5000 ms sleep, so the 14 readings give the loop up
                // to about 70 seconds before data[i] runs past the array.
                System.Threading.Thread.Sleep(5000);
                i++;
            }

        }

        /// <summary>
        /// Test reading count criteria.
        /// </summary>
        public static void SelfReadingCount()
        {
            var data = new double[] {1.24, 1.47, 1.59, 1.62, 1.64, 1.66};

            // ReadingsToMeetCriteria and MaxReadingsAllowed are both 3, so only the first three of
            // the six readings, 1.24, 1.47 and 1.59, are needed.
            var parameters = new MeasureProcessParameters
            {
                ProcessName = "SelfTest",
                MeasureCriteria = MeasureCriteria.ReadingCount,
                ReadingsToMeetCriteria = 3,
                MaxReadingsAllowed = 3,
                Timeout = -1,
                StabilityMaxDeltaAllowed = 0,
                HighLimit = -1,
                LowLimit = -1,
                LimitMeasCode = "",
                Resolution = 0,
                MeasureReturnType = MeasureReturnType.Average,
                LoggingHandler = null
            };
            var process = new MeasureProcess(parameters);
            
            var i = 0;
            while (!process.MeasurementDone)
            {
                process.ProcessNextReading(data[i]);
                i++;
            }
        }
    }
}
