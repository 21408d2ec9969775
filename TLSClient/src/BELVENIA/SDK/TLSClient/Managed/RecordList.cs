using System.Collections.Generic;

namespace BELVENIA.SDK.TLSClient.Managed
{
    /// <summary>
    /// The parts of a distinguished name such as "CN=host_x, OU=unit, O=org", walked with NameComponent.Parse.
    /// MatchingValues are the common-name values in order; FirstValue is the first of them, or empty.
    /// </summary>
    internal sealed class RecordList
    {
        private readonly List<NameComponent> components = new List<NameComponent>();

        internal RecordList(string name)
        {
            while (!string.IsNullOrEmpty(name))
            {
                components.Add(NameComponent.Parse(ref name));
            }
        }

        internal string[] MatchingValues
        {
            get { return components.FindAll(c => c.Type == AttributeType.CommonName).ConvertAll(c => c.Value).ToArray(); }
        }

        internal string FirstValue
        {
            get
            {
                string[] values = MatchingValues;
                return values.Length > 0 ? values[0] : string.Empty;
            }
        }
    }
}
