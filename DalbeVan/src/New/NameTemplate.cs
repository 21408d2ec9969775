/*
 * Builds a test code and a ResultItem from a name template that contains [[tag]] placeholders. The
 * constructor splits the template once into literal/tag pairs. Each GetTestCode call resolves
 * every tag to a data-set item, preferring items supplied through AddOtherDataSetItems under any
 * of the tag's aliases, and joins the literals with the item values. GetResultItem stores optional
 * overrides in fields and calls Report. Report builds the code, picks the result item, and lets
 * each override win over that item's own limit, value and status.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New
{
    public class NameTemplate
    {
        /// <summary>
        /// Each match captures the text before a [[...]] pair and the tag inside it. For example,
        /// "Pwr_[[Ch]]_[[Freq]]" yields ("Pwr_", "Ch") and ("_", "Freq"). Text after the last ]]
        /// belongs to no match.
        /// </summary>
        static Regex _templateRegex = new Regex(@"(.*?)\[{2}(.*?)\]{2}");

        Test _test;
        DataSetCollection _dsc;
        Dictionary<string, IDsItem> _otherDsItems;
        string _template;
        MatchCollection _matches;
        IDsItem _resultDsItem;
        string _resultItemTemplate;
        DsItemList _items;

        string LowerLimit, UpperLimit, Value, Status, Message;

        public NameTemplate(Test test, DataSetCollection dsc, string template)
        {
            _test = test;
            _dsc = dsc;
            _template = template;
            _otherDsItems = new Dictionary<string, IDsItem>();
            _matches = _templateRegex.Matches(_template);
            _items = new DsItemList();
        }

        public void AddOtherDataSetItems(DsItemList items)
        {
            // A later item with the same Name replaces an earlier one.
            foreach (var item in items)
                _otherDsItems[item.Name] = item;
        }

        public ResultItem GetResultItem(DataSet ds, string resultItemTemplate,
            double? lsl = null, double? usl = null, double? value = null,
            string status = null, string message = "")
        {
            _resultItemTemplate = resultItemTemplate;
            LowerLimit = lsl == null ? null : lsl.ToString();
            UpperLimit = usl == null ? null : usl.ToString();
            Value = value == null ? null : value.ToString();
            Status = status;
            Message = message;
            return Report(ds);
        }
        /// <summary>
        /// Needs _resultItemTemplate, which only GetResultItem sets. Every call appends its
        /// resolved items to Items, so the list grows from call to call.
        /// </summary>
        public string GetTestCode(DataSet ds)
        {
            string value = "";
            IDsItem item = null;
            for (int i = 0; i < _matches.Count; i++)
            {
                Match m = _matches[i];
                string literal = m.Groups[1].Value;
                string tag = m.Groups[2].Value;
                foreach (var alias in SUITE_XML_Schema.Aliases[tag])
                {
                    // Reset for each alias, so when no alias matches, item stays null and the tag
                    // falls back to DsItem.CreateItem.
                    item = null;
                    if (_otherDsItems.ContainsKey(alias))
                    {
                        item = _otherDsItems[alias];
                        break;
                    }
                }
                if(item == null)
                    item = DsItem.CreateItem(_test, _dsc, ds, tag);
                _items.Add(item);
                value += literal + item.Value;
            }
            // Only the first [[tag]] of the result template is used. Its literal is appended to
            // the code, and its tag selects the item that supplies the result's value and limits.
            Match resultTemplateMatch = _templateRegex.Match(_resultItemTemplate);
            string resultLiteral = resultTemplateMatch.Groups[1].Value;
            string resultTag = resultTemplateMatch.Groups[2].Value;
            item = DsItem.CreateItem(_test, _dsc, ds, resultTag);
            value += resultLiteral;
            // A code of 100 or more characters replaces any message passed to GetResultItem with
            // this warning.
            if(value.Length > 99)
            {
                Message = string.Format("WARNING: testCode length ({0}) > 99", value.Length);
            }
            _resultDsItem = item;
            return value;
        }
        /// <summary>
        /// Returns null when the result item has no value.
        /// </summary>
        public ResultItem Report(DataSet ds)
        {
            string testCode = GetTestCode(ds);
            if (string.IsNullOrEmpty(_resultDsItem.Value)) return null;
            return new ResultItem(_test.UniqueName, testCode,
                LowerLimit ?? _resultDsItem.LowerLimit,
                UpperLimit ?? _resultDsItem.UpperLimit,
                Value ?? _resultDsItem.Value,
                Status ?? _resultDsItem.Status,
                Message);
        }

        public DsItemList Items { get { return _items; } }
    }
}
