namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    /// <summary>
    /// Maps each base test name to the highest repeat index handed out so far; 0 means the name has
    /// been seen once.
    /// </summary>
    public class AllTestsSet : SortedDictionary<string, int>
    {
        public AllTestsSet() : base() {}
        /// <summary>
        /// As XTTs get processed, parameters need to know which test they belong to (because the test name is included in the parameter structure).
        /// Repeated test names get the "TestName[Sequence]" ("[1]", "[2]") naming convention used during multiple test for loops.
        /// </summary>
        /// <param name="testName"></param>
        /// <returns></returns>
        public string GetUniqName(string testName)
        {
            string name = testName;
            // A trailing "[n]" is stripped first, so "Tx[3]" and "Tx" count against the same base
            // name.
            var match = Regex.Match(testName, @"^(.*)\[\d+\]$");
            // Regex.Match never returns null and Groups.Count is always 2 for this pattern, so
            // this branch runs even on no match; group 1 is then empty, and the name becomes "".
            if(match != null && match.Groups.Count > 1)
            {
                name = match.Groups[1].ToString();
            }
            if (Keys.Contains(name))
            {
                // Second "Tx" returns "Tx[1]", third returns "Tx[2]".
                return string.Format("{0}[{1}]", name, ++this[name]);
            }
            else
            {
                this[name] = 0;
                return name;
            }
        }
        /// <summary>
        /// Gets a list of tests.  Appends the "TestName[Sequence]" ("[1]", "[2]") naming convention used during multiple test for loops.
        /// </summary>
        public List<string> AllTests
        {
            get
            {
                List<string> names = new List<string>();
                foreach (string testName in this.Keys)
                {
                    names.Add(testName);
                    // Rebuilds every name GetUniqName produced: a count of 2 for "Tx" yields "Tx",
                    // "Tx[1]", "Tx[2]".
                    for(int x = 1; x <= this[testName]; x++)
                    {
                        names.Add(string.Format("{0}[{1}]", testName, x));
                    }
                }
                return names;
            }
        }
    }
}
