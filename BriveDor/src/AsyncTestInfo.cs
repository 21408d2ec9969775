using System.Drawing;
namespace BriveDor
{
    /// <summary>
    /// Class to encapsulate the log data of AsyncTestStart and AsyncTestWaitForCompletion functions.
    /// This class helps group these two functions together, based on TestName, up to performance data readings and flows records.
    /// Users can review a seemingly single test sequence, that is split into two test sequences from the recipe test, as one single record in tools like OPT.
    /// </summary>
    public class AsyncTestInfo
    {
        public static readonly string ASYNC_TEST_START_FUNCTION = "AsyncTestStart";
        public static readonly string ASYNC_TEST_WAIT_FOR_COMPLETION_FUNCTION = "AsyncTestWaitForCompletion";
        public static readonly string ASYNC_TEST_START_TEST_NAME_SUFFIX = "_ASYNC_START";
        public static readonly string ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX = "_ASYNC_WAIT";

        public string TestName { get; set; }
        public int StartTestIndex { get; set; }
        public int WaitForCompletionTestIndex { get; set; }
        public Color BackgroundColor { get; set; }

        public AsyncTestInfo()
        {
            TestName = null;
            StartTestIndex = -1;
            WaitForCompletionTestIndex = -1;
        }

        /// <summary>
        /// The name is cut at the first occurrence of the suffix, wherever it appears.
        /// "Foo_ASYNC_START" and "Foo_ASYNC_STARTx" both give "Foo". Returns null when neither
        /// suffix is present, and throws on a null argument.
        /// </summary>
        public static string ParseTestName(string asyncTestName)
        {
            string testName = null;
            string asyncTestNameSuffix = null;
            // The start suffix is checked first, so a name containing both suffixes is treated as
            // a start step.
            if (asyncTestName.Contains(ASYNC_TEST_START_TEST_NAME_SUFFIX))
            {
                asyncTestNameSuffix = ASYNC_TEST_START_TEST_NAME_SUFFIX;
            }
            else if (asyncTestName.Contains(ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX))
            {
                asyncTestNameSuffix = ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX;
            }

            if (null != asyncTestNameSuffix)
            {
                testName = asyncTestName.Substring(0, asyncTestName.IndexOf(asyncTestNameSuffix));
            }

            return testName;
        }

        private static Color[] BackgroundColors = {
            Color.SpringGreen,
            Color.Cyan,
            Color.Chartreuse,
            Color.Turquoise
        };

        /// <summary>
        /// This is shared static state with no locking, so the colour sequence is global across all
        /// callers and threads.
        /// </summary>
        private static int NextAvailableBackgroundColorIndex = 0;
        public static Color NextAvailableBackgroundColor
        {
            get
            {
                // The index is advanced before it is read. After a reset, the first colour handed
                // out is Cyan, and SpringGreen only comes up on every fourth call after that, such
                // as Cyan, Chartreuse, Turquoise, SpringGreen.
                NextAvailableBackgroundColorIndex++;
                if (NextAvailableBackgroundColorIndex == BackgroundColors.Length)
                {
                    NextAvailableBackgroundColorIndex = 0;
                }
                return BackgroundColors[NextAvailableBackgroundColorIndex];
            }
        }

        /// <summary>
        /// Call this before assigning colours for a new recipe, so pairs get the same colours each
        /// time it is shown.
        /// </summary>
        public static void ResetNextAvailableBackgroundColor()
        {
            NextAvailableBackgroundColorIndex = 0;
        }
    }
}
