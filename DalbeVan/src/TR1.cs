/*
 * Defines the 20-column TR1 row and a binding list that checks rows as they are added. TR1Record's
 * setters cut each value to the width TR1Validator enforces for that field. TR1Rows.Add runs the
 * validator and the pass/fail test before storing each row, and records the row's position in
 * lists seeded with 0. The Next… properties then cycle through those positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeVan
{
    public class TR1Record : CsvRow
    {
        /// <summary>
        /// Passes 20 to CsvRow, matching TR1Validator's cases 0 to 19, and sets the type column to
        /// "TR1".
        /// </summary>
        public TR1Record() : base(20)
        {
            Tr1 = "TR1";
        }

        int Count { get; }



        public string Tr1
        {
            get { return this[TYPE]; }
            set { this[TYPE] = Truncate(value, 3); }
        }
        public string Trackid
        {
            get { return this[TR1_TRACKID]; }
            set { this[TR1_TRACKID] = Truncate(value, 50); }
        }
        public string Datetime
        {
            get { return this[TR1_DATETIME]; }
            set { this[TR1_DATETIME] = Truncate(value, 19); }
        }
        public string Testcode
        {
            get { return this[TR1_TESTCODE]; }
            set { this[TR1_TESTCODE] = Truncate(value, 100); }
        }
        public string Channel
        {
            get { return this[TR1_CHANNEL]; }
            set { this[TR1_CHANNEL] = Truncate(value, 38); }
        }
        public string Value
        {
            get { return this[TR1_VALUE]; }
            set { this[TR1_VALUE] = Truncate(value, 38); }
        }
        public string Freq
        {
            get { return this[TR1_FREQUENCY]; }
            set { this[TR1_FREQUENCY] = Truncate(value, 38); }
        }
        public string Passfail
        {
            get { return this[TR1_PASSFAIL]; }
            set { this[TR1_PASSFAIL] = Truncate(value, 1); }
        }
        public string Voltage
        {
            get { return this[TR1_VOLTAGE]; }
            set { this[TR1_VOLTAGE] = Truncate(value, 38); }
        }
        public string Lowerlimit
        {
            get { return this[TR1_LOWLIMIT]; }
            set { this[TR1_LOWLIMIT] = Truncate(value, 38); }
        }
        public string Upperlimit
        {
            get { return this[TR1_HIGHLIMIT]; }
            set { this[TR1_HIGHLIMIT] = Truncate(value, 38); }
        }
        public string Testtime
        {
            get { return this[TR1_TESTTIME]; }
            set { this[TR1_TESTTIME] = Truncate(value, 38); }
        }
        public string Attempts
        {
            get { return this[TR1_ATTEMPTS]; }
            set { this[TR1_ATTEMPTS] = Truncate(value, 38); }
        }
        public string Measunits
        {
            get { return this[TR1_MEASUNITS]; }
            set { this[TR1_MEASUNITS] = Truncate(value, 38); }
        }
        public string Retestflag
        {
            get { return this[TR1_RETESTFLAG]; }
            set { this[TR1_RETESTFLAG] = Truncate(value, 1); }
        }
        public string Index
        {
            get { return this[TR1_INDEX]; }
            set { this[TR1_INDEX] = Truncate(value, 38); }
        }
        public string Detaildesc
        {
            get { return this[TR1_DETAIL]; }
            set { this[TR1_DETAIL] = Truncate(value, 255); }
        }
        public string Level2cat
        {
            get { return this[TR1_LEVEL2CAT]; }
            set { this[TR1_LEVEL2CAT] = Truncate(value, 100); }
        }
        public string Level1cat
        {
            get { return this[TR1_LEVEL1CAT]; }
            set { this[TR1_LEVEL1CAT] = Truncate(value, 100); }
        }
        public string Textvalue
        {
            get { return this[TR1_TEXTVALUE]; }
            set { this[TR1_TEXTVALUE] = Truncate(value, 60); }
        }
    }


    public class TR1Rows : System.ComponentModel.BindingList<TR1Record>
    {
        /// <summary>
        /// Static, like the index counters below. These are shared by every TR1Rows instance, and
        /// each constructor overwrites them.
        /// </summary>
        private static TR1Validator _validator;
        private static int _nextIndex;
        /// <summary>
        /// Positions of rows that failed validation, starting with a 0 entry. The Count properties
        /// subtract that entry, and the arrays return null while it is the only one.
        /// </summary>
        private List<int> _invalidRows;
        private static int _nextInvRowIndex;
        private List<int> _failedTests;
        private static int _nextFailedTestIndex;

        /// <summary>
        /// Post-increment: each read returns the current value and then advances it, so the first
        /// read after construction yields 1.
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
                if (_invalidRows.Count <= 1)
                    return null;
                return _invalidRows.ToArray();
            }
        }
        /// <summary>
        /// Cycles modulo the whole list, including the leading 0. For {0, 3, 7} with the cursor at
        /// 1, successive reads give 3, 7, 0, 3.
        /// </summary>
        public int NextInvalidRowIndex
        {
            get
            {
                return _invalidRows[_nextInvRowIndex++ % _invalidRows.Count];
            }
        }
        public int InvalidRowCount
        {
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

        /// <summary>
        /// Resets the shared counters and seeds both lists with 0, so constructing any TR1Rows
        /// restarts NextIndex at 1.
        /// </summary>
        public TR1Rows(TR1Validator validator)
        {
            _validator = validator;

            _nextIndex = 1;

            _invalidRows = new List<int> { 0 };
            _nextInvRowIndex = 0;

            _failedTests = new List<int> { 0 };
            _nextFailedTestIndex = 0;
        }



        /// <summary>
        /// Hides the base Add instead of overriding it, so rows added through a BindingList or
        /// Collection reference skip these checks. this.Count is read before base.Add, so it is the
        /// index the new row will take.
        /// </summary>
        public void Add(TR1Record row)
        {
            string msg;
            if (_validator.IsValid(row, out msg) == false)
            {
                _invalidRows.Add(this.Count);
                // Moves the cursor past the leading 0, so the next NextInvalidRowIndex read starts
                // at the first recorded row.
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
