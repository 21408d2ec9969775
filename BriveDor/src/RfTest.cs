/*
 * Provides the base class for recipe test steps. A static factory finds an exported, non-abstract
 * IRecipeStep type by case-insensitive class name through reflection and creates it. Run loads the
 * shared instruments, tables and cleanup list from the cache, calls the subclass's TestRun, logs
 * the collected limit-check lines, and always stores Result and Timestamp in a finally block. The
 * CheckLimits family reads Limit_<name>_Min/Max from device.ModelDetails, compares inclusively,
 * and records each outcome both as a sub-result and as a logInfoList line. GetDefault overloads
 * read Default_<name> entries; tx calibration losses are cached in a static dictionary that every
 * instance shares, and UpdateLossToXttCalDb rewrites a calibration XML file in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Management;

using Torlalio = global::Pritatro;
using Log = Moto.Log;

// Specific for Windows Forms Library
using System.Drawing.Imaging;
using System.Windows.Forms;

using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

using testapplication;
using System.Drawing.Drawing2D;

using Chart = System.Windows.Forms.DataVisualization.Charting.Chart;
using Series = System.Windows.Forms.DataVisualization.Charting.Series;
using ChartArea = System.Windows.Forms.DataVisualization.Charting.ChartArea;
using SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType;
using DataPoint = System.Windows.Forms.DataVisualization.Charting.DataPoint;
using Legend = System.Windows.Forms.DataVisualization.Charting.Legend;
using LegendStyle = System.Windows.Forms.DataVisualization.Charting.LegendStyle;
using System.Collections;
using Pritatro.NexTestEquipment.QualcommQIA;
using System.Threading;
using System.Xml.Linq;
using testcommandsharp;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace BriveDor
{
	public abstract class RfTest : IRecipeStep, IDisposable
	{
		/// <summary>
		/// Static, so one value is shared by every RfTest instance. Run, GetDeviceEnum and
		/// SetDeviceEnum write it, and CfcDisplayTestMessage(string) reads it, so the status goes
		/// to whichever device was stored last by any step.
		/// </summary>
		protected static int devicePortNumber;
		/// <summary>
		/// Static and shared by all steps. It starts at NONE and is overwritten by GetDeviceEnum
		/// and SetDeviceEnum.
		/// </summary>
		protected static PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE deviceInterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NONE;
		/// <summary>
		/// Static cache keyed "&lt;tech&gt;_&lt;band&gt;", so its entries outlive a single step and
		/// apply to every device. GetDefaultTxCalLoss adds a key the first time it is asked for it.
		/// UpdateTxLossUsedForCalibration then adds to the stored value, and it needs the key to
		/// exist already.
		/// </summary>
		private static Dictionary<string, double> txLossUsedForCalibration = new Dictionary<string, double>();
		public const double LTE_TDD_TX_MAX_TARGET_POWER = 23d;
		public const double LTE_FDD_TX_MAX_TARGET_POWER = 23d;
		public const double CDMA_TX_MAX_TARGET_POWER = 25d;
		/// <summary>
		/// Uses the runtime type's full name, so log lines carry the derived test class rather than
		/// RfTest.
		/// </summary>
		private string TAG { get { return this.GetType().FullName; } }
		/// <summary>
		/// Set only in Run, and only when the cache holds "tcmd". qcom and blan are rebuilt from it
		/// on each such Run. Without that key, all three keep whatever value they had before, which
		/// is null on a fresh instance.
		/// </summary>
		protected ITestCommand tcmd { get; private set; }
        protected QCOM qcom { get; private set; }
  protected BLAN blan { get; private set; }
		/// <summary>
		/// This property and the ones below are filled by Run from cache keys of the same names. A
		/// missing key leaves the current value untouched.
		/// </summary>
		protected ITestSet testSet { get; set; }
		protected RFCalTable rfCalTable { get; set; }
		protected RFCalTable rfCalTableDefault { get; private set; }
  
		public enum PowerMeterType
		{
			CMW500_6GHZ,
			AGILENT_V3500,
			CMW500_BASE,
			AGILENT_8960_BASE,
		}

  protected IPowerMeter powerMeter { get; set; }

  protected IPowerSupply powerSupply { get; set; }
  

		/// <summary>
		/// Returns a class that implements IRecipeStep.
		/// </summary>
		/// <param name="testName">Name of test as known to external PTOB interface, i.e. "Acquire_LOCK : "On Acquire Lock""</param>
		/// <returns></returns>
		public static IRecipeStep CreateTest(string testName)
		{
			// iterate over the assembly
			foreach (Type type in Assembly.GetExecutingAssembly().GetExportedTypes())
			{
				// if the name matches
				if (type.Name.ToLowerInvariant() == testName.ToLowerInvariant())
				{
					// The first exported type whose lower-cased name matches wins. For example
					// "acquire_lock" matches a class named Acquire_Lock. A matching abstract class
					// throws here instead of letting the search go on to later types.
					if (type.IsAbstract)
					{
						throw new NotSupportedException(string.Format("CIT Test '{0}' ({1}) is not supported, class is abstract", testName, type.FullName));
					}
					// The matched type must implement IRecipeStep; a class with the right name but
					// without the interface is rejected with a NotSupportedException.
					if (!typeof(IRecipeStep).IsAssignableFrom(type))
					{
						throw new NotSupportedException(string.Format("CIT Test '{0}' ({1}) is not supported, class does not implement the test interface", testName, type.FullName));
					}
					// Activator.CreateInstance needs a public parameterless constructor, otherwise
					// it throws MissingMethodException. A new instance is returned on every call,
					// so no state carries over between calls except the static fields.
					return (IRecipeStep)Activator.CreateInstance(type);
				}
			}
			// no such test is defined
			throw new NotSupportedException(string.Format("CIT Test '{0}' is not supported, could not find test class", testName));
		}

		/// <summary>
		/// Returns an array of class names that implement IRecipeStep.
		/// </summary>
		/// <returns></returns>
		public static List<string> FindAllTestNames()
		{
			// Uses the same filter as CreateTest, apart from the name match. The simple names are
			// not de-duplicated. If two namespaces hold classes with the same name, both appear
			// here, but CreateTest only ever creates the first one it finds.
			List<string> testNames = new List<string>();
			// iterate over the assembly
			foreach (Type type in Assembly.GetExecutingAssembly().GetExportedTypes())
			{
				// check if the class implements the interface
				if (!type.IsAbstract && typeof(IRecipeStep).IsAssignableFrom(type))
				{
					// add the type
					testNames.Add(type.Name);
				}
			}
			return testNames;
		}

		/// <summary>
		/// Gets the type name of this test.
		/// </summary>
		public string Name
		{
			// The runtime type's simple name. RecordSubResult(string, ...) uses it as the prefix
			// of every sub-result name, and ToString returns it.
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// Order matters: the cached objects must be loaded before TestRun so that subclasses can
		/// use tcmd, testSet, powerMeter and the other fields. There is no catch, so exceptions
		/// from TestRun reach the caller after the finally block has run.
		/// </summary>
		public StepResult Run(IDevice device, ICache cache)
		{
			// Starts as Aborted, so if anything throws before TestRun returns, the finally block
			// stores Aborted as this step's Result.
			StepResult _result = StepResult.Aborted;
			try
			{
				// Every cache key is optional and is checked with Contains first, so a missing
				// object never throws here. The subclass has to cope with a field that is still
				// null.
				if (cache.Contains("tcmd"))
				{
					tcmd = cache.Read<ITestCommand>("tcmd");
                    qcom = new QCOM(tcmd);
     blan = new BLAN(tcmd);
				}

				if (cache.Contains("powerMeter"))
				{
					powerMeter = cache.Read<IPowerMeter>("powerMeter");
				}
    if (cache.Contains("powerSupply"))
    {
     powerSupply = cache.Read<IPowerSupply>("powerSupply");
    }
				if (cache.Contains("testSet"))
				{
					testSet = cache.Read<ITestSet>("testSet");
				}

				if (cache.Contains("rfCalTable"))
				{
					rfCalTable = cache.Read<RFCalTable>("rfCalTable");
				}

				if (cache.Contains("rfCalTableDefault"))
				{
					rfCalTableDefault = cache.Read<RFCalTable>("rfCalTableDefault");
				}

    if (cache.Contains("cleanUpTasks"))
    {
     // Replaces this instance's initial empty list with the cache's "cleanUpTasks" list. The
     // CleanupTasks property then copies whatever this field holds.
     cleanupTasks = cache.Read<SortedList<string, Action<ICache>>>("cleanUpTasks");
    }

				// Stored in the static field before TestRun, so CfcDisplayTestMessage(string)
				// inside the test updates this device's status.
				devicePortNumber = device.PortNumber;
    
				// The subclass's own test. Its return value becomes both the return of Run and the
				// Result stored by the finally block.
				_result = TestRun(device, cache);

    // logInfoList is a SortedList, so the limit-check lines are logged in key order rather than in
    // the order they were checked. This happens only when TestRun returns without throwing.
    foreach (string info in logInfoList.Values)
    {
     Log.Info(TAG, "logInfoList:" + info);
    }
				return _result;

			}//try
			finally
			{
				// Runs on both success and exception, so Result is either TestRun's value or the
				// initial Aborted. Timestamp marks when the step finished, not when it started.
				Result = _result;
				Timestamp = DateTime.Now;
			}
		}

		/// <summary>
		/// The data logged by each test.
		/// </summary>
		public List<KeyValuePair<string, string>> Data
		{
			get
			{
				// make a new one to wipe out any assignments to this member
				return new List<KeyValuePair<string, string>>(data);
			}
		}

		/// <summary>
		/// Gets all subresults.
		/// </summary>
		public List<KeyValuePair<StepInfo, StepResult>> SubResults
		{
			get
			{
				// Logs the count on every read of the property, before making the copy.
				Log.Info(TAG, "Get subresults..." + subResults.Count.ToString());
				// make a new one to wipe out any assignments to this member
				return new List<KeyValuePair<StepInfo, StepResult>>(subResults);
			}
		}

		public SortedList<string, Action<ICache>> CleanupTasks
		{
			// Copies the current cleanupTasks, which may be the cache's list if Run replaced the
			// field. Adding to the returned copy does not change the field.
			get
			{
				// make a new one to wipe out any assignments to this member
				return new SortedList<string, Action<ICache>>(cleanupTasks);
			}
		}

		#region records
		/// <summary>
		/// track results...
		/// </summary>
		private StepResult result = StepResult.Aborted;
		/// <summary>
		/// Initialised at construction. Run overwrites it when the step finishes.
		/// </summary>
		private DateTime timestamp = DateTime.Now;
		private List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
		private List<KeyValuePair<StepInfo, StepResult>> subResults = new List<KeyValuePair<StepInfo, StepResult>>();
		/// <summary>
		/// Held sorted by key. Subclasses add tasks here, and Run may replace the list with the
		/// cache's list.
		/// </summary>
		protected SortedList<string, Action<ICache>> cleanupTasks = new SortedList<string, Action<ICache>>();
  /// <summary>
  /// Keyed by sub-test name, so checking the same name again overwrites the earlier line instead of
  /// adding a second one. Run logs the values after TestRun.
  /// </summary>
  protected SortedList<string, string> logInfoList = new SortedList<string, string>();
		/// <summary>
		/// Record a results
		/// </summary>
		protected void RecordSubResult(string name, double highLimit, double lowLimit, double testValue, string textValue, StepResult result)
		{
			// Prefixes the step's type name. For example, a step class TxTest with name
			// "LimitCheckPower" gives "TxTest-LimitCheckPower".
			string subTestName = Name + "-" + name;
			Log.Info("RecordSubResult", "subtestname:" + subTestName);
		// Builds a StepInfo with the composed name in two positions, the given high and low
		// limits, the test value and text, and empty strings for the other text fields.
		RecordSubResult(new StepInfo(subTestName, string.Empty, string.Empty, subTestName, string.Empty, string.Empty, string.Empty, highLimit, lowLimit, testValue, textValue, UseCaseData.Empty), result);
		}
		/// <summary>
		/// Keeps at most one entry per StepName, because every add goes through this method and
		/// first removes any earlier entry with that name.
		/// </summary>
		protected void RecordSubResult(StepInfo info, StepResult result)
		{
			// see if this subresult is already recorded?
			int idxToRemove = -1;
			// Linear scan that stops at the first match. Because of the one-per-name rule above,
			// there is never a second match to find.
			foreach (int idx in Enumerable.Range(0, subResults.Count))
			{
				if (subResults[idx].Key.StepName == info.StepName)
				{
					// remove the original
					idxToRemove = idx;
					break;
				}
			}
			if (idxToRemove >= 0)
			{
				// Removing and then appending moves a re-recorded result to the end, so the list
				// order reflects the time each name was last recorded.
				subResults.RemoveAt(idxToRemove);
			}
			// add the result
			subResults.Add(new KeyValuePair<StepInfo, StepResult>(info, result));
		}

		#endregion records

		#region check limits

		/// <summary>
		/// A convenience method for checking limits based on test name and limit parameters in the model file.  This method will assume the test has already created a result.
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="valueToCheck">valueToCheck</param>
		/// <param name="results">results</param>
		/// <returns>StepResult</returns>
		protected StepResult CheckLimits(IDevice device, string valueToCheck, SortedList<string, string> results)
		{
			// Wraps the single name in an array. The list overload then parses the value and
			// checks it against the model-file limits.
			return CheckLimits(device, new string[] { valueToCheck }, results);
		}

		/// <summary>
		/// A convenience method for checking limits based on test names and limit parameters in the model file.  This method will assume the test has already created a result.
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="valuesToCheck">values to check</param>
		/// <param name="results">results</param>
		/// <returns>StepResult</returns>
		protected StepResult CheckLimits(IDevice device, string[] valuesToCheck, SortedList<string, string> results)
		{
			// Passes failAllZeros as false, so a set of readings that are all zero can still pass.
			return CheckLimits(device, valuesToCheck, results, false);
		}

		/// <summary>
		/// A convenience method for checking limits based on test names and limit parameters in the model file.  This method will assume the test has already created a result.
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="valuesToCheck">values to check</param>
		/// <param name="results">results</param>
		/// <param name="failAllZeros">if true, fail if all results are 0</param>
		/// <returns>StepResult</returns>
		protected StepResult CheckLimits(IDevice device, string[] valuesToCheck, SortedList<string, string> results, bool failAllZeros)
		{
			// Starts as Passed and only ever changes to Failed, so one failing value fails the
			// whole set while the rest are still checked and recorded.
			StepResult overallResult = StepResult.Passed;
			bool zeroFlag = true;
			foreach (string valueToCheck in valuesToCheck)
			{
				// A name missing from results returns Failed at once. Values checked before it
				// stay recorded as sub-results, and later values are never checked.
				if (!results.ContainsKey(valueToCheck))
				{
					return StepResult.Failed;
				}
				// double.Parse uses the current culture and throws FormatException on text that is
				// not a number.
				double val = double.Parse(results[valueToCheck]);
				if (val != 0.0)
				{
					// zeroFlag stays true only if every parsed value is exactly 0.0. With an empty
					// valuesToCheck array it also stays true, so failAllZeros then fails an empty
					// set.
					zeroFlag = false;
				}
				// Goes to the model-file overload, which throws NotSupportedException if either
				// limit key is missing for this name.
				StepResult result = CheckLimits(device, valueToCheck, val);
				if (result == StepResult.Failed)
				{
					overallResult = result;
				}
			}
			// For example, readings {"A":"0","B":"0"} inside their limits pass each check, but
			// with failAllZeros set to true the overall result becomes Failed.
			if (failAllZeros && zeroFlag)
			{
				Log.Debug(TAG, "All readings were 0, failing limit check");
				overallResult = StepResult.Failed;
			}

			return overallResult;
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and total lost over a total number of counts
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <param name="total">total</param>
		/// <param name="count">count</param>
		/// <returns>StepResult</returns>
		protected StepResult CheckLimits(IDevice device, string name, int total, int count)
		{
			// The cast makes this floating-point division. For example, total 3 and count 4 give
			// 0.75, not 0. A count of 0 gives Infinity or NaN, which fails every finite limit,
			// because both comparisons in the range check are false.
			return CheckLimits(device, name, ((double)total) / count);
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and value in the model file
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <param name="value">value</param>
		/// <returns>StepResult</returns>
		protected StepResult CheckLimits(IDevice device, string name, double value)
		{
			// The keys follow a fixed pattern; for example, name "TxPower" looks up
			// "Limit_TxPower_Min" and "Limit_TxPower_Max".
			string minKey = string.Format("Limit_{0}_Min", name);
			string maxKey = string.Format("Limit_{0}_Max", name);
			// Both keys must exist. If either is missing, the method throws before anything is
			// recorded, so the caller sees an exception rather than a Failed result.
			if (!device.ModelDetails.ContainsKey(minKey)
				|| !device.ModelDetails.ContainsKey(maxKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, minKey, maxKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2} & {3})", exceptionDetails));
			}

			double min = double.Parse(device.ModelDetails[minKey]);
			double max = double.Parse(device.ModelDetails[maxKey]);
			// The same name is used for the sub-result, which becomes
			// "<StepName>-LimitCheck<name>".
			return CheckLimits(device, name, value, min, max);
		}
  
  /// <summary>
  /// A convenience method for getting the test spec based on test name
  /// </summary>
  /// <param name="device">device</param>
  /// <param name="name">name</param>
  /// <returns>TestSpec</returns>
  public TestSpec GetTestSpecFromModelDetailFile(IDevice device, string name)
  {
   // Throws NotSupportedException if either limit is missing.
   TestSpec testspec = new TestSpec();
   // C# evaluates arguments left to right, so GetUSL runs first and a missing maximum is reported
   // before a missing minimum. AddLimits receives the upper limit first.
   testspec.AddLimits(GetUSL(device, name), GetLSL(device, name));
   return testspec;
  }

  /// <summary>
  /// A convenience method for checking limits based on external test name and value in the model file
  /// </summary>
  /// <param name="device">device</param>
  /// <param name="name">name</param>
  /// <param name="value">value</param>
  /// <returns>StepResult</returns>
  public StepResult LogAndCheckSubTestItems(IDevice device,string testItemName,double testValue, double lowerLimit, double upperLimit)
  {
   // Unlike the CheckLimits overloads, the limits come from the caller and not from the model
   // file, so this never throws for missing limit keys.
   Log.Info(TAG, "Log sub item " + testItemName + ",test value:" + testValue + ",LSL:" + lowerLimit + ",USL:" + upperLimit);
   StepResult result = StepResult.Failed;

   // The range includes both ends: a value equal to either limit passes. NaN fails because both
   // comparisons are false.
   if (testValue >= lowerLimit && testValue <= upperLimit)
   {
    result = StepResult.Passed;
   }

   string[] temp = new string[] { testItemName, lowerLimit.ToString(), testValue.ToString(), upperLimit.ToString(), result.ToString() };
   // The item name is used as given, without the "LimitCheck" prefix, but RecordSubResult still
   // adds the step name. For example, step RxTest and item "Sens" give "RxTest-Sens".
   string subTestName = testItemName;
   // The text shows "<" although the check includes the limits, e.g. "Limit check Sens: -100 < -95
   // < -80: Passed". Lines are keyed by the item name alone.
   logInfoList[subTestName] = string.Format("Limit check {0}: {1} < {2} < {3}: {4}", temp);
   RecordSubResult(subTestName, upperLimit, lowerLimit, testValue, string.Empty, result);
   Log.Info(TAG, "Test Result:" + result);

   return result;
  }

		/// <summary>
		/// Special for RSSI test. RSSI has different limit for each frequency.
		/// </summary>		
		protected StepResult CheckLimits(IDevice device, string name, double frequency, double value)
		{
			// Uses the current culture's number format. For example, frequency 881.5 gives
			// "881.5HZ" where "." is the decimal separator, and the text differs where "," is.
			string strFreqHZ = frequency.ToString() + "HZ";

			// The limits are looked up by the bare name, so every frequency shares one limit pair.
			// The frequency appears only in the recorded sub-result name.
			string minKey = string.Format("Limit_{0}_Min", name);
			string maxKey = string.Format("Limit_{0}_Max", name);
			if (!device.ModelDetails.ContainsKey(minKey)
				|| !device.ModelDetails.ContainsKey(maxKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, minKey, maxKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2} & {3})", exceptionDetails));
			}

			double min = double.Parse(device.ModelDetails[minKey]);
			double max = double.Parse(device.ModelDetails[maxKey]);
			// For example, name "RSSI" at 881.5 records the sub-result "LimitCheckRSSI_881.5HZ",
			// with the step name added in front by RecordSubResult.
			return CheckLimits(device, name + "_" + strFreqHZ, value, min, max);
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and value in the model file
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <param name="Band">Band</param>
		/// <param name="Channel">Channel</param>
		/// <param name="value">value</param>
		/// <returns>StepResult</returns>
		public StepResult CheckLimits(IDevice device, string name, string Band, string Channel, double value)
		{
			// One limit pair per name serves every band and channel. Band and channel only make
			// the recorded names distinct, so results for different channels do not replace each
			// other.
			string minKey = string.Format("Limit_{0}_Min", name);
			string maxKey = string.Format("Limit_{0}_Max", name);
			if (!device.ModelDetails.ContainsKey(minKey)
				|| !device.ModelDetails.ContainsKey(maxKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, minKey, maxKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2} & {3})", exceptionDetails));
			}

			double min = double.Parse(device.ModelDetails[minKey]);
			double max = double.Parse(device.ModelDetails[maxKey]);
			// For example, Band "B1", name "TxPower" and Channel "18300" record
			// "LimitCheckB1_TxPower_CH18300", with the step-name prefix.
			return CheckLimits(device, Band + "_" + name + "_CH" + Channel, value, min, max);
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and value in the model file
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <param name="value">value</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <returns>StepResult</returns>
		public StepResult CheckLimits(IDevice device, string name, double value, double min, double max)
		{
			// This is the common end point of the name-based overloads. It compares the value,
			// writes one logInfoList line and records one sub-result, and returns the outcome.
			Log.Info(TAG, "Check Limits for " + name + ",test value:" + value + ",LSL:" + min + ",USL:" + max);
			StepResult result = StepResult.Failed;

			// The range includes both ends. For example, with min -10 and max 10, the values -10
			// and 10 pass, 10.01 fails, and NaN fails.
			if (value >= min && value <= max)
			{
				result = StepResult.Passed;
			}

			string[] temp = new string[] { name, min.ToString(), value.ToString(), max.ToString(), result.ToString() };
			// The logInfoList key is "LimitCheck<name>" without the step name, while the recorded
			// sub-result also carries the "<StepName>-" prefix added by RecordSubResult.
			string subTestName = "LimitCheck" + name;
			// Checking the same name twice in one run overwrites both this line and the earlier
			// sub-result, so only the last value is kept.
			logInfoList[subTestName] = string.Format("Limit check {0}: {1} < {2} < {3}: {4}", temp);
			RecordSubResult(subTestName, max, min, value, string.Empty, result);
			Log.Info(TAG, "Test Result:" + result);
			return result;
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and value in the model file, record the limit check data in mainsubtest1-limitcheck format
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="mainTestItemName">name</param>
		/// <param name="value">value</param>
		/// <returns>StepResult</returns>
		public StepResult CheckLimits(IDevice device, string mainTestItemName, string limitName, double testValue)
		{
			// The limits are looked up by limitName, while mainTestItemName only groups the
			// recorded result. Several items can therefore share one limit pair under different
			// names.
			string minKey = string.Format("Limit_{0}_Min", limitName);
			string maxKey = string.Format("Limit_{0}_Max", limitName);
			if (!device.ModelDetails.ContainsKey(minKey)
				|| !device.ModelDetails.ContainsKey(maxKey))
			{
				string[] exceptionDetails = new string[] { limitName, device.Model, minKey, maxKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2} & {3})", exceptionDetails));
			}

			double min = double.Parse(device.ModelDetails[minKey]);
			double max = double.Parse(device.ModelDetails[maxKey]);
			// Goes to the overload that takes explicit limits. Its recorded name combines the item
			// name and the limit name.
			return CheckLimits(device, mainTestItemName, limitName, testValue, min, max);
		}

		/// <summary>
		/// A convenience method for checking limits based on test name and value in the model file, record the limit check data in mainsubtest1-limitcheck format
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <param name="value">value</param>
		/// <param name="min">min</param>
		/// <param name="max">max</param>
		/// <returns>StepResult</returns>
		public StepResult CheckLimits(IDevice device, string mainTestItemName, string limitName, double value, double min, double max)
		{
			// Logs the limit name only. The main item name appears in the sub-result name built
			// below.
			Log.Info(TAG, "Check Limits for " + limitName + ",test value:" + value + ",LSL:" + min + ",USL:" + max);
			StepResult result = StepResult.Failed;

			if (value >= min && value <= max)
			{
				result = StepResult.Passed;
			}

			string[] temp = new string[] { limitName, min.ToString(), value.ToString(), max.ToString(), result.ToString() };
			// For example, step TxTest, item "Ch1" and limit "Power" record
			// "TxTest-Ch1-LimitCheckPower". The logInfoList key omits "TxTest-".
			string subTestName = mainTestItemName + "-LimitCheck" + limitName;
			logInfoList[subTestName] = string.Format("Limit check {0}: {1} < {2} < {3}: {4}", temp);
			RecordSubResult(subTestName, max, min, value, string.Empty, result);
			Log.Info(TAG, "Test Result:" + result);
			return result;
		}

		/// <summary>
		/// A convenience method for get LSL based on test name
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <returns>double</returns>
		public double GetLSL(IDevice device, string name)
		{
			// Reads only the minimum key, so unlike CheckLimits it works when only
			// "Limit_<name>_Min" is defined.
			string minKey = string.Format("Limit_{0}_Min", name);
			Log.Info(TAG, "Looking for lower limit:" + minKey);
			if (!device.ModelDetails.ContainsKey(minKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, minKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2})", exceptionDetails));
			}

			// Parsed with the current culture; throws FormatException on text that is not a
			// number.
			double min = double.Parse(device.ModelDetails[minKey]);

			return min;
		}
		/// <summary>
		/// A convenience method for get USL based on test name
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <returns>double</returns>
		public double GetUSL(IDevice device, string name)
		{
			// Reads only the maximum key, independent of the minimum. It is used with GetLSL by
			// GetTestSpecFromModelDetailFile.
			string maxKey = string.Format("Limit_{0}_Max", name);
			Log.Info(TAG, "Looking for Upper limit:" + maxKey);
			if (!device.ModelDetails.ContainsKey(maxKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, maxKey };
				throw new NotSupportedException(string.Format("Limits not found for {0} in model {1} details ({2})", exceptionDetails));
			}

			double max = double.Parse(device.ModelDetails[maxKey]);

			return max;
		}

		/// <summary>
		/// Adds newAdjustedLossValueForCalibration to the stored value; it does not replace it. For
		/// example, a stored 20.0 with an update of -0.5 becomes 19.5. GetDefaultTxCalLoss must
		/// have run first for the same tech and band.
		/// </summary>
		public void UpdateTxLossUsedForCalibration(IDevice device, RfTest rfTest, string tech, string band, double newAdjustedLossValueForCalibration)
		{
			string key = tech + "_" + band;
			Log.Info("UpdateTxLossUsedForCalibration", key);
			// The indexer's += reads the key first, so a key that is not yet present throws
			// KeyNotFoundException.
			txLossUsedForCalibration[key] += newAdjustedLossValueForCalibration;
		}

		/// <summary>
		/// Get default tx cal loss value
		/// Let this function to revert value sign from positive to negative if need.
		/// </summary>
		public double GetDefaultTxCalLoss(IDevice device, RfTest rfTest, string tech, string band, bool returnNegativeLoss = false)
		{
			// The first call for a key reads the model file and caches the value. Later calls
			// return the cached value with any updates added. The cache is static, so a later call
			// for another device returns the same value whatever that device's model file holds.
			string key = tech + "_" + band;
			Log.Info("GetDefaultTxCalLoss", key);
			double txCalLossValue = double.NaN;

			// Logs the whole cache on every call, which shows the adjusted values for all keys.
			foreach (KeyValuePair<string, double> kvp in txLossUsedForCalibration)
			{
				Log.Info("txLossUsedForCalibration list", kvp.Key + ":" + kvp.Value);
			}
			if (txLossUsedForCalibration.Keys.Contains(key))
			{
				txCalLossValue = txLossUsedForCalibration[key];
			}
			else
			{
				Log.Info("GetDefaultTxCalLoss", "not contain key");
                //Get default tx cal loss value, this loss value can not try adjust, just for error input or persist issue
				txCalLossValue = rfTest.GetDefault(device, "Tx_Loss_For_" + tech + "_" + band + "_Calibartion_InPositive", "20.0");
				// The positive value is cached, so negation below never changes what later calls
				// start from.
				txLossUsedForCalibration.Add(key, txCalLossValue);
			}

            // The sign flips only in the returned value. For example, cached 20.0 with
            // returnNegativeLoss returns -20.0.
            if (returnNegativeLoss)
            {
                txCalLossValue = 0 - txCalLossValue;
            }

			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("Use default tx cal loss {0} for {1} band {2}.", txCalLossValue, tech, band));
			return txCalLossValue;
		}

        public double GetDefaultRxCalLoss(IDevice device, RfTest rfTest, string tech, string band, bool returnNegativeLoss = false)
		{
			// Unlike the tx loss, nothing is cached: each call reads the model file again, so rx
			// updates are not kept between calls.
			double rxCalLossValue = double.NaN;
            
            //Get default rx cal loss value, this loss value can not try adjust, just for error input or persist issue
   rxCalLossValue = rfTest.GetDefault(device, "Rx_Loss_For_" + tech + "_" + band + "_Calibartion_InPositive", "25.0");

            // The sign flips only in the returned value. For example, 25.0 becomes -25.0 when a
            // negative loss is requested.
            if (returnNegativeLoss)
            {
                rxCalLossValue = 0 - rxCalLossValue;
            }

			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("Use rx cal loss {0} for {1} band {2}.", rxCalLossValue, tech, band));
			return rxCalLossValue;
		}

		/// <summary>
		/// Opens the calibration XML file and walks CalibrationData/CalConfig. In each config named
		/// calConfigName, it looks at each child with the name calDirectionName. There it sets the
		/// loss of every CalPoint whose freq equals freqInMhz, or appends a new point if none
		/// matched. The whole file is then saved back.
		/// </summary>
		internal void UpdateLossToXttCalDb(string currentTestTech, string _band, double freqInMhz, double newCalLoss, string calDirectionName = "UUT_CP", string calPathName = "UUT_RF_CONN1_TO_TESTSET_MAIN_RF")
		{
			Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");

			// The config name is built from the station's calibration name, the technology and the
			// calibration path. Only configs whose "name" attribute equals it exactly are changed.
			string calConfigName = CalConfig.MakeName(QcCalWriter.currentCalInfo.getStationCalName(Testapplication.StationNumber), currentTestTech, calPathName);
			string caldb_path = Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan + "\\" + "calDB_NET.xml";
			XmlDocument calDB_DOC = new XmlDocument();
			// Throws before loading when the file is missing, so a missing file never creates a
			// new one.
			if (!File.Exists(caldb_path))
			{
				//There isn't the cal DB 
				throw new TestApplicationException(TestAppErrorCode.FileNotFound, string.Format("CalDB_NET file'{0}' did not found.  Test will fail",
							caldb_path), TraceEventType.Error);
			}

			calDB_DOC.Load(caldb_path);
			// The path is relative to the document, so the root element must be CalibrationData
			// for any config to be found.
			XmlNodeList config_node = calDB_DOC.SelectNodes("CalibrationData/CalConfig");
			if (config_node.Count > 0)
			{
				for (int i = 0; i < config_node.Count; i++)
				{
					// The loop does not stop at the first match, so every config with this name is
					// updated.
					if (config_node[i].Attributes["name"].Value == calConfigName)
					{
						XmlNodeList calDir_node = config_node[i].ChildNodes;
						for (int j = 0; j < calDir_node.Count; j++)
						{
							if (calDir_node[j].Attributes["name"].Value == calDirectionName)
							{
								bool freqNotChanged = false;
								XmlNodeList calData = calDir_node[j].ChildNodes;
								for (int k = 0; k < calData.Count; k++)
								{
									if (Convert.ToDouble(calData[k].Attributes["freq"].Value) == freqInMhz)
									{
										freqNotChanged = true;
										// Written with the current culture's ToString. Points
										// appended below are formatted through XAttribute instead.
										calData[k].Attributes["loss"].Value = newCalLoss.ToString(); ;
									}
								}
								//if frequency value never used in CAL, append it
								if (!freqNotChanged)
								{
									// Runs only when no point in this direction had the frequency,
									// so a frequency is never added twice to the same direction.
									AddNodeToXml(calDB_DOC, calDir_node[j], freqInMhz, newCalLoss);
								}

							}

						}
					}
				}
			}

			// Saves even when no config matched, which rewrites the file with its loaded content.
			calDB_DOC.Save(caldb_path);

			Log.Info(MethodBase.GetCurrentMethod().Name, "End...");
		}

		void AddNodeToXml(XmlDocument calDB_DOC, XmlNode xmlNode, double freqInMhz, double newCalLoss)
		{
			// XAttribute formats the double values with XmlConvert, so appended points always use
			// the invariant format, e.g. "1950.5", whatever the current culture.
			XElement calpoint = new XElement("CalPoint", new XAttribute("freq", freqInMhz), new XAttribute("loss", newCalLoss));
			// The node has to belong to calDB_DOC before AppendChild, so calDB_DOC is passed to
			// ToXmlNode. A node owned by another XmlDocument would make AppendChild throw
			// ArgumentException.
			xmlNode.AppendChild(ToXmlNode(calpoint, calDB_DOC));
			Log.Info(Name, "append new cal point to node done.");
		}

		private XmlNode ToXmlNode(XElement element, XmlDocument xmlDoc = null)
		{
			// The reader starts before the element, and ReadNode moves it forward and reads the
			// whole element into a node owned by xmlDoc. The using block disposes the reader once
			// the node is built.
			using (var xmlReader = element.CreateReader())
			{
				// With no document given, the node belongs to a new XmlDocument and cannot be
				// appended to another document without importing it.
				if (xmlDoc == null)
					xmlDoc = new XmlDocument();
				return xmlDoc.ReadNode(xmlReader);
			}
		}

		#endregion check limits

		#region default
		/// <summary>
		/// A convenience method for getting a default value
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="name">name</param>
		/// <returns>double</returns>
		public double GetDefault(IDevice device, string name)
		{
			// Every GetDefault overload uses the "Default_" prefix; for example, name "Retries"
			// reads "Default_Retries".
			string defaultKey = string.Format("Default_{0}", name);
			Log.Info(MethodBase.GetCurrentMethod().Name, defaultKey);
			// This overload has no fallback: a missing key throws NotSupportedException.
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, defaultKey };
				throw new NotSupportedException(string.Format("Default value not found for {0} in model {1} details ({2})", exceptionDetails));
			}

			// Parsed with the current culture, unlike the generic overload, which parses with the
			// invariant culture.
			double defaultValue = double.Parse(device.ModelDetails[defaultKey]);
			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, defaultValue));
			return defaultValue;
		}
  
  /// <summary>
  /// A convenience method for getting a default value
  /// </summary>
  /// <param name="device">device</param>
  /// <param name="name">name</param>
  /// <param name="defaultValue">defaultValue</param>
  /// <returns>bool</returns>
  public bool GetDefault(IDevice device, string name, bool defaultValue)
  {
   // A missing key returns defaultValue.
   string defaultKey = string.Format("Default_{0}", name);
   Log.Info(MethodBase.GetCurrentMethod().Name, defaultKey);
   bool defaultBoolValue = defaultValue;
   if (!device.ModelDetails.ContainsKey(defaultKey))
   {
    defaultBoolValue = defaultValue;
   }
   else
   {
    // bool.Parse accepts only "true" or "false" in any letter case, with surrounding spaces. Text
    // such as "yes" or "1" throws FormatException.
    defaultBoolValue = bool.Parse(device.ModelDetails[defaultKey]);
   }

   Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, defaultBoolValue.ToString()));
   return defaultBoolValue;
  }

		/// <summary>
		/// GetDefault for a comma separated list of test channels
		/// </summary>
		/// <param name="device"></param>
		/// <param name="name"></param>
		/// <param name="testChannels"></param>
		public void GetDefault(IDevice device, string name, out int[] testChannels)
		{
			// The model entry is a comma-separated list. For example, "18050, 18300,18550" gives
			// {18050, 18300, 18550}.
			string defaultKey = string.Format("Default_{0}", name);
			Log.Info(MethodBase.GetCurrentMethod().Name, defaultKey);
			// A missing key throws NotSupportedException. GetDefaultTxRxTestChannel catches that
			// and uses its built-in channels.
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				string[] exceptionDetails = new string[] { name, device.Model, defaultKey };
				throw new NotSupportedException(string.Format("Default value not found for {0} in model {1} details ({2})", exceptionDetails));
			}

			string temp = device.ModelDetails[defaultKey];
			// Each piece is trimmed before parsing. An empty piece, as in "1,,2", or a trailing
			// comma makes int.Parse throw FormatException.
			string[] subStrings = temp.Split(new char[] { ',' });
			int[] defaultTestChannels = new int[subStrings.Length];
			for (int i = 0; i < defaultTestChannels.Length; i++)
			{
				defaultTestChannels[i] = int.Parse(subStrings[i].Trim());
			}

			// The out parameter is assigned only after every piece has parsed, so a failure leaves
			// the caller's variable unchanged.
			testChannels = defaultTestChannels;
		}

		/// <summary>
		/// GetDefault with defalut value specified
		/// </summary>
		/// <param name="device"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public double GetDefault(IDevice device, string name, string defaultValue)
		{
			// A call with a string default returns a double. Overload resolution picks this
			// overload over the generic one, so a string result needs GetDefaultString.
			string defaultKey = string.Format("Default_{0}", name);
			double value = double.MinValue;
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				// The fallback text is parsed only when the key is missing, so bad fallback text
				// throws only then. The initial double.MinValue is always overwritten.
				value = double.Parse(defaultValue);
			}
			else
			{
				value = double.Parse(device.ModelDetails[defaultKey]);
			}
			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, value));
			return value;
		}
		/// <summary>
		/// GetDefault with defalut value specified [int]
		/// </summary>
		/// <param name="device"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public int GetDefault(IDevice device, string name, int defaultValue)
		{
			// Called with an int default, this non-generic overload is preferred over
			// GetDefault<T>, so the model text is read with int.Parse under the current culture.
			string defaultKey = string.Format("Default_{0}", name);
			Log.Info(MethodBase.GetCurrentMethod().Name, defaultKey);
			int value = int.MinValue;
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				value = defaultValue;
			}
			else
			{
				value = int.Parse(device.ModelDetails[defaultKey]);
			}
			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, value));
			return value;
		}
		/// <summary>
		/// GetDefault with defalut value specified, for any type the model's text converts to (GetDefault&lt;int&gt;, GetDefault&lt;bool&gt;)
		/// </summary>
		public T GetDefault<T>(IDevice device, string name, T defaultValue)
		{
			// Converts with the invariant culture, so "1.5" reads as 1.5 on any machine.
			// Convert.ChangeType throws InvalidCastException for enum targets and FormatException
			// for text that does not fit T.
			string defaultKey = string.Format("Default_{0}", name);
			// For example, GetDefault<bool>(device, "UseX", false) with the model text "True"
			// returns true, and a missing key returns false.
			T value = device.ModelDetails.ContainsKey(defaultKey) ? (T)System.Convert.ChangeType(device.ModelDetails[defaultKey], typeof(T), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, value));
			return value;
		}
		/// <summary>
		/// GetDefault with defalut value specified [string]
		/// </summary>
		/// <param name="device"></param>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public string GetDefaultString(IDevice device, string name, string defaultValue)
		{
			// The model text is returned as stored, with no trimming or case change.
			string defaultKey = string.Format("Default_{0}", name);
			Log.Info(MethodBase.GetCurrentMethod().Name, defaultKey);
			string value = string.Empty;
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				value = defaultValue;
			}
			else
			{
				value = device.ModelDetails[defaultKey];
			}
			Log.Info(MethodBase.GetCurrentMethod().Name, string.Format("{0}:{1}", defaultKey, value));
			return value;
		}
		#endregion default

		/// <summary>
		/// Uses the "Parameter_" prefix, not "Default_". The match is case-insensitive through
		/// ToUpper: "yes", "Yes" and "YES" give Yes, and any other text, including empty, gives No.
		/// </summary>
		protected YesNoParameter GetYesNoParameterFromModelFile(IDevice device, string name, string defValue)
		{
			YesNoParameter parameter = YesNoParameter.No;
			string defaultKey = string.Format("Parameter_{0}", name);
			if (!device.ModelDetails.ContainsKey(defaultKey))
			{
				// defValue is judged by the same "YES" rule as text from the model file.
				if (defValue.ToUpper().Equals("YES"))
				{
					parameter = YesNoParameter.Yes;
				}
				else
				{
					parameter = YesNoParameter.No;
				}
			}
			else
			{
				if (device.ModelDetails[defaultKey].ToUpper().Equals("YES"))
				{
					parameter = YesNoParameter.Yes;
				}
				else
				{
					parameter = YesNoParameter.No;
				}
			}
			return parameter;
		}

		/// <summary>
		/// Gets result
		/// </summary>
		public StepResult Result
		{
			// Holds the value stored by Run's finally block. Before Run finishes, it is Aborted.
			get
			{
				return result;
			}

			// Private, so only Run sets the outcome. Callers cannot mark a step passed from
			// outside.
			private set
			{
				result = value;
			}
		}

		/// <summary>
		/// Gets timestamp
		/// </summary>
		public DateTime Timestamp
		{
			get
			{
				return timestamp;
			}

			// Private, so only Run sets the timestamp. Until then it holds the construction time.
			private set
			{
				timestamp = value;
			}
		}

		/// <summary>
		/// Gets the name of this test
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns the runtime type's simple name, the same name the factory matches on.
			return Name;
		}

		/// <summary>
		/// Gets the high limit for this test
		/// </summary>
		public double HighLimit { get { return 0; } }

		/// <summary>
		/// Gets the low limit for this test
		/// </summary>
		public double LowLimit { get { return 0; } }

		/// <summary>
		/// Gets the test value for this test
		/// </summary>
		public double TestValue { get { return 0; } }

		#region IDisposable Members

		/// <summary>
		/// Dispose calls
		/// </summary>
		public void Dispose()
		{
		}

		#endregion

		/// <summary>
		/// Implemented by each concrete test. Run calls it after loading the cache fields, and its
		/// return value becomes the step's Result.
		/// </summary>
		protected abstract StepResult TestRun(IDevice device, ICache cache);

		/// <summary>
		/// Setup exception catching in the derived classes.
		///
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		public int ExceptionHandler(Exception ex, out string errorMessage)
		{
			// Always returns -1. The out message combines the exception text and stack trace, and
			// the same text is logged as an error.
			errorMessage = string.Empty;

			errorMessage = ex.Message + System.Environment.NewLine + ex.StackTrace;
			Log.Error(TAG, errorMessage);
			return -1;
		}

		protected  bool DetermineLANConnectionType(ICache cache)
		{
			// The cast to SortedList<string, object> throws InvalidCastException if cache.Table
			// has another type. The lower-case key is tried first, then the mixed-case one.
			object objValue = null;
			if(!((SortedList<string, object>)cache.Table).TryGetValue("Use_Tcpip_Direct_Connection".ToLower(), out objValue))
				((SortedList<string, object>)cache.Table).TryGetValue("Use_Tcpip_Direct_Connection", out objValue);
			
			// A missing key in both forms gives false. Convert.ToBoolean accepts a bool or
			// "true"/"false" text; other text such as "yes" throws FormatException.
			objValue = (objValue != null) && (Convert.ToBoolean(objValue));
			Log.Info (TAG,"Use_Tcpip_Direct_Connection:" + objValue.ToString());
			return Convert.ToBoolean(objValue);
		}

		protected void ValidateAndSetInstrumentAddress(ICache cache, ref ITestSet testSet)
		{
			// The address is read from the cache with an empty default, so a missing address
			// reaches the checks below and fails the LAN, USB or GPIB check.
			testSet.InstrumentAddress = cache.Read<string>("RfTestSetAddress", string.Empty);	
			Log.Debug(TAG, "RfTestSetAddress  setting in Option: " + testSet.InstrumentAddress);

			// Enum.Parse is case-sensitive here, and an unknown name throws ArgumentException. The
			// default is the LAN name.
			testSet.TestSetControlInterfaceType = (TestSetControlInterfaceType)(Enum.Parse(
													typeof(TestSetControlInterfaceType),
													cache.Read<string>("RfTestSetControlInterface", TestSetControlInterfaceType.LAN.ToString())));
			Log.Debug(TAG, "TestSetControlInterfaceType  setting in Option: " + testSet.TestSetControlInterfaceType);

			// Checks the address against the chosen interface. An invalid address is logged and
			// shown in a modal box, then an exception is thrown. Interface types other than LAN,
			// USB and GPIB are not checked.
			if (testSet.TestSetControlInterfaceType == TestSetControlInterfaceType.LAN)
			{
				// The "TCPIP" prefix check is case-sensitive. An address without the prefix is
				// still accepted if the Torlalio.Convert.IsCorrectIP check passes.
				if (!testSet.InstrumentAddress.StartsWith("TCPIP") &&
					!(Torlalio.Convert.IsCorrectIP(testSet.InstrumentAddress)))
				{
					string errMsg = "In BelreLio Options->Use Case, user select LAN to remote control Test Set, but the IP address configured:" + testSet.InstrumentAddress + " is invalid.";
					Log.Error(TAG, errMsg);

					// The modal box blocks this thread until the operator closes it, and only then
					// does the exception stop the step.
					MessageBox.Show(errMsg, "Error", MessageBoxButtons.OK);

					throw new Exception(errMsg);
				}
			}
			else if (testSet.TestSetControlInterfaceType == TestSetControlInterfaceType.USB)
			{
				// Case-sensitive: "usb0::..." fails this check, while "USB0::..." passes.
				if (!testSet.InstrumentAddress.StartsWith("USB"))
				{
					string errMsg = "In BelreLio Options->Use Case, user select USB to remote control Test Set, but the USB address configured:" + testSet.InstrumentAddress + " is invalid.";
					Log.Error(TAG, errMsg);

					MessageBox.Show(errMsg, "Error", MessageBoxButtons.OK);

					throw new Exception(errMsg);
				}

			}
			else if (testSet.TestSetControlInterfaceType == TestSetControlInterfaceType.GPIB)
			{
                 // Unlike the other branches, the prefix is compared after ToUpper, so "gpib0::"
                 // passes. An address without the prefix is also accepted if the
                 // Torlalio.Convert.IsUnsignInt check passes.
                 if (!testSet.InstrumentAddress.ToUpper().StartsWith("GPIB") && !(Torlalio.Convert.IsUnsignInt(testSet.InstrumentAddress)))
				{
                    string errMsg = "In BelreLio Options->Use Case, user select GPIB to remote control Test Set, but the GPIB address configured:" + testSet.InstrumentAddress + " is invalid.";
					Log.Error(TAG, errMsg);

					MessageBox.Show(errMsg, "Error", MessageBoxButtons.OK);

					throw new Exception(errMsg);
				}
			}


		}

		protected void CfcDisplayTestMessage(int portNumber, string message)
		{
			// Unlike the one-argument overload, this only logs the message under the category
			// "Cfc.TestProgress.<port>" and does not change any device status.
			Torlalio.Log.Debug("Cfc.TestProgress." + portNumber.ToString(), message);
		}

		protected PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE GetDeviceEnum(IDevice device)
		{
			// Builds a PnP interface from the device's DbccName and determines its descriptor
			// type. The result is also stored in the static fields shared by every step.
			PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE enumValue = PnPDeviceManagement.InterfaceDescriptorTypeHelper.DetermineInterfaceDescriptorType(PnPDeviceManagement.PnPDeviceInterface.CreatePnPDeviceInterface(device.DbccName));
			devicePortNumber = device.PortNumber;
			deviceInterfaceType = enumValue;
			Log.Debug(TAG, "Get Device enum value is " + enumValue.ToString());

			return enumValue;
		}

		protected void SetDeviceEnum(IDevice device, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type)
		{
			devicePortNumber = device.PortNumber;
			deviceInterfaceType = type;
   // The created instance is not kept; only constructing it with the new type happens here.
   new SetTestCommandClassInterfaceType(type);
			Log.Debug(TAG, "Set Device enum value to" + type.ToString());
		}

		/// <summary>Shows a phone read's progress as the status of the phone at the step's port.</summary>
		protected void CfcDisplayTestMessage(string message)
		{
			IDevice device;
			// Uses the static port, which is the last one stored by any step. If no device is
			// registered on that port, nothing happens and nothing is logged.
			if (Moto.DeviceManager.Devices.TryGetValue(devicePortNumber, out device))
				device.UpdateStatus(message);
		}

		protected void PrintDeviceAllInterfaceType(IDevice device)
		{
			if (device != null)
			{
				// Looks the device up again by port through testcommandclass.MyManager and logs
				// each descriptor type that manager reports.
				foreach (PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE enumValue in testcommandclass.MyManager.GetDevice(device.PortNumber).InterfaceDescriptorTypes)
				{
					Log.Debug(MethodBase.GetCurrentMethod().Name, enumValue.ToString());
				}
			}
			else
			{
				// A null device is logged and skipped, so this method never throws for a removed
				// device.
				Log.Debug(MethodBase.GetCurrentMethod().Name, "Device is null, might be removed, can't print device interface.");
			}
		}

		/// <summary>
		/// API for Default Test Channels V2
		/// Read Default Test Channels from Model_Info File
		/// </summary>
		/// <param name="device"></param>
		/// <param name="band"></param>
		/// <param name="txTestChannels"></param>
		/// <param name="rxTestChannels"></param>
		/// <returns></returns>
		protected void GetDefaultTxRxTestChannel(IDevice device, RfBand band, out int[] txTestChannels, out int[] rxTestChannels)
		{
			// Both outputs start empty so they are assigned on every path. In each band branch, if
			// either model lookup throws, both arrays are replaced with the built-in channels,
			// even if the uplink list had already been read.
			txTestChannels = new int[] { };
			rxTestChannels = new int[] { };
			// The LTE, CDMA and most WCDMA branches use fixed key names such as
			// "Lte_Bc01_Uplink_TestChannels", which GetDefault turns into
			// "Default_Lte_Bc01_Uplink_TestChannels".
			if (band == RfBand.LTE_BC1)
			{
				try
				{
					// Any exception is caught, so a badly formatted list falls back to the
					// built-in channels just as a missing key does.
					GetDefault(device, "Lte_Bc01_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc01_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 18050, 18300, 18550 };
					rxTestChannels = new int[] { 50, 300, 550 };
				}
			}
			else if (band == RfBand.LTE_BC2)
			{
				try
				{
					GetDefault(device, "Lte_Bc02_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc02_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 18650, 18900, 19150 };
					rxTestChannels = new int[] { 650, 900, 1150 };
				}
			}
			else if (band == RfBand.LTE_BC3)
			{
				try
				{
					GetDefault(device, "Lte_Bc03_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc03_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 19250, 19575, 19900 };
					rxTestChannels = new int[] { 1250, 1575, 1900 };
				}
			}
			else if (band == RfBand.LTE_BC4)
			{
				try
				{
					GetDefault(device, "Lte_Bc04_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc04_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 20175, 20000, 20350 };
					rxTestChannels = new int[] { 2175, 2000, 2350 };
				}
			}
			else if (band == RfBand.LTE_BC5)
			{
				try
				{
					GetDefault(device, "Lte_Bc05_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc05_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 20450, 20525, 20600 };
					rxTestChannels = new int[] { 2450, 2525, 2600 };
				}
			}
			else if (band == RfBand.LTE_BC7)
			{
				try
				{
					GetDefault(device, "Lte_Bc07_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc07_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 20800, 21100, 21400 };
					rxTestChannels = new int[] { 2800, 3100, 3400 };
				}
			}
			else if (band == RfBand.LTE_BC8)
			{
				try
				{
					GetDefault(device, "Lte_Bc08_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc08_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 21500, 21625, 21750 };
					rxTestChannels = new int[] { 3500, 3625, 3750 };
				}
			}
			else if (band == RfBand.LTE_BC13)
			{
				try
				{
					GetDefault(device, "Lte_Bc13_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc13_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					// This fallback holds one channel per direction, so a test loop over the array
					// runs once for this band.
					txTestChannels = new int[] { 23230 };
					rxTestChannels = new int[] { 5230 };
				}
			}
			else if (band == RfBand.LTE_BC17)
			{
				try
				{
					GetDefault(device, "Lte_Bc17_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc17_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 23790 };
					rxTestChannels = new int[] { 5790 };
				}
			}
			else if (band == RfBand.LTE_BC20)
			{
				try
				{
					GetDefault(device, "Lte_Bc20_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc20_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 24250, 24300, 24350 };
					rxTestChannels = new int[] { 6250, 6300, 6350 };
				}
			}
			else if (band == RfBand.LTE_BC26)
			{
				try
				{
					GetDefault(device, "Lte_Bc26_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc26_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 26740, 26865, 26990 };
					rxTestChannels = new int[] { 8740, 8865, 8990 };
				}
			}
			else if (band == RfBand.LTE_BC38)
			{
				try
				{
					GetDefault(device, "Lte_Bc38_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc38_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 37800, 38000, 38200 };
					rxTestChannels = new int[] { 37800, 38000, 38200 };
				}
			}
			else if (band == RfBand.LTE_BC39)
			{
				try
				{
					GetDefault(device, "Lte_Bc39_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Lte_Bc39_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 38300, 38450, 38600 };
					rxTestChannels = new int[] { 38300, 38450, 38600 };
				}
			}
			else if (band == RfBand.CELLULAR_BC0)
			{
				try
				{
					GetDefault(device, "Cdma_800_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Cdma_800_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 1013, 358, 722 };
					// Both outputs refer to the same array object, so a change made through one is
					// seen through the other.
					rxTestChannels = txTestChannels;
				}
			}
			else if (band == RfBand.CELLULAR_BC2)
			{
				try
				{
					GetDefault(device, "Cdma_1900_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Cdma_1900_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 50, 650, 1175 };
					// Both outputs refer to the same array object, as in the branch above.
					rxTestChannels = txTestChannels;
				}
			}
			else if (band == RfBand.WCDMA_BC5)
			{
				try
				{
					GetDefault(device, "Wcdma_850_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Wcdma_850_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 4233, 4133, 4184 };
					rxTestChannels = new int[] { 4458, 4358, 4409 };
				}
			}
			else if (band == RfBand.WCDMA_BC6)
			{
				try
				{
					// Here the enum's name forms the key. For example, RfBand.WCDMA_BC6 reads
					// "Default_WCDMA_BC6_Uplink_TestChannels".
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 4188, 4162, 4175 };
					rxTestChannels = new int[] { 4413, 4387, 4400 };
				}
			}
			else if (band == RfBand.WCDMA_BC8)
			{
				try
				{
					GetDefault(device, "Wcdma_1800_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Wcdma_1800_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 1113 };
					rxTestChannels = new int[] { 1338 };
				}
			}
			else if (band == RfBand.WCDMA_BC2)
			{
				try
				{
					GetDefault(device, "Wcdma_1900_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Wcdma_1900_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 9538, 9271, 9400 };
					rxTestChannels = new int[] { 9938, 9671, 9800 };
				}
			}
			else if (band == RfBand.WCDMA_BC1)
			{
				try
				{
					GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 9750 };
					rxTestChannels = new int[] { 10700 };
				}
			}
			else if (band == RfBand.GSM_850)
			{
				try
				{
					// Keys come from the enum's name, as in the WCDMA_BC6 branch, so renaming an
					// RfBand value changes which model entries are read.
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 385000 };
					rxTestChannels = new int[] { 423000 };
				}
			}
			else if (band == RfBand.GSM_900)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 371000 };
					rxTestChannels = new int[] { 387000 };
				}
			}
			else if (band == RfBand.GSM_1800)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 343000 };
					rxTestChannels = new int[] { 362000 };
				}
			}
			else if (band == RfBand.GSM_1900)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 165800 };
					rxTestChannels = new int[] { 174800 };
				}
			}
			else if (band == RfBand.GSM_ER_GSM900)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 501000 };
					rxTestChannels = new int[] { 525000 };
				}
			}
			else if (band == RfBand.IDEN)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 181000 };
					rxTestChannels = new int[] { 188092 };
				}
			}
			else if (band == RfBand.IDEN_DIGITAL)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 141600 };
					rxTestChannels = new int[] { 152600 };
				}
			}
			else if (band == RfBand.GSM_850_TEST)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 500202 };
					rxTestChannels = new int[] { 500202 };
				}
			}
			else if (band == RfBand.GSM_900_NOTPVT)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 343000 };
					rxTestChannels = new int[] { 423000 };
				}
			}
			else if (band == RfBand.CDCDMA_2K)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 620334 };
					rxTestChannels = new int[] { 620334 };
				}
			}
			else if (band == RfBand.GSM_SHORTRANGE_I)
			{
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
					txTestChannels = new int[] { 679333 };
					rxTestChannels = new int[] { 679333 };
				}
			}
			else
			{
				// A band with no branch has no built-in channels, so missing or badly formatted
				// model entries end the call with an exception.
				try
				{
					GetDefault(device, band + "_Uplink_TestChannels", out txTestChannels);
					GetDefault(device, band + "_Downlink_TestChannels", out rxTestChannels);
				}
				catch (Exception)
				{
					Log.Error(TAG, "Test Channel may not set in Model Info File, failed to build default test channels...");
					// The new exception names only the band. The original parse or lookup
					// exception is not passed on as its inner exception.
					throw new Exception(string.Format("Band {0} not support to get test channel.", band));
				}
			}
		}
		/// <summary>
		/// End of the API for Default Test Channels V2
		/// </summary>
	}

}
