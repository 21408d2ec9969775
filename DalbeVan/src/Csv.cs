/*
 * Defines the TH4 row layout and the validators that check CSV rows one field at a time. TH4Record
 * maps 25 positional columns to named properties, and each setter cuts its value to a width limit.
 * The record starts with its type column set to "TH4". In validation, CsvValidatorBase.IsValid
 * walks the field indices from 0 and calls the subclass's per-index IsValid. That method stores
 * the value in the shared _value field and dispatches to a regex, numeric, optional-string or
 * required-string check. A row is rejected at the first failing field, and that field's message is
 * reported.
 */
using System;
using System.Linq;

namespace DalbeVan
{
    public class TH4Record : CsvRow
    {
        /// <summary>
        /// Fills only these six columns; the type column comes from the constructor, and every
        /// other column keeps whatever CsvRow starts it with. Each value goes through its property
        /// setter and Truncate with that column's limit.
        /// </summary>
        public static TH4Record MakeTH4Row(string trackid, string datetime, string processcode, string stationcode, string modelnum, string duration)
        {
            TH4Record record = new TH4Record()
            {
                Trackid = trackid,
                Datetime = datetime,
                Processcode = processcode,
                Stationcode = stationcode,
                Modelnum = modelnum,
                Duration = duration,
            };
            return record;
        }
        /// <summary>
        /// Passes 25 to CsvRow, the same number of fields TH4Validator checks (cases 0 to 24), and
        /// stamps the type column so the first field meets the ^TH4$ rule.
        /// </summary>
        public TH4Record() :base(25)
        {
            Th4 = "TH4";
        }
        /// <summary>
        /// Width 3 fits exactly the "TH4" tag required at index 0.
        /// </summary>
        public string Th4
        {
            get { return this[TYPE]; }
            set { this[TYPE] = Truncate(value, 3); }
        }
        /// <summary>
        /// Each setter's width equals the length limit TH4Validator applies to the same-named field
        /// (50 here, 255 for the description fields, 32 for equipment and software ids). Change
        /// both together, or stored rows can fail validation.
        /// </summary>
        public string Trackid
        {
            get { return this[TH4_TRACKID]; }
            set { this[TH4_TRACKID] = Truncate(value, 50); }
        }
        public string SubAssm
        {
            get { return this[TH4_SUBASSM]; }
            set { this[TH4_SUBASSM] = Truncate(value, 50); }
        }
        /// <summary>
        /// 19 is the validator's datetime limit. The value must still match the date-and-time
        /// pattern, which the width limit alone does not ensure.
        /// </summary>
        public string Datetime
        {
            get { return this[TH4_DATETIME]; }
            set { this[TH4_DATETIME] = Truncate(value, 19); }
        }
        public string Processcode
        {
            get { return this[TH4_PROCESS]; }
            set { this[TH4_PROCESS] = Truncate(value, 50); }
        }
        public string Stationcode
        {
            get { return this[TH4_STATION]; }
            set { this[TH4_STATION] = Truncate(value, 50); }
        }
        public string Fixture
        {
            get { return this[TH4_FIXTURE]; }
            set { this[TH4_FIXTURE] = Truncate(value, 50); }
        }
        public string Modelnum
        {
            get { return this[TH4_MODELNUM]; }
            set { this[TH4_MODELNUM] = Truncate(value, 50); }
        }
        public string Duration
        {
            get { return this[TH4_DURATION]; }
            set { this[TH4_DURATION] = Truncate(value, 38); }
        }
        /// <summary>
        /// Keeps only the first character, e.g. "PASS" stores "P", so TH4Validator's one-letter
        /// ^[PFAI]$ check can pass. The value must be non-null and non-empty, or value[0] throws.
        /// </summary>
        public string Passfail
        {
            get { return this[TH4_PASSFAIL]; }
            set { this[TH4_PASSFAIL] = value[0].ToString(); }
        }
        public string ShopOrder
        {
            get { return this[TH4_SHOPORDER]; }
            set { this[TH4_SHOPORDER] = Truncate(value, 50); }
        }
        public string UnitId
        {
            get { return this[TH4_UNITID]; }
            set { this[TH4_UNITID] = Truncate(value, 50); }
        }
        public string CarrierId
        {
            get { return this[TH4_CARRIERID]; }
            set { this[TH4_CARRIERID] = Truncate(value, 50); }
        }
        public string CarrierSite
        {
            get { return this[TH4_CARRIERSITE]; }
            set { this[TH4_CARRIERSITE] = Truncate(value, 50); }
        }
        public string FailedTestCode
        {
            get { return this[TH4_FAILEDTEST]; }
            set { this[TH4_FAILEDTEST] = Truncate(value, 100); }
        }
        public string TestSwVer
        {
            get { return this[TH4_TESTSWVER]; }
            set { this[TH4_TESTSWVER] = Truncate(value, 50); }
        }
        public string failureDesc
        {
            get { return this[TH4_FAILDESC]; }
            set { this[TH4_FAILDESC] = Truncate(value, 255); }
        }
        public string Level2ModelDesc
        {
            get { return this[TH4_LEVEL2MODELDESC]; }
            set { this[TH4_LEVEL2MODELDESC] = Truncate(value, 50); }
        }
        public string Level1ModelDesc
        {
            get { return this[TH4_LEVEL1MODELDESC]; }
            set { this[TH4_LEVEL1MODELDESC] = Truncate(value, 50); }
        }
        public string DetailedDesc
        {
            get { return this[TH4_DETAIL]; }
            set { this[TH4_DETAIL] = Truncate(value, 255); }
        }
        public string Level2Cat
        {
            get { return this[TH4_LEVEL2CAT]; }
            set { this[TH4_LEVEL2CAT] = Truncate(value, 100); }
        }
        public string Level1Cat
        {
            get { return this[TH4_LEVEL1CAT]; }
            set { this[TH4_LEVEL1CAT] = Truncate(value, 100); }
        }
        public string errorCode
        {
            get { return this[TH4_ERRORCODE]; }
            set { this[TH4_ERRORCODE] = Truncate(value, 25); }
        }
        public string EquipId
        {
            get { return this[TH4_EQUIPID]; }
            set { this[TH4_EQUIPID] = Truncate(value, 32); }
        }
        public string SwId
        {
            get { return this[TH4_SWID]; }
            set { this[TH4_SWID] = Truncate(value, 32); }
        }

    }

