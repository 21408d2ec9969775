/*
 * Times a unit and the tests run within it, keeping one QiaTestResult per test run. StartUnit must
 * come first, since it creates the result dictionary and restarts the unit timer; then each
 * StartTest is paired with a StopTest, and StopUnit ends the unit. One test timer is shared, so
 * starting a test restarts it and only one test is timed at a time.
 */
namespace Pritatro.NexTestEquipment.QualcommQIA
{
    using System.Collections.Generic;
    using Pritatro.NexTestEquipment.TestSet;

    /// <summary>
    /// Records the unit test results
    /// </summary>
    public class QiaUnitResultTracker
    {
        private System.Diagnostics.Stopwatch unitTimer;
        private System.Diagnostics.Stopwatch testTimer;
        private string SerialNumber;
        private int NumberOfTests;
        /// <summary>
        /// Keyed by the possibly suffixed run name, such as Cal, Cal_1, Cal_2; each value keeps the
        /// unsuffixed name.
        /// </summary>
        private Dictionary<string, QiaTestResult> TestResults;
        public string CurrentTest { get; private set; }
        public double UnitTime { get; private set; }
        public string UnitResult { get; private set; }
        public string UnitErrorCode { get; private set; }
        public QiaUnitResultTracker()
        {
            this.unitTimer = new System.Diagnostics.Stopwatch();
            this.testTimer = new System.Diagnostics.Stopwatch();
        }
        public void StartUnit(string serialNumber, int numberOfTests)
        {
            SerialNumber = serialNumber;
            TestResults = new Dictionary<string, QiaTestResult>();
            unitTimer.Reset();
            unitTimer.Start();
        }
        /// <summary>
        /// Starts timing a test.  A test that runs more than once in a unit
        /// is recorded under its name with a sequence number appended.
        /// </summary>
        /// <param name="testName"></param>
        /// <param name="startTime"></param>
        public void StartTest(string testName, string startTime)
        {
            string testNameWithSequenceNumber = testName;
            int sequenceNumber = 1;
            // With Cal and Cal_1 already present, the loop tries Cal, then Cal_1, then Cal_2,
            // which is free and is used.
            while (TestResults.ContainsKey(testNameWithSequenceNumber))
            {
                testNameWithSequenceNumber = string.Format("{0}_{1}", testName, sequenceNumber++);
            }
            TestResults.Add(testNameWithSequenceNumber, new QiaTestResult(testName));
            CurrentTest = testNameWithSequenceNumber;
            testTimer.Reset();
            testTimer.Start();
        }
        public void StopTest(string testName, string testResult, string loopInfo)
        {
            string testNameWithSequenceNumber = testName;
            int sequenceNumber = 1;
            // Walks the same suffix chain and picks the first run whose result is still null or
            // empty. A name that was never started throws KeyNotFoundException from the indexer. A
            // stop that passes an empty result leaves that run open for the next stop.
            while(!string.IsNullOrEmpty(TestResults[testNameWithSequenceNumber].TestResult))
            {
                testNameWithSequenceNumber = string.Format("{0}_{1}", testName, sequenceNumber++);
            }
            CurrentTest = "<<TEST_NAME_UNDETERMINED>>";
            // Elapsed time is read before the timer stops and turned into seconds, so 2500 ms is
            // stored as 2.5.
            TestResults[testNameWithSequenceNumber].addResults(testResult, loopInfo, testTimer.ElapsedMilliseconds / 1000.0);
            testTimer.Stop();
        }
        public void StopUnit(string errorCode, string testResult)
        {
            UnitResult = testResult;
            UnitErrorCode = errorCode;
            // Reported in seconds, like the test times.
            UnitTime = unitTimer.ElapsedMilliseconds / 1000.0;
            unitTimer.Stop();
        }
    }
    public class QiaTestResult
    {
        public string TestName { get; private set; }
        public string TestResult { get; private set; }
        public string LoopInfo { get; private set; }
        public double TestTime { get; private set; }
        public QiaTestResult(string testName)
        {
            TestName = testName;
        }
        public void addResults(string testResult, string loopInfo, double testTime)
        {
            TestResult = testResult;
            LoopInfo = loopInfo;
            TestTime = testTime;
        }
    }
}
