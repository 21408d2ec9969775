/*
 * Finds test step classes by name through reflection and runs them one step at a time. Run takes
 * the user interface and instruction images from the cache, shows the instruction and audit
 * images, sets the timeout from the model details and the audit rate from the cache, then calls
 * the subclass's TestRun, offering one retest on failure. While TestRun runs, the helpers fill
 * three shared collections: data for output pairs, subResults for per-check outcomes, and
 * logInfoList for log lines, which Run logs once TestRun has finished. citUser and auditPercentage
 * are set only by Run, so the image and audit helpers depend on Run having reached that point
 * first.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;
using System.Linq;
using System.Reflection;
using System.Drawing;

namespace RendaVio
{
    /// <summary>
    /// Base of every test step: shows prompts, sets the timeout and audit rate, runs TestRun with
    /// an optional retest, and records sub-results.
    /// </summary>
    public abstract class CitTest : IRecipeStep, IDisposable
    {

        #region Properties

        /// <summary>Tag used for logging</summary>
        private string TAG { get { return GetType().FullName; } }

        /// <summary>
        /// Matches the class name case-insensitively against the exported types of this assembly
        /// only.
        /// </summary>
        public static IRecipeStep CreateTest(string testName)
        {
            // Only public types of this assembly are searched, and names are compared lowercased,
            // so "memorybenchmark" finds MemoryBenchmark.
            foreach(var checkTestType in Assembly.GetExecutingAssembly().GetExportedTypes())
            {
                if(checkTestType.Name.ToLowerInvariant() == testName.ToLowerInvariant())
                {
                    // A match that is abstract or is not a step ends the search with an exception;
                    // no other type with the same name is tried.
                    if(checkTestType.IsAbstract == true)
                    {
                        throw new NotSupportedException(string.Format("CIT Test '{0}' ({1}) is not supported, class is abstract", testName, checkTestType.FullName));
                    }
                    if(typeof(IRecipeStep).IsAssignableFrom(checkTestType) == false)
                    {
                        throw new NotSupportedException(string.Format("CIT Test '{0}' ({1}) is not supported, class does not implement the test interface", testName, checkTestType.FullName));
                    }
                    // Activator.CreateInstance needs a public parameterless constructor and throws
                    // if there is none.
                    return (IRecipeStep) Activator.CreateInstance(checkTestType);
                }
            }
            throw new NotSupportedException(string.Format("CIT Test '{0}' is not supported, could not find test class", testName));
        }

        /// <summary>
        /// Uses the same abstract and interface filters as CreateTest, so CitTest and CqaTest are
        /// left out while MemoryBenchmark is listed.
        /// </summary>
        public static List<string> FindAllTestNames()
        {
            List<string> testSuites = new List<string>();
            foreach(var checkTestType in Assembly.GetExecutingAssembly().GetExportedTypes())
            {
                if(checkTestType.IsAbstract == false)
                {
                    if(typeof(IRecipeStep).IsAssignableFrom(checkTestType) == true)
                    {
                        testSuites.Add(checkTestType.Name);
                    }
                }
            }
            return testSuites;
        }

        public string Name { get { return GetType().Name; } }

        /// <summary>
        /// Stays Failed until Run records a value.
        /// </summary>
        private StepResult result = StepResult.Failed;
        /// <summary>
        /// Holds the construction time until a Run finishes.
        /// </summary>
        private DateTime timestamp = DateTime.Now;
        /// <summary>
        /// Output pairs in insertion order; OutputData adds each distinct pair once.
        /// </summary>
        protected List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Returns a copy, so callers cannot change the stored data.
        /// </summary>
        public List<KeyValuePair<string, string>> Data
        {
            get
            {
                return new List<KeyValuePair<string, string>>(data);
            }
        }

        /// <summary>
        /// Holds at most one entry per step name, because RecordSubResult replaces any earlier
        /// match.
        /// </summary>
        private List<KeyValuePair<StepInfo, StepResult>> subResults = new List<KeyValuePair<StepInfo, StepResult>>();
        public List<KeyValuePair<StepInfo, StepResult>> SubResults
        {
            get
            {
                return new List<KeyValuePair<StepInfo, StepResult>>(subResults);
            }
        }

        /// <summary>
        /// A fraction from 0 to 1, set in Run and read by AuditCheck; it is 0 before Run, so no
        /// audit can fire earlier.
        /// </summary>
        private double auditPercentage;
        private Random rand = new Random();

        /// <summary>
        /// Assigned in Run; ShowAuditImage, ShowTestInstructionImage and AuditCheck all call
        /// through it.
        /// </summary>
        protected ICitUser citUser;

        /// <summary>
        /// Keyed by step name, with a number appended for any image after the first.
        /// </summary>
        private SortedList<string, Image> testInstructionImages = new SortedList<string, Image>();

        #endregion

        #region Tasks

        /// <summary>
        /// Keyed by log name, so a check repeated under the same name overwrites its line; Run logs
        /// the values in key order.
        /// </summary>
        protected SortedList<string, string> logInfoList = new SortedList<string, string>();
        protected SortedList<string, Action<ICache>> cleanupTasks = new SortedList<string, Action<ICache>>();
        /// <summary>
        /// A shallow copy: callers can't change the list, but they share the same Action objects.
        /// </summary>
        public SortedList<string, Action<ICache>> CleanupTasks
        {
            get
            {
                return new SortedList<string, Action<ICache>>(cleanupTasks);
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Run may call this twice when a retest is accepted, so implementations should tolerate
        /// being run again.
        /// </summary>
        protected abstract StepResult TestRun(IDevice device, ICache cache);

        /// <summary>
        /// Result and Timestamp are set in finally, so an exception still leaves ERROR recorded.
        /// </summary>
        public virtual StepResult Run(IDevice device, ICache cache)
        {
            var returnResult = StepResult.Failed;

            try
            {
                citUser = cache.Read<ICitUser>("citUser", null);
                citUser.ShowDevice(device);

                // Defaults to an empty list, in which case ShowTestInstructionImage shows null.
                testInstructionImages = cache.Read<SortedList<string, Image>>("testInstructionImages", new SortedList<string, Image>());
                ShowTestInstructionImage();

                var startTestPrompt = Locale.Xlate("Starting Test ");
                citUser.Info(startTestPrompt + Locale.FriendlyName(Name), PromptTitle);

                // A quit request returns before the timeout is set and before TestRun is called.
                if(citUser != null && citUser.QuitTesting == true)
                    return StepResult.Aborted;

                // With no positive Timeout_<Name> model detail, the 14-day default acts as no
                // limit.
                var timeout = TimeSpan.FromDays(14);
                // For example, Timeout_MemoryBenchmark = "30" gives 30 seconds; a value of 0 or
                // below keeps the default, and a non-numeric value makes int.Parse throw.
                string timeoutName = "Timeout_" + Name;
                if(device.ModelDetails.ContainsKey(timeoutName) == true)
                {
                    var timeoutSeconds = int.Parse(device.ModelDetails[timeoutName]);
                    if(timeoutSeconds > 0)
                        timeout = TimeSpan.FromSeconds(timeoutSeconds);
                }
                // Set before TestRun so every prompt inside the test uses it.
                citUser.Timeout = timeout;

                // The cache value is a percent; 10 becomes 0.1. There is a floor of 2.5%, and only
                // the disable flag sets it to zero.
                auditPercentage = cache.Read<double>("StationAuditPercentage", 10) / 100;
                // For example, a cache value of 1 gives 0.01, which is raised to 0.025.
                if(auditPercentage < 0.025)
                    auditPercentage = 0.025;

                // Checked after the floor, which is what lets the rate reach zero.
                if(cache.Read<bool>("StationAuditDisable", false))
                    auditPercentage = 0;

                var auditImages = cache.Read<SortedList<int, Image>>("auditImages", new SortedList<int, Image>());
                // Passed in tenths of a percent: 0.1 becomes 100.
                citUser.ShowAuditPercentage((int) (auditPercentage * 1000));
                // For example, the default 0.1 gives 100 and image index 3, and the 0.025 floor
                // gives 25 and index 1.
                ShowAuditImage((int) (auditPercentage * 1000), auditImages);


                var allowRetest = cache.Read<bool>("allowRetest", false);

                // If TestRun throws, the finally block records whatever returnResult last held:
                // Failed if the first run threw, or the first run's result if the retest threw.
                returnResult = TestRun(device, cache);

                // Allows one retest only, and the retest result replaces the first.
                if(returnResult != StepResult.Passed && allowRetest)
                {
                    var retestPrompt = Locale.Xlate("Test failed. Do you want to re-test?");
                    // Any answer other than Yes keeps the failing result.
                    if(citUser.YesNo(retestPrompt, PromptTitle) == DialogResult.Yes)
                    {
                        returnResult = TestRun(device, cache);
                    }
                }

                // Logged after any retest, so each key holds only its latest line.
                foreach(var logMessage in logInfoList.Values)
                {
                    Log.Info(TAG, logMessage);
                }
                return returnResult;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, and stores the value
                // last assigned to returnResult.
                Result = returnResult;
                Timestamp = DateTime.Now;
            }
        }

        /// <summary>
        /// Takes tenths of a percent. Exactly 100 matches no branch and keeps index 3.
        /// </summary>
        protected void ShowAuditImage(int auditPercentage, SortedList<int, Image> auditImages)
        {
            // Traced: 0 to 25 gives 1, 26 to 99 gives 2, 100 gives 3, 101 to 199 gives 4, and 200
            // or more gives 5. A missing index shows nothing and leaves any earlier audit image in
            // place.
            var auditImageIndex = 3;
            if(auditPercentage <= 25)
                auditImageIndex = 1;
            else if(auditPercentage < 100)
                auditImageIndex = 2;
            else if(auditPercentage > 100 && auditPercentage < 200)
                auditImageIndex = 4;
            else if(auditPercentage >= 200)
                auditImageIndex = 5;
            
            if(auditImages.ContainsKey(auditImageIndex) == true)
            {
                citUser.ShowAuditImage(auditImages[auditImageIndex]);
            }
        }

        protected void ShowTestInstructionImage()
        {
            ShowTestInstructionImage(1);
        }

        protected void ShowTestInstructionImage(int imageNumber)
        {
            // Name is the class name, for example "MemoryBenchmark".
            var testInstructionImageName = Name;
            // The first image uses the bare step name; later ones append the number, such as
            // "Name2".
            if(imageNumber > 1)
            {
                testInstructionImageName += imageNumber;
            }
            if(testInstructionImages.ContainsKey(testInstructionImageName))
            {
                citUser.ShowInstructionImage(testInstructionImages[testInstructionImageName]);
            }
            else
            {
                // With no image, null is shown so the previous step's picture is cleared.
                citUser.ShowInstructionImage(null);
            }
        }

        /// <summary>
        /// Each pair goes through the single-pair overload, so it is also recorded as a passed
        /// sub-result.
        /// </summary>
        protected void OutputData(List<KeyValuePair<string, string>> data)
        {
            foreach(var result in data)
            {
                OutputData(result.Key, result.Value);
            }
        }

        protected void OutputData(string name, string value)
        {
            var result = new KeyValuePair<string, string>(name, value);
            // An identical name and value pair is stored only once.
            if(data.Contains(result) == false)
                data.Add(result);
            // Recorded even when the pair was already stored; any earlier sub-result with the same
            // name is replaced.
            RecordSubResult(name, 0.0, 0.0, 0.0, value, StepResult.Passed);
        }

        protected void RecordSubResult(string name, double highLimit, double lowLimit, double testValue, string textValue, StepResult result)
        {
            // The step name becomes "<class>-<name>"; callers pass zero limits and value for
            // text-only results.
            string stepName = Name + "-" + name;
            RecordSubResult(new StepInfo(stepName,
                string.Empty,
                string.Empty,
                stepName,
                string.Empty,
                string.Empty,
                string.Empty,
                highLimit,
                lowLimit,
                testValue,
                textValue,
                UseCaseData.Empty),
                result);
        }

        /// <summary>
        /// Replaces any earlier sub-result with the same step name, so only the latest is kept.
        /// </summary>
        protected void RecordSubResult(StepInfo info, StepResult result)
        {
            var index = -1;
            // A linear scan; since names are kept unique, the first match is the only one.
            foreach(var i in Enumerable.Range(0, subResults.Count))
            {
                if(subResults[i].Key.StepName == info.StepName)
                {
                    index = i;
                    break;
                }
            }
            if(index >= 0)
                subResults.RemoveAt(index);
            // The entry is appended at the end, so the list order follows the latest recording.
            subResults.Add(new KeyValuePair<StepInfo, StepResult>(info, result));
        }

        protected StepResult ToTestResult(bool success)
        {
            if(success)
                return StepResult.Passed;
            return StepResult.Failed;
        }

        protected StepResult ToTestResult(DialogResult result)
        {
            // Any DialogResult that no branch matches throws NotSupportedException.
            if(result == DialogResult.OK || result == DialogResult.Yes || result == DialogResult.Pass)
                return StepResult.Passed;
            if(result == DialogResult.No || result == DialogResult.Fail)
                return StepResult.Failed;
            // Both ABORT and RETEST map to ABORTED.
            if(result == DialogResult.Quit || result == DialogResult.Retry)
                return StepResult.Aborted;
            // REPAIR counts as a failure, not an abort.
            if(result == DialogResult.REPAIR)
                return StepResult.Failed;
            throw new NotSupportedException("Dialog result not supported: " + result.ToString());
        }

        /// <summary>
        /// Passes no setup or teardown; DefaultAuditSetup and DefaultAuditTeardown run only when a
        /// caller passes them explicitly.
        /// </summary>
        protected string AuditCheck(string prompt)
        {
            return AuditCheck(prompt, null);
        }

        protected string AuditCheck(string prompt, Action auditSetup)
        {
            return AuditCheck(prompt, auditSetup, null);
        }

        /// <summary>
        /// With probability auditPercentage, asks a question whose true answer is "no". A "yes"
        /// records an audit failure and throws; a "no" prefixes the prompt with "Please Re-Check:
        /// ".
        /// </summary>
        protected string AuditCheck(string prompt, Action auditSetup, Action auditTeardown)
        {
            // NextDouble returns a value in [0, 1), so a rate of 0 never audits and 0.1 audits
            // about one call in ten.
            if(rand.NextDouble() < auditPercentage)
            {
                Log.Info(TAG, "Running random audit");
                if(auditSetup != null)
                {
                    Log.Info(TAG, "Setting up audit");
                    auditSetup();
                }
                // Setup runs before the question, while teardown runs only after a "no".
                if(citUser.YesNo(prompt, PromptTitle) == DialogResult.Yes)
                {
                    RecordSubResult("Audit", 0.0, 0.0, 0.0, string.Empty, StepResult.Failed);
                    Log.Error(TAG, "Audit Failed for " + Name);
                    // The exception leaves TestRun and passes through Run, whose finally still
                    // records a result and timestamp.
                    throw new InvalidProgramException("Audit Failure");
                }
                else
                {
                    RecordSubResult("Audit", 0.0, 0.0, 0.0, string.Empty, StepResult.Passed);
                    prompt = Locale.Xlate("Please Re-Check: ") + prompt;
                    if(auditTeardown != null)
                    {
                        Log.Info(TAG, "Tearing down audit");
                        auditTeardown();
                    }
                }
            }
            // With no audit the prompt comes back unchanged; the caller should show the returned
            // prompt.
            return prompt;
        }

        /// <summary>
        /// Does nothing here; subclasses override it, as CqaTest does.
        /// </summary>
        protected virtual void DefaultAuditSetup()
        {
            //nop = no operation
        }

        protected virtual void DefaultAuditTeardown()
        {
            //nop = no operation
        }

        protected virtual string PromptTitle
        {
            get
            {
                // For example, "Testing " + friendly name + "...", with each part translated.
                var testingPrefix = Locale.Xlate("Testing ");
                var testingPostfix = Locale.Xlate("...");
                var friendlyName = Locale.FriendlyName(Name);
                return string.Format("{0}{1}{2}", testingPrefix, friendlyName, testingPostfix);
            }
        }

        protected StepResult CheckLimits(IDevice device, string valueToCheck, SortedList<string, string> results)
        {
            return CheckLimits(device, new String[] { valueToCheck }, results);
        }

        protected StepResult CheckLimits(IDevice device, String[] valuesToCheck, SortedList<string, string> results)
        {
            // failAllZeros is false, so zero readings count like any other value.
            return CheckLimits(device, valuesToCheck, results, false);
        }

        /// <summary>
        /// A missing key fails at once. When failAllZeros is set, all readings being zero also fail
        /// even if zero is inside the limits.
        /// </summary>
        protected StepResult CheckLimits(IDevice device, String[] valuesToCheck, SortedList<string, string> results, bool failAllZeros)
        {
            // One failure sets Failed, but the loop keeps going, so every value still gets its
            // sub-result and log line.
            var returnResult = StepResult.Passed;

            bool allZeros = true;

            foreach(var valueToCheck in valuesToCheck)
            {
                // Returns at once, so later names get no sub-result; values already checked keep
                // theirs.
                if(results.ContainsKey(valueToCheck) == false)
                    return StepResult.Failed;

                // double.Parse uses the current culture, and non-numeric text throws
                // FormatException.
                double value = double.Parse(results[valueToCheck]);

                if (value != 0)
                    allZeros = false;

                var tempResult = CheckLimits(device, valueToCheck, value);
                if(tempResult == StepResult.Failed)
                    returnResult = tempResult;
            }

            // An empty valuesToCheck leaves allZeros true, so it fails with the flag and passes
            // without it.
            if (failAllZeros && allZeros)
            {
                Log.Debug(TAG, "All readings were 0, failing limit check");
                returnResult = StepResult.Failed;
            }

            return returnResult;
        }

        protected StepResult CheckLimits(IDevice device, string name, int total, int count)
        {
            // The cast avoids integer division, so 7 and 2 give 3.5; a count of 0 gives infinity
            // or NaN, which fails finite limits.
            return CheckLimits(device, name, (double)total / count);
        }

        /// <summary>
        /// Limits come from the model details Limit_&lt;name&gt;_Min and Limit_&lt;name&gt;_Max;
        /// both bounds are inclusive.
        /// </summary>
        protected StepResult CheckLimits(IDevice device, string name, double value)
        {
            string minKey = string.Format("Limit_{0}_Min", name);
            string maxKey = string.Format("Limit_{0}_Max", name);
            // Missing limits are a model setup error, so this throws instead of returning Failed.
            if(!device.ModelDetails.ContainsKey(minKey) || !device.ModelDetails.ContainsKey(maxKey))
            {
                throw new NotSupportedException(
                    string.Format("Limits not found for {0} in model {1} details ({2} & {3})",
                    name,
                    device.Model,
                    minKey,
                    maxKey));
            }
            var min = double.Parse(device.ModelDetails[minKey]);
            var max = double.Parse(device.ModelDetails[maxKey]);

            return CheckLimits(device, name, value, min, max);
        }

        protected StepResult CheckLimits(IDevice device, string name, double value, double min, double max)
        {
            StepResult result = StepResult.Failed;
            // NaN fails, because every comparison with NaN is false.
            if(value >= min && value <= max)
                result = StepResult.Passed;

            var logValues = new string[] { name, min.ToString(), value.ToString(), max.ToString(), result.ToString() };
            // Recorded under "LimitCheck<name>", so a later check of the same name replaces both
            // the log line and the sub-result.
            var logName = "LimitCheck" + name;
            logInfoList[logName] = string.Format("Limit check {0}: {1} < {2} < {3}: {4}", logValues);

            RecordSubResult(logName, max, min, value, string.Empty, result);

            return result;
        }

        /// <summary>
        /// Each byte is weighted by 1, 2, 4, and so on; {3,1} gives 3 + 2 = 5.
        /// </summary>
        protected int ByteArrayToInt(byte[] bytes)
        {
            int result = 0;

            int multiplier = 1;
            foreach (byte b in bytes)
            {
                result += (b * multiplier);
                multiplier *= 2;
            }

            return result;
        }

        /// <summary>
        /// Only Run assigns this, through the private setter.
        /// </summary>
        public StepResult Result
        {
			get
            {
                return result;
            }
			private set
            {
                result = value;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
            private set
            {
                timestamp = value;
            }
        }

        public override string ToString() { return Name; }

        /// <summary>
        /// The step itself always reports 0.0; per-check limits and values are carried in
        /// SubResults.
        /// </summary>
        public double HighLimit { get { return 0.0; } }

        public double LowLimit { get { return 0.0; } }

        public double TestValue { get { return 0.0; } }

        /// <summary>
        /// The base holds nothing to release; CqaTest overrides this to stop its activity.
        /// </summary>
        public virtual void Dispose() { }

        #endregion
    }
}
