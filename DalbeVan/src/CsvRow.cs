/*
 * Represents one comma-separated record as a list of string fields, with column-index constants
 * for the two layouts, TH4 headers and TR1 results, which share column 0 for the type tag.
 * MakeCsvRow builds a row either by splitting a text line or by filling a TR1 record from a
 * ResultItem, and ToString joins the fields back with commas for writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DalbeVan
{
    public class CsvRow : List<string>
    {
        /// <summary>
        /// Column shared by both layouts; the TH4 and TR1 indexes below overlap because a row holds
        /// only one layout.
        /// </summary>
        public const int TYPE = 0;

        // TH4 (Test Header 4) fields
        public const int TH4_TRACKID = 1;
        public const int TH4_SUBASSM = 2;
        public const int TH4_DATETIME = 3;
        public const int TH4_PROCESS = 4;
        public const int TH4_STATION = 5;
        public const int TH4_FIXTURE = 6;
        public const int TH4_MODELNUM = 7;
        public const int TH4_DURATION = 8;
        public const int TH4_PASSFAIL = 9;
        public const int TH4_SHOPORDER = 10;
        public const int TH4_UNITID = 11;
        public const int TH4_CARRIERID = 12;
        public const int TH4_CARRIERSITE = 13;
        public const int TH4_FAILEDTEST = 14;
        public const int TH4_TESTSWVER = 15;
        public const int TH4_FAILDESC = 16;
        public const int TH4_LEVEL2MODELDESC = 17;
        public const int TH4_LEVEL1MODELDESC = 18;
        public const int TH4_DETAIL = 19;
        public const int TH4_LEVEL2CAT = 20;
        public const int TH4_LEVEL1CAT = 21;
        public const int TH4_ERRORCODE = 22;
        public const int TH4_EQUIPID = 23;
        public const int TH4_SWID = 24;

        // TR1 (Test Results 1) fields
        public const int TR1_TRACKID = 1;
        public const int TR1_DATETIME = 2;
        public const int TR1_TESTCODE = 3;
        public const int TR1_CHANNEL = 4;
        public const int TR1_VALUE = 5;
        public const int TR1_FREQUENCY = 6;
        public const int TR1_PASSFAIL = 7;
        public const int TR1_VOLTAGE = 8;
        public const int TR1_LOWLIMIT = 9;
        public const int TR1_HIGHLIMIT = 10;
        public const int TR1_TESTTIME = 11;
        public const int TR1_ATTEMPTS = 12;
        public const int TR1_MEASUNITS = 13;
        public const int TR1_RETESTFLAG = 14;
        public const int TR1_INDEX = 15;
        public const int TR1_DETAIL = 16;
        public const int TR1_LEVEL2CAT = 17;
        public const int TR1_LEVEL1CAT = 18;
        public const int TR1_TEXTVALUE = 19;

        /// <summary>
        /// Returns null for any line whose first field is neither "TR1" nor "TH4", which lets
        /// CsvFile.Load skip it.
        /// </summary>
        public static CsvRow MakeCsvRow(string line)
        {
            CsvRow row = null;
            string[] fields = line.Split(',');

            if (fields[TYPE] == "TR1")
                row = new TR1Record();
            else
                if (fields[TYPE] == "TH4")
                    row = new TH4Record();

            if (row == null)
                return row;

            // Field 0 is not copied, and writing by index needs the record to already hold at
            // least as many entries as the line has fields; List's indexer throws
            // ArgumentOutOfRangeException for a longer line.
            for (int i = 1; i < fields.Length; i++)
                row[i] = fields[i];

            return row;
        }

        public static CsvRow MakeCsvRow(ResultItem result)
        {
            TR1Record row = new TR1Record();

            // TH4_LEVEL2CAT is 20, so this blanks indexes 0 to 19, which are TYPE through
            // TR1_TEXTVALUE.
            for (int i = 0; i < TH4_LEVEL2CAT; i++)
                row[i] = "";

            row[TYPE] = "TR1";

            // Without a TestItem, the track id, date-time, channel, frequency, voltage and test
            // time stay empty.
            if (result.TestItem != null)
            {
                row.Trackid = result.TestItem.UutId;
                row.Datetime = result.TestItem.Datetime;
                row.Channel = IntToString(result.TestItem.Channel);
                row.Freq = DoubleToString(result.TestItem.Frequency);
                row.Voltage = DoubleToString(result.TestItem.Voltage);
                row.Testtime = result.TestItem.Duration;
            }

            row.Testcode = result.ParameterName;
            row.Value = result.Result.ToString(CultureInfo.InvariantCulture);
            // Keeps only the first character of Status, so "Passed" becomes "P"; an empty Status
            // throws.
            row.Passfail = result.Status[0].ToString();
            row.Lowerlimit = result.LL.ToString(CultureInfo.InvariantCulture);
            row.Upperlimit = result.UL.ToString(CultureInfo.InvariantCulture);
            row.Attempts = "";
            row.Measunits = "";
            row.Retestflag = "";
            row.Index = TR1Rows.NextIndex.ToString();
            row.Detaildesc = result.TestName;

            // For TestName "TxPower" and Message "low", the description becomes "TxPower - low".
            if (result.Message != "")
                row.Detaildesc = row.Detaildesc + " - " + result.Message;

            row.Level2cat = "";
            row.Level1cat = "";
            row.Textvalue = "";

            return row;
        }

        /// <summary>
        /// int.MaxValue and int.MinValue act as no-value markers and become an empty field.
        /// </summary>
        protected static string IntToString(int value)
        {
            if (value != int.MaxValue && value != int.MinValue)
                return value.ToString();
            else
                return "";
        }

        /// <summary>
        /// Formatting uses the invariant culture, so the decimal separator never splits the field
        /// when the row is written.
        /// </summary>
        protected static string DoubleToString(double value)
        {
            if (!Double.IsNaN(value))
                return value.ToString(CultureInfo.InvariantCulture);
            else
                return "";
        }

        protected static string Truncate(string value, int length)
        {
            return (value.Length > length) ? value.Substring(0, length) : value;
        }

        protected CsvRow()
            : base()
        {
        }

        /// <summary>
        /// base(size) only reserves capacity; the loop adds size empty strings so that indexes 0 to
        /// size-1 can be assigned.
        /// </summary>
        protected CsvRow(int size)
            : base(size)
        {
            for (int i = 0; i < size; i++)
                Add("");
        }

        private CsvRow(string csvLine)
        {
            AddRange(csvLine.Split(','));
        }

        /// <summary>
        /// Fields are joined without quoting, so a field that contains a comma splits in two when
        /// MakeCsvRow reads the line back.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", this);
        }

        /// <summary>
        /// Returns the number of fields in this row.
        /// </summary>
        public int GetRowCount()
        {
            return Count;
        }
    }
}