    /// <summary>
    /// Creates one validator for each record type and keeps both in readonly fields.
    /// </summary>
    public class CsvValidator
    {
        readonly TR1Validator _tr1Validator;
        readonly TH4Validator _th4Validator;

        public CsvValidator()
        {
            _tr1Validator = new TR1Validator();
            _th4Validator = new TH4Validator();
        }        
    }

    /// <summary>
    /// Subclasses hold the per-index rules. Every helper below reads the value under test from
    /// _value, which the subclass's IsValid assigns before calling it.
    /// </summary>
    public abstract class CsvValidatorBase
    {
        /// <summary>
        /// Shared by all the helper checks, so calls on one validator instance must not overlap.
        /// </summary>
        protected string _value;
        public abstract Boolean IsValid(int index, string actual_value, out string errorMessage);
        /// <summary>
        /// Checks row[0], row[1], … in order and returns false at the first failing field, leaving
        /// that field's message in errorMessage. An empty row returns true with an empty message.
        /// Only TR1Record is accepted here, so TH4 rows must be checked through the per-index
        /// overload.
        /// </summary>
        public Boolean IsValid(TR1Record row, out string errorMessage)
        {
            errorMessage = "";
            for (int i = 0; i < row.Count; i++)
            {                
                if (IsValid(i, row[i], out errorMessage) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Length is tested before the pattern, so an overlong value reports a length error rather
        /// than a pattern error. Example: track_id "N12345678" has 9 characters and passes the
        /// limit of 50. It then fails ^[NZ][0-9A-Z_.]{9}$, which needs exactly 10 characters.
        /// </summary>
        protected bool FoundMatch(string key, string pattern, int length, out string errorMessage)
        {
            errorMessage = "";
            if (_value.Length > length)
            {
                errorMessage = string.Format("{0}: Expected length ({1} >= actual length ({2})", key, length, _value.Length);
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(_value, pattern) && _value.Length <= length)
            {
                return true;
            }
            else
            {
                errorMessage = key + ": Expected to match \"" + pattern + "\", Actual: \"" + _value + "\"";
            }
            return false;
        }

        /// <summary>
        /// Blank passes, as for the optional fields. A comma returns false before parsing, without
        /// setting a message. double.TryParse uses the current culture, and text that parses to NaN
        /// is rejected. The length limit is checked last, so "1.5" passes and a 39-character number
        /// fails.
        /// </summary>
        protected bool IsNumeric(string key, int length, out string errorMessage)
        {
            errorMessage = "";
            if (_value == "") return true;
            if (_value.Contains(",")) return false;

            double d;

            if (double.TryParse(_value, out d) == false || Double.IsNaN(d))
            {
                errorMessage = key + ": Expected: numeric value, Actual: \"" + _value + "\"";
                return false;
            }

            // Only the exact int extremes are refused: 2147483647 fails, while 2147483646 passes.
            if (d == Int32.MaxValue || d == Int32.MinValue)
            {
                errorMessage = key + ": Expected: numeric value != int.MaxValue or int.MinValue";
                return false;
            }


            if (_value.Length > length)
            {
                errorMessage = String.Format("{0}: Expected: length <= {1}, Actual: {2} > {3}", key, length, _value.Length, length);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank passes. Otherwise length is checked first, then commas, because a comma inside a
        /// field would split it into two CSV columns.
        /// </summary>
        protected bool IsOptionalString(string key, int length, out string errorMessage)
        {
            errorMessage = "";
            if (_value == "") return true;

            if (_value.Length > length)
            {
                errorMessage = string.Format("{0}: Expected: Length {1} <= {2}", key, _value.Length, length);
                return false;
            }

            if (_value.Contains(","))
            {
                errorMessage = key + ": Expected: No commas, Actual: \"" + _value + "\"";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same order as the optional check, except that a blank value fails with "&lt;key&gt;
        /// cannot be blank".
        /// </summary>
        protected bool IsRequiredString(string key, int length, out string errorMessage)
        {
            errorMessage = "";
            if (_value == "")
            {
                errorMessage = key + " cannot be blank";
                return false;
            }

            if (_value.Length > length)
            {
                errorMessage = string.Format("{0}: Expected: Length {1} <= {2}", key, _value.Length, length);
                return false;
            }

            if (_value.Contains(","))
            {
                errorMessage = key + " cannot contain \",\"";
                return false;
            }

            return true;
        }
    }

    public class TR1Validator : CsvValidatorBase
    {
       
        /// <summary>
        /// index is the column position in a TR1 row, and cases 0 to 19 cover its 20 columns.
        /// errorMessage is preset for the default case; every other case overwrites it through its
        /// helper's out parameter.
        /// </summary>
        public override bool IsValid(int index, string actual_value, out string errorMessage)
        {
            errorMessage = String.Format("index out of range. Expected: 0-19, Actual {0}", index);
            // Must come before the switch, because the helpers read _value rather than a
            // parameter.
            _value = actual_value;

            switch (index)
            {
                case 0:
                    // The type column must be exactly "TR1".
                    return FoundMatch("TR1", "^TR1$", 3, out errorMessage);
                case 1:
                    // track_id
                    return FoundMatch("track_id", @"^[NZ][0-9A-Z_.]{9}$", 50, out errorMessage);
                case 2:
                    // datetime
                    return FoundMatch("datetime", @"^\d+/\d+/\d+\s\d+[:.]\d+[:.]\d+$", 19, out errorMessage);
                case 3:
                    // test_code
                    return IsRequiredString("test_code", 100, out errorMessage);
                case 4:
                    // channel
                    return IsNumeric("channel", 38, out errorMessage);
                case 5:
                    // value
                    return IsNumeric("value", 38, out errorMessage);
                case 6:
                    // frequency
                    return IsNumeric("frequency", 38, out errorMessage);
                case 7:
                    // pass_fail
                    return FoundMatch("pass_fail", "^[PFAI]$", 1, out errorMessage);
                case 8:
                    // voltage
                    return IsNumeric("voltage", 38, out errorMessage);
                case 9:
                    // lower_limit
                    return IsNumeric("lower_limit", 38, out errorMessage);
                case 10:
                    // upper_limit
                    return IsNumeric("upper_limit", 38, out errorMessage);
                case 11:
                    // test_time
                    return IsNumeric("test_time", 38, out errorMessage);
                case 12:
                    // attempts
                    return IsNumeric("attempts", 38, out errorMessage);
                case 13:
                    // meas_units
                    return IsNumeric("meas_units", 38, out errorMessage);
                case 14:
                    // retest_flag
                    return IsOptionalString("retest_flag", 1, out errorMessage);
                case 15:
                    // profile_index
                    return IsNumeric("profile_index", 38, out errorMessage);
                case 16:
                    // detailed_desc
                    return IsOptionalString("detailed_desc", 255, out errorMessage);
                case 17:
                    // level_2_cat
                    return IsOptionalString("level_2_cat", 100, out errorMessage);
                case 18:
                    // level_1_cat
                    return IsOptionalString("level_1_cat", 100, out errorMessage);
                case 19:
                    //text_value
                    return IsOptionalString("text_value", 60, out errorMessage);
                // Indices past 19 fail and keep the preset out-of-range message.
                default:
                    return false;
            }
        }
    }

    public class TH4Validator : CsvValidatorBase
    {
        /// <summary>
        /// Follows the same scheme as TR1Validator over 25 columns (cases 0 to 24). Process code,
        /// station code and model number are required, and most other text fields may be blank.
        /// </summary>
        public override bool IsValid(int index, string actual_value, out string errorMessage)
        {
            errorMessage = String.Format("index out of range. Expected: 0-19, Actual {0}", index);
            _value = actual_value;

            switch (index)
            {
                case 0:
                    return FoundMatch("TH4", "^TH4$", 3, out errorMessage);
                case 1:
                    // track_id
                    return FoundMatch("track_id", @"^[NZ][0-9A-Z_.]{9}$", 50, out errorMessage);
                case 2:
                    // sub_assembly_id
                    return IsOptionalString("sub_assembly_id", 50, out errorMessage);
                case 3:
                    // datetime
                    return FoundMatch("datetime", @"^\d+/\d+/\d+\s\d+[:.]\d+[:.]\d+$", 19, out errorMessage);
                case 4:
                    // processCode
                    return IsRequiredString("processCode", 50, out errorMessage);
                case 5:
                    // stationcode
                    return IsRequiredString("stationcode", 50, out errorMessage);
                case 6:
                    // fixture
                    return IsOptionalString("fixture", 50, out errorMessage);
                case 7:
                    // modelNum
                    return IsRequiredString("modelNum", 50, out errorMessage);
                case 8:
                    // duration
                    return IsNumeric("duration", 38, out errorMessage);
                case 9:
                    // passfail
                    return FoundMatch("passfail", "^[PFAI]$", 1, out errorMessage);
                case 10:
                    // shopOrder
                    return IsOptionalString("shopOrder", 50, out errorMessage);
                case 11:
                    // unitId
                    return IsOptionalString("unitId", 50, out errorMessage);
                case 12:
                    // carrierId
                    return IsOptionalString("carrierId", 50, out errorMessage);
                case 13:
                    // carrierSite
                    return IsOptionalString("carrierSite", 50, out errorMessage);
                case 14:
                    // failedTestCode
                    return IsOptionalString("failedTestCode", 100, out errorMessage);
                case 15:
                    // testSwVersion
                    return IsOptionalString("testSwVersion", 50, out errorMessage);
                case 16:
                    // failureDesc
                    return IsOptionalString("failureDesc", 255, out errorMessage);
                case 17:
                    // level2ModelDesc
                    return IsOptionalString("level2ModelDesc", 50, out errorMessage);
                case 18:
                    // level1ModelDesc
                    return IsOptionalString("level1ModelDesc", 50, out errorMessage);
                case 19:
                    // detailedDesc
                    return IsOptionalString("detailedDesc", 255, out errorMessage);
                case 20:
                    // level2cat
                    return IsOptionalString("level2cat", 100, out errorMessage);
                case 21:
                    // level1cat
                    return IsOptionalString("level1cat", 100, out errorMessage);
                case 22:
                    // errorCode
                    return IsOptionalString("errorCode", 25, out errorMessage);
                case 23:
                    // equipId
                    return IsOptionalString("equipId", 32, out errorMessage);
                case 24:
                    // swid
                    return IsOptionalString("swid", 32, out errorMessage);
                // Indices past 24 fail and keep the preset message.
                default:
                    return false;
            }
        }
    }
}
