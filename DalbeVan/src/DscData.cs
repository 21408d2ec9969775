/*
 * Holds a base name with lists of input and output item names; once SetDscIndex runs, Name reports
 * the bracket-tagged name instead of the base one.
 */
using System.Collections.Generic;

namespace DalbeVan
{
    public class DscData
    {
        public DscData(string dscName)
        {
            _dscName = dscName;
            _inputs = new List<DsItemName>();
            _outputs = new List<DsItemName>();
        }

        private string _dscName;
        public string Name
        {
            get { return (_dscNameInstance == null) ? _dscName : _dscNameInstance; }
            // Only the base name changes; after SetDscIndex the getter keeps returning the tag
            // built from the old base.
            set { _dscName = value; }
        }
        private string _dscNameInstance;
        private List<DsItemName> _inputs;
        public List<DsItemName> Inputs
        {
            get { return _inputs; }
            set { _inputs = value; }
        }
        private List<DsItemName> _outputs;
        public List<DsItemName> Outputs
        {
            get { return _outputs; }
            set { _outputs = value; }
        }
        public void SetDscIndex(int index)
        {
            // Index 3 on base "Foo" stores "Foo[3]".
            _dscNameInstance = DataSetCollection.BuildTag(_dscName, index);
        }
    }
}
