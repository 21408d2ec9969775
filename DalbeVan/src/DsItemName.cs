/*
 * Pairs an XML item name with a prefix, optional limit overrides and a matched Result, and stores
 * a Value with its spaces removed.
 */
using System;

namespace DalbeVan
{
    public class DsItemName
    {
        public string XmlName { get; private set; }
        public string Prefix { get; private set; }
        public string Value
        {
            get
            {
                // Replace space for some testCode with space in the name (e.g. 'F4a LTE CA ACLR':'e_750Mhz')
                return _value;
            }
            set
            {
                // Every space is removed, so "A B C" is stored as "ABC"; assigning null throws.
                _value = value.Replace(" ", "");
            }
        }

        private string _value;
        public Result XmlResult { get; set; }

        public double? LowerLimitOverride { get; private set; }
        public double? UpperLimitOverride { get; private set; }

        public DsItemName(string xmlName, string nextestPrefix = "", double? lowerLimitOverride = default, double? upperLimitOverride = default)
        {
            XmlName = xmlName;
            Prefix = nextestPrefix;
            // Assigned directly rather than through the setter; the limit overrides stay null
            // unless passed.
            _value = "";
            XmlResult = null;
            LowerLimitOverride = lowerLimitOverride;
            UpperLimitOverride = upperLimitOverride;
        }
    }
}
