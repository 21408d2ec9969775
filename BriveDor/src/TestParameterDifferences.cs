/*
 * Groups all parameter and test spec differences found for one test, with flags telling whether
 * the whole test was added or deleted and merge state for the test as a whole.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BriveDor
{
    public class TestParameterDifferences
    {
        private bool _isMergeDone;

        public string TestName { get; set; }
        public bool IsTestAdded { get; set; }
        public bool IsTestDeleted { get; set; }
        public int Index { get; set; }
        public bool IsMarkedForMerging { get; set; }
        /// <summary>
        /// Setting merge done to true also clears the merge mark, so a finished test no longer
        /// counts as waiting to be merged; setting false leaves the mark unchanged.
        /// </summary>
        public bool IsMergeDone { get { return _isMergeDone; } set { _isMergeDone = value; if (_isMergeDone) { IsMarkedForMerging = false; } } }
        public List<TestParameterDifference> DifferencesList;
        
        public TestParameterDifferences()
        {
            TestName = null;
            IsTestAdded = false;
            IsTestDeleted = false;
            Index = -1;
            IsMarkedForMerging = false;
            IsMergeDone = false;
            DifferencesList = new List<TestParameterDifference>();
        }
    }
}
