using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeVan
{
    /// <summary>
    /// One measurement row: 20 fixed columns, each setter cutting its value to the width
    /// TR1Validator allows.
    /// </summary>
    public class TR1Record : CsvRow
    {
        public TR1Record() : base(20)
        {
            Tr1 = "TR1";
        }

        int Count { get; }



        public string Tr1
        {
            get { return this[0]; }
            set { this[0] = Truncate(value, 3); }
        }
        public string Trackid
        {
            get { return this[1]; }
            set { this[1] = Truncate(value, 50); }
        }
        public string Datetime
        {
            get { return this[2]; }
            set { this[2] = Truncate(value, 19); }
        }
        public string Testcode
        {
            get { return this[3]; }
            set { this[3] = Truncate(value, 100); }
        }
        public string Channel
        {
            get { return this[4]; }
            set { this[4] = Truncate(value, 38); }
        }
        public string Value
        {
            get { return this[5]; }
            set { this[5] = Truncate(value, 38); }
        }
        public string Freq
        {
            get { return this[6]; }
            set { this[6] = Truncate(value, 38); }
        }
        public string Passfail
        {
            get { return this[7]; }
            set { this[7] = Truncate(value, 1); }
        }
        public string Voltage
        {
            get { return this[8]; }
            set { this[8] = Truncate(value, 38); }
        }
        public string Lowerlimit
        {
            get { return this[9]; }
            set { this[9] = Truncate(value, 38); }
        }
        public string Upperlimit
        {
            get { return this[10]; }
            set { this[10] = Truncate(value, 38); }
        }
        public string Testtime
        {
            get { return this[11]; }
            set { this[11] = Truncate(value, 38); }
        }
        public string Attempts
        {
            get { return this[12]; }
            set { this[12] = Truncate(value, 38); }
        }
        public string Measunits
        {
            get { return this[13]; }
            set { this[13] = Truncate(value, 38); }
        }
        public string Retestflag
        {
            get { return this[14]; }
            set { this[14] = Truncate(value, 1); }
        }
        public string Index
        {
            get { return this[15]; }
            set { this[15] = Truncate(value, 38); }
        }
        public string Detaildesc
        {
            get { return this[16]; }
            set { this[16] = Truncate(value, 255); }
        }
        public string Level2cat
        {
            get { return this[17]; }
            set { this[17] = Truncate(value, 100); }
        }
        public string Level1cat
        {
            get { return this[18]; }
            set { this[18] = Truncate(value, 100); }
        }
        public string Textvalue
        {
            get { return this[19]; }
            set { this[19] = Truncate(value, 60); }
        }
    }


    /// <summary>
    /// Measurement rows for one unit. Adding through Add records the list position of every invalid
    /// or non-passing row.
    /// </summary>
    public class TR1Rows : System.ComponentModel.BindingList<TR1Record>
    {
        private static TR1Validator _validator;
        /// <summary>
        /// The cursors are static, so they are shared by every TR1Rows instance, and each
        /// constructor resets them.
        /// </summary>
        private static int _nextIndex;
        private List<int> _invalidRows;
        private static int _nextInvRowIndex;
        private List<int> _failedTests;
        private static int _nextFailedTestIndex;

        /// <summary>
        /// Each read returns the current value and then advances it.
        /// </summary>
        public static int NextIndex // start at 1 to skip header
        {
            get
            {
                return _nextIndex++;
            }
            private set
            {
                _nextIndex = value;
            }
        }

        public int[] InvalidRows
        {
            get
            {
                // Only the sentinel 0 is present, so nothing has been flagged.
                if (_invalidRows.Count <= 1)
                    return null;
                return _invalidRows.ToArray();
            }
        }
        public int NextInvalidRowIndex
        {
            get
            {
                // Cycles through the flagged positions and wraps back to the start. After an Add
                // the cursor is 1, so the sentinel 0 is skipped until it wraps.
                return _invalidRows[_nextInvRowIndex++ % _invalidRows.Count];
            }
        }
        public int InvalidRowCount
        {
            // Slot 0 holds the sentinel, so 3 flagged rows make Count 4 and this returns 3.
            get { return _invalidRows.Count - 1; } // don't include header row
        }

        public int[] FailedTests
        {
            get
            {
                if (_failedTests.Count <= 1)
                    return null;

                return _failedTests.ToArray();
            }
        }

        public int NextFailedTestIndex
        {
            get { return _failedTests[_nextFailedTestIndex++ % _failedTests.Count]; }
        }

        public int FailedTestCount
        {
            get { return _failedTests.Count - 1; }
        }

        public TR1Rows(TR1Validator validator)
        {
            _validator = validator;

            _nextIndex = 1;

            // Each list starts with 0 as a sentinel for the header row, so the counts subtract 1.
            _invalidRows = new List<int> { 0 };
            _nextInvRowIndex = 0;

            _failedTests = new List<int> { 0 };
            _nextFailedTestIndex = 0;
        }



        public void Add(TR1Record row)
        {
            string msg;
            // Validated before base.Add, so this.Count is the index the new row will take.
            if (_validator.IsValid(row, out msg) == false)
            {
                _invalidRows.Add(this.Count);
                _nextInvRowIndex = 1;
            }

            if (row.Passfail != "P")
            {
                _failedTests.Add(this.Count);
                _nextFailedTestIndex = 1;
             }
            base.Add(row);
        }

    }
}
