/*
 * Holds one measured parameter with its limits, value, status and message. The three constructors
 * differ by source: explicit numbers, an XML Result whose fields fill any null override, or
 * strings parsed to doubles.
 */
using System;
using DalbeVan.New;

namespace DalbeVan
{
    public class ResultItem
    {
        public string TestName { get; private set; }
        public string ParameterName { get; private set; }
        public double LL { get; private set; }
        public double UL { get; private set; }
        public double Result { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public bool defaultHandlerUsed { get; private set; }
        public TestItem TestItem { get; private set; }

        public ResultItem(string testName, string paramName, double ll, double ul, double result, string status, string message, TestItem testItem = null, bool defaultHandler = false)
        {
            TestName = testName;
            ParameterName = paramName;
            LL = ll;
            UL = ul;
            Result = result;
            Status = status;
            // Removes '\n' and ',' so the message cannot break a line or a CSV column.
            Message = message.Replace("\n", "").Replace(",", "");
            TestItem = testItem;
            this.defaultHandlerUsed = defaultHandler;
        }
        public ResultItem(string testName, string paramName, Result xmlResult, TestItem testItem = null, double? ll = null, double? ul = null, double? value = null, string status = null, string message = null, bool defaultHandler = false)
        {
            TestName = testName;
            ParameterName = paramName;
            LL = ll ?? xmlResult.LL;
            UL = ul ?? xmlResult.UL;
            Result = value ?? xmlResult.Value;
            // When the XML has no limits, status is recomputed from the inclusive range and
            // replaces any status passed in. With LL 1 and UL 5, a result of 5 gives PASS and 5.1
            // gives FAIL.
            if (xmlResult.Limits == null)
            {
                status = (LL <= Result && Result <= UL) ? "PASS" : "FAIL";
            }
            Status = status ?? xmlResult.Status;
            Message = message ?? xmlResult.Message;
            TestItem = testItem;
            this.defaultHandlerUsed = defaultHandler;
        }
        public ResultItem(string testName, string paramName, string ll = null, string ul = null, string value = null, string status = null, string message = null, bool defaultHandler = false)
        {
            TestName = testName;
            ParameterName = paramName;
            Status = status;
            Message = message;
            // TryParse leaves 0 for null or unparsable text, so "abc" becomes 0. This constructor
            // never sets TestItem or defaultHandlerUsed, so they stay null and false.
            Double dbl;
            Double.TryParse(ll, out dbl);
            LL = dbl;
            Double.TryParse(ul, out dbl);
            UL = dbl;
            Double.TryParse(value, out dbl);
            Result = dbl;
        }

    }
}
